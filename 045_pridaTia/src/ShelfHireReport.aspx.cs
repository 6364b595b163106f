/*
 * Implements a report page that lets a signed-in user pick regions, states, users and a date
 * range, then runs a stored procedure and shows the rows as an HTML table. Page_Load first checks
 * this page's URL against the access-right tables and redirects to the menu or a login page when
 * needed. On the first request it reads which area-level names to use, sets the default dates and
 * fills the three list boxes. btnGo_Click puts the result DataSet and an HTML criteria header into
 * Session, and btnExport_Click reads both back to write an .xls file, so Go must run before Export
 * produces anything. The per-request isAccessDenied flag is set in Page_Load and checked by every
 * button and selection handler, which run later in the same request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace pridaTia
{
    public partial class ShelfHireReport : System.Web.UI.Page
    {
        /// <summary>
        /// Two separate Export instances (export and exp) are used for logging in different
        /// methods.
        /// </summary>
        Export export = new Export();
        GenClass genClass = new GenClass();
        string strQuery = string.Empty;
        string strLoginId = string.Empty;
        /// <summary>
        /// regionToGet and districtToGet hold area-level names used as column-name prefixes in
        /// AreaLevelMaster queries. They are filled only on the first load, so postback code reads
        /// the copies kept in ViewState.
        /// </summary>
        string regionToGet = string.Empty;
        string districtToGet = string.Empty;
        string strCon = ConfigurationManager.AppSettings["ConnectionString"];
        Export exp = new Export();
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        /// <summary>
        /// Runs during control initialisation, before Page_Load, and only forwards to the user
        /// control's Redirect method.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e) => ucId.Redirect();

        /// <summary>
        /// Page instances are created per request, so this starts false every time and only
        /// Page_Load in the same request can set it.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                String str = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed) { conUrl.Open(); }
                // Returns a row only when the user in Session["LoginId"] has an access-right entry
                // for the CONTROLMASTER control whose Url equals this page's path with every '/'
                // removed, e.g. "/ShelfHireReport.aspx" becomes "ShelfHireReport.aspx". ODBC uses
                // positional '?' markers, so the parameters must be added in UserId, Url order.
                String strCM = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCM, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = str.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = str.Replace("/", "");

                // Access is refused only when the page is registered in CONTROLMASTER but the user
                // has no matching right; a page with no CONTROLMASTER row is open to everyone.
                // Redirect with false plus CompleteRequest skips the rest of the pipeline without
                // aborting the thread, so the flag is still needed to stop event handlers.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("ShelfHireReport.aspx.cs :Page Load ", "");


            }
            catch (Exception ex)
            {
                // Any exception in the access check, for example a database error, sends the user
                // to one of two login pages chosen by the boolean login-mode setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ShelfHireReport.aspx.cs :Page Load ", ex.ToString());
            }
            DateTime dt = DateTime.Today;
            Report objfile = new Report();
          
            try
            {
                strLoginId = (string)Session["LoginId"];
               
                // Lookups and defaults run only on the first GET; on postbacks the list boxes and
                // text boxes keep their values through ViewState.
                if (!Page.IsPostBack)
                {
                    // The Settings row gives a sequence number, and the matching AreaLevelSequence
                    // LevelName becomes the column prefix. For example, a LevelName of "Region"
                    // makes getRegion read the RegionID and Region columns.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
                    regionToGet = genClass.ReturnScaler(strCon, strQuery);
               
                    // Saved in ViewState because fields are reset on each request, and getState
                    // needs these names again on postbacks when this block is skipped.
                    ViewState["regionToGet"] = regionToGet;
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
                    districtToGet = genClass.ReturnScaler(strCon, strQuery);
              
                    ViewState["districtToGet"] = districtToGet;
                    DateTime oDateTime = new DateTime(dt.Year, dt.Month, 1);
                   
                    // The From date is the first of the current month, built as the unpadded day
                    // "1", the month word from Report.getMonthInWords and the year. The To date
                    // uses the dd-MMM-yyyy pattern.
                    txtFromDate.Text = oDateTime.Day.ToString() + "-" + objfile.getMonthInWords(oDateTime.Month) + "-" + oDateTime.Year.ToString();
                    txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    // getState runs right after getRegion; with nothing selected yet it lists
                    // every state.
                    getRegion();
                    getState();
                    getUser();
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ShelfHirereport.aspx page, Page_Load function" , ex.Message);
            }
        }

        protected void getRegion()
        {
            // The level name is concatenated into the SQL as a column name, because identifiers
            // cannot be passed as ODBC parameters. With "Region" the query lists distinct
            // non-blank RegionID/Region pairs sorted by name.
            strQuery = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name " +
                        " from AreaLevelMaster where " + regionToGet + " <> '' order by " + regionToGet;
            DataSet ds = genClass.FillDictionary(strCon, strQuery);
            lstRegion.DataSource = ds;
            lstRegion.DataValueField = "ID";
            lstRegion.DataTextField = "Name";
            lstRegion.DataBind();
        }

        /// <summary>
        /// Fills the state list with the states under the selected regions, or with all states when
        /// no region is selected.
        /// </summary>
        protected void getState()
        {
            string strRegion = string.Empty;
            try
            {
                // The local regionToGet hides the field of the same name, so this method always
                // uses the ViewState copy.
                string distric = ViewState["districtToGet"].ToString();
                string regionToGet = ViewState["regionToGet"].ToString();
                // strRegion is built here only to test whether any region is selected; the query
                // below binds the values as parameters instead.
                foreach (ListItem li in lstRegion.Items)
                {
                    if (li.Selected == true)
                    { strRegion = strRegion + "'" + li.Value + "',"; }
                }
                if (!string.IsNullOrEmpty(strRegion))
                { strRegion = strRegion.Substring(0, strRegion.Length - 1); }
                DataSet ds = new DataSet();
                using (var conn = new OdbcConnection(strCon))
                {
                    try
                    {
                        conn.Open();
                        var comm = new OdbcCommand();
                        comm.Connection = conn;
                        // A CommandTimeout of 0 lets the query run with no time limit.
                        comm.CommandTimeout = 0;
                        if (string.IsNullOrEmpty(strRegion))
                        {
                            strQuery = "select distinct " + distric + "ID as ID," + distric + " as Name from AreaLevelMaster where " + distric + " <> '' order by " + distric;
                            comm.CommandText = strQuery;
                        }
                        else
                        {
                            // One '?' is added per selected region, and the values are then added
                            // in the same item order. For example, selecting regions with values 3
                            // and 7 gives "...RegionID in (?,?)" with parameters 3 and 7.
                            strQuery = "select distinct " + distric + "ID as ID," + distric + " as Name " +
                                       "from AreaLevelMaster where " + distric + " <> '' and " + regionToGet + "ID in (";
                            foreach (ListItem li in lstRegion.Items)
                            {
                                if (li.Selected)
                                    strQuery += "?,";
                            }
                            strQuery = strQuery.TrimEnd(',');
                            strQuery = strQuery + ") order by " + distric;
                            comm.CommandText = strQuery;
                            foreach (ListItem li in lstRegion.Items)
                            {
                                if (li.Selected)
                                    comm.Parameters.AddWithValue("?", li.Value);
                            }
                        }
                        OdbcDataAdapter da = new OdbcDataAdapter(comm);
                        // If Open or Fill throws, the error is logged and ds stays empty, so the
                        // state list is bound to a DataSet with no tables.
                        da.Fill(ds);
                        conn.Close();
                    }
                    catch (Exception ex){ exp.WriteToLog("ShelfHireReport.aspx.cs :getState ", ex.ToString()); }
                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                }
                lstState.DataSource = ds;
                lstState.DataValueField = "ID";
                lstState.DataTextField = "Name";
                lstState.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("ShelfHireReport.aspx page, getState function" , ex.Message);
            }
        }

        protected void getUser()
        {
            try
            {
                // Both the value and the text of each user item are the SRName itself, taken from
                // existing ShelfHire rows with a non-blank name.
                strQuery = "select distinct SRName as ID,SRName as Name from ShelfHire where SRName <> '' order by SRName";
                DataSet ds = genClass.FillDictionary(strCon, strQuery);
                lstUser.DataSource = ds;
                lstUser.DataValueField = "ID";
                lstUser.DataTextField = "Name";
                lstUser.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("ShelfHireReport.aspx page, getUser function", ex.Message);
            }
        }

        /// <summary>
        /// Rebinding rebuilds lstState's items, so any earlier state selections are dropped.
        /// </summary>
        protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            getState();
        }

        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strRegion = string.Empty;
            string strState = string.Empty;
            string strUser = string.Empty;
            string fromDate = string.Empty;
            string toDate = string.Empty;
            DataSet dsData = new DataSet();
            string header = string.Empty;
            string otherVals = string.Empty;
            lblReport.Text = "";
            OdbcConnection conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                fromDate = txtFromDate.Text;
                toDate = txtToDate.Text;

                bool flag = true;
                // Both date boxes must be non-empty; their text is passed on as typed, with no
                // date parsing.
                if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                {
                    lblErrorMsg.Text = "Please select date";
                    lblErrorMsg.Visible = true;
                    flag = false;
                }
                if (flag)
                {
                    // Dates and item texts are HTML-encoded because the header is later written
                    // into a Label and into the export file without further encoding.
                    header = header + "<b>From Date:</b> " + HttpUtility.HtmlEncode(fromDate);
                    header = header + ", <b>To Date:</b> " + HttpUtility.HtmlEncode(toDate);

                    lblErrorMsg.Text = string.Empty;
                    otherVals = string.Empty;
                    header = header + ", <b>Region:</b>";
                    foreach (ListItem li in lstRegion.Items)
                    {
                        if (li.Selected == true)
                        {
                            // Selected values become one quoted, comma-separated string. For
                            // example, items 3 and 7 give "'3','7'" and a header part of
                            // "[North,South],". With no selection the string stays empty and the
                            // header shows "All,".
                            strRegion += "'" + li.Value + "',";
                            otherVals += HttpUtility.HtmlEncode(li.Text) + ",";
                        }
                    }
                    if (strRegion.Length > 0)
                    {
                        strRegion = strRegion.Substring(0, strRegion.Length - 1);
                        otherVals = otherVals.Substring(0, otherVals.Length - 1);
                        header = header + "[" + otherVals + "],";

                    }
                    else
                    {
                        header = header + "All,";
                    }
                    otherVals = string.Empty;
                    header = header + ", <b>State:</b>";
                    foreach (ListItem li in lstState.Items)
                    {
                        if (li.Selected == true)
                        {
                            strState += "'" + li.Value + "',";
                            otherVals += HttpUtility.HtmlEncode(li.Text) + ",";
                        }
                    }
                    if (strState.Length > 0)
                    {
                        strState = strState.Substring(0, strState.Length - 1);
                        otherVals = otherVals.Substring(0, otherVals.Length - 1);
                        header = header + "[" + otherVals + "],";
                    }
                    else
                    {
                        header = header + "All,";
                    }

                    string headerPdf = header;
                    otherVals = string.Empty;
                    foreach (ListItem li in lstUser.Items)
                    {
                        if (li.Selected == true)
                        {
                            // Selected users feed only the procedure argument; they add nothing to
                            // the header.
                            strUser += "'" + li.Value + "',";
                            otherVals += li.Text + ",";
                        }
                    }
                    if (strUser.Length > 0)
                    {
                        strUser = strUser.Substring(0, strUser.Length - 1);
                        otherVals = otherVals.Substring(0, otherVals.Length - 1);
                    }

                    otherVals = string.Empty;
                    header = "<b>Shelf Hire Report</b><br>" + header;
                    headerPdf = "<b>Shelf Hire Report</b><br>" + headerPdf;

                    try
                    {
                        // The six '?' markers are filled in order: login id, regions, states,
                        // users, from date, to date. Empty strings are passed when nothing is
                        // selected. The quoted_identifier setting is switched off inside the same
                        // batch as the exec.
                        string strcm = "set quoted_identifier off exec prShelfHireDetails ?,?,?,?,?,?";
                        if (conUrl.State == ConnectionState.Closed) { conUrl.Open(); }
                        OdbcCommand cmdUrl = new OdbcCommand(strcm, conUrl);
                        cmdUrl.CommandTimeout = 0;
                        cmdUrl.Parameters.AddWithValue("?", strLoginId);
                        cmdUrl.Parameters.AddWithValue("?", strRegion);
                        cmdUrl.Parameters.AddWithValue("?", strState);
                        cmdUrl.Parameters.AddWithValue("?", strUser);
                        cmdUrl.Parameters.AddWithValue("?", fromDate);
                        cmdUrl.Parameters.AddWithValue("?", toDate);
                        OdbcDataAdapter da = new OdbcDataAdapter(cmdUrl);
                        // Results go into a table named "Data". If the procedure fails, the error
                        // is logged and dsData keeps no tables.
                        da.Fill(dsData, "Data");
                        if (conUrl.State == ConnectionState.Open)
                        {
                            conUrl.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        export.WriteToLog("ShelfHireReport.aspx page, btnGo_Click function" , ex.Message);
                    }
                    finally
                    {
                        if (conUrl.State == ConnectionState.Open)
                        {
                            conUrl.Close();
                        }
                    }
                    // Stored before rendering so Export can reuse it. If dsData has no tables,
                    // Tables[0] throws and the outer catch logs the error, leaving lblReport
                    // blank.
                    Session["dsShelfHireReport"] = dsData;
                    string Report = ConvertDataTableToHTMLReport(dsData.Tables[0]);

                    lblReport.Text = Report;

                    // This header becomes the first row of the exported table.
                    Session["ShelfHireReportCriteria"] = header;

                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ShelfHireReport.aspx page, btnGo_Click function" , ex.Message);
            }
        }


        /// <summary>
        /// Clearing both Session entries makes btnExport_Click find a null DataSet and do nothing
        /// until Go runs again.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstRegion.ClearSelection();
            lstUser.ClearSelection();
            lstState.ClearSelection();
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
            Session["dsShelfHireReport"] = null;
            lblErrorMsg.Text = string.Empty;
            lblReport.Text = string.Empty;
            Session["ShelfHireReportCriteria"] = null;
            
        }

        /// <summary>
        /// Builds the on-screen table: a header row of column names and one row per DataRow, with
        /// every value HTML-encoded. DBNull values render as empty cells.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            StringBuilder strHTMLBuilder = new StringBuilder();

            string columnName = string.Empty;
            string cellData = string.Empty;
            strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            strHTMLBuilder.Append("<tr class=\"TableHeader\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                columnName = dt.Columns[j].ColumnName;
                // Removes the text from the first '{' through the first '}', e.g. "Qty{2}" becomes
                // "Qty".
                if (columnName.Contains("{") && columnName.Contains("}"))
                {
                    columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') - columnName.IndexOf('{') + 1);
                }
                strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(columnName) + "</td>");
            }
            strHTMLBuilder.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHTMLBuilder.Append("<tr  class=\"TableCell\">");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    cellData = dt.Rows[i][j].ToString();
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(cellData) + "</td>");
                }
                strHTMLBuilder.Append("</tr>");

            }
            strHTMLBuilder.Append("</table>");

            return strHTMLBuilder.ToString();
        }


        /// <summary>
        /// Writes the last Go result, as HTML, to a .xls file under the site folder and opens it in
        /// a new browser window.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet ds = (DataSet)Session["dsShelfHireReport"];
            string strFileName = string.Empty;
            try
            {
                if (ds != null)
                {
                    string strRptName = ShelfHireReportId.Value.ToString();
                    string stringWrite = ConvertDataTableToHTML(ds.Tables[0], strRptName); 
                    // strFileName is still empty here, so the name is the session UserName, two
                    // underscores, a timestamp in yyyyMMMddhhmmss form with a 12-hour hour, and
                    // ".xls".
                    strFileName = (string)Session["UserName"] + "_" + strFileName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    string strPath = string.Empty;
                    string strval = string.Empty;
                    strPath = Server.MapPath(strFileName);
                    // An existing file with the same name is deleted first, because AppendText
                    // would otherwise add to its contents.
                    if (System.IO.File.Exists(strPath))
                        System.IO.File.Delete(strPath);


                    //Create a file
                    System.IO.StreamWriter file = System.IO.File.AppendText(strPath);

                    //Write the report to the file 
                    file.WriteLine(stringWrite);
                    file.Close();
                    // If Session["IsExcel"] is missing, ToString throws after the file was
                    // written, and the catch logs it, so no window opens.
                    Boolean Isnameshow = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (Isnameshow == true)
                        genClass.SaveAsExcel(strPath);

                    // The script opens strFileName as a URL relative to the page, which matches
                    // the file that Server.MapPath placed beside the page.
                    strval = "<script language=JavaScript>window.open('" + strFileName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strval);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ShelfHireReport.aspx page, btnExport_Click function" , ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Produces the export markup: the stored criteria header as the first row, a styled header
        /// row of cleaned column names, then the data rows.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            StringBuilder strHTMLBuilder = new StringBuilder();
            string cellData = string.Empty;
            string columnName = string.Empty;
            string strCriteria = string.Empty;
            int j;
            if (Session["ShelfHireReportCriteria"] != null)
            {
                strCriteria = (string)Session["ShelfHireReportCriteria"];
            }


            strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            // The criteria string is inserted as-is because its user-supplied parts were already
            // HTML-encoded in btnGo_Click.
            strHTMLBuilder.Append("<tr>" + strCriteria + "</tr>");

            //Append Header
            j = 0;
            strHTMLBuilder.Append("<tr>");

            for (int i = j; i < dt.Columns.Count; i++)
            {

                columnName = dt.Columns[i].ColumnName;
                if (columnName.Contains("{") && columnName.Contains("}"))
                {
                    // Same '{...}' removal as ConvertDataTableToHTMLReport, so both outputs show
                    // the same column titles.
                    columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') - columnName.IndexOf('{') + 1);
                }
                strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(columnName) + "</td>");
            }
            strHTMLBuilder.Append("</tr>");


            //Append data

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHTMLBuilder.Append("<tr>");
                for (j = 0; j < dt.Columns.Count; j++)
                {
                    cellData = dt.Rows[i][j].ToString();
                    DateTime odate;
                    // Values that parse as dates get an extra space after the text inside the
                    // cell; all other values are written encoded with no suffix.
                    if (DateTime.TryParse(cellData.Trim(), out odate))
                    {
                        strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(cellData) + " </td>");
                    }
                    else
                    {
                        strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                    }

                }
                strHTMLBuilder.Append("</tr>");

            }
            strHTMLBuilder.Append("</table>");

            return strHTMLBuilder.ToString();
        }
    }
}
