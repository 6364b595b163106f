/*
 * Searches sub-group master records for the group given in the query string and shows them in a
 * paged DataGrid, with navigators shown only when rows exist. Page_Load reads the group id on
 * every request and sets the page size from Session["RowCount"] on first load. Search and
 * btnSelectedRecord_Click both query through brands, bind the "subgroupmaster" table and store the
 * DataSet in Session["ds"], which the export handlers read. Navigator commands re-run Search for a
 * page and record page index, page count and item count in session; btnSelectedRecord_Click uses
 * these values to pick a page for its new result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Configuration;
using System.IO;
using System.Xml;
using Smile.net;

namespace Smile.net
{
	/// <summary>
	/// Search page for generic sub-group master records.
	/// </summary>
	public class GenericSubgroupmaster : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.WebControls.Label lblGSubName;
		protected System.Web.UI.WebControls.TextBox txtGSubName;
		protected System.Web.UI.WebControls.Label lblGSubAlias;
		protected System.Web.UI.WebControls.TextBox txtBrandAlias;
		protected System.Web.UI.WebControls.Button btGSubSearch;
		protected System.Web.UI.WebControls.Button btGSubReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected DataGrid dgGenericSubGroup;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		Brands brands=new Brands();
		Export export = new Export();
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		private String strConnectionString;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		/// <summary>
		/// Oldds and PageCount only hold values copied back from session in the navigator handlers.
		/// </summary>
		private int Oldds; 
		private int PageCount;
		private String strGroupId=string.Empty;
		private string strLoginId; 
		private DataSet ds;
		protected ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		GenClass genClass = new GenClass();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// A disabled button does not submit itself, so the explicit postback reference still
			// raises the server click while blocking a second click.
			btnSelectedRecord.Attributes.Add("onclick","this.disabled=true;"+GetPostBackEventReference(btnSelectedRecord));
			btGSubReset.Attributes.Add("onclick","this.disabled=true;"+GetPostBackEventReference(btGSubReset));

			// Read on every request, postbacks included, so all handlers see the group from the
			// URL.
			strGroupId = Request.QueryString["GroupId"];
			strLoginId = (string) Session["LoginId"];
			if(!IsPostBack)
			{
				Session["GroupId"]=strGroupId;
				this.NavigatorSetting(false);
				// Convert.ToInt32 of a missing session value gives 0, which turns paging off.
				int rCount=Convert.ToInt32(Session["RowCount"]);
				if(rCount>0)
				{
					dgGenericSubGroup.AllowPaging=true;
					dgGenericSubGroup.PageSize=rCount;
				}
				else
					dgGenericSubGroup.AllowPaging=false;
			}
		}

		
		/// <summary>
		/// Shows or hides all three navigators together.
		/// </summary>
		public void  NavigatorSetting(bool Value)
		{
			this.DataGridNavigator1.Visible = Value;
			this.DataGridNavigator2.Visible = Value;
			this.DataGridNavigator3.Visible = Value;
		}

		/// <summary>
		/// Walks the node tree depth first, adding each non-null node Value to lbNodes; element
		/// nodes have a null Value, so only their text-bearing descendants add items.
		/// </summary>
		private void AddWithChildren(XmlNode xnod, int intLevel)
		{
			string strText = xnod.Value ;
			if (strText!=null)
			{
				lbNodes.Items.Add(strText);
			}

			if (xnod.NodeType==XmlNodeType.Element)
			{
				if(xnod.HasChildNodes)
				{
					for (XmlNode xnodWorking = xnod.FirstChild ; xnodWorking!=null; xnodWorking=xnodWorking.NextSibling)
					{
						AddWithChildren(xnodWorking,intLevel+1);
					}

				}	
			}
		
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent wires the event handlers before base.OnInit runs.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btGSubSearch.Click += new System.EventHandler(this.btSearch_Click);
			this.btGSubReset.Click += new System.EventHandler(this.btReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
			this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btSearch_Click(object sender, System.EventArgs e)
		{
			// A new search may return fewer pages, so both the grid and the stored index restart
			// at the first page.
			dgGenericSubGroup.CurrentPageIndex = 0;
			Session["BrandPgIndex"]=0;
			this.Search();
			this.btnSelectedRecord.Visible = true;
		}
		public void Search()
		{
			Session["ErrorLocation"]="Error in Branch.aspx.cs:In Search()";
			Session["ErrorPosition"]="Before the function dgBrand.DataBind()";

			// Cleared first so criteria from an earlier search do not stay after this one;
			// GetFilterString later receives the key "BrandCriteria", which Export_Click reads.
			Session.Remove("BrandCriteria");
			try
			{
				strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                
				DataSet ds ;

				string bName = txtGSubName.Text ;
				string bAlias = txtBrandAlias.Text ;
                string GID = strGroupId; 
				// The returned DataSet must hold a table named "subgroupmaster". Only
				// OdbcException is caught, and then Session["ds"] keeps its earlier value.
				ds = brands.Search(strConnectionString,bName, bAlias,GID);
				dgGenericSubGroup.DataSource = ds.Tables["subgroupmaster"];
				dgGenericSubGroup.DataBind();
				genClass.GetFilterString(bName,bAlias,"BrandCriteria");

				Session["ErrorPosition"]="After the function dgBrand.DataBind()";

				// Visibility depends on the rows bound to the current page, not on the total row
				// count.
				if(dgGenericSubGroup.Items.Count!=0)this.NavigatorSetting(true);
				else this.NavigatorSetting(false);
				Session["ds"]=ds;
			}
			catch(OdbcException oe) { export.WriteToLog("Brand Search Function",oe.ToString());}
		}
		/// <summary>
		/// On an "Add" command, writes a popup script into the response that opens AddNew.aspx;
		/// values are URL-encoded and the whole URL is then JavaScript-string-encoded.
		/// </summary>
		private void dgBrand_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
			{
				if(e.CommandName == "Add")
				{
					string popUpScript = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode("AddNew.aspx?Group=" + HttpUtility.UrlEncode(strGroupId) + "&ID=" + HttpUtility.UrlEncode(Convert.ToString(e.CommandArgument))) + "';mywin.focus();</script>";
					Response.Write(popUpScript);
				}
					
			}
	private void btReset_Click(object sender, System.EventArgs e)
	{
		txtBrandAlias.Text = "";
		txtGSubName.Text = "";
		// Binding a null source empties the grid.
		dgGenericSubGroup.DataSource = null;
		dgGenericSubGroup.DataBind();
		this.NavigatorSetting(false);
		this.btnSelectedRecord.Visible = false;
	}
	private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
	
		// CommandArgument must be a boxed int or the cast throws. Search queries the database
		// again instead of reusing Session["ds"]. Session["Pages"] is page count times rows on the
		// current page: 3 pages showing 10 rows gives 30.
		dgGenericSubGroup.CurrentPageIndex = (int) e.CommandArgument;
		this.Search();

		Session["BrandPgIndex"]=dgGenericSubGroup.CurrentPageIndex;
		Session["BrandPgCount"]=dgGenericSubGroup.PageCount;
		Session["OldDataSet"]=dgGenericSubGroup.Items.Count;
		PageCount=Convert.ToInt32(Session["BrandPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}
	private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
	
		// Same paging and session bookkeeping as DataGridNavigator1_Command.
		dgGenericSubGroup.CurrentPageIndex = (int) e.CommandArgument;
		this.Search();
		
		Session["BrandPgIndex"]=dgGenericSubGroup.CurrentPageIndex;
		Session["BrandPgCount"]=dgGenericSubGroup.PageCount;
		Session["OldDataSet"]=dgGenericSubGroup.Items.Count;
		PageCount=Convert.ToInt32(Session["BrandPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}

	private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
	
		// Same paging and session bookkeeping as DataGridNavigator1_Command.
		dgGenericSubGroup.CurrentPageIndex = (int) e.CommandArgument;
		this.Search();
		
		Session["BrandPgIndex"]=dgGenericSubGroup.CurrentPageIndex;
		Session["BrandPgCount"]=dgGenericSubGroup.PageCount;
		Session["OldDataSet"]=dgGenericSubGroup.Items.Count;
		PageCount=Convert.ToInt32(Session["BrandPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}

	private void Export_Click(object sender, System.EventArgs e)
	{
		HttpContext.Current.Session["ErrorLocation"]="Error in AreaSplit.aspx.cs:In Export_Click()";
		HttpContext.Current.Session["ErrorPosition"]="Before Opening ExportForm.aspx";

		String strOutput="";
		string strWebDataPath = string.Empty;
		string strFullWebDataPath=String.Empty;
		string strScript = string.Empty;
		StringWriter stringWrite=new StringWriter();
		HtmlTextWriter htmlWrite=new HtmlTextWriter(stringWrite);

		// The file name joins user name, group id and a timestamp (hh is the 12-hour clock),
		// relative to the page and mapped with Server.MapPath; any existing file is deleted so
		// AppendText starts empty.
		strWebDataPath = (string)Session["UserName"] +"_"+ strGroupId +"Master_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
		strFullWebDataPath = Server.MapPath(strWebDataPath);
		if (System.IO.File.Exists(strFullWebDataPath))
			System.IO.File.Delete(strFullWebDataPath);
		// Exports the DataSet from the last search, with the page heading taken from this page's
		// file name.
		strOutput= export.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"],genClass.getPageHeading(Path.GetFileName(Request.Path),1),(string)Session["BrandCriteria"],"","",(DataSet)Session["ds"],true,true);
		StreamWriter sw=System.IO.File.AppendText(strFullWebDataPath);
		sw.WriteLine(strOutput);
		sw.Close();

		// Session["IsExcel"] must be set, since ToString on a missing value throws.
		bool blnIsExcel=Convert.ToBoolean(Session["IsExcel"].ToString());

		if (blnIsExcel)
			genClass.SaveAsExcel(strFullWebDataPath);	// SAVE THE WEB FILE AS EXCEL IF OPTION CHECKED
		strScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strWebDataPath) + "','" + HttpUtility.JavaScriptStringEncode(strGroupId) +"','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

		// The script is registered only once per request under the key "clientScript".
		if (!ClientScript.IsStartupScriptRegistered("clientScript"))
			ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

	}
	/// <summary>
	/// Streams the last search result as a text attachment; Response.End stops the rest of the page
	/// from being written.
	/// </summary>
	private void Text_Click(object sender, System.EventArgs e)
	{
		string strFileName = strGroupId + ".txt";
		string strContentType = strGroupId;
		string strContentDispositionType = "text";

		Export export =new Export();
		Response.Clear();
		Response.AddHeader("content-disposition","attachment;filename=" + strFileName);
		Response.Charset = "";
		Response.ContentType = "application/vnd." + strContentDispositionType;
		string sData = "";
		sData = export.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strContentType, "", "", "", (DataSet)Session["ds"], true,true);
		Response.Write(sData);
		Response.End();
	}
		/// <summary>
		/// Re-queries with the login id added, then chooses a page for the new result from the
		/// paging state saved by the navigators.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			Session["ErrorLocation"]="Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
			Session["ErrorPosition"]="In the function btnSelectedRecord_Click()";

			try
			{
				strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
				string bName = txtGSubName.Text ;
				string bAlias = txtBrandAlias.Text ;
                string GID = strGroupId;

                ds = brands.SearchBrand(strConnectionString,bName, bAlias, GID, strLoginId);

				dgGenericSubGroup.DataSource=ds.Tables["subgroupmaster"];
			
				// When the query fails this is skipped, so dsCount below reads the count from an
				// earlier call.
				Session["SessiondsSELECT"]=ds.Tables[0].Rows.Count;
			}
			catch(OdbcException oe)
			{
				export.WriteToLog("btnSelectedRecord_Click() Function",oe.ToString());
			}

			int dsCount=Convert.ToInt32(Session["SessiondsSELECT"]);
			int Index=Convert.ToInt32(Session["BrandPgIndex"]);
			int rCount =Convert.ToInt32(Session["RowCount"]);
			int pgCount=Convert.ToInt32(Session["BrandPgCount"]);

			// inSubPage is the last page index of the previous search.
			int inSubPage=(pgCount-1);
			int reminder;
			if(rCount==0)
			{
				reminder=0;
			}
			else
			{
				// Rows left beyond the last full page; fixed at 0 when page size is 0.
				reminder=dsCount % rCount;
			}
			
			
			int newPgs=Convert.ToInt32(Session["Pages"]);
			// The new result's last page; a page index kept from the last search goes no further.
			int lastPage=(rCount>0) ? (dsCount-1)/rCount : int.MaxValue;

			// Fewer rows than one page means only page 0 exists; with page size 0 this test is
			// never true.
			if( dsCount < rCount)
			{
				dgGenericSubGroup.CurrentPageIndex=0;
				dgGenericSubGroup.DataBind();
			}
			else if(Index < inSubPage )
			{
				// The previous index was not the last page; clamp it. Index 4 with 25 rows of 10
				// gives lastPage 2, so page 2.
				dgGenericSubGroup.CurrentPageIndex=Math.Min(Index,lastPage);
				dgGenericSubGroup.DataBind();
			}
			else if(reminder==0) 
			{
				// Rows fill whole pages and the previous index was on or past the last page.
				int check=Index-1;
				if (check<0)
				{
					dgGenericSubGroup.CurrentPageIndex=Convert.ToInt32(Session["BrandPgIndex"]);
					dgGenericSubGroup.DataBind();
				}
				else
				{
					// Keeps the index when the row count equals the stored Session["Pages"]
					// figure; otherwise moves back one page.
					if(dsCount==newPgs)
					{
						dgGenericSubGroup.CurrentPageIndex=Index;
						dgGenericSubGroup.DataBind();

						Session["BrandPgIndex"]=dgGenericSubGroup.CurrentPageIndex;
					}
					else
					{
						// Index 3, 30 rows of 10 and Pages 40 gives Min(2, 2), so page 2.
						dgGenericSubGroup.CurrentPageIndex=Math.Min(Index-1,lastPage);
						dgGenericSubGroup.DataBind();

						Session["BrandPgIndex"]=dgGenericSubGroup.CurrentPageIndex;
					}
				}
			}
			else 
			{	
				// A partial last page: clamp the previous index to the new last page.
				dgGenericSubGroup.CurrentPageIndex=Math.Min(Index,lastPage);
				dgGenericSubGroup.DataBind();
			}

			if(dgGenericSubGroup.Items.Count!=0)this.NavigatorSetting(true);
			else this.NavigatorSetting(false);

			// Replaces the stored result so later exports use this selection.
			Session["ds"]=ds;
		}
	}
}
