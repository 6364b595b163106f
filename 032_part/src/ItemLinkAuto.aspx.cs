/*
 * Runs the item auto-link suggestion screen. A stored procedure call over ODBC returns a data set.
 * Its first table holds rows keyed by Item Log_DistributorID and Item Log_ItemCode, and its later
 * tables are rendered as an HTML grid in lblTable. Page_Load seeds the date range and a colour
 * setting. btnGo_Click runs the procedure and caches the data set in
 * Session["dsCustomerLinkAuto"], and btnExportToExcel_Click writes the same grid to a file. Static
 * web methods then serve the browser: ItemLogDetails renders one key's rows as radio choices, and
 * the others edit the selection table in Session["dtOneToOneLinkCust"], which btnGo_Click creates
 * empty with the first table's schema.
 */
using AjaxControlToolkit;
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

public partial class ItemLinkAuto : System.Web.UI.Page
{
    /// <summary>
    /// Used only for SaveAsExcel during export.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Logger for the instance handlers. The static web methods cannot reach this field, so they
    /// create their own Export.
    /// </summary>
    private Export export = new Export();
    /// <summary>
    /// A new page instance is built for every request, so these string fields start empty each
    /// time. Handlers reload what they need from Session, ViewState or the controls.
    /// </summary>
    string strUserId = string.Empty;
    string strExportExcel = string.Empty;
    string strQuery = string.Empty;
    string strExecStatement = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Filter summary text for the report heading. It is appended to within a single click and kept
    /// across postbacks through ViewState["Criteria"].
    /// </summary>
    string strCriteria = string.Empty;
    string connectionString = string.Empty;
    /// <summary>
    /// Shared by Page_Load and btnGo_Click; each of them opens its own connection and closes it
    /// when done.
    /// </summary>
    private OdbcConnection conn;
    /// <summary>
    /// False on every request unless btnExportToExcel_Click sets it. So the on-screen grid has no
    /// "Generated on" line or criteria row, while the exported file has both.
    /// </summary>
    private bool IsHeader;
    /// <summary>
    /// Loaded from SETTINGS on first load and cached in Session["selsalixPartyColor"].
    /// CreateItemLogDetails reloads it from there because the field does not survive requests.
    /// </summary>
    string strzylemPartyColor = string.Empty;
    /// <summary>
    /// Runs on every request, but only the first, non-postback load touches the database and sets
    /// defaults. Later postbacks keep the user's dates and filters.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string endMonthDate;
        // Both values use the dd-MMM-yyyy format, and the date text boxes are filled in that same
        // format.
        string syst = System.DateTime.Now.ToString("dd-MMM-yyyy");
        endMonthDate = System.DateTime.Now.ToString("dd-MMM-yyyy");

        if (!Page.IsPostBack)
        {
            
            // Requires Session["UserId"] to be set before the page is opened, otherwise ToString
            // on null throws here.
            strUserId = Session["UserId"].ToString();
            conn = new OdbcConnection(connectionString);
            conn.Open();

            // Reads the configured look-back window in days. Whether a row exists decides between
            // a rolling window and a month-to-date range.
            OdbcCommand checkSettings = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LastNDaysOfItemAutoLink'", conn);
            object resultSettings = checkSettings.ExecuteScalar();

            // ExecuteScalar gives null when no row matches and DBNull when the column is NULL.
            // Both fall back to month-to-date.
            if ((resultSettings != null) && (resultSettings != DBNull.Value))
            {
                // The setting must hold an integer after trimming, otherwise Int32.Parse throws
                // out of Page_Load. For example, " 30 " sets From to 30 days before today and To
                // to today.
                getLastNDays(Int32.Parse(resultSettings.ToString().Trim()));
                Session["NDays"] = Int32.Parse(resultSettings.ToString().Trim());
            }
            else
            {
                // In a dd-MMM-yyyy value, Substring(3, 8) skips the two-digit day and its hyphen
                // and keeps MMM-yyyy. Prefixing "01-" gives the first day of the current month.
                txtFromDate.Text = "01-" + syst.Substring(3, 8);
                txtToDate.Text = endMonthDate;
            }

            // The colour setting is optional; when it is missing, nothing is stored in Session and
            // the field stays empty.
            OdbcCommand checkSettings2 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'selsalixPartyColor'", conn);
            object resultSetting2s = checkSettings2.ExecuteScalar();

            if ((resultSetting2s != null) && (resultSetting2s != DBNull.Value))
            {
                strzylemPartyColor = string.Empty;
                strzylemPartyColor = resultSetting2s.ToString().Trim();
                Session["selsalixPartyColor"] = strzylemPartyColor;
            }
            // The connection was opened unconditionally above, so this closes it before the page
            // renders.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Verify stays hidden until btnGo_Click produces a non-empty result.
            btnVerify.Visible = false;
            ImageButton1.Visible = false;
            // An empty context key passes no extra filter to the distributor autocomplete
            // extender.
            aceDistributor.ContextKey = "";
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a T-SQL '...' literal; for example,
    /// ab'c becomes ab''c. Null becomes an empty string. Only btn_AutoLink_Click builds SQL text
    /// this way.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// JavaScript-encodes first so the value is valid inside a JS string literal, then
    /// HTML-attribute-encodes because that literal lives inside a single-quoted onclick or value
    /// attribute. Reversing the order would let the browser decode entities back into characters
    /// that end the JS string.
    /// </summary>
    private static string JsText(string value)
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
    }

