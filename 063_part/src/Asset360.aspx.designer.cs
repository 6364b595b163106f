public partial class Asset360
{
    protected System.Web.UI.WebControls.Image imgUpload;
    protected System.Web.UI.WebControls.Label lblAssetType;
    protected System.Web.UI.WebControls.Table tblAssetDetails;
    protected System.Web.UI.WebControls.GridView gvAssetAllocationHistory;
}
