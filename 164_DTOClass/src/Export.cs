/*
 * Turns DataSet contents into report output for a web application: fixed-width plain text, and
 * HTML tables styled for opening as Excel sheets. The constructor reads the ODBC and SQL
 * connection strings from app settings, then loads the report path and import path from a settings
 * table over ODBC, closing the connection before it returns. Both HTML builders call fetchExcelCss
 * first, splice the excel* style strings into title, header and total cells, and walk the
 * DataSet's tables from last to first. Each step records its progress in the ASP.NET session under
 * ErrorLocation and ErrorPosition, and ODBC failures are passed to WriteToLog. Two static helpers
 * build an OLE DB workbook connection string and escape one CSV field.
 */
using CLImport;
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

public partial class Export
{
    public string FullFilePath;
    public string OnlyFileName;
    public int FirstMonth;
    /// <summary>
    /// distname holds the text before "~" of the most recent tilde column seen by the scheme header
    /// builder; a later AvgScheme column is compared against it to decide whether a distributor
    /// band is written.
    /// </summary>
    private string distname, brandalias;
    /// <summary>
    /// Counts tilde columns since the last distributor band was written; it is a field, so its
    /// value carries between header loops within one call.
    /// </summary>
    private int cnt = 0;
    public DataTable DataGrid1;
    public string errorLocation;
    public string errorPosition;
    /// <summary>
    /// The export methods take their own Criteria parameter, which hides this field inside them.
    /// </summary>
    public string Criteria = "";
    public string UserId = "";
    public string rptTitle = "";
    /// <summary>
    /// Filled by the constructor from the REPORTPATH row of the settings table; stays empty if that
    /// read throws an OdbcException.
    /// </summary>
    private string rptPath = "";
    /// <summary>
    /// Both connection strings come from app settings in the constructor; only connectionString is
    /// used to build the ODBC connection below.
    /// </summary>
    private string connectionString = "";
    private string SqlConnectionString = "";
    /// <summary>
    /// Opened and closed inside the constructor only, so no connection stays open for the life of
    /// the instance.
    /// </summary>
    private OdbcConnection conn;
    /// <summary>
    /// Set to the IMPORTPATH setting plus "\Log\", so a file name can be appended straight onto it.
    /// </summary>
    private string logFilePath = "";
    /// <summary>
    /// The name is fixed once, when the instance is created, from the current date in eight-digit
    /// year-month-day form; an instance kept past midnight keeps the earlier day's name.
    /// </summary>
    private string logFile = "reportsAndMailLog_" + System.DateTime.Now.Date.ToString("yyyyMMdd")+ ".txt";

    /// <summary>
    /// These style strings are concatenated directly after style= in the HTML builders, so each
    /// must already form a valid attribute value; they are read only after fetchExcelCss has run.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    /// <summary>
    /// Read by the pack-wise header builder, which checks it for the BRAND, BRANDALIAS, ITEMALIAS
    /// and ITEM markers.
    /// </summary>
    public string colGroup = "";

    public string filepath = "";
    TestMailImport tmImport = new TestMailImport();
    #region CONSTRUCTOR
    /*---------------------------------
	 *	CONSTRUCTOR
	 *---------------------------------*/
    public Export()
    {
        // Missing keys give null here; the ODBC connection is then built from whatever value was
        // read.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        conn = new OdbcConnection(connectionString);


        // Only OdbcException is caught, so any other failure in the reads below propagates out of
        // the constructor.
        try
        {
            conn.Open();

            // ExecuteScalar returns the first column of the first row, so only the first matching
            // settings row is used.
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
            rptPath = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
            logFilePath = cmd.ExecuteScalar().ToString();
            // Appending the "\Log\" folder means log files land in a Log subfolder of the import
            // path.
            logFilePath = logFilePath + "\\Log\\";
        }
        catch (OdbcException ex)
        {
            // The failure is logged and construction continues, leaving rptPath and logFilePath at
            // whatever they held when the exception was thrown.
            WriteToLog("Export Class, Export Constructor", ex.ToString());
        }
        finally
        {
            // Closing in finally means the connection is released whether the reads succeed or
            // fail.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();

            }
        }

