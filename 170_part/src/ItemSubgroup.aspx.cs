/*
 * Provides an item subgroup search page. It queries by name and alias through brands.Search and
 * binds the "subgroupmaster" table to a pageable grid. The last successful result is kept in
 * Session["ds"], where the Excel and text export handlers read it. On every request, Page_Load
 * reads a role XML file for the logged-in user, lists its node values in lbNodes, and enables each
 * export button whose entry text appears there. The navigator handlers save the page index, page
 * count and a page-count-times-rows figure in session, and btnSelectedRecord_Click uses these to
 * choose a page after rerunning the search.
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
using System.IO;
using System.Configuration;
using Smile.net;
using System.Data.SqlTypes;
using System.Xml;

public class ItemSubGroup : System.Web.UI.Page
{

	#region "Declaration"
	private string connectionString;
	Brands brands=new Brands();
	Export exp=new Export();
	GenClass objGen = new GenClass();
	protected System.Web.UI.WebControls.DataGrid dgItemSubGroup;
	protected System.Web.UI.WebControls.Label lblItemGroup;
	protected System.Web.UI.WebControls.TextBox txtBrandName;
	protected System.Web.UI.WebControls.Label lblAlias;
	protected System.Web.UI.WebControls.TextBox txtBrandAlias;
	protected System.Web.UI.WebControls.Button btSearch;
	protected System.Web.UI.WebControls.Button btReset;
	protected System.Web.UI.WebControls.Button btnSelectedRecord;
	protected System.Web.UI.WebControls.Button Export;
	protected System.Web.UI.WebControls.Button Text;
	
	protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
	/// <summary>
	/// Set only inside the navigator handlers, as working values for Session["Pages"]; a new page
	/// object is built for each request, so they carry nothing between postbacks.
	/// </summary>
	int Oldds, PageCount;
	protected Smile.net.DataGridNavigator DataGridNavigator2;
	protected Smile.net.DataGridNavigator DataGridNavigator1;
	protected Smile.net.DataGridNavigator DataGridNavigator3;
	protected System.Web.UI.HtmlControls.HtmlHead Head1;
	protected System.Web.UI.HtmlControls.HtmlForm Form1;
	string strLoginId;
	#endregion

	/// <summary>
	/// Holds every non-null node value from the role XML file; Page_Load matches its item texts to
	/// decide which export buttons to enable.
	/// </summary>
	protected System.Web.UI.WebControls.ListBox lbNodes;
	
	#region "Page_Load"
	private void Page_Load(object sender, System.EventArgs e)
	{
		strLoginId = (string)Session["LoginId"];
		if (!IsPostBack) 
		{
			// Navigators and export buttons stay hidden until a search returns at least one row on
			// the current page.
			navigatorsetting(false);
			//set the page index
			int RowCount = System.Convert.ToInt32(Session["RowCount"]);			
			// Session["RowCount"] sets the page size, so 10 means 10 rows per page; a missing
			// value converts to 0, which turns paging off and shows all rows at once.
			if (RowCount > 0)
			{
				dgItemSubGroup.AllowPaging = true;
				dgItemSubGroup.PageSize = RowCount;					
			}
			else
			{
				dgItemSubGroup.AllowPaging = false;										
			}
		}

		//Working For Linking Reports
		XmlTextReader reader=new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\"+strLoginId+"RoleAccess.XML"));
		// The file is treeimgs\<LoginId>RoleAccess.XML; skipping whitespace keeps layout
		// whitespace out of lbNodes, and a null resolver stops external resources from being
		// fetched while loading.
		reader.WhitespaceHandling = WhitespaceHandling.None;
		reader.XmlResolver = null;
		XmlDocument doc = new XmlDocument();
		doc.Load(reader); 
		reader.Close();
		XmlNode nod; 
		nod = doc.DocumentElement;
		AddWithChildren(nod,1);
		foreach(ListItem li in lbNodes.Items)
		{
			// Matching uses the item text; only these two exact strings enable a button, and
			// nothing here disables one.
			switch( li.ToString())
			{
				case "ItemSubgroup - ExportToExcel":
					this.Export.Enabled = true;
					break;

				case "ItemSubgroup - ExportToText":
					this.Text.Enabled=true;
					break;				
			}
		}
		//End Working For Linking Reports
	}
	//Working For Linking Reports
	private  void AddWithChildren  ( XmlNode xnod , int intLevel  )
	{
		// Element nodes have a null Value, so only value-bearing child nodes such as text are
		// listed; for <a><b>X</b></a> only "X" is added.
		string ho=xnod.Value;

		if (xnod.Value!=null)
		{
			ho=xnod.Value;
			this.lbNodes.Items.Add(ho);
		}
	
		// Recursion descends only from elements, walking children first to last so list order
		// follows document order; intLevel grows with depth but does not affect the result.
		if (xnod.NodeType == XmlNodeType.Element) 
		{
			if( xnod.HasChildNodes )
			{ 
				for( XmlNode xchild = xnod.FirstChild; xchild != null; xchild=xchild.NextSibling )
					AddWithChildren( xchild, intLevel + 1 );
			}
		}
	}
	//End Working For Linking Reports
	#endregion

	#region "Web Form Designer generated code"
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
		this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
		this.btReset.Click += new System.EventHandler(this.btReset_Click);
		this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
		this.Export.Click += new System.EventHandler(this.Export_Click);
		this.Text.Click += new System.EventHandler(this.Text_Click);
		this.dgItemSubGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItemSubGroup_ItemCommand);
		this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
		this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
		this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	#region "Search"
	/// <summary>
	/// Reruns the query from the current text box values on every call, so paging also requeries;
	/// the grid shows whichever page CurrentPageIndex names at bind time.
	/// </summary>
	public void Search()
	{
		// The error markers are updated before and after the bind, so they show how far the method
		// got when something fails.
		Session["ErrorLocation"]="Error in ItemSubGroup.aspx.cs:In Search()";
		Session["ErrorPosition"]="Before binding datagrid";
		try
		{
			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			string name=txtBrandName.Text;
			string alias=txtBrandAlias.Text;
			string searchType = "ItemSubGroup";
			DataSet ds=brands.Search(connectionString,name,alias,searchType);
			dgItemSubGroup.DataSource=ds.Tables["subgroupmaster"];
			dgItemSubGroup.DataBind();
			Session["ErrorPosition"]="After binding datagrid dgItemSubGroup";
			// Items.Count is the number of rows on the current page, not the total row count.
			if (dgItemSubGroup.Items.Count != 0)
			{
				navigatorsetting(true);
			}
			else
			{
				navigatorsetting(false);
			}
			// Stored only after a successful bind, so the exports use the last successful search;
			// only OdbcException is caught here, and other exceptions propagate.
			Session["ds"]=ds;
		}
		catch(OdbcException odbcEx)
		{
			exp.WriteToLog("ItemSubGroup.aspx.cs:In Search() Function",odbcEx.ToString());
		}
	}
	#endregion

	#region "Navigator Settings"
	/// <summary>
	/// Shows or hides all three navigators and both export buttons together.
	/// </summary>
	public void navigatorsetting(bool Value)
	{
		DataGridNavigator1.Visible = Value;
		DataGridNavigator2.Visible = Value;
		DataGridNavigator3.Visible = Value;
		this.Export.Visible =Value;
		this.Text.Visible = Value;
	}
	#endregion

	#region "btSearch_Click"
	private void btSearch_Click(object sender, System.EventArgs e)
	{
		// Starts at the first page so a new, possibly shorter result is not bound at an old page
		// index.
		dgItemSubGroup.CurrentPageIndex = 0;
		Search();
		 this.btnSelectedRecord.Visible = true;
	}
	#endregion

	#region "dgItemSubGroup_ItemCommand"
	
	/// <summary>
	/// Only the "Add" command is handled: it writes a script straight into the response that opens
	/// AddNew.aspx in a popup, passing the row's command argument as ID.
	/// </summary>
	private void dgItemSubGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		if (e.CommandName == "Add")
		{
			string target = "AddNew.aspx?Group=ItemSubGroup&ID="+e.CommandArgument;
			string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=220,left=270,top=220');mywin.location.href='"+target+"';mywin.focus();</script>";
			Response.Write(strScript);
		}
	}
	#endregion

	#region "Reset Button"
	/// <summary>
	/// Clears the inputs and the grid, but Session["ds"] keeps the previous result.
	/// </summary>
	private void btReset_Click(object sender, System.EventArgs e)
	{
		txtBrandAlias.Text="";
		txtBrandName.Text="";
		dgItemSubGroup.DataSource = null;
		dgItemSubGroup.DataBind();
		navigatorsetting(false);
		this.btnSelectedRecord.Visible = false;;
	}
	#endregion

	#region "DataGridNavigator"
	/// <summary>
	/// CommandArgument must be a boxed int, or the cast throws. After the requery, Session["Pages"]
	/// is the page count times the rows on the shown page: 3 pages with 10 rows shown gives 30, and
	/// the last page holding 4 rows gives 12.
	/// </summary>
	private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
		Search();
		Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
		Session["ItemSubGroupPgCount"] = dgItemSubGroup.PageCount;
		Session["OldDataSet"] = dgItemSubGroup.Items.Count;
		PageCount=System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
		Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount*Oldds;	
	}

	/// <summary>
	/// Same steps as DataGridNavigator1_Command, for the second navigator.
	/// </summary>
	private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
		Search();
		Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
		Session["ItemSubGroupPgCount"] = dgItemSubGroup.PageCount;
		Session["OldDataSet"] = dgItemSubGroup.Items.Count;
		PageCount=System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
		Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount*Oldds;
	}

	/// <summary>
	/// Same steps as DataGridNavigator1_Command, for the third navigator.
	/// </summary>
	private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
		Search();
		Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
		Session["ItemSubGroupPgCount"] = dgItemSubGroup.PageCount;
		Session["OldDataSet"] = dgItemSubGroup.Items.Count;
		PageCount=System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
		Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount*Oldds;
	}
	#endregion

	#region "To Excel"
	/// <summary>
	/// Writes Session["ds"] to a .xls file named from the session user name and the current time,
	/// then opens it in a new browser window.
	/// </summary>
	private void Export_Click(object sender, System.EventArgs e)
	{
		string sValue="";
		string st=string.Empty;
		Session["ErrorLocation"]="Error in ItemSubGroup.aspx.cs :btnExcel_Click()";
		Session["ErrorPosition"]="Before btnExcel_Click()";
		try
		{
			st = Session["UserName"] + "_ItemSubGroupMaster_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))+".xls";
			string path=Server.MapPath(st);
			// Deleting any existing file first means AppendText starts with an empty file instead
			// of appending to old content.
			if(File.Exists(path))
			{
				File.Delete(path);
			}

			sValue=exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),1),"","","",(DataSet)Session["ds"],true,true);
			StreamWriter sw = File.AppendText(path); //ApPand, Create or Open
			sw.WriteLine(sValue);
			sw.Close();
			// Session["IsExcel"] must hold a boolean string such as "True" or "False"; a missing
			// value makes the ToString call throw.
			bool Excel=Convert.ToBoolean(Session["IsExcel"].ToString());
			if(Excel)
			{
				objGen.SaveAsExcel(path);
			}
			string strScript = "<script language=JavaScript>window.open('"+st+"','ItemSubGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>"; 
			// The key "clientScript" lets the open-window script be registered only once per
			// request.
			if(!ClientScript.IsStartupScriptRegistered("clientScript"))
			{
				ClientScript.RegisterStartupScript(this.GetType(),"clientScript", strScript);
			}
		}
		catch(OdbcException odbcEx)
		{
			exp.WriteToLog("ItemSubGroup.aspx.cs :btnExcel_Click()",odbcEx.ToString());
		}
	}
	#endregion

	#region "Text_Click"	
	/// <summary>
	/// Sends the text export of Session["ds"] as a download named ItemSubGroup.txt; Response.End
	/// ends the request after the write.
	/// </summary>
	private void Text_Click(object sender, System.EventArgs e)
	{
		string filename = "ItemSubGroup.txt";
		string strSubTitle = "Item Group";
		string sType = "text";
		Export exp=new Export();
		Response.Clear();
		Response.AddHeader("content-disposition", "attachment;filename="+filename);
		Response.Charset = "";
		// Produces the content type "application/vnd.text".
		Response.ContentType = "application/vnd." + sType; 
		string s = "";
		s = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],strSubTitle,"","","",(DataSet)Session["ds"],true,true);
		Response.Write (s);
		Response.End();
		Export.Attributes.Add("onclick","self.close()");
	}
	#endregion

	#region "btnSelectedRecord_Click"	
	/// <summary>
	/// Reruns the search and then picks a page index from the new total row count and the paging
	/// values saved by the navigator handlers.
	/// </summary>
	private void btnSelectedRecord_Click(object sender, System.EventArgs e)
	{
		Session["ErrorLocation"]="Error in ItemSubGroup.aspx.cs:In btnSelectedRecord_Click()";
		Session["ErrorPosition"]="Before binding datagrid";
		try
		{
			connectionString=ConfigurationSettings.AppSettings["ConnectionString"];
			string name=txtBrandName.Text;
			string alias=txtBrandAlias.Text;
			string searchType = "ItemSubGroup";
			DataSet ds=brands.Search(connectionString,name,alias,searchType);
			dgItemSubGroup.DataSource=ds.Tables["subgroupmaster"];
			Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
			int SessiondsSELECT = System.Convert.ToInt32(Session["SessiondsSELECT"]);
			int PgIndex = System.Convert.ToInt32(Session["ItemSubGroupPgIndex"]);
			int Pgsize = System.Convert.ToInt32(Session["RowCount"]);
			int PgCount = System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
			int PgCount1 = PgCount - 1;
			int Modvalue;
			// A page size of 0 means paging is off, and the remainder is treated as 0 to avoid
			// dividing by zero.
			if (Pgsize == 0)
			{
				Modvalue = 0;
			}
			else
			{
				Modvalue = SessiondsSELECT % Pgsize;		
			}
			int PreviousData = System.Convert.ToInt32(Session["Pages"]);
			// Fewer rows than one page means page 0; with a page size of 0 this test never passes.
			if (SessiondsSELECT < Pgsize)
			{
				dgItemSubGroup.CurrentPageIndex = 0;
				dgItemSubGroup.DataBind();
				Session["ErrorPosition"]="After binding datagrid dgItemSubGroup";
			}
			else if (PgIndex < PgCount1)
			{
				dgItemSubGroup.CurrentPageIndex = System.Convert.ToInt32(Session["ItemSubGroupPgIndex"]);
				dgItemSubGroup.DataBind();
			}
			else if (Modvalue == 0)
			{
				int ItemSubGroupPgIndex = PgIndex - 1;
				// The saved index is 0, so stepping back would go negative, and page 0 is kept.
				if (ItemSubGroupPgIndex < 0)
				{
					dgItemSubGroup.CurrentPageIndex = System.Convert.ToInt32(Session["ItemSubGroupPgIndex"]);
					dgItemSubGroup.DataBind();
					Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
				}
				else if (SessiondsSELECT == PreviousData)
				{
					dgItemSubGroup.CurrentPageIndex = PgIndex;
					dgItemSubGroup.DataBind();
					Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
				}
				else
				{
					dgItemSubGroup.CurrentPageIndex = (PgIndex-1);
					dgItemSubGroup.DataBind();
					Session["ItemSubGroupPgIndex"] = dgItemSubGroup.CurrentPageIndex;
				}
			}
			else
			{
				dgItemSubGroup.CurrentPageIndex = System.Convert.ToInt32(Session["ItemSubGroupPgIndex"]);
				dgItemSubGroup.DataBind();
			}
			if (dgItemSubGroup.Items.Count != 0)
			{
				navigatorsetting(true);
			}
			else
			{
				navigatorsetting(false);
			}
			Session["ds"]=ds;
		}
		catch(OdbcException odbcEx)
		{
			exp.WriteToLog("ItemSubGroup.aspx.cs:In btnSelectedRecord_Click() Function",odbcEx.ToString());
		}
	}
	#endregion
}
