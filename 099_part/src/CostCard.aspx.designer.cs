using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class CostCard
{
    protected HtmlHead Head1;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected Button btnGo;
    protected DataGrid dgForecastList;
    protected Button btnOctroiReimbursement;
    protected GridView GridView1;
    protected Label lblError;
    protected Button btnSave;
    protected TextBox txtAreaID;
    protected HtmlForm Form1;
}
