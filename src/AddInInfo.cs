/*
 * Settable record of one found control add-in, filled by the importer and read by COM callers.
 */
using System;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    public class AddInInfo : IAddInInfo
    {
        public AddInInfo()
        {
        }

        public string AddInName { get; set; }
        public string PublicKey { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
    }
}
