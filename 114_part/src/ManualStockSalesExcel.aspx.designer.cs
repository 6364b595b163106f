using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class ManualStockSalesExcel
{
    protected HtmlHead Head1;
    protected Label lblDistributor;
    protected DropDownList ddlStockSales;
    protected Label Label2;
    protected TextBox txtFromDate;
    protected Label Label1;
    protected TextBox txtToDate;
    protected Button btnCreateExcel;
    protected Label lblMsg;
    protected FileUpload FileUpload1;
    protected Button btnImport;
    protected HtmlForm Form1;
}
