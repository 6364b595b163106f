public partial class ShipmentSummary
{
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgSummary;
}
