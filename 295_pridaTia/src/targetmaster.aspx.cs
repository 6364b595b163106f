/*
 * Code-behind for a page that searches target records and lists them in a paged grid, with export
 * to Excel or to a text file. Page_Load first checks the user's right to this page in the database
 * and sets isAccessDenied, which every event handler except DataGridNavigator3_Command checks
 * before doing anything. GetWhereClause builds the full search query from the filter controls and
 * stores a readable criteria string in session. The search handlers keep the result DataSet in
 * Session["ds"]. BindGrid, the navigation handlers and both exports read that DataSet back. The
 * navigation handlers keep page index, page count and row totals in session, and
 * btnSelectedRecord_Click uses those values to choose a page after searching again.
 */
namespace pridaTia
{
    using System;
    using System.Data;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Xml;
    using System.Data.Odbc;
    using System.Data.Common; 
    using Smile.net;

    public partial class TargetMaster : System.Web.UI.Page
    {
	        GenClass cmGen = new GenClass();
    
			/// <summary>
			/// Used only to open and close around the first-load setup in Page_Load; the finally
			/// block there closes it if it is still open.
			/// </summary>
			OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
       
	 	    CustomerClass cmCust = new CustomerClass();
       
       Report rpt = new Report();
       string Criteria=""; 
       
       Export exp = new Export();
       
       string strQuery = ""; 
       
        /// <summary>
        /// When true, a failure in the access check redirects to the Okta login page instead of the
        /// HTML login page.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        private OdbcCommand cm;
        /// <summary>
        /// Rows on the current grid page, copied from Session["OldDataSet"] by the navigation
        /// handlers.
        /// </summary>
        private int Oldds;
        /// <summary>
        /// Grid page count, copied from session by the navigation handlers.
        /// </summary>
        private int PageCount;
        private string strLoginId;
        private OdbcCommand cmdUrl;
        private OdbcConnection conUrl;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
            
        /// <summary>
        /// Set by Page_Load when the user is redirected for lack of access; each guarded handler
        /// returns early when it is true.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The request path with every slash removed is matched against CONTROLMASTER.Url;
                // for example "/app/TargetMaster.aspx" becomes "appTargetMaster.aspx".
                string path = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only if the user has an access-right row for the control whose Url
                // matches this page.
                string str = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                    "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? " +
                    "and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(str, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Tells whether this page is registered as a control at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Access is denied only for a registered page with no right for this user; a page
                // missing from CONTROLMASTER is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false plus CompleteRequest does not stop the page's event
                    // handlers from running, which is why isAccessDenied is set for them to check.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("TargetMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure while checking access sends the user to a login page.
                if(IsOktaLogin)
                {
                   
                    Response.Redirect("DefaultOkta.aspx");
                   
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("TargetMaster.aspx.cs :Page Load ", ex.ToString());
            }
            
