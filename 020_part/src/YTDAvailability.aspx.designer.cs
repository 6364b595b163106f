public partial class YTDAvailability
{
    protected global::System.Web.UI.WebControls.Label lblExec;
    protected global::System.Web.UI.WebControls.DropDownList ddlUser;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.Label lblCustClass;
    protected global::System.Web.UI.WebControls.DropDownList ddlCustClass;
    protected global::System.Web.UI.WebControls.CheckBox chkPrvYear;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.Label Label1;
}
