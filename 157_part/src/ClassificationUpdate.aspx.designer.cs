public partial class ClassificationUpdate
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.DropDownList ddlSourceClassification;
    protected System.Web.UI.WebControls.DropDownList ddlSourceClassificationValue;
    protected System.Web.UI.WebControls.DropDownList ddlTargetClassification;
    protected System.Web.UI.WebControls.DropDownList ddlTargetClassificationValue;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
