public partial class PremisesSelection
{
    protected System.Web.UI.WebControls.DataGrid grdControl;
}
