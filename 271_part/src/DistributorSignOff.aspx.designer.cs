public partial class DistributorSignOff
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected System.Web.UI.WebControls.Button btnFetchDist;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.CheckBox chkAllDistributor;
    protected System.Web.UI.WebControls.DataGrid grdDistributor;
}
