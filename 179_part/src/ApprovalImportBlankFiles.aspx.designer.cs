public partial class ApprovalImportBlankFiles {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.ListBox lstRejectType;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.GridView gvBlankFileDetails;
    protected global::System.Web.UI.WebControls.Button btnProcess;
}
