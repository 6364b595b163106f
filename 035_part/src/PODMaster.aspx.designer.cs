public partial class PODMaster
{
    protected System.Web.UI.WebControls.RadioButton rbtnInvoice;
    protected System.Web.UI.WebControls.RadioButton rbtnClaim;
    protected System.Web.UI.WebControls.RadioButton rbtnYetToBeUploaded;
    protected System.Web.UI.WebControls.RadioButton rbtnUploaded;
    protected System.Web.UI.WebControls.RadioButton rbtnAlreadyUploaded;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnClear;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblReport;
    protected System.Web.UI.WebControls.DataGrid dgPOD;
}
