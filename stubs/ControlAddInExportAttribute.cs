// Stand-in for the host client's extensibility assembly, which is not available here: it holds only
// the attribute that the importer reads, so that the importer and the add-ins built for trying and
// testing it share one type.
using System;

namespace Microsoft.Dynamics.Framework.UI.Extensibility
{
    /// <summary>
    /// Marks a class or interface as a control add-in exported under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ControlAddInExportAttribute : Attribute
    {
        /// <summary>
        /// Exports the class or interface under the given add-in name.
        /// </summary>
        public ControlAddInExportAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The add-in's name; an empty name exports nothing.
        /// </summary>
        public string Name { get; private set; }
    }
}
