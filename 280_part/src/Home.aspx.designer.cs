public partial class Home
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.LinkButton lnkBtnUnknownParty;
    protected System.Web.UI.WebControls.LinkButton lnkBtnUnknownItem;
    protected System.Web.UI.WebControls.Label lblDashBoard;
}
