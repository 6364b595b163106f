public partial class CustomerClassSequence
{
    protected System.Web.UI.WebControls.Label lblCustomerClassList;
    protected System.Web.UI.WebControls.ListBox lbItemSequence;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
