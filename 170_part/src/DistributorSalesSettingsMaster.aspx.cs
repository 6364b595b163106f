/*
 * Searches distributor sales entry settings by period, file type, module type and distributor
 * name, and shows the matches in a paged grid with Excel and text export. Page_Load reads the
 * login from session and loads that login's role XML into lbNodes, which decides whether the
 * export buttons are enabled. btnGo_Click builds the SQL and stores it in Session["whereClause"]
 * and the result in Session["ds"]. The navigator handlers, the exports and btnSelectedRecord_Click
 * then reuse those two values. Paging state passes between requests through the session keys
 * RowCount, DistMasterPgIndex, DistMasterPgCount, OldDataSet and Pages.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using System.Xml;

	public partial class DistributorSalesSettingsMaster : System.Web.UI.Page
	{
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Read on every request, postbacks included; strLoginId picks which role XML file is
            // loaded further down.
            strLoginId = (string)Session["LoginId"];

            strAreaId = (string)(Session["UserAreaID"]);

            #region
            // First request only: fill the dropdowns, hide the navigators and size pages from
            // Session["RowCount"]. Postbacks keep these through view state, so refilling would
            // lose the user's selections.
            if (!this.Page.IsPostBack)
            {
                lblName.Text = dmGen.getLabelName("DISTRIBUTOR");
                fillCombo();
                navigatorSetting(false);
                // Convert.ToInt32 turns a missing value into 0, so paging is off unless a positive
                // row count was stored; RowCount 10 gives 10 grid rows per page.
                int intRowCount = System.Convert.ToInt32(Session["RowCount"]);
                if (intRowCount > 0)
                {
                    dgDistributors.AllowPaging = true;
                    dgDistributors.PageSize = intRowCount;
                }
                else
                    dgDistributors.AllowPaging = false;
            }
            #endregion

            System.Xml.XmlTextReader textReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            textReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
            // With a null resolver, loading resolves no external DTDs or entities.
            textReader.XmlResolver = null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            //load the Xml
            doc.Load(textReader);
            textReader.Close();

            //Get the root
            System.Xml.XmlNode node = doc.DocumentElement;
            // Flattens every non-null node value in the document into lbNodes, which the loop
            // below matches against.
            AddWithChildren(node, 1);
            // A button is enabled only when a node value equals its exact text; otherwise it keeps
            // the state set in markup.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Distributors - ExportToExcel":
                        this.Export.Enabled = true;
                        break;

                    case "Distributors - ExportToText":
                        this.Text.Enabled = true;
                        break;
                }
            }

            // A past expiry date and no-cache headers stop the browser from showing a cached copy
            // of the search results.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        /// <summary>
        /// Depth-first walk that adds each node's Value to lbNodes when it is not null. Elements
        /// have a null Value, so text content is what gets listed. For example,
        /// &lt;a&gt;&lt;b&gt;Export&lt;/b&gt;&lt;/a&gt; adds only "Export". Children are visited in
        /// document order and only under element nodes.
        /// </summary>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            string childnode = "";

            childnode = xnod.Value;
            System.Xml.XmlNode childNode;
            if (childnode != null)
            {
                lbNodes.Items.Add(childnode);
            }

            //Check for the type of node
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                //Check whether the node has child nodes
                //if so recursively invoke the function
                if (xnod.HasChildNodes)
                {
                    for (childNode = xnod.FirstChild; childNode != null; childNode = childNode.NextSibling)
                    {
                        AddWithChildren(childNode, intLevel + 1);
                    }
                }
            }
        }

        #region Fill Combo
		/// <summary>
		/// Fills the three filter dropdowns from FileTypeMaster rows grouped by groupId, each with
		/// a prompt item at index 0. An OdbcException is logged and swallowed, so the dropdowns
		/// filled before the failure stay filled.
		/// </summary>
		private void fillCombo()
		{
			Session["ErrorLocation"]="Error in DistributorMaster.aspx.cs :fillCombo()";
			Session["ErrorPosition"]="Before delete FillDropDown";
			try
			{
				
				this.ddlEntryModuleType.DataSource=dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"","select distinct Id, name from FileTypeMaster where groupId = 'ModuleType' order by name");
				this.ddlEntryModuleType.DataTextField="Name";
				this.ddlEntryModuleType.DataValueField="id";
				this.ddlEntryModuleType.DataBind();
				// The prompt item's text and value are both "Select ModuleType"; btnGo_Click
				// compares SelectedValue with this string to mean "no filter", so the two must
				// match.
				this.ddlEntryModuleType.Items.Insert(0,"Select ModuleType");

				this.ddlPeriod.DataSource=dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"","select distinct Id, name from FileTypeMaster where groupId = 'Period' order by name");
				this.ddlPeriod.DataTextField="Name";
				this.ddlPeriod.DataValueField="id";
				this.ddlPeriod.DataBind();
				this.ddlPeriod.Items.Insert(0,"Select Period");


				this.ddlFileType.DataSource=dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"","select distinct Id, name from FileTypeMaster where groupId = 'FileType' order by name");
				this.ddlFileType.DataTextField="Name";
				this.ddlFileType.DataValueField="id";
				this.ddlFileType.DataBind();
				this.ddlFileType.Items.Insert(0,"Select FileType");

			}
			catch(OdbcException e)
			{
				exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()",e.ToString());
			}
		}
		#endregion		

		/// <summary>
		/// Rebinds from the DataSet cached by the last search, so changing pages runs no new query.
		/// </summary>
		private void BindGrid()
		{
			dgDistributors.DataSource=(DataSet)Session["ds"];
			dgDistributors.DataBind();
		}
		
		/// <summary>
		/// Page change from the left navigator; CommandArgument must be a boxed int. After binding
		/// it records the page index, the page count and the rows on the shown page. Pages = page
		/// count × rows on this page: 3 full pages of 10 gives 30, and viewing a last page of 4
		/// rows gives 12. btnSelectedRecord_Click compares Pages with the new row count.
		/// </summary>
		private void dgLeftNav_Command(Object sender, CommandEventArgs e)
		{
			dgDistributors.CurrentPageIndex=(int)e.CommandArgument;
			BindGrid();
			Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
			Session["DistMasterPgCount"]=dgDistributors.PageCount;
			Session["OldDataSet"]=dgDistributors.Items.Count;
			PageCount=System.Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"]=PageCount*Oldds;
		}

		/// <summary>
		/// Same steps as the left navigator, so every navigator leaves the paging session values in
		/// the same shape.
		/// </summary>
		private void dgCenterNav_Command(Object sender, CommandEventArgs e)
		{
			dgDistributors.CurrentPageIndex=(int)e.CommandArgument;
			BindGrid();
			Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
			Session["DistMasterPgCount"]=dgDistributors.PageCount;
			Session["OldDataSet"]=dgDistributors.Items.Count;
			PageCount=System.Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"]=PageCount*Oldds;
		}

		/// <summary>
		/// Same steps as the other two navigators.
		/// </summary>
		private void dgRightNav_Command(Object sender, CommandEventArgs e)
		{
			dgDistributors.CurrentPageIndex=(int)e.CommandArgument;
			BindGrid();
			Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
			Session["DistMasterPgCount"]=dgDistributors.PageCount;
			Session["OldDataSet"]=dgDistributors.Items.Count;
			PageCount=System.Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds=System.Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"]=PageCount*Oldds;
		}
	
		/*---------------------------------------------------------------------------------
		Method Name : navigatorSetting(bool bVal)
		Description : Controls the Navigator controls visibility
		Input		: bVal
		----------------------------------------------------------------------------------*/		
		private void navigatorSetting(bool bVal)
		{
			dgCenterNav.Visible= bVal;
			dgLeftNav.Visible= bVal;
			dgRightNav.Visible= bVal;
 		}

        /// <summary>
        /// Builds the search SQL from the chosen filters, runs it, shows page 0 and caches the SQL
        /// and the result set in session.
        /// </summary>
        protected void btnGo_Click(object sender, System.EventArgs e)
        {
            string whereClauseFinal = "";
            Session["ErrorLocation"] = "Error in DistributorSalesSettingsMaster.aspx.cs :btnGo_Click()";
            Session["ErrorPosition"] = "Before Select Branch";
            try
            {


                // Each filter is appended only when its dropdown is not on the prompt item, and
                // single quotes are doubled. Period id 5 plus name "ab" gives " and Period = '5'"
                // followed by a subquery with Like '%ab%'.
                if (this.ddlPeriod.SelectedValue != "Select Period")
                {
                    whereClauseFinal = " and Period  = '" + this.ddlPeriod.SelectedValue.Replace("'", "''") + "' ";
                }
                if (this.ddlFileType.SelectedValue != "Select FileType")
                {
                    // Appended to any period filter already present, so filters combine with AND.
                    whereClauseFinal = whereClauseFinal + " and FileType  ='" + this.ddlFileType.SelectedValue.Replace("'", "''") + "' ";
                }
                if (this.ddlEntryModuleType.SelectedValue != "Select ModuleType")
                {
                    whereClauseFinal = whereClauseFinal + " and  ModuleType ='" + this.ddlEntryModuleType.SelectedValue.Replace("'", "''") + "' ";
                }
                if (this.txtName.Text != "")
                {
                    whereClauseFinal = whereClauseFinal + " and PDistributor.Distributorid in (select distinct Distributorid from pdistributor where distributor  Like '%" + this.txtName.Text.Replace("'", "''") + "%')";

                }
                Session["ErrorPosition"] = "After Select Area";
                // The filters are appended after the join conditions. FileTypeMaster is joined
                // four times (a, b, c, d) to turn the stored ids into names for file type, period,
                // module type and quantity type.
                whereClauseFinal = "select PDistributor.DistributorId as id , PDistributor.Distributor, c.Name as ModuleType, a.Name as FileType, b.Name as Period, d.name as QtyType " +
                                                "from DistributorSalesEntrySettings dft, PDistributor, FileTypeMaster a, FileTypeMaster b, FileTypeMaster c, FileTypeMaster d" +

                                                "\t where dft.DistributorId = PDistributor.DistributorId " +
                                                " and a.Id = dft.FileType and b.Id = dft.Period " +

                                                " and c.Id = dft.ModuleType and d.Id = dft.QtyEntered " +

                            whereClauseFinal;

                // Ordering by distributor id keeps page contents stable between the first search
                // and later re-runs of the same SQL.
                whereClauseFinal = whereClauseFinal + "  order by PDistributor.id ";

                // The complete statement is kept in session, not just the filter part;
                // btnSelectedRecord_Click runs it unchanged.
                Session["whereClause"] = whereClauseFinal;

                // Reset to the first page, because the new result may have fewer pages than the
                // page being viewed.
                this.dgDistributors.CurrentPageIndex = 0;
                Session["DistMasterPgIndex"] = 0;
                this.dgDistributors.DataSource = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], whereClauseFinal);
                this.dgDistributors.DataBind();

                // The navigators are shown only when the bound page has rows.
                if (this.dgDistributors.Items.Count != 0)
                {
                    this.navigatorSetting(true);
                }
                else
                {
                    this.navigatorSetting(false);
                }

                Session["ErrorPosition"] = "Before Search";
                // BindGrid and both exports cast this back to DataSet.
                Session["ds"] = this.dgDistributors.DataSource;
                this.Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = true;

            }

            catch (OdbcException err)
            {
                exp.WriteToLog("DistributorSalesSettingsMaster.aspx.cs :fillCombo()", err.ToString());

            }
        }

		/// <summary>
		/// Clears the filters and the grid. A SelectedIndex of -1 clears the selection, so each
		/// dropdown shows its prompt item again. Session["ds"] and Session["whereClause"] are left
		/// as they were.
		/// </summary>
		protected void btnReset_Click(object sender, System.EventArgs e)
		{
			txtName.Text="";
			ddlPeriod.SelectedIndex=-1;
			ddlEntryModuleType.SelectedIndex=-1;
			ddlFileType.SelectedIndex=-1;
			dgDistributors.DataSource=null;
			dgDistributors.DataBind();
			navigatorSetting(false);
			this.Export.Visible=false;
			this.Text.Visible=false;
			this.btnSelectedRecord.Visible=false; 
		}

		/// <summary>
		/// Builds a per-user file name from UserName, a timestamp and the session's Excel
		/// extension, removes any file already at that path, then writes the cached results.
		/// </summary>
		protected void Export_Click(object sender, System.EventArgs e)
		{
			string strFile=string.Empty;
			string filePath=string.Empty;
			string excelFileExtension=string.Empty;
			#region
			Session["ErrorLocation"] = "Error in DistributorSalesSettingsMaster.aspx.cs :Export_Click";
			Session["ErrorPosition"] = "Before calling Export_Click";		
			try
			{
				// Lowercased so that "XLSX" and "xlsx" match the checks below.
				excelFileExtension=System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();
				strFile=(string)Session["UserName"] +"_DistributorSalesSettingsMaster_"+ System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "."+excelFileExtension;
				filePath=Server.MapPath(strFile); 
				if(File.Exists(filePath))
				{
					File.Delete(filePath);// delete the file if it exists
				}
	
				

				// Streams the first table of the cached DataSet as an HTML table.
				ExporttoExcel((DataSet)Session["ds"]);

				#region

				// Only the extensions "xls" and "xlsx" reach SaveAsExcel; any other value saves
				// nothing.
				if(excelFileExtension.Equals("xls"))
				{
					dmGen.SaveAsExcel(filePath);
				}

				if(excelFileExtension.Equals("xlsx"))
				{
					dmGen.SaveAsExcel(filePath);
				}
				string strOpenWindow;
				strOpenWindow="<script language=JavaScript>window.open('DistributorSalesSettingsMaster.xls','DistributorSalesSettingsMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
				// Registering under a fixed key means the popup script is added at most once per
				// response.
				if (!ClientScript.IsStartupScriptRegistered("clientScript"))
				{  ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpenWindow); }
			
				#endregion
			}
			catch(OdbcException err)
			{
				exp.WriteToLog("DistributorSalesSettingsMaster.aspx.cs :btnExcel_Click()",err.ToString());
			}
			#endregion
		}
		/// <summary>
		/// Sends the cached result set as a text attachment built by Export_To_Text. Response.End
		/// stops the rest of the page from rendering into the file.
		/// </summary>
		protected void Text_Click(object sender, System.EventArgs e)
		{
			Response.Clear();
			Response.AddHeader("content-disposition", "attachment;filename=DistributorSalesSettingsMaster.txt");
			Response.Charset = "";
			Response.ContentType = "application/vnd.text";
			Response.Write(exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], "Distributor Sales Settings Master", "", "", "", (DataSet)Session["ds"], true, true));
			Response.End();
		}
		/// <summary>
		/// Re-runs the saved search SQL and picks a page index so the user stays near the page they
		/// were on, even though rows may have been added or removed since the last paging.
		/// </summary>
		protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			#region
			Session["ErrorLocation"] = "Error in DistributorSalesSettingsMaster.aspx.cs :btnSelectedRecord_Click()";
			Session["ErrorPosition"] = "Before Select Branch";
			
			
			try
			{
				string SqlCondition="";

				SqlCondition=(string)Session["whereClause"];

				DataSet ds = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],SqlCondition);
				dgDistributors.DataSource=ds;
				
				Session["SessiondsSELECT"]=ds.Tables[0].Rows.Count;
				int intSessionSELECT = System.Convert.ToInt32(Session["SessiondsSELECT"]);
				int intCurrentPage = System.Convert.ToInt32(Session["DistMasterPgIndex"]);
				int intRowCount = System.Convert.ToInt32(Session["RowCount"]);
				int intPgCount = System.Convert.ToInt32(Session["DistMasterPgCount"]);
				// Index of the last page as recorded by the most recent navigator click.
				int intNewPageCount = intPgCount-1;

				int intMod;
				// A row count of 0 means paging is off; taking the remainder of 0 would throw, so
				// intMod is forced to 0.
				if(intRowCount == 0)
				{
					intMod=0;
				}
				else
				{
					intMod = intSessionSELECT % intRowCount; 
				}
			
			
				int intPages=System.Convert.ToInt32(Session["Pages"]);

				//To check whether the page is first page or not
				if(intSessionSELECT < intRowCount)
				{
					// The whole result fits on one page, for example 7 rows at 10 per page, so
					// only page 0 exists.
					dgDistributors.CurrentPageIndex=0;
					dgDistributors.DataBind();
				}
				//To check whether the page selected is less than the no of Pages
				else if(intCurrentPage < intNewPageCount)
				{
					// The viewed page was before the old last page, for example index 2 of indexes
					// 0–4, so it still exists and is kept.
					dgDistributors.CurrentPageIndex=System.Convert.ToInt32(Session["DistMasterPgIndex"]);
					dgDistributors.DataBind();
				}
				//To check whether the page is exactly filled and have exact number of rows
				else if(intMod == 0)
				{
					//To check whether the page count is first page or not
					int newProdindex = intCurrentPage - 1;
					// The result fills whole pages and the user was on page 0, so the index is
					// kept.
					if(newProdindex < 0)
					{
						dgDistributors.CurrentPageIndex=System.Convert.ToInt32(Session["DistMasterPgIndex"]);
						dgDistributors.DataBind();
					}
					else
					{
						//To check whether new rows are inserted or not
						if(intSessionSELECT == intPages)
						{
							// The row count equals the Pages value saved at the last paging, so
							// the viewed page still exists. For example, 30 rows on 3 full pages
							// of 10 keeps index 2.
							dgDistributors.CurrentPageIndex=intCurrentPage;
							dgDistributors.DataBind();
							Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
						}
						else
						{
							// The count changed while the result still fills whole pages, for
							// example from 30 rows to 20, so the old last page is gone and the
							// view moves back one page.
							dgDistributors.CurrentPageIndex=intCurrentPage-1;
							dgDistributors.DataBind();
							Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
						}
					}
				}
				else
				{
					// Clamp to the last page that exists: 23 rows at 10 per page gives (23−1)/10 =
					// 2, so a stored index of 4 becomes 2.
					int intLastPage = intRowCount > 0 ? Math.Max((intSessionSELECT - 1) / intRowCount, 0) : 0;
					dgDistributors.CurrentPageIndex=Math.Min(System.Convert.ToInt32(Session["DistMasterPgIndex"]), intLastPage);
					dgDistributors.DataBind();
					Session["DistMasterPgIndex"]=dgDistributors.CurrentPageIndex;
				}
			
				if(this.dgDistributors.Items.Count != 0)
				{
					this.navigatorSetting(true);
				}
				else
				{
					this.navigatorSetting(false);
				}			
				Session["ErrorPosition"] = "Before Search";
				// Replaces the cached set, so later page changes and exports use the refreshed
				// rows.
				Session["ds"] = ds;
				this.Export.Visible=true;
				Text.Visible =true;
				btnSelectedRecord.Visible=true;
			}
			catch(OdbcException err)
			{
				exp.WriteToLog("DistributorSalesSettingsMaster.aspx.cs :btnSelectedRecord_Click()",err.ToString());
			}
			#endregion
		}
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);
		}
		#region "Export To Excel"
		/// <summary>
		/// Writes the first table as an HTML table that spreadsheet programs can open, served as
		/// the attachment Reports.xls. Bold header cells come from the column captions, and every
		/// header and cell is HTML-encoded. Response.End then ends the request.
		/// </summary>
		private void ExporttoExcel(DataSet dsTable)
		{
			DataTable dt = new DataTable();
			dt=dsTable.Tables[0];
			System.Web.HttpContext.Current.Response.Clear();
			System.Web.HttpContext.Current.Response.ClearContent();
			System.Web.HttpContext.Current.Response.ClearHeaders();
			System.Web.HttpContext.Current.Response.Buffer = true;
			System.Web.HttpContext.Current.Response.ContentType = "application/ms-excel";            
			System.Web.HttpContext.Current.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			System.Web.HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment;filename=Reports.xls");
			System.Web.HttpContext.Current.Response.Charset = "utf-8";
			System.Web.HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("windows-1250");
			System.Web.HttpContext.Current.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
			System.Web.HttpContext.Current.Response.Write("<BR><BR><BR>");
			System.Web.HttpContext.Current.Response.Write("<Table border='1' bgColor='#ffffff' " +
				"borderColor='#000000' cellSpacing='0' cellPadding='0' " + 
				"style='font-size:11.0pt; font-family:Calibri; background:white;'> <TR style='font-size:10.0pt; font-family:Calibri; background:Gray;'>");
			//am getting my grid's column headers
			int columnscount = dt.Columns.Count;
			
			// One header cell per column; each data row below has the same number of cells.
			for (int j = 0; j < columnscount; j++)
			{ //write in new column
				System.Web.HttpContext.Current.Response.Write("<Td>");
				//Get column headers  and make it as bold in excel columns
				System.Web.HttpContext.Current.Response.Write("<B>");
				System.Web.HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(dt.Columns[j].Caption.ToString()));
				System.Web.HttpContext.Current.Response.Write("</B>");
				System.Web.HttpContext.Current.Response.Write("</Td>");
			}
			System.Web.HttpContext.Current.Response.Write("</TR>");
			foreach (DataRow row in dt.Rows)
			{//write in new row
				System.Web.HttpContext.Current.Response.Write("<TR>");
				for (int i = 0; i < dt.Columns.Count; i++)
				{
					System.Web.HttpContext.Current.Response.Write("<Td>");
					System.Web.HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(row[i].ToString()));
					System.Web.HttpContext.Current.Response.Write("</Td>");
				}
				System.Web.HttpContext.Current.Response.Write("</TR>");
			}
			System.Web.HttpContext.Current.Response.Write("</Table>");
			System.Web.HttpContext.Current.Response.Write("</font>");
			System.Web.HttpContext.Current.Response.Flush();
			System.Web.HttpContext.Current.Response.End();
        }
