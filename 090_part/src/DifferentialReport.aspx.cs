/*
 * Builds a filterable differential report: the first load fills the category, distributor and
 * state-or-branch lists from the database, and a search runs the prDifferentialReport procedure
 * through ODBC and binds the result to a grid. The result DataSet is cached in
 * Session["dsDiffReport"]; paging and the Excel export reuse that cache, while search and reset
 * clear it. Session["strLinkFilter"], set on first load, later names the state or branch part of
 * the filter text. The Session["ErrorLocation"] and Session["ErrorPosition"] entries are updated
 * as each step runs, so they always hold the latest step reached.
 */
using Smile;
using Microsoft.VisualBasic;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;






public partial class DifferentialReport : System.Web.UI.Page
{
	private DataSet ds;
	private int Oldds;
	private int PageCount;
	
	string strQuery = "";
	GenClass genObj = new GenClass();
	Linking link = new Linking();
 	Export exp = new Export();

	string connectionString = "";
	
	private string AreaId;
	string UserId;
	
	
	private void Page_Load(object sender, System.EventArgs e)
	{
		// A disabled button would not post itself, so the script disables it to block a second
		// click and then fires the postback directly through the reference.
		btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
		btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
		Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In Page_Load()";
		Session["ErrorPosition"] = "Before defining the connectionstring";
		// This runs on every request, postbacks included, so the warning is set again whenever the
		// first item, "All Category", is selected.
		if (ddlCategory.SelectedIndex == 0)
		{
			lblErrorMsg.Text = "Report will take time when 'All Category' Selected";
		}
		
		try 
		{
			connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
			UserId = (string)Session["UserId"];
			// Every request reloads the connection string, user and area, because events such as
			// the search read UserId from this field.
			AreaId = link.GetAreaId(connectionString, UserId);
			
			if (!this.Page.IsPostBack)
			{
				btnExcel.Enabled = false;
				lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
				
				// Get the List of Differential Categories present in the DifferentialCategory Table
				ds = genObj.FillCombo(connectionString,"DifferentialCategory", " select changecategory from DifferentialCategory");
				ddlCategory.DataSource = ds.Tables["DifferentialCategory"];
				ddlCategory.DataTextField = "changecategory";
				ddlCategory.DataValueField = "changecategory";
				ddlCategory.DataBind();
				// This item is given text only, so its value is also "All Category", and the
				// search sends that text as the category.
				ddlCategory.Items.Insert(0, new ListItem("All Category"));

				ds = link.FillDistributor(connectionString,"DistributorMaster", AreaId,"distributordetails","distributorid", "");
				cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
				cmbDistributor.DataTextField = "ContactPerson";
				cmbDistributor.DataValueField = "Id";
				cmbDistributor.DataBind();
				Session["ErrorPosition"] = "After binding cmbDistributor";
				// Removes the label's last two characters, so a label such as "Distributor :"
				// gives "All Distributor". FillGrid and ddlState_SelectedIndexChanged build the
				// same string, and FillGrid uses it to spot the "All" row. A label shorter than
				// two characters throws here.
				cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
				
				ds.Dispose();
				
				// to identify the label name of the state on the name of pdistributor state setting is saved in settings table
				strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
				string state = genObj.ReturnScaler(connectionString,strQuery);
				// An empty level name leaves the state list unbound, with no prompt item.
				if (state != "")
				{
					// to identifty the state is defined or branch is defined to show in the drop down
					strQuery = "select Name from settings where id='LinkFilter'";
					string strLinkFilter = genObj.ReturnScaler(connectionString,strQuery);
					// An empty or "STATE" setting lists states. Any other value lists branches
					// from pdistributor.
					if (strLinkFilter == "" || strLinkFilter == "STATE")
					{
						lblState.Text = state + " : ";
						// The level name is used as a column prefix: for a level "Region" this
						// selects RegionID as ID and Region as NAME.
						strQuery = "select distinct " + state + "ID as ID," + state + " as NAME from AreaLevelMaster where " + state + "ID is not null order by " + state;
						DataSet dstate = genObj.FillCombo(connectionString,"State", strQuery);
						ddlState.DataSource = dstate;
						ddlState.DataTextField = "NAME";
						ddlState.DataValueField = "ID";
						ddlState.DataBind();
						ddlState.Items.Insert(0, new ListItem("Select " + state));
						// In this branch the stored value may be "", so the filter text built in
						// FillGrid then reads " = name" with no label before it.
						Session["strLinkFilter"] = strLinkFilter;
					}
					else
					{
						lblState.Text = "Branch : ";
						strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
						DataSet dBranch = genObj.FillCombo(connectionString, "Branch", strQuery);
						ddlState.DataSource = dBranch;
						ddlState.DataTextField = "NAME";
						ddlState.DataValueField = "ID";
						ddlState.DataBind();
						ddlState.Items.Insert(0, new ListItem("Select Branch"));
						Session["strLinkFilter"] = "Branch";
					}
				}				
				
				
				navigatorsetting(false);
				int RowCount = Convert.ToInt32(Session["RowCount"]);
				// A positive session row count pages the grid at that size; zero or a missing
				// value shows all rows on one page.
				if ((RowCount) > 0)
				{
					dgDiffReport.AllowPaging = true;
					dgDiffReport.PageSize = RowCount;
				}
				else
				{
					dgDiffReport.AllowPaging = false;
				}				
			}
		}
		catch (System.Data.Odbc.OdbcException Ex) 
		{
			exp.WriteToLog("DiffReport.aspx.cs:In Page_Load() Function", Ex.ToString());
		}
	}

