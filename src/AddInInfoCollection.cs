/*
 * List of found add-ins; Count and Add come from List, and GetInfo gives COM indexed access.
 */
using System.Collections.Generic;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    public class AddInInfoCollection : List<IAddInInfo>, IAddInInfoCollection
    {
        public AddInInfoCollection()
        {
        }

        public IAddInInfo GetInfo(int i)
        {
            return this[i];
        }
    }
}
