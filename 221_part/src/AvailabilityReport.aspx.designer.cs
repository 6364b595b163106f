public partial class AvailabilityReport
{
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.Label lblLicence;
    protected global::System.Web.UI.WebControls.GridView grdLicense;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label Label1;
}
