namespace Sssdb
{
	public partial class SupplierLink
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.WebControls.Label lblDistributor;
		protected System.Web.UI.WebControls.DropDownList cmbDistributor;
		protected System.Web.UI.WebControls.Label lblSupplier;
		protected System.Web.UI.WebControls.DropDownList cmbSupplier;
		protected System.Web.UI.WebControls.Label lblOptions;
		protected System.Web.UI.WebControls.RadioButtonList rbnType;
		protected System.Web.UI.WebControls.CheckBox chkHasSales;
		protected System.Web.UI.WebControls.Label lblErrorMsg;
		protected System.Web.UI.WebControls.Button Export;
		protected System.Web.UI.WebControls.Button btSearch;
		protected System.Web.UI.WebControls.Button btReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.DataGrid dgSupplierLink;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	}
}
