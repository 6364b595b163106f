/*
 * Runs a report of historical data changes. Page_Load first checks the user's access right for
 * this page's URL, fills the branch and distributor drop-downs, and may replay a saved "recent
 * report". btnGenerate_Click passes the user, branch and distributor as parameters to the stored
 * procedure prTrackHistoricalDataChanges, binds the result to the grid and keeps the DataSet in
 * Session["IndentReport"]. btnExcel_Click reads that DataSet back and has
 * HistoricalDataDifference_Excel render it as an HTML table. The table is saved as an .xls file
 * under the site and opened in a new window. Every event handler returns at once when Page_Load
 * has set isAccessDenied.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;   // CONFIG COLLECTION
using System.Collections;     // for ARRAYLIST
using System.Collections.Generic;
using System.Web;             // FOR HTTPSESSION
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace pridaTia

{
    public partial class HistoricalDataDifference : System.Web.UI.Page
    {
        GenClass objGen = new GenClass();
        AreaTree areaObj = new AreaTree();
        Export exp = new Export();
        /// <summary>
        /// A new page instance is built for each request, so this DataSet starts empty every time;
        /// only Session["IndentReport"] carries the result from generation to export.
        /// </summary>
        DataSet ds = new DataSet();

        string query = "";

        /// <summary>
        /// Quoted, comma-separated copy of the report arguments, stored with the recent report;
        /// ParseSqlLiteralList reads this same format back.
        /// </summary>
        string execStmt = "";
        /// <summary>
        /// Readable criteria such as ",Branch:North,Distributor :X", stored beside execStmt.
        /// </summary>
        string execStmtCriteria = "";
        /// <summary>
        /// Set from a saved recent report in Page_Load; when non-empty, btnGenerate_Click replays
        /// it instead of reading the drop-downs.
        /// </summary>
        string RecentReportParameter = "";
        string strQuery = string.Empty;
        int totalRow;
        string mySession;
        string connectionString;
        string CompName;
        /// <summary>
        /// Style strings filled by fetchExcelCss, each already wrapped in double quotes so they can
        /// be spliced directly after "style=".
        /// </summary>
        private string excelHeader;
        private string excelTitle;
        private string excelTD;
        private string excelTotal;
        private string excelMainHeader;
        private string excelTable;


        OdbcConnection conn;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        /// <summary>
        /// Read when the page object is built; it only chooses which login page to send the user to
        /// when the access check throws.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
       

        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during Init, before Page_Load's access check.
            ucId.Redirect();
        }
       
       

        /// <summary>
        /// Response.Redirect with false does not stop the page lifecycle, so postback handlers
        /// would still run; each handler checks this flag and returns.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string pageUrl = HttpContext.Current.Request.FilePath;
                
                if (conUrl.State == ConnectionState.Closed)
                { conUrl.Open(); }
               
                // Returns a row only if the current login has a right on the control registered
                // for this page's URL.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Slashes are stripped from the path, so "/HistoricalDataDifference.aspx" becomes
                // "HistoricalDataDifference.aspx"; a nested path like "/app/X.aspx" becomes
                // "appX.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
                // Access is denied only when the page is registered in CONTROLMASTER but the user
                // has no right on it; a page with no CONTROLMASTER entry passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false avoids the thread abort, and CompleteRequest ends the
                    // pipeline; isAccessDenied then keeps the event handlers from running.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the access check sends the user to the login page chosen by
                // the IsOktaLogin setting.
                if (_IsOktaLogin)
                { Response.Redirect("DefaultOkta.aspx"); }
                else
                { Response.Redirect("DynamicLogin.html"); }
                
                exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page Load ", ex.ToString());
            }

            // Kept for the audit log entries written by the generate and export handlers.
            mySession = Session.SessionID;
            // Disabled on every request; only a generation that returns rows enables it again.
            btnExcel.Enabled = false;

            CompName = (string)Session["CompName"];
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page Load ", CompName);

            connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            // Only written to the log.
            int rcount = Convert.ToInt32(Session["RowCount"]);
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page Load ", rcount.ToString());
            // On postbacks the drop-downs keep their items through view state, so they are filled
            // only on the first request.
            if (!IsPostBack)
            {

                try
                {
                  
                    strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";

                    DataSet lBranch = objGen.FillCombo(connectionString, "Branch", strQuery);
                    ddlBranch.DataSource = lBranch;
                    ddlBranch.DataTextField = "Name";
                    ddlBranch.DataValueField = "Id";
                    ddlBranch.DataBind();
                    // The placeholder sits at index 0, which is why later code treats
                    // SelectedIndex > 0 as a real choice.
                    ddlBranch.Items.Insert(0, new ListItem("Select Branch"));
                    // No branch is selected yet, so this lists every distributor.
                    FillDistributor();
                }
                catch (Exception ce)
                {
                    exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page_Load()", ce.ToString());
                }
                
                Session["ErrorLocation"] = "Error in HistoricalDataDifference.aspx.cs:";

                // Only the text after the last underscore is passed on, so
                // "prTrackHistoricalDataChanges_12" gives "12"; with no underscore LastIndexOf
                // returns -1 and the whole value is used.
                if(Request.QueryString["DisplayRecent"]!=null && Request.QueryString["DisplayRecent"].ToString() != "")
                {   OdbcDataReader reader = objGen.SearchRecentRecord(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_')+1));
                    // If several rows come back, the last one's criteria and parameter win.
                    while (reader.Read())
                    {
                        lblRecentCriteria.Text = reader["criteria"].ToString();
                        RecentReportParameter = reader["parameter"].ToString();
                           
                    }
                    reader.Close();

                    // Replays the saved report at once, using the parameter text just read into
                    // RecentReportParameter.
                    btnGenerate_Click(sender, e);
                }
            }

        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL literal, for example O'Neil
        /// becomes O''Neil; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits text such as "'u1','B''x',''" into u1, B'x and an empty string, undoing the
        /// quoting used for execStmt. Whitespace is allowed around items. Empty text, an unquoted
        /// item, an unclosed quote or a trailing comma throws FormatException.
        /// </summary>
        private static List<string> ParseSqlLiteralList(string text)
        {
            List<string> values = new List<string>();
            string s = text.Trim();
            int pos = 0;
            while (true)
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                if (pos >= s.Length || s[pos] != '\'')
                    throw new FormatException("Unexpected report parameter format.");
                pos++;
                StringBuilder value = new StringBuilder();
                while (true)
                {
                    if (pos >= s.Length)
                        throw new FormatException("Unexpected report parameter format.");
                    if (s[pos] == '\'')
                    {
                        // Two quotes in a row stand for one literal quote; a single quote closes
                        // the value.
                        if (pos + 1 < s.Length && s[pos + 1] == '\'') { value.Append('\''); pos += 2; continue; }
                        pos++;
                        break;
                    }
                    value.Append(s[pos]);
                    pos++;
                }
                values.Add(value.ToString());
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                // Input may end only right after a closed literal; any other following character
                // must be a comma.
                if (pos >= s.Length) return values;
                if (s[pos] != ',')
                    throw new FormatException("Unexpected report parameter format.");
                pos++;
            }
        }

        /// <summary>
        /// Builds "EXEC [prTrackHistoricalDataChanges] ?,?,?" for three arguments, binding each
        /// argument as VarChar. ODBC matches markers by position, so the order of args sets the
        /// procedure's parameter order and the names p0, p1 do not matter.
        /// </summary>
        private static OdbcCommand BuildReportCommand(List<string> args, OdbcConnection connection)
        {
            string[] markers = new string[args.Count];
            OdbcCommand command = new OdbcCommand();
            command.Connection = connection;
            for (int i = 0; i < args.Count; i++)
            {
                markers[i] = "?";
                command.Parameters.Add(new OdbcParameter("p" + i, OdbcType.VarChar)).Value = args[i];
            }
            command.CommandText = "EXEC [prTrackHistoricalDataChanges] " + string.Join(",", markers);
            return command;
        }

        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                // Read by HistoricalDataDifference_Excel for the "Generated On" line, which clears
                // it afterwards.
                Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
                conn.Open();
                OdbcDataAdapter adapter;

                // A replayed report takes its arguments from the saved text; otherwise they come
                // from the session and the drop-downs.
                if (RecentReportParameter != "")
                {
                    adapter = new OdbcDataAdapter(BuildReportCommand(ParseSqlLiteralList(RecentReportParameter), conn));
                }

                else
                {
                    lblRecentCriteria.Text = "";
                    List<string> reportArgs = new List<string>();
                    // execStmt and reportArgs are built side by side, always three items: user,
                    // branch or empty, distributor or empty. For user "u1", branch "B'1" and no
                    // distributor, execStmt is "'u1','B''1',''" and the arguments are u1, B'1 and
                    // empty, which is what ParseSqlLiteralList returns for that text.
                    execStmt = "'" + EscapeSql((string)Session["UserId"]) + "'";
                    reportArgs.Add((string)Session["UserId"] ?? "");
                    execStmtCriteria = "";
                    if (ddlBranch.SelectedIndex > 0)
                    {
                        execStmt += ",'" + EscapeSql(ddlBranch.SelectedValue) + "'";
                        reportArgs.Add(ddlBranch.SelectedValue ?? "");
                        execStmtCriteria += ",Branch:" + ddlBranch.SelectedItem.Text;
                    }
                    else
                    {
                        execStmt += ",''";
                        reportArgs.Add("");
                    }

                    if (ddlDistributor.SelectedIndex > 0)
                    {
                        execStmt += ",'" + EscapeSql(ddlDistributor.SelectedValue) + "'";
                        reportArgs.Add(ddlDistributor.SelectedValue ?? "");
                        execStmtCriteria += ",Distributor :" + ddlDistributor.SelectedItem.Text;
                    }
                    else
                    {
                        execStmt += ",''";
                        reportArgs.Add("");
                    }


                    Session["ProcedureName"] = "prTrackHistoricalDataChanges";
                    // If SubMenu is missing from the session, ToString throws and the catch below
                    // only logs it, so no report is produced.
                    string urlPageName = Session["SubMenu"].ToString();
                    // Saves this run as a recent report, keeping execStmt so it can be replayed
                    // later through DisplayRecent.
                    objGen.InsertRecentReport(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + urlPageName, execStmt, execStmtCriteria, "");

                    adapter = new OdbcDataAdapter(BuildReportCommand(reportArgs, conn));

                }
                Session["ErrorPosition"] = "After EXEC prHistoricalDataDifference";
                // A timeout of 0 lets the procedure run with no time limit.
                adapter.SelectCommand.CommandTimeout = 0;
                // If the procedure returns no result set, Tables[0] below throws and the catch
                // only logs it.
                adapter.Fill(ds);
                gvDistFileStatus.DataSource = ds;
                gvDistFileStatus.DataBind();
                totalRow = ds.Tables[0].Rows.Count;
                // Kept in the session because btnExcel_Click runs on a later request with a fresh,
                // empty ds.
                Session["IndentReport"] = ds;
                if (totalRow > 0)
                {
                    btnExcel.Enabled = true;
                    
                }
                else
                {
                    btnExcel.Enabled = false;
                    lblMessage.Text = "No Difference Found";
                }
                
                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated HistoricalDataDifference Report.", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (conn.State == ConnectionState.Open)
                { conn.Close(); }

            }
            catch(Exception ex2)
            {
                exp.WriteToLog("HistoricalDataDifference.aspx.cs :btnGenerate_Click()", ex2.ToString());
            }
            finally
            {
                // Closes the connection even when filling or logging threw.
                if (conn.State == ConnectionState.Open)
                { conn.Close(); }
            }

        }
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // The name combines the user name, a fixed label and an invariant-culture
                // yyyyMMMddHHmmss timestamp, so the month abbreviation does not depend on the
                // server culture.
                string strFilename = (string)Session["UserName"] + "_HistoricalDataDifference_" + (DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)) + ".xls";
                string strdisplaymessage = "";
                string n = string.Empty;

                // MapPath puts the file beside the page, so the relative name in the window.open
                // script below finds it.
                n = Server.MapPath(strFilename);

                // Deleting first makes AppendText create a fresh file rather than add to an old
                // one.
                if (File.Exists(n))
                    File.Delete(n);

                strdisplaymessage = HistoricalDataDifference_Excel((DataSet)Session["IndentReport"], "", (string)Session["UserName"]);
                StreamWriter SW = File.AppendText(n);
                SW.WriteLine(strdisplaymessage);
                SW.Close();



                string str;
                // Opens the written file in a browser window named HistoricalDataDifference once
                // the page reloads; the registration key stops a second copy of the script in the
                // same response.
                str = "<script language=JavaScript>window.open('" + strFilename + "','HistoricalDataDifference','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);

                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("HistoricalDataDifference.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Builds an HTML document that Excel can open. First comes a title table whose cells span
        /// every result column, then a header row, then one row per data row with cell text
        /// inserted as it is. A column name containing "/" shows only the text before its last
        /// slash, so "Old Value/1" shows "Old Value".
        /// </summary>
        public string HistoricalDataDifference_Excel( DataSet oDS, string datePeriod, string userName)
        {
            // Must run first, since the style fields it fills are used in the markup below.
            fetchExcelCss();
            string strGeneratedOnDateTime = "";
            StringBuilder sb = null;
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                // Uses the time saved when the report was generated; otherwise it falls back to
                // the current time.
                if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                {
                    strGeneratedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
                }
                else
                {
                   
                    DateTime generatedOnDateTime = DateTime.Now;
                    strGeneratedOnDateTime = generatedOnDateTime.ToString("dd-MMM-yyyy HH:mm:ss");
                }

                int iColumnCount = oDS.Tables[0].Columns.Count;

                string strColValue;
                string strColValue2;

                //Prepare Header
                strColValue = "";
                strColValue2 = "";

                sb = new StringBuilder();

                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                sb.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + iColumnCount + " align='center'>Historical Data Difference</TD></tr>");
                sb.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + "> Generated On " + strGeneratedOnDateTime);
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + iColumnCount + " align='center'>For " + userName + "</TD></tr>");
                sb.Append("<tr><TD colspan=" + iColumnCount + "></TD></tr>");
                sb.Append("<tr><TD colspan=" + iColumnCount + "></TD></tr>");
                sb.Append("</table>");
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");


                sb.Append("<tr style=" + excelHeader.ToString() + ">");
                for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
                {
                    strColValue = oDS.Tables[0].Columns[i].ColumnName;
                    if (!strColValue.Contains("/"))
                    {
                        sb.Append("<TH rowspan'2'>" + strColValue + "</TH>");
                    }
                    else
                    {
                        sb.Append("<TD rowspan'2'>" + strColValue.Substring(0,strColValue.LastIndexOf("/")) + "</TD>");
                    }
                }

                sb.Append("</tr>");

                //Append Content
                for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
                {
                    sb.Append("<TR>");
                   
                    for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                    {
                        strColValue2 = oDS.Tables[0].Rows[i][j].ToString();
                        strColValue = oDS.Tables[0].Columns[j].ColumnName;

                        // Reads columns 1 to 3 of the row, so the result needs at least four
                        // columns; the value is only written to the log, once for every cell.
                        string distid = oDS.Tables[0].Rows[i][1].ToString().Trim() + oDS.Tables[0].Rows[i][2].ToString().Trim()+oDS.Tables[0].Rows[i][3].ToString().Trim();
                        exp.WriteToLog("HistoricalDataDifference.aspx.cs :HistoricalDataDifference_Excel ", distid);
                        exp.WriteToLog("HistoricalDataDifference.aspx.cs :HistoricalDataDifference_Excel ", strColValue);

                        sb.Append("<TD>" + strColValue2 + "</TD>");
                    }
                    sb.Append("</TR>");
                }

                sb.Append("</table>");
                sb.Append("</body></html>");
            }
                  
            catch (OdbcException ex)
            {
                exp.WriteToLog("HistoricalDataDifference_Excel.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Cleared even on failure, so a later export without a new generation stamps the
                // current time.
                HttpContext.Current.Session["GeneratedOnDateTime"] = null;
            }
            return sb.ToString();
        }

        public void fetchExcelCss()
        {
            // A missing session value gives an empty pair of quotes, because concatenating null
            // adds nothing.
            excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :fetchExcelCss", excelTD);
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :fetchExcelCss", excelTotal);
        }
        protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Rebuilds the distributor list for the newly chosen branch; rebinding resets the
            // selection to the placeholder.
            FillDistributor();
        }


        private void FillDistributor()
        {
            try
            {
                // Skips distributors with a null or empty id, so every listed item has a usable
                // value.
                strQuery = "select distinct DistributorId as Id,Distributor as Name from pdistributor where DistributorId is not null and DistributorId <> '' ";

                if (ddlBranch.SelectedIndex > 0)
                {
                    // The branch value is concatenated into the SQL text, so its quotes are
                    // doubled by EscapeSql.
                    strQuery += " and branchId='" + EscapeSql(ddlBranch.SelectedValue) + "'";
                }
                strQuery += " order by Distributor";

                DataSet lDistributor = objGen.FillCombo(connectionString, "Distributor", strQuery);
                ddlDistributor.DataSource = lDistributor;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                // Index 0 is the placeholder, matching the SelectedIndex > 0 test in
                // btnGenerate_Click.
                ddlDistributor.Items.Insert(0, new ListItem("Select Distributor"));
            }
            catch (Exception ce)
            {
                exp.WriteToLog("HistoricalDataDifference_Excel.aspx.cs :FillDistributor()", ce.ToString());
            }

        }

    }
}
