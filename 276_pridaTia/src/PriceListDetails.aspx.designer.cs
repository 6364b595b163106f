namespace pridaTia
{
    public partial class PriceListDetails
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        protected System.Web.UI.WebControls.DropDownList ddlApplicability;
        protected System.Web.UI.WebControls.Label lblDetailsItem;
        protected System.Web.UI.WebControls.TextBox txtItemCode;
        protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
        protected AjaxControlToolkit.AutoCompleteExtender aceCname;
        protected System.Web.UI.WebControls.HiddenField hdfItemid;
        protected System.Web.UI.WebControls.TextBox txtRatePerUnit;
        protected System.Web.UI.WebControls.Panel PanelRate;
        protected System.Web.UI.WebControls.TextBox txtPriceListDetailsID;
        protected System.Web.UI.WebControls.Button btSaveDetails;
        protected System.Web.UI.WebControls.DataGrid dgPriceListDetails;
        protected System.Web.UI.WebControls.TextBox txtRemarks;
        protected System.Web.UI.WebControls.FileUpload fileUpload;
        protected System.Web.UI.WebControls.HiddenField hdnFiles;
        protected System.Web.UI.HtmlControls.HtmlGenericControl FilesDiv;
        protected System.Web.UI.WebControls.HiddenField hdfExistedFiles;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.Button btnUpdateTransaction;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.Label lblMessage;
    }
}
