/*
 * Serves a Web Forms page that filters and shows a NOC summary report and exports it to a
 * spreadsheet file. Page_Load first checks the user's right to this page's URL. On the first GET
 * it fills the year and quarter lists, and fills the region, business unit and RCM lists from the
 * prNOCSummaryReport procedure in mode 1. The list handlers narrow the business and RCM lists with
 * SQL built from the selections. btnGo_Click runs the procedure in mode 2 and renders the result
 * as an HTML table. Session carries state between requests: the filter data and the extra column
 * name from the first load, and the last report and its criteria text from Go, which
 * btnExport_Click reads, so Go must run before Export.
 */
namespace pridaTia
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Odbc;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Web.UI.WebControls;
    using Excel = Microsoft.Office.Interop.Excel; 
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class NOCSummaryReport.
    /// </summary>
    public partial class NOCSummaryReport : System.Web.UI.Page
    {
        /// <summary>
        /// The first month of the year
        /// </summary>
        private int FirstMonth;

        /// <summary>
        /// The current date time
        /// </summary>
        private DateTime currentDateTime;

        /// <summary>
        /// The access rights command
        /// </summary>
        private OdbcCommand cm;

        /// <summary>
        /// The url connection
        /// </summary>
        private OdbcConnection conUrl;

        /// <summary>
        /// The url command
        /// </summary>
        private OdbcCommand cmdUrl;

        /// <summary>
        /// The export
        /// </summary>
        private Export export = new Export();

        /// <summary>
        /// Used in the export handler to read single values, the file extension and the company
        /// name, from the Settings table.
        /// </summary>
        private GenClass genClass = new GenClass();

        /// <summary>
        /// The string query
        /// </summary>
        private string strQuery = string.Empty;

        /// <summary>
        /// The string login identifier
        /// </summary>
        private string strLoginId = string.Empty;

        /// <summary>
        /// The excel header
        /// </summary>
        private string excelHeader = string.Empty;

        /// <summary>
        /// The excel title
        /// </summary>
        private string excelTitle = string.Empty;

        /// <summary>
        /// The excel td
        /// </summary>
        private string excelTD = string.Empty;

        /// <summary>
        /// The excel total
        /// </summary>
        private string excelTotal = string.Empty;

        /// <summary>
        /// The excel main header
        /// </summary>
        private string excelMainHeader = string.Empty;

        /// <summary>
        /// The excel table
        /// </summary>
        private string excelTable = string.Empty;

        /// <summary>
        /// The string col name
        /// </summary>
        private string strColName = string.Empty;

        /// <summary>
        /// The ds NOC summary report
        /// </summary>
        private DataSet dsNOCSummaryReport = new DataSet();

        /// <summary>
        /// The ds NOC summary data
        /// </summary>
        private DataSet dsNOCSummaryData = new DataSet();

        /// <summary>
        /// The dt region
        /// </summary>
        private DataTable dtRegion = new DataTable();

        /// <summary>
        /// The dt business
        /// </summary>
        private DataTable dtBusiness = new DataTable();

        /// <summary>
        /// The dt RCM
        /// </summary>
        private DataTable dtRcm = new DataTable();

        /// <summary>
        /// The dt column
        /// </summary>
        private DataTable dtColumn = new DataTable();

        /// <summary>
        /// The odbc conn
        /// </summary>
        private System.Data.Odbc.OdbcConnection odbcConn = new System.Data.Odbc.OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

        /// <summary>
        /// The exp
        /// </summary>
        private Export exp = new Export();

        /// <summary>
        /// The is okta login
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Handles the Init event of the ucId control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set by Page_Load when the user is sent to Menu.aspx. Redirect(url, false) lets the
        /// page's postback event handlers still run after Load, so each handler checks this flag
        /// first and returns.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A new connection on every request, because page fields do not survive between
                // requests. The list handlers reuse this connection later in the same request, so
                // they depend on this line having run.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the path of the request without the query string. The Replace calls
                // below remove every slash, so "/NOCSummaryReport.aspx" becomes
                // "NOCSummaryReport.aspx", and that must equal a CONTROLMASTER.Url value for the
                // check to find the page.
                string strpath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the control
                // whose Url matches. "top 1" picks one Id if several controls share the same Url.
                string sqlq = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(sqlq, conUrl);
                // The direct cast throws if LoginId holds a non-string, and the catch below then
                // sends the user to a login page.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strpath.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strpath.Replace("/", "");

                // ExecuteScalar returns null when there is no row. Access is denied only when the
                // page is registered in CONTROLMASTER but the user has no right to it. A URL with
                // no CONTROLMASTER row passes for every user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false avoids the ThreadAbortException that Response.Redirect(url)
                    // raises. CompleteRequest then skips the remaining pipeline events, and the
                    // return below skips the statements after this block in Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    // This flag is what keeps the button and list handlers from running for a
                    // denied user after Page_Load returns.
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();
                exp.WriteToLog("NOCSummaryReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as the database being unreachable or a bad
                // session value, ends in a redirect to a login page. The IsOktaLogin app setting
                // picks which one.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("NOCSummaryReport.aspx.cs :Page Load ", ex.ToString());
            }
            // Page setup runs in its own try, so a failure in binding the lists is logged and the
            // page still renders.
            try
             {
                strLoginId = (string)Session["LoginId"];
                // The script disables the button to block a second click, then calls __doPostBack
                // itself. A disabled submit button is not posted by the browser, so without the
                // explicit postback reference its Click event would never fire.
                btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, ""));
                btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, ""));
                btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, ""));
                lblErrorMsg.Text = string.Empty;
                lblErrorMsg.Visible = false;
                // The lists are built only on the first GET. On postbacks their items and
                // selections come back from ViewState, and the report data is read from Session.
                if (!Page.IsPostBack)
                {
                    // FirstMonth is 1, so "Month < FirstMonth" below is never true and the else
                    // branch always runs. In year Y the list holds Y-1 and Y, with FYear texts
                    // "Y-1 - Y" and "Y - Y+1".
                    currentDateTime = DateTime.Today;
                    FirstMonth = 1;
                    DataTable dtDate = new DataTable();
                    DataColumn dtColumn = new DataColumn("Year", typeof(int));
                    dtDate.Columns.Add(dtColumn);
                    dtColumn = new DataColumn("FYear", typeof(string));
                    dtDate.Columns.Add(dtColumn);
                    dtDate.AcceptChanges();
                    DataRow dataRow = dtDate.NewRow();

                    if (currentDateTime.Month < FirstMonth)
                    {
                        dataRow[0] = currentDateTime.Year - 2;
                        dataRow[1] = (currentDateTime.Year - 2) + "-" + (currentDateTime.Year - 1);
                        dtDate.Rows.Add(dataRow);
                        dataRow = dtDate.NewRow();
                        dataRow[0] = currentDateTime.Year - 1;
                        dataRow[1] = (currentDateTime.Year - 1) + "-" + currentDateTime.Year;
                        dtDate.Rows.Add(dataRow);
                    }
                    else
                    {
                        dataRow[0] = currentDateTime.Year - 1;
                        dataRow[1] = (currentDateTime.Year - 1) + "-" + currentDateTime.Year;
                        dtDate.Rows.Add(dataRow);
                        dataRow = dtDate.NewRow();
                        dataRow[0] = currentDateTime.Year;
                        dataRow[1] = currentDateTime.Year + "-" + (currentDateTime.Year + 1);
                        dtDate.Rows.Add(dataRow);
                    }

                    dtDate.AcceptChanges();
                    DataSet ds1 = new DataSet();
                    ds1.Tables.Add(dtDate);
                    ds1.AcceptChanges();
                    // The list shows and posts the plain Year column. The FYear column is built
                    // but not bound to the text.
                    ddlFyear.DataSource = ds1;
                    ddlFyear.DataTextField = "Year";
                    ddlFyear.DataValueField = "Year";
                    ddlFyear.DataBind();
                    // Inserting the placeholder at index 0 shifts the years to indexes 1 and 2, so
                    // SelectedIndex 2 selects the current year Y from the else branch.
                    ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                    ddlFyear.SelectedIndex = 2;
                    // The current culture supplies the abbreviated month name, upper-cased to
                    // match the English codes in the Qtr column. Under a culture whose
                    // abbreviations differ, none of the checks below match and the placeholder
                    // stays selected.
                    string strMonth = DateTime.Now.ToString("MMM").ToUpper();
                    DataTable dtNOCQuarter = GetNOCQuarter();
                    DataSet dsNOCQuarter = new DataSet();
                    dsNOCQuarter.Tables.Add(dtNOCQuarter);
                    dsNOCQuarter.AcceptChanges();
                    ddlPeriod.DataSource = dsNOCQuarter;
                    ddlPeriod.DataTextField = "Name";
                    ddlPeriod.DataValueField = "Id";
                    ddlPeriod.DataBind();
                    ddlPeriod.Items.Insert(0, new ListItem("Select Qtr"));

                    // Rows 0 to 3 are Q1 to Q4 and map to list indexes 1 to 4 because of the
                    // placeholder. For example, in May "MAY" is found in "APR,MAY,JUN" (row 1), so
                    // index 2, "APR-JUN", is selected.
                    if (dtNOCQuarter.Rows[0]["Qtr"].ToString().Contains(strMonth))
                    {
                        ddlPeriod.SelectedIndex = 1;
                    }
                    else if (dtNOCQuarter.Rows[1]["Qtr"].ToString().Contains(strMonth))
                    {
                        ddlPeriod.SelectedIndex = 2;
                    }
                    else if (dtNOCQuarter.Rows[2]["Qtr"].ToString().Contains(strMonth))
                    {
                        ddlPeriod.SelectedIndex = 3;
                    }
                    else if (dtNOCQuarter.Rows[3]["Qtr"].ToString().Contains(strMonth))
                    {
                        ddlPeriod.SelectedIndex = 4;
                    }
                    else
                    {
                        ddlPeriod.SelectedIndex = 0;
                    }

                    // Mode 1 with the login ID and empty filters. As the code below reads the
                    // result, set 0 holds the regions, set 1 the business units, set 2 a one-cell
                    // column name, and an optional set 3 the RCM list.
                    strQuery = "EXEC prNOCSummaryReport ?, '', '', '', '', 1";
                    export.WriteToLog("NOCSummaryReport.aspx page, *Page_load* function Info strQuery - ", strQuery + "parameters : " + strLoginId + "'','','','',1");
                    OdbcCommand cmd = new OdbcCommand(strQuery, odbcConn);
                    // A CommandTimeout of 0 makes the command wait without limit for the
                    // procedure.
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("?", strLoginId);
                    odbcConn.Open();
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    // Fill names the result sets "Data", "Data1", "Data2" and so on, but the code
                    // below reads them only by position.
                    da.Fill(dsNOCSummaryData, "Data");
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }

                    // Saved for later postbacks. lstBusiness_SelectedIndexChanged reads its table
                    // count to decide whether an RCM list exists.
                    Session["dsNOCSummaryData"] = dsNOCSummaryData;
                    // If the procedure returns no region rows, none of the three filter lists is
                    // bound and dtColName is not stored.
                    if (dsNOCSummaryData.Tables[0].Rows.Count > 0)
                    {
                        dtRegion = dsNOCSummaryData.Tables[0];
                        dtBusiness = dsNOCSummaryData.Tables[1];
                        getRegion();
                        getBusiness(dtBusiness);
                        this.dtColumn = dsNOCSummaryData.Tables[2];
                        // GetColumnNameData reads the first cell of this table on later requests
                        // and adds it to the filter SQL as a column compared with the login ID.
                        Session["dtColName"] = this.dtColumn;
                        // The RCM list is filled only when a fourth result set comes back.
                        // lstBusiness_SelectedIndexChanged checks the same count before rebinding
                        // it.
                        if (dsNOCSummaryData.Tables.Count > 3)
                        {
                            dtRcm = dsNOCSummaryData.Tables[3];
                            getRCM(dtRcm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs page, Page_Load event", ex.Message);
            }
        }

        /// <summary>
        /// Builds the fixed quarter table in memory. Name is the list text, such as "JAN-MAR". ID
        /// is the quarter's last month and is the list value. Qtr is the comma list that Page_Load
        /// searches for the current month. QtrNo and QtrMonthNo are filled but not read by the
        /// page.
        /// </summary>
        private DataTable GetNOCQuarter()
        {
            DataTable dt = new DataTable();
            try
            {
                dt.Columns.Add("Name");
                dt.Columns.Add("ID");
                dt.Columns.Add("QtrNo");
                dt.Columns.Add("Qtr");
                dt.Columns.Add("QtrMonthNo");

                // Rows.Add maps its values to the columns in the order they were added: Name, ID,
                // QtrNo, Qtr, QtrMonthNo.
                dt.Rows.Add("JAN-MAR","MAR","Q1", "JAN,FEB,MAR", "1,2,3");
                dt.Rows.Add("APR-JUN","JUN", "Q2", "APR,MAY,JUN", "4,5,6");
                dt.Rows.Add("JUL-SEP","SEP", "Q3", "JUL,AUG,SEP", "7,8,9");
                dt.Rows.Add("OCT-DEC","DEC", "Q4", "OCT,NOV,DEC", "10,11,12");

                return dt;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs GetNOCQuarter", ex.ToString());
                return dt;
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the region list control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the business unit list from the selected regions. It runs on postback after
            // Page_Load, so conUrl already exists.
            if (isAccessDenied)
            {
                return;
            }
            string strRegId = string.Empty;
            try
            {
                // Read here because the filter column is needed to build the query, and page
                // fields are empty on each postback.
                strColName = GetColumnNameData();
                // Collects the values of all selected regions. For example, selecting "N" and "S"
                // gives "N,S,".
                foreach (ListItem item in lstRegion.Items)
                {
                    if (item.Selected)
                    {
                        strRegId = strRegId + item.Value + ",";
                    }
                }

                if (!string.IsNullOrEmpty(strRegId))
                {
                    // Drops the trailing comma, so "N,S," becomes "N,S".
                    strRegId = strRegId.Substring(0, strRegId.Length - 1);
                }

                // With no region selected nothing is queried, and the business list keeps its
                // current items.
                if (!string.IsNullOrEmpty(strRegId))
                {
                    strQuery = "select Distinct [Business unit] as Id, [Business unit] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and Region in (";

                    OdbcCommand cmd = new OdbcCommand();
                    // The list is split back into values so that each gets its own "?" marker.
                    // ODBC binds parameters by position. Two regions give "Region in (?,?)".
                    string[] aryData = strRegId.Split(',');
                    for (int i = 0; i < aryData.Length; i++)
                    {
                        strQuery += "?,";
                    }

                    strQuery = strQuery.TrimEnd(',');

                    strQuery += ") and [Business unit] <> ''";

                    if (!string.IsNullOrEmpty(strColName))
                    {
                        // The column name from the procedure goes into the SQL text as an
                        // identifier. Its value, the login ID, is bound as the last parameter,
                        // after the region values, matching the order of the markers.
                        strQuery = strQuery + " and " + strColName + " = ?";
                    }

                    if (conUrl.State == System.Data.ConnectionState.Closed)
                    {
                        conUrl.Open();
                    }

                    // For two regions and a filter column C, the final text reads "... Region in
                    // (?,?) and [Business unit] <> '' and C = ? order by [Business unit] ".
                    strQuery += " order by [Business unit] ";
                    cmd.CommandText = strQuery.ToString();
                    cmd.Connection = conUrl;
                    for (int i = 0; i < aryData.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", aryData[i]);
                    }

                    // Added after the region values because the "C = ?" marker comes after the IN
                    // list in the query text.
                    if (!string.IsNullOrEmpty(strColName))
                    {
                        cmd.Parameters.AddWithValue("?", strLoginId);
                    }
                    DataSet dsLSConnection = new DataSet();
                    OdbcDataAdapter daLSConnection = new OdbcDataAdapter(cmd);
                    daLSConnection.Fill(dsLSConnection);
                    if (conUrl.State == ConnectionState.Open)
                    {
                        conUrl.Close();
                    }

                    // Rebinding replaces the business items and clears their selections. The RCM
                    // list is left as it was.
                    getBusiness(dsLSConnection.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                // Closes the shared connection when the query fails partway, so it is not left
                // open for the rest of the request.
                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }

                export.WriteToLog("NOCSummaryReport.aspx.cs page, ddlRegion_SelectedIndexChanged event", ex.Message);
            }
        }

        /// <summary>
        /// Binds the regions.
        /// </summary>
        protected void getRegion()
        {
            try
            {
                // dtRegion is set only during the first-load branch of Page_Load. The table must
                // have Id and Name columns, or DataBind throws and the error is logged.
                lstRegion.DataSource = dtRegion;
                lstRegion.DataValueField = "Id";
                lstRegion.DataTextField = "Name";
                lstRegion.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs page, getRegion function", ex.Message);
            }
        }

        /// <summary>
        /// Gets the business.
        /// </summary>
        /// <param name="dataTableBusiness">The data table business.</param>
        protected void getBusiness(DataTable dataTableBusiness)
        {
            try
            {
                // Called with the procedure's business set on first load and with the
                // region-filtered query result afterwards. Both supply Id and Name columns.
                lstBusiness.DataSource = dataTableBusiness;
                lstBusiness.DataValueField = "Id";
                lstBusiness.DataTextField = "Name";
                lstBusiness.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs page, getBusiness method", ex.Message);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the lstBusiness control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void lstBusiness_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the RCM list from the selected business units, in the same way the region
            // handler builds the business list.
            if (isAccessDenied)
            {
                return;
            }
            string strSBId = string.Empty;
            try
            {
                strColName = GetColumnNameData();
                // Read only for the table count check at the end. If this session entry is gone,
                // that check throws and the catch logs it.
                dsNOCSummaryData = (DataSet)Session["dsNOCSummaryData"];
                foreach (ListItem item in lstBusiness.Items)
                {
                    if (item.Selected)
                    {
                        strSBId = strSBId + item.Value + ",";
                    }
                }

                // With no business unit selected nothing is queried and the RCM list keeps its
                // items.
                if (!string.IsNullOrEmpty(strSBId))
                {
                    strSBId = strSBId.Substring(0, strSBId.Length - 1);
                    // Returns distinct pairs of [RCM ID] and [RCM] for the selected units,
                    // skipping rows marked deleted.
                    strQuery = "select Distinct [RCM ID] as Id, [RCM] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and [Business unit] in (";

                    string[] aryData = strSBId.Split(',');
                    for (int i = 0; i < aryData.Length; i++)
                    {
                        strQuery += "?,";
                    }

                    strQuery = strQuery.TrimEnd(',');
                    // The markers are built exactly as in ddlRegion_SelectedIndexChanged. Two
                    // units give "[Business unit] in (?,?) ".
                    strQuery += ") ";

                    if (!string.IsNullOrEmpty(strColName))
                    {
                        strQuery = strQuery + " and " + strColName + " = ?";
                    }

                    strQuery += " order by [RCM ID] ";
                    OdbcCommand cmd = new OdbcCommand();
                    cmd.CommandText = strQuery.ToString();
                    cmd.Connection = conUrl;
                    if (conUrl.State == ConnectionState.Closed)
                    {
                        conUrl.Open();
                    }

                    // Parameters go in the same order as the markers: the business values first,
                    // then the login ID for the optional column filter.
                    for (int i = 0; i < aryData.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", aryData[i]);
                    }

                    if (!string.IsNullOrEmpty(strColName))
                    {
                        cmd.Parameters.AddWithValue("?", strLoginId);
                    }

                    DataSet dsLSConnection = new DataSet();
                    OdbcDataAdapter daLSConnection = new OdbcDataAdapter(cmd);
                    daLSConnection.Fill(dsLSConnection);
                    if (conUrl.State == ConnectionState.Open)
                    {
                        conUrl.Close();
                    }

                    // Mirrors Page_Load, which creates the RCM list only when the first load
                    // returned four or more result sets.
                    if (dsNOCSummaryData.Tables.Count > 3)
                    {
                        getRCM(dsLSConnection.Tables[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }

                export.WriteToLog("NOCSummaryReport.aspx.cs page, lstBusiness_SelectedIndexChanged event", ex.Message);
            }
        }

        /// <summary>
        /// Binds the RCM list.
        /// </summary>
        /// <param name="dataTableRCM">The data table RCM.</param>
        private void getRCM(DataTable dataTableRCM)
        {
            try
            {
                // The bound Id values are what btnGo_Click sends to the procedure as the RCM
                // filter.
                lstRCM.DataSource = dataTableRCM;
                lstRCM.DataValueField = "Id";
                lstRCM.DataTextField = "Name";
                lstRCM.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs page, getRCM Method", ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnGo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strRegId = string.Empty;
            string strSBId = string.Empty; 
            string strRCM = string.Empty;
            string strPeriod = string.Empty;
            // A new DataSet on each click, so Tables[0] is this run's result and not a table left
            // from an earlier request.
            dsNOCSummaryReport = new DataSet();
            string Edition = string.Empty;
            string strReportVal = string.Empty;
            lblReport.Text = "";
            try
            {
                bool valid = true;
                lblErrorMsg.Visible = false;
                // Index 0 is the placeholder in both the year and the period lists, so a real year
                // and a real quarter must both be chosen before the report runs.
                if (ddlFyear.SelectedIndex <= 0 || ddlPeriod.SelectedIndex<=0)
                {
                    lblErrorMsg.Text = "Please select fyear";
                    lblErrorMsg.Visible = true;
                    valid = false;
                }

                if (valid)
                {
                    lblErrorMsg.Text = string.Empty;
                    strReportVal = string.Empty;
                    // Builds the readable criteria text stored in Session and shown in exports.
                    // With regions A and B, no business unit or RCM, year Y and period JAN-MAR it
                    // becomes "Region:[A,B], Business unit:All, Commercial owner:All,FYear : Y,
                    // Period : JAN-MAR".
                    Edition = "Region:";
                    foreach (ListItem item in lstRegion.Items)
                    {
                        if (item.Selected)
                        {
                            strRegId = strRegId + item.Value + ",";
                            strReportVal = strReportVal + item.Text + ",";
                        }
                    }

                    // Both lists are trimmed together. The ID list goes to the procedure, and the
                    // text list goes into the criteria text.
                    if (strRegId.Length > 0)
                    {
                        strRegId = strRegId.Substring(0, strRegId.Length - 1);
                        strReportVal = strReportVal.Substring(0, strReportVal.Length - 1);
                        Edition = Edition + "[" + strReportVal + "],";
                    }
                    else
                    {
                        Edition += "All,";
                    }

                    strReportVal = string.Empty;
                    // The buffer was reset above, so the business unit texts do not carry over the
                    // region names.
                    Edition += " Business unit:";
                    foreach (ListItem item in lstBusiness.Items)
                    {
                        if (item.Selected)
                        {
                            strSBId = strSBId + item.Value + ",";
                            strReportVal = strReportVal + item.Text + ",";
                        }
                    }

                    if (strSBId.Length > 0)
                    {
                        strSBId = strSBId.Substring(0, strSBId.Length - 1);
                        strReportVal = strReportVal.Substring(0, strReportVal.Length - 1);
                        Edition = Edition + "[" + strReportVal + "],";
                    }
                    else
                    {
                        Edition+="All,";
                    }

                    strReportVal = string.Empty;
                    Edition += " Commercial owner:";
                    foreach (ListItem item in lstRCM.Items)
                    {
                        if (item.Selected)
                        {
                            strRCM = strRCM + item.Value + ",";
                            strReportVal = strReportVal + item.Text + ",";
                        }
                    }

                    if (strRCM.Length > 0)
                    {
                        strRCM = strRCM.Substring(0, strRCM.Length - 1);
                        strReportVal = strReportVal.Substring(0, strReportVal.Length - 1);
                        Edition = Edition + "[" + strReportVal + "],";
                    }
                    else
                    {
                        Edition += "All";
                    }

                    // Always true here, because validation already required both indexes to be
                    // above 0.
                    if (ddlFyear.SelectedIndex > 0)
                    {
                        Edition = Edition + ",FYear : " + ddlFyear.SelectedItem.ToString();
                    }

                    if (ddlPeriod.SelectedIndex > 0)
                    {
                        Edition = Edition + ", Period : " + ddlPeriod.SelectedItem.ToString();
                    }


                    // The period text "JAN-MAR" splits into "JAN" and "MAR". Joined with the year
                    // text Y, this gives "MAR-Y", the quarter's last month and the chosen year.
                    string[] strFiscal = ddlPeriod.SelectedItem.ToString().Split('-');
                    strPeriod = strFiscal[1] + "-" + ddlFyear.SelectedItem.ToString();

                    // Mode 2 with five positional values: login, region IDs, business IDs, RCM IDs
                    // and period. An empty string is passed for any list with no selection.
                    strQuery = "EXEC prNOCSummaryReport ?, ?, ?, ?, ?, 2";
                    export.WriteToLog("NOCSummaryReport.aspx page, *btnGo_Click* function Info strQuery - ", strQuery + " parameters : '" + strLoginId + "', '" + strRegId + "', '" + strRCM + "', '"
                        + strPeriod + "'");

                    // The connection is not opened here. Fill opens a closed connection itself and
                    // closes it again afterwards.
                    OdbcCommand cmd = new OdbcCommand(strQuery, odbcConn);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("?", strLoginId);
                    cmd.Parameters.AddWithValue("?", strRegId);
                    cmd.Parameters.AddWithValue("?", strSBId);
                    cmd.Parameters.AddWithValue("?", strRCM);
                    cmd.Parameters.AddWithValue("?", strPeriod);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.Fill(dsNOCSummaryReport, "Data");
                    // The label shows the HTML from ConvertDataTableToHTMLReport. That method
                    // encodes every cell and header text before it reaches the page.
                    if (dsNOCSummaryReport.Tables[0].Rows.Count > 0)
                    {
                        string strData = ConvertDataTableToHTMLReport(dsNOCSummaryReport.Tables[0]);
                        lblReport.Text = strData;
                    }
                    else
                    {
                        lblErrorMsg.Text = "Record not found.";
                        lblErrorMsg.Visible = true;
                    }

                    // Stored even when no rows came back, and read by btnExport_Click and
                    // ConvertDataTableToHTML on later requests.
                    Session["NOCSummaryReportCriteria"] = Edition;
                    Session["dsNOCSummaryReport"] = dsNOCSummaryReport;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx page, btnGo_Click function", ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnClear control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Clearing the selections leaves the items bound, so the business and RCM lists keep
            // whatever the last selection loaded.
            lstRegion.ClearSelection(); 
            lstBusiness.ClearSelection(); 
            lstRCM.ClearSelection();
            Session["dsLSAuditLogReport"] = null;
            lblErrorMsg.Text = string.Empty;
            lblReport.Text = string.Empty;
            // Index 2 is the current year, the same default Page_Load sets, and index 0 is the
            // period placeholder.
            ddlFyear.SelectedIndex = 2;
            ddlPeriod.SelectedIndex = 0;
            Session["LSAuditLogReportCriteria"] = null;
        }

        /// <summary>
        /// Handles the Click event of the btnExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The report from the last Go click. If Go never ran, this is null, and a later step
            // throws inside the try and is logged.
            DataSet dsNOCSummary = (DataSet)Session["dsNOCSummaryReport"];
            Session["ErrorLocation"] = "Error in NOCSummaryReport.aspx.cs :btnExport_Click()";
            Session["ErrorPosition"] = "Before Export()";

            Boolean isExcel = false;
            string fileName = string.Empty;
            string physicalPath = string.Empty;
            string strFileExtension = string.Empty;
            string phyPath = string.Empty;
            string strFileName = string.Empty;
            string Edition = string.Empty;

            try
            {
                // The criteria text from the last Go click, passed to the Excel header or written
                // by ConvertDataTableToHTML.
                Edition = (string)Session["NOCSummaryReportCriteria"];
                // The name is the user name, "_NOCSummary_", and a timestamp with the abbreviated
                // month name and 12-hour clock ("yyyyMMMddhhmmss"), with ".xls" appended next by
                // default.
                fileName = (string)Session["UserName"] + "_NOCSummary_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                strFileName = fileName + ".xls";
                // This throws if IsExcel is missing from the session. The exception is caught and
                // logged below.
                isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                string reportName = "NOC Summary";

                // A non-empty FileExtension setting replaces the default ".xls", for example
                // giving ".xlsx".
                strFileExtension = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                if (!string.IsNullOrEmpty(strFileExtension))
                {
                    strFileName = fileName + "." + strFileExtension;
                }

                // Files go to the ManualExcelsheet folder under the application root. The same
                // name is used for the physical path and the browser link.
                string strResultSheetPath = Server.MapPath("~/ManualExcelsheet");
                physicalPath = Path.Combine(strResultSheetPath, strFileName);

                // If file already exists, we will delete the old file
                if (File.Exists(physicalPath))
                {
                    // The file is deleted first so that File.AppendText below starts with an empty
                    // file rather than adding to an old one.
                    File.Delete(physicalPath);
                }

                // A relative URL. The page opens it in a new window with window.open.
                phyPath = "ManualExcelsheet/" + strFileName;
                export.WriteToLog("NOCSummaryReport.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
                export.WriteToLog("Info - NOCSummaryReport.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExcel);
                string companyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
                ////when strFileextension is xlsx then it is migration so no need to generate xls file as auditor wants to see the xlsx file maintains the excel structure while creating
                if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && isExcel != false)
                {
                    // This path is taken only when the extension is "xlsx" and IsExcel is true.
                    // Excel interop then builds a real workbook, and GenerateExcelUsingExcelObject
                    // registers its own window.open script.
                    GenerateExcelUsingExcelObject((DataSet)Session["dsNOCSummaryReport"], physicalPath, phyPath, companyName, reportName, "", "", Edition, true, true, string.Empty);
                }
                else
                {
                    // Otherwise the report is written as an HTML table into a file with a
                    // spreadsheet extension. Excel can open such a file as a worksheet.
                    string strCompleteData = ConvertDataTableToHTML(dsNOCSummary.Tables[0], reportName, companyName);
                    // AppendText creates the file, since any earlier copy was deleted above.
                    StreamWriter myWriter = File.AppendText(physicalPath);
                    myWriter.WriteLine(strCompleteData);
                    myWriter.Close();
                    if (isExcel)
                    {
                        // With IsExcel set, Excel reopens the HTML file and saves it at the same
                        // path in its own workbook format.
                        SaveAsExcel(physicalPath);
                        export.WriteToLog("Info - NOCSummaryReport.aspx.cs :btnExcel_Click()", "After Save as excel -" + physicalPath);
                    }

                    String strWinOpen;
                    strWinOpen = "<script language=JavaScript>window.open('" + phyPath + "','NOCSummaryReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // The "clientScript" key lets the script be registered only once per response.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", strWinOpen);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Generates the excel using excel object.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="CName">Name of the c.</param>
        /// <param name="ReportTitle">The report title.</param>
        /// <param name="Control">The control.</param>
        /// <param name="WC">The wc.</param>
        /// <param name="Criteria">The criteria.</param>
        /// <param name="isColumnHeader">if set to <c>true</c> [is column header].</param>
        /// <param name="isSrno">if set to <c>true</c> [is srno].</param>
        /// <param name="strDateFormatType">Type of the string date format.</param>
        public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            // Writes the first table of ds to a one-sheet workbook through Excel interop and saves
            // it at filePath. fileName is the relative link opened in the browser. Rows 1 to 5
            // hold the headers, row 6 the column names, and the data starts at row 7.
            DataTable dtData = ds.Tables[0];
            export.WriteToLog(string.Empty, "Dataset to Datatable");
            Excel.Application excelApp = null;
            Excel.Workbook excelBook = null;
            Excel.Worksheet excelSheet = null;
            object misValue = Missing.Value;
            // Excel is started before the try, so a failure to start it escapes to the caller's
            // catch and never reaches the finally below.
            excelApp = new Excel.Application();
            // Turning alerts off keeps Excel from showing dialog boxes that would block a server
            // process.
            excelApp.DisplayAlerts = false;
            excelApp.SheetsInNewWorkbook = 1;
            excelBook = excelApp.Workbooks.Add(misValue);
            excelSheet = (Excel.Worksheet)excelBook.Worksheets.Item[1];

            string path = filePath;

            // If file already exists, we will delete the old file
            if (File.Exists(path))
            {
                // The finally saves the workbook to this same path, so any earlier file is removed
                // first.
                File.Delete(path);
            }

            string fileLink = fileName;
            try
            {
                fetchExcelCss();
                string[] headerdata;
                string[,] arrHeader; 
                
                object[,] arrRowValues;
                string[,] arrColumnNames;
                ////set Reportheaders in excel cells
                headerdata = new string[] { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
                // Holds one column with headerdata.Length + 1 rows. Empty header values are
                // skipped, so the non-empty ones fill rows from the top. The export passes empty
                // Control and WC, leaving company, title, time and criteria in rows 0 to 3.
                arrHeader = new string[headerdata.Length + 1, 1];
                // Sized one row larger than the data. The last row stays null and becomes a blank
                // sheet row.
                arrRowValues = new object[dtData.Rows.Count + 1, dtData.Columns.Count];
                arrColumnNames = new string[1, dtData.Columns.Count];
                int i = 0;
                int j = 0;
                int iData = 1;
                // Only i advances, so arrHeader keeps a single column and each non-empty value
                // takes the next row.
                for (int count = 0; count < headerdata.Length; count++)
                {
                    string strHeaderCell = headerdata[count];
                    if (!string.IsNullOrEmpty(strHeaderCell))
                    {
                        //// assinging the value in excel cells
                        arrHeader[i, j] = strHeaderCell;
                        i++;
                    }
                }

                // Fills row 0 of the one-row array with every column name, in table order.
                arrColumnNames = GetColumnNameData(arrColumnNames, dtData);
                // Converts each cell to a number or trimmed text, as described in GetRowsData.
                arrRowValues = GetRowsData(arrRowValues, dtData);

                //// taking the value from the previously created header cells
                excelSheet.Range["A1", excelSheet.Range[excelSheet.Cells[1, 1], excelSheet.Cells[5, 1]]].Value2 = arrHeader;
                //// // setting the excel header color and type
                excelSheet.Range["A1", excelSheet.Range[excelSheet.Cells[1, 1], excelSheet.Cells[5, 1]]].Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                // The range from A1 to cell (5,1) is A1:A5, so only the first five packed header
                // values reach the sheet and are shown in bold black.
                excelSheet.Range["A1", excelSheet.Range[excelSheet.Cells[1, 1], excelSheet.Cells[5, 1]]].Font.Bold = true;
                //// setting the header heading according to the column span given
                excelSheet.Range[excelSheet.Cells[1, 1], excelSheet.Cells[1, dtData.Columns.Count]].Merge(Type.Missing);
                // Each of the five header rows is merged across the data's column count, so the
                // text spans the table width.
                excelSheet.Range[excelSheet.Cells[2, 1], excelSheet.Cells[2, dtData.Columns.Count]].Merge(Type.Missing);
                excelSheet.Range[excelSheet.Cells[3, 1], excelSheet.Cells[3, dtData.Columns.Count]].Merge(Type.Missing);
                excelSheet.Range[excelSheet.Cells[4, 1], excelSheet.Cells[4, dtData.Columns.Count]].Merge(Type.Missing);
                excelSheet.Range[excelSheet.Cells[5, 1], excelSheet.Cells[5, dtData.Columns.Count]].Merge(Type.Missing);
                // The column names go into row 6, styled bold on orange with black borders.
                iData = 6;
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[iData, dtData.Columns.Count]].Value2 = arrColumnNames;
                ////for column header cell color is orange and border is Black
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[iData, dtData.Columns.Count]].Font.Bold = true;
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[iData, dtData.Columns.Count]].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[iData, dtData.Columns.Count]].Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                //// assiging the record data to the excel cells
                iData++;
                // Writes rows 7 to Rows.Count + 7, one more than the data, which matches the array
                // size. For 3 data rows this covers rows 7 to 10, and row 10 stays empty.
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[dtData.Rows.Count + iData, dtData.Columns.Count]].Value2 = arrRowValues;
                //// making the excel column to auto fit width
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[dtData.Rows.Count + iData, dtData.Columns.Count]].EntireColumn.AutoFit();
                //// setting the border color of the excel cells
                excelSheet.Range[excelSheet.Cells[iData, 1], excelSheet.Cells[dtData.Rows.Count + (iData - 1), dtData.Columns.Count]].Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                // The border range ends at Rows.Count + 6, so only the real data rows get borders.
                // For 3 rows that is rows 7 to 9.
                export.WriteToLog("After Excel Creation", DateTime.Now.ToString());
                string strWinOpen;
                strWinOpen = "<script language=JavaScript>window.open('" + fileLink + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strWinOpen);
                }

                export.WriteToLog(string.Empty, "Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
            finally
            {
                // Runs after success or failure. Close(true, path) saves the workbook to path,
                // then Excel quits, and the COM references are released so the Excel process can
                // exit.
                excelBook.Close(true, path, Type.Missing);
                excelApp.Workbooks.Close();
                excelApp.DisplayAlerts = true;
                excelApp.Quit();
                releaseObject(excelApp);
                releaseObject(excelBook);
                releaseObject(excelSheet);
            }
        }

        /// <summary>
        /// Gets the rows data.
        /// </summary>
        /// <param name="arrRowValues">The arr row values.</param>
        /// <param name="dtData">The dt data.</param>
        /// <returns>object[,].</returns>
        private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
        {
            // Turns each cell into a value for Excel's Value2. A string that parses as a number
            // becomes a double, a "ZZZZZ:" prefix is removed, other text is trimmed, and an empty
            // cell becomes "".
            int iRow = 0;
            double Re;
            string strvalue = string.Empty;
            try
            {
                // iRow and iCol index the target array in the same order as the table rows and
                // columns, so the array must be at least as large as the table.
                foreach (DataRow dr in dtData.Rows)
                {
                    int iCol = 0;
                    foreach (DataColumn dc in dtData.Columns)
                    {
                        strvalue = dr[dc].ToString();
                        // The number check runs first, so numeric text is always stored as a
                        // double, even when a later branch would also match it.
                        if (!string.IsNullOrEmpty(strvalue) && double.TryParse(strvalue, out Re))
                        {
                            // A value with a literal "." is rounded to three decimals, so
                            // "12.34567" becomes 12.346. A value without one, such as "42", is
                            // stored as 42.0.
                            if (strvalue.Contains("."))
                            {
                                arrRowValues[iRow, iCol] = Math.Round(Convert.ToDouble(strvalue, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                arrRowValues[iRow, iCol] = Convert.ToDouble(strvalue);
                            }
                        }
                        else if (strvalue != null && strvalue.Contains("ZZZZZ:"))
                        {
                            // The prefix is removed and the rest is kept as text, so "ZZZZZ: abc"
                            // becomes "abc".
                            arrRowValues[iRow, iCol] = strvalue.Replace("ZZZZZ:", "").Trim();
                        }
                        else if (!string.IsNullOrEmpty(strvalue))
                        {
                            arrRowValues[iRow, iCol] = strvalue.Trim();
                        }
                        else
                        {
                            // DBNull and empty strings both reach this branch, because ToString on
                            // DBNull returns an empty string.
                            arrRowValues[iRow, iCol] = string.Empty;
                        }

                        iCol++;
                    }

                    iRow++;
                }

                return arrRowValues;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
                export.WriteToLog("NOCSummaryReport.aspx.cs :GetRowsData()", ex.Message.ToString());
                // On failure the caller gets null. Assigning null to Value2 then leaves the data
                // range empty.
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetColumnNameData()
        {
            // Returns the extra filter column name that Page_Load saved, or an empty string when
            // none was saved. The list handlers add "<name> = login" to their SQL only when this
            // is non-empty.
            string columns = string.Empty;
            try
            {
                // This overwrites the dtColumn field with the session copy, so on postbacks the
                // field reflects the first load's third result set.
                if (Session["dtColName"] != null)
                {
                    dtColumn = (DataTable)Session["dtColName"];
                    if (dtColumn != null && dtColumn.Rows.Count > 0)
                    {
                        // Only the first cell of the first row is used as the column name.
                        columns = dtColumn.Rows[0][0].ToString();
                    }
                }

                return columns;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs page, GetColumnNameData method ", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the column data.
        /// </summary>
        /// <param name="arrColumnNames">The arr column names.</param>
        /// <param name="dtData">The dt data.</param>
        /// <returns>System.String[].</returns>
        private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
        {
            // Copies the column names into row 0 of the array given by the caller. The array needs
            // at least Columns.Count columns, or the index error is logged and the partly filled
            // array is returned.
            int iCol = 0;
            try
            {
                foreach (DataColumn dc in dtData.Columns)
                {
                    arrColumnNames[0, iCol] = dtData.Columns[iCol].ColumnName;
                    iCol++;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
                export.WriteToLog("NOCSummaryReport.aspx.cs :GetColumnNameData()", ex.Message.ToString());
            }

            return arrColumnNames;
        }

        /// <summary>
        /// Fetches the excel CSS.
        /// </summary>
        private void fetchExcelCss()
        {
            // Wraps each session style string in double quotes so it can follow "style=" in the
            // HTML built by Export_Master_Excel. A missing session value gives a pair of empty
            // quotes, because concatenation treats null as empty.
            excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
        }

        /// <summary>
        /// Determines whether the specified n days is numeric.
        /// </summary>
        /// <param name="NDays">The n days.</param>
        /// <returns><c>true</c> if the specified n days is numeric; otherwise, <c>false</c>.</returns>
        private static bool IsNumeric(string NDays)
        {
            // Tries int first and then double. "42" and "3.5" are true, while "" and "abc" are
            // false.
            Boolean Num;
            int day;
            Num = int.TryParse(NDays, out day);
            if (!Num)
            {
                double Days;
                Num = Double.TryParse(NDays, out Days);
            }

            return (Num == true) ? true : false;
        }

        /// <summary>
        /// Exports the master excel.
        /// </summary>
        /// <param name="CName">Name of the c.</param>
        /// <param name="ReportTitle">The report title.</param>
        /// <param name="Control">The control.</param>
        /// <param name="WC">The wc.</param>
        /// <param name="Criteria">The criteria.</param>
        /// <param name="oDS">The o ds.</param>
        /// <param name="isColumnHeader">if set to <c>true</c> [is column header].</param>
        /// <param name="isSrno">if set to <c>true</c> [is srno].</param>
        /// <returns>System.String.</returns>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
        {
            // Builds HTML text for an Excel-style export from every table in oDS. The first table
            // gets a title block, later tables get a spacer, and each gets a bordered table whose
            // cells follow the isSrno and isColumnHeader flags. The style strings come from
            // fetchExcelCss.
            fetchExcelCss();
            StringBuilder sb = null;
            // These session values record how far the export got, so error handling elsewhere can
            // tell where it stopped.
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                sb = new StringBuilder();
                if (oDS.Tables.Count > 0)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    // The company row spans the first table's column count. An inner table is
                    // opened here for the header rows.
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "</TD></tr>");
                    for (int p = 0; p < oDS.Tables.Count; p++)
                    {
                        int iCols = oDS.Tables[p].Columns.Count;
                        if (isColumnHeader)
                        {
                            // Only the first table gets the title, time, Control, WC and Criteria
                            // rows plus a blank row. The inner header table closes after them.
                            if (p == 0)
                            {
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelMainHeader.ToString() + ">" + Control);
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + ">" + WC);
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + ">" + Criteria);
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + "> ");
                                sb.Append("</TD></tr>");
                                sb.Append("</table>");
                            }

                            // The second table is preceded by a one-row blank table that separates
                            // it from the first.
                            if (p == 1)
                            {
                                sb.Append("<table style=" + excelTable.ToString() + ">");
                                sb.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + ">" + string.Empty);
                                sb.Append("</TD></tr>");
                                sb.Append("</table>");
                            }

                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");
                            // When isSrno is true every column name is written. When it is false,
                            // the "SL" column is left out. Either way names are written only when
                            // isColumnHeader is true.
                            for (int i = 0; i <= oDS.Tables[p].Columns.Count - 1; i++)
                            {
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        string ColName = oDS.Tables[p].Columns[i].ColumnName.ToString();
                                        sb.Append("<td> " + ColName.ToString() + " </td>");
                                    }
                                }

                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[p].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td> " + oDS.Tables[p].Columns[i].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }

                            sb.Append("</tr>");
                        }

                        // Once IsBreak is set in a row, every later cell of that row is skipped.
                        // The flag resets for each new row.
                        for (int k = 0; k <= oDS.Tables[p].Rows.Count - 1; k++)
                        {
                            bool IsBreak = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");
                            for (int i = 0; i <= oDS.Tables[p].Columns.Count - 1; i++)
                            {
                                if (IsBreak == false)
                                {
                                    Boolean Isint = IsNumeric(oDS.Tables[p].Rows[k][i].ToString());
                                    string SalesSubTotal = "";
                                    // Only for titles containing "SALES SUMMARY". The session
                                    // value SalesSubTotal names a column whose value marks a row
                                    // as a subtotal.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string strSalesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                        if (strSalesSubTotal == null || strSalesSubTotal == "")
                                        { SalesSubTotal = ""; }
                                        else
                                        { SalesSubTotal = oDS.Tables[p].Rows[k][strSalesSubTotal].ToString(); }
                                    }

                                    string SalesData = oDS.Tables[p].Rows[k][i].ToString();

                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Total rows use the excelTotal style. A decimal value
                                            // keeps it, an integer value has the
                                            // "mso-number-format:0\.00;" part removed so no two
                                            // decimals are forced, and text has "right" swapped
                                            // for "left".
                                            if (SalesSubTotal == "SUBTOTAL" || SalesData == "SUBTOTAL" || SalesData == "GRANDTOTAL")
                                            {
                                                if (Isint)
                                                {
                                                    ////if total value contains decimal value in Excel
                                                    if (oDS.Tables[p].Rows[k][i].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        ////if total value contains int value in Excel
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    ////if total value contains String value in Excel
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // A plain numeric cell is written without extra
                                                // style or alignment.
                                                if (Isint)
                                                {
                                                    sb.Append("<td >" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                }
                                                else if (oDS.Tables[p].Rows[k][i].ToString().IndexOf(":") >= 0)
                                                {
                                                    // When the first colon is at neither position 14 nor
                                                    // 15, everything up to and including it is dropped,
                                                    // so "ab:cd" shows "cd". A text whose first colon is
                                                    // at position 14 or 15 is written whole.
                                                    if (oDS.Tables[p].Rows[k][i].ToString().IndexOf(":") != 14 && oDS.Tables[p].Rows[k][i].ToString().IndexOf(":") != 15)
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[p].Rows[k][i].ToString().Substring(oDS.Tables[p].Rows[k][i].ToString().IndexOf(":") + 1) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                    }
                                                }
                                                else if (oDS.Tables[p].Rows[k][i].ToString().StartsWith("}"))
                                                {
                                                    // A leading "}" is dropped, so "}abc" shows "abc".
                                                    sb.Append("<td align=left>" + oDS.Tables[p].Rows[k][i].ToString().Substring(oDS.Tables[p].Rows[k][i].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }

                                    // With isSrno and no header, a cell reading GRANDTOTAL or
                                    // AVAILABILITY stops the rest of the row, and a column named
                                    // GRANDTOTAL is never written.
                                    if (isSrno && !isColumnHeader && oDS.Tables[p].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        String SLDescrip = oDS.Tables[p].Rows[k][i].ToString();
                                        if (SLDescrip == "GRANDTOTAL" || SLDescrip == "AVAILABILITY")
                                        {
                                            IsBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                        }
                                    }

                                    // Without isSrno and with headers, every cell except the "SL"
                                    // column is written as is, matching the header row.
                                    if (!isSrno)
                                    {
                                        if (isColumnHeader && oDS.Tables[p].Columns[i].ColumnName != "SL")
                                        {
                                            sb.Append("<td >" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                        }
                                    }

                                    // Without isSrno and without headers, the "SL" and
                                    // "GRANDTOTAL" columns are skipped, and a GRANDTOTAL or
                                    // AVAILABILITY cell ends the row.
                                    if (!isSrno && !isColumnHeader && oDS.Tables[p].Columns[i].ColumnName != "SL" && oDS.Tables[p].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        String SLDescrip = oDS.Tables[p].Rows[k][i].ToString();
                                        if (SLDescrip == "GRANDTOTAL" || SLDescrip == "AVAILABILITY")
                                        {
                                            IsBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[p].Rows[k][i].ToString() + "</td>");
                                        }
                                    }
                                }
                            }

                            sb.Append("</tr>");
                        }
                    }

                    sb.Append("</table>");
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (OdbcException ex)
            {
                // Only OdbcException is caught here. Any other exception, such as a null oDS,
                // propagates to the caller.
                export.WriteToLog("Export_Master_Excel Function", ex.ToString());
            }

            // When oDS has no tables, the builder is still empty and an empty string is returned.
            return sb.ToString();
        }

        /// <summary>
        /// Releases the object.
        /// </summary>
        /// <param name="exbook">The exbook.</param>
        private static void releaseObject(object exbook)
        {
            try
            {
                // ReleaseComObject drops this runtime wrapper's reference to the Excel object. Any
                // error is swallowed, so releasing one object cannot stop the next call.
                Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                // A forced collection lets other Excel wrappers that were not released directly be
                // finalized, so Excel can exit.
                GC.Collect();
            }
        }

        /// <summary>
        /// Saves as excel.
        /// </summary>
        /// <param name="strFilePath">The string file path.</param>
        public void SaveAsExcel(String strFilePath)
        {
            try
            {
                // Opens the HTML file written by btnExport_Click in a new Excel instance and saves
                // it in Excel's normal workbook format at the same path, so the file on disk
                // becomes a native workbook.
                Excel.Application xlApp = new Excel.Application();
                xlApp.SheetsInNewWorkbook = 1;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // Alerts are turned off before SaveAs so that overwriting the same path does not
                // wait on a confirmation dialog.
                xlApp.DisplayAlerts = false;
                export.WriteToLog("NOCSummaryReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                xlWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                export.WriteToLog("NOCSummaryReport.aspx.cs :SaveAsExcel()", " After Excel Saving");
                xlApp.DisplayAlerts = true;
                // Close(true, path) saves once more to the same path, and then Excel quits and
                // both references are released.
                xlWorkBook.Close(true, strFilePath, Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();
                Marshal.ReleaseComObject(xlWorkBook);
                Marshal.ReleaseComObject(xlApp);
                xlApp = null;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog("NOCSummaryReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Converts the data table to HTML.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="reportName">Name of the report.</param>
        /// <param name="companyName">Name of the company.</param>
        /// <returns>System.String.</returns>
        public string ConvertDataTableToHTML(DataTable dt, string reportName, string companyName)
        {
            StringBuilder sb = new StringBuilder();
            string strval = string.Empty;
            string isQuoted = string.Empty;
            string filterInfo = string.Empty;
            int index = 0;
            // The criteria text from the last Go click becomes the fourth header row. With no
            // criteria saved, that row is empty.
            if (Session["NOCSummaryReportCriteria"] != null)
            {
                filterInfo = (string)Session["NOCSummaryReportCriteria"];
            }

            // The company name, report name, time and criteria rows come before the column
            // headers. Every text that comes from data is HTML-encoded.
            sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            sb.Append("<tr><b>" + HttpUtility.HtmlEncode(companyName) + "</b></tr>");
            sb.Append("<tr><b>" + HttpUtility.HtmlEncode(reportName) + "<b></tr>");
            sb.Append("<tr><b> Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "<b></tr>");
            sb.Append("<tr>" + HttpUtility.HtmlEncode(filterInfo) + " </tr>");

            ////Adding HeaderRow
            sb.Append("<tr>");
            for (int j = index; j < dt.Columns.Count; j++)
            {
                isQuoted = dt.Columns[j].ColumnName;
                // Removes a brace tag from a column name. For "{1}Name" the '{' is at 0 and the
                // '}' at 2, so Remove(0, 3) leaves "Name".
                if (isQuoted.Contains("{") && isQuoted.Contains("}"))
                {
                    isQuoted = isQuoted.Remove(isQuoted.IndexOf('{'), isQuoted.IndexOf('}') + 1);
                }

                sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(isQuoted) + "</td>");
            }

            sb.Append("</tr>");

            ////Adding DataRow
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strval = dt.Rows[i][j].ToString();
                    DateTime dtTime;
                    // A cell that parses as a date gets a space after its text. Every other cell
                    // is written encoded and unchanged.
                    if (DateTime.TryParse(strval.Trim(), out dtTime))
                    {
                        sb.Append("<td>" + HttpUtility.HtmlEncode(strval) + " </td>");
                    }
                    else
                    {
                        sb.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                    }
                }

                sb.Append("</tr>");
            }

            sb.Append("</table>");

            return sb.ToString();
        }


        /// <summary>
        /// Converts the data table to HTML Report
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns>System.String.</returns>
        public static string ConvertDataTableToHTMLReport(DataTable dt)
        {
            // Renders the report table shown on the page by btnGo_Click. It uses the same brace
            // removal on headers as ConvertDataTableToHTML, right-aligns numbers, and highlights
            // positive pending counts.
            StringBuilder sb = new StringBuilder();
            string value = string.Empty;
            string strData = string.Empty;
            sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            ////Adding Column Header
            sb.Append("<tr class=\"TableHeaderOfNOCSummary\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                value = dt.Columns[j].ColumnName.ToString();
                // For "{2}Region" the tag is removed and "Region" is shown.
                if (value.Contains("{") && value.Contains("}"))
                {
                    value = value.Remove(value.IndexOf('{'), value.IndexOf('}') + 1);
                }

                sb.Append("<td>" + HttpUtility.HtmlEncode(value) + "</td>");
            }

            sb.Append("</tr>");

            ////Adding DataRow
            double Selection;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("<tr  class=\"TableCell\">");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strData = dt.Rows[i][j].ToString();
                    // The column check is case-insensitive, and && stops before the conversion for
                    // empty values and other columns. Convert.ToInt32 needs an integer string
                    // here, so "3" is highlighted in red, while "2.5" throws and btnGo_Click's
                    // catch logs it with the report left empty.
                    if (!string.IsNullOrEmpty(strData) && dt.Columns[j].ColumnName.ToUpper() == "PENDING REPLY BY BD" && Convert.ToInt32(strData) > 0)
                    {
                        sb.Append("<td style=\"background-color: Red; font-weight: bold; color: White;text-align:right\">" + HttpUtility.HtmlEncode(strData) + "</td>");
                    }
                    else if (!string.IsNullOrEmpty(strData) && double.TryParse(strData, out Selection))
                    {
                        // Any other value that parses as a double, such as "12.5", is
                        // right-aligned. Text stays left-aligned.
                        sb.Append("<td style=\"text-align:right\">" + HttpUtility.HtmlEncode(strData) + "</td>");
                    }
                    else
                    {
                        sb.Append("<td>" + HttpUtility.HtmlEncode(strData) + "</td>");
                    }
                }

                sb.Append("</tr>");
            }

            sb.Append("</table>");
            return sb.ToString();
        }
    }
}
