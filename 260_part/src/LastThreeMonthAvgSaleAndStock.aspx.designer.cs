public partial class LastThreeMonthAvgSaleAndStock
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.CheckBox chkOwnedBrand;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.ListBox lstBrand;
    protected System.Web.UI.WebControls.Label lblMonthYear;
    protected System.Web.UI.WebControls.DropDownList ddlMonthYear;
    protected System.Web.UI.WebControls.RadioButtonList rdoSalesAndStock;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.ImageButton btnExport;
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblTable;
    protected System.Web.UI.HtmlControls.HtmlForm frmLastAvgSaleAndStock;
}
