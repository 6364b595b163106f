// Control fields of the page's markup (GenerateOrderPlaced).
public partial class GenerateOrderPlaced {
    protected global::System.Web.UI.WebControls.DropDownList ddlDistillery;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtDate;
    protected global::System.Web.UI.WebControls.Button btnSearch;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.DataGrid dgOrder;
}
