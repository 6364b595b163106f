namespace pridaTia
{
    public partial class SchemeMaster
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblMsg;
        protected System.Web.UI.WebControls.TextBox txtSchemeName;
        protected System.Web.UI.WebControls.TextBox lblFromDt;
        protected System.Web.UI.WebControls.Label lblLicenceType;
        protected System.Web.UI.WebControls.DropDownList ddlLicenceType;
        protected System.Web.UI.WebControls.Label lblItem;
        protected System.Web.UI.WebControls.TextBox txtItemCode;
        protected AjaxControlToolkit.AutoCompleteExtender aceCname;
        protected System.Web.UI.WebControls.HiddenField hdfItemid;
        protected System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected System.Web.UI.WebControls.TextBox txtAreaName;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        protected System.Web.UI.WebControls.Button btnSelectedRecord;
        protected System.Web.UI.WebControls.Button Export;
        protected System.Web.UI.WebControls.Button Text;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected System.Web.UI.WebControls.DataGrid dgScheme;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
    }
}
