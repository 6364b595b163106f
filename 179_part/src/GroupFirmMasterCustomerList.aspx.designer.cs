public partial class GroupFirmMasterCustomerList {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlFirmList;
    protected global::System.Web.UI.WebControls.Button btnGetList;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.WebControls.GridView dgCustList;
}
