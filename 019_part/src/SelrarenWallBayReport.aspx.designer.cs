public partial class SelrarenWallBayReport
{
    protected global::System.Web.UI.WebControls.Label lblErrormsg;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trgr;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Table tblInformation;
    protected global::System.Web.UI.WebControls.Table tblSales;
    protected global::System.Web.UI.WebControls.Label lblTableEC;
    protected global::System.Web.UI.WebControls.Label lblTableVG;
    protected global::System.Web.UI.WebControls.Label lbltablePC;
}