            try
            {
                
                // The login id also names the per-user role file read below.
                strLoginId = (string)Session["LoginId"];
                lblMsg.Text = "";
               
                
                // The dropdowns, navigators and paging setup run only on first load; view state
                // keeps them on postback.
                if (!Page.IsPostBack)
                {
                    strQuery = "Select id from settings where name='GroupApplicabilityNotIn'";
                    fillCombo(); 
          
					navigatorSetting(false);
                    con.Open();
                  
                    // A positive RowCount in session turns on grid paging with that many rows per
                    // page; zero or a missing value shows every row on one page.
                    int RowCnt = Convert.ToInt32(Session["RowCount"]);
                    
                  
                    if (RowCnt > 0)
                    {
                        dgTarget.AllowPaging = true;
                        dgTarget.PageSize = RowCnt;
                    }
                    else
                    {
                        dgTarget.AllowPaging = false;
                    }
                }
                
                // Each user's allowed functions come from the file "<LoginId>RoleAccess.XML" in
                // the treeimgs folder.
                XmlTextReader objXmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                objXmlReader.WhitespaceHandling = WhitespaceHandling.None;

                XmlDocument xnodParent = new XmlDocument();
                xnodParent.Load(objXmlReader);
                objXmlReader.Close();

                XmlNode xnNode = xnodParent.DocumentElement;
                // Walking the XML fills lbNodes with the text of the nodes; the loop below enables
                // the export buttons when their names appear there.
                AddWithChildren(xnNode, 1);

                foreach (ListItem lstItem in lbNodes.Items)
                {
                    switch (lstItem.ToString())
                    {
                        case "Target - ExportToExcel":
                            Export.Enabled = true;
                            break;


                        case "Target - ExportToText":
                            Text.Enabled = true;
                            break;
                    }
                }
                // The absolute expiry in the past, zero Expires and no-cache make the browser
                // fetch the page again rather than show a stored copy.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("TargetMaster.aspx.cs :Page_Load()", Ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        } 
        /// <summary>
        /// Depth-first walk that adds the Value of each node with a non-null Value to lbNodes and
        /// then recurses into an element's children. Element nodes have a null Value, so in
        /// practice the text inside elements is what gets listed.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
          string strTempAttribute;
          XmlNode xn;
             
          strTempAttribute = xnod.Value;
          if (strTempAttribute != null)
              lbNodes.Items.Add(strTempAttribute);
         
          if (xnod.NodeType == XmlNodeType.Element)
          {
              XmlNamedNodeMap mapAttributes = xnod.Attributes;
              foreach (XmlNode xnAttrib in mapAttributes)
              { 
               
					
              }
              if (xnod.HasChildNodes)
              {
                  for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                  {
                      AddWithChildren(xn, intLevel + 1);
                  }
              }
          }
        }
		/// <summary>
		/// Binds the four filter dropdowns from lookup queries and puts a placeholder at index 0 of
		/// each. GetWhereClause relies on that placeholder, because it skips a filter whose
		/// SelectedIndex is 0.
		/// </summary>
		private void fillCombo()
        {

            
              	// The union gives fixed ids 1, 2 and 3 to the control names for DISTRIBUTOR,
              	// SALESMAN and PARTY, sorted by name.
              	ddlTargetOf.DataSource =  cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"],"","select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name");  
              	ddlTargetOf.DataTextField = "Name";
              	ddlTargetOf.DataValueField = "id";            
              	ddlTargetOf.DataBind(); 
              	ddlTargetOf.Items.Insert(0, "Select TargetOf");
			    
			    strQuery =   "SELECT distinct reportcontrolmaster.ControlId as Id, reportcontrolmaster.ControlName as Name FROM  REPORTCONTROLMASTER  " ;
				strQuery +=  " where ControlId in ( select controlid from TargetClassification)";
			    strQuery +=  " order by name";
			     
		        ddlClassification.DataSource =  cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"],"",strQuery);
             	ddlClassification.DataTextField = "Name";
              	ddlClassification.DataValueField = "id";            
              	ddlClassification.DataBind(); 
              	// Index 0 here is "Total", which means no classification filter.
              	ddlClassification.Items.Insert(0, "Total");
              	
              	ddlUOM.DataSource =  cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"],"","SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name"); 		
              	ddlUOM.DataTextField = "Name";
              	ddlUOM.DataValueField = "id";            
              	ddlUOM.DataBind(); 
              	ddlUOM.Items.Insert(0, "Select UOM");
              	
              	ddlTargetType.DataSource =  cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"],"","SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name"); 		
              	ddlTargetType.DataTextField = "Name";
              	ddlTargetType.DataValueField = "id";            
              	ddlTargetType.DataBind(); 
              	ddlTargetType.Items.Insert(0, "Select TargetType");
              	 
         		 
            
        }
		
        /// <summary>
        /// Runs the search. When a From date is given it must first pass validation; otherwise a
        /// message is shown and the grid is emptied. The To date is not validated here.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
          
