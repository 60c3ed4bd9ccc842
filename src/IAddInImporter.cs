using System;
using System.Runtime.InteropServices;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    /// <summary>
    /// This interface is exposed by UI Control which does importing of ADD-In
    /// </summary>
    [ComVisible(true)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F9001")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAddInImporter
    {
        /// <summary>
        /// This function shows a File Open dialog to the user, loads the selected add-in assembly and searches for all the 
        /// control add-ins. It returns the list of all such control add-ins.
        /// </summary>
        /// <returns>returns the list of all identified control add-ins</returns>
        IAddInInfoCollection ImportAddInLibrary();
    }

    /// <summary>
    /// COM view of the result list; a caller reads Count and then calls GetInfo for each index from
    /// 0 to Count-1.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F6001")]
    public interface IAddInInfoCollection
    {
        [ComVisible(true)]
        int Count
        { get; }

        [ComVisible(true)]
        IAddInInfo GetInfo(int i);

        /// <summary>
        /// Lets COM clients append entries to the list the importer returns.
        /// </summary>
        [ComVisible(true)]
        void Add(IAddInInfo info);
    }

    /// <summary>
    /// COM view of one control add-in that the importer found.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F5001")]
    public interface IAddInInfo
    {
        /// <summary>
        /// The name given in the add-in's ControlAddInExport attribute.
        /// </summary>
        string AddInName
        { get; set; }

        /// <summary>
        /// The assembly's public key token as 16 lowercase hex digits.
        /// </summary>
        string PublicKey
        { get; set; }

        /// <summary>
        /// The assembly version, empty when its major and minor parts are both 0.
        /// </summary>
        string Version
        { get; set; }

        /// <summary>
        /// The text of the add-in's Description attribute, if any.
        /// </summary>
        string Description
        { get; set; }
    }
}