#endregion

        #region
        /// <summary>
        /// Opens the details page for the clicked row in a popup window named "insert". The id is
        /// URL-encoded for the query string, and the whole URL is JavaScript-string encoded so it
        /// can sit inside the quoted script literal.
        /// </summary>
        protected void dgDistributors_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            this.mv_Id = (string)e.CommandArgument;
            string newWin = HttpUtility.JavaScriptStringEncode("DistributorSalesSettingsDetails.aspx?id=" + HttpUtility.UrlEncode(this.mv_Id));
            string script = "<Script language=javascript>" + "mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');" + "mywin.location.href='" + newWin + "';mywin.focus();</script>";
            Response.Write(script);
        }
        #endregion
        #region "Apply Security"
        /// <summary>
        /// Set from session at the start of each request and used to locate the role XML file.
        /// </summary>
        private string strLoginId;
		private string strAreaId;
        private string areaViewId;
        private string txtAreaNmae;
        /// <summary>
        /// Helper objects are created with each page instance, so no object is shared between
        /// requests.
        /// </summary>
        private GenClass dmGen = new GenClass();
		private DistributorClass dmDistributor= new DistributorClass();
		private Export exp = new Export();
		private OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
		private string mv_Id;
		
		/// <summary>
		/// Scratch values for computing Session["Pages"] in the navigator handlers.
		/// </summary>
		private int Oldds;
		private int PageCount;

		private OdbcCommand cm;
		#endregion
     }
