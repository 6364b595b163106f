// The program's namespace Smile.net.CommonControls, which 065's ReportingCutOffDateMaster imports and no part
// holds under that or another name. It calls nothing in it: its navigators are Smile.net's DataGridNavigator
// (225_SOLRETEC). Declaring it lets the import bind.
namespace Smile.net.CommonControls
{
}
