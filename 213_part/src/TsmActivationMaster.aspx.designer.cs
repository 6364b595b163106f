public partial class TsmActivationMaster
{
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlActivation;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.DataGrid dgOutlet;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
}
