/*
 * Serves a web page that queries an "unlinked" report table chosen by the user, for a date range
 * and an optional distributor. The rows are shown in a paged grid and can be written to an HTML,
 * XLS, CSV or fixed-width text file on the server, which the browser then opens in a new window.
 * Page_Load creates the ODBC connection on every request and fills the distributor list on the
 * first one. btSearch_Click stores the result DataSet in Session["DumpReport"], and the paging
 * handlers and btnExcel_Click read it back, so a search has to come before paging or export.
 * ViewState carries the criteria text printed at the top of each export, and a reset or a change
 * of report type clears the stored result.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mail;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Reflection;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Net.NetworkInformation;

public partial class DumpUnlinkedReports : System.Web.UI.Page
{
    /// <summary>
    /// Logger that the catch blocks use to record the failing location and the exception text.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared helper for label captions, filling lists from a query and reading single scalar
    /// values.
    /// </summary>
    GenClass genObj = new GenClass();
    Report Move = new Report();
    /// <summary>
    /// SQL text for the distributor list, rebuilt on each call to FillCombo.
    /// </summary>
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    /// <summary>
    /// Scratch DataSet, holding first the distributor list and later the session report read back
    /// by the export and paging handlers.
    /// </summary>
    DataSet ds = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Result of the latest search; the same object is stored in Session["DumpReport"].
    /// </summary>
    DataSet dsResult = new DataSet();

    string strItemClassification = string.Empty;

    /// <summary>
    /// Runs on every request. The connection has to be created here each time because page fields
    /// do not survive between postbacks, and btSearch_Click and ddlDistributor_SelectedIndexChanged
    /// use odbcConn directly.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session breadcrumbs that record where processing currently is; later steps overwrite
        // ErrorPosition as they complete.
        Session["ErrorLocation"] = "Error in DumpUnlinkedReports.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";

        try
        {
            string myConnectionString;
            myConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(myConnectionString);
            // Both values come from session; a missing key gives null here rather than an
            // exception.
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];
            // Defaults are set only on the first load. On postbacks the controls keep their posted
            // values, and the list keeps its items through view state.
            if (!Page.IsPostBack)
            {
                // Export stays disabled until a search has put data into Session["DumpReport"].
                btnExcel.Enabled = false;
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                dgCenterNav.Visible = false;
                // Both dates start as today in dd-MMM-yyyy form, which btSearch_Click later parses
                // with Convert.ToDateTime.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                FillCombo();
                navigatorSetting(false);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged here; any other exception from this method
            // goes to the page's normal error handling.
            exp.WriteToLog("DumpUnlinkedReports.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Fills the distributor drop-down with distributors whose area lies under one of the areas
    /// mapped to the logged-in user, then adds an "All" entry at the top.
    /// </summary>
    private void FillCombo()
    {
        try
        {
            string loginId = (string)Session["LoginId"];
            // Session["ItemClassificationCriteria"] must be present. A missing key throws a
            // NullReferenceException, which the OdbcException handler below does not catch.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strItemClassification = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            else
            {
                strItemClassification = "";
            }
            // Single quotes in the login id are doubled so the id stays a literal, and a null id
            // becomes an empty string. The derived table lists every area id mapped to that user.
            query = "select distributorid as id,distributor as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (loginId ?? "").Replace("'", "''") + "') as a ";
            // A distributor matches when one of the user's area ids appears anywhere in its
            // AreaParentList entry, so distributors in areas below the user's area are listed too.
            query += "where AreaParentId like ('%' + a.UserAreaId + '%') and pdistributor.AREAID = AreaParentList.Areaid ";
            query += " order by distributor";
            // The helper returns a DataSet whose table is named DistributorMaster, and the binding
            // below reads the table by that name.
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
            ddlDistributor.DataTextField = "ContactPerson";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();
            Session["ErrorPosition"] = "After binding ddlDistributor";
            // Index 0 is the "All" entry, which btSearch_Click treats as no distributor filter.
            // Its text drops the last two characters of the label caption, so "Distributor :"
            // becomes "Distributor"; the caption must therefore be at least two characters long.
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            ds.Dispose();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DumpUnlinkedReports.aspx.cs:In FillCombo() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Validates the dates and builds a parameterized select against the table named by the report
    /// type. It then stores the result in session and binds the first page of the grid.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string distributorValue = string.Empty;
        string distributorId = string.Empty;
        string str = string.Empty;
        string str1 = string.Empty;
        string str2 = string.Empty;
        try
        {
            // Both dates must be filled in; otherwise only a message is shown and nothing is
            // queried.
            if ((txtFromDate.Text.Trim() != "") && (txtToDate.Text.Trim() != ""))
            {
                // Equal dates are accepted. Text that Convert.ToDateTime cannot parse throws and
                // lands in the catch below, which logs it without showing a message.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    if (ddlDistributor.SelectedIndex == 0)
                    {
                        distributorValue = "";
                        // Criteria line for the export header; with the caption from FillCombo's
                        // example it reads "Distributor:All Distributor".
                        ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text;
                    }
                    else
                    {
                        // ODBC uses positional ? markers, so the parameters added below must
                        // follow the order of the markers in the final statement: from date, to
                        // date, then distributor id.
                        distributorValue = " and distributorid=?";
                        distributorId = ddlDistributor.SelectedValue;
                        ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text;
                    }

                    // A typed ERP code overrides the drop-down: the distributor id is looked up by
                    // code and replaces any id chosen above. When no distributor has that code,
                    // the id stays empty and the filter compares against an empty string.
                    if (txtDistERP.Text != "")
                    {
                        string distid = "";
                        // The connection is opened only for this lookup and is closed again before
                        // the main query, which the adapter opens on its own.
                        odbcConn.Open();
                        OdbcCommand cmd = new OdbcCommand("SELECT Distributorid FROM PDistributor WHERE erpcode = ?", odbcConn);
                        cmd.Parameters.AddWithValue("@erpcode", txtDistERP.Text);
                        object result = cmd.ExecuteScalar();

                        if (result != null && result != DBNull.Value)
                        {
                            distid = result.ToString();
                        }
                        odbcConn.Close();
                        distributorValue = " and distributorid=?";
                        distributorId = distid;
                    }


                    OdbcDataAdapter cmdReport = new OdbcDataAdapter();
                    dsResult = new DataSet();
                    string selectStatement = "";


                    // The table name is "unlinked" followed by the selected report item's text, so
                    // an item labelled Sales selects from unlinkedSales. The dates and distributor
                    // id go in as parameters.
                    selectStatement = "select * from unlinked" + rblDumpReport.SelectedItem + " where  voucherdate>=? and voucherdate<=? " + distributorValue + "";

                    cmdReport = new OdbcDataAdapter(selectStatement, odbcConn);
                    // Dates are passed as the entered strings, so their conversion to the type of
                    // voucherdate is left to the driver and the database.
                    cmdReport.SelectCommand.Parameters.AddWithValue("@fromDate", txtFromDate.Text);
                    cmdReport.SelectCommand.Parameters.AddWithValue("@toDate", txtToDate.Text);
                    if (distributorValue != "")
                    {
                        cmdReport.SelectCommand.Parameters.AddWithValue("@distributorId", distributorId);
                    }
                    // A timeout of zero lets the query run without a time limit.
                    cmdReport.SelectCommand.CommandTimeout = 0;
                    // Fill opens the closed connection itself and closes it again when it is done.
                    cmdReport.Fill(dsResult);
                    // Kept in session for the paging handlers and btnExcel_Click, which read it on
                    // later postbacks.
                    Session["DumpReport"] = dsResult;
                    btnExcel.Enabled = true;
                    // IsDirectExport starts out false on each request, and while it is false the
                    // result is shown in the grid.
                    if (!IsDirectExport)
                    {
                        // Paging restarts at the first page, so a page index left from an earlier,
                        // longer result cannot point past the new data.
                        dgReport.CurrentPageIndex = 0;
                        dgReport.DataSource = dsResult;
                        dgReport.DataBind();
                        // The navigation controls are shown only when the bound page has rows.
                        if (dgReport.Items.Count > 0)
                        {
                            navigatorSetting(true);
                        }
                    }
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }

        }
        catch (Exception ex)
        {
            // Any failure here, including date parsing and database errors, is logged without a
            // message to the user.
            exp.WriteToLog("DumpUnlinkedReports.aspx.cs :btnSearch_Click()", ex.ToString());
        }

    }

    /// <summary>
    /// Returns the form to its first-load state and drops the stored result, so paging or export
    /// afterwards finds no data in session.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["DumpReport"] = null;
        // Setting index 0 requires both lists to hold at least one item.
        rblDumpReport.SelectedIndex = 0;
        ddlDistributor.SelectedIndex = 0;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        dgReport.DataSource = null;
        dgReport.DataBind();
        navigatorSetting(false);
        IsDirectExport = false;
        txtDistERP.Text = "";
        lblErrorMsg.Text = "";
    }

    /// <summary>
    /// Writes the stored search result to a file in the format picked in cmbFormat, named after the
    /// user, the report and the current time. It then registers a script that opens the file in a
    /// new window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string reportCriteria = string.Empty;
            // May be null; in the text formats a null value writes an empty line.
            reportCriteria = (string)ViewState["ReportCriteria"];
            string ExcelFilename = string.Empty;
            string strHeader = string.Empty;
            string ExportType = string.Empty;
            string strData = string.Empty;
            string str = string.Empty;


            // Format indexes 0 to 3 map to html, xls, csv and txt. Any other index leaves the
            // extension empty, and none of the branches below writes a body.
            if (cmbFormat.SelectedIndex == 0)
            {
                ExportType = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                ExportType = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                ExportType = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ExportType = "txt";
            }

            // When ViewState["dumpReportAs"] holds "4", the result is treated as a combined dump
            // with several tables, and the file name and title leave out the report type.
            if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
            {
                // The name is the session user name, then "_UnlinkedDumpReport_", the time in
                // yyyyMMMddhhmmss form and the extension; hh is the 12-hour clock.
                ExcelFilename = (string)Session["UserName"] + "_UnlinkedDumpReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExportType;
                strHeader = "Unlinked Dump Report";
            }
            else
            {
                ExcelFilename = (string)Session["UserName"] + "_Unlinked" + rblDumpReport.SelectedItem.Text + "DumpReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExportType;
                strHeader = "Unlinked" + rblDumpReport.SelectedItem.Text + " Dump Report";
            }

            string strFilePath = string.Empty;
            // MapPath resolves the bare file name against the page's folder, which lets the script
            // at the end open the file by the same relative name.
            strFilePath = Server.MapPath(ExcelFilename);
            // Any older file with the same name is removed first, because the HTML branch appends
            // to the file instead of overwriting it.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }




            // HTML and XLS share the same HTML table text; XLS differs only in its extension and
            // the optional conversion afterwards.
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter stringWrite = new StringWriter();
                System.Web.UI.HtmlTextWriter sw = new HtmlTextWriter(stringWrite);

                // Passing both flags as true selects ExportDump's header-cleanup and total-row
                // formatting paths.
                strData = ExportDump((string)Session["CompName"], strHeader, "", "", reportCriteria, (DataSet)Session["DumpReport"], true, true);

                StreamWriter sw1 = File.AppendText(strFilePath);
                sw1.WriteLine(strData);
                sw1.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as
                    // "True" or "False". When it is false, the .xls file keeps its HTML content.
                    if (Convert.ToBoolean(Session["IsExcel"].ToString()))
                    {
                        genObj.SaveAsExcel(strFilePath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // CSV layout: the title and four criteria lines, then for each table a blank line,
                // a comma-separated header row and one quoted line per data row.
                ds = (DataSet)Session["DumpReport"];
                StreamWriter sw = new StreamWriter(strFilePath, false);

                str = "";
                str = strHeader;
                sw.Write(str);
                sw.Write(sw.NewLine);
                // Writing a null string writes nothing, so a missing criterion still leaves an
                // empty line that keeps the header block the same height.
                str = (string)ViewState["distributorCriteriaValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);
                str = (string)ViewState["divisionCriteriaValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);

                str = (string)ViewState["whereClauseValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);

                str = (string)ViewState["ReportCriteria"];
                sw.Write(str);
                sw.Write(sw.NewLine);



                for (int j = 0; j < ds.Tables.Count; j++)
                {


                    // In combined mode each table gets a section title by position: table 0 is
                    // Sales, table 2 is Adjustment and every other index is Purchase. A blank line
                    // precedes every title except the first.
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {

                        if (j == 0)
                        {
                            str = "Sales Dump";
                        }
                        else if (j == 2)
                        {
                            sw.Write(sw.NewLine);
                            str = "Adjustment Dump";
                        }
                        else
                        {
                            sw.Write(sw.NewLine);
                            str = "Purchase Dump";
                        }

                        sw.Write(str);
                        sw.Write(sw.NewLine);
                    }


                    sw.Write(sw.NewLine);
                    //writing out column headers:
                    str = "";
                    for (int i = 0; i < ds.Tables[j].Columns.Count; i++)
                    {
                        str += ds.Tables[j].Columns[i].ColumnName + ",";
                    }
                    if (str.Length > 0)
                    {
                        // Drops the trailing comma; a table with no columns writes no header line.
                        str = str.Substring(0, str.Length - 1);
                        sw.Write(str);
                        sw.Write(sw.NewLine);
                    }

                    // writing out data rows:
                    foreach (DataRow dr in ds.Tables[j].Rows)
                    {
                        str = "";
                        for (int i = 0; i < ds.Tables[j].Columns.Count; i++)
                        {
                            // Every value is wrapped in double quotes, so 12.5 and ABC become
                            // "12.5","ABC", and DBNull is written as "".
                            str += "" + "\"" + dr[i].ToString() + "\"" + ",";
                        }
                        if (str.Length > 0)
                        {
                            str = str.Substring(0, str.Length - 1);//to remove "," at the end
                            sw.Write(str);
                            sw.Write(sw.NewLine);
                        }
                    }
                }
                sw.Close();

            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // Fixed-width text uses the same criteria lines and section titles as CSV, then
                // writes each table as columns padded to a common width.
                ds = (DataSet)Session["DumpReport"];

                StreamWriter sw = new StreamWriter(strFilePath, false);

                str = "";
                str = strHeader;
                sw.Write(str);
                sw.Write(sw.NewLine);
                str = (string)ViewState["distributorCriteriaValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);
                str = (string)ViewState["divisionCriteriaValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);
                str = (string)ViewState["whereClauseValue"];
                sw.Write(str);
                sw.Write(sw.NewLine);

                str = (string)ViewState["ReportCriteria"];
                sw.Write(str);
                sw.Write(sw.NewLine);

                sw.Write(sw.NewLine);

                for (int j = 0; j < ds.Tables.Count; j++)
                {
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {

                        if (j == 0)
                        {
                            str = "Sales Dump";
                        }
                        else if (j == 2)
                        {
                            sw.Write(sw.NewLine);
                            str = "Adjustment Dump";
                        }
                        else
                        {
                            sw.Write(sw.NewLine);
                            str = "Purchase Dump";
                        }

                        sw.Write(str);
                        sw.Write(sw.NewLine);
                    }
                    DataTable dt = ds.Tables[j];

                    // figure out column widths
                    int[] widths = new int[dt.Columns.Count];

                    // Each width is the longest of the column name and the text of every non-null
                    // value, so a column "Qty" holding 5 and 1200 gets width 4.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        widths[i] = dt.Columns[i].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!row.IsNull(i))
                            {
                                int len = row[i].ToString().Length;
                                if (len > widths[i])
                                    widths[i] = len;
                            }
                        }
                    }

                    // write column headers
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Two extra spaces separate the columns, so that "Qty" column is written 6
                        // characters wide for both its header and its values.
                        sw.Write(dt.Columns[i].ColumnName.PadRight(widths[i] + 2));
                    }

                    sw.WriteLine();

                    foreach (DataRow row in dt.Rows)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (!row.IsNull(i))
                            {
                                sw.Write(row[i].ToString().PadRight(widths[i] + 2));
                            }
                            else
                            {
                                // Null cells are written as spaces of the full width, so later
                                // columns stay aligned.
                                sw.Write(new string(' ', widths[i] + 2));
                            }

                        }
                        sw.WriteLine();
                    }
                }

                sw.Close();
            }
            // The script opens the generated file by its relative name in a fixed-size window that
            // has toolbars and scrollbars.
            string str3 = "<script language=JavaScript>window.open('" + ExcelFilename + "','DumpUnlinkedReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key check keeps the script from being added twice in one request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str3);
            }
        }
        catch (Exception ex)
        {
            // Any export failure is logged and shown to the user as a generic message; no window
            // is opened.
            exp.WriteToLog("DumpUnlinkedReports.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }


    }

    /// <summary>
    /// A result from the previous report type no longer matches the selection, so the stored data,
    /// the grid and the navigation are cleared.
    /// </summary>
    protected void rblDumpReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["DumpReport"] = null;
        dgReport.DataSource = null;
        dgReport.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Shows or hides the three paging controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Moves the grid to the page index carried in the command argument, which must be a boxed int.
    /// It rebinds from the session copy because the grid keeps no data source across postbacks, so
    /// Session["DumpReport"] must still hold a result or ds.Tables throws.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        // Column count of the first table, kept in session under ColNo.
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Does the same as dgLeftNav_Command; each navigation control has its own handler, but the
    /// three share this behaviour.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Performs the same rebinding as the other two navigation handlers.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Converts the file at strFilePath in place through Excel automation. The file is opened, its
    /// sheet named "Data" is made visible, and the workbook is saved over the same path in
    /// xlWorkbookNormal format before Excel quits.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        // Missing.Value fills each optional COM argument that the call does not set.
        object missing = System.Reflection.Missing.Value;
        Excel.ApplicationClass ExcelApp = new Excel.ApplicationClass();
        ExcelApp.SheetsInNewWorkbook = 1;
        Excel.Workbook ExcelBook = ExcelApp.Workbooks.Open(strFilePath, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
        // Alerts are switched off during the save so that overwriting the existing file does not
        // prompt.
        ExcelApp.DisplayAlerts = false;


        // The workbook must contain a sheet named "Data"; otherwise this lookup fails and the
        // method throws before saving.
        Excel.Worksheet objSheet = (Excel.Worksheet)ExcelBook.Sheets["Data"];
        objSheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;
        ExcelBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value,
            Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
            Excel.XlSaveConflictResolution.xlLocalSessionChanges, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);
        ExcelApp.DisplayAlerts = true;
        ExcelBook.Close(true, strFilePath, Missing.Value);
        ExcelApp.Workbooks.Close();
        ExcelApp.Quit();
    }

    /// <summary>
    /// Turns a filter's control name and id into "id:name" text by looking the name up in the table
    /// that matches the control. Control names it does not recognise give an empty string.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string Name = string.Empty;
        string IdToBeConcatenated = string.Empty;
        string sSQL = string.Empty;
        string retVal = string.Empty;
        try
        {
            // Most ids are left-padded with zeros to 15 characters before comparing, so "42"
            // becomes "000000000000042". Codes, aliases, UOM, surgeon, route, year and month
            // values are used as given, and DAY is padded to 2 characters.
            if (ControlName == "AREA")
            {
                sSQL = "select name from subgroupmaster where Id ='" + ControlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                sSQL = "select distinct Area from pdistributor where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                sSQL = "select distinct Area from pcustomer where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                sSQL = "select distinct Branch from pcustomer where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "FIRMNAME")
            {
                sSQL = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                sSQL = "select distinct PARTY from pcustomer where CustomerId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                sSQL = "select distinct Branch from pdistributor where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR")
            {
                sSQL = "select distributor from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                sSQL = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                sSQL = "select distinct DistributorGroup from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                sSQL = "select item from pitem where ItemId ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                sSQL = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                sSQL = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                sSQL = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {

                sSQL = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + ControlValue.PadLeft(15, '0') + "')";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                sSQL = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + ControlValue.PadLeft(15, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                sSQL = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                sSQL = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                sSQL = "select distinct [year] from pdate where year ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                sSQL = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";
                IdToBeConcatenated = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                sSQL = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";
                IdToBeConcatenated = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // Remaining names are tried against fixed lists and then against level names read
                // from the database. Each later match replaces sSQL, so an area-level match wins
                // over an item-level one.
                if (
                    ControlName == "FLAVOUR" ||
                    ControlName == "ITEMGROUP" ||
                    ControlName == "BRAND" ||
                    ControlName == "ITEMTYPE" ||
                    ControlName == "ITEMCLASS" ||
                    ControlName == "ITEMSIZE" ||
                    ControlName == "DIVISION")
                {
                    // The column and id-column names come from the control name, so BRAND reads
                    // Pitem.BRAND by BRANDId.
                    sSQL = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    IdToBeConcatenated = ControlValue.PadLeft(15, '0');
                }
                if (
                    ControlName == "CUSTOMERCLASS" ||
                    ControlName == "CUSTOMERCLASS2" ||
                    ControlName == "CUSTOMERGROUP" ||
                    ControlName == "LICENCETYPE" ||
                    ControlName == "OCTROIZONE" ||
                    ControlName == "BRANCH" ||
                    ControlName == "CUSTOMERSUBSEGMENT" ||
                    ControlName == "CUSTOMERSEGMENT")
                {
                    sSQL = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    IdToBeConcatenated = ControlValue.PadLeft(15, '0');
                }
                string ItemLevels;
                // FOR XML PATH('') joins every level name except ITEM into one comma-terminated
                // string, which SUBSTRING then cuts to a bounded length.
                ItemLevels = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (ItemLevels != "")
                {
                    // Removes the trailing comma and uppercases the list so it compares with the
                    // upper-case control names; "Zone,Region," becomes "ZONE,REGION".
                    ItemLevels = ItemLevels.Substring(0, ItemLevels.Length - 1).ToUpper();
                    // The initial size does not matter, because Split returns a new array.
                    string[] arrItemLevelNames = new string[2];
                    arrItemLevelNames = ItemLevels.Split(',');
                    if (Array.IndexOf(arrItemLevelNames, ControlName) >= 0)
                    {
                        sSQL = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        IdToBeConcatenated = ControlValue.PadLeft(15, '0');
                    }
                }

                string AreaLevels;
                AreaLevels = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (AreaLevels != "")
                {
                    AreaLevels = AreaLevels.Substring(0, AreaLevels.Length - 1).ToUpper();
                    string[] arrAreaLevelNames = new string[2];
                    arrAreaLevelNames = AreaLevels.Split(',');
                    if (Array.IndexOf(arrAreaLevelNames, ControlName) >= 0)
                    {
                        sSQL = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        IdToBeConcatenated = ControlValue.PadLeft(15, '0');
                    }
                }
            }
            // With no match sSQL stays empty, no query runs and the method returns an empty
            // string.
            if (sSQL.Trim() != "")
            {
                Name = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sSQL.Trim());
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DumpUnlinkedReports page, FindNameById function", ex.Message);
            // The error is logged with its message only and then rethrown to the caller.
            throw;
        }

        // The id is prefixed only when a name was found: DISTRIBUTOR with "42" and the name "ABC"
        // gives "000000000000042:ABC".
        if (Name != "")
        {
            Name = IdToBeConcatenated + ":" + Name;
        }
        return Name;

    }

    /// <summary>
    /// Builds the export as HTML. An outer layout table holds the title and criteria rows, spanning
    /// the first table's column count; then each table gets an optional section title and a
    /// bordered table with a header row and one row per data row.
    /// </summary>
    public string ExportDump(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Loads the style fields from session first, because the strings built below read them.
        fetchExcelCss();

        StringBuilder sbf = null;

        CName = "";

        string strColumn = "";
        string str1 = "";
        Session["ErrorLocation"] = "Export Class, Export To Text Function";
        Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        StringWriter oWriter = new StringWriter();
        System.Web.UI.HtmlTextWriter htwriter = new HtmlTextWriter(oWriter);


        try
        {
            sbf = new StringBuilder();
            Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The first table must exist, since its column count sets the colspan of every
            // criteria row. An empty DataSet throws here, and the exception reaches the caller
            // because only ODBC errors are caught.
            sbf.Append("<table style=" + excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
            sbf.Append("</TD></tr>");
            sbf.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle + ">" + HttpUtility.HtmlEncode((string)ViewState["distributorCriteriaValue"]));
            sbf.Append("</TD></tr>");
            sbf.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle + ">" + (string)ViewState["divisionCriteriaValue"]); ;
            sbf.Append("</TD></tr>");
            sbf.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle + ">" + (string)ViewState["whereClauseValue"]); ;
            sbf.Append("</TD></tr>");

            // The criteria cell is left open. When isColumnHeader is true, the first pass of the
            // loop closes it with "</TD></tr>" before the section title or the data table begins.
            sbf.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle + ">" + Criteria);

            for (int iCount = 0; iCount < oDS.Tables.Count; iCount++)
            {
                int colCount = oDS.Tables[iCount].Columns.Count;
                if (isColumnHeader)
                {

                    // Combined dumps label tables by position, as the CSV and text exports do: 0
                    // is Sales, 2 is Adjustment and the others are Purchase. Two empty rows come
                    // before each later title.
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {
                        sbf.Append("</TD></tr>");
                        if (iCount == 0)
                        {
                            sbf.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader + ">" + "Sales Dump");
                        }
                        else if (iCount == 2)
                        {
                            sbf.Append("<tr><TD colspan=" + colCount + " " + "");
                            sbf.Append("</TD></tr>");
                            sbf.Append("<tr><TD colspan=" + colCount + " " + "");
                            sbf.Append("</TD></tr>");
                            sbf.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader + ">" + "Adjustment Dump");
                        }
                        else
                        {
                            sbf.Append("<tr><TD colspan=" + colCount + " " + "");
                            sbf.Append("</TD></tr>");
                            sbf.Append("<tr><TD colspan=" + colCount + " " + "");
                            sbf.Append("</TD></tr>");
                            sbf.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader + ">" + "Purchase Dump");
                        }
                    }
                    sbf.Append("</TD></tr>");
                    // Ends the layout table and starts the bordered table that holds the column
                    // headers and the data.
                    sbf.Append("</table><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sbf.Append("<tr style=" + excelHeader + ">");

                    for (int i = 0; i <= oDS.Tables[iCount].Columns.Count - 1; i++)
                    {
                        strColumn = oDS.Tables[iCount].Columns[i].ColumnName.ToString();
                        int pos = 0;
                        CLImport.TestMailImport tmi = new CLImport.TestMailImport();
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                str1 = strColumn;
                                int nextpos = 0;
                                // In header names holding ":{", each span from ":{" to the first
                                // "}" is replaced by "-", a leading "-" is dropped and all
                                // remaining colons are removed. So "Sales:{12}Qty" becomes
                                // "Sales-Qty" and ":{1}Qty" becomes "Qty".
                                if (str1.IndexOf(":{") >= 0)
                                {
                                    string DatastrCopy = "";
                                    while (str1.IndexOf(":{") >= 0)
                                    {
                                        pos = str1.IndexOf("}");
                                        nextpos = str1.IndexOf(":{");
                                        DatastrCopy = str1.Substring(nextpos, pos + 1 - nextpos);
                                        str1 = str1.Replace(DatastrCopy, "-");
                                        if (str1.IndexOf("-") == 0)
                                        {
                                            pos = str1.IndexOf("-");
                                            DatastrCopy = str1.Substring(pos + 1);
                                            str1 = DatastrCopy;
                                        }
                                    }
                                    while (str1.IndexOf(":") >= 0)
                                    {
                                        DatastrCopy = str1.Substring(str1.IndexOf(":"), 1);
                                        DatastrCopy = str1.Replace(DatastrCopy, "");
                                        str1 = DatastrCopy;
                                    }
                                    sbf.Append("<td> " + HttpUtility.HtmlEncode(str1) + " </td>");
                                }
                                else if (str1.ToString().Contains("}"))
                                {
                                    string str1copy = str1.Substring(str1.IndexOf('}'), str1.Length - str1.IndexOf('}'));
                                    sbf.Append("<td> " + HttpUtility.HtmlEncode(str1copy.ToString().Replace("}", "").Replace("{", "")) + " </td>");

                                }
                                else
                                {
                                    sbf.Append("<td> " + HttpUtility.HtmlEncode(str1.ToString()) + " </td>");
                                }
                            }
                        }
                        // Without serial numbers, a column named SL gets no header cell, and the
                        // data cells below skip it in the same way.
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true)
                            {
                                if (oDS.Tables[iCount].Columns[i].ColumnName != "SL")
                                {
                                    sbf.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[iCount].Columns[i].ColumnName.ToString()) + " </td>");
                                }
                            }
                        }
                       
                    }
                    sbf.Append("</tr>");
                }
                
                for (Int32 j1 = 0; j1 <= oDS.Tables[iCount].Rows.Count - 1; j1++)
                {
                    // In the branches without headers, once a cell reads GRANDTOTAL or
                    // AVAILABILITY, the rest of that row is skipped.
                    bool isGTotal = false;
                    sbf.Append("<tr style = " + excelTD + ">");
                    for (int k1 = 0; k1 <= oDS.Tables[iCount].Columns.Count - 1; k1++)
                    {
                        if (isGTotal == false)
                        {

                            // istext is true when the value parses as a number through IsNumeric.
                            bool istext = IsNumeric(oDS.Tables[iCount].Rows[j1][k1].ToString());
                            string SubTotal = "";
                            // For sales summaries, the column named in Session["SalesSubTotal"]
                            // marks subtotal rows; when that setting is present, the column must
                            // exist in the table.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string SalesSubTotalControlName = (string)Session["SalesSubTotal"];
                                if (SalesSubTotalControlName == null || SalesSubTotalControlName == "")
                                {
                                    SubTotal = "";
                                }
                                else
                                {
                                    SubTotal = oDS.Tables[iCount].Rows[j1][SalesSubTotalControlName].ToString();
                                }
                            }
                            // The second column marks total rows, so each table needs at least two
                            // columns; fewer columns throw out of this method.
                            string GList = oDS.Tables[iCount].Rows[j1][1].ToString();


                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // Total rows use the excelTotal style. Decimal values keep it
                                    // as is; whole numbers have the two-decimal number format
                                    // removed so 12 is not shown as 12.00; and text switches from
                                    // right to left alignment.
                                    if (SubTotal == "SUBTOTAL" || GList == "SUBTOTAL" || GList == "GRANDTOTAL")
                                    {
                                        if (istext == true)
                                        {
                                            if (oDS.Tables[iCount].Rows[j1][k1].ToString().Contains("."))
                                                sbf.Append("<td style=" + excelTotal + ">" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                            else
                                                sbf.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "") + ">" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            sbf.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        if (istext == true)
                                        {
                                            if (oDS.Tables[iCount].Rows[j1][k1].ToString().Contains("."))
                                                sbf.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                            else
                                                sbf.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            // Text whose first colon sits at index 14 or 15 is
                                            // written whole. Text with a colon elsewhere that
                                            // contains ":{" is written from after its first colon,
                                            // so "A:{B}" becomes "{B}".
                                            if (oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf(":") != 14 &&
                                                    oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf(":") != 15)
                                                {
                                                    if (oDS.Tables[iCount].Rows[j1][k1].ToString().Contains(":{") == false)
                                                    {
                                                        sbf.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString().ToString()) + "</td>");
                                                    }
                                                    else
                                                        sbf.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString().Substring(oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf(":") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    sbf.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString().ToString()) + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf("}") >= 0)
                                            {
                                                sbf.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString().Substring(oDS.Tables[iCount].Rows[j1][k1].ToString().IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                sbf.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString().ToString()) + "</td>");
                                            }
                                        }
                                    }
                                }

                            }
                            if (isSrno == true && isColumnHeader == false)
                            {
                                if (oDS.Tables[iCount].Columns[k1].ColumnName != "GRANDTOTAL")
                                {
                                    string ctrlName = oDS.Tables[iCount].Rows[j1][k1].ToString();
                                    if (ctrlName == "GRANDTOTAL" || ctrlName == "AVAILABILITY")
                                    {
                                        isGTotal = true;
                                    }
                                    else
                                    {
                                        sbf.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (oDS.Tables[iCount].Columns[k1].ColumnName != "SL")
                                    {
                                        sbf.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (isSrno == false && isColumnHeader == false)
                            {
                                if (oDS.Tables[iCount].Columns[k1].ColumnName != "SL" && oDS.Tables[iCount].Columns[k1].ColumnName != "GRANDTOTAL")
                                {
                                    string ctrlName = oDS.Tables[iCount].Rows[j1][k1].ToString();
                                    if (ctrlName == "GRANDTOTAL" || ctrlName == "AVAILABILITY")
                                    {
                                        isGTotal = true;
                                    }
                                    else
                                    {
                                        sbf.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iCount].Rows[j1][k1].ToString()) + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    sbf.Append("</tr>");
                }

                
            }
            
            
            
            sbf.Append("</table>");

            Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DumpUnlinkedReports.aspx.cs:ExportDump Function", ex.ToString());
        }
        // Returns the HTML collected so far; after a caught ODBC error this is the partial text.
        return sbf.ToString();
    }

    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double in the current
    /// culture. "12" and "12.5" count as numeric, while "ABC" and "" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNumber;
        // Variable to collect the Return value of the TryParse method.
        int result;
        // Define the out parameter and use it to store the numeric result, 
        // if the conversion succeeds.
        isNumber = int.TryParse(NDays, out result);
        if (isNumber == false)
        {
            double result1;
            isNumber = double.TryParse(NDays, out result1);
        }
        return isNumber;
    }

    /// <summary>
    /// Wraps each session style string in double quotes for use as a style attribute value; a
    /// missing session entry gives an empty quoted value.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)Session["excelTable"] + "\"";
    }
    /// <summary>
    /// Column count of the first table, set by the paging handlers.
    /// </summary>
    int Colno;
    /// <summary>
    /// Created anew in Page_Load on every request.
    /// </summary>
    OdbcConnection odbcConn;
    bool IsDirectExport = false;
    bool IsExcelUpload = false;

    /// <summary>
    /// Quoted style attribute values filled by fetchExcelCss; they stay null until it runs.
    /// </summary>
    string excelHeader = null;
    string excelTitle = null;
    string excelTD = null;
    string excelTotal = null;
    string excelMainHeader = null;
    string excelTable = null;
    /// <summary>
    /// Clears the grid and copies the selected distributor's ERP code into txtDistERP.
    /// btSearch_Click then resolves that code back to a distributor id before querying.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReport.DataSource = null;
        dgReport.DataBind();
        string DistCode;
        DistCode = "";

        odbcConn.Open();
        // For the "All" entry, the value looked up is the entry's own text, because it was
        // inserted without a separate value.
        if (ddlDistributor.SelectedIndex >= 0)
        {

            OdbcCommand cmd = new OdbcCommand("SELECT ERPCode FROM PDistributor WHERE DISTRIBUTORID = ?", odbcConn);
            cmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedValue.ToString());
            object result = cmd.ExecuteScalar();

            if (result != null && result != DBNull.Value)
            {
                DistCode = result.ToString();
            }
            // If the box ends up empty, btSearch_Click skips the ERP lookup and uses the drop-down
            // choice.
            txtDistERP.Text = DistCode;
        }
        else
        {
            txtDistERP.Text = "";

        }
        odbcConn.Close();
    }
}
