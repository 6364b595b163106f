public partial class PartyMasterExcelSheet
{
    protected global::System.Web.UI.WebControls.DropDownList ddlTSMName;
    protected global::System.Web.UI.WebControls.Button btnCreate;
}
