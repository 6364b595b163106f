public partial class OnlineEntry
{
    protected System.Web.UI.WebControls.RadioButtonList rbSelection;
    protected System.Web.UI.WebControls.Label lblDist;
    protected System.Web.UI.WebControls.DropDownList ddlDist;
    protected System.Web.UI.WebControls.Label lblNote;
    protected System.Web.UI.WebControls.Label lblWarning;
    protected System.Web.UI.WebControls.Panel monthPanel;
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.Panel pnlDaily;
    protected System.Web.UI.WebControls.TextBox txtInvoiceDate;
    protected System.Web.UI.WebControls.HiddenField hdfValue;
    protected System.Web.UI.WebControls.Button btnProcessDaily;
    protected System.Web.UI.WebControls.RadioButtonList rbCriteria;
    protected System.Web.UI.WebControls.Panel custPanel;
    protected System.Web.UI.WebControls.TextBox txtCustHistory;
    protected System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected System.Web.UI.WebControls.Panel allPanel;
    protected System.Web.UI.WebControls.DropDownList ddlFill;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnClear;
    protected System.Web.UI.WebControls.Button btnProcessData;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.Label errLabel;
    protected System.Web.UI.WebControls.GridView gdv;
}
