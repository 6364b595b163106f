public partial class OctoriZoneSequence
{
    protected System.Web.UI.WebControls.Label lblOctriZone;
    protected System.Web.UI.WebControls.ListBox lbItemSequence;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
