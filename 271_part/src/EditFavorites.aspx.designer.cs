public partial class EditFavorites
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.TextBox pridaTia;
    protected System.Web.UI.WebControls.TextBox txtTitleAlias;
    protected System.Web.UI.WebControls.TextBox txtMultiCriteria;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.RadioButton rdoBtnBarGraph;
    protected System.Web.UI.WebControls.RadioButton rdoBtnLineGraph;
    protected System.Web.UI.WebControls.RadioButton rdoBtnPieGraph;
    protected System.Web.UI.WebControls.DropDownList cmbAction;
    protected System.Web.UI.WebControls.RadioButtonList rblShowFavtAs;
    protected System.Web.UI.WebControls.RadioButton rbtlBody;
    protected System.Web.UI.WebControls.RadioButton rbtlAttachment;
    protected System.Web.UI.WebControls.DropDownList cmbFrequency;
    protected System.Web.UI.WebControls.CheckBoxList chkDay;
    protected System.Web.UI.WebControls.DropDownList cmbSendAt;
    protected System.Web.UI.WebControls.TextBox txtSendAt;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Mail;
    protected System.Web.UI.WebControls.TextBox txtStartTime;
    protected System.Web.UI.WebControls.TextBox txtEndTime;
    protected System.Web.UI.WebControls.TextBox txtPollingminutes;
    protected System.Web.UI.HtmlControls.HtmlGenericControl None;
    protected System.Web.UI.WebControls.CheckBox chkExecPerUser;
    protected System.Web.UI.WebControls.CheckBox chkIsCompanyDashboard;
    protected System.Web.UI.WebControls.CheckBox ChkIsPreProcessed;
    protected System.Web.UI.WebControls.CheckBox ChkIsDashboard;
    protected System.Web.UI.WebControls.DropDownList ddlUserType;
    protected System.Web.UI.WebControls.CheckBox chkAllRights;
    protected System.Web.UI.WebControls.DataGrid grdControl;
    protected System.Web.UI.WebControls.ListBox lsbxUsers;
    protected System.Web.UI.WebControls.Button btUpdate;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.WebControls.Button btUpdateSalesCriteria;
}
