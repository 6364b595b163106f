/*
 * Runs a search page over the product hierarchy. On first load it fills the parent and level
 * drop-downs and sets grid paging from the session row count. On every request it reads a
 * per-login XML file into a hidden list box, and that list decides which export buttons are
 * enabled. Searches go through ProductSearch, whose DataSet is bound to the grid and kept in
 * Session["ds"]. The navigator handlers page through that stored DataSet and record paging figures
 * in session, which btnSelectedRecord_Click reads to pick a page after re-running the search; the
 * export handlers write the same stored DataSet out.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Xml;

public partial class ProductTree : System.Web.UI.Page
{
protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Label lblAlias;
		protected System.Web.UI.WebControls.TextBox txtAlias;
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.Label lblParent;
		protected System.Web.UI.WebControls.DropDownList ddlParent;
		protected System.Web.UI.WebControls.Label lblLevel;
		protected System.Web.UI.WebControls.DropDownList ddlLevel;
		protected System.Web.UI.WebControls.Button btnReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.Button Export;
		protected System.Web.UI.WebControls.Button Text;
		protected System.Web.UI.WebControls.DataGrid grdProductTree;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator dgLeftNav;
		protected Smile.net.DataGridNavigator dgCenterNav;
		protected Smile.net.DataGridNavigator dgRightNav;
		protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		/// <summary>
		/// Shared by the drop-down fills and ProductSearch, so each fill replaces the previous
		/// DataSet.
		/// </summary>
		DataSet ds ;
        Export  exp = new Export();
		AreaTree  areaTree = new AreaTree();
		GenClass cmGen = new GenClass();

		string strLoginId;
		string strAreaId;
		string strArea;
		/// <summary>
		/// Human-readable filter text for exports; ProductSearch appends name and alias parts and
		/// saves the text to Session["CriteriaProductTree"] after a successful fill.
		/// </summary>
		String Criteria= "";
		OdbcConnection conn;
		OdbcCommand cmd ;
		OdbcDataReader reader ;
		OdbcDataAdapter adapter ;
    
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
			// Read before anything else on every request, because strLoginId names the role XML
			// file and strAreaId is passed to each search.
			strLoginId=(string)Session["LoginId"];
			strAreaId=(string)Session["UserAreaID"];

			// Only the first request fills the drop-downs and sets paging; postbacks skip this
			// block.
			if (!Page.IsPostBack)
			{
				string strSQL="";
				strArea = cmGen.getLabelName("Product");
				// Navigators and export buttons stay hidden until a search returns rows.
				navigatorSetting(false);
				
				// These session entries act as progress markers, updated before and after each
				// database step to record where a failure happened.
				HttpContext.Current.Session["ErrorLocation"] = "Error in ProductTree.aspx.cs:In Page_Load()";
				HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for ddlParent combo()";
				// Offers only levels below the deepest two: if the largest levelid in
				// ProductLevelSequence is 5, only levels 1 to 3 qualify. Each item shows
				// "name(LevelName)" with ChildId as its value.
				strSQL="select ChildId as Id,name + '(' + LevelName + ')' as Name from VW_PRODUCTTREE where " +
					"levelid < (select max(levelid) - 1 from ProductLevelSequence) order by Name";
				ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",strSQL);             
				ddlParent.DataSource = ds;	
				ddlParent.DataTextField="Name";
				ddlParent.DataValueField = "id";
				ddlParent.DataBind();
				// The placeholder's value is its text, "Select Parent", and ProductSearch compares
				// against this exact string to skip the parent filter, so the two must match.
				ddlParent.Items.Insert(0,"Select Parent");
				HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

				strSQL="";
				strSQL = "select distinct ProductHierarchy.LevelId, ProductLevelSequence.LevelName as Name from "+
					"ProductHierarchy,ProductLevelSequence where ProductLevelSequence.LevelId=ProductHierarchy.LevelId order by LevelId";
				ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",strSQL);
				ddlLevel.DataSource = ds;			
				ddlLevel.DataTextField="Name";
				ddlLevel.DataValueField = "LevelId";
				ddlLevel.DataBind();
				// Same rule as the parent placeholder: ProductSearch skips the level filter when
				// the value is "Select Level".
				ddlLevel.Items.Insert(0,"Select Level");
				HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
                
				// A missing RowCount converts to 0 and turns paging off; a RowCount of 20 shows 20
				// rows per page.
				int num = Convert.ToInt32(Session["RowCount"]);

				if (num > 0)
				{
					grdProductTree.AllowPaging = true;
					grdProductTree.PageSize = num;
				}
				else
				{
					grdProductTree.AllowPaging = false;
				}
             
			}

			// Runs on postbacks too, so export permissions are rebuilt each request from
			// treeimgs\<LoginId>RoleAccess.XML, which must exist for every logged-in user.
			XmlTextReader tr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML")); 
			tr.WhitespaceHandling = WhitespaceHandling.None;
			XmlDocument doc = new XmlDocument();
			doc.Load(tr); 
			tr.Close(); 
			XmlNode docNode = doc.DocumentElement; 
			// Walks the whole document from the root element, adding each text value to lbNodes.
			AddWithChildren(docNode, 1);

			// Only the two exact strings below turn a button on; this loop never disables
			// anything, and visibility is still governed separately by navigatorSetting.
			foreach(ListItem li in lbNodes.Items)
			{
				switch(li.ToString())
				{
					case "Product - ExportToExcel":
						Export.Enabled=true;
						break;
					case "Product - ExportToText":
						Text.Enabled=true;
						break;
					default:
						break;
				}
			}
			
						
			// A past expiry plus no-cache keeps the browser from showing a stale copy of the
			// results.
			Response.Buffer = true; 
			Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d); 
			Response.Expires = 0; 
			Response.CacheControl = "no-cache";


		}

		/// <summary>
		/// Depth-first walk that lists every node with a non-null Value; elements have a null
		/// Value, so their text children supply the entries. For &lt;Root&gt;&lt;Item&gt;Product -
		/// ExportToExcel&lt;/Item&gt;&lt;/Root&gt; one entry, "Product - ExportToExcel", is added.
		/// Only element nodes are descended into.
		/// </summary>
		private void AddWithChildren(XmlNode xnod, int intLevel)
		{
			// handle node Text representation 
			string str = xnod.Value; 
			if(str != null)
			{
				lbNodes.Items.Add(str); 
			} 

			if(xnod.NodeType == XmlNodeType.Element) 
			{ 
				if(xnod.HasChildNodes) 
				{ 
					XmlNode tnod; 
					for(tnod = xnod.FirstChild; tnod != null; tnod=tnod.NextSibling) 
					{ 
						AddWithChildren(tnod, intLevel + 1); 
					} 
				} 
			} 
		} 

		/// <summary>
		/// Shows or hides the three navigators and both export buttons together; an export button
		/// is usable only when it is visible here and also enabled by the role file.
		/// </summary>
		private void navigatorSetting(bool bVal)
		{
			dgCenterNav.Visible = bVal;
			dgLeftNav.Visible = bVal;
			dgRightNav.Visible = bVal;
			Export.Visible = bVal;
			Text.Visible = bVal;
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
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Export.Click += new System.EventHandler(this.Export_Click);
			this.Text.Click += new System.EventHandler(this.Text_Click);
			this.dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
			this.dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
			this.dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// A new search always starts on the first page and stores its results in Session["ds"] for
		/// paging and export.
		/// </summary>
		private void btnSearch_Click(object sender, System.EventArgs e)
		{

			HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSearch_Click()";
			HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

			btnSelectedRecord.Visible = true;
			// Resetting the index before DataBind matters: an index beyond the new result's page
			// count makes the DataGrid throw during binding.
			grdProductTree.CurrentPageIndex=0;
			Session["AreaTreePgIndex"]=0;

			grdProductTree.DataSource = ProductSearch(ConfigurationSettings.AppSettings["ConnectionString"],
													txtName.Text.Trim().ToString(),
													txtAlias.Text.Trim().ToString(),
													ddlParent.SelectedValue.ToString().Trim(),
													ddlLevel.SelectedValue.ToString().Trim(),
													strAreaId);
			
			grdProductTree.DataBind();


			// Items.Count counts only the rows on the current page.
			if (grdProductTree.Items.Count != 0)
			{
				navigatorSetting(true);
			}
			else
			{
				navigatorSetting(false);
			}
			Criteria += (string)Session["CriteriaProductTree"];
			Session["ds"]=grdProductTree.DataSource;

			//Criteria building for printing and export..
			if (ddlParent.SelectedIndex >0)
			{
				Criteria=Criteria + "Parent = " + ddlParent.SelectedItem.Text +",";
			}
			if (ddlLevel.SelectedIndex>0)
			{
				Criteria=Criteria + "Level = " + ddlLevel.SelectedItem.Text + ",";
			}
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			txtName.Text="";
			txtAlias.Text="";
			// Clearing the selection leaves each list showing its first item, the placeholder, so
			// the next search skips those filters.
			ddlParent.SelectedIndex=-1;
			ddlLevel.SelectedIndex=-1;
			grdProductTree.DataSource=null;
			grdProductTree.DataBind();
			navigatorSetting(false);
		}

		/// <summary>
		/// Pages through the stored DataSet without querying again. CommandArgument must be a boxed
		/// Int32 page index, or the cast throws.
		/// </summary>
		private void dgCenterNav_Command(object sender, CommandEventArgs e)
		{

			HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgCenterNav_Command()";
			HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

			grdProductTree.CurrentPageIndex = (Int32)e.CommandArgument;
			grdProductTree.DataSource = (DataSet)Session["ds"];
			grdProductTree.DataBind();

			HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

			Session["AreaTreePgIndex"]=grdProductTree.CurrentPageIndex;
			// PageCount and Items.Count are read after DataBind because binding is what sets them.
			Session["AreaTreePgCount"]=grdProductTree.PageCount;
			Session["OldDataSet"]=grdProductTree.Items.Count;

			int iPgCount=Convert.ToInt32(Session["AreaTreePgCount"]);
			int iOldDs=Convert.ToInt32(Session["OldDataSet"]);

			// Stores page count times rows on the current page: 5 pages with 10 rows shown gives
			// 50, but on a last page of 3 rows gives 15. btnSelectedRecord_Click compares this
			// figure with the new row count.
			Session["Pages"]=iPgCount*iOldDs;

		}

		/// <summary>
		/// Same steps as dgCenterNav_Command, keeping the session paging figures current.
		/// </summary>
		private void dgRightNav_Command(object sender, CommandEventArgs e)
		{

			HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()";
			HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

			grdProductTree.CurrentPageIndex = (Int32)e.CommandArgument;
			grdProductTree.DataSource = (DataSet)Session["ds"];
			grdProductTree.DataBind();

			HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

			Session["AreaTreePgIndex"]=grdProductTree.CurrentPageIndex;
			Session["AreaTreePgCount"]=grdProductTree.PageCount;
			Session["OldDataSet"]=grdProductTree.Items.Count;

			int iPgCount=Convert.ToInt32(Session["AreaTreePgCount"]);
			int iOldDs=Convert.ToInt32(Session["OldDataSet"]);

			Session["Pages"]=iPgCount*iOldDs;

		}

		/// <summary>
		/// Same steps as dgCenterNav_Command, keeping the session paging figures current.
		/// </summary>
		private void dgLeftNav_Command(object sender, CommandEventArgs e)
		{

			HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()";
			HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

			grdProductTree.CurrentPageIndex = (Int32)e.CommandArgument;
			grdProductTree.DataSource = (DataSet)Session["ds"];
			grdProductTree.DataBind();


			Session["AreaTreePgIndex"]=grdProductTree.CurrentPageIndex;
			Session["AreaTreePgCount"]=grdProductTree.PageCount;
			Session["OldDataSet"]=grdProductTree.Items.Count;

			int iPgCount=Convert.ToInt32(Session["AreaTreePgCount"]);
			int iOldDs=Convert.ToInt32(Session["OldDataSet"]);

			Session["Pages"]=iPgCount*iOldDs;

		}

		/// <summary>
		/// Re-runs the search with the current inputs, then picks a page that still exists for the
		/// new row count, using the index, page count and Pages figures stored by the last
		/// navigator click.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{

			DataSet nds=ProductSearch(ConfigurationSettings.AppSettings["ConnectionString"],
										txtName.Text.Trim().ToString(),
										txtAlias.Text.Trim().ToString(),
										ddlParent.SelectedValue.ToString().Trim(),
										ddlLevel.SelectedValue.ToString().Trim(),
										strAreaId);

			grdProductTree.DataSource=nds;
			Session["SessiondsSELECT"]=nds.Tables[0].Rows.Count;
			
			int iNewDs=Convert.ToInt32(Session["SessiondsSELECT"]);
			int iIndex=Convert.ToInt32(Session["AreaTreePgIndex"]);
			int iPageSize=Convert.ToInt32(Session["RowCount"]); 
			int iPgCount=Convert.ToInt32(Session["AreaTreePgCount"]);
			// Missing session values convert to 0, so without a prior navigator click iMaxPage is
			// -1.
			int iMaxPage=iPgCount-1;
			int t;

			// Page size 0 means paging is off; t is forced to 0 to avoid dividing by zero.
			// Otherwise t is the size of a partial last page, e.g. 25 % 10 = 5.
			if (iPageSize==0)
			{
				t=0;
			}
			else
			{
				t=iNewDs%iPageSize;
			}

			int iTemp=Convert.ToInt32(Session["Pages"]);

			// Fewer rows than one page leaves only page 0.
			if (iNewDs<iPageSize)
			{
				grdProductTree.CurrentPageIndex=0;
				grdProductTree.DataBind();
			}
			else if (iIndex<iMaxPage)
			{
				grdProductTree.CurrentPageIndex=Convert.ToInt32(Session["AreaTreePgIndex"]);
				grdProductTree.DataBind();
			}
			else if (t==0)
			{
				int l=iIndex-1;
				if (l<0)
				{
					grdProductTree.CurrentPageIndex=Convert.ToInt32(Session["AreaTreePgIndex"]);
					grdProductTree.DataBind();
				}
				else if (iNewDs==iTemp)
				{
					// The new count equals the recorded Pages figure, so the stored index is kept.
					grdProductTree.CurrentPageIndex=iIndex;
					grdProductTree.DataBind();
					Session["AreaTreePgIndex"]=grdProductTree.CurrentPageIndex;
				}
				else 
				{
					// Steps back one page. Example: page size 10, three pages, on index 2 whose
					// last page held 1 row (Pages = 3); 20 rows remain, 20 != 3, so index 1, the
					// new last page, is shown.
					grdProductTree.CurrentPageIndex=iIndex-1;
					grdProductTree.DataBind();
					Session["AreaTreePgIndex"]=grdProductTree.CurrentPageIndex;
				}
			}
			else
			{
				// A partial last page remains, so the stored index is kept.
				grdProductTree.CurrentPageIndex=Convert.ToInt32(Session["AreaTreePgIndex"]);
				grdProductTree.DataBind();
			}


			if (grdProductTree.Items.Count != 0)
			{
				navigatorSetting(true);
			}
			else
			{
				navigatorSetting(false);
			}
			Session["ds"]=grdProductTree.DataSource;
			string strSQL="";

			// Refills the parent list from a different query: plain names of ids that appear as
			// ParentId, with ParentId as the value, unlike the first-load list. The placeholder is
			// reinserted so the search check still works.
			strSQL="SELECT DISTINCT ProductHierarchy.ParentId, SUBGROUPMASTER.Name " +
				"FROM SUBGROUPMASTER INNER JOIN ProductHierarchy ON " +
				"SUBGROUPMASTER.Id = ProductHierarchy.ParentId";

			ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",strSQL);             
			ddlParent.DataSource = ds;	
			ddlParent.DataTextField="Name";
			ddlParent.DataValueField = "ParentId";
			ddlParent.DataBind();
			ddlParent.Items.Insert(0,"Select Parent");
		}

		/// <summary>
		/// Builds the export from Session["ds"] via Export_Master_Excel, writes it to a file beside
		/// the page, and opens it in a new browser window.
		/// </summary>
		private void Export_Click(object sender, System.EventArgs e)
		{
			HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
			HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

			Export objURCExport = new Export();
			string Str="";
			string fileName=string.Empty;
			string filePath = string.Empty;

			// Name is user name, "_ProductSequenceMaster_" and a timestamp; any same-named file is
			// deleted first, so AppendText starts from an empty file.
			fileName = Session["UserName"] + "_ProductSequenceMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
			filePath = Server.MapPath(fileName);
			if (System.IO.File.Exists(filePath))
			{
				System.IO.File.Delete(filePath);
			}

			System.IO.StringWriter stringWrite = new System.IO.StringWriter();
			System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

			Str=objURCExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
				cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),1),
				(string)Session["CriteriaProductTree"],"","",(DataSet)Session["ds"],true,true);

			System.IO.StreamWriter w = System.IO.File.AppendText(filePath);

			w.WriteLine(Str);
			w.Close();


			// Session["IsExcel"] must hold a value parseable as a boolean; when true the written
			// file is passed to SaveAsExcel.
			bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
			if (isExcel)
			{
				cmGen.SaveAsExcel(filePath);
			}

			string popupScript = "<script language=JavaScript>window.open('" + fileName + "','ProductSequenceMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
			// The fixed key keeps the popup script from being registered twice in one response.
			if (!ClientScript.IsStartupScriptRegistered("clientScript"))
			{
				ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
			}			


		}

		private void Text_Click(object sender, System.EventArgs e)
		{
			HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

			string strFileName = "ProductSequenceMaster.txt";
			string strHeading = "Product Sequence Master";
			string strContentType = "text";
			Export objURCExport = new Export();
			// Clear drops the buffered page output (buffering was turned on in Page_Load), so only
			// the export text is sent as an attachment; Response.End then ends the response.
			Response.Clear();

			Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
			Response.Charset = "";
			Response.ContentType = "application/vnd." + strContentType;

			string strMode="";

			strMode=objURCExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],
				strHeading,"","","",(DataSet)Session["ds"],true,true);
			Response.Write(strMode);
			Response.End();
			Export.Attributes.Add("onclick","self.close()");
		}

		/// <summary>
		/// Filters are appended as clauses with ODBC positional "?" placeholders. Parameters are
		/// added in the same order, since ODBC binds by position and ignores the names. Name and
		/// alias match by prefix: "Wid" becomes "Wid%".
		/// </summary>
		private DataSet ProductSearch(string connectionString,
								string Name,
								string Alias,
								string parentID,
								string levelID,
								string strAreaId)
		{
			string strSQL="";
			strSQL = "SELECT SUBGROUPMASTER.Id,SUBGROUPMASTER.Name,SUBGROUPMASTER.Alias, ProductLevelSequence.LevelName "+
				", ProductHierarchy.LevelId, ProductHierarchy.ParentId, SUBGROUPMASTER_1.Name AS ParentName,"+
				" SUBGROUPMASTER_1.Alias AS ParentAlias,SUBGROUPMASTER.ERPCode FROM "+
				"ProductHierarchy INNER JOIN ProductLevelSequence ON "+
				"ProductHierarchy.LevelId = ProductLevelSequence.LevelId INNER JOIN "+
				"SUBGROUPMASTER ON ProductHierarchy.ChildId = SUBGROUPMASTER.Id INNER JOIN "+
				"SUBGROUPMASTER SUBGROUPMASTER_1 ON ProductHierarchy.ParentId = "+
				"SUBGROUPMASTER_1.Id ";

			ArrayList parameters = new ArrayList();

			try
			{
				
				if (Name!="")
				{
					strSQL = strSQL + " and SUBGROUPMASTER.Name like ? ";
					parameters.Add(new OdbcParameter("@Name", Name + "%"));
					Criteria=Criteria + "Name Like " + Name + ",";
				}
				if (Alias!="")
				{
					strSQL = strSQL + " and SUBGROUPMASTER.Alias like ? ";
					parameters.Add(new OdbcParameter("@Alias", Alias + "%"));
					Criteria=Criteria + "Alias Like " + Alias + ",";
				}
				// The filter is skipped when the value equals the placeholder text inserted into
				// the drop-down.
				if (parentID!="Select Parent")
				{
					strSQL = strSQL + " AND ProductHierarchy.ParentId = ? ";
					parameters.Add(new OdbcParameter("@ParentId", parentID));
				}
				if (levelID!="Select Level")
				{
					strSQL = strSQL + " AND ProductHierarchy.LevelId = ? ";
					parameters.Add(new OdbcParameter("@LevelId", levelID));
				}
				// ORDER BY must come last, after every optional filter.
				strSQL =  strSQL + " ORDER BY SUBGROUPMASTER.Name";
			
			
				HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
				// ds is created before opening, so a failed open still returns an empty DataSet.
				ds = new DataSet();
				conn = new OdbcConnection (connectionString);
				conn.Open();

				HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
				adapter = new OdbcDataAdapter(strSQL, conn);
				// A timeout of 0 lets the query wait without limit.
				adapter.SelectCommand.CommandTimeout=0;
				foreach (OdbcParameter parameter in parameters)
				{
					adapter.SelectCommand.Parameters.Add(parameter);
				}
				adapter.Fill(ds);
				HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
				// Criteria reaches the session only when the fill succeeds.
				HttpContext.Current.Session["CriteriaProductTree"] = Criteria;

			}
			catch(OdbcException expOdbc)
			{
				// The error is logged and not rethrown; the caller gets ds as filled so far,
				// possibly empty.
				exp.WriteToLog("ProductTree Class, Search Function",expOdbc.ToString());
			}

			finally
			{
				// The connection is closed only when it is open.
				if (conn.State == System.Data.ConnectionState.Open) {conn.Close();}
					
			}
			
			return ds;

		}
	}
