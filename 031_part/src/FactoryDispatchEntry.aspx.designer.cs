public partial class FactoryDispatchEntry
{
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgDispatchEntry;
}
