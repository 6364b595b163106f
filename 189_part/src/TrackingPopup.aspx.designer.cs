public partial class TrackingPopup
{
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDynamic;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea txtRemark;
    protected global::System.Web.UI.WebControls.Label lblMsg;
}
