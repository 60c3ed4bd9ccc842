using Microsoft.Dynamics.Framework.UI.Extensibility;

namespace AddInDependency
{
    /// <summary>
    /// An exported interface that AddInTwo implements.
    /// </summary>
    [ControlAddInExport("SharedAddIn")]
    public interface ISharedAddIn
    {
    }

    /// <summary>
    /// An exported class, which gives nothing since this assembly is not strong named.
    /// </summary>
    [ControlAddInExport("DependencyAddIn")]
    public class DependencyAddIn
    {
    }
}
