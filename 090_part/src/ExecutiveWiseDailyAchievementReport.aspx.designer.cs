public partial class ExecutiveWiseDailyAchievementReport
{
    protected System.Web.UI.WebControls.Label lblUsers;
    protected System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
