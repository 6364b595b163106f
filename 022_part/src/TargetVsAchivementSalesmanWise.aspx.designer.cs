public partial class TargetVsAchivementSalesmanWise
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected System.Web.UI.WebControls.LinkButton btnAddFavourite;
    protected System.Web.UI.WebControls.Label lblUser;
    protected System.Web.UI.WebControls.DropDownList cmbUser;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.DropDownList cmbBrand;
    protected System.Web.UI.WebControls.Label lblCustClass;
    protected System.Web.UI.WebControls.DropDownList cmbCustomerClass;
    protected System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.Label lblOctroiZone;
    protected System.Web.UI.WebControls.DropDownList cmbOctroiZone;
    protected System.Web.UI.WebControls.Label lblDivision;
    protected System.Web.UI.WebControls.DropDownList cmbDivision;
    protected System.Web.UI.WebControls.Label lblMonth;
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.Label lblYear;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExportExcel;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
