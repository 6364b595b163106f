public partial class ShortageReport
{
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox lblFromDt;
    protected global::System.Web.UI.WebControls.TextBox lblToDt;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label Label1;
}
