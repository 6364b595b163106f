public partial class TrackingDetails
{
    protected global::System.Web.UI.WebControls.DropDownList ddlTrackerId;
    protected global::System.Web.UI.WebControls.DropDownList ddlFilter;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDynamic;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button DefaultExport;
    protected global::System.Web.UI.WebControls.Label lblMsg;
    protected global::System.Web.UI.WebControls.Label lblNote;
    protected global::System.Web.UI.WebControls.DataGrid grdTracker;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
}
