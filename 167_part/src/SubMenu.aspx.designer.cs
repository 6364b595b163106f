public partial class SubMenu
{
    protected System.Web.UI.HtmlControls.HtmlAnchor lblMenu;
    protected System.Web.UI.WebControls.Button btn1;
    protected System.Web.UI.HtmlControls.HtmlAnchor lblLink2;
    protected System.Web.UI.WebControls.Button btn2;
    protected System.Web.UI.HtmlControls.HtmlAnchor lblLink3;
    protected System.Web.UI.WebControls.Button btn3;
    protected System.Web.UI.WebControls.Label lblPageHeader;
    protected System.Web.UI.HtmlControls.HtmlGenericControl btnDiv;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hdnImageId;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hdnImageName;
}
