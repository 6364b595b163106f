public partial class PartyWiseBrandWiseContribution
{
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.CheckBox chkAllBrand;
    protected global::System.Web.UI.WebControls.CheckBoxList chkBrand;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.TextBox txtTopNo;
    protected global::System.Web.UI.WebControls.DataGrid dgPartyWiseBrandWiseContribution;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
