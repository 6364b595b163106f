/*
 * Looks up customer link suggestions through a stored procedure for a date range and an optional
 * distributor, shows them as an HTML table and can export that table to a file. Page_Load fills
 * default dates from a SETTINGS row. btnGo_Click runs the procedure and keeps the whole DataSet,
 * plus an empty clone of its first table, in Session. btnExportToExcel_Click renders the stored
 * DataSet again through CreateExportString. The static page methods CustomerLogDetails and
 * LinkedCustomerVerify work on the same Session entries, so a Go search must run before they or
 * the export can find any data.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// A new page instance is built for each request, so the string fields below start empty every
/// time. State that has to survive between requests is kept in Session and ViewState.
/// </summary>
public class CustomerLinkAuto : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected TextBox txtDistributorName;
    protected AjaxControlToolkit.AutoCompleteExtender aceDistributor;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected HiddenField hdfDistributorid;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedFrom;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedTo;
    protected Button btnGo;
    protected ImageButton ImageButton1;
    protected Label lblErrorMsg;
    protected Label lblTable;
    protected Label Label1;
    protected Button btnVerify;
    protected System.Web.UI.HtmlControls.HtmlForm frmCustLinkAuto;

    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Page_Load and btnGo_Click each assign a fresh connection here before using it, so nothing
    /// carries over from one request to the next.
    /// </summary>
    OdbcConnection conn;
    string strUserId = string.Empty;

    string strExportExcel = string.Empty;
    string strQuery = string.Empty;
    string strExecStatement = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Readable summary of the chosen filters. btnGo_Click builds it and saves it in ViewState so
    /// the export can print the same text.
    /// </summary>
    string strCriteria = string.Empty;
    string connectionString = string.Empty;
    string strzylemPartyColor = string.Empty;
    /// <summary>
    /// Defaults to false, so the on-screen table from btnGo_Click has no timestamp or criteria row.
    /// Only btnExportToExcel_Click sets it to true before rendering.
    /// </summary>
    bool IsHeader;
    /// <summary>
    /// Set true by btnGo_Click and copied into Session["checkFirsttime"]. CreateCustLogDetails
    /// reads the Session copy, not this field.
    /// </summary>
    bool checkFirsttime;

    //**************Page Load Event*****************
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postback or not, although only the first-load branch below uses
        // it.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        System.DateTime currentDate = System.DateTime.Now;
        // Text in dd-MMM-yyyy form. Its Substring(3, 8) drops the day and hyphen and keeps the
        // eight characters "MMM-yyyy".
        String CDayMonFull = currentDate.ToString("dd-MMM-yyyy");

        // This local hides the strToDate field of the same name, so the field stays empty here.
        string strToDate = System.DateTime.Now.ToString("dd-MMM-yyyy");

        // Defaults are set only on the first load, so a postback keeps the dates the user typed.
        if (!Page.IsPostBack)
        {
            // Throws when the session has no UserId, and Page_Load has no catch.
            strUserId = Session["UserId"].ToString();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LastNDaysOfCustomerAutoLink'", conn);
            object value = cmd.ExecuteScalar();

            // ExecuteScalar returns null when no row matches and DBNull when NAME is NULL. In both
            // cases the month-to-date range below is used instead.
            if (value != null && value != DBNull.Value)
            {
                // The trimmed text must parse as an int, or int.Parse throws out of Page_Load. The
                // same number is kept in Session["NDays"].
                getLastNDays(int.Parse(value.ToString().Trim()));
                Session["NDays"] = int.Parse(value.ToString().Trim());
            }
            else
            {
                // From becomes day 01 of the current month and To becomes today, which gives a
                // month-to-date range.
                txtFromDate.Text = "01-" + CDayMonFull.Substring(3, 8);
                txtToDate.Text = strToDate;
            }

            //Highlighter colour for the linked party
            OdbcCommand cmdzylem = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'selsalixPartyColor'", conn);
            // A missing or NULL setting leaves Session["selsalixPartyColor"] unset.
            // CreateCustLogDetails then skips reading it.
            object zylemvalue = cmdzylem.ExecuteScalar();

            if (zylemvalue != null && zylemvalue != DBNull.Value)
            {
                strzylemPartyColor = string.Empty;
                strzylemPartyColor = zylemvalue.ToString().Trim();
                Session["selsalixPartyColor"] = strzylemPartyColor;
            }

            // ExecuteScalar does not close the connection, so it is closed here once both settings
            // have been read.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            // These stay hidden until a search returns rows. btnGo_Click then shows btnVerify
            // only.
            btnVerify.Visible = false;
            ImageButton1.Visible = false;
            aceDistributor.ContextKey = "";
        }
    }

    //**************Button Go Click Event*****************
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Only holds the empty clone of the first result table.
        DataTable dtOneToOneLinkCust = new DataTable();
        try
        {

            // Sent as the first procedure parameter. A missing session value throws, and the catch
            // below logs it.
            strUserId = Session["UserId"].ToString();
           
            lblErrorMsg.Text = string.Empty;
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            lblTable.Text = string.Empty;



            // The typed name and the hidden id must both be non-empty. Otherwise the id sent to
            // the procedure is forced to "0" and the criteria text says All.
            if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
            {
                strCriteria = strCriteria + "Distributor Name:" + txtDistributorName.Text + ", ";
            }
            else
            {
                strCriteria = strCriteria + "Distributor Name: All, ";
                hdfDistributorid.Value = "0";
            }




            // A missing date sets lblErrorMsg. When both dates are missing, the To message
            // replaces the From message. In either case the query is skipped.
            if (!string.IsNullOrEmpty(strFromDate))
            {
                strCriteria = strCriteria + " From Date: " + strFromDate + ", ";
            }
            else
            {
                lblErrorMsg.Text = "From date is required " + "\r\n";
            }

            if (!string.IsNullOrEmpty(strToDate))
            {
                strCriteria = strCriteria + "To Date: " + strToDate;
            }
            else
            {
                lblErrorMsg.Text = "To date is required ";
            }

            

            if (string.IsNullOrEmpty(lblErrorMsg.Text))
            {
                // The four ? markers are ODBC positional parameters, so they bind in the order of
                // the AddWithValue calls; the @ names play no part in binding. quoted_identifier
                // off is set in the same batch before the procedure runs.
                strExecStatement = "set quoted_identifier off exec prRetailerLinkingSuggestion ?,?,?,?";

                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                DataSet _ds = new DataSet();
                OdbcDataAdapter sda = new OdbcDataAdapter(strExecStatement, conn);
                // A timeout of 0 means no limit, so the request waits as long as the procedure
                // takes.
                sda.SelectCommand.CommandTimeout = 0;
                sda.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                sda.SelectCommand.Parameters.AddWithValue("@DistributorId", hdfDistributorid.Value);
                sda.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                sda.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);

                //select all
                sda.Fill(_ds);
                // If the procedure returns no result set, Tables[0] throws and the catch logs it.
                // When the table has no rows, btnVerify keeps whatever visibility it had.
                if (_ds.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }
                else if (_ds != null)
                {
                    if (_ds.Tables.Count > 0 && _ds.Tables[0].Rows.Count > 0)
                    {
                        // Tells CreateCustLogDetails that the next selection it records is the
                        // first since this search, so it appends without deleting first.
                        checkFirsttime = true;
                        Session["checkFirsttime"] = checkFirsttime;
                        // Clone copies the columns but no rows. This empty table, with the first
                        // result set's layout, collects the selected link rows.
                        dtOneToOneLinkCust = _ds.Tables[0].Clone();
                        Session["dtOneToOneLinkCust"] = dtOneToOneLinkCust;
                        // IsHeader is still false here, so the HTML holds only the tables from
                        // index 1 on, without the timestamp or criteria lines.
                        strExportExcel = CreateExportString("Auto Customer link", "", strCriteria, _ds, true, true);
                        lblTable.Text = strExportExcel;
                        // This is the only place where btnVerify is made visible.
                        btnVerify.Visible = true;
                    }
                    else
                    {
                        btnVerify.Visible = false;
                        lblErrorMsg.Text = "Error While Generating Report";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Error While Generating Report";
                }

                // Stored even when no rows came back, which replaces the previous search. The
                // export and CustomerLogDetails read it from here.
                Session["dsCustomerLinkAuto"] = _ds;
                // Kept in ViewState so the export postback can reuse this text.
                ViewState["Criteria"] = strCriteria;

            }
            

        }
        catch (Exception error)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("CustomerLinkAuto : btnGo_Click", (error.InnerException ?? error).Message);
        }
        finally
        {
            // Fill normally leaves the connection closed. This close covers the case where it is
            // still open.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    //**************Button ExportToExcel Click Event*****************

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string sESCReplacedString = string.Empty;
        string strExportExcelPath = string.Empty;
        string fileExtension = string.Empty;
        string reportExportString = string.Empty;
        DataSet DSFromHomePage = null;
        try
        {
            // This is null if Go never ran on this page, and the criteria row then shows nothing.
            strCriteria = (string)this.ViewState["Criteria"];
            fileExtension = "xls";           

            // Set by btnGo_Click. Without a prior search no file is written and no script is
            // registered.
            DSFromHomePage = (DataSet)Session["dsCustomerLinkAuto"];
            if (DSFromHomePage != null)
            {
                //Below Code Create XLS file for DSFromHomePage 
                string FileAvailable = string.Empty;
                // The file name is the user name, a fixed tag, a timestamp to the second with a
                // three-letter month and a 12-hour hh, plus .xls. The path is relative, so MapPath
                // places the file beside the page, and the browser later opens it through the same
                // relative URL.
                strExportExcelPath = Session["UserName"] + "_AutoCustomerLink_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;

                string ExcelFileName = strExportExcelPath;
                FileAvailable = "";
                FileAvailable = Server.MapPath(ExcelFileName);
                // AppendText would add to an existing file with this name, so any such file is
                // deleted first.
                if (System.IO.File.Exists(FileAvailable))
                {
                    System.IO.File.Delete(FileAvailable);
                }
                StringWriter sw = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sw);
                // Turns on the timestamp and criteria rows for the exported copy only.
                IsHeader = true;

                if (DSFromHomePage.Tables.Count > 0)
                {
                    // With no tables in the DataSet, reportExportString stays empty and an empty
                    // file is written.
                    reportExportString = CreateExportString("Auto Customer Link", "", strCriteria, DSFromHomePage, true, true);                    
                }

                //Below Code added to write the excelstring to excelFile

                StreamWriter swMain = System.IO.File.AppendText(FileAvailable);
                // The file holds the HTML markup from CreateExportString under an .xls name.
                swMain.WriteLine(reportExportString);
                swMain.Close();

                // Session["IsExcel"] must hold text that parses as a bool. If it is missing or
                // holds other text, this throws, the catch logs it and no window opens.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (IsExcel)
                {
                    // Runs only when the flag is true. Otherwise the HTML file stays as written.
                    genClass.SaveAsExcel(FileAvailable);
                }
                
                // Opens the file in a named window, so a second export reuses the window with that
                // name.
                sESCReplacedString = "<script language=JavaScript>window.open('" + strExportExcelPath + "','AutoCustomerLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key is fixed, so only one such script is registered per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sESCReplacedString);
                }
            }
        }
        catch (Exception error)
        {
            export.WriteToLog("CustomerLinkAuto : btnExportToExcel_Click", (error.InnerException ?? error).Message);
        }
    }

    //**************Sets the date range to the last N days*****************
    public void getLastNDays(int NDays)
    {
        // Today has no time part. Example: NDays = 7 gives From as seven days before today and To
        // as today, an eight-day span counting both ends. NDays = 0 makes both today, and a
        // negative value puts From after To.
        System.DateTime today = System.DateTime.Today;
        System.TimeSpan span = new System.TimeSpan(NDays, 0, 0, 0);
        System.DateTime fromDate = today.Subtract(span);
        txtFromDate.Text = fromDate.ToString("dd-MMM-yyyy");
        txtToDate.Text = today.ToString("dd-MMM-yyyy");
    }

    //**************Function to export the Excel*****************
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList alTitleWidth = new ArrayList();
        ArrayList alPrimaryColumns = new ArrayList();
        StringBuilder sb = null;
        string str = "";

        // ErrorLocation and ErrorPosition in Session are updated as rendering moves on, leaving a
        // marker of the last stage reached.
        HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAuto , Export_Master_CustomerLinkAuto Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_CustomerLinkAuto, Begin";

        string template = string.Empty;
        string storeGroupColumn = string.Empty;
        int ij = 0;
        int jj = 0;
        int srno = 1;
        int rowspanValue = 1;

        DataTable dt = new DataTable();

        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            sb = new StringBuilder();

            // True only during an export, because Go leaves it false. The timestamp uses the
            // server's default DateTime text.
            if (IsHeader)
            {
                sb.Append("Generated on " + System.DateTime.Now.ToString());
            }

            // The loop starts at index 1, so the first result table is never rendered here. It
            // stays in Session for the per-customer details instead.
            for (int i = 1; i < oDS.Tables.Count; i++)
            {

                // Every table after something has already been written gets a line break before
                // it.
                if (sb.Length > 0)
                {
                    sb.Append("<br/>");
                }

                dt = oDS.Tables[i];

                // Tables with no rows, or with only one column, are skipped entirely.
                if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
                {

                    for (int j = 0; j <= dt.Columns.Count - 1; j++)
                    {
                        string strPrimaryColName = dt.Columns[j].ColumnName.ToString();
                        if (strPrimaryColName.Contains("_"))
                        {
                            bool check = true;
                            bool check1 = true;

                            string FirsttempTitle = FirstString(strPrimaryColName);
                            string tempTitle = strPrimaryColName;
                            if (alTitleWidth.Count > 0)
                            {
                                for (int ic = 0; ic < alTitleWidth.Count; ic++)
                                {
                                    string alTitlevalue = (string)alTitleWidth[ic];

                                    if (alTitlevalue == FirsttempTitle)
                                    {
                                        check = false;
                                    }
                                    else
                                    {
                                        check = true;
                                    }
                                }
                                if (check)
                                {
                                    alTitleWidth.Add(FirsttempTitle);
                                }
                            }
                            else if (alTitleWidth.Count == 0)
                            {
                                alTitleWidth.Add(FirsttempTitle);
                            }

                            if (alPrimaryColumns.Count > 0)
                            {
                                for (int i1 = 0; i1 < alPrimaryColumns.Count; i1++)
                                {
                                    string alStrPrimaryColName = (string)alPrimaryColumns[i1];
                                    if (alStrPrimaryColName == tempTitle)
                                    {
                                        check1 = false;
                                    }
                                    else
                                    {
                                        check1 = true;
                                    }
                                }
                                if (check1)
                                {
                                    alPrimaryColumns.Add(tempTitle);
                                }
                            }
                            else if (alPrimaryColumns.Count == 0)
                            {
                                alPrimaryColumns.Add(tempTitle);
                            }
                        }
                    }

                    if (oDS.Tables.Count > 0)
                    {

                        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                        if (IsHeader)
                        {
                            sb.Append("<table class='table'><table>");
                            // The criteria row spans every column of the current table, and its
                            // text is HTML-encoded.
                            sb.Append("<tr><td colspan=" + dt.Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria));
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                        }

                        int icol = dt.Columns.Count;

                        if (isColumnHeader)
                        {
                            sb.Append("<table id='tblCustLink' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                            // First header row. A name with no underscore gets one cell spanning
                            // both header rows. Names with an underscore are grouped by the text
                            // before the first underscore, and each run of adjacent columns with
                            // the same prefix becomes one cell whose colspan is the run length.
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                str = dt.Columns[j].ColumnName.ToString().Trim();

                                if (str.IndexOf("_") == -1)
                                {
                                    sb.Append("<td style='padding:5px' rowspan = 2>" + str + "</td>  ");
                                }
                                else
                                {
                                    // For the last column the lookahead is "_", whose prefix is
                                    // empty, so the last group is always closed.
                                    if (j < dt.Columns.Count - 1)
                                    {
                                        template = dt.Columns[j + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        template = "_";
                                    }

                                    // ij counts the columns in the current run, and the group name
                                    // is taken from the run's first column.
                                    if (ij == 0 && str.IndexOf("_") > 0)
                                    {
                                        storeGroupColumn = str.Substring(0, str.IndexOf("_"));
                                    }

                                    // Example with columns A_x, A_y, B_z. At A_x the next prefix
                                    // matches, so ij = 1. At A_y the next is B, so ij = 2 and A
                                    // gets colspan 2. At B_z the lookahead is "_", so B gets
                                    // colspan 1.
                                    if (template.IndexOf("_") == -1)
                                    {
                                        jj = 1;
                                        ij++;
                                    }
                                    else
                                    {
                                        if (template.Substring(0, template.IndexOf("_")) != storeGroupColumn)
                                        {
                                            jj = 1;
                                            ij++;
                                        }
                                        else
                                        {
                                            ij++;
                                        }
                                    }

                                    // jj marks that the run ends at this column, and both counters
                                    // are reset for the next run.
                                    if (jj == 1)
                                    {
                                        sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + ij + "> " + storeGroupColumn + "</td>  ");
                                        ij = 0;
                                        jj = 0;
                                    }
                                }

                            }
                            sb.Append("</tr>");
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            // Second header row. Columns 0 and 1, and every column past index 4,
                            // show the text after the first underscore; the columns past index 4
                            // are hidden. Columns 2 to 4 get no cell because the body folds them
                            // into the column 1 cell. A name without an underscore gives IndexOf
                            // -1, so Substring(0) keeps the whole name.
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                if (j == 0)
                                {
                                    str = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + str.Substring(str.IndexOf("_") + 1) + "</td>  ");
                                }
                                else if (j == 1)
                                {
                                    str = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + str.Substring(str.IndexOf("_") + 1) + "</td>  ");
                                }
                                else if (j > 4)
                                {
                                    str = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px;Display:None'> " + str.Substring(str.IndexOf("_") + 1) + "</td>  ");
                                }
                            }
                            sb.Append("</tr>");
                        }

                        string Datas = string.Empty;
                        string nextCol = string.Empty;
                        for (int j = 0; j <= dt.Rows.Count - 1; j++)
                        {
                            bool check1 = false;

                            sb.Append("<tr class='TableCell'>");

                            for (int g = 0; g <= dt.Columns.Count - 1; g++)
                            {
                                nextCol = dt.Columns[g].ColumnName;
                                Datas = dt.Rows[j][g].ToString();

                                if (!check1)
                                {
                                    // Every branch below needs both isSrno and isColumnHeader, and
                                    // both callers pass true.
                                    string temp3 = dt.Rows[j][g].ToString();

                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // For values that contain a colon: if the first colon
                                            // is at index 14 or 15, the whole value is shown.
                                            // Otherwise the text after the first colon is shown
                                            // when the value contains ":{", and the whole value
                                            // when it does not.
                                            if (temp3.IndexOf(":") >= 0)
                                            {
                                                if (temp3.IndexOf(":") != 14 && temp3.IndexOf(":") != 15)
                                                {
                                                    if (!temp3.Contains(":{"))
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(temp3.Substring(temp3.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td>");
                                                }
                                            }
                                            else if (temp3.IndexOf("}") >= 0)
                                            {
                                                // A value with a closing brace but no colon shows
                                                // only the text after the first brace.
                                                sb.Append("<td align='left'  style='padding:5px'>" + HttpUtility.HtmlEncode(temp3.Substring(temp3.IndexOf("}") + 1)) + "</td>");
                                            }
                                            else if (temp3.IndexOf("}") < 0)
                                            {
                                                // Plain values, with no colon and no brace, go
                                                // through the column-based layout below.
                                                if (j < dt.Rows.Count - 1)
                                                {
                                                    // Counts the following rows that repeat this row's
                                                    // column 1 and column g values. It only runs for g >
                                                    // 0. rowspanValue and srno are shared across cells
                                                    // and rows, and they are reset only where a cell is
                                                    // written through the srno > 1 branch.
                                                    while (((j < dt.Rows.Count - rowspanValue) && (dt.Rows.Count > j + rowspanValue)) && ((g > 0) && ((dt.Rows[j][1].ToString() == dt.Rows[j + rowspanValue][1].ToString()) && (dt.Rows[j][g].ToString() == dt.Rows[j + rowspanValue][g].ToString()))))
                                                    {
                                                        // srno grows on the first row, or when column 1
                                                        // differs from the previous row's column 1.
                                                        if (j == 0)
                                                        {
                                                            srno++;
                                                        }
                                                        else if (j > 0 && dt.Rows[j][1].ToString() != dt.Rows[j - 1][1].ToString())
                                                        {
                                                            srno++;
                                                        }
                                                        rowspanValue++;
                                                    }
                                                }
                                                // This is checked before the g == 0 and g == 1
                                                // branches. When it fires on column 1, that row gets
                                                // no nested block and no column skips. The rowspan
                                                // is written as the fixed text 1.
                                                if (g > 0 && srno > 1)
                                                {
                                                    sb.Append("<td style='padding:5px' align='left' rowspan= '" + "1" + "'>" + HttpUtility.HtmlEncode(temp3) + "</td>");
                                                    srno = 1;
                                                    rowspanValue = 1;
                                                }
                                                else if (g == 0)
                                                {
                                                    // Column 0 lands here whenever the colon and brace
                                                    // rules above did not take it.
                                                    sb.Append("<td style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td>");
                                                }
                                                else if (g == 1)
                                                {
                                                    //Create ChildTable in Table Column Only
                                                    sb.Append("<td onclick='GetCustomerLogDetails(\"" + JsText(dt.Rows[j][5]) + "\",\"" + JsText(dt.Rows[j][6]) + "\")' style='padding:5px' align='left'><table id='tblMain'><tr><td style='padding:5px;font-weight:bold;font-size:16px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr>");

                                                    // The cell opened just above turns column 1 into a
                                                    // nested table. It shows column 1 in bold, then
                                                    // column 4, column 2 and column 3, each in its own
                                                    // row, and its click handler gets columns 5 and 6
                                                    // encoded by JsText. These g++ steps, plus the
                                                    // loop's own increment, move g from 1 to 5, so
                                                    // columns 2 to 4 are not visited again.
                                                    g++;
                                                    // Column 4 is shown second, ahead of columns 2 and
                                                    // 3.
                                                    temp3 = dt.Rows[j][4].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'>" + HttpUtility.HtmlEncode(temp3) + "</span></td></tr>");

                                                    temp3 = dt.Rows[j][g].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr>");
                                                    g++;

                                                    temp3 = dt.Rows[j][g].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr></table></td>");
                                                    g++;
                                                }
                                                else if (g > 4)
                                                {
                                                    // Columns past index 4 are written but hidden with
                                                    // Display:None, matching their hidden header cells.
                                                    sb.Append("<td style='padding:5px;Display:None' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");
                        }

                        sb.Append("</table>");
                        HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // On an exception the markup built so far is returned, which may leave tags open.
            export.WriteToLog("CustomerLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        return sb.ToString();
    }


    //**************Escapes a value for use inside a quoted script or JSON string*****************
    private static string JsText(object value)
    {
        // JavaScriptStringEncode escapes backslashes, single and double quotes, and control
        // characters. The result can therefore sit between double quotes in script or JSON, and a
        // quote in the data does not end the single-quoted HTML attribute around it.
        // Convert.ToString turns null and DBNull into an empty string.
        return HttpUtility.JavaScriptStringEncode(Convert.ToString(value));
    }

    //**************Returns the part of a name before the first underscore*****************
    public static string FirstString(string name)
    {
        // Example: "Customer Log_CustomerCode" gives "Customer Log". A name with no underscore, or
        // one that starts with an underscore, gives an empty string.
        int FirstromSpace = name.IndexOf("_");

        if (FirstromSpace > 0)
        {
            return name.Substring(0, FirstromSpace);
        }
        else
        {
            return "";
        }
    }

    //**************Log details of a customer *****************
    [System.Web.Services.WebMethod]
    public static string CustomerLogDetails(string distId, string custCode)
    {
        DataTable dtCustLogDetails = new DataTable();
        DataTable dtCustLog = new DataTable();
        // The DataSet stored by btnGo_Click. It is null before any search, and the resulting
        // exception is caught below.
        DataSet dsCust = (DataSet)HttpContext.Current.Session["dsCustomerLinkAuto"];
        // A new page object is created only so this static method can call the instance method
        // CreateCustLogDetails.
        CustomerLinkAuto ref_Cust = new CustomerLinkAuto();
        string CustLogDetails;
        try
        {
            // The details come from the first result table, the one that CreateExportString never
            // renders.
            dtCustLogDetails = dsCust.Tables[0];
            dtCustLog = dtCustLogDetails.Clone();
            DataRow[] foundRows;

            // A row matches when both named columns equal the passed strings, which sit inside
            // single-quoted literals in the filter expression.
            foundRows = dtCustLogDetails.Select("[Customer Log_DistributorID] = '" + distId + "' And [Customer Log_CustomerCode] = '" + custCode + "'");
            // CopyToDataTable throws when no row matches, and the catch turns that into an empty
            // result.
            dtCustLog = foundRows.CopyToDataTable();

            // distId and custCode are passed on so the selection recorded in Session can replace
            // this customer's earlier row.
            CustLogDetails = ref_Cust.CreateCustLogDetails("Customer log", "", "", dtCustLog, true, true, distId, custCode);

        }
        catch (Exception ex)
        {
            // Any failure returns an empty string to the caller, without logging.
            CustLogDetails = "";
        }
        return CustLogDetails;

    }

    /// <summary>
    /// Renders one customer's rows as a table of two cells per row: a radio button that carries the
    /// whole row as JSON, and a nested block built from columns 2 to 10. While rendering, it also
    /// writes the first row into Session["dtOneToOneLinkCust"] as this customer's selected link.
    /// Each row needs at least 18 columns, because the radio value reads indexes 0 to 17.
    /// </summary>
    public string CreateCustLogDetails(string ReportTitle, string WC, string Criteria, DataTable oDS, bool isColumnHeader, bool isSrno, string strDistId, string strcustcode)
    {
        StringBuilder sb = null;

        HttpContext.Current.Session["ErrorLocation"] = "CustomerLog , CreateCustLogDetails Function";
        HttpContext.Current.Session["ErrorPosition"] = "CreateCustLogDetails, Begin";

        string temp = "";
        string template = string.Empty;
        string storeGroupColumn = string.Empty;
        int ij = 0;
        int jj = 0;
        int srno = 1;
        int rowspanValue = 1;

        DataTable dt = new DataTable();

        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            sb = new StringBuilder();

            if (sb.Length > 0)
            {
                sb.Append("<br/>");
            }

            dt = oDS;

            // The same guard as in the export: no rows, or a single column, gives an empty string.
            if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
            {
                HttpContext.Current.Session["ErrorPosition"] = "CreateCustLogDetails Function, After StringBuilder Object";

                int icol = dt.Columns.Count;

                if (isColumnHeader)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                    // Only columns 0 and 1 are grouped in the first header row, using the same
                    // prefix-run rule as CreateExportString.
                    for (int j = 0; j < 2; j++)
                    {

                        temp = dt.Columns[j].ColumnName.ToString().Trim();

                        if (temp.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + temp + "</td>  ");
                        }
                        else
                        {
                            if (j < dt.Columns.Count - 1)
                            {
                                template = dt.Columns[j + 1].ColumnName.ToString().Trim();
                            }
                            else
                            {
                                template = "_";
                            }

                            if (ij == 0 && temp.IndexOf("_") > 0)
                            {
                                storeGroupColumn = temp.Substring(0, temp.IndexOf("_"));
                            }

                            if (template.IndexOf("_") == -1)
                            {
                                jj = 1;
                                ij++;
                            }
                            else
                            {
                                if (template.Substring(0, template.IndexOf("_")) != storeGroupColumn)
                                {
                                    jj = 1;
                                    ij++;
                                }
                                else
                                {
                                    ij++;
                                }
                            }

                            if (jj == 1)
                            {
                                sb.Append("<td  style='padding:5px' align='center' colspan = " + ij + "> " + storeGroupColumn + "</td>  ");
                                ij = 0;
                                jj = 0;
                            }
                        }

                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // Second header row: a blank cell over the radio column, and the text after
                    // the first underscore of column 2's name over the detail column.
                    for (int j = 0; j < 3; j++)
                    {
                        if (j == 0)
                        {
                            temp = dt.Columns[j].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> </td>  ");
                        }
                        if (j == 2)
                        {
                            temp = dt.Columns[j].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> " + temp.Substring(temp.IndexOf("_") + 1) + "</td>  ");
                        }
                    }
                    sb.Append("</tr>");
                }

                string Datas = string.Empty;
                string nextCol = string.Empty;
                for (int j = 0; j <= dt.Rows.Count - 1; j++)
                {
                    bool check1 = false;

                    //Highlighter colour for the linked party
                    if (Session["selsalixPartyColor"] != null)
                    {
                        // Copies the configured colour from Session into the field when Page_Load
                        // found a setting.
                        strzylemPartyColor = Session["selsalixPartyColor"].ToString();
                    }

                    // Row ids run row0, row1 and so on, following the row index.
                    sb.Append("<tr id='row" + j + "' class='TableCell'>");

                    for (int g = 0; g <= dt.Columns.Count - 1; g++)
                    {
                        nextCol = dt.Columns[g].ColumnName;
                        Datas = dt.Rows[j][g].ToString();

                        if (!check1)
                        {
                            string temp3 = dt.Rows[j][g].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Counts the following rows that repeat this row's column 1
                                    // and column g values, as in CreateExportString.
                                    while (((j < dt.Rows.Count - 1) && (dt.Rows.Count > j + rowspanValue)) && ((g > 0) && ((dt.Rows[j][1].ToString() == dt.Rows[j + rowspanValue][1].ToString()) && (dt.Rows[j][g].ToString() == dt.Rows[j + rowspanValue][g].ToString()))))
                                    {
                                        if (j == 0)
                                        {
                                            srno++;
                                        }
                                        else if (j > 0 && dt.Rows[j][1].ToString() != dt.Rows[j - 1][1].ToString())
                                        {
                                            srno++;
                                        }
                                        rowspanValue++;
                                    }

                                    // Row 0's radio is rendered checked, and row 0 is the row
                                    // recorded in Session. Later rows get unchecked radios with
                                    // the same JSON layout.
                                    if ((j == 0) && (g == 0))
                                    {
                                        // The value attribute is JSON with eighteen keys read from
                                        // columns 0 to 17 in order. LinkedCustomerVerify takes the
                                        // same eighteen values in the same order and adds them as
                                        // a row.
                                        sb.Append(@"<td style='padding:5px' align='left'><input class='big' type='radio' name='CustLogParty' onclick='handleClick(this);' value= '{ ""distid"":""" + JsText(dt.Rows[j][0]) + @""",""custcode"":""" + JsText(dt.Rows[j][1]) + @""",""zylempartyname"":""" + JsText(dt.Rows[j][2]) + @""",""logpartyname"":""" + JsText(dt.Rows[j][3]) + @""",""logpartyaddress"":""" + JsText(dt.Rows[j][4]) + @""",""loglictype"":""" + JsText(dt.Rows[j][5]) + @""",""loglicno"":""" + JsText(dt.Rows[j][6]) + @""",""logfromdate"":""" + JsText(dt.Rows[j][7]) + @""",""logtodate"":""" + JsText(dt.Rows[j][8]) + @""",""logtargetid"":""" + JsText(dt.Rows[j][9]) + @""",""linkdistributor"":""" + JsText(dt.Rows[j][10]) + @""",""linkdistid"":""" + JsText(dt.Rows[j][11]) + @""",""linkcustcode"":""" + JsText(dt.Rows[j][12]) + @""",""linkpartyname"":""" + JsText(dt.Rows[j][13]) + @""",""linkpartyaddress"":""" + JsText(dt.Rows[j][14]) + @""",""linkInsertdate"":""" + JsText(dt.Rows[j][15]) + @""",""linksrno"":""" + JsText(dt.Rows[j][16]) + @""",""matchpercentage"":""" + JsText(dt.Rows[j][17]) + @""" }' checked></td>");

                                        //Create Session
                                        DataTable dtCustLinkAuto = (DataTable)Session["dtOneToOneLinkCust"];

                                        // Session["checkFirsttime"] comes from btnGo_Click. If it
                                        // is missing, this throws and the catch logs it.
                                        if (Convert.ToBoolean(Session["checkFirsttime"].ToString()))
                                        {
                                            DataRow dtsession = dtCustLinkAuto.NewRow();
                                            // Copying ItemArray works because the Session table
                                            // was cloned from the same first result table this row
                                            // came from.
                                            dtsession.ItemArray = dt.Rows[j].ItemArray;
                                            dtCustLinkAuto.Rows.Add(dtsession);
                                            dtCustLinkAuto.AcceptChanges();

                                            //Created Session
                                            Session["dtOneToOneLinkCust"] = dtCustLinkAuto;
                                            // Only the first customer opened after a search
                                            // appends without deleting, since the Session table is
                                            // still empty at that point.
                                            Session["checkFirsttime"] = false;
                                        }
                                        else
                                        {
                                            DataRow[] foundRows;
                                            // Later opens delete this customer's recorded rows,
                                            // matched by the strDistId and strcustcode arguments,
                                            // and then append row 0, so each customer keeps one
                                            // recorded row.
                                            foundRows = dtCustLinkAuto.Select("[Customer Log_DistributorID] = '" + strDistId + "' And [Customer Log_CustomerCode] = '" + strcustcode + "'");

                                            // Now, foundRow holds all rows matching our condition. Let delete them all.
                                            foreach (DataRow foundRow in foundRows)
                                            {
                                                foundRow.Delete(); // <- Deletes current row
                                            }
                                            dtCustLinkAuto.AcceptChanges();

                                            DataRow dtsession = dtCustLinkAuto.NewRow();
                                            dtsession.ItemArray = dt.Rows[j].ItemArray;
                                            dtCustLinkAuto.Rows.Add(dtsession);
                                            dtCustLinkAuto.AcceptChanges();

                                            //Created Session
                                            Session["dtOneToOneLinkCust"] = dtCustLinkAuto;
                                        }
                                    }
                                    else if ((j > 0) && (g == 0))
                                    {
                                        sb.Append(@"<td style='padding:5px' align='left'><input class='big' type='radio' name='CustLogParty' onclick='handleClick(this);' value= '{ ""distid"":""" + JsText(dt.Rows[j][0]) + @""",""custcode"":""" + JsText(dt.Rows[j][1]) + @""",""zylempartyname"":""" + JsText(dt.Rows[j][2]) + @""",""logpartyname"":""" + JsText(dt.Rows[j][3]) + @""",""logpartyaddress"":""" + JsText(dt.Rows[j][4]) + @""",""loglictype"":""" + JsText(dt.Rows[j][5]) + @""",""loglicno"":""" + JsText(dt.Rows[j][6]) + @""",""logfromdate"":""" + JsText(dt.Rows[j][7]) + @""",""logtodate"":""" + JsText(dt.Rows[j][8]) + @""",""logtargetid"":""" + JsText(dt.Rows[j][9]) + @""",""linkdistributor"":""" + JsText(dt.Rows[j][10]) + @""",""linkdistid"":""" + JsText(dt.Rows[j][11]) + @""",""linkcustcode"":""" + JsText(dt.Rows[j][12]) + @""",""linkpartyname"":""" + JsText(dt.Rows[j][13]) + @""",""linkpartyaddress"":""" + JsText(dt.Rows[j][14]) + @""",""linkInsertdate"":""" + JsText(dt.Rows[j][15]) + @""",""linksrno"":""" + JsText(dt.Rows[j][16]) + @""",""matchpercentage"":""" + JsText(dt.Rows[j][17]) + @""" }' ></td>");
                                    }



                                    // Column 1's cell shows column 2 in bold, column 3 in blue,
                                    // column 10 in dark red and column 4. It then shows columns 5
                                    // and 6 side by side, and then columns 7 and 8 side by side.
                                    if (g == 1)
                                    {
                                        //Create ChildTable in Table Column Only
                                        temp3 = dt.Rows[j][2].ToString();

                                        sb.Append("<td style='padding:2px' align='left'><table id='tblMain'><tr><td style='padding:2px;font-weight:bold;font-size:16px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr>");

                                        // g jumps to 3 here and reaches 8 inside this block, and
                                        // the loop's increment then makes it 9. Columns 9 onward
                                        // match neither g == 0 nor g == 1, so each row has just
                                        // two cells.
                                        g = 2;
                                        g++;
                                        temp3 = dt.Rows[j][g].ToString().Trim();
                                        sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr>");

                                        temp3 = dt.Rows[j][10].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'>" + HttpUtility.HtmlEncode(temp3) + "</span></td></tr>");

                                        g++;
                                        temp3 = dt.Rows[j][g].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "</td></tr>");

                                        g++;
                                        temp3 = dt.Rows[j][g].ToString();
                                        g++;
                                        string temp4 = dt.Rows[j][g].ToString();

                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(temp3) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + HttpUtility.HtmlEncode(temp4) + "</td></tr>");
                                        g++;
                                        string temp5 = dt.Rows[j][g].ToString();
                                        g++;
                                        temp3 = dt.Rows[j][g].ToString();

                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(temp5) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + HttpUtility.HtmlEncode(temp3) + "</td></tr></table></td>");
                                    }

                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }

                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            // Errors are logged under the export function's label, and whatever markup was built
            // is returned.
            export.WriteToLog("CustomerLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Replaces the Session record for one customer. Rows whose distributor id and customer code
    /// columns equal distid and custcode are removed, and then one row built from the eighteen
    /// arguments is added. The arguments fill columns 0 to 17 by position, so their order must
    /// match the table's columns and the JSON keys written by CreateCustLogDetails. The method
    /// returns an empty string whether it succeeds or fails.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string LinkedCustomerVerify(string distid, string custcode, string zylempartyname, string logpartyname, string logpartyaddress, string loglictype, string loglicno, string logfromdate, string logtodate, string logtargetid, string linkdistributor, string linkdistid, string linkcustcode, string linkpartyname, string linkpartyaddress, string linkInsertdate, string linksrno, string matchpercentage)

    {
        string strValue = string.Empty;
        try
        {
            DataTable dtcustverify;
            // This is null before any search. The resulting exception is caught, and the method
            // still returns an empty string.
            dtcustverify = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
            //removing old link
            DataRow[] foundRows;
            foundRows = dtcustverify.Select("[Customer Log_DistributorID] = '" + distid + "' And [Customer Log_CustomerCode] = '" + custcode + "'");

            // Now, foundRow holds all rows matching our condition. Let delete them all.
            foreach (DataRow foundRow in foundRows)
            {
                foundRow.Delete(); // <- Deletes current row
            }
            // AcceptChanges removes the deleted rows for good before the new row goes in.
            dtcustverify.AcceptChanges();

            //Added new record
            dtcustverify.Rows.Add(distid, custcode, zylempartyname, logpartyname, logpartyaddress, loglictype, loglicno, logfromdate, logtodate, logtargetid, linkdistributor, linkdistid, linkcustcode, linkpartyname, linkpartyaddress, linkInsertdate, linksrno, matchpercentage);

            // Commits the added row. If Rows.Add threw because a value could not convert to its
            // column type, control reaches the catch with the old rows already gone.
            dtcustverify.AcceptChanges();


            //Created Session
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtcustverify;

        }
        catch (Exception ex)
        {
            strValue = "";

        }
        return strValue;

    }


}
