public partial class ItemLinkAndLogMappingAuto
{
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblTable;
}
