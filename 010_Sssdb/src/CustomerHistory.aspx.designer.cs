public partial class CustomerHistory
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivCustomer;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.TextBox txt_customer;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.Label lblCustomerNameMaster;
    protected global::System.Web.UI.WebControls.Label lblItem;
    protected global::System.Web.UI.WebControls.RadioButtonList rbnType;
    protected global::System.Web.UI.WebControls.RadioButtonList rbnOrderBy;
    protected global::System.Web.UI.WebControls.Button btnDisplay;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Button btnText;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtHidden;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtHiddenMain;
    protected global::AjaxControlToolkit.Accordion accCustHistory;
    protected global::AjaxControlToolkit.AccordionPane accPanGroupCust;
    protected global::AjaxControlToolkit.AccordionPane accPanGroupTotal;
    protected global::System.Web.UI.WebControls.DataGrid dgGroupCustomerHistory;
    protected global::System.Web.UI.WebControls.GridView grdCustAndTotal;
}
