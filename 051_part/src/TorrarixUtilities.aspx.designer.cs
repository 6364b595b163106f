public partial class TorrarixUtilities
{
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.CheckBoxList cblistProcessFlow;
    protected System.Web.UI.WebControls.Button btnSync;
}