	#region Web Form Designer generated code
	protected override void OnInit(System.EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}

	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
		this.btReset.Click += new System.EventHandler(this.btReset_Click);
		this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
		this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
		this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	private void cmbItem_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
	}

	#region Public Procedures
	
	public void navigatorsetting(bool Value)
	{
		DataGridNavigator1.Visible = Value;
		DataGridNavigator2.Visible = Value;
		DataGridNavigator3.Visible = Value;
	}

	
	public void ddlCategory_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
		if (ddlCategory.SelectedIndex > 0)
		{
			lblErrorMsg.Text = "";
		}
		else
		{
			lblErrorMsg.Text = "Report will take time when 'All Category' Selected";
		}
	}
	
	
	private void btSearch_Click(System.Object sender, System.EventArgs e)
	{
		// Clearing the cache makes FillGrid run the procedure again rather than rebind the old
		// result.
		Session["dsDiffReport"] = null;
		//Grid is redisplayed from page index 0
		dgDiffReport.CurrentPageIndex = 0;
		Session["DiffReportPgIndex"] = 0;
		FillGrid();
		// The navigators are shown only when the first page has at least one row.
		if (dgDiffReport.Items.Count > 0)
		{
			navigatorsetting(true);
		}
		else
		{
			navigatorsetting(false);
		}
		btnSelectedRecord.Visible = true;
	}

	/// <summary>
	/// Doubles each single quote so the value can sit inside a quoted SQL literal; null becomes "".
	/// </summary>
	private static string EscapeSql(string value)
	{
		return (value ?? "").Replace("'", "''");
	}

	private void FillGrid()
	{
		Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In FillGrid()";
		Session["ErrorPosition"] = "Before binding the grid";
		
		try
		{
			// A null cache means a new search. Otherwise the cached set is rebound, as it is for
			// page changes.
			if (Session["dsDiffReport"] == null)
			{
				string strFilter = "";
				
				string Distributor = "";
				string level = "";
				string stFDate = "";
				string stTDate = "";

				string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

				//************** Assigning of Filter ********
				strFilter = "For ";

				// An unset filter stays "", and the empty string is passed to the procedure.
				if (ddlState.SelectedIndex > 0) 
				{
					level = ddlState.SelectedValue.ToString();
					strFilter = strFilter + " " + (string)Session["strLinkFilter"] + "= " + ddlState.SelectedItem.ToString();
				}
				if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
				{
					Distributor = cmbDistributor.SelectedValue;
					strFilter = strFilter + ", Distributor= " + cmbDistributor.SelectedItem.ToString();
				}
				if (txtFromDate.Text != "")
				{
					stFDate = txtFromDate.Text;
					strFilter = strFilter + ", FromDate= " + stFDate;
				}
				if (txtToDate.Text != "")
				{
					stTDate = txtToDate.Text;
					strFilter = strFilter + ", ToDate= " + stTDate;
				}

				// An example of the text built here is "For  STATE= X, Distributor= Y, FromDate=
				// d, As per Z". It is kept in Session["strFilter"].
				strFilter = strFilter + ", As per " + rbtlDateOption.SelectedItem.ToString();



				// ODBC binds "?" placeholders by position, so the seven parameters below must stay
				// in the procedure's order; their names are not used for binding.
				string strQuery = "{call prDifferentialReport(?,?,?,?,?,?,?)}";

				using (System.Data.Odbc.OdbcConnection mCon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
				{
				mCon.Open();
				Session["ErrorPosition"] = "After call to the FillGrid function";
				System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(strQuery, mCon);
				da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
				da.SelectCommand.Parameters.AddWithValue("@Category", ddlCategory.SelectedValue.ToString());
				da.SelectCommand.Parameters.AddWithValue("@Level", level);
				da.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor);
				da.SelectCommand.Parameters.AddWithValue("@FromDate", stFDate);
				da.SelectCommand.Parameters.AddWithValue("@ToDate", stTDate);
				da.SelectCommand.Parameters.AddWithValue("@DateOption", rbtlDateOption.SelectedValue ?? "");

				ds = new DataSet();
				// A timeout of 0 lets the call run with no time limit, which long "All Category"
				// runs can need.
				da.SelectCommand.CommandTimeout = 0;
				// The table name "distributorsitemmaster" is the one that both grid branches look
				// up.
				da.Fill(ds, "distributorsitemmaster");
				}

				DataView MyView = new DataView();
				MyView.Table = ds.Tables["distributorsitemmaster"];
				
				dgDiffReport.DataSource = MyView;
				dgDiffReport.DataBind();
				// The set is cached only after a successful bind, and Excel export is enabled only
				// then.
				Session["dsDiffReport"] = ds;
				btnExcel.Enabled = true;
				Session["strFilter"] = strFilter;
				Session["ErrorPosition"] = "After dgDiffReport.DataBind()";
			}
			else
			{
				DataSet mds = new DataSet();
				mds = (DataSet)Session["dsDiffReport"];
				DataView MyView = new DataView();
				MyView.Table = mds.Tables["distributorsitemmaster"];
				dgDiffReport.DataSource = MyView;
				dgDiffReport.DataBind();
			}
		}
		catch (System.Data.Odbc.OdbcException Ex)
		{
			exp.WriteToLog("DiffReport.aspx.cs:In FillGrid() Function", Ex.ToString());
		}
	}
	
	private void DataGridNavigator1_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		// The navigator passes the target page index as its argument, and FillGrid then rebinds
		// from the cache.
		dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
		FillGrid();
		Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
		Session["DiffReportPgCount"] = dgDiffReport.PageCount;
		Session["OldDataSet"] = dgDiffReport.Items.Count;
		PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		// Stores page count times the rows on this page. With 5 pages of 20 rows this gives 100,
		// but on a last page holding 7 rows it gives 35.
		Session["Pages"] = PageCount * Oldds;
	}
	
	/// <summary>
	/// Same steps as DataGridNavigator1_Command, for the second navigator.
	/// </summary>
	private void DataGridNavigator2_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
		FillGrid();
		Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
		Session["DiffReportPgCount"] = dgDiffReport.PageCount;
		Session["OldDataSet"] = dgDiffReport.Items.Count;
		PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
	}
	
	/// <summary>
	/// Same steps as DataGridNavigator1_Command, for the third navigator.
	/// </summary>
	private void DataGridNavigator3_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
		FillGrid();
		Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
		Session["DiffReportPgCount"] = dgDiffReport.PageCount;
		Session["OldDataSet"] = dgDiffReport.Items.Count;
		PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
	}
	
	private void btReset_Click(System.Object sender, System.EventArgs e)
	{
		// With no selection the list shows its first item, the "All" entry. Category, dates and
		// the distributor list itself stay as they are.
		cmbDistributor.SelectedIndex = -1;
		ddlState.SelectedIndex = 0;
		dgDiffReport.DataSource = null;
		Session["dsDiffReport"] = null;
		btnExcel.Enabled = false;
		dgDiffReport.DataBind();
		navigatorsetting(false);
		btnSelectedRecord.Visible = false;
	}
	protected void btnExcel_Click(object sender, EventArgs e)
	{
		
		string strForPath = string.Empty;
		string filepath = string.Empty;		
		
		Session["ErrorLocation"] = "Error in DifferentialReport.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
		Session["ErrorPosition"] = "Before calling btnExcel_Click()";

		try
		{
			string ExcelFileExtension ;
			// A missing session value becomes "", so the extension falls back to "xls".
			ExcelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
			if (string.IsNullOrEmpty(ExcelFileExtension))
			{
				ExcelFileExtension = "xls";
			}
			// The file name joins the user name, a timestamp with 12-hour hours and the extension.
			// Server.MapPath places it relative to this page.
			strForPath = Session["UserName"] + "_DifferentialReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelFileExtension;

			string filter = string.Empty;
			string strExport = string.Empty;
			
			filepath = Server.MapPath(strForPath);
			// Any file of the same name is removed first, because AppendText would otherwise add
			// to its end.
			if (File.Exists(filepath))
			{
				File.Delete(filepath);
			}

			System.IO.StringWriter mStrWriter = new System.IO.StringWriter();
			HtmlTextWriter htw = new HtmlTextWriter(mStrWriter);

			// Exports the cached search result. If no search has run, the session value passed
			// here is null.
			strExport = exp.Export_Master_Excel((string)Session["CompName"], "", "", "Differential Report", filter, (DataSet)Session["dsDiffReport"], true,true);

			StreamWriter sw = File.AppendText(filepath);
			sw.WriteLine(strExport);
			sw.Close();


			// Session["IsExcel"] must be set. If it is missing, ToString throws, and the handler
			// below does not catch that exception.
			bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
			if (isExcel == true)
			{
				genObj.SaveAsExcel(filepath);
			}

			// The script opens the written file in a pop-up window; registering it under one key
			// adds it at most once per response.
			string  script = "<script language=JavaScript>window.open('" + strForPath + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

			if (!ClientScript.IsStartupScriptRegistered("clientScript")) ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
		}
		catch (System.Data.Odbc.OdbcException oe)
		{
			exp.WriteToLog("btnExcel_Click()", oe.ToString());
		}
	}

	protected void HiddenField1_ValueChanged(object sender, EventArgs e)
	{

	}
	#endregion
	/// <summary>
	/// Rebuilds the distributor list for the chosen state or branch and reads both settings again
	/// on every change. At index 0 the list is unfiltered. This list takes its values from
	/// distributorid, while the first-load list takes them from the Id column.
	/// </summary>
	protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
	{
		string strDistQuery = string.Empty;
		
		strDistQuery = "select distributorid,distributor from pdistributor ";
		if (ddlState.SelectedIndex > 0)
		{

			// to terminate whether state or branch to be applied in the distributor drop down based on the setting value

			strQuery = "select Name from settings where id='LinkFilter'";
			string strLinkFilter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
			if (strLinkFilter == "" || strLinkFilter == "STATE")
			{
				strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
				string state = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strQuery);
				if(state !="")
				{
					// When the level name is empty, no where clause is added and every distributor
					// is listed.
					strDistQuery = strDistQuery + " where pdistributor." + state + "ID = '" + EscapeSql(ddlState.SelectedValue) + "'";
				}
			}
			else
			{
				strDistQuery = strDistQuery + " where pdistributor.BranchID = '" + EscapeSql(ddlState.SelectedValue) + "'";
			}
		}
		strDistQuery = strDistQuery + " order by distributor";
		DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Distributor", strDistQuery);
		cmbDistributor.DataSource = ds;
		cmbDistributor.DataTextField = "distributor";
		cmbDistributor.DataValueField = "distributorId";
		cmbDistributor.DataBind();
		cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
	}
}
