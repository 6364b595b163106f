public partial class DistributorSalesSettingsDetails
{
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.Label lblDist;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlModuleType;
    protected global::System.Web.UI.WebControls.DropDownList ddlFileType;
    protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
    protected global::System.Web.UI.WebControls.RadioButtonList rbQtyEntered;
    protected global::System.Web.UI.WebControls.RadioButtonList rbUnit;
    protected global::System.Web.UI.WebControls.RadioButtonList rbGranularity;
    protected global::System.Web.UI.WebControls.RadioButtonList rbDisplay;
    protected global::System.Web.UI.WebControls.RadioButtonList rbPF;
    protected global::System.Web.UI.WebControls.RadioButtonList rbDS;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label errLabel;
}
