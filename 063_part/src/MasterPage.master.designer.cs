public partial class MasterPage
{
    protected System.Web.UI.WebControls.Image Company_logo;
    protected System.Web.UI.WebControls.Label lblLogo;
    protected System.Web.UI.WebControls.Label lblLoginUname;
    protected System.Web.UI.WebControls.Button btnHome;
    protected System.Web.UI.WebControls.DropDownList ddlItemType;
    protected System.Web.UI.WebControls.TextBox txtHistory;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.HiddenField HiddenId;
    protected System.Web.UI.WebControls.ImageButton btnCust_Search;
    protected System.Web.UI.WebControls.LinkButton lnkBtnUnknownParty;
    protected System.Web.UI.WebControls.Repeater dltRSS;
}
