namespace pridaTia
{
    public partial class MenuAccessRights
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblAccessFor;
        protected System.Web.UI.WebControls.DropDownList cmbAccessFor;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnGo;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnBack;
        protected System.Web.UI.WebControls.CheckBox chkMVP;
        protected System.Web.UI.WebControls.Label lblSuccessMsg;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.CheckBox chkAllRights;
        protected System.Web.UI.WebControls.DataGrid grdControl;
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected System.Web.UI.HtmlControls.HtmlTable tblMenus;
        protected System.Web.UI.HtmlControls.HtmlGenericControl outerDiv;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
