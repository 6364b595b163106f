public partial class OfflineEntry
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.RadioButtonList rblSelection;
    protected global::System.Web.UI.WebControls.Label lblDistUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Button btnCreateExcel;
    protected global::System.Web.UI.WebControls.Button btnDownload;
    protected global::System.Web.UI.WebControls.Label lblerrCreate;
    protected global::System.Web.UI.WebControls.Label lblMessageCreate;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Button btnImportExcel;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label errLbl;
}