        if (!(Directory.Exists(rptPath)))
        {
        }

    }
    #endregion
    #region Conv
    /*---------------------------------
	 *	Conv
	 *---------------------------------*/
    /// <summary>
    /// This method converts HTML format into Excel Format
    /// </summary>
    /// <returns>string</returns>
    public string conv(string htmlString, string htmlString1)
    {
        // Marks the session before any work so that a failure can be traced to this method.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Conv Function ";
        StringBuilder sb = null;
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Start Converting HTML Format into Excel Format";
            // htmlString1 loses its closing table tags so it stays open for the rows appended
            // after it. For example, "<table><tr><td>H</td></tr></table>" becomes
            // "<table><tr><td>H</td></tr>".
            htmlString1 = htmlString1.Replace("</table>", "");
            // All existing line breaks are removed first, so the next step can put exactly one
            // break after each row.
            htmlString = htmlString.Replace("\r\n", "");
            // After this step each table row ends its own line, which confines the regex below to
            // one line at a time.
            htmlString = htmlString.Replace("</tr>", "</tr>\r\n");
            // Without Singleline, "." does not match a line break, so the pattern removes from
            // "<table" up to the last "</tr>" on that same line. That takes out the table opening
            // together with its first row. Tracing
            // "<table><tr><td>H</td></tr><tr><td>1</td></tr></table>": after the break insertion,
            // the first line is "<table><tr><td>H</td></tr>", and that whole line is removed.
            Regex rx = new Regex("(<table).*(</tr>)", RegexOptions.Multiline);
            htmlString = rx.Replace(htmlString, "");
            // Strips any remaining table openings and closings, then the regex runs again to catch
            // a "<table" row left on a line by the first pass.
            htmlString = htmlString.Replace("<table", "");
            htmlString = htmlString.Replace("</table>", "");
            htmlString = rx.Replace(htmlString, "");
            // The result is the header from htmlString1, the body rows of htmlString, and one
            // closing tag. In the trace above this gives "<table><tr><td>H</td></tr>" +
            // "\r\n<tr><td>1</td></tr>\r\n" + "</table>".
            sb = new StringBuilder();
            sb.Append(htmlString1);
            sb.Append(htmlString);
            sb.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Completed Converting HTML Format into Excel Format";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export Class, Conv Function ", ex.ToString());
        }
        // A null argument throws NullReferenceException out of the method, since only
        // OdbcException is caught.
        return sb.ToString();
    }
    #endregion
    #region EXPORTTOTEXT
    /*---------------------------------
	 *	EXPORT TO TEXT
	 *---------------------------------*/
    /// <summary>
    /// This method reformates all the data in a datatable, to be displayed as plain text
    /// </summary>
    /// <returns>string</returns>
    public string Export_To_Text(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet ds, bool isColumnHeader, bool isSrno)
    {
        // Only ds.Tables[0] is read. A DataSet with no tables throws from the indexer, and that
        // exception is not caught here.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export To Text Function Begin";
        StringBuilder sb = new StringBuilder();
        // With CName blanked, the first header line written below is only padding spaces.
        CName = "";
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "After Creating StringBuilder Object";
            if (isColumnHeader)
            {
                // Each heading is padded on the left to (width + length) / 2, which centres it
                // within a width of columns × 30 (or × 50 for the later lines). For example, with
                // 4 columns and a 10-character title: (120 + 10) / 2 = 65, so 55 spaces come
                // before the title.
                sb.Append(CName.PadLeft((ds.Tables[0].Columns.Count * 30 + CName.Length) / 2, ' '));
                sb.Append("\r\n");
                sb.Append(ReportTitle.PadLeft((ds.Tables[0].Columns.Count * 30 + ReportTitle.Length) / 2, ' '));
                sb.Append("\r\n");
                sb.Append(Control.PadLeft((ds.Tables[0].Columns.Count * 50 + Control.Length) / 2, ' '));
                sb.Append("\r\n");
                sb.Append(WC.PadLeft((ds.Tables[0].Columns.Count * 50 + WC.Length) / 2, ' '));
                sb.Append("\r\n");
                sb.Append(Criteria.PadLeft((ds.Tables[0].Columns.Count * 50 + Criteria.Length) / 2, ' '));
                sb.Append("\r\n");
                // The rule lines are 75 dashes per column. That is wider than the header cells, so
                // the rules run past the text.
                sb.Append("".PadRight(ds.Tables[0].Columns.Count * 75, '-'));
                sb.Append("\r\n");
                // With isSrno every column name is padded to 71 characters; otherwise the SL
                // column is left out and the rest are padded to 45.
                for (int Counter = 0; Counter <= ds.Tables[0].Columns.Count - 1; Counter++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            sb.Append(ds.Tables[0].Columns[Counter].ToString().PadRight(71, ' '));
                        }
                    }
                    if (!isSrno)
                    {
                        if (isColumnHeader)
                        {
                            if (ds.Tables[0].Columns[Counter].ColumnName != "SL")
                            {
                                sb.Append(ds.Tables[0].Columns[Counter].ToString().PadRight(45, ' '));
                            }
                        }
                    }
                }
                sb.Append("\r\n");
                sb.Append("".PadRight(ds.Tables[0].Columns.Count * 75, '-'));
                sb.Append("\r\n");
            }
            // Each data row becomes one text line ending in CRLF, even when some of its cells are
            // skipped.
            for (int LooPrimary = 0; LooPrimary <= ds.Tables[0].Rows.Count - 1; LooPrimary++)
            {
                // valv becomes true at the first cell whose value is GRANDTOTAL or AVAILABILITY,
                // and every later cell in that row is then skipped. This only applies when
                // isColumnHeader is false.
                bool valv = false;
                for (int i = 0; i <= ds.Tables[0].Columns.Count - 1; i++)
                {
                    if (!valv)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // PadRight followed by Substring fixes each cell at exactly 70
                                // characters. "ABC" gains 67 spaces, and an 80-character value is
                                // cut to its first 70.
                                sb.Append(ds.Tables[0].Rows[LooPrimary][i].ToString().PadRight(70, ' ').Substring(0, 70));
                            }
                        }
                        if (isSrno)
                        {
                            if (!isColumnHeader)
                            {
                                // Without headers, a column named GRANDTOTAL is skipped. A cell
                                // holding GRANDTOTAL or AVAILABILITY is not written and ends the
                                // row.
                                if (ds.Tables[0].Columns[i].ColumnName != "GRANDTOTAL")
                                {
                                    string val = ds.Tables[0].Rows[LooPrimary][i].ToString();
                                    if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                    {
                                        valv = true;
                                    }
                                    else
                                    {
                                        sb.Append(ds.Tables[0].Rows[LooPrimary][i].ToString().PadRight(45, ' ').Substring(0, 45));
                                    }
                                }
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // With headers and no isSrno, the SL column is skipped and every
                                // other cell is fixed at 45 characters. No stop value applies in
                                // this mode.
                                if (ds.Tables[0].Columns[i].ColumnName != "SL")
                                {
                                    sb.Append(ds.Tables[0].Rows[LooPrimary][i].ToString().PadRight(45, ' ').Substring(0, 45));
                                }
                            }
                        }
                        if (!isSrno)
                        {
                            if (!isColumnHeader)
                            {
                                // Without headers or isSrno, both the SL and GRANDTOTAL columns
                                // are skipped, and the stop values end the row as above.
                                if (ds.Tables[0].Columns[i].ColumnName != "SL" && ds.Tables[0].Columns[i].ColumnName != "GRANDTOTAL")
                                {
                                    string val = ds.Tables[0].Rows[LooPrimary][i].ToString();
                                    if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                    {
                                        valv = true;
                                    }
                                    else
                                    {
                                        sb.Append(ds.Tables[0].Rows[LooPrimary][i].ToString().PadRight(45, ' ').Substring(0, 45));
                                    }
                                }
                            }
                        }
                    }
                }
                sb.Append("\r\n");
            }
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export To Text Function, After Creating StringBuilder Object";
        }
        catch (OdbcException ex)
        {
            WriteToLog("GetCustomerSalesman Function", ex.ToString());
        }
        return sb.ToString();
    }
    #endregion
    #region PACKWISE

    /*---------------------------------
	 *	EXPORT_MASTER_PACK-WISE
	 *---------------------------------*/
    /// <summary>
    /// This method reformates all the data in a datatable, to be displayed in a HTML
    /// </summary>
    /// <returns>string</returns>
    public string Export_Master_ExcelPackwiseAvailability(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Runs before any excel* style field is read below.
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title cell opened by the next line is left unclosed here. Its closing tags are
            // appended at the start of each table's header block, when isColumnHeader is true.
            sb.Append("<table>");
            // The title's colspan comes from the column count of Tables[0], even though the tables
            // are written in reverse order.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            // Tables are written from the last index down to 0, so the last table in the DataSet
            // appears first in the output.
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int colCount = oDS.Tables[k].Columns.Count;
                // For each table, the header block writes the Control, WC and Criteria lines
                // across that table's width, closes the title table, and opens a bordered data
                // table with one header row.
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int Counter = 0; Counter <= oDS.Tables[k].Columns.Count - 1; Counter++)
                    {
                        string colheadername = oDS.Tables[k].Columns[Counter].ColumnName.ToString();

                        int charAddress = 0;
                        TestMailImport tm = new TestMailImport();

                        string ele = colGroup;
                        if (!colheadername.Contains("-") || !colheadername.Contains("-"))
                        {
                            if (ele != null)
                            {
                                if (ele.Contains("BRAND") || ele.Contains("BRANDALIAS") || ele.Contains("ITEMALIAS") || ele.Contains("ITEM"))
                                {
                                    if (colheadername.Contains("~"))
                                    {
                                        charAddress = colheadername.IndexOf("~");

                                        string after = colheadername.Substring(charAddress + 1);
                                        colheadername = after;
                                    }
                                }
                            }
                        }

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // With isSrno, a name containing ":" shows only the text after "}"
                                // when there is one, or else the text after the first ":". For
                                // example, "A:B}Qty" and "G:Qty" both show "Qty". A name with "}"
                                // but no ":" is shown whole.
                                string columnName = oDS.Tables[k].Columns[Counter].ColumnName.ToString();
                                if (columnName.IndexOf(":") >= 0)
                                {
                                    if (columnName.IndexOf("}") >= 0)
                                    {
                                        sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName.Substring(columnName.IndexOf("}") + 1)) + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName.Substring(columnName.IndexOf(":") + 1)) + " </td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName.ToString()) + " </td>");
                                }
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // Without isSrno, the SL column gets no header cell and the other
                                // names are shown whole.
                                if (oDS.Tables[k].Columns[Counter].ColumnName != "SL")
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(oDS.Tables[k].Columns[Counter].ColumnName.ToString()) + " </td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                for (int LooPrimary = 0; LooPrimary <= oDS.Tables[k].Rows.Count - 1; LooPrimary++)
                {
                    bool valv = false;
                    // Every data row opens with the same white background and 8pt font, whatever
                    // mode is in use.
                    sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    for (int col = 0; col <= oDS.Tables[k].Columns.Count - 1; col++)
                    {
                        if (!valv)
                        {
                            bool isn = this.IsNumeric(oDS.Tables[k].Rows[LooPrimary][col].ToString());
                            // Column 1 of the row decides whether the whole row is a total row, so
                            // each table needs at least two columns.
                            string gtval = oDS.Tables[k].Rows[LooPrimary][1].ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // In a SUBTOTAL or GRANDTOTAL row every cell uses excelTotal.
                                    // Outside total rows, numeric cells are right-aligned, and
                                    // non-empty text is left-aligned, in green when it is PLACED.
                                    if (gtval == "SUBTOTAL" || gtval == "GRANDTOTAL")
                                    {
                                        if (isn)
                                        {

                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");

                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                    else if (isn)
                                    {
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");


                                    }
                                    else if (oDS.Tables[k].Rows[LooPrimary][col].ToString() != "")
                                    {
                                        if (oDS.Tables[k].Rows[LooPrimary][col].ToString() == "PLACED")
                                        {
                                            sb.Append("<td align=left><Font color=green >" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {

                                        if (oDS.Tables[k].Columns[col].ColumnName == "ERPCODE")
                                        {
                                            sb.Append("<td align=left><Font color=red ></font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left><Font color=red >ATTACK</font></td>");
                                        }
                                    }
                                }
                            }
                            // The remaining three modes follow the same column and stop-value
                            // rules as Export_To_Text, but write right-aligned HTML-encoded cells
                            // instead of padded text.
                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[col].ColumnName != "GRANDTOTAL")
                                    {
                                        string val = oDS.Tables[k].Rows[LooPrimary][col].ToString();
                                        if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                        {
                                            valv = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[col].ColumnName != "SL")
                                    {
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[col].ColumnName != "SL" && oDS.Tables[k].Columns[col].ColumnName != "GRANDTOTAL")
                                    {
                                        string val = oDS.Tables[k].Rows[LooPrimary][col].ToString();
                                        if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                        {
                                            valv = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            // A single closing tag follows all tables; each data table opened inside the loop is
            // not closed separately.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return sb.ToString();
    }
    #endregion
    #region EXPORT_MASTER_SchemeDistributor
    /*---------------------------------
	 *	EXPORT_MASTER_SchemeDistributor
	 *---------------------------------*/
    /// <summary>
    /// This method reformates all the data in a datatable, to be displayed in a HTML
    /// </summary>
    /// <returns>string</returns>
    public string EXPORT_MASTER_SCHEME_DISTRIBUTOR(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Runs before any excel* style field is read below.
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            // Tables are walked from the last index down to 0, as in the pack-wise export. Each
            // table with headers gets its own title lines and a three-row header.
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int colCount = oDS.Tables[k].Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colCount + ">" + HttpUtility.HtmlEncode(Control));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colCount + ">" + HttpUtility.HtmlEncode(WC));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colCount + ">" + HttpUtility.HtmlEncode(Criteria));
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // Only table 0, which is written last, gets a spacer row and a SCHEME DETAILS
                    // band spanning Tables[0]'s width above its header.
                    if (k == 0)
                    {
                        sb.Append("<tr><td height=\"10px\" colspan=" + oDS.Tables[0].Columns.Count + "></td></tr>");
                        sb.Append("<tr ><TD align=center colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">SCHEME DETAILS" + "</tr>");
                    }
                    cnt = 0;

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // First header row: MONTH and the other plain columns span all three header
                    // rows. Tilde columns get no cell here; they are only counted, and their
                    // prefix is recorded in distname. SL is skipped unless isSrno is set.
                    for (int Counter = 0; Counter <= oDS.Tables[k].Columns.Count - 1; Counter++)
                    {
                        string columnName = oDS.Tables[k].Columns[Counter].ColumnName.ToString().Trim();
                        if (columnName == "MONTH")
                        {
                            sb.Append("<td width ='30px' rowspan = \"3\" style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(oDS.Tables[k].Columns[Counter].ColumnName.ToString()) + "</td> ");
                        }
                        else if (columnName.Contains("~"))
                        {
                            distname = columnName.Substring(0, columnName.IndexOf("~"));
                            cnt = cnt + 1;
                        }
                        else if (columnName.Contains("AvgScheme"))
                        {
                            string avgSchemeDistName = columnName.Substring(0, columnName.IndexOf("AvgScheme"));
                            // When the closing AvgScheme column matches the recorded distributor,
                            // that name is written once across cnt columns. For example,
                            // ABC~P1Sale, ABC~P1AvgScheme and ABCAvgScheme give "ABC" colspan 2
                            // followed by the ABCAvgScheme cell. cnt is a field, reset before each
                            // table's header row.
                            if (distname == avgSchemeDistName)
                            {
                                sb.Append("<td align=\"center\" width ='30px' colspan = " + cnt + " style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(distname) + "</td>  ");
                                cnt = 0;
                                sb.Append("<td width ='30px' rowspan = \"3\" style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName) + "</td>  ");
                            }
                            else
                            {
                                sb.Append("<td width ='30px' rowspan = \"3\" style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName) + "</td>  ");
                            }
                        }
                        else if (isSrno || columnName != "SL")
                        {
                            sb.Append("<td width ='30px' rowspan = \"3\" style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(oDS.Tables[k].Columns[Counter].ColumnName.ToString()) + "</td> ");
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Second header row: each tilde Sale column gets the pack name, the text
                    // between "~" and the first "Sale". It spans two columns so that it also
                    // covers the pack's AvgScheme column.
                    for (int Counter = 0; Counter <= oDS.Tables[k].Columns.Count - 1; Counter++)
                    {
                        string columnName = oDS.Tables[k].Columns[Counter].ColumnName.ToString().Trim();

                        if (columnName.Contains("~") && columnName.Contains("Sale"))
                        {
                            // For "ABC~P1Sale", packStart is 4 and packEnd is 6, so len is 2 and
                            // "P1" is written. If "Sale" occurs before "~", len is negative and
                            // Substring throws.
                            int packStart = Convert.ToInt32(columnName.IndexOf("~")) + 1;

                            int packEnd = Convert.ToInt32(columnName.IndexOf("Sale"));
                            int len = packEnd - packStart;
                            sb.Append("<td width ='30px' colspan = \"2\" style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(columnName.Substring(packStart, len)) + "</td>  ");
                        }

                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Third header row: each tilde column is labelled AvgScheme or Sale. AvgScheme
                    // is tested first, and a tilde column containing neither word gets no cell.
                    for (int Counter = 0; Counter <= oDS.Tables[k].Columns.Count - 1; Counter++)
                    {
                        string columnName = oDS.Tables[k].Columns[Counter].ColumnName.ToString().Trim();

                        if (columnName.Contains("~"))
                        {
                            if (columnName.Contains("AvgScheme"))
                            {
                                sb.Append("<td width ='30px' style=" + excelTD.ToString() + "> AvgScheme</td>  ");

                            }
                            else if (columnName.Contains("Sale"))
                            {
                                sb.Append("<td width ='30px' style=" + excelTD.ToString() + "> Sale</td>  ");

                            }
                        }

                    }
                    sb.Append("</tr>");
                }
                for (int LooPrimary = 0; LooPrimary <= oDS.Tables[k].Rows.Count - 1; LooPrimary++)
                {
                    bool valv = false;
                    sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    for (int col = 0; col <= oDS.Tables[k].Columns.Count - 1; col++)
                    {
                        if (!valv)
                        {
                            bool isn = this.IsNumeric(oDS.Tables[k].Rows[LooPrimary][col].ToString());
                            // Here column 1 marks a total row when it holds TOTAL or GRANDTOTAL,
                            // not SUBTOTAL as in the pack-wise export.
                            string gtval = oDS.Tables[k].Rows[LooPrimary][1].ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (gtval == "TOTAL" || gtval == "GRANDTOTAL")
                                    {
                                        if (isn)
                                        {
                                            if (oDS.Tables[k].Rows[LooPrimary][col].ToString().Contains("."))
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                // Numbers without a decimal point drop the
                                                // mso-number-format:0\.00 rule from the total style,
                                                // so whole numbers are not shown with two decimal
                                                // places.
                                                sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Text in a total row takes the total style with every
                                            // "right" changed to "left", which left-aligns it.
                                            sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                    else if (isn)
                                    {

                                        // Outside total rows, numbers with a decimal point use
                                        // excelTD, while whole numbers get an inline right-aligned
                                        // 10px style.
                                        if (oDS.Tables[k].Rows[LooPrimary][col].ToString().Contains("."))
                                        {
                                            sb.Append("<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=\"text-align:right;font-size: 10px;\">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[col].ColumnName != "GRANDTOTAL")
                                    {
                                        string val = oDS.Tables[k].Rows[LooPrimary][col].ToString();
                                        if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                        {
                                            valv = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[col].ColumnName != "SL")
                                    {
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                // Unlike the pack-wise export, this mode writes every column,
                                // including SL and GRANDTOTAL, until a GRANDTOTAL or AVAILABILITY
                                // value ends the row.
                                if (!isColumnHeader)
                                {
                                    string val = oDS.Tables[k].Rows[LooPrimary][col].ToString();
                                    if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                    {
                                        valv = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[LooPrimary][col].ToString()) + "</td>");
                                    }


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
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return sb.ToString();
    }
    #endregion

    /// <summary>
    /// The OLE DB connection string of an uploaded workbook: the path goes in through a connection
    /// string builder, so a file name with ';' or '=' cannot add or override the connection's properties.
    /// </summary>
    public static string ExcelConnectionString(string provider, string path, string extendedProperties)
    {
        // The builder quotes any value that holds ';' or '='. For example, extended properties of
        // "Excel 8.0;HDR=Yes" stay a single property instead of being split.
        System.Data.Common.DbConnectionStringBuilder connBuilder = new System.Data.Common.DbConnectionStringBuilder();
        connBuilder["Provider"] = provider;
        connBuilder["Data Source"] = path;
        connBuilder["Extended Properties"] = extendedProperties;
        return connBuilder.ConnectionString;
    }

    /// <summary>A value as one CSV field: quoted, with its quotes doubled, where it holds a comma, quote or line break.</summary>
    public static string CsvField(string value)
    {
        // Values without a comma, quote, CR or LF are returned unchanged, including any leading or
        // trailing spaces. A null value throws NullReferenceException.
        if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
        {
            // For the value a"b,c the result is "a""b,c": the inner quote is doubled and the whole
            // value is wrapped in quotes.
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        return value;
    }
}
