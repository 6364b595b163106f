/*
 * Serves an audit-log report page. The user picks a date range and optional executive, activity
 * and activity-via filters, and either search button runs the stored procedure
 * prSelsalixAuditLogReport over ODBC with those values. btSearch_Click binds the result to the
 * paged grid dgReport, while btNewSearch_Click builds grouped HTML tables into lbl_newFormat and
 * sets the NewFormat view-state flag. Each search caches the DataSet in
 * ViewState["SelsalixAuditLog"] and the criteria text in ViewState["ReportCriteria"], and the grid
 * navigation handlers and btnExcel_Click read both on later postbacks, so a search must run before
 * paging or export. btnExcel_Click writes the cached data as an Excel, CSV or padded text file
 * beside the page and opens it in a new window, or streams the grouped HTML straight back when the
 * grouped view is showing.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

public partial class SelsalixAuditLog : System.Web.UI.Page
{
    #region Global_Declaration
    /// <summary>
    /// Writes errors and progress messages to the log, and builds the Excel export body in
    /// btnExcel_Click.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Supplies the executive label text, the dropdown data and the optional Excel conversion of
    /// the written file.
    /// </summary>
    private GenClass genObj = new GenClass();
    private string query = string.Empty;
    private string AreaId = string.Empty;
    /// <summary>
    /// Starts as the logged-in user's id from Session, but each search overwrites it with the
    /// chosen executive's id, or with an empty string for the All entry, before passing it as the
    /// procedure's fourth argument.
    /// </summary>
    private string UserId = string.Empty;
    /// <summary>
    /// These stay empty unless the matching dropdown has a selection above index 0, because every
    /// request gets a new page instance with fresh fields. The procedure receives an empty string
    /// when a filter is not set.
    /// </summary>
    private string strActivity = string.Empty;
    private string strActivityVia = string.Empty;
    private string strFromDate = string.Empty;
    private string strToDate = string.Empty;
    /// <summary>
    /// Scratch DataSet that the export and navigation handlers reload from ViewState before use.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Holds the latest procedure result; both searches replace it and copy it into ViewState.
    /// </summary>
    DataSet dsResult = new DataSet();
    /// <summary>
    /// Column count of the cached first table, which each navigation handler copies into
    /// Session["ColNo"].
    /// </summary>
    int Colno;

    #endregion Global_Declaration
    
    /// <summary>
    /// Built in Page_Load on every request, including postbacks, so that the search handlers can
    /// open it for the procedure call and close it once the fill is done.
    /// </summary>
    OdbcConnection odbcConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Records in Session where the page is; ErrorPosition is updated as the load advances.
        Session["ErrorLocation"] = "Error in SelsalixAuditLog.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            // The connection string comes from the ConnectionString app setting and is also passed
            // to FillCombo for the executive list.
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(connectionString);

            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];

            // First-time setup only; on postbacks the controls keep their state and this block is
            // skipped.
            if (!this.Page.IsPostBack)
            {
                // Export stays disabled until a search has cached a result in ViewState.
                btnExcel.Enabled = false;

                // Fill Sales Executive
                lblSalesman.Text = genObj.getLabelName("USER");
                // Lists users with the listed type codes by name; the list binds name as text and
                // id as value.
                query = "select name,id from usermaster where type in('0','1','2','6') order by name";
                ddlSalesman.DataSource = genObj.FillCombo(connectionString, "subgroupmaster", query);
                ddlSalesman.DataTextField = "Name";
                ddlSalesman.DataValueField = "id";
                ddlSalesman.DataBind();
                // Index 0 becomes the All entry, which the searches treat as no executive filter.
                // The label's last two characters are cut off, so a label of "Executive :" gives
                // "All Executive", and the label must be at least two characters long.
                ddlSalesman.Items.Insert(0, "All " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));

                dgCenterNav.Visible = false;
                // Both dates default to today in dd-MMM-yyyy form, the same text form later sent
                // to the procedure.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                Session["ErrorPosition"] = "After binding ddlUOM";
                navigatorSetting(false);
            }
        }
        catch (OdbcException odb)
        {
            // Only ODBC errors are caught and logged here; other exceptions leave the method.
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In Page_Load() Function", odb.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        string ReportCriteria = string.Empty;
        string strExpMsg = string.Empty;

        // Clearing NewFormat returns the page, and btnExcel_Click, to the grid view.
        this.ViewState["NewFormat"] = null;
        Div_NewFormat.Visible = false;
        Div_dgReport.Visible = true;

        try
        {
            // Both boxes must hold non-blank text; otherwise the user gets a message and nothing
            // runs.
            if (txtFromDate.Text.Trim() != "" &&
                txtToDate.Text.Trim() != "")
            {
                // The dates are parsed only for this order check, and equal dates pass. Text that
                // does not parse throws FormatException, which the catch below logs. The procedure
                // still receives the raw text.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    // The criteria string becomes the header line of every export, for example
                    // "From Date:<from> To Date:<to> <label> <executive>", followed by any
                    // activity parts, each ending in a comma.
                    ReportCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;

                    // Both branches add the selected executive text to the criteria. Only a real
                    // executive (index above 0) sets UserId; the All entry sends an empty id.
                    if (ddlSalesman.SelectedIndex > 0)
                    {
                        ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = ddlSalesman.SelectedItem.Value;
                    }
                    else
                    {
                        ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = string.Empty;
                    }

                    if (ddlActivity.SelectedIndex > 0)
                    {
                        // The activity filter sends the item's display text, while the
                        // activity-via filter below sends the item's value.
                        strActivity = ddlActivity.SelectedItem.Text;
                        ReportCriteria = ReportCriteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                    }

                    if (ddlActivityVia.SelectedIndex > 0)
                    {
                        strActivityVia = ddlActivityVia.SelectedItem.Value;
                        ReportCriteria = ReportCriteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                    }

                    ViewState["ReportCriteria"] = ReportCriteria;

                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter();
                    odbcConn.Open();
                    dsResult = new DataSet();

                    // ODBC binds the eight ? markers by position, so the AddWithValue calls must
                    // stay in this order; the @ names are only labels. The last two arguments are
                    // always empty strings.
                    odbcAdap = new OdbcDataAdapter("EXEC prSelsalixAuditLogReport ?,?,?,?,?,?,?,?", odbcConn);
                    // The login user id is read from Session again here, apart from the UserId
                    // filter below.
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@LoginUserId", Convert.ToString(Session["UserId"]));
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Activity", strActivity);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@ActivityVia", strActivityVia);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Param7", string.Empty);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Param8", string.Empty);
                    // A timeout of zero lets the procedure run without a time limit.
                    odbcAdap.SelectCommand.CommandTimeout = 0;
                    odbcAdap.Fill(dsResult);

                    // Caching the DataSet lets paging and export work on later postbacks without
                    // querying again.
                    ViewState["SelsalixAuditLog"] = dsResult;

                    // Enable export button
                    btnExcel.Enabled = true;

                    // Resetting to page 0 keeps an earlier page index from pointing past the end
                    // of a smaller new result.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = dsResult;
                    dgReport.DataBind();

                    // Tables[0] must exist; the navigation links show only when it has rows.
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }

                    // An empty first table shows the no-data message; otherwise any earlier
                    // message is cleared.
                    if (dsResult.Tables[0].Rows.Count == 0)
                    {
                        // Show a message when no records are found
                        lblErrorMsg.Text = "No Data found";
                    }
                    else
                    {
                        lblErrorMsg.Text = "";
                    }

                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                    return;
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
                return;
            }
        }
        catch (Exception ce)
        {
            // Any failure, such as a bad date or a database error, is logged without a message to
            // the user.
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btnSearch_Click()", ce.ToString());
        }
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        // Dropping the cached result leaves nothing to export or page through until the next
        // search.
        ViewState["SelsalixAuditLog"] = null;
        ddlSalesman.SelectedIndex = 0;
        ddlActivity.SelectedIndex = 0;
        ddlActivityVia.SelectedIndex = 0;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        // Binding a null source empties the grid.
        dgReport.DataSource = null;
        dgReport.DataBind();

        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;
    }

    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    protected void ddlActivity_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    protected void ddlActivityVia_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string reportCriteria = string.Empty;
        // Criteria text saved by the last search; it becomes the header of the CSV, text and Excel
        // outputs.
        reportCriteria = (string)ViewState["ReportCriteria"];

        string fileString = string.Empty;
        string t = string.Empty;
        string fileExt = string.Empty;
        string fileExtOn = string.Empty;
        string xfileExtOn = string.Empty;
        string txtFormatString = string.Empty;

        try
        {
            // When the grouped view from btNewSearch_Click is showing and an Excel format is
            // chosen, the HTML already built in lbl_newFormat is sent instead of the cached
            // DataSet.
            if (this.ViewState["NewFormat"] != null)
            {
                if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
                {
                    string sphere = (string)System.Web.HttpContext.Current.Session["UserName"];
                    string sphere1 = "_SelsalixAuditLogReport_";
                    // The timestamp uses yyyyMMMddhhmmss with a 12-hour hh, so the name reads
                    // <UserName>_SelsalixAuditLogReport_<year><month><day><hour><minute><second>.xls.
                    string sphere2 = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    fileString = $"{sphere}{sphere1}{sphere2}.xls";
                    Response.ContentType = "application/x-msexcel";
                    // The attachment header makes the browser save the HTML as an .xls download.
                    Response.AddHeader("Content-Disposition", "attachment; filename = " + fileString);
                    Response.ContentEncoding = Encoding.UTF8;

                    StringWriter stw = new StringWriter();
                    HtmlTextWriter htextw = new HtmlTextWriter(stw);
                    // Rendering the label writes its table markup into the StringWriter, which
                    // goes out as the file body.
                    lbl_newFormat.RenderControl(htextw);
                    System.Web.HttpContext.Current.Response.Write(stw.ToString());

                    // Response.End ends the request by raising ThreadAbortException, so nothing
                    // else is added to the download.
                    System.Web.HttpContext.Current.Response.End();

                    string s3 = "<script language=JavaScript>window.open('" + fileString + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s3);
                    return;
                }
            }

            // Formats 0 and 1 both produce .xls, 2 gives .csv and 3 gives .txt. Any other index
            // leaves the extension empty, and no branch below writes a file.
            if (cmbFormat.SelectedIndex == 0)
                fileExt = ".xls";
            else if (cmbFormat.SelectedIndex == 1)
                fileExt = ".xls";
            else if (cmbFormat.SelectedIndex == 2)
                fileExt = ".csv";
            else if (cmbFormat.SelectedIndex == 3)
                fileExt = ".txt";

            // Same name pattern as above with the chosen extension. It serves both as the disk
            // path through MapPath and as the relative URL the popup opens.
            fileString = (string)Session["UserName"] + "_SelsalixAuditLogReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + fileExt;
            t = "Audit Log Report";

            fileExtOn = string.Empty;
            // MapPath resolves the name against the page's folder, and an existing file of that
            // name is deleted so the write starts fresh.
            fileExtOn = Server.MapPath(fileString);
            if (File.Exists(fileExtOn))
            {
                File.Delete(fileExtOn);
            }

            // For formats 0 and 1, the markup from Export_Master_Excel is appended as one line to
            // the freshly emptied file. Export_Master_Excel builds it from the company name, the
            // title, the criteria and the cached DataSet.
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);

                // Excel
                string sExpMsg = exp.Export_Master_Excel(
                        (string)Session["CompName"],
                        t,
                        "",
                        "",
                        reportCriteria,
                        (DataSet)this.ViewState["SelsalixAuditLog"],
                        true,
                        true);

                StreamWriter sw = File.AppendText(fileExtOn);
                sw.WriteLine(sExpMsg);
                sw.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    // Session["IsExcel"] must hold text that parses as a boolean; only when it is
                    // true does format 1 have SaveAsExcel process the written file.
                    bool IsExcelOn = Convert.ToBoolean(Session["IsExcel"].ToString());

                    if (IsExcelOn)
                    {
                        genObj.SaveAsExcel(fileExtOn);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // For CSV, the title and criteria lines come first; then each table gets a blank
                // line, its column names and its quoted rows.
                ds = (DataSet)ViewState["SelsalixAuditLog"];

                StreamWriter sw = new StreamWriter(fileExtOn, false);

                // CSV
                xfileExtOn = "";
                xfileExtOn = t;

                sw.Write(xfileExtOn);
                sw.Write(sw.NewLine);

                xfileExtOn = (string)ViewState["ReportCriteria"];

                sw.Write(xfileExtOn);
                sw.Write(sw.NewLine);

                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    sw.Write(sw.NewLine);

                    xfileExtOn = "";
                    // Field Line
                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        // Column names are joined unquoted, each followed by a comma; the
                        // Substring below drops the last comma, so columns A and B give A,B.
                        xfileExtOn = xfileExtOn + ds.Tables[i].Columns[j].ColumnName + ",";
                    }

                    if (xfileExtOn.Length > 0)
                    {
                        xfileExtOn = xfileExtOn.Substring(0, xfileExtOn.Length - 1);

                        sw.Write(xfileExtOn);
                        sw.Write(sw.NewLine);
                    }

                    // Rest of data
                    foreach (DataRow row in ds.Tables[i].Rows)
                    {
                        xfileExtOn = "";
                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            // Every value is wrapped in double quotes, so a row holding 5 and x
                            // becomes "5","x" once the trailing comma is cut. DBNull becomes empty
                            // quotes.
                            xfileExtOn = xfileExtOn + "\"" + row[j].ToString() + "\",";
                        }

                        if (xfileExtOn.Length > 0)
                        {
                            xfileExtOn = xfileExtOn.Substring(0, xfileExtOn.Length - 1);

                            sw.Write(xfileExtOn);
                            sw.Write(sw.NewLine);
                        }
                    }
                }

                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // Text
                ds = (DataSet)ViewState["SelsalixAuditLog"];

                // For text, the title, the criteria and a blank line come first, then each table
                // as fixed-width columns.
                StreamWriter sw = new StreamWriter(fileExtOn, false);
                // Text

                txtFormatString = "";
                txtFormatString = t;

                sw.Write(txtFormatString);
                sw.Write(sw.NewLine);

                txtFormatString = (string)ViewState["ReportCriteria"];
                sw.Write(txtFormatString);
                sw.Write(sw.NewLine);

                sw.Write(sw.NewLine);

                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable myTable = ds.Tables[i];

                    int[] columnWidths = new int[myTable.Columns.Count];

                    // Start each column width at its name length and widen it to the longest value
                    for (int j = 0; j < myTable.Columns.Count; j++)
                    {
                        // Each width starts at the column name's length and grows to the longest
                        // non-null value, so a 9-character name whose longest value has 11
                        // characters gets width 11.
                        columnWidths[j] = myTable.Columns[j].ColumnName.Length;
                        foreach (DataRow row in myTable.Rows)
                        {
                            if (!row.IsNull(j))
                            {
                                int dataLength = row[j].ToString().Length;
                                if (dataLength > columnWidths[j])
                                {
                                    columnWidths[j] = dataLength;
                                }
                            }
                        }
                    }

                    // Write the column names
                    for (int j = 0; j < myTable.Columns.Count; j++)
                    {
                        // Two spaces of gap are added to every width, so that column is written 13
                        // characters wide.
                        sw.Write(myTable.Columns[j].ColumnName.PadRight(columnWidths[j] + 2));
                    }
                    sw.WriteLine();

                    // Write the data
                    foreach (DataRow row in myTable.Rows)
                    {
                        for (int j = 0; j < myTable.Columns.Count; j++)
                        {
                            // Null cells are written as blanks of the same width, which keeps
                            // later columns aligned.
                            if (!row.IsNull(j))
                                sw.Write(row[j].ToString().PadRight(columnWidths[j] + 2));
                            else
                                sw.Write(new string(' ', columnWidths[j] + 2));
                        }
                        sw.WriteLine();
                    }
                }

                sw.Close();
            }

            // Display the exported file in a new window.
            {
                // The popup opens fileString relative to the current page, so it serves the file
                // written above from the same folder. The script key keeps the script from being
                // registered twice.
                string s3 = "<script language=JavaScript>window.open('" + fileString + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s3);
            }
        }
        catch (Exception e13)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In btnExcel_Click ", e13.ToString());
            // Any failure, such as a missing cached DataSet or an IsExcel value that does not
            // parse, is logged and reported with a generic message.
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    /// <summary>
    /// Shows or hides all three grid navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal) // This Function to enable/disable Datagrid Navigation Control
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int page index. The grid is rebound from the cached
        // DataSet because the DataGrid does not keep its data source across postbacks.
        dgReport.CurrentPageIndex = ((int)e.CommandArgument);

        ds = (DataSet)(ViewState["SelsalixAuditLog"]);
        // The first table's column count goes into Session under ColNo. The three navigation
        // handlers do the same work and differ only in which control raised them.
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as dgLeftNav_Command.
        dgReport.CurrentPageIndex = ((int)e.CommandArgument);

        ds = (DataSet)(ViewState["SelsalixAuditLog"]);
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as dgLeftNav_Command.
        dgReport.CurrentPageIndex = ((int)e.CommandArgument);

        ds = (DataSet)(ViewState["SelsalixAuditLog"]);
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void btNewSearch_Click(object sender, EventArgs e)
    {
        string ReportCriteria = string.Empty;
        string strExpMsg = string.Empty;

        try
        {
            // Cleared first so that a failed search leaves the page out of grouped mode; it is set
            // to true only after the data is built.
            this.ViewState["NewFormat"] = null;
            if (txtFromDate.Text.Trim() != "" &&
                txtToDate.Text.Trim() != "")
            {
                // Date checks and filter handling match btSearch_Click.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    ReportCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;

                    if (ddlSalesman.SelectedIndex > 0)
                    {
                        ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = ddlSalesman.SelectedItem.Value;
                    }
                    else
                    {
                        ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = string.Empty;
                    }

                    if (ddlActivity.SelectedIndex > 0)
                    {
                        strActivity = ddlActivity.SelectedItem.Text;
                        ReportCriteria = ReportCriteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                    }

                    if (ddlActivityVia.SelectedIndex > 0)
                    {
                        strActivityVia = ddlActivityVia.SelectedItem.Value;
                        ReportCriteria = ReportCriteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                    }

                    ViewState["ReportCriteria"] = ReportCriteria;

                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter();
                    odbcConn.Open();
                    dsResult = new DataSet();

                    // This quoted argument list is built only for the log entry below; the query
                    // itself uses the bound parameters.
                    string strsp1 = "'" + Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "','" + UserId + "','" + strActivity + "','" + strActivityVia + "','',''";
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Procedure call prSelsalixAuditLogReport " + strsp1);
                    odbcAdap = new OdbcDataAdapter("EXEC prSelsalixAuditLogReport ?,?,?,?,?,?,?,?", odbcConn);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@LoginUserId", Convert.ToString(Session["UserId"]));
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Activity", strActivity);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@ActivityVia", strActivityVia);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Param7", string.Empty);
                    odbcAdap.SelectCommand.Parameters.AddWithValue("@Param8", string.Empty);
                    odbcAdap.SelectCommand.CommandTimeout = 0;
                    odbcAdap.Fill(dsResult);

                    // Here the connection is closed right after the fill, before the result is
                    // processed.
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }

                    ViewState["SelsalixAuditLog"] = dsResult;

                    // Enable export button
                    btnExcel.Enabled = true;

                    // The label is cleared so that an earlier grouped result does not remain if
                    // this one builds no tables.
                    lbl_newFormat.Text = "";
                    if (dsResult.Tables.Count > 0)
                    {
                        // A first table with a Message column counts as no records. Otherwise the
                        // table must have Operation and PageName columns, plus the detail columns
                        // read below.
                        if (!dsResult.Tables[0].Columns.Contains("Message"))
                        {
                            DataView view = new DataView(dsResult.Tables[0]);

                            // The distinct Operation and PageName values drive the grouping: each
                            // page-and-operation pair that has rows gets one table.
                            DataTable distinctValuesOperation = view.ToTable(true, "Operation");
                            DataTable distinctValuePageName = view.ToTable(true, "PageName");

                            StringWriter stw = new StringWriter();
                            HtmlTextWriter htextw = new HtmlTextWriter(stw);
                            StringBuilder strHTML = null;
                            strHTML = new StringBuilder();

                            if (distinctValuePageName.Rows.Count > 0)
                            {
                                for (int i = 0; i < distinctValuePageName.Rows.Count; i++)
                                {
                                    // Only the first non-empty table for a page shows the
                                    // page-name row; later ones for the same page get a hidden
                                    // empty cell instead.
                                    bool setpageName = true;
                                    for (int j = 0; j < distinctValuesOperation.Rows.Count; j++)
                                    {
                                        // The filter puts both values inside single quotes, so one
                                        // DataView serves every pair, and ToTable copies only the
                                        // matching rows.
                                        view.RowFilter = "Operation='" + distinctValuesOperation.Rows[j]["Operation"].ToString() + "' And PageName ='" + distinctValuePageName.Rows[i]["PageName"].ToString() + "'";

                                        DataTable myTable = view.ToTable();

                                        if (myTable.Rows.Count > 0)
                                        {
                                            strHTML.Append("<table id='tblNewAudit_" + i + "" + j + "' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");

                                            if (setpageName == true)
                                            {
                                                // Page names, operations and every data cell are
                                                // HTML-encoded before they go into the markup.
                                                strHTML.Append("<tr style='background-color: #F7F9FB;'><td width='50%'>" + Server.HtmlEncode(distinctValuePageName.Rows[i]["PageName"].ToString()) + " </td></tr>");
                                            }
                                            else
                                            {
                                                strHTML.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'><td Style='visibility:hidden'> </td></tr>");
                                            }

                                            strHTML.Append("<tr><td></td ><td> " + Server.HtmlEncode(distinctValuesOperation.Rows[j]["Operation"].ToString()) + " </td ></tr>");

                                            // Fixed captions for the eight detail columns, in the
                                            // order in which the rows below write them.
                                            strHTML.Append("<th> Name </th><th> Date </th><th> Time </th><th> IP Address </th><th> Master Id </th><th> Old Value </th><th> New Value </th><th> Operation Via </th>");

                                            for (int k = 0; k < myTable.Rows.Count; k++)
                                            {
                                                // Convert.ToString turns DBNull into an empty
                                                // string, so null cells render blank.
                                                strHTML.Append("<tr><td width='10%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["Executive"])) + " </td >");
                                                strHTML.Append("<td width='10%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["Date"])) + " </td>");
                                                strHTML.Append("<td width='10%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["Time"])) + " </td>");
                                                strHTML.Append("<td width='10%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["IPAddress"])) + " </td>");
                                                strHTML.Append("<td width='20%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["MasterId"])) + " </td>");
                                                strHTML.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["OldValue"])) + " </td>");
                                                strHTML.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["NewValue"])) + " </td>");
                                                strHTML.Append("<td width='20%'> " + Server.HtmlEncode(Convert.ToString(myTable.Rows[k]["OperationVia"])) + " </td></tr>");
                                            }
                                            strHTML.Append("</table>");

                                            // The builder accumulates every table, so after the
                                            // loops the label holds all of them; each assignment
                                            // inside the loop refreshes it with the growing text.
                                            lbl_newFormat.Text = strHTML.ToString();
                                            setpageName = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The Message-column case shows "No Record Found" and leaves the label
                            // empty.
                            lblErrorMsg.Text = "No Record Found";
                            lbl_newFormat.Text = "";
                        }
                    }

                    // The flag and the div swap put the page in grouped mode, which btnExcel_Click
                    // checks so that it exports the HTML instead of the DataSet. This runs even
                    // when the procedure returned no table.
                    this.ViewState["NewFormat"] = true;
                    Div_NewFormat.Visible = true;
                    Div_dgReport.Visible = false;
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Data Bind Completed.");
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                    return;
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
                return;
            }
        }
        catch (Exception ce)
        {
            // Any failure, including a bad date, is logged without a message to the user.
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", ce.ToString());
        }
    }
}
