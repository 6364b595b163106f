/*
 * Lists route-to-outlet pairings from an ODBC database and offers name filtering, paged grid
 * navigation, and export to Excel or text. Page_Load first checks the user's rights to this page's
 * URL through CONTROLMASTER and CONTROLACCESSRIGHTS; on denial it redirects to Menu.aspx and sets
 * isAccessDenied, which each click and navigator handler checks before doing any work. It then
 * flattens a per-user role XML file into lbNodes and enables export buttons from matching entries.
 * Search and btnSelectedRecord_Click run the same query and store the full result in
 * Session["ds"], which the export handlers read. Paging position is carried between requests in
 * the session keys BrandPgIndex, BrandPgCount, OldDataSet and Pages.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Data.Odbc;
using System.Web.UI.HtmlControls;
using System.Configuration;
namespace pridaTia
{
	public class RouteOutletMaster : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected UserControl_RedirectToLogin ucId;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Button btSearch;
		protected System.Web.UI.WebControls.Button btReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.Button Export;
		protected System.Web.UI.WebControls.Button Text;
		protected System.Web.UI.WebControls.DataGrid dgRouteMaster;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected System.Web.Profile.DefaultProfile Profile
		{
			get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
		}

		protected ASP.global_asax ApplicationInstance
		{
			get { return (ASP.global_asax)this.Context.ApplicationInstance; }
		}

       #region Global Variables
        /// <summary>
        /// Convert.ToBoolean returns false for a missing (null) setting, so an absent key sends
        /// failed loads to DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        GenClass genObj = new GenClass();
      Export exp = new Export();

       /// <summary>
       /// Oldds and PageCount are per-request scratch values used only to compute Session["Pages"];
       /// ds is filled by btnSelectedRecord_Click, while Search uses its own local DataSet.
       /// </summary>
       int Oldds;
       int PageCount;
       DataSet ds;
       string strLoginId;

        /// <summary>
        /// These three are used only by the access check in Page_Load.
        /// </summary>
        OdbcCommand cmdUrl;
        OdbcConnection conUrl;
        OdbcCommand cm;    
        #endregion
   
        
      /// <summary>
      /// Runs during the control's Init, so ucId.Redirect is called before Page_Load performs its
      /// own access check.
      /// </summary>
      protected void ucId_Init(object sender, EventArgs e)
      {
         ucId.Redirect();
      }
        

		/// <summary>
		/// A redirect with false plus CompleteRequest does not stop the rest of the page life cycle
		/// in this request, so postback handlers would still fire; each one returns early when this
		/// flag is set.
		/// </summary>
		private bool isAccessDenied;
		protected void Page_Load(object sender, System.EventArgs e)
		{
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                // FilePath with every slash removed must equal CONTROLMASTER.Url. For example,
                // "/app/RouteOutletMaster.aspx" becomes "appRouteOutletMaster.aspx".
                string url = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only if the user has an access-rights row for the first
                // CONTROLMASTER Id registered under this Url. ODBC binds the ? markers by
                // position, so the UserId parameter must be added before Url.
                string strSQL = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strSQL, conUrl);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/","");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);

                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                // Access is refused only when the page is registered but the user has no rights
                // row; a URL absent from CONTROLMASTER is let through. ExecuteScalar yields null
                // when there are no rows.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false and calling CompleteRequest avoids the ThreadAbortException
                    // that Redirect(url) raises. The return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();

                this.exp.WriteToLog("RouteOutletMaster.aspx.cs" + " :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check is logged and sends the user to a login page.
                // The one-argument Redirect ends the response, so the setup below is not reached.
                this.exp.WriteToLog("RouteOutletMaster.aspx.cs" + " :Page Load ", ex.ToString());
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
            }

            

            // Each button disables itself and then calls its postback script directly. A disabled
            // button is not posted by a normal submit, so without the explicit postback reference
            // the click would be lost.
            btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

            // strLoginId also names the role file; a null session value makes the name just
            // "RoleAccess.XML".
            strLoginId=(string)Session["LoginId"];
            if (!(this.Page.IsPostBack))
            {				
				// On the first request, navigators and export buttons start hidden.
				// Session["RowCount"] sets the page size; a value of zero, a negative value, or a
				// missing value (Convert.ToInt32 of null is 0) turns paging off.
				navigatorsetting(false);
                int intPageSize = Convert.ToInt32(Session["RowCount"]);
                if (intPageSize > 0)
                {
                    dgRouteMaster.AllowPaging = true;
                    dgRouteMaster.PageSize = intPageSize;
                }
                else
                {
                    dgRouteMaster.AllowPaging = false;
                }
			}
			// for populating the list box with root nodes of the (from nodes of our XML file) XML file
			String strXmlFile = HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML");
			XmlTextReader tr = new XmlTextReader(strXmlFile);
			// Whitespace-only nodes are dropped, so AddWithChildren sees only nodes that carry
			// content or structure.
			tr.WhitespaceHandling = WhitespaceHandling.None;
			XmlDocument doc1 = new XmlDocument();
			
			doc1.Load(tr);
			tr.Close();

			XmlNode mainnode = doc1.DocumentElement;
			// Starts the depth-first walk at the root element; every non-null node value in the
			// file becomes one list entry.
			AddWithChildren(mainnode,1);

            // An export button is enabled only by an exact entry text, and two spellings are
            // accepted for each. Duplicate entries just enable the same button again. With no
            // match, Enabled keeps its value from the markup or view state.
            foreach (ListItem li in lbNodes.Items)
            {
                string strNode = li.ToString();
                switch (strNode)
                {

                    case "Route Outlet - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Route Outlet - ExportToText":
                        Text.Enabled = true;
                        break;
                    case "RouteOutlet - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "RouteOutlet - ExportToText":
                        Text.Enabled = true;
                        break;

                }
            }
		}
	
		/// <summary>
		/// Adds xnod.Value when it is not null, then recurses into every child of an element.
		/// Elements themselves have a null Value, so only text-like nodes are listed. For example,
		/// &lt;Menu&gt;&lt;Item&gt;Route Outlet - ExportToExcel&lt;/Item&gt;&lt;/Menu&gt; adds the
		/// single entry "Route Outlet - ExportToExcel".
		/// </summary>
		private void AddWithChildren(XmlNode xnod,int intLevel)
		{
            // add the current node to ListBox
            String strNode = xnod.Value;
            if (strNode != null)
            {
                this.lbNodes.Items.Add(strNode);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                // Retrieves all the attributes of the current node
                XmlNamedNodeMap nmNodeAtts;
                nmNodeAtts = xnod.Attributes;

                foreach (XmlNode nodeatt in nmNodeAtts)
                {
                }

                // Retrieves all the childnodes of the current node and add them to the Listbox
                if (xnod.HasChildNodes)
                {
                    for (XmlNode n = xnod.FirstChild; n != null; n = n.NextSibling)
                    {
                        AddWithChildren(n, (intLevel + 1));
                    }
                }
            }
		}

        /// <summary>
        /// The page index is reset so a new filter with fewer rows cannot leave CurrentPageIndex
        /// past the last page. BrandPgIndex is reset too, so btnSelectedRecord_Click starts from
        /// page 0.
        /// </summary>
        protected void btSearch_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgRouteMaster.CurrentPageIndex = 0;
            Session["BrandPgIndex"] = 0;
            Search();
            btnSelectedRecord.Visible = true;            
        }

        /// <summary>
        /// Reruns the full query and rebinds the grid; the DataGrid then shows the page at
        /// CurrentPageIndex. The navigator handlers set that index first and then call this method.
        /// </summary>
        public void Search()
        {
            DataSet ds = new DataSet();

            try
            {
                // The name filter is appended to the last join's ON clause, which for these inner
                // joins removes rows just as a WHERE would.
                string strSQL = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id join PCustomer on PCustomer.CustomerId = OutletId ";

                try
                {
                    OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    OdbcCommand cmd = new OdbcCommand();

                    con.Open();
                    // A timeout of 0 makes the command wait without limit.
                    cmd.CommandTimeout = 0;

                    if (txtName.Text != "")
                    {
                        strSQL = strSQL + " and RouteMaster.Name like ? ";
                        // The text is wrapped for a contains match; for example, "North" becomes
                        // "%North%". It is passed as a parameter, not spliced into the SQL.
                        cmd.Parameters.AddWithValue("?", "%" + txtName.Text + "%");
                    }

                    strSQL = strSQL + " order by RouteMaster.Name";

                    cmd.CommandText = strSQL;
                    cmd.Connection = con;

                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.Fill(ds);
                    con.Close();
                }
                catch (Exception ex)
                {
                    // After an inner failure, ds has no tables, so ds.Tables[0] throws into the
                    // outer catch. The grid is then not rebound and Session["ds"] keeps its
                    // earlier value.
                    this.exp.WriteToLog("Route Search Function", ex.ToString());
                }

				dgRouteMaster.DataSource = ds.Tables[0];
                dgRouteMaster.DataBind();

				Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

				// Items.Count counts only the rows on the current page, which is enough to tell an
				// empty result from a non-empty one.
				if(dgRouteMaster.Items.Count!=0)
				{
					navigatorsetting (true);
				}
				else
				{
					navigatorsetting (false);
				}

				// The full result, not just the visible page, is kept for Export_Click and
				// Text_Click.
				Session["ds"]=ds;  
			}
            catch (Exception ex)
            {
                this.exp.WriteToLog("Route Search Function", ex.ToString());
            }
		}

		/// <summary>
		/// Clears the filter and unbinds the grid, but leaves Session["ds"] as it was.
		/// </summary>
		protected void btReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtName.Text = "";
            dgRouteMaster.DataSource = null;
            dgRouteMaster.DataBind();
			navigatorsetting (false);
            btnSelectedRecord.Visible = false;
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
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Export.Click += new System.EventHandler(this.Export_Click);
			this.Text.Click += new System.EventHandler(this.Text_Click);
			this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
			this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		/// <summary>
		/// Shows or hides the three navigators and both export buttons together. Whether an export
		/// button is enabled is decided separately, from the role list in Page_Load.
		/// </summary>
		public void navigatorsetting(bool Value)
		{		
			DataGridNavigator1.Visible = Value; 	
			DataGridNavigator2.Visible = Value;
			DataGridNavigator3.Visible = Value;
			Export.Visible = Value;
			Text.Visible = Value;
		}

		/// <summary>
		/// After moving to the chosen page, saves the index, the page count and the row count of
		/// the page just shown. Session["Pages"] is their product: with page size 20, a full page 1
		/// of 3 gives 3 × 20 = 60, while a last page holding 5 rows gives 3 × 5 = 15.
		/// </summary>
		private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			//Changes the current page to the page selected in the datagrid navigator
			dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
			Session["BrandPgCount"] = dgRouteMaster.PageCount;
			Session["OldDataSet"] = dgRouteMaster.Items.Count;
			PageCount = Convert.ToInt32(Session["BrandPgCount"]);
			Oldds= Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Same as DataGridNavigator1_Command apart from the log entry.
		/// </summary>
		private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}

			//Changes the current page to the page selected in the datagrid navigator	
			dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
			Session["BrandPgCount"] = dgRouteMaster.PageCount;
			Session["OldDataSet"] = dgRouteMaster.Items.Count;
			PageCount = Convert.ToInt32(Session["BrandPgCount"]);
			Oldds= Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"] = PageCount * Oldds;
			exp.WriteToLog("Route DataGridNavigator2_Command Function", "");
		}

		/// <summary>
		/// Same as DataGridNavigator1_Command apart from the log entry.
		/// </summary>
		private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}

			//Changes the current page to the page selected in the datagrid navigator	
			dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
			Session["BrandPgCount"] = dgRouteMaster.PageCount;
			Session["OldDataSet"] = dgRouteMaster.Items.Count;
			PageCount = Convert.ToInt32(Session["BrandPgCount"]);
			Oldds= Convert.ToInt32(Session["OldDataSet"]);
			Session["Pages"] = PageCount * Oldds;
			exp.WriteToLog("Route DataGridNavigator3_Command Function", "");
		}
		

		protected void Export_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			String strExcelPath = "";
			HttpContext.Current.Session["ErrorLocation"] = "Error in RouteOutletMaster.aspx.cs:In Export_Click()";

			HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteOutletMaster.aspx";
			strExcelPath = "";
			string filename = string.Empty;
			string path = string.Empty;
			string link = string.Empty;	

			// The file name combines the session user name with a timestamp that uses a 12-hour
			// hh. Two exports whose times share the same digits can therefore get the same name,
			// which is why an existing file is deleted first.
			filename = (string)Session["UserName"] + "_RouteOutletMaster_" +  Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
			path = Server.MapPath(filename);
			if(File.Exists(path)) 
			{
				System.IO.File.Delete(path);
			}
			// Export_Master_Excel builds its output from Session["ds"], the last stored result.
			// The returned string is then written to a file in the page's folder.
			strExcelPath = this.exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], this.genObj.getPageHeading(Path.GetFileName(Request.Path), 1), ("") , ("") , ("") , (DataSet)(Session["ds"]),true,true);
			
			System.IO.StreamWriter FS = new System.IO.StreamWriter(path, true);
			FS.WriteLine(strExcelPath);
			FS.Close();
			// A missing IsExcel value converts to false, so the file is left exactly as written.
			Boolean blnIsExcel = Convert.ToBoolean ((string)(Session["IsExcel"]));

			if(blnIsExcel)
			{
				this.genObj.SaveAsExcel(path);
			}
		
			// Opens the saved file in a window named RouteOutletMaster. Because the name is
			// relative, it resolves to the page's folder, the same place MapPath(filename) wrote
			// to.
			link = "<script language=JavaScript>window.open('" + filename + "','RouteOutletMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

			// The script is registered at most once per request under the key "clientScript".
			if(ClientScript.IsStartupScriptRegistered("clientScript")==false)
			{
				ClientScript.RegisterStartupScript(this.GetType(),"clientScript", link);						
			}
	 
			return ;
		}

		protected void Text_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			string strFileName = "RouteOutletMaster.txt";
			string strReportName = "RouteOutletMaster";
			string strType="text";
			 
			Export objExport = new Export();
			// Clears any buffered page output and sends the text export as a file attachment named
			// RouteOutletMaster.txt.
			Response.Clear();
			Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
			Response.Charset = "";
			Response.ContentType = "application/vnd."+ strType;

			string strIdvalue = "";
			strIdvalue = objExport.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"], strReportName, "", "", "", (DataSet)Session["ds"], true, true );       
			Response.Write(strIdvalue);
		
			// Ends the request right after the text is written, so no page markup is appended to
			// the download.
			Response.End();

			this.Export.Attributes.Add("onclick", "self.close()");
		}
        
		/// <summary>
		/// Reruns the same query as Search into the ds field. It then picks a page index close to
		/// the one the user last viewed, using the paging values saved by the navigator handlers.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
			
            try
            {
                string strSQL = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id join PCustomer on PCustomer.CustomerId = OutletId ";

                OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                OdbcCommand cmd = new OdbcCommand();

                con.Open();
                cmd.CommandTimeout = 0;

                if (txtName.Text != "")
                {
                    strSQL = strSQL + " and RouteMaster.Name like ? ";
                    cmd.Parameters.AddWithValue("?", "%" + txtName.Text + "%");
                }

                strSQL = strSQL + " order by RouteMaster.Name";

                cmd.CommandText = strSQL;
                cmd.Connection = con;

                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                ds = new DataSet();
                da.Fill(ds);
                con.Close();

                dgRouteMaster.DataSource = ds.Tables[0];
                Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            }
            catch (Exception ex)
            {
                this.exp.WriteToLog("btnSelectedRecord_Click() Function", ex.ToString());
            }

			// If the query failed, SessiondsSELECT still holds its value from an earlier request.
			int ids = Convert.ToInt32(Session["SessiondsSELECT"]);
			int curPage = Convert.ToInt32(Session["BrandPgIndex"]);
			int recCount = Convert.ToInt32(Session["RowCount"]);
			int pageCount = Convert.ToInt32(Session["BrandPgCount"]);
			int lastPage = pageCount - 1;
			int lastIndex = (ids - 1) / dgRouteMaster.PageSize;  // the last page the re-queried rows fill
			int diff;
			if(recCount == 0)
			{
				diff= 0;
			}
			else
			{
				// diff is the remainder of the row total by the page size; 0 means the last page
				// is completely full.
				diff = ids%recCount;
			}
			int pages = Convert.ToInt32(Session["Pages"]);
			
			// Worked examples with RowCount 10 and BrandPgCount 3: 8 rows go to page 0. With 25
			// rows and curPage 1, curPage is below lastPage 2, so page min(1, 2) = 1 is shown.
			// With 25 rows and curPage 2, diff is 5, so the last branch shows min(2, 2) = 2.
			if(ids <recCount)
			{
				dgRouteMaster.CurrentPageIndex = 0;
				dgRouteMaster.DataBind();
			}
			else if(curPage < lastPage)  
			{
				dgRouteMaster.CurrentPageIndex = Math.Min(curPage, lastIndex);
				dgRouteMaster.DataBind();															   
			}
			else if(diff == 0)
			{
				// Example: curPage 2 with 20 rows and Pages 30. Since 20 ≠ 30, the index becomes
				// min(1, 19 / 10) = 1.
				int Pre = curPage - 1 ;
			
				if(Pre < 0)
				{
					dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
					dgRouteMaster.DataBind();
				}
				else
				{
					// Pages holds page count times the row count of the last page shown. For
					// example, 3 pages with 20 rows on the last page gives 60. If the new total
					// matches it, the last page is still fully populated and stays current.
					// Otherwise the index moves back one page, or further if the result has shrunk,
					// so it does not point past the end.
					if(ids == pages)
					{
						dgRouteMaster.CurrentPageIndex = curPage;
						dgRouteMaster.DataBind();	
						Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
					}
					else
					{
						dgRouteMaster.CurrentPageIndex = Math.Min(curPage - 1, lastIndex);
						dgRouteMaster.DataBind();	
						Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
					}
				}	
			}
			else
			{
				// Integer division keeps lastIndex in range. For example, 0 rows gives (0 − 1) /
				// 10 = 0, because C# truncates toward zero.
				dgRouteMaster.CurrentPageIndex = Math.Min(curPage, lastIndex);
				dgRouteMaster.DataBind();
			}

			if(dgRouteMaster.Items.Count!=0)
			{
				navigatorsetting (true);
			}
			else
			{
				navigatorsetting (false);
			}

			// Stores the newly queried result for the exports; if the query failed before ds was
			// assigned, this stores null.
			Session["ds"]=this.ds;  
		}
	}
}
