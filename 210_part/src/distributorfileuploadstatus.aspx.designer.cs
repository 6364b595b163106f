public partial class DistributorFileUploadStatus
{
    protected System.Web.UI.HtmlControls.HtmlHead HeadDFS;
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.TextBox txtDate;
    protected AjaxControlToolkit.CalendarExtender calExtender;
    protected System.Web.UI.WebControls.Label lblNDays;
    protected System.Web.UI.WebControls.TextBox txtNDays;
    protected System.Web.UI.WebControls.Label lblState;
    protected System.Web.UI.WebControls.ListBox chkState;
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    protected System.Web.UI.WebControls.Label lblDistributorType;
    protected System.Web.UI.WebControls.DropDownList ddlDistributorType;
    protected System.Web.UI.WebControls.Label lblDistributorGroup;
    protected System.Web.UI.WebControls.DropDownList ddlDistributorGroup;
    protected System.Web.UI.WebControls.Label lblDistributorName;
    protected System.Web.UI.WebControls.TextBox txtDistributorName;
    protected AjaxControlToolkit.AutoCompleteExtender aceDistributor;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnAddFavourite;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvNDays;
    protected System.Web.UI.WebControls.RangeValidator rvNDays;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.GridView gvDistFileStatus;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
