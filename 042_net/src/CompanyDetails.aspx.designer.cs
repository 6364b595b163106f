public partial class CompanyDetails
{
    protected System.Web.UI.HtmlControls.HtmlHead HEAD1;
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Label lblActive;
    protected System.Web.UI.WebControls.CheckBox IsCompetitor;
    protected System.Web.UI.WebControls.Label errLabel;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
