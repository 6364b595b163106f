using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class SelsalixTemplateMaster
{
    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Button btnGo;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected DataGrid dgTemplateMasters;
    protected HtmlForm Form1;
}
