using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Smile.net;

public partial class DepletionReport
{
    protected HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected Label Label1;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender calenderExtndr;
    protected Label Label2;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected LinkButton MyLnkButton;
    protected Button btnLoadDistributor;
    protected TextBox txtAreaName;
    protected TextBox txtAreaID;
    protected Label lblsalesfor;
    protected DropDownList ddlSalesfor;
    protected Label Label4;
    protected ListBox lstFlavour;
    protected Label Label5;
    protected ListBox lstCustmrClass;
    protected Label Label6;
    protected ListBox lstCustmrClass2;
    protected Label Label7;
    protected ListBox lstDivision;
    protected Label Label8;
    protected ListBox lstBrand;
    protected Label Label3;
    protected ListBox lstCustSeg;
    protected Label Label9;
    protected ListBox lstDistributor;
    protected CheckBox chkIncludePromotion;
    protected CheckBox chkIncludeInvoiceDetails;
    protected Button btnGo;
    protected Button btnCSV;
    protected LinkButton lnkBtnFavoutrite;
    protected Label lblRecentCriteria;
    protected Label lblErrorMsg;
    protected DataGrid dgReportGrid;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected HtmlForm Form1;
}
