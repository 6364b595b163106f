public partial class AdvancedOptions
{
    protected System.Web.UI.HtmlControls.HtmlAnchor lblLink1;
    protected System.Web.UI.WebControls.Button btn1;
    protected System.Web.UI.HtmlControls.HtmlAnchor lblLink2;
    protected System.Web.UI.WebControls.Button btn2;
    protected System.Web.UI.HtmlControls.HtmlAnchor lblLink3;
    protected System.Web.UI.WebControls.Label lblPageHeader;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl inner;
    protected System.Web.UI.WebControls.Panel panelButton;
}
