namespace pridaTia
{
    public partial class FetchAccessRightsUsers
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.Label lblSuccessMsg;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
    }
}
