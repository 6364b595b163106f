public partial class SelsalixTemplateTableRelations
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.Label lblBaseTable;
    protected global::System.Web.UI.WebControls.DropDownList ddlBaseTable;
    protected global::System.Web.UI.WebControls.Label lblBaseTableColumn;
    protected global::System.Web.UI.WebControls.DropDownList ddlBaseTableColumn;
    protected global::System.Web.UI.WebControls.Label lblReferenceTable;
    protected global::System.Web.UI.WebControls.DropDownList ddlReferenceTable;
    protected global::System.Web.UI.WebControls.Label lblReferenceTableColumn;
    protected global::System.Web.UI.WebControls.DropDownList ddlReferenceTableColumn;
    protected global::System.Web.UI.WebControls.Button btnAddGrid;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.GridView gvTableRealations;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnAddToDtails;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
