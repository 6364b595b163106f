public partial class AssetTypecClassificationInfo
{
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblAssetType;
    protected System.Web.UI.WebControls.DropDownList ddlAssetType;
    protected System.Web.UI.WebControls.DropDownList ddlClassification;
    protected System.Web.UI.WebControls.Button btnAddNew;
    protected System.Web.UI.WebControls.DataGrid dgBrand;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.WebControls.ListBox lbNodes;
}
