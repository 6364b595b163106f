// Stand-in for the framework's web Chart control (System.Web.DataVisualization), which Mono lacks; it is
// a chart renderer. Parts 007, 035, 042, 046, 050 and 184 name its namespace in using directives and use
// no chart, so the namespace holds one internal type that only makes it exist.
namespace System.Web.UI.DataVisualization.Charting { class Named { } }
