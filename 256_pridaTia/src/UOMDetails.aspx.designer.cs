namespace pridaTia
{
    public partial class UOMDetails
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblHeading;
        protected global::System.Web.UI.WebControls.Label lblUOMDesc;
        protected global::System.Web.UI.WebControls.TextBox txtUOMDesc;
        protected global::System.Web.UI.WebControls.Label lblConvToBase;
        protected global::System.Web.UI.WebControls.Label txtConvToBase;
        protected global::System.Web.UI.WebControls.Label lblUOMKey;
        protected global::System.Web.UI.WebControls.DropDownList ddlUOMKey;
        protected global::System.Web.UI.WebControls.Label lblFormula;
        protected global::System.Web.UI.WebControls.Label txtFormula;
        protected global::System.Web.UI.WebControls.Label lblIsQuantity;
        protected global::System.Web.UI.WebControls.CheckBox chkIsQuantity;
        protected global::System.Web.UI.WebControls.Label lblConvFormula;
        protected global::System.Web.UI.WebControls.TextBox txtConvFormula;
        protected global::System.Web.UI.WebControls.Label errLabel;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
