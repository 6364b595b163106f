public partial class PackwiseAvailabilityReport
{
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.TextBox txtFromDt;
    protected System.Web.UI.WebControls.Label lblExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlUser;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.Label lblCustClass;
    protected System.Web.UI.WebControls.DropDownList ddlCustClass;
    protected System.Web.UI.WebControls.TextBox txtToDt;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    protected System.Web.UI.WebControls.Button btnAddFavourite;
    protected System.Web.UI.WebControls.Label lblDataGrid;
}
