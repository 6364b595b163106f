public partial class GrowthCompare
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlQuarter;
    protected global::System.Web.UI.WebControls.DropDownList ddlParty;
    protected global::System.Web.UI.WebControls.DropDownList ddlItem;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExit;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.GridView gridComparision;
}
