public partial class DistributorDayWiseDBDifference
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.TextBox txtDistributor;
    protected System.Web.UI.WebControls.TextBox txtFileType;
    protected System.Web.UI.WebControls.Label txtConsolidatedDifference;
    protected System.Web.UI.WebControls.HiddenField daywiseDifferenceDataId;
    protected System.Web.UI.WebControls.Button btnDownloadDifferential;
    protected System.Web.UI.WebControls.Button btnDownloadConsolidated;
    protected System.Web.UI.WebControls.DataGrid dgDistributorDayWiseDBDifference;
}
