#pragma warning disable 1591

public partial class MetroUI {
    protected global::System.Web.UI.WebControls.Image Company_logo;
    protected global::System.Web.UI.WebControls.Label lblLogo;
    protected global::System.Web.UI.WebControls.Label lblLoginUname;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.DropDownList ddlItemType;
    protected global::System.Web.UI.WebControls.TextBox txtHistory;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::System.Web.UI.WebControls.HiddenField HiddenId;
    protected global::System.Web.UI.WebControls.DataList dltRSS;
    protected global::System.Web.UI.WebControls.Panel panelRecent;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblRecent;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Panel panelListOfRecent;
    protected global::System.Web.UI.WebControls.Panel Panel7;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::System.Web.UI.WebControls.Panel panelListOfFavourites;
    protected global::System.Web.UI.WebControls.Panel panelRecentOverlap;
    protected global::System.Web.UI.WebControls.Panel masterContent;
}
