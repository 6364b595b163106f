#pragma warning disable 1591

public partial class CompanyPurchasesImporting {

    /// <summary>
    /// form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// fupImportCSV control.
    /// </summary>
    protected global::System.Web.UI.WebControls.FileUpload fupImportCSV;

    /// <summary>
    /// btnExecute control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btnExecute;

    /// <summary>
    /// lblErrorMessage control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;

    /// <summary>
    /// lblProgressMessage control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblProgressMessage;
}
