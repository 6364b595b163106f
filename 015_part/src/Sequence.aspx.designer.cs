public partial class Sequence
{
    protected System.Web.UI.WebControls.ListBox lstSize;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button btnSave;
}
