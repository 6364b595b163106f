/*
 * Lets a user search contracts and page through the results in a grid. Each contract is joined to
 * its customer name and asset-type name, and the search can be narrowed by a customer-name
 * substring and an asset type. On the first request the asset-type dropdown is filled and the
 * pagers are hidden. The Go and selected-record buttons run the same parameterised query, reset
 * the grid to page 0 and store the resulting DataSet in Session["ds"]. The three navigator
 * controls set the page index, rebind from that session copy through BindGrid, and record paging
 * figures in session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Smile.net;
using System.Configuration;


	public partial class ContractMaster : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblCustomerName;
		protected System.Web.UI.WebControls.TextBox txtCustomerName;
		protected System.Web.UI.WebControls.Label lblAssetType;
		protected System.Web.UI.WebControls.DropDownList ddlAssetType;
		protected System.Web.UI.WebControls.Button btnGo;
		protected System.Web.UI.WebControls.Button btnReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.DataGrid dgContractMaster;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		/// <summary>
		/// The three navigators pass the target page index in CommandArgument as a boxed int, and
		/// navigatorSetting always shows or hides them together.
		/// </summary>
		protected Smile.net.DataGridNavigator dgLeftNav;
		protected Smile.net.DataGridNavigator dgCenterNav;
		protected Smile.net.DataGridNavigator dgRightNav;
		protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm frmContractMaster;

		private GenClass genClass = new GenClass();
		private Export export = new Export();

		string strLoginId=String.Empty;
		string strUserAreaId = String.Empty;
		/// <summary>
		/// Read once per page instance for the dropdown fill; the search handlers read the same app
		/// setting again on their own.
		/// </summary>
		string connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		/// <summary>
		/// Per-request copies of two session values, used by the navigator handlers to compute
		/// Session["Pages"].
		/// </summary>
		private int Oldds;
		private int PageCount;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The button disables itself in the browser and then posts back through the generated
			// postback reference, because a disabled button does not submit itself; this blocks a
			// double click from starting two searches.
			this.btnGo.Attributes.Add("onclick", "this.disabled=true;" 
				+ ClientScript.GetPostBackEventReference(this.btnGo, "").ToString());

			strLoginId = (String)Session["LoginId"];

			
			// Runs on the first request only, so a postback keeps the user's dropdown selection
			// and does not rebind it.
			if(this.Page.IsPostBack==false)
			{
				this.ddlAssetType.DataSource=genClass.FillCombo(connectionString,"",
					"select Id as Id,Name as name from subgroupmaster where groupid = 'ASSETTYPE' order by name");

				this.ddlAssetType.DataTextField="Name";
				this.ddlAssetType.DataValueField="Id";
				this.ddlAssetType.DataBind();

				// The placeholder sits at index 0 with an empty value, and the handlers test
				// SelectedIndex > 0, so choosing it means no asset-type filter.
				ListItem Item = new ListItem("Select AssetType", "");
				this.ddlAssetType.Items.Insert(0, Item);
					
				// The pagers stay hidden until a search returns rows.
				navigatorSetting(false);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
			this.dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
			this.dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// The index is reset to 0 first so that a new result set never opens on a page index left
		/// over from an earlier, longer result.
		/// </summary>
		protected void btnGo_Click(object sender, System.EventArgs e)
		{
			this.dgContractMaster.CurrentPageIndex=0;

			OdbcConnection  Con= new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

			DataSet TempDs = new DataSet();

			string custname =string.Empty;
			string eqpname =string.Empty;
			string assettype =string.Empty;
			string SqlStr =string.Empty;
			string StrFilter =string.Empty;

			custname=this.txtCustomerName.Text;
			assettype =ddlAssetType.SelectedValue.ToString();

			// The WHERE clause holds only the join conditions; optional filters are appended after
			// it with " and ...".
			SqlStr ="select c.Id, um.Party as Customer,sgm.Name as Asset,c.FromDate,c.ToDate from Contract c,pcustomer um,subgroupmaster sgm where c.CustomerId=um.CustomerId and c.AssetTypeId=sgm.Id";

			// Example: "acme" adds " and um.Party like ?", and its parameter below becomes
			// "%acme%", which matches the text anywhere in the party name.
			if(custname.Length>0)
				StrFilter=" and um.Party like ?";
	
			// With both filters the SQL ends "... and um.Party like ? and assettypeid = ?".
			if(ddlAssetType.SelectedIndex > 0)
				StrFilter= StrFilter + " and assettypeid = ?";
			
			if(StrFilter.Length>0)
				SqlStr+=StrFilter;

			// ODBC binds "?" placeholders by position and ignores the "@" names, so the parameters
			// must be added in the same order as the filters above.
			OdbcDataAdapter OdbcDa = new OdbcDataAdapter(SqlStr,Con);
			if(custname.Length>0)
				OdbcDa.SelectCommand.Parameters.AddWithValue("@Party", "%"+custname+"%");
			if(ddlAssetType.SelectedIndex > 0)
				OdbcDa.SelectCommand.Parameters.AddWithValue("@AssetTypeId", assettype);
			// A timeout of 0 makes the command wait with no time limit.
			OdbcDa.SelectCommand.CommandTimeout=0;
			OdbcDa.Fill(TempDs);
			
			this.dgContractMaster.DataSource=TempDs;
			this.dgContractMaster.DataBind();
			// BindGrid reads this DataSet back on every page change, so a search must run before a
			// navigator is used.
			Session["ds"]=this.dgContractMaster.DataSource;
			
			// Items.Count counts only the rows on the current page; zero hides the pagers.
			if(this.dgContractMaster.Items.Count>0)
				navigatorSetting(true);
			else
				navigatorSetting(false);
		}

		/// <summary>
		/// Index 0 selects the "Select AssetType" placeholder again, and binding a null source
		/// empties the grid.
		/// </summary>
		protected void btnReset_Click(object sender, System.EventArgs e)
		{
			this.txtCustomerName.Text="";
			this.ddlAssetType.SelectedIndex=0;
			this.dgContractMaster.DataSource=null;
			this.dgContractMaster.DataBind();
			navigatorSetting(false);
			this.btnSelectedRecord.Visible = false;
		}
		/// <summary>
		/// A CommandArgument that is not a boxed int makes the cast throw.
		/// </summary>
		private void dgLeftNav_Command(Object sender, CommandEventArgs e)
		{
		this.dgContractMaster.CurrentPageIndex =  (int)e.CommandArgument;
		BindGrid();		
		
		// Example: 4 pages with 10 rows on the current page give Pages = 40. On a final page
		// holding 3 rows the same code gives 12.
		Session["AssetMasterPgIndex"]=dgContractMaster.CurrentPageIndex;
		Session["AssetMasterPgCount"]=dgContractMaster.PageCount;	
		Session["OldDataSet"]=this.dgContractMaster.Items.Count;		
		PageCount=Convert.ToInt32(Session["AssetMasterPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);

		//	calculating the combined count of all the Pages
		Session["Pages"] = PageCount * Oldds ;
		}
		/// <summary>
		/// Same steps as dgLeftNav_Command.
		/// </summary>
		private void dgCenterNav_Command(Object sender, CommandEventArgs e)
		{
		this.dgContractMaster.CurrentPageIndex =  (int)e.CommandArgument;
		BindGrid();		

		Session["AssetMasterPgIndex"]=dgContractMaster.CurrentPageIndex;
		Session["AssetMasterPgCount"]=dgContractMaster.PageCount;	
		Session["OldDataSet"]=this.dgContractMaster.Items.Count;		
		PageCount=Convert.ToInt32(Session["AssetMasterPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);

		//	calculating the combined count of all the Pages
		Session["Pages"] = PageCount * Oldds ;
		}
		/// <summary>
		/// Same steps as dgLeftNav_Command.
		/// </summary>
		private void dgRightNav_Command(Object sender, CommandEventArgs e)
		{
		this.dgContractMaster.CurrentPageIndex =  (int)e.CommandArgument;
		BindGrid();		

		Session["AssetMasterPgIndex"]=dgContractMaster.CurrentPageIndex;
		Session["AssetMasterPgCount"]=dgContractMaster.PageCount;	
		Session["OldDataSet"]=this.dgContractMaster.Items.Count;		
		PageCount=Convert.ToInt32(Session["AssetMasterPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);

		//	calculating the combined count of all the Pages
		Session["Pages"] = PageCount * Oldds ;
		}

		private void navigatorSetting(bool bVal)
		{
			this.dgCenterNav.Visible = bVal;
			this.dgLeftNav.Visible = bVal;
			this.dgRightNav.Visible = bVal;
		}
		/// <summary>
		/// Rebinds from the DataSet that the last search put in Session["ds"]; the grid's
		/// CurrentPageIndex must already be set.
		/// </summary>
		void BindGrid()
		{
		dgContractMaster.DataSource=(DataSet) Session["ds"];
		dgContractMaster.DataBind();

		}

		#region btnSelectedRecord_Click
		/// <summary>
		/// Runs the same query and the same binding steps as btnGo_Click, including the reset to
		/// page 0.
		/// </summary>
		protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			this.dgContractMaster.CurrentPageIndex=0;
			OdbcConnection Con= new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

			DataSet TempDs = new DataSet();
			string custname =string.Empty;
			string eqpname =string.Empty;
			string assettype =string.Empty;
			string SqlStr =string.Empty;
			string StrFilter =string.Empty;

			custname=this.txtCustomerName.Text;
			assettype =ddlAssetType.SelectedValue.ToString();

			SqlStr ="select c.Id, um.Party as Customer,sgm.Name as Asset,c.FromDate,c.ToDate from Contract c,pcustomer um,subgroupmaster sgm where c.CustomerId=um.CustomerId  and c.AssetTypeId=sgm.Id";

			if(custname.Length>0)
				StrFilter=" and um.Party like ?";
	
			if(ddlAssetType.SelectedIndex > 0)
				StrFilter= StrFilter + " and assettypeid = ?";

			if(StrFilter.Length>0)
				SqlStr+=StrFilter;

			OdbcDataAdapter OdbcDa = new OdbcDataAdapter(SqlStr,Con);
			if(custname.Length>0)
				OdbcDa.SelectCommand.Parameters.AddWithValue("@Party", "%"+custname+"%");
			if(ddlAssetType.SelectedIndex > 0)
				OdbcDa.SelectCommand.Parameters.AddWithValue("@AssetTypeId", assettype);
			OdbcDa.SelectCommand.CommandTimeout=0;
			OdbcDa.Fill(TempDs);
			
			this.dgContractMaster.DataSource=TempDs;
			this.dgContractMaster.DataBind();
			Session["ds"]=this.dgContractMaster.DataSource;
			
			if(this.dgContractMaster.Items.Count>0)
				navigatorSetting(true);
			else
				navigatorSetting(false);
		}
		#endregion 
		
	

		
		
	
}
