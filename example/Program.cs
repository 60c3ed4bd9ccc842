using System;
using Microsoft.DynamicsNAV.AddInImporter;

namespace Example
{
    /// <summary>
    /// Does the host client's part: imports add-ins through the dialog and prints each one.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Prints name, public key token, version and description of each add-in, tab separated.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            IAddInImporter importer = new AddInImporter();
            IAddInInfoCollection addIns = importer.ImportAddInLibrary();
            for (int i = 0; i < addIns.Count; i++)
            {
                IAddInInfo info = addIns.GetInfo(i);
                Console.WriteLine(String.Join("\t", info.AddInName, info.PublicKey, info.Version, info.Description));
            }
        }
    }
}
