public partial class Hierarchylevel
{
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.UpdatePanel UpdatePanel2;
    protected global::System.Web.UI.WebControls.Table tblPanel;
}
