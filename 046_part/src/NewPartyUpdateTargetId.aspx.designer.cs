public partial class NewPartyUpdateTargetId
{
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.GridView grdIssueList;
    protected System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected System.Web.UI.WebControls.Label errCreateInsertLbl;
}