            // A new search starts paging from the first page, so both stored page indexes are
            // reset.
            Session["gridPageIndex"] = 0;
            Session["SchMasterPgIndex"] = 0;
            if (txtFromDt.Text != "")
            {
                bool boolTemp = true;
               
                // An 11-character text fits a two-digit day, three-letter month and four-digit
                // year; any other length is checked against the single-digit-day pattern.
                if(txtFromDt.Text.Length == 11)
                {
                    boolTemp = rpt.ValidateDate(txtFromDt.Text, "dd-MMM-yyyy");
                }      
                else
                { 
                    boolTemp = rpt.ValidateDate(txtFromDt.Text, "d-MMM-yyyy");
                }
                
                
                 
                if (boolTemp)
                {
                    
                    
                    
                    
                    string strWhereClause = GetWhereClause() ;
                    dgTarget.CurrentPageIndex = 0;
                    dgTarget.DataSource = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
                    dgTarget.DataBind();
                    // The navigators and export buttons show only when the search returned rows.
                    if (dgTarget.Items.Count != 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                    // The stored DataSet is what BindGrid, the navigators and both exports read
                    // later.
                    Session["ds"] = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
                    Export.Visible = true;
                    Text.Visible = true;
                    btnSelectedRecord.Visible = true;
                }
                else
                {
                    lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    dgTarget.DataSource = null;
                    dgTarget.DataBind();
                }
            }
            else
            {
               
                string strWhereClause = GetWhereClause();
                dgTarget.CurrentPageIndex = 0;
                dgTarget.DataSource = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
                dgTarget.DataBind();
                if (dgTarget.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                Session["ds"] = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = true;
          
            }
        
            
        }
         
        /// <summary>
        /// Returns the whole search SQL, not only a where clause. Each non-empty filter appends an
        /// AND condition, with single quotes doubled, and a readable entry to Criteria. As a side
        /// effect it resets Criteria and rewrites Session["TargetMasterCriteria"].
        /// </summary>
        private string GetWhereClause()
        {
            Session.Remove("TargetMasterCriteria");
            string strWhereClause = "";
            Criteria=""; 
           
           
            if (txtTargetName.Text != "")
            {
                strWhereClause = " and TargetMaster.Name Like '%" + txtTargetName.Text.Replace("'", "''") + "%'" ;
                Criteria = Criteria +  "Target Name Like " +  txtTargetName.Text + ",";
            }
			
			// Dates are compared as the text the user typed; the database does the conversion.
			if (txtFromDt.Text != "")
            {
                strWhereClause = strWhereClause + " and TargetDetails.FromDate>='" + txtFromDt.Text.Replace("'", "''") + "' ";
                Criteria = Criteria + txtFromDt.Text + " Between FromDate and ToDate,";
                
            }
            if (txtToDt.Text != "")
            {
                strWhereClause = strWhereClause + " and TargetDetails.ToDate<='" + txtToDt.Text.Replace("'", "''") + "' ";
                Criteria = Criteria +  txtToDt.Text + " Between FromDate and ToDate,";
                
            }
            
            
            if (ddlDistributionLevel.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " and TargetMaster.DistributionLevel = '" + ddlDistributionLevel.SelectedValue.Replace("'", "''") + "'";
				Criteria = Criteria + "DistributionLevel type = " + ddlDistributionLevel.SelectedItem.Text + ",";
			}
            if (ddlTargetOf.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " and TargetMaster.TargetOf = '" + ddlTargetOf.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + "TargetOf type = " + ddlTargetOf.SelectedItem.Text + ",";
                
            } 
            if (ddlUOM.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " and TargetMaster.UOM = '" + ddlUOM.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + "TargetOf type = " + ddlUOM.SelectedItem.Text + ",";
                
            } 
            if (ddlClassification.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " and TargetMaster.Classification = '" + ddlClassification.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + "TargetOf type = " + ddlClassification.SelectedItem.Text + ",";
                
            } 
             if (ddlTargetType.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " and TargetMaster.TargetType = '" + ddlTargetType.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + "TargetOf type = " + ddlTargetType.SelectedItem.Text + ",";
                
            }
			
             
            // Grouping by target gives one row per target. The From and To columns show the
            // earliest start and the latest end across its detail rows, formatted with SQL Server
            // CONVERT style 103 (dd/mm/yyyy).
            strWhereClause = "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name," +
  						" case when distributionLevel='1' then 'Primary' " +
						" when distributionLevel='2' then 'Secondary'" +
  						" when distributionLevel='3' then 'Tertiary' end as distributionLevel," +
						" classification," +
						" Convert(varchar,min(TargetDetails.FromDate),103) As FromDate, Convert(varchar,max(TargetDetails.ToDate),103) As ToDate" +
						" FROM TargetMaster, TargetDetails where targetMaster.id=TargetDetails.TargetMasterId " + strWhereClause;
			strWhereClause += "  group by TargetMaster.Id,TargetMaster.Name, TargetMaster.DistributionLevel, TargetMaster.Classification  ";
			 
			// Every Criteria entry ends with a comma, so the last character is dropped; a name
			// filter of "abc" alone is stored as "Target Name Like abc".
			if (Criteria != "")
            {
                Session["TargetMasterCriteria"] = Criteria.Substring(0, Criteria.Length-1);
            } 
         	return strWhereClause; 
        }

        /// <summary>
        /// Rebinds the grid to the DataSet kept in Session["ds"] instead of querying again.
        /// </summary>
        private void BindGrid()
        {

            dgTarget.DataSource = (DataSet)(Session["ds"]);
            dgTarget.DataBind();
        }
        /// <summary>
        /// Shows or hides the three navigators and both export buttons together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
            Export.Visible = bVal;
            Text.Visible = bVal;
        }
        /// <summary>
        /// Runs the search again and picks a grid page from the paging values left in session, so
        /// the view stays near the page the user was on even if the row count changed.
        /// </summary>
        protected void btnSelectedRecord_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strWhereClause = GetWhereClause() ;
            DataSet dsTemp = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
            dgTarget.DataSource = dsTemp;

