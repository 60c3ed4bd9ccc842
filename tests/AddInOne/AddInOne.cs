using System.ComponentModel;
using Microsoft.Dynamics.Framework.UI.Extensibility;

namespace AddInOne
{
    /// <summary>
    /// An exported class with a description.
    /// </summary>
    [ControlAddInExport("FirstAddIn")]
    [Description("The first add-in")]
    public class FirstAddIn
    {
    }

    /// <summary>
    /// Exported with an empty name, so only its interface gives an entry.
    /// </summary>
    [ControlAddInExport("")]
    public class UnnamedAddIn : IChartAddIn
    {
    }

    /// <summary>
    /// An exported interface with a description.
    /// </summary>
    [ControlAddInExport("ChartAddIn")]
    [Description("A chart")]
    public interface IChartAddIn
    {
    }
}
