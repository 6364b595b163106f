public partial class MDMCustomerList
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.RadioButtonList rbnType;
    protected System.Web.UI.WebControls.DataGrid dgMDMCustomers;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.HtmlControls.HtmlForm frmMDMCustomers;
}
