public partial class OrderRecieveExcel
{
    protected global::System.Web.UI.WebControls.DropDownList ddlStockSales;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnCreateExcel;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Button btnImport;
    protected global::System.Web.UI.WebControls.Label lblMsg;
}
