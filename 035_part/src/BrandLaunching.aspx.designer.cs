public partial class BrandLaunching
{
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected global::System.Web.UI.WebControls.CheckBoxList chkLstItems;
    protected global::System.Web.UI.WebControls.TextBox lblFromDt;
    protected global::System.Web.UI.WebControls.TextBox lblToDt;
    protected global::System.Web.UI.WebControls.TextBox txtNoOfMonths;
    protected global::System.Web.UI.WebControls.ListBox lstGroup;
    protected global::System.Web.UI.WebControls.Button btnAddRows;
    protected global::System.Web.UI.WebControls.ListBox lstRows;
    protected global::System.Web.UI.WebControls.Button btnRemoveRow;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btnOrderBy;
    protected global::System.Web.UI.WebControls.ListBox lstOrderBy;
    protected global::System.Web.UI.WebControls.Button btnRemoveOrderBy;
    protected global::System.Web.UI.WebControls.Button btnOrderUp;
    protected global::System.Web.UI.WebControls.Button btnOrderDown;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.Label Label1;
}
