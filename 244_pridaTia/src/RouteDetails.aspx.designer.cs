namespace pridaTia
{
    public partial class RouteDetails
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.HtmlControls.HtmlHead HEAD1;
        protected global::System.Web.UI.ScriptManager Scriptmanager3;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.Label lblName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label lblAlias;
        protected global::System.Web.UI.WebControls.TextBox txtAlias;
        protected global::System.Web.UI.WebControls.Label lblArea;
        protected global::System.Web.UI.WebControls.TextBox txtAreaName;
        protected global::System.Web.UI.WebControls.Button btnGetAreaTree;
        protected global::System.Web.UI.WebControls.ListBox lstArea;
        protected global::System.Web.UI.WebControls.Button btnAddArea;
        protected global::System.Web.UI.WebControls.Button btnRemoveArea;
        protected global::System.Web.UI.WebControls.Label lblActive;
        protected global::System.Web.UI.WebControls.CheckBox chkActive;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.Label errLabel;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    }
}
