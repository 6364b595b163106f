namespace pridaTia
{
    public partial class AddNewTile
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.DropDownList ddlTile;
        protected global::System.Web.UI.WebControls.DropDownList ddlSubMenu;
        protected global::System.Web.UI.WebControls.TextBox txtPageName;
        protected global::System.Web.UI.WebControls.TextBox txtPageAlias;
        protected global::System.Web.UI.WebControls.TextBox txtMenuDesc;
        protected global::System.Web.UI.WebControls.TextBox txtUrl;
        protected global::System.Web.UI.WebControls.DropDownList ddlColorTile;
        protected global::System.Web.UI.WebControls.TextBox txtSelectedColor;
        protected global::System.Web.UI.WebControls.FileUpload ImgUpload;
        protected global::System.Web.UI.WebControls.CheckBox chkIsFavourite;
        protected global::System.Web.UI.WebControls.CheckBox chkIsOperationsRights;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Label lblMsg;
        protected global::System.Web.UI.WebControls.Label lblErr;
    }
}
