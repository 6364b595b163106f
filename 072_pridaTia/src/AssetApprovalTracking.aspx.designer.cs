namespace pridaTia
{
    public partial class AssetApprovalTracking
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor anchorPendingAction;
        protected global::System.Web.UI.WebControls.Button btnPropose;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor anchorPropose;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor anchorSearch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNDF;
        protected global::System.Web.UI.WebControls.DropDownList ddlProposalType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divProposeHeading;
        protected global::System.Web.UI.WebControls.TextBox txtAssetPartyName;
        protected global::System.Web.UI.WebControls.HiddenField hdfAssetPartyId;
        protected global::System.Web.UI.WebControls.TextBox txtProposerId;
        protected global::System.Web.UI.WebControls.HiddenField hdfProposerId;
        protected global::System.Web.UI.WebControls.TextBox txtState;
        protected global::System.Web.UI.WebControls.HiddenField hdfStateId;
        protected global::System.Web.UI.WebControls.TextBox txtCity;
        protected global::System.Web.UI.WebControls.HiddenField hdfCityId;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::System.Web.UI.WebControls.TextBox txtContractExpire;
        protected global::System.Web.UI.WebControls.DropDownList ddlType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearchHeading;
        protected global::System.Web.UI.WebControls.Label lblPendingIssueRecord;
        protected global::System.Web.UI.WebControls.GridView grdPendingActions;
        protected global::AjaxControlToolkit.ModalPopupExtender AttachmentPopup;
        protected global::System.Web.UI.WebControls.FileUpload fuAttachment;
        protected global::System.Web.UI.WebControls.GridView grDAttachment;
        protected global::System.Web.UI.WebControls.Button btnSaveAttchment;
        protected global::AjaxControlToolkit.ModalPopupExtender ModalPopup1;
        protected global::System.Web.UI.WebControls.TextBox txtRemark;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPending;
        protected global::System.Web.UI.WebControls.DropDownList ddlProcess;
        protected global::System.Web.UI.WebControls.TextBox txtCustomerID;
        protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
        protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssetId;
        protected global::System.Web.UI.WebControls.Label lblExpiryIn;
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::System.Web.UI.WebControls.TextBox txtProposerRemark;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPropose;
        protected global::System.Web.UI.WebControls.GridView grdSearch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearch;
    }
}
