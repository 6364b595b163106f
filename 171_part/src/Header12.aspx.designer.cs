public partial class Header12
{
    protected System.Web.UI.WebControls.Label lblName;
}
