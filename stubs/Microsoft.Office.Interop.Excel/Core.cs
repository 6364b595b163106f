// Stand-in for Office's shared library (office.dll, Microsoft.Office.Core), which the Excel interop comes with.
// The page that imports it (272's AvailabilityAnalysis) calls nothing in it; it holds Office's tri-state flag and the menus.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }

    // Excel's menus and toolbars (Application.CommandBars["Insert"].Enabled = false, as 126's UnknownPartyListExcel does).
    public class CommandBars { public CommandBar this[object Index] => new CommandBar(); }
    public class CommandBar { public bool Enabled { get; set; } = true; }
}
