public partial class ExportReportWithExcelObject
{
    protected global::System.Web.UI.WebControls.Button Button1;
}
