// Stand-in for Office's shared library (office.dll, Microsoft.Office.Core), which the Excel interop comes with.
// The page that imports it (272's AvailabilityAnalysis) calls nothing in it; it holds Office's tri-state flag.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }
}
