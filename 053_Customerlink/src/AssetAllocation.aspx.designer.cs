public partial class AssetAllocation
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.HiddenField hidtab;
    protected System.Web.UI.WebControls.Button btnAllocation;
    protected System.Web.UI.WebControls.Button btnDeAllocation;
    protected System.Web.UI.WebControls.DropDownList ddlUserType;
    protected System.Web.UI.WebControls.TextBox txtDeAllocateUser;
    protected AjaxControlToolkit.AutoCompleteExtender aceDeAllocateUser;
    protected System.Web.UI.WebControls.HiddenField hdnDeAllocateUserId;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender2;
    protected System.Web.UI.WebControls.TextBox txtDeAllocatedDate;
    protected AjaxControlToolkit.CalendarExtender txtDeAllocatedDate_CalendarExtender;
    protected System.Web.UI.WebControls.TextBox txtRemarks;
    protected System.Web.UI.WebControls.Button btnDeAllocate;
    protected System.Web.UI.WebControls.RadioButtonList chkDeAllocationAsset;
    protected System.Web.UI.WebControls.ImageButton btnCust_Search;
    protected System.Web.UI.WebControls.Label lblDeAllocateMessage;
    protected System.Web.UI.HtmlControls.HtmlGenericControl idDeAllocation;
    protected System.Web.UI.WebControls.DropDownList ddlAssetType;
    protected System.Web.UI.WebControls.Button btnGetAsset;
    protected System.Web.UI.WebControls.ListBox chkAsset;
    protected System.Web.UI.HtmlControls.HtmlGenericControl idAllocation;
    protected System.Web.UI.WebControls.GridView gvAssetInfo;
    protected System.Web.UI.HtmlControls.HtmlGenericControl idAssetInfo;
    protected System.Web.UI.WebControls.DropDownList ddlAllocationFor;
    protected System.Web.UI.WebControls.TextBox txtUser;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected System.Web.UI.WebControls.HiddenField hdfUserId;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
    protected System.Web.UI.WebControls.Button btnAllocate;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.HtmlControls.HtmlGenericControl idUser;
    protected System.Web.UI.HtmlControls.HtmlForm frmIssueAllocation;
}
