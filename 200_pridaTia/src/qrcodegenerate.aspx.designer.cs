namespace pridaTia
{
    public partial class QRCodeGenerate
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Table tblQRCode;
        protected System.Web.UI.WebControls.Button btnCancel;
    }
}
