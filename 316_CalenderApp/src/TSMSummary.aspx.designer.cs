public partial class TSMSummary
{
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlTSM;
    protected global::System.Web.UI.WebControls.DropDownList ddlItemSize;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlOutletType;
    protected global::System.Web.UI.WebControls.DropDownList ddlOnOff;
    protected global::System.Web.UI.WebControls.DropDownList ddlCDOS;
    protected global::System.Web.UI.WebControls.CheckBox chkContract;
    protected global::System.Web.UI.WebControls.DropDownList ddlPromotion;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
