namespace pridaTia
{
    public partial class ResendNOCLink
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.HtmlControls.HtmlInputHidden selectedPanel;
        protected System.Web.UI.WebControls.HiddenField hdnIsPostback;
        protected System.Web.UI.WebControls.CheckBox chkNocTemplate;
        protected System.Web.UI.WebControls.Button btnDownloadTemplate;
        protected System.Web.UI.WebControls.FileUpload fileUpload;
        protected System.Web.UI.WebControls.Button btnValidate;
        protected System.Web.UI.WebControls.Button btnImport;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.GridView gvErrorValidation;
        protected System.Web.UI.WebControls.ListBox lstChannelPartner;
        protected System.Web.UI.WebControls.DropDownList ddlLinkType;
        protected System.Web.UI.WebControls.Label lblNOC;
        protected System.Web.UI.WebControls.Button btnPreview;
        protected System.Web.UI.WebControls.Button btnSendLink;
        protected System.Web.UI.WebControls.Label lblResendMessage;
        protected System.Web.UI.WebControls.GridView gvSelectedPreview;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
