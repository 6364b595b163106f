public partial class CustomerLinkExcel
{
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.Label lblMessageCreate;
    protected System.Web.UI.WebControls.Label lblerrCreate;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Label errLbl;
}
