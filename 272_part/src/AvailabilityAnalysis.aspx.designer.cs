public partial class AvailabilityAnalysis
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlRow;
    protected global::System.Web.UI.WebControls.DropDownList ddlCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.Button btnAddCriteria;
    protected global::System.Web.UI.WebControls.Button btnRemoveCriteria;
    protected global::System.Web.UI.WebControls.ListBox lstCriteria;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
}
