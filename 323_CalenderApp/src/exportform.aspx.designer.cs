public partial class ExportForm
{
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Cancel;
}
