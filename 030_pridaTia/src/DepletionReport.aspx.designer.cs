namespace pridaTia
{
    public partial class DepletionReport
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager Scriptmanager2;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected global::System.Web.UI.WebControls.Button btnLoadDistributor;
        protected global::System.Web.UI.WebControls.TextBox txtAreaName;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.DropDownList ddlSalesfor;
        protected global::System.Web.UI.WebControls.ListBox lstFlavour;
        protected global::System.Web.UI.WebControls.ListBox lstCustmrClass;
        protected global::System.Web.UI.WebControls.ListBox lstCustmrClass2;
        protected global::System.Web.UI.WebControls.ListBox lstDivision;
        protected global::System.Web.UI.WebControls.ListBox lstBrand;
        protected global::System.Web.UI.WebControls.ListBox lstCustSeg;
        protected global::System.Web.UI.WebControls.ListBox lstDistributor;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludePromotion;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludeInvoiceDetails;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnCSV;
        protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
        protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
        protected global::Smile.net.DataGridNavigator dgLeftNav;
        protected global::Smile.net.DataGridNavigator dgCenterNav;
        protected global::Smile.net.DataGridNavigator dgRightNav;
    }
}