            // The row count is stored in session and read straight back as SelectedRecord.
            Session["SessiondsSELECT"] = dsTemp.Tables[0].Rows.Count;
            int SelectedRecord = Convert.ToInt32(Session["SessiondsSELECT"]);


            int intSelPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
            int intRowCount = Convert.ToInt32(Session["RowCount"]);
            int intPgCount = Convert.ToInt32(Session["SchMasterPgCount"]);
            // The index of the last page from the previous paging state.
            int intPgCountNo = intPgCount - 1;

            int intModRecord;
            if (intRowCount == 0)
            {
                intModRecord = 0;
            }
            else
            {
                // Rows on a partly filled last page; zero means the rows fill whole pages. A page
                // size of 0 is special-cased to avoid dividing by zero.
                intModRecord = SelectedRecord % intRowCount;
            }

            int intPages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page means only page 0 exists.
            if (SelectedRecord < intRowCount)
            {
                dgTarget.CurrentPageIndex = 0;
                dgTarget.DataBind();
            }
            else if (intSelPageIndex < intPgCountNo)
            {
                dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
                dgTarget.DataBind();
            }
            else if (intModRecord == 0)
            {
                int intGenSel = intSelPageIndex - 1;
                if (intGenSel < 0)
                {
                    dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
                    dgTarget.DataBind();
                }
                else
                {
                    // Session["Pages"] is page count times rows on the viewed page; if it still
                    // equals the row count the saved page is kept, otherwise the index steps back
                    // one, here from 2 to 1.
                    if (SelectedRecord == intPages)
                    {
                        dgTarget.CurrentPageIndex = intSelPageIndex;
                        dgTarget.DataBind();
                        Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
                    }
                    else
                    {
                        dgTarget.CurrentPageIndex = intSelPageIndex - 1;
                        dgTarget.DataBind();
                        Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;


                    }

                }

            }
            else
            {
                dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
                dgTarget.DataBind();
            }
            if (dgTarget.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ds"] = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strWhereClause);
            Export.Visible = true;
            Text.Visible = true;
        }
        /// <summary>
        /// Builds an IN list with one ODBC "?" placeholder per id, for example three ids give
        /// "Select * from TargetMaster where Id in (?,?,?)". An empty array gives "in (NULL)",
        /// which matches no row.
        /// </summary>
        public static string getParametrisedQuery(int[] intArray)
        {
            string query = "Select * from TargetMaster where Id in (";

            for (int i = 0; i < intArray.Length; i++)
            {
                query = query + "?,";
            }
            query = query.TrimEnd(new char[] { ',' });
            query = query + (intArray.Length == 0 ? "NULL" : "") + ")";

            return query;
        }
        /// <summary>
        /// Sends the stored search results as a text file download. It re-reads the full
        /// TargetMaster rows for the ids in the first column of Session["ds"].
        /// </summary>
        protected void Text_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dsT = (DataSet)Session["ds"];
            string strId = "";

