// The controls of PriceListLinkingDetails.aspx that its code-behind uses.
public partial class PriceListLinkingDetails
{
    protected global::System.Web.UI.WebControls.DropDownList ddlPriceList;
    protected global::System.Web.UI.WebControls.Label lblApplicability;
    protected global::System.Web.UI.WebControls.DropDownList ddlGroup;
    protected global::System.Web.UI.WebControls.Label lblGroupValue;
    protected global::System.Web.UI.WebControls.DropDownList ddlGroupValue;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.CheckBox chkToDate;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
