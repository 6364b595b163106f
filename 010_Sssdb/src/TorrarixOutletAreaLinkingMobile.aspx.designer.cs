public partial class TorrarixOutletAreaLinkingMobile
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.CheckBox chkHasSales;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.LinkButton lblLogout;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.GridView gdv;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
