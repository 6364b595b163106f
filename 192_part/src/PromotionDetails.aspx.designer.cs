public partial class PromotionDetails
{
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.Label lblDistributorValue;
    protected System.Web.UI.WebControls.Label lblICode;
    protected System.Web.UI.WebControls.Label lblICodeValue;
    protected System.Web.UI.WebControls.TextBox txtPromotionID;
    protected System.Web.UI.WebControls.TextBox txtFromDt;
    protected System.Web.UI.WebControls.TextBox txtToDt;
    protected System.Web.UI.WebControls.Label lblDetailsItem;
    protected System.Web.UI.WebControls.TextBox txtItemCode;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected System.Web.UI.WebControls.HiddenField hdfItemid;
    protected System.Web.UI.WebControls.TextBox txtRatio;
    protected System.Web.UI.WebControls.CheckBox chkReverseFromSales;
    protected System.Web.UI.WebControls.CheckBox chkAddToSale;
    protected System.Web.UI.WebControls.CheckBox chkReverseFromPur;
    protected System.Web.UI.WebControls.CheckBox chkAddToPur;
    protected System.Web.UI.WebControls.CheckBox chkReverseFromAdj;
    protected System.Web.UI.WebControls.CheckBox chkAddToAdj;
    protected System.Web.UI.WebControls.TextBox txtPromotionDetailsID;
    protected System.Web.UI.WebControls.Button btSaveDetails;
    protected System.Web.UI.WebControls.DataGrid dgPromotionDetails;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
