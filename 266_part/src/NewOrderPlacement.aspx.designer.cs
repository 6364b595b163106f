#pragma warning disable 1591

public partial class NewOrderPlacement {

    /// <summary>
    /// form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// ddlDistributor control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;

    /// <summary>
    /// btnSearch control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btnSearch;

    /// <summary>
    /// dgOrder control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DataGrid dgOrder;
}
