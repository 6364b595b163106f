/*
 * Builds a distributor file-upload status report from the stored procedure
 * prDistributorFileUploadStatus, shows it in a grid and exports it as an HTML table saved with an
 * .xls name. On first load the page reads two comma-separated settings (status colours and status
 * texts) into session, reads the area level name, and fills the state checklist and the branch,
 * group and type lists. Filter events call the Fill methods again; each rebuilds its SQL from the
 * current selections and also sets the distributor autocomplete's ContextKey. Generate fills the
 * shared DataSet and keeps it in session for the export. Grid row binding and the export both
 * colour day columns, whose names contain '/', from the session status arrays, so the first load
 * must store those arrays before either runs.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class DistributorFileUploadStatus : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects for combo fills, recent-report records, audit logging and error logging. The
    /// page object is created again for each request, so these start fresh every time.
    /// </summary>
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Filled only by btnGenerate_Click, which reads only Tables[0]. The export runs on a later
    /// postback, so it uses the copy kept in Session["IndentReport"], not this field.
    /// </summary>
    DataSet ds = new DataSet();
    string query = "";
    string ControlId = "";
    string fvClause = "";
    /// <summary>
    /// execStmt is the positional argument list written after the EXEC; execStmtCriteria is the
    /// readable form of the same filters, stored with the recent report.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    /// <summary>
    /// Non-empty only when Page_Load replays a recent report. In that case btnGenerate_Click passes
    /// it to the procedure as it stands and ignores the filter controls.
    /// </summary>
    string RecentReportParameter = "";
    /// <summary>
    /// Scratch lists that several Fill methods and handlers share. Each one clears them before it
    /// builds its own OR-chain of state LIKE clauses.
    /// </summary>
    string strStateIdList = string.Empty;
    string strStateNameList = string.Empty;
    /// <summary>
    /// Shared scratch SQL text. Each Fill method overwrites it completely before use.
    /// </summary>
    string strQuery = string.Empty;
    string strControlId = string.Empty;
    /// <summary>
    /// Area level name from session. FillState uses it as both a column name and a column-name
    /// prefix.
    /// </summary>
    string strDFTSAreaLevel = string.Empty;

    #region constructor
    public DistributorFileUploadStatus()
    {
    }
    #endregion constructor

    string UserId;
    /// <summary>
    /// Increased once for every row GridView binds, header and footer rows included.
    /// </summary>
    int rowCount;
    int totalRow;
    string areaId;
    String mySession;
    private string connectionString;
    String CompName;
    int Oldds;
    private int PageCount;
    /// <summary>
    /// Style strings that fetchExcelCss fills. Each is wrapped in double quotes so it can follow
    /// "style=" directly in the export markup.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    OdbcConnection conn;
    /// <summary>
    /// Raw comma-separated settings values, and the arrays produced by splitting them, before they
    /// are copied to session.
    /// </summary>
    string fileUploadStatusColor, fileUploadStatusText;
    string[] fileUploadStatusColorArray, fileUploadStatusTextArray;
    /// <summary>
    /// Half-open range of grid column indexes that hold day values. The header row sets it, and the
    /// data rows read it later in the same request.
    /// </summary>
    int intStartOfDays, intEndOfDays;

    #region "PageLoad"
    protected void Page_Load(object sender, System.EventArgs e)
    {
        int iPagesize;
        mySession = this.Session.SessionID;
        // Disabled at the start of every request; btnGenerate_Click enables it only when the
        // report returns rows.
        btnExcel.Enabled = false;
        CompName = (string)Session["CompName"];
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        iPagesize = Convert.ToInt32(Session["RowCount"]);
        // The settings reads and list fills run only on first load; on postbacks the controls keep
        // their items through view state.
        if (!IsPostBack)
        {
            try
            {
                conn = new OdbcConnection(connectionString);
                conn.Open();
                OdbcCommand odbccmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FILEUPLOADSTATUSCOLOR'", conn);
                object objColor = odbccmd.ExecuteScalar();
                if (objColor != null && objColor != DBNull.Value)
                {
                    fileUploadStatusColor = objColor.ToString();
                    // The setting holds a comma list such as "#00FF00,#FF0000". Index 0 is used
                    // for day cells whose value is "1", and index 1 for empty day cells.
                    fileUploadStatusColorArray = fileUploadStatusColor.Split(',');
                    // Kept in session because row binding and the export run on later requests,
                    // where these fields are unset again.
                    Session["StatusColor"] = fileUploadStatusColorArray;
                }

                odbccmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FILEUPLOADSTATUSTEXT'", conn);
                object objText = odbccmd.ExecuteScalar();
                if (objText != null && objText != DBNull.Value)
                {
                    fileUploadStatusText = objText.ToString();
                    fileUploadStatusTextArray = fileUploadStatusText.Split(',');
                    Session["StatusText"] = fileUploadStatusTextArray;
                }

                // The inner select takes the DFTSAreaLevel setting as a sequence number and
                // returns that level's name. The name becomes the checklist label and the column
                // prefix in FillState.
                strControlId = objGen.ReturnScaler(connectionString, "select LevelName from AreaLevelSequence where seqno in(select name from SETTINGS where id = 'DFTSAreaLevel')");
                Session["DFTSAreaLevel"] = strControlId;
                lblState.Text = strControlId + ": ";
                conn.Close();

                // Order matters: FillState reads the Session["DFTSAreaLevel"] value stored just
                // above. No selections exist yet, so the branch, group and type lists are filled
                // without filters.
                FillState();
                FillBranch();
                FillDistributorGroup();
                FillDistributorType();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Closes the settings connection if an exception skipped the Close call inside the
                // try.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // Clears the autocomplete context after the Fill calls, because each of them sets it.
            aceDistributor.ContextKey = "";
            txtDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            Session["ErrorLocation"] = "Error in DistributorFileUploadStatus.aspx.cs:";

            OdbcDataReader rdrRecent;

            // For a DisplayRecent value such as "X_42", the text after the last underscore ("42")
            // is passed as the key of the recent-report record.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                rdrRecent = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                // If several rows come back, the last row's criteria and parameter win.
                while (rdrRecent.Read())
                {
                    lblRecentCriteria.Text = rdrRecent["criteria"].ToString();
                    RecentReportParameter = rdrRecent["parameter"].ToString();
                }
                rdrRecent.Close();
                // Called directly rather than through a postback. RecentReportParameter is set
                // now, so the stored arguments are replayed.
                btnGenerate_Click(sender, e);
            }
        }
    }
    #endregion "PageLoad"

    #region "FillReport"
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string state = string.Empty;
        string statename = string.Empty;
        OdbcConnection odcon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // The grid is cleared first so that a failed or empty run shows no rows from an
            // earlier run.
            gvDistFileStatus.DataSource = null;
            gvDistFileStatus.DataBind();
            // Read by the export for its "Generated On" line. The export sets it back to null when
            // it finishes.
            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            OdbcDataAdapter odbcda = new OdbcDataAdapter();
            odcon.Open();

            if (RecentReportParameter != "")
            {
                odbcda = new OdbcDataAdapter("EXEC [prDistributorFileUploadStatus] " + RecentReportParameter, odcon);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // The first three positional arguments are user id, start date and number of days,
                // each quoted, with embedded quotes doubled in the two text boxes. For example,
                // user u1, date D and 7 days give 'u1','D','7'.
                execStmt = "'" + (string)Session["UserId"] + "'" + "," + "'" + txtDate.Text.Replace("'", "''") + "'" + "," + "'" + txtNDays.Text.Replace("'", "''") + "'";
                execStmtCriteria = "FROMDATE" + ":" + txtDate.Text + ", " + "LAST-N-DAYS" + ":" + txtNDays.Text;

                // Every later filter adds exactly one argument, using '' when unset, so the
                // positions stay fixed: state, branch, distributor type, distributor group,
                // distributor id.
                if (chkState.SelectedIndex != -1)
                {
                    foreach (ListItem item in chkState.Items)
                    {
                        if (item.Selected)
                        {
                            // The quotes inside the LIKE are doubled because the whole clause is
                            // sent as one quoted string argument. Selected values 5 and 9 give
                            // "...like (''%5%'') or ...like (''%9%'') or ", and the last three
                            // characters are dropped below.
                            state = state + "AreaParentList.AreaParentId like (''%" + item.Value + "%'') or ";
                            statename = statename + item.Text + ",";
                        }
                    }
                    if (state.Trim().Length > 0)
                    {
                        // Removes the trailing "or " (three characters), so the chain ends on a
                        // complete LIKE clause.
                        state = state.Remove(state.Length - 3);
                        statename = statename.TrimEnd(new char[] { ',' });
                        execStmt = execStmt + "," + "'" + state + "'";
                        execStmtCriteria = execStmtCriteria + "," + "State" + ":" + statename;
                    }
                }
                else
                {
                    execStmt = execStmt + ",''";
                }
                // Index 0 is the placeholder item the Fill methods insert, so only a value above 0
                // is a real choice.
                if (ddlBranch.SelectedIndex > 0)
                {
                    execStmt = execStmt + "," + "'" + ddlBranch.SelectedValue + "'";
                    execStmtCriteria = execStmtCriteria + "," + "Branch" + ":" + ddlBranch.SelectedItem.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }
                if (ddlDistributorType.SelectedIndex > 0)
                {
                    execStmt = execStmt + "," + "'" + ddlDistributorType.SelectedValue + "'";
                    execStmtCriteria = execStmtCriteria + "," + "Distributor Type" + ":" + ddlDistributorType.SelectedItem.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }
                if (ddlDistributorGroup.SelectedIndex > 0)
                {
                    execStmt = execStmt + "," + "'" + ddlDistributorGroup.SelectedValue + "'";
                    execStmtCriteria = execStmtCriteria + "," + "Distributor Group" + ":" + ddlDistributorGroup.SelectedItem.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }

                // Both the visible name and the hidden id must be non-empty; a typed name on its
                // own adds no distributor filter.
                if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
                {
                    execStmt = execStmt + "," + "'" + hdfDistributorid.Value.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + "," + "Distributor Name" + ":" + txtDistributorName.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }

                Session["ProcedureName"] = "prDistributorFileUploadStatus";
                string strMenuName = (string)Session["SubMenu"].ToString();
                // Records the procedure, argument list and readable criteria under the key
                // "prDistributorFileUploadStatus_<SubMenu>". A later DisplayRecent request can
                // then replay this exact call.
                objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strMenuName, execStmt, execStmtCriteria, "");

                odbcda = new OdbcDataAdapter("EXEC [prDistributorFileUploadStatus] " + execStmt, odcon);
            }

            Session["ErrorPosition"] = "After EXEC prDistributorFileUploadStatus";
            // A CommandTimeout of 0 lets the procedure run without a time limit.
            odbcda.SelectCommand.CommandTimeout = 0;
            // Tables[0] below is the procedure's first result set. If no table comes back, the
            // indexing throws, and the catch block logs it.
            odbcda.Fill(ds);

            if (ds.Tables[0].Rows.Count > 0)
            {
                gvDistFileStatus.DataSource = ds;
                gvDistFileStatus.DataBind();
                totalRow = ds.Tables[0].Rows.Count;
                // Kept for btnExcel_Click, which runs on a separate postback.
                Session["IndentReport"] = ds;
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated DistributorFileUploadStatus Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                btnAddFavourite.Enabled = true;
            }
            else
            {
                lblMessage.Text = "No Record Found";
            }
            if (odcon.State == ConnectionState.Open)
            {
                odcon.Close();
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
        finally
        {

            if (odcon.State == ConnectionState.Open)
            {
                odcon.Close();
            }
        }
    }
    #endregion "FillReport"

    #region "Export"
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // The file name joins the user name with a timestamp formatted yyyyMMMddhhmmss.
            // MapPath resolves it relative to this page's folder, and that same relative name is
            // later opened in the browser.
            String filename = (string)Session["UserName"] + "_DistributorFileUploadStatus_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string Excel;
            string UserReportName, qrystr;
            qrystr = string.Empty;
            UserReportName = string.Empty;
            string excelFile = Server.MapPath(filename); ;
            // Any existing file is deleted first, because AppendText would otherwise add to the
            // old content.
            if (System.IO.File.Exists(excelFile))
            {
                System.IO.File.Delete(excelFile);
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            // Depends on an earlier Generate having stored the DataSet in session; the date text
            // box supplies the "As on" line.
            Excel = DistributorFileUploadStatus_Excel((DataSet)Session["IndentReport"], txtDate.Text, (string)Session["UserName"]);
            StreamWriter oStreamWriter = System.IO.File.AppendText(excelFile);
            oStreamWriter.WriteLine(Excel);
            oStreamWriter.Close();
            // Opens the saved file in a new browser window once the page reloads. It is registered
            // under the key "clientScript", so it is added at most once per response.
            string script = "<script language=JavaScript>window.open('" + filename + "','DistributorFileUploadStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    #endregion "Export"

    #region "RowDataBound"
    protected void gvDistFileStatus_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string colorCode, statusName;
        // Arrays stored by Page_Load on first load; index 0 is for status "1" and index 1 for
        // empty cells.
        string[] tmpStatusColor = (string[])Session["StatusColor"];
        string[] tmpStatusText = (string[])Session["StatusText"];
        rowCount++;
        try
        {
            // The header row binds before any data row. It finds the first header containing "/",
            // sets the day range to that index plus the number of days, and trims the header text
            // to the part before the last "/" (for example "Mon/1" becomes "Mon").
            if (e.Row.RowType == DataControlRowType.Header)
            {
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    string text = e.Row.Cells[i].Text;
                    if (text.Contains("/"))
                    {
                        if (intStartOfDays == 0)
                        {
                            intStartOfDays = i;
                            // With the first day column at index 5 and 7 days entered, columns 5
                            // through 11 are treated as day cells.
                            intEndOfDays = intStartOfDays + Convert.ToInt32(txtNDays.Text);
                        }
                        e.Row.Cells[i].Text = text.Substring(0, text.LastIndexOf("/"));
                    }
                }
            }

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // If no header contained "/", start and end both stay 0 and this loop does
                // nothing.
                for (int i = intStartOfDays; i < intEndOfDays; i++)
                {

                    // "1" marks one status. "&nbsp;" is the text GridView gives an empty bound
                    // cell, and it marks the other status.
                    if (e.Row.Cells[i].Text == "1")
                    {
                        // An empty first colour falls back to white, and an empty first text
                        // leaves the cell blank.
                        if (tmpStatusColor[0] == "")
                        {
                            colorCode = "#FFFFFF";
                        }
                        else
                        {
                            colorCode = tmpStatusColor[0];
                        }
                        if (tmpStatusText[0] == "")
                        {
                            statusName = "";
                        }
                        else
                        {
                            statusName = tmpStatusText[0];
                        }
                        // FromHtml accepts "#RRGGBB" values or colour names, so each settings
                        // entry must be in one of those forms.
                        System.Drawing.Color colorStatus = System.Drawing.ColorTranslator.FromHtml(colorCode);

                        // The cell is replaced only when columns 1 to 3 of the row, joined and
                        // trimmed, are not empty; otherwise the raw value stays.
                        if ((e.Row.Cells[1].Text.Trim() + e.Row.Cells[2].Text.Trim() + e.Row.Cells[3].Text.Trim()) != "")
                        {
                            e.Row.Cells[i].Text = statusName;
                            e.Row.Cells[i].BackColor = colorStatus;
                        }
                    }
                    else if (e.Row.Cells[i].Text == "&nbsp;")
                    {
                        // The second colour and text are used only when the setting split into
                        // exactly two entries; otherwise the cell becomes white and blank.
                        if (tmpStatusColor.Length == 2)
                        {
                            colorCode = tmpStatusColor[1];
                        }
                        else
                        {
                            colorCode = "#FFFFFF";
                        }
                        if (tmpStatusText.Length == 2)
                        {
                            statusName = tmpStatusText[1];
                        }
                        else
                        {
                            statusName = "";
                        }

                        System.Drawing.Color colorStatus = System.Drawing.ColorTranslator.FromHtml(colorCode);

                        if ((e.Row.Cells[1].Text.Trim() + e.Row.Cells[2].Text.Trim() + e.Row.Cells[3].Text.Trim()) != "")
                        {
                            e.Row.Cells[i].Text = statusName;
                            e.Row.Cells[i].BackColor = colorStatus;
                        }
                    }
                }
                // The first five cells of every data row get the "locked" CSS class, so a data row
                // needs at least five cells.
                for (int i = 0; i < 5; i++)
                {
                    e.Row.Cells[i].CssClass = "locked";
                }
            }
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :gvDistFileStatus_RowDataBound()", ex.ToString());
        }
    }
    #endregion

    #region Export
    public string DistributorFileUploadStatus_Excel(DataSet oDS, string datePeriod, string userName)
    {
        string generatedOnDateTime = "";
        // Must run first, because the style fields it fills are concatenated into the markup
        // below.
        fetchExcelCss();
        System.Text.StringBuilder sb = null;

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            // Uses the time stored by the last Generate; without one, the current time is used
            // instead.
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                generatedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                DateTime currentSystemDateTime = System.DateTime.Now;
                generatedOnDateTime = currentSystemDateTime.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            int colCount;
            String colValue, colName;

            #region SB WriteTo Text File
            int rCnt; int totcol;
            string strColor, strText;
            colCount = oDS.Tables[0].Columns.Count;
            colValue = "";
            colName = "";
            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            sb = new System.Text.StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // Each title row spans colCount columns so that it covers the full width of the data
            // table beneath it.
            sb.Append("<body><html>" + "<table style=" + excelTable.ToString() + ">" + "<tr>"
                + "<TD style=" + excelMainHeader.ToString() + " colspan=" + colCount + " align='center'>" + "Distributor File Upload Status" + "</TD></tr>");

            sb.Append("<tr>" + "<TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + " Generated On " + generatedOnDateTime);
            sb.Append("</TD></tr>");

            sb.Append("<tr>" + "<TD style=" + excelTitle.ToString() + " colspan=" + colCount + " align='center'>" + "As on " + datePeriod + "</TD></tr>");

            sb.Append("<tr>" + "<TD style=" + excelTitle.ToString() + " colspan=" + colCount + " align='center'>" + "For " + userName + "</TD></tr>");

            sb.Append("<tr>" + "<TD colspan=" + colCount + "></TD></tr>");

            sb.Append("<tr>" + "<TD colspan=" + colCount + "></TD></tr>");

            sb.Append("</table>");

            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

            sb.Append("<tr style=" + excelHeader.ToString() + ">");

            // Day columns, recognised by the "/" in their names, are trimmed to the part before
            // the last "/", matching the grid header. All other column names become TH cells.
            for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
            {
                colName = oDS.Tables[0].Columns[i].ColumnName;

                if (!colName.Contains("/"))
                {
                    sb.Append("<TH rowspan'2'>" + colName + "</TH>");
                }
                else
                {
                    sb.Append("<TD rowspan'2'>" + colName.Substring(0, colName.LastIndexOf("/")) + "</TD>");
                }
            }

            sb.Append("</tr>");

            string[] tmpStatusColor = (string[])HttpContext.Current.Session["StatusColor"];
            string[] tmpStatusText = (string[])HttpContext.Current.Session["StatusText"];

            for (rCnt = 0; rCnt < oDS.Tables[0].Rows.Count; rCnt++)
            {
                sb.Append("<TR>");
                for (totcol = 0; totcol < oDS.Tables[0].Columns.Count; totcol++)
                {
                    colValue = oDS.Tables[0].Rows[rCnt][totcol].ToString();
                    colName = oDS.Tables[0].Columns[totcol].ColumnName;
                    // Columns 1 to 3 joined and trimmed, the same test the grid applies before
                    // colouring a day cell.
                    var strFirstcell = oDS.Tables[0].Rows[rCnt][1].ToString().Trim() + oDS.Tables[0].Rows[rCnt][2].ToString().Trim() + oDS.Tables[0].Rows[rCnt][3].ToString().Trim();

                    // Here the test covers every column whose name contains "/", not the N-day
                    // range the grid uses. A DBNull value's ToString gives "", which matches the
                    // grid's "&nbsp;" case.
                    if (colValue == "1" && colName.Contains("/") && strFirstcell != "")
                    {
                        if (tmpStatusColor[0] == "")
                        {
                            strColor = "#FFFFFF";
                        }
                        else
                        {
                            strColor = tmpStatusColor[0];
                        }
                        if (tmpStatusText[0] == "")
                        {
                            strText = "";
                        }
                        else
                        {
                            strText = tmpStatusText[0];
                        }
                        sb.Append("<TD bgcolor='" + strColor + "'>" + strText + "</TD>");
                    }

                    else if (colValue == "" && colName.Contains("/") && strFirstcell != "")
                    {
                        if (tmpStatusColor.Length == 2)
                        {
                            strColor = tmpStatusColor[1];
                        }
                        else
                        {
                            strColor = "#FFFFFF";
                        }
                        if (tmpStatusText.Length == 2)
                        {
                            strText = tmpStatusText[1];
                        }
                        else
                        {
                            strText = "";
                        }
                        sb.Append("<TD bgcolor='" + strColor + "'>" + strText + "</TD>");
                    }
                    else
                    {
                        // Non-day columns, and day cells that fail the test, are written with
                        // their raw value.
                        sb.Append("<TD>" + colValue +  "</TD>");
                    }
                }

                sb.Append("</TR>");
            }

            sb.Append("</table>");
            sb.Append("</body></html>");

            #endregion
            return sb.ToString();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :Page_Load()", ex.ToString());
            // Returns whatever markup was built before the OdbcException.
            return sb.ToString();
        }
        finally
        {
            // Cleared every time, so the next export without a new Generate uses the current time.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
    }

    public void fetchExcelCss()
    {
        // A session value "font-weight:bold" becomes "\"font-weight:bold\"". A missing value gives
        // two quotes with nothing between them, because concatenating null adds nothing.
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    #endregion

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        // The selection passed to the favourite page is only the number-of-days text.
        ControlId = "527";
        fvClause = txtNDays.Text;
        string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=Data File Upload Status" + "&selection=" + fvClause + "&ReportHead=" + "&ID=";
        // Written straight into the response. The script opens a blank window and then points it
        // at the favourite page URL.
        string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        Response.Write(s);
    }

    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlBranch.SelectedIndex > 0)
        {
            strStateIdList = string.Empty;
            strStateNameList = string.Empty;
            string strAreaList = string.Empty;

            // Here the LIKE quotes are single, because this text becomes a plain SQL fragment for
            // the autocomplete rather than a quoted procedure argument.
            foreach (ListItem item in chkState.Items)
            {
                if (item.Selected)
                {
                    strStateIdList += "AreaParentList.AreaParentId like ('%" + item.Value + "%') or ";
                    strStateNameList += item.Text + ",";
                }
            }
            if (strStateIdList.Trim().Length > 0)
            {
                strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                strStateNameList = strStateNameList.TrimEnd(new char[] { ',' });
            }
            if (strStateIdList.Length > 0)
            {
                strAreaList += "(" + strStateIdList + ")";
            }
            // With states 5 and 9 and branch B1, the key reads "(AreaParentList.AreaParentId like
            // ('%5%') or AreaParentList.AreaParentId like ('%9%') ) and branchId='B1'".
            strAreaList += " and branchId='" + ddlBranch.SelectedValue + "'";
            aceDistributor.ContextKey = strAreaList;
        }
        else
        {
            aceDistributor.ContextKey = "";
        }
        // Both Fill methods also set ContextKey, and FillDistributorType runs last, so its value
        // is the one the autocomplete keeps after this handler.
        FillDistributorGroup();
        FillDistributorType();
    }

    /// <summary>
    /// Fills the group list with the distinct, non-empty groups in pdistributor, narrowed by the
    /// chosen branch, the chosen type and the checked states. It also builds a matching " and ..."
    /// fragment for the distributor autocomplete.
    /// </summary>
    private void FillDistributorGroup()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        string strAreaList = string.Empty;
        try
        {
            strQuery="select distinct DistributorGroupId as Id,DistributorGroup as Name from pdistributor where DistributorGroupId is not null and DistributorGroupId <> '' ";

            if (ddlBranch.SelectedIndex > 0)
            {
                strQuery = strQuery + " and branchId='" + ddlBranch.SelectedValue + "'";
                strAreaList = strAreaList + " and branchId='" + ddlBranch.SelectedValue + "'";
            }
            if(ddlDistributorType.SelectedIndex > 0)
            {
                strQuery = strQuery + " and DistributorTypeId='" + ddlDistributorType .SelectedValue+ "'";
                strAreaList = strAreaList + " and DistributorTypeId='" + ddlDistributorType .SelectedValue+ "'";
            }
            if (chkState.SelectedIndex != -1)
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        strStateIdList += "AreaParentList.AreaParentId like ('%" + item.Value + "%') or ";
                        strStateNameList += item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(new char[] { ',' });
                }
                if (strStateIdList.Length > 0)
                {
                    strAreaList = strAreaList + " And (" + strStateIdList + ")";
                    // The area filter keeps distributors whose area sits both under one of the
                    // user's mapped areas in UserAreaMapping and under one of the checked states.
                    strQuery = strQuery + " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (string)Session["UserId"] + "' ) as usermultiarea" + " where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }
            
            if (!string.IsNullOrEmpty(strAreaList))
            {
                aceDistributor.ContextKey = strAreaList;
            }
            else
            {
                aceDistributor.ContextKey = "";
            }
            
            strQuery = strQuery + " order by DistributorGroup";
            DataSet dsGroup = objGen.FillCombo(connectionString, "Distributor Group", strQuery);
            ddlDistributorGroup.DataSource = dsGroup;
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "Id";
            ddlDistributorGroup.DataBind();
            // Placeholder at index 0, which is why the handlers treat SelectedIndex > 0 as a real
            // choice.
            ddlDistributorGroup.Items.Insert(0, new ListItem("Select Group"));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillDistributorGroup()", ex.ToString());
        }
    }

    /// <summary>
    /// Mirrors FillDistributorGroup: distinct non-empty types, narrowed by branch, the chosen group
    /// and the checked states. It also sets the autocomplete fragment in the same way.
    /// </summary>
    private void FillDistributorType()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        string strAreaList = string.Empty;
        try
        {
            strQuery = "select distinct DistributorTypeId as Id,DistributorType as Name from pdistributor where DistributorTypeId is not null and DistributorTypeId <> '' ";
            
            if (ddlBranch.SelectedIndex > 0)
            {
                strQuery = strQuery + " and branchId='" + ddlBranch.SelectedValue + "'";
                strAreaList = strAreaList + " and branchId='" + ddlBranch.SelectedValue + "'";
            }
            if (ddlDistributorGroup.SelectedIndex > 0)
            {
                strQuery = strQuery + " and DistributorGroupId='" + ddlDistributorGroup.SelectedValue + "'";
                strAreaList = strAreaList + " and DistributorGroupId='" + ddlDistributorGroup.SelectedValue + "'";
            }
            if (chkState.SelectedIndex != -1)
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        strStateIdList += "AreaParentList.AreaParentId like ('%" + item.Value + "%') or ";
                        strStateNameList += item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(new char[] { ',' });
                }
                if (strStateIdList.Length > 0)
                {
                    strAreaList = strAreaList + " And (" + strStateIdList + ")";
                    strQuery = strQuery + " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (string)Session["UserId"] + "' ) as usermultiarea" + " where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }
            
            if (!string.IsNullOrEmpty(strAreaList))
            {
                aceDistributor.ContextKey = strAreaList;
            }
            else
            {
                aceDistributor.ContextKey = "";
            }
            
            strQuery = strQuery + " order by DistributorType";
            DataSet dsType = objGen.FillCombo(connectionString, "DistributorType", strQuery);
            ddlDistributorType.DataSource = dsType;
            ddlDistributorType.DataTextField = "Name";
            ddlDistributorType.DataValueField = "Id";
            ddlDistributorType.DataBind();
            ddlDistributorType.Items.Insert(0, new ListItem("Select Type"));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillDistributorType()", ex.ToString());
        }
    }
    
    /// <summary>
    /// The column names come from the area level name. A level called "State" selects Stateid as Id
    /// and State as Name from AreaLevelMaster. It is called only on first load, after
    /// Session["DFTSAreaLevel"] is set.
    /// </summary>
    private void FillState()
    {
        try
        {
            strDFTSAreaLevel = (string)Session["DFTSAreaLevel"];
            strQuery = "select distinct " + strDFTSAreaLevel + "id as Id," + strDFTSAreaLevel + " as Name from AreaLevelMaster where " + strDFTSAreaLevel + " is not null order by " + strDFTSAreaLevel;
            DataSet dsState = objGen.FillCombo(connectionString, strDFTSAreaLevel ?? "", strQuery);
            chkState.DataSource = dsState.Tables[0]; ;
            chkState.DataTextField = "Name";
            chkState.DataValueField = "Id";
            chkState.DataBind();
        }

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillState()", ex.ToString());
        }
    }
   
    /// <summary>
    /// Fills the branch list. With no checked states it lists every distinct branch in
    /// pdistributor; otherwise it keeps branches whose area falls under both the user's mapped
    /// areas and a checked state.
    /// </summary>
    private void FillBranch()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        try
        {
            strQuery = "select distinct branchid as Id,branch as Name from pdistributor ";
            
            if (chkState.SelectedIndex != -1)
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        strStateIdList += "AreaParentList.AreaParentId like ('%" + item.Value + "%') or ";
                        strStateNameList += item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(new char[] { ',' });
                }
                if (strStateIdList.Length > 0)
                {
                    strQuery = strQuery + " where  pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (string)Session["UserId"] + "' ) as usermultiarea" + " where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }
            DataSet dsBranch = objGen.FillCombo(connectionString, "Branch", strQuery);
            ddlBranch.DataSource = dsBranch;
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "Id";
            ddlBranch.DataBind();
            // Placeholder at index 0 so that "no branch" can be told apart from a real choice.
            ddlBranch.Items.Insert(0, new ListItem("Select Branch"));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillBranch()", ex.ToString());
        }
    }

    /// <summary>
    /// Changing the type refills only the group list, so the type list keeps its current items and
    /// selection.
    /// </summary>
    protected void ddlDistributorType_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillDistributorGroup();
    }

    /// <summary>
    /// Changing the group refills only the type list.
    /// </summary>
    protected void ddlDistributorGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillDistributorType();
    }

    /// <summary>
    /// Rebuilds the state OR-chain from the checked items and narrows the autocomplete to those
    /// states. It then refills the branch list; the group and type lists are not refilled here.
    /// </summary>
    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;

        foreach (ListItem item in chkState.Items)
        {
            if (item.Selected)
            {
                strStateIdList += " AreaParentList.AreaParentId like ('%" + item.Value + "%') or ";
                strStateNameList += item.Text + ",";
            }
        }
        if (strStateIdList.Trim().Length > 0)
        {
            strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
            strStateNameList = strStateNameList.TrimEnd(new char[] { ',' });
            // execStmt is a per-request field, and btnGenerate_Click rebuilds it from empty, so
            // what is appended here is not carried into a later Generate.
            execStmt = execStmt + "," + "'" + strStateIdList + "'";
            execStmtCriteria = execStmtCriteria + "," + "State" + ":" + strStateNameList;
        }

        if (!string.IsNullOrEmpty(strStateIdList))
        {
            aceDistributor.ContextKey = " and (" + strStateIdList + ")";
        }
        else
        {
            aceDistributor.ContextKey = "";
        }
        FillBranch();
    }

    /// <summary>
    /// Puts the filters back to their first-load defaults: today's date and 7 days. It clears the
    /// grid and message but does not refill any list or change the autocomplete ContextKey.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        chkState.ClearSelection();
        txtDistributorName.Text = string.Empty;
        hdfDistributorid.Value = "";
        ddlBranch.SelectedIndex = 0;
        ddlDistributorGroup.SelectedIndex = 0;
        ddlDistributorType.SelectedIndex = 0;
        gvDistFileStatus.DataSource = null;
        gvDistFileStatus.DataBind();
        txtDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtNDays.Text = "7";
        lblMessage.Text = "";
    }
}
