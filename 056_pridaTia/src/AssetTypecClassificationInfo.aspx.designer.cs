namespace pridaTia
{

    public partial class AssetTypecClassificationInfo
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblAssetType;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssetType;
        protected global::System.Web.UI.WebControls.Label lblClassification;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
        protected global::System.Web.UI.WebControls.Button btnAddNew;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.DataGrid dgBrand;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected global::System.Web.UI.WebControls.Button btAdd;
        protected global::System.Web.UI.WebControls.Button btDelete;
        protected global::System.Web.UI.WebControls.Button btCancel;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
