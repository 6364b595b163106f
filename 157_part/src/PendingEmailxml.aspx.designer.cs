public partial class PendingEmailxml
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.CheckBox chkAllDistributor;
    protected System.Web.UI.WebControls.GridView grdPendingEmail;
    protected System.Web.UI.WebControls.Button BtnDelete;
    protected System.Web.UI.WebControls.Label lblMessage;
}
