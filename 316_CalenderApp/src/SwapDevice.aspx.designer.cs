public partial class SwapDevice
{
    protected global::System.Web.UI.WebControls.Label lblUserFrom;
    protected global::System.Web.UI.WebControls.Label lblUserFromName;
    protected global::System.Web.UI.WebControls.Label lblUserTo;
    protected global::System.Web.UI.WebControls.DropDownList ddlUserTo;
    protected global::System.Web.UI.WebControls.Button btnUserSwap;
    protected global::System.Web.UI.WebControls.Label LblDeviceFrom;
    protected global::System.Web.UI.WebControls.Label LblDeviceFromName;
    protected global::System.Web.UI.WebControls.Label LblDeviceTo;
    protected global::System.Web.UI.WebControls.DropDownList ddlDeviceTo;
    protected global::System.Web.UI.WebControls.Button btnSwapDevice;
    protected global::System.Web.UI.WebControls.Label lblerror;
}