            // Ids are joined with " , "; the split below on commas and the Trim turn them back
            // into single values.
            for (int i = 0; i <= dsT.Tables[0].Rows.Count - 1; i++)
            {
                if (strId != "")
                {
                    strId += " , ";

                }
                strId = strId + dsT.Tables[0].Rows[i][0].ToString();

            }
            DataSet ds = new DataSet();
            
            string[] values = strId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] schemeIds = new int[values.Length];

            for (int j = 0; j < values.Length; j++) 
            {
                // int.Parse throws if any first-column value is not an integer.
                schemeIds[j] = int.Parse(values[j].Trim());
            }

            string query = getParametrisedQuery(schemeIds);
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                using (OdbcCommand command = new OdbcCommand(query, conn)) 
                {
                   
                    for (int i = 0; i < schemeIds.Length; i++) 
                    {
                        // Parameters are added in the same order as the placeholders, because ODBC
                        // binds "?" by position.
                        command.Parameters.Add("?", OdbcType.Int).Value = schemeIds[i];
                    }

                    ds = new DataSet();
                    using (OdbcDataAdapter da = new OdbcDataAdapter(command))
                    {
                        da.Fill(ds);
                    }
                }
            }

            string strFileName = "TargetMaster.txt";


            string strHeader = "Target Master";

            string strContentType = "text";
            Export objExport = new Export();
            // Clearing the response and setting content-disposition to attachment makes the
            // browser save the text instead of showing the page.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + strContentType + "";
            string strExport = "";
            strExport = objExport.Export_To_Text(ConfigurationManager.AppSettings["CompName"], strHeader, "", "", "", ds, true, true);
            Response.Write(strExport);
            // Response.End stops the request here, so nothing after it runs.
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
        }
        /// <summary>
        /// Writes the stored search results as an Excel file in the application folder and
        /// registers a script that opens it in a new window. The page heading and the saved
        /// criteria string are included in the export.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dsT = (DataSet)Session["ds"];
            Export objExt = new Export();
            string strExp = "";
            string strFileName = string.Empty;
            string filePath = string.Empty;
            // User name, timestamp and a new GUID make the file name unique per export.
            strFileName = (string)Session["UserName"] + "_TargetMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "_" + Guid.NewGuid().ToString("N") + ".xls";
            filePath = Server.MapPath(strFileName);
            
            // AppendText below would add to an existing file, so any file with the same name is
            // deleted first.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            strExp = objExt.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["TargetMasterCriteria"], "", "", dsT, true, true);
            System.IO.StreamWriter objWriter = System.IO.File.AppendText(filePath);
            objWriter.WriteLine(strExp);
            objWriter.Close();
            string strExcelScript = "<script language=JavaScript>window.open('" + strFileName + "','TargetMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The startup script is registered at most once per request under the key
            // "clientScript".
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strExcelScript);
            }
            Export.Visible = true;
            Text.Visible = true;


        }

        /// <summary>
        /// Moves the grid by FIRST, NEXT, PREV or LAST from the page index kept in
        /// Session["gridPageIndex"]. It stores the result under the DistMaster session keys, not
        /// the SchMaster keys the other navigators use. It does not check isAccessDenied.
        /// </summary>
        protected void DataGridNavigator3_Command(object sender, CommandEventArgs e)
        {
            // The first bind sets up PageCount, which the LAST case needs.
            BindGrid();
            int gridpage = (int)Session["gridPageIndex"];

            switch (e.CommandName)
            {
                case "FIRST":
                    gridpage = 0;
                    break;
                case "NEXT":
                    gridpage++;
                    break;
                case "PREV":
                    gridpage--;
                    break;
                case "LAST":
                    gridpage = dgTarget.PageCount - 1;
                    break;
            }

            Session["gridPageIndex"] = gridpage;
            dgTarget.CurrentPageIndex = gridpage;
            BindGrid();
            Session["DistMasterPgIndex"] = dgTarget.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgTarget.PageCount;
            Session["OldDataSet"] = dgTarget.Items.Count;
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Page count times rows on this page, for example 3 pages with 10 rows shown gives 30;
            // btnSelectedRecord_Click compares this with a new row count.
            Session["Pages"] = PageCount * Oldds;
        }
        /// <summary>
        /// Goes to the last page, or, for a NEXT command, to the page index given in the command
        /// argument. The argument must be a boxed int, or the cast throws.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            // Binding first makes PageCount valid before it is used for the last-page index.
            BindGrid();

            dgTarget.CurrentPageIndex = dgTarget.PageCount - 1;
            if (e.CommandName.ToUpper() == "NEXT")
            {
                dgTarget.CurrentPageIndex = (Int32)e.CommandArgument;
            }
            BindGrid();
            Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgTarget.PageCount;
            Session["OldDataSet"] = dgTarget.Items.Count;
            PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
        /// <summary>
        /// Jumps to the page index in the command argument and records the new paging state. Unlike
        /// the left and right navigators, it also updates gridPageIndex for
        /// DataGridNavigator3_Command.
        /// </summary>
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            dgTarget.CurrentPageIndex = (Int32)e.CommandArgument;
            BindGrid();
            Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgTarget.PageCount;
            Session["OldDataSet"] = dgTarget.Items.Count;
            PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["gridPageIndex"] = dgTarget.CurrentPageIndex;
        }
        /// <summary>
        /// Jumps to the page index in the command argument and records the new paging state under
        /// the SchMaster session keys.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            dgTarget.CurrentPageIndex = (Int32)e.CommandArgument;
            BindGrid();
            Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgTarget.PageCount;
            Session["OldDataSet"] = dgTarget.Items.Count;
            PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("TargetMaster.aspx.cs :dgLeftNav_Command()", "");
        }

        /// <summary>
        /// Clears every filter back to its placeholder, empties the grid, and hides the navigators
        /// and the export and selected-record buttons. Session["ds"] is left as it was.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtTargetName.Text = "";
            txtAreaID.Text = "";
            txtFromDt.Text = "";
            txtToDt.Text = "";
            ddlDistributionLevel.SelectedIndex = 0; 
            ddlTargetOf.SelectedIndex = 0;
            ddlClassification.SelectedIndex=0;
            ddlUOM.SelectedIndex=0;
			ddlTargetType.SelectedIndex=0;
            dgTarget.DataSource = null;
            dgTarget.DataBind();
            navigatorSetting(false);
            Export.Visible = false;
            Text.Visible = false;
            btnSelectedRecord.Visible = false;
        }

        protected void dgTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgTarget.CurrentPageIndex = e.NewPageIndex; //Assigns the new index value to the  CurrentPageIndex property.
            BindGrid();  //Rebinds the DataGrid control to its data source.

        }
        /// <summary>
        /// Opens TargetDetails.aspx for the clicked row's id in a pop-up window. It writes the
        /// script straight into the response, and the command argument is used as a string.
        /// </summary>
        protected void dgTarget_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string cID = (string)e.CommandArgument;
            string strForAudit = "TargetDetails.aspx?ID=" + cID ;
            string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + strForAudit + "';mywin.focus();</script>";
            Response.Write(strScript);
        }

    }
}
