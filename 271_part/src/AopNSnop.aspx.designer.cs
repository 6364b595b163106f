public partial class AopNSnop
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.DropDownList ddlType;
    protected System.Web.UI.WebControls.DropDownList ddlState;
    protected System.Web.UI.WebControls.Label lblCustomer;
    protected System.Web.UI.WebControls.DropDownList ddlCustomer;
    protected System.Web.UI.WebControls.Label lblQuarter;
    protected System.Web.UI.WebControls.DropDownList ddlQuarter;
    protected System.Web.UI.WebControls.TextBox txtYear;
    protected System.Web.UI.WebControls.Button btnCreateExcel;
    protected System.Web.UI.WebControls.Label lblCreateMessage;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.ListBox lstImportMessage;
}
