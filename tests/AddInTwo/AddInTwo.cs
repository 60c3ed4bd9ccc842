using AddInDependency;
using Microsoft.Dynamics.Framework.UI.Extensibility;

namespace AddInTwo
{
    /// <summary>
    /// An exported class whose exported interface lives in a dependency.
    /// </summary>
    [ControlAddInExport("SecondAddIn")]
    public class SecondAddIn : ISharedAddIn
    {
    }
}
