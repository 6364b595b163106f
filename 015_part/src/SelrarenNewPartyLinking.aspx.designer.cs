public partial class SelrarenNewPartyDetails
{
    protected System.Web.UI.WebControls.Label lbloutletName;
    protected System.Web.UI.WebControls.Label lblcontactnumber;
    protected System.Web.UI.WebControls.Label lbloutletAddress;
    protected System.Web.UI.WebControls.Label lblOwnerName;
    protected System.Web.UI.WebControls.Label lblRouteNameI;
    protected System.Web.UI.WebControls.HiddenField hdfPartyid;
    protected System.Web.UI.WebControls.TextBox txtSearch;
    protected System.Web.UI.WebControls.HiddenField hfCustomerId;
    protected System.Web.UI.WebControls.RadioButtonList rblOutletName;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Label errLbl;
}
