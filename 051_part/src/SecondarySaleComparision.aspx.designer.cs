public partial class SecondarySaleComparision
{
    protected System.Web.UI.WebControls.Label lblToDt;
    protected System.Web.UI.WebControls.TextBox txtNoOfDays;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.Button btnAddFavourite;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.GridView GridView2;
}