    /// <summary>
    /// Validates the filters, calls prItemLinkingSuggestion and renders the result. It also resets
    /// the verification state that the web methods build on: the empty selection table and the
    /// first-time flag.
    /// </summary>
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        DataTable dt = new DataTable();
        try
        {
            strUserId = Session["UserId"].ToString();
            lblErrorMsg.Text = string.Empty;     
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            string strTransaction = string.Empty;
            string strItemLinkName = string.Empty;
            string strDistributorName = string.Empty;
            string strCustCode = string.Empty;
            lblTable.Text = string.Empty;

            // A distributor counts as chosen only when both the text and the hidden id from the
            // autocomplete are filled. Otherwise the id is forced to "0", which goes to the
            // procedure as the all-distributors value.
            if ((txtDistributorName.Text != "") && (hdfDistributorid.Value != ""))
            {
                strCriteria = strCriteria + "Distributor Name:" + txtDistributorName.Text + ", ";
            }
            else
            {
                strCriteria = strCriteria + "Distributor Name: All, ";
                hdfDistributorid.Value = "0";
            }
            
            // Each missing date writes lblErrorMsg, and a missing To date overwrites the From
            // message. Either way the text is non-empty and the query below is skipped.
            if (!string.IsNullOrEmpty(strFromDate))
            {
                strCriteria = strCriteria + " From Date: " + strFromDate + ", ";
            }
            else
            {
                lblErrorMsg.Text = "From date is required \r\n";
            }

            if (!string.IsNullOrEmpty(strToDate))
            {
                strCriteria = strCriteria + "To Date: " + strToDate;
            }
            else
            {
                lblErrorMsg.Text = "To date is required ";
            }

            if (chkTransaction.Checked == true)
            {
                strTransaction = "0";
            }
            else
            {
                strTransaction = "1";
            }

            // The procedure runs only when no validation message was set above.
            if (string.IsNullOrEmpty(lblErrorMsg.Text))
            {
                // ODBC binds ? markers by position, not by name. The seven parameters added below
                // must stay in this exact order.
                strExecStatement = "set quoted_identifier off exec prItemLinkingSuggestion ?,?,?,?,?,?,?";

                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                DataSet dsCust = new DataSet();
                OdbcDataAdapter DiffMassdte = new OdbcDataAdapter(strExecStatement, conn);
                // A CommandTimeout of 0 makes the command wait with no time limit for the
                // procedure.
                DiffMassdte.SelectCommand.CommandTimeout = 0;
                // The @ names are labels only under ODBC; position decides which procedure
                // argument each value feeds.
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@DistributorId", hdfDistributorid.Value);
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                // The auto-link argument is empty here; btn_AutoLink_Click passes 'True' in the
                // same position.
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@AutoLink", "");
                // Boolean.ToString yields "True" or "False", so the checkbox states reach the
                // procedure as text.
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@Transaction", chkTransaction.Checked.ToString());
                DiffMassdte.SelectCommand.Parameters.AddWithValue("@ItemLinkName", chkItemLinkName.Checked.ToString());
                // Fill opens and closes the connection itself when it is closed. Each result set
                // becomes its own table, in order.
                DiffMassdte.Fill(dsCust);
                // Needs at least one result set; with none, Tables[0] throws and the catch block
                // only logs it.
                if (dsCust.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }
                else if (dsCust != null)
                {
                    if (((dsCust.Tables.Count > 0) && (dsCust.Tables[0].Rows.Count > 0)))
                    {
                       

                        // Tells the first CreateItemLogDetails call after this search to add its
                        // default row without first deleting any existing rows for the key.
                        checkFirsttime = true;
                        Session["checkFirsttime"] = checkFirsttime;
                        DataTable dtLinkRes = new DataTable();
                        // Clone copies the columns but no rows, so the verification table starts
                        // empty with the same column order as table 0. LinkedItemVerify and the
                        // other web methods depend on that order.
                        dtLinkRes = dsCust.Tables[0].Clone();                       
                        Session["dtOneToOneLinkCust"] = dtLinkRes;

                        // IsHeader is false in this request, so the rendered string has no
                        // timestamp or criteria header.
                        strExportExcel = this.CreateExportString("Auto Customer link", "", strCriteria, dsCust, true, true);
                        lblTable.Text = strExportExcel;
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
                // Stored even when no rows were found, so ItemLogDetails and the export always
                // read the latest search.
                Session["dsCustomerLinkAuto"] = dsCust;
                // The export runs on a later postback, where strCriteria starts empty again, so
                // the text is kept in ViewState.
                this.ViewState["Criteria"] = strCriteria;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged but not shown. lblErrorMsg keeps whatever it held, and lblTable
            // stays empty because it was cleared above.
            export.WriteToLog("ItemLinkAuto : btnGo_Click", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            // conn is null when validation failed, because no connection was created then.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Writes the cached result of the last search to a file under the page's folder and opens it
    /// in a pop-up window. Without a cached data set it does nothing.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string ExcelStringValue = string.Empty;
        string ErrorMsg = string.Empty;
        string tmpErr = string.Empty;
        string FileExt = "xls";
        string conStr = string.Empty;
        string FileName = string.Empty;  
        string exportExcel = string.Empty;
        DataSet dsCust = null;
        try
        {
            // Restores the criteria saved by btnGo_Click so the file shows the same filter text.
            strCriteria = (string)this.ViewState["Criteria"];
            FileExt = "xls";
            dsCust = (DataSet)Session["dsCustomerLinkAuto"];
            if (dsCust != null)
            {
                // The name combines the user name and the current time, formatted as year, month
                // abbreviation, day, hour, minute and second. Two exports by the same user within
                // the same second get the same name.
                FileName = Session["UserName"] + "_AutoCustomerLink" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExt;
                string ExcelFilePath = string.Empty;
                // MapPath on a bare file name resolves relative to this page's folder, so the file
                // can be served back by the same relative URL.
                ExcelFilePath = Server.MapPath(FileName);
                // File.AppendText below appends, so any older file with this name must go first to
                // avoid mixing two exports.
                if (File.Exists(ExcelFilePath))
                {
                    File.Delete(ExcelFilePath);
                }
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // Makes CreateExportString add the "Generated on" line and the criteria row for
                // the file copy.
                IsHeader = true;


                if (dsCust.Tables.Count > 0)
                {
                    exportExcel = this.CreateExportString("Auto Item Link", "", strCriteria, dsCust, true, true);
                }


                StreamWriter streamWriter = File.AppendText(ExcelFilePath);
                streamWriter.WriteLine(exportExcel);
                streamWriter.Close();

                // Requires Session["IsExcel"] to be set to text that Convert.ToBoolean accepts
                // ("True" or "False"); otherwise it throws and the catch logs the error.
                bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (blnIsExcel == true)
                    genClass.SaveAsExcel(ExcelFilePath);

                // The file name is JavaScript-encoded because it is placed inside a single-quoted
                // JS string in the script.
                string lstrScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(FileName) + "','AutoItemLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Only one startup script is registered under this key per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", lstrScript);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto : btnExportToExcel_Click", (ex.InnerException ?? ex).Message);
        }
    }
   
    /// <summary>
    /// Set by btnGo_Click and copied into Session["checkFirsttime"]. Only the session copy is read
    /// later, by CreateItemLogDetails.
    /// </summary>
    bool checkFirsttime = false;
    /// <summary>
    /// Sets the date boxes to a window ending today. For example, NDays 7 puts From seven days
    /// before today, giving eight calendar days including today. 0 gives today for both boxes, and
    /// a negative value puts From after To.
    /// </summary>
    public void getLastNDays(int NDays)
    {
        DateTime present = DateTime.Today;
        TimeSpan tmpNDays = new TimeSpan(NDays, 0, 0, 0);
        DateTime LastNDays = present.Subtract(tmpNDays);
        txtFromDate.Text = LastNDays.ToString("dd-MMM-yyyy");
        txtToDate.Text = present.ToString("dd-MMM-yyyy");
    }

    /// <summary>
    /// Builds the HTML grid from every table after the first; table 0 is left for ItemLogDetails.
    /// Columns named prefix_suffix are grouped under a prefix heading. Column 1 becomes a nested
    /// card that absorbs columns 2 to 4, and columns beyond 4 are emitted hidden. Both callers pass
    /// true for isColumnHeader and isSrno, which is what the data-row rendering needs.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList categoryNameArray = new ArrayList();
        ArrayList DocTypeCodeArray = new ArrayList();
        StringBuilder sb = null;
        string CtegoryName = "";
        // These Session values record where processing reached so they are available if something
        // fails.
        Session["ErrorLocation"] = "ItemLinkAuto , Export_Master_ItemLinkAuto Function";
        Session["ErrorPosition"] = "Export_Master_ItemLinkAuto, Begin";
        string Fstr = "";
        string Sstr = string.Empty;
        string SecstringCount = string.Empty;
        int colspan = 0;
        int colF = 0;
        int i;
        int count = 1;
        int k = 1;
        DataTable dt = new DataTable();

        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            sb = new StringBuilder();
            // Only the export sets IsHeader, so the timestamp line appears only in the file.
            if (IsHeader)
            {
                sb.Append("Generated on " + DateTime.Now.ToString());
            }
            // Starts at 1 on purpose, because table 0 holds the rows served by ItemLogDetails. A
            // data set with one table produces only the optional header text.
            for (i = 1; i < oDS.Tables.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append("<br/>");
                }
                dt = oDS.Tables[i];
                // Tables with no rows, or with a single column, add only the separating break.
                if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
                {
                    for (int cnt = 0; cnt <= dt.Columns.Count - 1; cnt++)
                    {
                        string tmpColumn = dt.Columns[cnt].ColumnName.ToString();
                        if (tmpColumn.Contains("_"))
                        {
                            bool temp = true;
                            bool temp2 = true;
                            string Fields = FirstString(tmpColumn);
                            string Fields2 = tmpColumn;

                            if (categoryNameArray.Count > 0)
                            {
                                for (int j = 0; j < categoryNameArray.Count; j++)
                                {
                                    string categoryTemp = (string)(categoryNameArray[j]);
                                    if (categoryTemp == Fields)
                                    {
                                        temp = false;
                                    }
                                    else
                                    {
                                        temp = true;
                                    }
                                }
                                if (temp)
                                {
                                    categoryNameArray.Add(Fields);
                                }
                            }
                            else if (categoryNameArray.Count == 0)
                            {
                                categoryNameArray.Add(Fields);
                            }

                            if (DocTypeCodeArray.Count > 0)
                            {
                                for (int j = 0; j < DocTypeCodeArray.Count; j++)
                                {
                                    string categoryTemp = (string)(DocTypeCodeArray[j]);
                                    if (categoryTemp == Fields2)
                                    {
                                        temp2 = false;
                                    }
                                    else
                                    {
                                        temp2 = true;
                                    }
                                }
                                if (temp2)
                                {
                                    DocTypeCodeArray.Add(Fields2);
                                }
                            }
                            else if (DocTypeCodeArray.Count == 0)
                            {
                                DocTypeCodeArray.Add(Fields2);
                            }
                        }
                    }
                    if (oDS.Tables.Count > 0)
                    {
                        Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                        // Adds the criteria text as a row spanning every column of the current
                        // table.
                        if (IsHeader)
                        {
                            sb.Append("<table class='table'><table>");
                            // Criteria contains user-typed distributor text, so it is HTML-encoded
                            // before output.
                            sb.Append("<tr><td colspan=" + dt.Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria));
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                        }

                        int colspanheader = dt.Columns.Count;

                        
                        // Two header rows. The first shows group names with colspans, plus
                        // rowspan-2 cells for ungrouped columns; the second shows the suffix for
                        // the visible columns.
                        if (isColumnHeader)
                        {
                            sb.Append("<table id='tblCustLink' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                                // A column without an underscore has no group, so its cell spans
                                // both header rows.
                                if (Fstr.IndexOf("_") == -1)
                                {
                                    sb.Append("<td style='padding:5px' rowspan = 2>" + Fstr + "</td>  ");
                                }
                                else
                                {
                                    // Looks ahead one column to find where the current prefix run
                                    // ends. Past the last column the sentinel "_" has an empty
                                    // prefix, so it always closes the open group.
                                    if (j < dt.Columns.Count - 1)
                                    {
                                        Sstr = dt.Columns[j + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        Sstr = "_";
                                    }

                                    // The prefix is captured only at the start of a group (colspan
                                    // 0), so every column in the run is compared against the first
                                    // column's prefix.
                                    if (colspan == 0 && Fstr.IndexOf("_") > 0)
                                    {
                                        SecstringCount = Fstr.Substring(0, Fstr.IndexOf("_"));
                                    }


                                    // For example, with columns Item Link_SrNo, Item Link_Name and
                                    // Item Log_ToDate: SrNo sees a matching next prefix, so
                                    // colspan becomes 1. Name sees "Item Log", so it emits an
                                    // "Item Link" cell with colspan 2 and resets. ToDate meets the
                                    // sentinel and emits "Item Log" with colspan 1.
                                    if (Sstr.IndexOf("_") == -1 || Sstr.Substring(0, Sstr.IndexOf("_")) != SecstringCount)
                                    {
                                        colF = 1;
                                        colspan++;
                                    }
                                    else
                                    {
                                        colspan++;
                                    }
                                    if (colF == 1)
                                    {
                                        sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + colspan + "> " + SecstringCount + "</td>  ");
                                        colspan = 0;
                                        colF = 0;
                                    }
                                }
                            }
                            sb.Append("</tr>");

                            // The second row shows the part after the first underscore, or the
                            // whole name when there is none, since IndexOf gives -1 and Substring
                            // starts at 0.
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                if (j == 0)
                                {
                                    Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + Fstr.Substring(Fstr.IndexOf("_") + 1) + "</td>  ");
                                }
                                else if (j == 1)
                                {
                                    Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + Fstr.Substring(Fstr.IndexOf("_") + 1) + "</td>  ");
                                }                               
                                else if (j > 4)
                                {
                                    Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px;Display:None'> " + Fstr.Substring(Fstr.IndexOf("_") + 1) + "</td>  ");
                                }
                                

                            }
                            sb.Append("</tr>");
                        }
                        string catVal = string.Empty;
                        string catcode = string.Empty;

                        // Each data row becomes one table row. The cell layout depends on each
                        // value's text, not only on its column index.
                        for (int rowcnt = 0; rowcnt <= dt.Rows.Count - 1; rowcnt++)
                        {
                            bool isSecFill = false;
                            sb.Append("<tr class='TableCell'>");
                            for (int colcnt = 0; colcnt <= dt.Columns.Count - 1; colcnt++)
                            {
                                string column_name = dt.Columns[colcnt].ColumnName;
                                string fieldValue = dt.Rows[rowcnt][colcnt].ToString();
                                if (!isSecFill)
                                {
                                    string dataVal = dt.Rows[rowcnt][colcnt].ToString();
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // A value containing a colon is printed as a plain
                                            // cell whatever its column, so the card layout below
                                            // is skipped for it.
                                            if (dataVal.IndexOf(":") >= 0)
                                            {
                                                // A colon at index 14 or 15 keeps the whole value. A
                                                // colon elsewhere shows only the text after the
                                                // first colon, but only when the value contains
                                                // ":{".
                                                if ((dataVal.IndexOf(":")) != 14 && ((dataVal.IndexOf(":")) != 15))
                                                {
                                                    if (!dataVal.Contains(":{"))
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(dataVal) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(dataVal.Substring(dataVal.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(dataVal) + "</td>");
                                                }
                                            }
                                            else if ((dataVal.IndexOf("}") >= 0))
                                            {
                                                sb.Append("<td align='left'  style='padding:5px'>" + HttpUtility.HtmlEncode(dataVal.Substring(dataVal.IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                while ((rowcnt < dt.Rows.Count - 1) && ((dt.Rows.Count) > (rowcnt + k) && (colcnt > 0) && (dt.Rows[rowcnt][1].ToString() == dt.Rows[rowcnt + k][1].ToString()) && (dt.Rows[rowcnt][colcnt].ToString() == dt.Rows[rowcnt + k][colcnt].ToString())))
                                                {
                                                    if (rowcnt == 0)
                                                    {
                                                        count++;
                                                    }
                                                    else if ((rowcnt > 0) && (dt.Rows[rowcnt][1].ToString() != dt.Rows[rowcnt - 1][1].ToString()))
                                                    {
                                                        count++;
                                                    }
                                                    k++;
                                                }

                                                // Column 0 is shown as-is.
                                                if (colcnt == 0)
                                                {
                                                    sb.Append("<td style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(dataVal) + "</td>");
                                                }
                                                else if (colcnt == 1)
                                                {
                                                    // Both handler arguments go through JsText because
                                                    // they sit inside a double-quoted JS string within a
                                                    // single-quoted onclick attribute.
                                                    sb.Append("<td  style='padding:5px' align='left'><table id='tblMain'><tr><td style='padding:5px;font-weight:bold;font-size:16px' align='left' onclick='GetItemLogDetails(\"" + JsText(dt.Rows[rowcnt][4].ToString()) + "\",\"" + JsText(dt.Rows[rowcnt][5].ToString()) + "\")'><a title='Click Here'>");

                                                    sb.Append("  Item Name : " + HttpUtility.HtmlEncode(dataVal) + "</a></td></tr>");
                                                    colcnt++;
                                                    dataVal = dt.Rows[rowcnt][9].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'> Item ID : " + HttpUtility.HtmlEncode(dataVal) + "</td></tr>");

                                                    dataVal = dt.Rows[rowcnt][4].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'> DistributorID : " + HttpUtility.HtmlEncode(dataVal) + "</span></td></tr>");

                                                    dataVal = dt.Rows[rowcnt][colcnt].ToString();
                                                    // The Item Link_SrNo value becomes the id suffix of
                                                    // every input in this card and the argument to its
                                                    // change handlers. The web methods below treat it as
                                                    // a 1-based row position in the session selection
                                                    // table.
                                                    string srNo = HttpUtility.HtmlAttributeEncode(dt.Rows[rowcnt]["Item Link_SrNo"].ToString());
                                                    // Column 2 fills a read-only date-picker input. The
                                                    // value is attribute-encoded because it sits inside
                                                    // value='...'.
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>Inserted Date : <input name ='txtInsertDate" + srNo + "' type ='text' value ='" + HttpUtility.HtmlAttributeEncode(dataVal) + "' id ='txtInsertDate" + srNo + "' class='datepicker' placeholder='Insert Date' autocomplete='off' style='z-index: 99; position: relative; top: 0px; left: 0px; Width:100px' readonly onchange='handleInsertDateChange(" + srNo + ");' /></td></tr>");
                                                    colcnt++;
                                                    dataVal = dt.Rows[rowcnt][colcnt].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'> Distributor Name : " + HttpUtility.HtmlEncode(dataVal) + "</td></tr>");
                                                    colcnt++;
                                                    // These three values are read by column name, not
                                                    // position, so they can sit anywhere in the table.
                                                    string qtyInCaseVal = dt.Rows[rowcnt]["Item Link_QuantityInCase"].ToString();
                                                    string unitFromVolumeVal = dt.Rows[rowcnt]["Item Link_UnitFromVolume"].ToString();
                                                    string dealerEndConversionVal = dt.Rows[rowcnt]["Item Link_DealerEndConversion"].ToString();
                                                    // Any letter case of "true" ticks the box; every
                                                    // other value, including empty or DBNull text,
                                                    // leaves it unticked.
                                                    if (qtyInCaseVal.ToUpper() == "TRUE")
                                                    {
                                                        qtyInCaseVal = "checked";
                                                    }
                                                    else
                                                    {
                                                        qtyInCaseVal = "";

                                                    }
                                                    if (unitFromVolumeVal.ToUpper() == "TRUE")
                                                    {
                                                        unitFromVolumeVal = "checked";
                                                    }
                                                    else
                                                    {
                                                        unitFromVolumeVal = "";

                                                    }
                                                    // The checkbox value carries the row number. The ids
                                                    // combine a fixed prefix with that number so each
                                                    // row's controls stay distinct.
                                                    sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> QuantityInCase : <input type='checkbox'  " + qtyInCaseVal + " id='chkQtyInCase" + srNo + "'  value= '" + srNo + "' onclick='handleQtyChkClick(this);'/> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; UnitFromVolume : <input type='checkbox'  " + unitFromVolumeVal + " id='chkUnitFromVolume" + srNo + "' value= '" + srNo + "' onclick='handleUnitChkClick(this); '/> </td></tr>");
                                                    // The number input has a step of 0.01 and a minimum
                                                    // of 0. Changes go to the handler with the row
                                                    // number, not the new value.
                                                    sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Dealer End Conversion :  <input type='number' step='0.01' min='0' id='txtDealerEndConversion" + srNo + "' value='" + HttpUtility.HtmlAttributeEncode(dealerEndConversionVal) + "' style='Width:60px;' onchange='handleDealerEndConversionChange(" + srNo + ");'/></td></tr>");
                                                    sb.Append("</table></td>");

                                                }
                                                else if (colcnt > 4)
                                                {
                                                    sb.Append("<td style='padding:5px;Display:None' align='left'>" + HttpUtility.HtmlEncode(dataVal) + "</td>");

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");

                        }
                        sb.Append("</table>");
                        Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }

                }

            }
        }
        catch (Exception ex)
        {
            // On an exception the HTML built so far is still returned, which can be a truncated
            // table.
            export.WriteToLog("ItemLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        // sb is created at the start of the try block, so there is always a string to return.
        return sb.ToString();

    }
    /// <summary>
    /// Returns the text before the first underscore, or "" when there is none or when the
    /// underscore is the first character. For example, "Item Link_SrNo" gives "Item Link", while
    /// "_x" and "abc" both give "".
    /// </summary>
    public static string FirstString(string name)
    {
        int len = name.Length;
        int c = name.IndexOf("_");
        if (c > 0)
        {
            return name.Substring(0, c);
        }
        return "";
    }

    /// <summary>
    /// Page method for the browser. It selects the rows of the cached table 0 that match one
    /// distributor id and item code, and returns them as radio-choice HTML, or "" when nothing
    /// matches.
    /// </summary>
    [WebMethod]
    public static string ItemLogDetails(string distId, string custCode)
    {
        DataTable dt = new DataTable();
        DataTable dtrepeat = new DataTable();
        // Reads the data set cached by the last btnGo_Click. When the session has none, the null
        // access below lands in the catch block and "" is returned.
        DataSet dsAll = (DataSet)HttpContext.Current.Session["dsCustomerLinkAuto"];
        // CreateItemLogDetails is an instance method, so a page object is created only to call it.
        ItemLinkAuto link = new ItemLinkAuto();
        string rowaction = string.Empty;

        try
        {
            dt = dsAll.Tables[0];
            dtrepeat = dt.Clone();
            // The two values are placed inside quoted DataTable.Select literals, so the match is
            // exact equality on both columns.
            DataRow[] dr = dt.Select("[Item Log_DistributorID] = '" + distId + "' And [Item Log_ItemCode] = '" + custCode + "'");
            if (dr.Count() > 0)
            {
                dtrepeat = dr.CopyToDataTable();
                // The report title, WC and criteria arguments are not used by
                // CreateItemLogDetails; the two key values are passed again for the selection
                // update.
                rowaction = link.CreateItemLogDetails("Item log", "", "", dtrepeat, true, true, distId, custCode);
            }
            return rowaction;
        }
        catch (Exception)
        {

            return "";
        }

    }

    /// <summary>
    /// Renders one key's rows with a radio button per row. While rendering row 0, it also records
    /// that row in Session["dtOneToOneLinkCust"] as the default choice for the key. The radio value
    /// lists columns 0 to 13 in the same order LinkedItemVerify takes its arguments.
    /// </summary>
    public string CreateItemLogDetails(string ReportTitle, string WC, string Criteria, DataTable oDS, bool isColumnHeader, bool isSrno, string strDistId, string strcustcode)
    {
        ArrayList categoryNameArray = new ArrayList();
        ArrayList DocTypeCodeArray = new ArrayList();
        StringBuilder sb = null;
        string CtegoryName = "";
        Session["ErrorLocation"] = "ItemLog , CreateCustLogDetails Function";
        Session["ErrorPosition"] = "CreateCustLogDetails, Begin";
        string Fstr = "";
        string Sstr = string.Empty;
        string SecstringCount = string.Empty;
        int colspan = 0;
        int colF = 0;
        int count = 1;
        int k = 1;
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
            if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
            {
                Session["ErrorPosition"] = "CreateItemLogDetails Function, After StringBuilder Object";

                int colspanheader = dt.Columns.Count;


                // The group-heading row covers only columns 0 and 1, and the suffix row gives a
                // blank cell over the radio column plus column 2's suffix.
                if (isColumnHeader)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // This uses the same run-length grouping as CreateExportString, limited to the
                    // first two columns.
                    for (int j = 0; j < 2; j++)
                    {
                        Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                        if (Fstr.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + Fstr + "</td>  ");
                        }
                        else
                        {
                            if (j < dt.Columns.Count - 1)
                            {
                                Sstr = dt.Columns[j + 1].ColumnName.ToString().Trim();
                            }
                            else
                            {
                                Sstr = "_";
                            }

                            if (colspan == 0 && Fstr.IndexOf("_") > 0)
                            {
                                SecstringCount = Fstr.Substring(0, Fstr.IndexOf("_"));
                            }


                            if (Sstr.IndexOf("_") == -1 || Sstr.Substring(0, Sstr.IndexOf("_")) != SecstringCount)
                            {
                                colF = 1;
                                colspan++;
                            }
                            else
                            {
                                colspan++;
                            }
                            if (colF == 1)
                            {
                                sb.Append("<td  style='padding:5px' align='center' colspan = " + colspan + "> " + SecstringCount + "</td>  ");
                                colspan = 0;
                                colF = 0;
                            }
                        }
                    }
                    sb.Append("</tr>");

                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    for (int j = 0; j < 3; j++)
                    {
                        if (j == 0)
                        {
                            Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> </td>  ");
                        }                        
                        if (j == 2)
                        {
                            Fstr = dt.Columns[j].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> " + Fstr.Substring(Fstr.IndexOf("_") + 1) + "</td>  ");
                        }
                       
                    }
                    sb.Append("</tr>");
                }
                string catVal = string.Empty;
                string catcode = string.Empty;

                // Each row produces a radio cell followed by a details cell. Only columns 0 and 1
                // start output; the rest are read by index.
                for (int rowcnt = 0; rowcnt <= dt.Rows.Count - 1; rowcnt++)
                {
                    bool isSecFill = false;
                    // Refreshes the colour field from Session on every row. Page_Load's value is
                    // gone by the time this web-method request runs.
                    if (Session["selsalixPartyColor"] != null)
                    {
                        strzylemPartyColor = Session["selsalixPartyColor"].ToString();
                    }
                    // The row index becomes the tr id, so the ids run from row0 upward in display
                    // order.
                    sb.Append("<tr id='row" + rowcnt + "' class='TableCell'>");
                    for (int colcnt = 0; colcnt <= dt.Columns.Count - 1; colcnt++)
                    {
                        string column_name = dt.Columns[colcnt].ColumnName;
                        string fieldValue = dt.Rows[rowcnt][colcnt].ToString();
                        if (!isSecFill)
                        {
                            string dataVal = dt.Rows[rowcnt][colcnt].ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    while ((rowcnt < dt.Rows.Count - 1) && ((dt.Rows.Count) > (rowcnt + k) && (colcnt > 0) && (dt.Rows[rowcnt][1].ToString() == dt.Rows[rowcnt + k][1].ToString()) && (dt.Rows[rowcnt][colcnt].ToString() == dt.Rows[rowcnt + k][colcnt].ToString())))
                                    {
                                        if (rowcnt == 0)
                                        {
                                            count++;
                                        }
                                        else if ((rowcnt > 0) && (dt.Rows[rowcnt][1].ToString() != dt.Rows[rowcnt - 1][1].ToString()))
                                        {
                                            count++;
                                        }
                                        k++;
                                    }

                                    // Row 0 gets its radio and also becomes the default selection
                                    // stored for this key.
                                    if (rowcnt == 0 && colcnt == 0)
                                    {
                                        // The value is a JSON-shaped string of columns 0 to 13.
                                        // Each field is JsText-encoded so quotes inside data
                                        // cannot end the JSON string or the single-quoted
                                        // attribute.
                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='ItemLog' onclick='handleClick(this);'  value= '{ \"distid\":\"" + JsText(dt.Rows[rowcnt][0].ToString()) + "\",\"itemcode\":\"" + JsText(dt.Rows[rowcnt][1].ToString()) + "\",\"selsalixItemyname\":\"" + JsText(dt.Rows[rowcnt][2].ToString()) + "\",\"logitemname\":\"" + JsText(dt.Rows[rowcnt][3].ToString()) + "\",\"logfromdate\":\"" + JsText(dt.Rows[rowcnt][4].ToString()) + "\",\"logtodate\":\"" + JsText(dt.Rows[rowcnt][5].ToString()) + "\",\"logtargetid\":\"" + JsText(dt.Rows[rowcnt][6].ToString()) + "\",\"linkdistributor\":\"" + JsText(dt.Rows[rowcnt][7].ToString()) + "\",\"linkdistid\":\"" + JsText(dt.Rows[rowcnt][8].ToString()) + "\",\"linkitemcode\":\"" + JsText(dt.Rows[rowcnt][9].ToString()) + "\",\"linkitemname\":\"" + JsText(dt.Rows[rowcnt][10].ToString()) + "\",\"linkInsertdate\":\"" + JsText(dt.Rows[rowcnt][11].ToString()) + "\",\"linksrno\":\"" + JsText(dt.Rows[rowcnt][12].ToString()) + "\",\"matchpercentage\":\"" + JsText(dt.Rows[rowcnt][13].ToString()) + "\" }' ></td>");


                                        // The session entry is cleared and then replaced below. If
                                        // the copy or insert throws, the catch block leaves
                                        // Session["dtOneToOneLinkCust"] null.
                                        DataTable dt1 = (DataTable)Session["dtOneToOneLinkCust"];
                                        Session["dtOneToOneLinkCust"] = null;
                                        DataTable dtFinal = dt1.Copy();
                                        // Right after a search, the table is still empty, so row 0
                                        // is appended directly and the flag is turned off.
                                        // Requires Session["checkFirsttime"] to have been set by
                                        // btnGo_Click.
                                        if (Convert.ToBoolean(Session["checkFirsttime"].ToString()))
                                        {
                                            DataRow dtrow = dtFinal.NewRow();
                                            dtrow.ItemArray = dt.Rows[rowcnt].ItemArray;
                                            dtFinal.Rows.Add(dtrow);
                                            dtFinal.AcceptChanges();

                                            Session["dtOneToOneLinkCust"] = dtFinal;
                                            Session["checkFirsttime"] = false;
                                        }
                                        else
                                        {

                                            // On later calls any earlier row for the same
                                            // distributor and item code is deleted first. This
                                            // keeps one selection per key, so reopening a key
                                            // resets it to its first row.
                                            DataRow[] ChkExtists = dtFinal.Select("[Item Log_DistributorID] = '" + strDistId + "' And [Item Log_ItemCode] = '" + strcustcode + "'");
                                            foreach (DataRow dr in ChkExtists)
                                            {
                                                dr.Delete();
                                            }
                                            dtFinal.AcceptChanges();

                                            DataRow newRow = dtFinal.NewRow();
                                            newRow.ItemArray = dt.Rows[rowcnt].ItemArray;
                                            dtFinal.Rows.Add(newRow);
                                            dtFinal.AcceptChanges();
                                            Session["dtOneToOneLinkCust"] = dtFinal;
                                        }

                                    }
                                    else if (rowcnt > 0 && colcnt == 0)
                                    {

                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='ItemLog' onclick='handleClick(this);' value= '{ \"distid\":\"" + JsText(dt.Rows[rowcnt][0].ToString()) + "\",\"itemcode\":\"" + JsText(dt.Rows[rowcnt][1].ToString()) + "\",\"selsalixItemyname\":\"" + JsText(dt.Rows[rowcnt][2].ToString()) + "\",\"logitemname\":\"" + JsText(dt.Rows[rowcnt][3].ToString()) + "\",\"logfromdate\":\"" + JsText(dt.Rows[rowcnt][4].ToString()) + "\",\"logtodate\":\"" + JsText(dt.Rows[rowcnt][5].ToString()) + "\",\"logtargetid\":\"" + JsText(dt.Rows[rowcnt][6].ToString()) + "\",\"linkdistributor\":\"" + JsText(dt.Rows[rowcnt][7].ToString()) + "\",\"linkdistid\":\"" + JsText(dt.Rows[rowcnt][8].ToString()) + "\",\"linkitemcode\":\"" + JsText(dt.Rows[rowcnt][9].ToString()) + "\",\"linkitemname\":\"" + JsText(dt.Rows[rowcnt][10].ToString()) + "\",\"linkInsertdate\":\"" + JsText(dt.Rows[rowcnt][11].ToString()) + "\",\"linksrno\":\"" + JsText(dt.Rows[rowcnt][12].ToString()) + "\",\"matchpercentage\":\"" + JsText(dt.Rows[rowcnt][13].ToString()) + "\" }' ></td>");
                                    }
                                    {
                                        if (colcnt == 1)
                                        {

                                            // The card reads columns 2 and 3 for the two item
                                            // names, column 7 for the linked distributor, columns
                                            // 14 and 15 as read-only flags and column 16 as the
                                            // conversion value. The table needs at least 17
                                            // columns or indexing throws.
                                            dataVal = dt.Rows[rowcnt][colcnt + 1].ToString();
                                            colcnt++;
                                            sb.Append("<td style='padding:2px' align='left'><table id='tblMain'><tr><td style='padding:2px;font-weight:bold;font-size:16px' align='left'> Selsalix Item Name : " + HttpUtility.HtmlEncode(dataVal) + "</td></tr>");
                                            colcnt++;
                                            dataVal = dt.Rows[rowcnt][colcnt].ToString();
                                            sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff' align='left'> Log Item Name : " + HttpUtility.HtmlEncode(dataVal) + "</td></tr>");

                                            dataVal = dt.Rows[rowcnt][7].ToString();
                                            sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Link Distribtor : " + HttpUtility.HtmlEncode(dataVal) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td></tr>");

                                            // As in the main grid, any letter case of "true" ticks
                                            // the box. Here the boxes are disabled because the log
                                            // values are display-only.
                                            string logQtyInCaseVal = dt.Rows[rowcnt][14].ToString();
                                            string logQtyInUnitVal = dt.Rows[rowcnt][15].ToString();
                                            dataVal = dt.Rows[rowcnt][16].ToString();

                                            if (logQtyInCaseVal.ToUpper() == "TRUE")
                                            {
                                                logQtyInCaseVal = "checked";
                                            }
                                            else
                                            {
                                                logQtyInCaseVal = "";
                                            }
                                            if (logQtyInUnitVal.ToUpper() == "TRUE")
                                            {
                                                logQtyInUnitVal = "checked";
                                            }
                                            else
                                            {
                                                logQtyInUnitVal = "";

                                            }
                                            sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> QuantityInCase : <input type='checkbox' disabled " + logQtyInCaseVal + " /> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; UnitFromVolume : <input type='checkbox' disabled " + logQtyInUnitVal + " /> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; DealerEndConversion : " + HttpUtility.HtmlEncode(dataVal) + "</td></tr>");

                                            // Columns 4 and 5 are shown as the log date range.
                                            colcnt++;
                                            dataVal = dt.Rows[rowcnt][colcnt].ToString();
                                            colcnt++;
                                            string dataVal1 = dt.Rows[rowcnt][colcnt].ToString();
                                            colcnt++;
                                            sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Log From Date : " + HttpUtility.HtmlEncode(dataVal) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; Log To Date : " + HttpUtility.HtmlEncode(dataVal1) + "</td></tr></table></td>");

                                            // Columns 7 and 8 are read but not displayed.
                                            colcnt++;
                                            catVal = dt.Rows[rowcnt][colcnt].ToString();
                                            colcnt++;
                                            dataVal = dt.Rows[rowcnt][colcnt].ToString();

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each row closes here whether or not column 1 produced a card.
                    sb.Append("</tr>");

                }
                sb.Append("</table>");
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        return sb.ToString();

    }

    /// <summary>
    /// Records the radio choice the user picked. Any row already stored for the distributor and
    /// item code is removed, and a new row built from the 14 arguments is added. It always returns
    /// "", including when the session table is missing and the null access fails.
    /// </summary>
    [WebMethod]
    public static string LinkedItemVerify(string distid, string Itemcode, string selsalixItemname, string loItemname, string logfromdate, string logtodate, string logtargetid, string linkdistributor, string linkdistid, string linkItemcode, string linkItemname, string linkInsertdate, string linksrno, string matchpercentage)
    {
        string rowaction = string.Empty;
        try
        {
            DataTable dt = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];

            // Matching uses the same two key columns as CreateItemLogDetails, so its default row
            // for the key is replaced.
            DataRow[] ChkExtists = dt.Select("[Item Log_DistributorID] = '" + distid + "' And [Item Log_ItemCode] = '" + Itemcode + "'");
            foreach (DataRow dr in ChkExtists)
            {
                dr.Delete();
            }
            // AcceptChanges removes the rows marked deleted before the new row is added.
            dt.AcceptChanges();

            dt.NewRow(); 

            // Rows.Add assigns values by position, so the argument order must follow columns 0 to
            // 13 of table 0, as in the radio value's key order.
            dt.Rows.Add(distid, Itemcode, selsalixItemname, loItemname, logfromdate, logtodate, logtargetid, linkdistributor, linkdistid, linkItemcode, linkItemname, linkInsertdate, linksrno, matchpercentage);

            dt.AcceptChanges();

            HttpContext.Current.Session["dtOneToOneLinkCust"] = dt;
            rowaction = "";
            return rowaction;
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Runs the same procedure with the auto-link argument set to 'True'. It does not run the
    /// procedure here: it builds the statement text, stores it in Session["Query"] and opens
    /// ItemLinkAndLogMappingAuto.aspx in a new window.
    /// </summary>
    protected void btn_AutoLink_Click(object sender, System.EventArgs e)
    {
        // Logs every click before validation, so the log also shows clicks that fail the date
        // checks.
        export.WriteToLog("ItemLinkAuto","Click Auto Link Button");
        strUserId = Session["UserId"].ToString();
        lblErrorMsg.Text = string.Empty;
        strFromDate = txtFromDate.Text;
        strToDate = txtToDate.Text;

        lblTable.Text = string.Empty;

        // As in btnGo_Click, "0" is sent when no distributor is chosen from the autocomplete.
        if ((txtDistributorName.Text != "") && (hdfDistributorid.Value != ""))
        {
            strCriteria = strCriteria + "Distributor Name:" + txtDistributorName.Text + ", ";
        }
        else
        {
            strCriteria = strCriteria + "Distributor Name: All, ";
            hdfDistributorid.Value = "0";
        }

        if (!string.IsNullOrEmpty(strFromDate))
        {
            strCriteria = " From Date: " + strFromDate + ", ";
        }
        else
        {
            lblErrorMsg.Text = "From date is required \r\n";
        }

        if (!string.IsNullOrEmpty(strToDate))
        {
            strCriteria = strCriteria + "To Date: " + strToDate;
        }
        else
        {
            lblErrorMsg.Text = "To date is required ";
        }

        // The statement is built only when both dates are present.
        if (string.IsNullOrEmpty(lblErrorMsg.Text))
        {

            // Values are inlined as quoted literals with quotes doubled by EscapeSql. The checkbox
            // Booleans are concatenated directly and appear as True or False, in the same argument
            // order as btnGo_Click.
            strExecStatement = "set quoted_identifier off exec prItemLinkingSuggestion '" + EscapeSql(strUserId) + "','" + EscapeSql(hdfDistributorid.Value) + "','" + EscapeSql(strFromDate) + "','" + EscapeSql(strToDate) + "','True','" + chkTransaction.Checked + "','" + chkItemLinkName.Checked + "'";

            // The statement is left in Session["Query"]; the URL carries an empty ID.
            Session["Query"] = strExecStatement;
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=Yes,scrollbarS=Yes,width=1350,height=710');mywin.location.href='ItemLinkAndLogMappingAuto.aspx?ID=';mywin.focus();</script>";
            // Response.Write puts the script ahead of the page markup in the response, so the
            // window opens as soon as the browser runs it.
            Response.Write(s);
        }

    }

    /// <summary>
    /// Stores the QuantityInCase checkbox state for one row of the session selection table. srno is
    /// the 1-based row number rendered into the checkbox ids.
    /// </summary>
    [WebMethod]
    public static string ItemQtyDetails(string srno, string chkstate)
    {

        int rowNo = 0;
        Export export = new Export();
        try
        {
            DataTable dt;
            dt = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
            // For example, srno "3" addresses row index 2. A non-numeric srno or a row beyond the
            // table throws, and the catch block logs it.
            rowNo = (Convert.ToInt32(srno) - 1);
            string qtyInCaseval = "FALSE";
            // Only "1" means ticked, stored as "TRUE"; any other integer stores "FALSE".
            // Non-integer text throws.
            if (Convert.ToInt32(chkstate) == 1)
            {
                qtyInCaseval = "TRUE";
            }
            // An empty table is left unchanged, but "" is still returned as on success.
            if (dt.Rows.Count > 0)
            {
                dt.Rows[rowNo]["Item Link_QuantityInCase"] = qtyInCaseval;
            }
            dt.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dt;
            return "";
        }
        catch (Exception ex)
        {
            // Every outcome returns ""; failures are visible only in the log.
            export.WriteToLog("ItemLinkAuto  :Chk ItemQtyDetails Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Same flow as ItemQtyDetails, writing "TRUE" or "FALSE" into Item Link_UnitFromVolume for row
    /// srno - 1.
    /// </summary>
    [WebMethod]
    public static string ItemVolumeDetails(string srno, string chkstate)
    {

        int rowNo = 0;
        Export export = new Export();
        try
        {
            DataTable dt;
            dt = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
            rowNo = (Convert.ToInt32(srno) - 1);
            string volumeval = "FALSE";
            if (Convert.ToInt32(chkstate) == 1)
            {
                volumeval = "TRUE";
            }
            if (dt.Rows.Count > 0)
            {
                dt.Rows[rowNo]["Item Link_UnitFromVolume"] = volumeval;
            }
            dt.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dt;
            return "";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  :Chk ItemVolumeDetails Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Same row addressing as the checkbox methods. Here chkstate carries the typed conversion
    /// value, which is stored unchanged in Item Link_DealerEndConversion.
    /// </summary>
    [WebMethod]
    public static string LinkDealerEndConversion(string srno, string chkstate)
    {

        int rowNo = 0;
        Export export = new Export();
        try
        {
            DataTable dt;
            dt = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
            rowNo = (Convert.ToInt32(srno) - 1);
            if (dt.Rows.Count > 0)
            {
                // The text is assigned as-is, so any conversion to the column's type happens
                // inside DataRow. A failure there is caught and logged.
                dt.Rows[rowNo]["Item Link_DealerEndConversion"] = chkstate;
            }
            dt.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dt;
            return "";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  : LinkDealerEndConversion Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Accepts a new inserted date for row srno - 1 only when it equals that row's Item Log_ToDate
    /// text exactly. Otherwise the row is left unchanged.
    /// </summary>
    [WebMethod]
   public static string LinkInsertedDate(string srno, string chkstate)
    {

        int rowNo = 0;
        Export export = new Export();
        try
        {
            DataTable dt;
            dt = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
            rowNo = (Convert.ToInt32(srno) - 1);
            string toDateRow = string.Empty;
            if (dt.Rows.Count > 0)
            {
                // Convert.ToString turns DBNull into "", so a row with no To date accepts only an
                // empty chkstate.
                toDateRow = Convert.ToString(dt.Rows[rowNo]["Item Log_ToDate"]);
                // This is an exact string comparison, so the same day written in another format
                // does not match.
                if (toDateRow == chkstate)
                {
                    dt.Rows[rowNo]["Item Link_InsertDate"] = chkstate;
                    toDateRow = chkstate;
                }
            }               
            dt.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dt;
            // Returns the row's To date text in both cases, so the caller can compare it with what
            // it sent. An empty table or any error returns "".
            return toDateRow;
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  : LinkInsertedDate Click", ex.Message);
            return "";
        }
    }
  
}
