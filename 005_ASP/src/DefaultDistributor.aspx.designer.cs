public partial class DefaultDistributor
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMsg;
    protected global::System.Web.UI.WebControls.Label lblSuccessMsg;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.DropDownList ddlCustomerCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlCustomerValue;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.ListBox lstCustomerCriteria;
    protected global::System.Web.UI.WebControls.Label lblItem;
    protected global::System.Web.UI.WebControls.DropDownList ddlItemCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlItemValue;
    protected global::System.Web.UI.WebControls.ListBox lstItemCriteria;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblReport;
    protected global::System.Web.UI.WebControls.CheckBox chkAllCustomer;
    protected global::System.Web.UI.WebControls.GridView grdCustomer;
    protected global::System.Web.UI.WebControls.CheckBox chkAllItem;
    protected global::System.Web.UI.WebControls.GridView grdItem;
}
