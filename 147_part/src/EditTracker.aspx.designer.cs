public partial class EditTracker
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMsg;
    protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDynamicLeft;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDynamicRight;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl FilesDiv;
    protected global::System.Web.UI.WebControls.HiddenField hdnFiles;
    protected global::System.Web.UI.WebControls.HiddenField hdfExistedFiles;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
