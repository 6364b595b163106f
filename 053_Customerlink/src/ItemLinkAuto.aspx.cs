/*
 * Serves a page that fetches item linking suggestions from the prItemLinkingSuggestion stored
 * procedure, renders them as HTML tables, and keeps one chosen link row per item log in session
 * for page script to read and adjust through static web methods. The Go button stores the whole
 * result set under dsCustomerLinkAuto and seeds dtOneToOneLinkCust, an empty table with table 0's
 * columns, along with a checkFirsttime flag. CreateExportString renders every table after the
 * first. ItemLogDetails filters table 0 for one log and renders its candidates through
 * CreateItemLogDetails, which also records that log's first candidate in dtOneToOneLinkCust.
 * LinkedItemVerify replaces a log's chosen row, and the srno methods edit the quantity, volume,
 * conversion and insert-date columns of that table by row position. Export writes the same markup
 * to an .xls file in the page's folder, while Auto Link only builds a statement text, keeps it in
 * session and opens a mapping page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;

public partial class ItemLinkAuto : System.Web.UI.Page
{
    /// <summary>
    /// Used only by the export handler, which passes it the written file when the session's IsExcel
    /// flag is true.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Logger for the instance handlers; the static web methods cannot reach instance fields, so
    /// each one creates its own Export.
    /// </summary>
    Export export = new Export();
    string strUserId = string.Empty;
    string strExportExcel = string.Empty;
    string strQuery = string.Empty;
    string strExecStatement = string.Empty;

    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Readable filter summary built by the Go and Auto Link handlers. ASP.NET creates a new page
    /// object for every request, so this starts empty each time, and the export gets it back
    /// through ViewState.
    /// </summary>
    string strCriteria = string.Empty;
    string connectionString = string.Empty;
    /// <summary>
    /// Holds the selsalixPartyColor setting. Field values do not last between requests, so
    /// Page_Load also saves it to session, where CreateItemLogDetails reads it again.
    /// </summary>
    string strzylemPartyColor = string.Empty;

    /// <summary>
    /// Opened and closed within a single handler; no connection stays open between requests.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();

    /// <summary>
    /// Defaults to false and is set to true only by the export handler. As a result, the on-screen
    /// grid from Go has no "Generated on" line or criteria row, while the exported file has both.
    /// </summary>
    private bool IsHeader;
    /// <summary>
    /// Mirrors the session flag that tells CreateItemLogDetails whether any log has been opened
    /// since the last Go search.
    /// </summary>
    bool checkFirsttime;

    /// <summary>
    /// Setup runs only on the first GET. On postbacks this block is skipped, so the dates the user
    /// typed are kept.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string curdatemonth = DateTime.Now.ToString("dd-MMM-yyyy");
        string curdate = DateTime.Now.ToString("dd-MMM-yyyy");

        if (!Page.IsPostBack)
        {
            // Session must already hold UserId. If it does not, ToString throws and the page fails
            // before any control is filled.
            strUserId = Session["UserId"].ToString();
            conn = new System.Data.Odbc.OdbcConnection(connectionString);
            conn.Open();

            // The NAME column of this settings row holds the default window length in days, stored
            // as text.
            OdbcCommand Noday = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LastNDaysOfItemAutoLink'", conn);
            object result = Noday.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                // int.Parse throws on non-numeric text. Example: a stored 30 fills the boxes with
                // the date 30 days before today and today, and 30 is kept in session as NDays.
                getLastNDays(int.Parse(result.ToString().Trim()));
                Session["NDays"] = int.Parse(result.ToString().Trim());
            }
            else
            {
                // Without the setting, the range runs from the first of this month. In dd-MMM-yyyy
                // with a three-letter month, Substring(3, 8) skips the two-digit day and its dash
                // and keeps month, dash and four-digit year.
                txtFromDate.Text = "01-" + curdatemonth.Substring(3, 8);
                txtToDate.Text = curdate;
            }

            // Read once here and kept in session, because the static ItemLogDetails path can only
            // reach it there.
            OdbcCommand PartycolorCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'selsalixPartyColor'", conn);
            object res = PartycolorCommand.ExecuteScalar();
            if (res != null && res != DBNull.Value)
            {
                strzylemPartyColor = string.Empty;
                strzylemPartyColor = res.ToString().Trim();
                Session["selsalixPartyColor"] = strzylemPartyColor;
            }

            // The connection is used only for the two settings lookups, so it is closed before the
            // page renders.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Verify and export stay hidden until a Go search returns rows.
            btnVerify.Visible = false;
            ImageButton1.Visible = false;
            aceDistributor.ContextKey = "";
        }

    }


    /// <summary>
    /// btnGo_Click = on Go Button Click loads the item linking suggestions for the selected criteria
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {

        // Replaced below by an empty clone of table 0 when rows come back.
        DataTable dtOneToOneLinkCust = new DataTable();
        try
        {


            // Read again because page fields are reset on every postback.
            strUserId = Session["UserId"].ToString();

            lblErrorMsg.Text = string.Empty;
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            string BranchText = String.Empty;
            string strBranch = String.Empty;
            string strDistributorCustomerCode = String.Empty;
            string strOption = String.Empty;
            lblTable.Text = string.Empty;

            // A distributor counts as chosen only when both the typed name and the hidden id are
            // filled. Otherwise the id is forced to 0, and that value is what the procedure
            // receives.
            if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
            {
                strCriteria = strCriteria + "Distributor Name:" + txtDistributorName.Text + ", ";
            }
            else
            {
                strCriteria += "Distributor Name: All, ";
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

            bool transFilter = chkTransaction.Checked;


            // Any validation message blocks the search. When both dates are blank, the to-date
            // message is assigned over the from-date one, so only it shows.
            if (string.IsNullOrEmpty(lblErrorMsg.Text))
            {

                // ODBC binds ? placeholders by position and ignores parameter names, so the order
                // of the AddWithValue calls below must match the procedure's argument order. The
                // fifth argument is fixed to an empty string here; Auto Link passes 'True' in that
                // slot.
                strExecStatement = "set quoted_identifier off exec prItemLinkingSuggestion ?,?,?,?,'',?,?";
                conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                DataSet ds = new DataSet();
                OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(strExecStatement, conn);
                // A timeout of 0 lets the command wait without limit, since the suggestion
                // procedure can run long.
                odbcAdapter.SelectCommand.CommandTimeout = 0;
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", hdfDistributorid.Value);
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                // The check box states go as the strings "True" or "False", not as bit values.
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@Transaction", chkTransaction.Checked.ToString());
                odbcAdapter.SelectCommand.Parameters.AddWithValue("@ItemLinkName", chkItemLinkName.Checked.ToString());
                // Fill opens the closed connection itself and closes it again when done.
                odbcAdapter.Fill(ds);



                // Table 0 holds the item log rows. If the procedure returns no table at all,
                // Tables[0] throws and the catch below only logs it.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }


                else if (ds != null)
                {
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        // Tells CreateItemLogDetails that no log has a stored choice yet, so the
                        // first opened log is added without first searching for an earlier row.
                        checkFirsttime = true;
                        Session["checkFirsttime"] = checkFirsttime;
                        // Clone copies table 0's columns without its rows. Chosen rows are later
                        // moved in by ItemArray and by positional Rows.Add, so this table must
                        // keep table 0's exact column order.
                        dtOneToOneLinkCust = ds.Tables[0].Clone();
                        Session["dtOneToOneLinkCust"] = dtOneToOneLinkCust;
                        // Renders tables 1 onward. IsHeader is false in this request, so no
                        // timestamp or criteria row is added.
                        strExportExcel = CreateExportString("Auto Customer link", "", strCriteria, ds, true, true);
                        lblTable.Text = strExportExcel;
                        btnVerify.Visible = true;
                        ImageButton1.Visible = true;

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
                // Stored even when no rows came back, so a later export or log lookup works on
                // this search's result.
                Session["dsCustomerLinkAuto"] = ds;
                // Kept in ViewState so the export postback can print the same filter summary.
                ViewState["Criteria"] = strCriteria;
            }

        }
        catch (Exception ex)
        {
            // Failures are only logged. The user sees no message, and the grid stays as it was
            // cleared above.
            export.WriteToLog("ItemLinkAuto : btnGo_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        finally
        {
            // Closes the connection if an error left it open.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    #region Export

    /// <summary>
    /// btnExportToExcel_Click is used to export the data to ms excel file
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {

        string strAttachment = string.Empty;
        string strFileName = string.Empty;
        string strExportType = "xls";
        string strExcelExportText = string.Empty;
        string strExcelExportSelect = string.Empty;
        string strFileLoc = string.Empty;
        DataSet dataSetExport = null;
        try
        {
            // strCriteria is empty in this new request, so the summary comes from the value Go
            // saved.
            strCriteria = (string)ViewState["Criteria"];

            strExportType = "xls";
            // With no stored search, nothing is written and no window opens.
            dataSetExport = (DataSet)Session["dsCustomerLinkAuto"];
            if (dataSetExport != null)
            {

                // Example: for UserName u1 the name is u1_AutoCustomerLink_ followed by the year,
                // three-letter month, day, 12-hour hour, minutes and seconds, then .xls. Because
                // hh is a 12-hour hour, two exports twelve hours apart on the same day can produce
                // the same name.
                strFileName = Session["UserName"] + "_AutoCustomerLink_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExportType;

                strAttachment = strFileName;

                strFileLoc = string.Empty;
                // MapPath of a bare name resolves to the page's own folder. That lets the
                // window.open below load the file by the same relative name.
                strFileLoc = Server.MapPath(strAttachment);
                // AppendText would add to an existing file, so any same-named file is removed
                // first.
                if (System.IO.File.Exists(strFileLoc))
                {
                    System.IO.File.Delete(strFileLoc);
                }

                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // Switches CreateExportString to include the timestamp and criteria rows for the
                // file only.
                IsHeader = true;

                if (dataSetExport.Tables.Count > 0)
                {
                    strExcelExportSelect = CreateExportString("Auto Item Link", string.Empty, strCriteria, dataSetExport, true, true);
                }

                // AppendText creates the file when it is missing. The whole markup is written as
                // one line.
                StreamWriter excelDoc = System.IO.File.AppendText(strFileLoc);
                excelDoc.WriteLine(strExcelExportSelect);

                excelDoc.Close();


                // Session must hold IsExcel. If it is missing, ToString throws after the file has
                // been written, and the catch leaves the user with no window.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    genClass.SaveAsExcel(strFileLoc);
                }
                // The file name is put into a single-quoted script string as it is, so it opens as
                // a URL relative to this page.
                string strScript = "<script language=JavaScript>window.open('" + strAttachment + "','AutoItemLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key keeps a second registration in the same request from adding the script
                // twice.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto : btnExportToExcel_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Fills both date boxes with a window that ends today. Example: NDays 7 gives a from date
    /// seven days before today and a to date of today, both in dd-MMM-yyyy. A negative count puts
    /// the from date after today.
    /// </summary>
    public void getLastNDays(int NDays)
    {
        // Current date
        DateTime toDate = DateTime.Today;


        // using any number of days
        TimeSpan days = new TimeSpan(NDays, 0, 0, 0);

        // start date
        DateTime fromDate = toDate.Subtract(days);
        txtFromDate.Text = fromDate.ToString("dd-MMM-yyyy");
        txtToDate.Text = toDate.ToString("dd-MMM-yyyy");

    }

    /// <summary>
    /// Builds the HTML for the tables after the first in oDS: a two-row grouped header, then one
    /// row per data row. In each data row, columns 1 to 4 and column 9 are folded into one detail
    /// cell with editable inputs, and columns after 4 are hidden. On an exception it returns
    /// whatever markup was built so far.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList arrLinksKey = new ArrayList();
        ArrayList arrRows = new ArrayList();
        StringBuilder sb = null;
        string strColumnName = "";
        // Breadcrumbs kept in session so other code can see how far this method got.
        Context.Session["ErrorLocation"] = "ItemLinkAuto , Export_Master_ItemLinkAuto Function";
        Context.Session["ErrorPosition"] = "Export_Master_ItemLinkAuto, Begin";

        string GroupText = "";
        string nextcolname = string.Empty;

        int groupcol = 0;
        int textalign = 0;
        int srno = 1;
        int j = 1;


        DataTable dtable = new DataTable();
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            // In the Go view IsHeader is false, so the builder starts empty.
            if (IsHeader)
            {
                sb.Append("Generated on " + DateTime.Now.ToString());
            }

            // Starts at index 1, so table 0, the item log rows, is never rendered here.
            // ItemLogDetails is the only reader of table 0.
            for (int idxTable = 1; idxTable < oDS.Tables.Count; idxTable++)
            {
                // Puts a break between consecutive rendered tables, and after the timestamp line
                // when one was written.
                if (sb.Length > 0)
                {
                    sb.Append("<br/>");
                }

                dtable = oDS.Tables[idxTable];
                // Tables with no rows or only one column are skipped completely, with no header.
                if (dtable.Rows.Count > 0 && dtable.Columns.Count > 1)
                {

                    for (int i = 0; i < dtable.Columns.Count; i++)
                    {
                        string Columnname = dtable.Columns[i].ColumnName.ToString();

                        if (Columnname.Contains("_"))
                        {

                            bool isExist = true;
                            bool isExisttt = true;
                            string strLinksKey = Columnname;
                            string rowcol = FirstString(Columnname);
                            if (arrLinksKey.Count > 0)
                            {
                                for (int index = 0; index < arrLinksKey.Count; index++)
                                {

                                    string LinksKey = (string)arrLinksKey[index];
                                    if (LinksKey == rowcol)
                                    {
                                        isExist = false;
                                    }
                                    else
                                    {
                                        isExist = true;
                                    }
                                }
                                if (isExist == true)
                                {
                                    arrLinksKey.Add(rowcol);
                                }
                            }
                            else if (arrLinksKey.Count == 0)
                            {
                                arrLinksKey.Add(rowcol);
                            }

                            if (arrRows.Count > 0)
                            {
                                for (int idxRows = 0; idxRows < arrRows.Count; idxRows++)
                                {

                                    string strRow = (string)arrRows[idxRows];
                                    if (strRow == strLinksKey)
                                    {
                                        isExisttt = false;

                                    }
                                    else
                                    {
                                        isExisttt = true;
                                    }
                                }
                                if (isExisttt == true)
                                {

                                    arrRows.Add(strLinksKey);
                                }
                            }
                            else if (arrRows.Count == 0)
                            {

                                arrRows.Add(strLinksKey);
                            }

                        }
                    }

                    if (oDS.Tables.Count > 0)
                    {
                        Context.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                        if (IsHeader)
                        {
                            // The filter summary is HTML-encoded, so characters such as < in a
                            // distributor name show as text.
                            sb.Append("<table class='table'><table>");
                            sb.Append("<tr><td colspan=" + dtable.Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria));
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                        }

                        int colsCount = dtable.Columns.Count;
                        if (isColumnHeader)
                        {
                            // Column headers are written only when the caller asks; both callers
                            // in this page pass true.
                            sb.Append("<table id='tblCustLink' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");

                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            // The first header row merges consecutive columns that share the
                            // prefix before the first underscore. Example: Item Link_A, Item
                            // Link_B, Item Link_C become one cell Item Link with colspan 3.
                            for (int i = 0; i < dtable.Columns.Count; i++)
                            {
                                strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                                if (strColumnName.IndexOf("_") == -1)
                                {
                                    // A column name without an underscore spans both header rows
                                    // and has no group.
                                    sb.Append("<td style='padding:5px' rowspan = 2>" + strColumnName + "</td>  ");
                                }
                                else
                                {
                                    if (i < dtable.Columns.Count - 1)
                                    {
                                        nextcolname = dtable.Columns[i + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        // The "_" sentinel has an empty prefix, which differs from
                                        // any real group name, so the last column always closes
                                        // its group.
                                        nextcolname = "_";
                                    }
                                    // GroupText is taken only at the start of a run, when groupcol
                                    // is 0. Later columns in the run are matched against it.
                                    if (groupcol == 0 && strColumnName.IndexOf("_") > 0)
                                    {
                                        GroupText = strColumnName.Substring(0, strColumnName.IndexOf("_"));
                                    }
                                    // Closes the run when the next column has no underscore or a
                                    // different prefix. Example: after Item Link_C comes Dist_X,
                                    // whose prefix Dist differs, so the Item Link cell is written.
                                    if (nextcolname.IndexOf("_") == -1 || nextcolname.Substring(0, nextcolname.IndexOf("_")) != GroupText)
                                    {
                                        textalign = 1;
                                        groupcol++;
                                    }
                                    else
                                    {
                                        groupcol++;
                                    }
                                    if (textalign == 1)
                                    {
                                        sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + groupcol + "> " + GroupText + "</td>  ");

                                        groupcol = 0;
                                        textalign = 0;
                                    }
                                }
                            }


                            sb.Append("</tr>");

                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                            // The second header row labels only columns 0, 1 and those after 4.
                            // Columns 2 to 4 get no label because their values are folded into
                            // column 1's cell, and columns after 4 are hidden.
                            for (int i = 0; i < dtable.Columns.Count; i++)
                            {
                                if (i == 0)
                                {
                                    strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                                    // For a name without an underscore IndexOf returns -1, so
                                    // Substring(0) keeps the whole name.
                                    sb.Append("<td  style='padding:5px'> " + strColumnName.Substring(strColumnName.IndexOf("_") + 1) + "</td>  ");

                                }
                                else if (i == 1)
                                {
                                    strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + strColumnName.Substring(strColumnName.IndexOf("_") + 1) + "</td>  ");

                                }
                                else if (i > 4)
                                {
                                    strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px;Display:None'> " + strColumnName.Substring(strColumnName.IndexOf("_") + 1) + "</td>  ");

                                }
                            }

                            sb.Append("</tr>");
                        }

                        string phrase = "";
                        string output = "";

                        // One table row per data row. The j1 jumps inside the column-1 branch
                        // decide which columns get cells of their own.
                        for (int i = 0; i <= dtable.Rows.Count - 1; i++)
                        {
                            bool bColSpan = false;
                            sb.Append("<tr class='TableCell'>");
                            for (int j1 = 0; j1 <= dtable.Columns.Count - 1; j1++)
                            {
                                string columnname = dtable.Columns[j1].ColumnName;
                                string cell = dtable.Rows[i][j1].ToString();

                                if (!bColSpan)
                                {
                                    string sCellText = dtable.Rows[i][j1].ToString();
                                    if (isSrno)
                                    {

                                        if (isColumnHeader)
                                        {
                                            // Text with a colon is shown whole unless it contains
                                            // ":{", in which case only the part after the first
                                            // colon is shown. A colon at index 14 or 15 always
                                            // keeps the whole text. Example: A:{B shows {B.
                                            if (sCellText.IndexOf(":") >= 0)
                                            {
                                                if (sCellText.IndexOf(":") != 14 && sCellText.IndexOf(":") != 15)
                                                {
                                                    if (!sCellText.Contains(":{"))
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(sCellText) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(sCellText.Substring(sCellText.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(sCellText) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // Text with a closing brace shows only what follows
                                                // its first brace; for example x}y shows y. Both the
                                                // colon and brace checks run before the column
                                                // branches, so such text in any column, even column
                                                // 1, gets a plain cell instead of the detail cell.
                                                if (sCellText.IndexOf("}") >= 0)
                                                {
                                                    sb.Append("<td align='left'  style='padding:5px'>" + HttpUtility.HtmlEncode(sCellText.Substring(sCellText.IndexOf("}") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    while (i < dtable.Rows.Count - 1 && dtable.Rows.Count > i + j && j1 > 0 && dtable.Rows[i][1].ToString() == dtable.Rows[i + j][1].ToString() && dtable.Rows[i][j1].ToString() == dtable.Rows[i + j][j1].ToString())
                                                    {

                                                        if (i == 0)
                                                        {
                                                            srno = srno + 1;
                                                        }
                                                        else if (i > 0 && dtable.Rows[i][1].ToString() != dtable.Rows[i - 1][1].ToString())
                                                        {

                                                            srno = srno + 1;
                                                        }
                                                        j++;
                                                    }


                                                    // Column 0 is shown as plain text.
                                                    if (j1 == 0)
                                                    {

                                                        sb.Append("<td style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(sCellText) + "</td>");

                                                    }
                                                    else if (j1 == 1)
                                                    {
                                                        // The first line of column 1's detail cell carries
                                                        // the item name. EncodeScriptValue makes columns 4
                                                        // and 5 safe inside the quoted arguments of the
                                                        // click call.
                                                        sb.Append("<td  style='padding:5px' align='left'><table id='tblMain'><tr><td style='padding:5px;font-weight:bold;font-size:16px' align='left' onclick='GetItemLogDetails(\"" + EncodeScriptValue(dtable.Rows[i][4]) + "\",\"" + EncodeScriptValue(dtable.Rows[i][5]) + "\")'><a title='Click Here'>  Item Name : " + HttpUtility.HtmlEncode(sCellText) + "</a></td></tr>");
                                                        j1++;
                                                        // Column 9 is read out of order to show the item ID
                                                        // under the name.
                                                        sCellText = dtable.Rows[i][9].ToString();
                                                        sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'> Item ID : " + HttpUtility.HtmlEncode(sCellText) + "</td></tr>");

                                                        // Column 4 is shown as DistributorID in the detail
                                                        // cell, so it gets no cell of its own.
                                                        sCellText = dtable.Rows[i][4].ToString();
                                                        sb.Append("<tr><td style='padding:5px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'> DistributorID : " + HttpUtility.HtmlEncode(sCellText) + "</span></td></tr>");
                                                        // j1 is now 2, so column 2 fills the inserted-date
                                                        // box.
                                                        sCellText = dtable.Rows[i][j1].ToString();

                                                        // The serial number makes every input id unique per
                                                        // row and is passed to the change handlers. The srno
                                                        // web methods treat such a number as a 1-based row
                                                        // position in dtOneToOneLinkCust.
                                                        string strSrNo = HttpUtility.HtmlAttributeEncode(dtable.Rows[i]["Item Link_SrNo"].ToString());
                                                        // The box is readonly, so it can be changed only
                                                        // through the datepicker, which fires
                                                        // handleInsertDateChange with this row's number.
                                                        sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>Inserted Date : <input name ='txtInsertDate" + strSrNo + "' type ='text' value ='" + HttpUtility.HtmlAttributeEncode(sCellText) + "' id ='txtInsertDate" + strSrNo + "' class='datepicker' placeholder='Insert Date' autocomplete='off' style='z-index: 99; position: relative; top: 0px; left: 0px; Width:100px' readonly onchange='handleInsertDateChange(" + strSrNo + ");' /></td></tr>");

                                                        j1++;

                                                        // j1 is now 3, so column 3 is shown as the
                                                        // distributor name.
                                                        sCellText = dtable.Rows[i][j1].ToString();
                                                        sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'> Distributor Name : " + HttpUtility.HtmlEncode(sCellText) + "</td></tr>");

                                                        // j1 becomes 4, and the loop's own increment then
                                                        // moves to 5. So columns 2 to 4 never get separate
                                                        // cells, which matches the labels left out of the
                                                        // second header row.
                                                        j1++;


                                                        // These three values are read by column name, so
                                                        // they do not depend on column position.
                                                        string QtyInCase = dtable.Rows[i]["Item Link_QuantityInCase"].ToString();
                                                        string UnitFromVolume = dtable.Rows[i]["Item Link_UnitFromVolume"].ToString();
                                                        sCellText = dtable.Rows[i]["Item Link_DealerEndConversion"].ToString();
                                                        // The check compares text case-insensitively.
                                                        // Example: a Boolean true prints as True, which
                                                        // upper-cases to TRUE and sets checked; anything
                                                        // else, DBNull included, leaves the box unchecked.
                                                        if (QtyInCase.ToUpper() == "TRUE")
                                                        {
                                                            QtyInCase = "checked";
                                                        }
                                                        else
                                                        {
                                                            QtyInCase = "";
                                                        }

                                                        if (UnitFromVolume.ToUpper() == "TRUE")
                                                        {
                                                            UnitFromVolume = "checked";
                                                        }
                                                        else
                                                        {
                                                            UnitFromVolume = "";
                                                        }
                                                        // Each checkbox's value is the row's serial number,
                                                        // so the click handler receives it through the
                                                        // element.
                                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> QuantityInCase : <input type='checkbox'  " + QtyInCase + " id='chkQtyInCase" + strSrNo + "'  value= '" + strSrNo + "' onclick='handleQtyChkClick(this);'/> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; UnitFromVolume : <input type='checkbox'  " + UnitFromVolume + " id='chkUnitFromVolume" + strSrNo + "' value= '" + strSrNo + "' onclick='handleUnitChkClick(this); '/> </td></tr>");
                                                        // The number input accepts two decimal places and no
                                                        // negative values in the browser. Changes report the
                                                        // row's serial number.
                                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Dealer End Conversion :  <input type='number' step='0.01' min='0' id='txtDealerEndConversion" + strSrNo + "' value='" + HttpUtility.HtmlAttributeEncode(sCellText) + "' style='Width:60px;' onchange='handleDealerEndConversionChange(" + strSrNo + ");'/></td></tr>");
                                                        sb.Append("</table></td>");

                                                    }
                                                    else if (j1 > 4)
                                                    {
                                                        sb.Append("<td style='padding:5px;Display:None' align='left'>" + HttpUtility.HtmlEncode(sCellText) + "</td>");

                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            sb.Append("</tr>");

                        }

                        // Closes the grid table opened with the column header.
                        sb.Append("</table>");

                        Context.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged. The caller still gets the partial markup built so far.
            export.WriteToLog("ItemLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the text before the first underscore, or an empty string when there is none or it is
    /// the first character. Example: Item Link_SrNo gives Item Link, and _X gives an empty string.
    /// </summary>
    public static string FirstString(string name)
    {
         int length = name.Length;
        int indexOfUnderscore = name.IndexOf("_");
        if (indexOfUnderscore > 0)
            return name.Substring(0, indexOfUnderscore);
        else
            return "";
    }

    /// <summary>
    /// Escapes for a JavaScript string first and then for an HTML attribute. The browser undoes the
    /// HTML layer before the script runs, so this order is needed. Null and DBNull become an empty
    /// string.
    /// </summary>
    private static string EncodeScriptValue(object value)
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(value)));
    }

    /// <summary>
    /// Page method that returns the candidate markup for one item log. It filters table 0 of the
    /// stored search to rows whose distributor id and item code match, as text.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string ItemLogDetails(string distId, string custCode)
    {
        DataTable dtLedger = new DataTable();
        DataTable dtSelectRow = new DataTable();
        // This is the dataset saved by the last Go search. Before any search it is null, and the
        // next step throws into the catch.
        DataSet dsCust = (DataSet)HttpContext.Current.Session["dsCustomerLinkAuto"];
        // A new page object is created only to call the instance renderer. It has no controls of
        // its own; the renderer uses only session values and the row data.
        ItemLinkAuto AutoCustomerLink = new ItemLinkAuto();
        string result = string.Empty;

        
        DataRow[] foundRows;
        try
        {

            dtLedger = dsCust.Tables[0];
            DataTable dtCurrentTable = dtLedger.Clone();
            // Both values are compared as quoted strings in the DataTable filter expression.
            foundRows = dtLedger.Select("[Item Log_DistributorID] = '" + distId + "' And [Item Log_ItemCode] = '" + custCode + "'");

            // With no matching rows the result stays empty and no session state changes.
            if (foundRows.Count() > 0)
            {
                // CopyToDataTable keeps table 0's columns. So the renderer's positional column
                // use, and the row copy into dtOneToOneLinkCust, line up with the clone made by
                // Go.
                dtCurrentTable = foundRows.CopyToDataTable();
                // Passing true for both flags is what makes the renderer emit headers and the
                // radio cells.
                result = AutoCustomerLink.CreateItemLogDetails("Item log", string.Empty, string.Empty, dtCurrentTable, true, true, distId, custCode);
            }
            return result;
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Renders one log's candidates as radio rows with a two-column layout. As a side effect, the
    /// first candidate row replaces this log's entry in the session table dtOneToOneLinkCust, so
    /// each opened log has a default choice before the user picks one.
    /// </summary>
    public string CreateItemLogDetails(string ReportTitle, string WC, string Criteria, DataTable oDS, bool isColumnHeader, bool isSrno, string strDistId, string strcustcode)
    {

        ArrayList arrLinksKey = new ArrayList();
        ArrayList arrRows = new ArrayList();
        StringBuilder sb = null;
        string strColumnName = "";
        Context.Session["ErrorLocation"] = "ItemLog , CreateCustLogDetails Function";
        Context.Session["ErrorPosition"] = "CreateCustLogDetails, Begin";

        string GroupText = "";
        string nextcolname = string.Empty;

        int groupcol = 0;
        int textalign = 0;
        int Sno = 1;
        int j = 1;


        DataTable dtable = new DataTable();
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();

            if (sb.Length > 0)
            {
                sb.Append("<br/>");
            }

            dtable = oDS;
            // A filtered table with no rows or one column returns an empty string and leaves the
            // session untouched.
            if (dtable.Rows.Count > 0 && dtable.Columns.Count > 1)
            {



                Context.Session["ErrorPosition"] = "CreateItemLogDetails Function, After StringBuilder Object";
                int colsCount = dtable.Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // Only columns 0 and 1 are considered for the grouped first header row,
                    // matching the two cells each data row has.
                    for (int i = 0; i < 2; i++)
                    {
                        strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                        if (strColumnName.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + strColumnName + "</td>  ");
                        }
                        else
                        {
                            if (i < dtable.Columns.Count - 1)
                            {
                                nextcolname = dtable.Columns[i + 1].ColumnName.ToString().Trim();
                            }
                            else
                            {
                                nextcolname = "_";
                            }
                            if (groupcol == 0 && strColumnName.IndexOf("_") > 0)
                            {
                                GroupText = strColumnName.Substring(0, strColumnName.IndexOf("_"));
                            }
                            if (nextcolname.IndexOf("_") == -1 || nextcolname.Substring(0, nextcolname.IndexOf("_")) != GroupText)
                            {
                                textalign = 1;
                                groupcol++;
                            }
                            else
                            {
                                groupcol++;
                            }
                            if (textalign == 1)
                            {
                                sb.Append("<td  style='padding:5px' align='center' colspan = " + groupcol + "> " + GroupText + "</td>  ");

                                groupcol = 0;
                                textalign = 0;
                            }
                        }
                    }


                    sb.Append("</tr>");


                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                    // The second header row has a blank cell over the radio column and the suffix
                    // of column 2's name over the detail cell.
                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0)
                        {
                            strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> </td>  ");

                        }
                        if (i == 2)
                        {
                            strColumnName = dtable.Columns[i].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> " + strColumnName.Substring(strColumnName.IndexOf("_") + 1) + "</td>  ");

                        }
                    }

                    sb.Append("</tr>");
                }

                string phrase = "";
                string output = "";
                for (int i = 0; i <= dtable.Rows.Count - 1; i++)
                {
                    bool bColSpan = false;
                    if (Session["selsalixPartyColor"] != null)
                    {
                        strzylemPartyColor = Session["selsalixPartyColor"].ToString();
                    }

                    // The row index gives each row a distinct element id.
                    sb.Append(@"<tr id='row" + i + @"' class='TableCell'>");
                    for (int j1 = 0; j1 <= dtable.Columns.Count - 1; j1++)
                    {
                        string columnname = dtable.Columns[j1].ColumnName;
                        string cell = dtable.Rows[i][j1].ToString();

                        if (!bColSpan)
                        {
                            string sCellText = dtable.Rows[i][j1].ToString();
                            if (isSrno)
                            {

                                if (isColumnHeader)
                                {
                                    while (i < dtable.Rows.Count - 1 && dtable.Rows.Count > i + j && j1 > 0 && dtable.Rows[i][1].ToString() == dtable.Rows[i + j][1].ToString() && dtable.Rows[i][j1].ToString() == dtable.Rows[i + j][j1].ToString())
                                    {

                                        if (i == 0)
                                        {
                                            Sno = Sno + 1;
                                        }
                                        else if (i > 0 && dtable.Rows[i][1].ToString() != dtable.Rows[i - 1][1].ToString())
                                        {

                                            Sno = Sno + 1;
                                        }
                                        j++;
                                    }
                                    // The radio value is JSON built from columns 0 to 13. Its keys
                                    // are LinkedItemVerify's parameters, in their order, so column
                                    // order in table 0 must not change.
                                    if (i == 0 && j1 == 0)
                                    {
                                        // The value is a single-quoted attribute.
                                        // EncodeScriptValue escapes each value for JavaScript and
                                        // then for HTML, so quotes in the data stay inside the
                                        // JSON.
                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='ItemLog' onclick='handleClick(this);'  value= '{ \"distid\":\"" + EncodeScriptValue(dtable.Rows[i][0]) + "\",\"Itemcode\":\"" + EncodeScriptValue(dtable.Rows[i][1]) + "\",\"selsalixItemname\":\"" + EncodeScriptValue(dtable.Rows[i][2]) + "\",\"loItemname\":\"" + EncodeScriptValue(dtable.Rows[i][3]) + "\",\"logfromdate\":\"" + EncodeScriptValue(dtable.Rows[i][4]) + "\",\"logtodate\":\"" + EncodeScriptValue(dtable.Rows[i][5]) + "\",\"logtargetid\":\"" + EncodeScriptValue(dtable.Rows[i][6]) + "\",\"linkdistributor\":\"" + EncodeScriptValue(dtable.Rows[i][7]) + "\",\"linkdistid\":\"" + EncodeScriptValue(dtable.Rows[i][8]) + "\",\"linkItemcode\":\"" + EncodeScriptValue(dtable.Rows[i][9]) + "\",\"linkItemname\":\"" + EncodeScriptValue(dtable.Rows[i][10]) + "\",\"linkInsertdate\":\"" + EncodeScriptValue(dtable.Rows[i][11]) + "\",\"linksrno\":\"" + EncodeScriptValue(dtable.Rows[i][12]) + "\",\"matchpercentage\":\"" + EncodeScriptValue(dtable.Rows[i][13]) + "\" }' ></td>");

                                        // The session is cleared here and filled again below. If
                                        // anything throws before then, for example when Go has not
                                        // run and the table is null, the session is left empty.
                                        DataTable dtOneToOneLinkCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];
                                        HttpContext.Current.Session["dtOneToOneLinkCust"] = null;
                                        // Copy keeps the rows chosen for the other logs.
                                        DataTable dtOneToOneLinkCust1 = dtOneToOneLinkCust.Copy();
                                        // Session must hold checkFirsttime, which only Go sets. On
                                        // the first log opened after Go, the row is added without
                                        // any search.
                                        if (Convert.ToBoolean(Session["checkFirsttime"].ToString()))
                                        {
                                            DataRow drnew = dtOneToOneLinkCust1.NewRow();
                                            // ItemArray copies values by position. That works
                                            // because both tables have table 0's columns in the
                                            // same order.
                                            drnew.ItemArray = dtable.Rows[i].ItemArray;
                                            dtOneToOneLinkCust1.Rows.Add(drnew);
                                            dtOneToOneLinkCust1.AcceptChanges();

                                            Session["dtOneToOneLinkCust"] = dtOneToOneLinkCust1;
                                            Session["checkFirsttime"] = false;
                                        }
                                        else
                                        {
                                            DataRow[] foundRows;
                                            // This log's earlier choice is replaced by its first
                                            // suggestion.
                                            foundRows = dtOneToOneLinkCust1.Select("[Item Log_DistributorID] = '" + strDistId + "' And [Item Log_ItemCode] = '" + strcustcode + "'");
                                            // Delete only marks the rows. AcceptChanges then
                                            // removes them, so after the add this log has exactly
                                            // one chosen row.
                                            foreach (DataRow dr in foundRows)
                                                dr.Delete();
                                            dtOneToOneLinkCust1.AcceptChanges();
                                            DataRow dr1 = dtOneToOneLinkCust1.NewRow();
                                            dr1.ItemArray = dtable.Rows[i].ItemArray;
                                            dtOneToOneLinkCust1.Rows.Add(dr1);
                                            dtOneToOneLinkCust1.AcceptChanges();

                                            Session["dtOneToOneLinkCust"] = dtOneToOneLinkCust1;
                                        }
                                    }
                                    else if (i > 0 && j1 == 0)
                                    {
                                        // Other candidates get the same radio but leave the
                                        // session unchanged. Only the first row is stored as the
                                        // default.
                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='ItemLog' onclick='handleClick(this);' value= '{ \"distid\":\"" + EncodeScriptValue(dtable.Rows[i][0]) + "\",\"Itemcode\":\"" + EncodeScriptValue(dtable.Rows[i][1]) + "\",\"selsalixItemname\":\"" + EncodeScriptValue(dtable.Rows[i][2]) + "\",\"loItemname\":\"" + EncodeScriptValue(dtable.Rows[i][3]) + "\",\"logfromdate\":\"" + EncodeScriptValue(dtable.Rows[i][4]) + "\",\"logtodate\":\"" + EncodeScriptValue(dtable.Rows[i][5]) + "\",\"logtargetid\":\"" + EncodeScriptValue(dtable.Rows[i][6]) + "\",\"linkdistributor\":\"" + EncodeScriptValue(dtable.Rows[i][7]) + "\",\"linkdistid\":\"" + EncodeScriptValue(dtable.Rows[i][8]) + "\",\"linkItemcode\":\"" + EncodeScriptValue(dtable.Rows[i][9]) + "\",\"linkItemname\":\"" + EncodeScriptValue(dtable.Rows[i][10]) + "\",\"linkInsertdate\":\"" + EncodeScriptValue(dtable.Rows[i][11]) + "\",\"linksrno\":\"" + EncodeScriptValue(dtable.Rows[i][12]) + "\",\"matchpercentage\":\"" + EncodeScriptValue(dtable.Rows[i][13]) + "\" }' ></td>");
                                    }
                                    // The detail cell starts at column 2. j1 is moved forward by
                                    // hand, so the loop does not revisit the columns shown here.
                                    if (j1 == 1)
                                    {
                                        sCellText = dtable.Rows[i][2].ToString();
                                        j1 = 2;
                                        sb.Append("<td style='padding:2px' align='left'><table id='tblMain'><tr><td style='padding:2px;font-weight:bold;font-size:16px' align='left'> Selsalix Item Name : " + HttpUtility.HtmlEncode(sCellText) + "</td></tr>");
                                        j1++;
                                        sCellText = dtable.Rows[i][j1].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff' align='left'> Log Item Name : " + HttpUtility.HtmlEncode(sCellText) + "</td></tr>");

                                        sCellText = dtable.Rows[i][7].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Link Distribtor : " + HttpUtility.HtmlEncode(sCellText) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td></tr>");

                                        // Unlike CreateExportString, the quantity, volume and
                                        // conversion values come from fixed positions 14 to 16.
                                        // The checkboxes are disabled, so here they only display
                                        // state.
                                        string QtyInCase = dtable.Rows[i][14].ToString();
                                        string UnitFromVolume = dtable.Rows[i][15].ToString();
                                        sCellText = dtable.Rows[i][16].ToString();
                                        if (QtyInCase.ToUpper() == "TRUE")
                                        {
                                            QtyInCase = "checked";
                                        }
                                        else
                                        {
                                            QtyInCase = "";
                                        }

                                        if (UnitFromVolume.ToUpper() == "TRUE")
                                        {
                                            UnitFromVolume = "checked";
                                        }
                                        else
                                        {
                                            UnitFromVolume = "";
                                        }
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> QuantityInCase : <input type='checkbox' disabled " + QtyInCase + " /> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; UnitFromVolume : <input type='checkbox' disabled " + UnitFromVolume + " /> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; DealerEndConversion : " + HttpUtility.HtmlEncode(sCellText) + "</td></tr>");
                                        j1++;

                                        // j1 is 4 and then 5 here, giving the log's from and to
                                        // dates.
                                        sCellText = dtable.Rows[i][j1].ToString();
                                        j1++;
                                        string Todate = dtable.Rows[i][j1].ToString();
                                        j1++;




                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Log From Date : " + HttpUtility.HtmlEncode(sCellText) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; Log To Date : " + HttpUtility.HtmlEncode(Todate) + "</td></tr></table></td>");
                                        // j1 ends at 8, and the loop moves on to 9. Columns 9
                                        // onward fall into no branch, so each row has exactly two
                                        // cells.
                                        j1++;

                                        sCellText = dtable.Rows[i][j1].ToString();
                                        j1++;

                                        sCellText = dtable.Rows[i][j1].ToString();
                                    }
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");

                }
                sb.Append("</table>");

                Context.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto.aspx.cs:In Export_Master_Report() Function", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Page method that records the user's choice for one log. It removes that log's current row
    /// from the session table and adds a row built from the 14 given values.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string LinkedItemVerify(string distid, string Itemcode, string selsalixItemname, string loItemname, string logfromdate, string logtodate, string logtargetid, string linkdistributor, string linkdistid, string linkItemcode, string linkItemname, string linkInsertdate, string linksrno, string matchpercentage)
    {
        string result = string.Empty;
        DataTable dtOneToOneLinkCust;
        try
        {

            // The session table must exist. It is created by Go, so calling this before a search
            // throws into the catch.
            dtOneToOneLinkCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];

            DataRow[] foundRows;
            // Matching is by the log's distributor id and item code, the same key
            // CreateItemLogDetails uses.
            foundRows = dtOneToOneLinkCust.Select("[Item Log_DistributorID] = '" + distid + "' And [Item Log_ItemCode] = '" + Itemcode + "'");
            foreach (DataRow dr in foundRows)
                dr.Delete();
            dtOneToOneLinkCust.AcceptChanges();

            DataRow drver = dtOneToOneLinkCust.NewRow();
            // Rows.Add fills columns by position, so the parameter order must match table 0's
            // first 14 columns. Columns after those keep their default values. A string the column
            // type cannot convert throws, and the method returns an empty string.
            drver = dtOneToOneLinkCust.Rows.Add(distid, Itemcode, selsalixItemname, loItemname, logfromdate, logtodate, logtargetid, linkdistributor, linkdistid, linkItemcode, linkItemname, linkInsertdate, linksrno, matchpercentage);
            dtOneToOneLinkCust.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtOneToOneLinkCust;

            // Success and failure both return an empty string, so the caller cannot tell them
            // apart.
            return result;
        }
        catch (Exception)
        {
            return "";
        }
    }

    #endregion




    /// <summary>
    /// Runs the same filter checks as Go but executes nothing. It keeps a procedure call text in
    /// session and opens ItemLinkAndLogMappingAuto.aspx in a new window.
    /// </summary>
    protected void btn_AutoLink_Click(object sender, EventArgs e)
    {
        export.WriteToLog("ItemLinkAuto", "Click Auto Link Button");

        strUserId = Session["UserId"].ToString();
        lblErrorMsg.Text = string.Empty;
        strFromDate = txtFromDate.Text;
        strToDate = txtToDate.Text;

        lblTable.Text = string.Empty;



        // The same distributor rule as Go applies: without both the name and the hidden id, the id
        // becomes 0.
        if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
        {
            strCriteria = strCriteria + "Distributor Name:" + txtDistributorName.Text + ", ";
        }
        else
        {
            strCriteria += "Distributor Name: All, ";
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

        if (string.IsNullOrEmpty(lblErrorMsg.Text))
        {

            // Values are embedded as quoted literals with single quotes doubled. The fifth
            // argument is 'True', where Go passes an empty string. The check box states print as
            // True or False.
            strExecStatement = "set quoted_identifier off exec prItemLinkingSuggestion '" + strUserId.Replace("'", "''") + "','" + hdfDistributorid.Value.Replace("'", "''") + "','" + strFromDate.Replace("'", "''") + "','" + strToDate.Replace("'", "''") + "','True','" + chkTransaction.Checked + "','" + chkItemLinkName.Checked + "'";
            Session["Query"] = strExecStatement;
            string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=Yes,scrollbarS=Yes,width=1350,height=710');mywin.location.href='ItemLinkAndLogMappingAuto.aspx?ID=';mywin.focus();</script>";
            // Response.Write puts the script ahead of the page markup, so the window opens as soon
            // as the response arrives.
            Response.Write(strScript);
        }


    }




    /// <summary>
    /// Page method that sets QuantityInCase on row srno − 1 of the session table. Example: srno 3
    /// writes row 2. A srno of 0, one past the last row, or a non-number throws and is only logged.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string ItemQtyDetails(string srno, string chkstate)
    {
        int rowid = 0;

        Export export = new Export();

        try
        {
            DataTable dtMissingSelsalixCust;

            dtMissingSelsalixCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];

            rowid = Convert.ToInt32(srno) - 1;
            string Unitqty = "FALSE";

            // Only a chkstate of 1 stores TRUE; any other number stores FALSE.
            if (Convert.ToInt32(chkstate) == 1)
            {
                Unitqty = "TRUE";
            }
            // An empty table skips the write but still returns normally.
            if (dtMissingSelsalixCust.Rows.Count > 0)
            {
                dtMissingSelsalixCust.Rows[rowid]["Item Link_QuantityInCase"] = Unitqty;
            }

            // The edited table is the same object already in session; it is stored again under the
            // same key.
            dtMissingSelsalixCust.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtMissingSelsalixCust;
            return "";

        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  :Chk ItemQtyDetails Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Same row rule as ItemQtyDetails: srno is 1-based, and chkstate 1 stores TRUE in
    /// UnitFromVolume while any other number stores FALSE.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string ItemVolumeDetails(string srno, string chkstate)
    {
        int rowid = 0;

        Export export = new Export();

        try
        {
            DataTable dtMissingSelsalixCust;

            dtMissingSelsalixCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];

            rowid = Convert.ToInt32(srno) - 1;
            string UnitFrmVolume = "FALSE";

            if (Convert.ToInt32(chkstate) == 1)
            {
                UnitFrmVolume = "TRUE";
            }
            if (dtMissingSelsalixCust.Rows.Count > 0)
            {
                dtMissingSelsalixCust.Rows[rowid]["Item Link_UnitFromVolume"] = UnitFrmVolume;
            }

            dtMissingSelsalixCust.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtMissingSelsalixCust;
            return "";

        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  :Chk ItemVolumeDetails Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Stores chkstate, here the typed conversion value, as it is in row srno − 1. The column's
    /// type decides whether the text is accepted; a rejected value is logged, and the method
    /// returns an empty string.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string LinkDealerEndConversion(string srno, string chkstate)
    {
        int rowid = 0;

        Export export = new Export();

        try
        {
            DataTable dtMissingSelsalixCust;

            dtMissingSelsalixCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];


            rowid = Convert.ToInt32(srno) - 1;
            if (dtMissingSelsalixCust.Rows.Count > 0)
            {
                dtMissingSelsalixCust.Rows[rowid]["Item Link_DealerEndConversion"] = chkstate;
            }

            dtMissingSelsalixCust.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtMissingSelsalixCust;
            return "";

        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  : LinkDealerEndConversion Click", ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Writes chkstate to InsertDate of row srno − 1 only when it equals that row's log to-date as
    /// text, with no date parsing.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string LinkInsertedDate(string srno, string chkstate)
    {
        int rowid = 0;

        Export export = new Export();

        try
        {
            DataTable dtMissingSelsalixCust;

            dtMissingSelsalixCust = (DataTable)HttpContext.Current.Session["dtOneToOneLinkCust"];

            rowid = Convert.ToInt32(srno) - 1;
            string Todate = "";

            if (dtMissingSelsalixCust.Rows.Count > 0)
            {
                // Convert.ToString gives the stored value's default text form, so chkstate must
                // match it exactly for the write to happen.
                Todate = Convert.ToString(dtMissingSelsalixCust.Rows[rowid]["Item Log_ToDate"]);
                if (Todate == chkstate)
                {
                    dtMissingSelsalixCust.Rows[rowid]["Item Link_InsertDate"] = chkstate;
                    Todate = chkstate;
                }
            }

            dtMissingSelsalixCust.AcceptChanges();
            HttpContext.Current.Session["dtOneToOneLinkCust"] = dtMissingSelsalixCust;
            // Returns the row's log to-date whether or not the write happened. An empty table
            // gives an empty string.
            return Todate;

        }
        catch (Exception ex)
        {
            export.WriteToLog("ItemLinkAuto  : LinkInsertedDate Click", ex.Message);
            return "";
        }
    }
}
