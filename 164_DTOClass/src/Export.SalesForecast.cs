/*
 * Turns the tables of a DataSet into an HTML table string that Excel can open, with three
 * report-specific variants built on one skeleton: a title row, optional Control, WC and Criteria
 * rows, a bordered data table with a header row, then one table row per data row. Each variant
 * calls fetchExcelCss before appending any markup and takes its style attributes from the
 * excelTable, excelMainHeader, excelTitle, excelHeader, excelTD and excelTotal strings. The
 * isColumnHeader and isSrno flags together choose one of four ways to write each cell; in the
 * modes without column headers, a cell reading GRANDTOTAL or AVAILABILITY ends its row. Only the
 * sales-dump variant queries a database, for a fiscal-year label over ODBC, and every variant
 * writes progress markers to the session under ErrorLocation and ErrorPosition.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text.RegularExpressions;
using CLImport;

public partial class Export
{
    #region "Table2EXCEL"

    /// <summary>
    /// Builds the sales-dump markup, walking the DataSet's tables in their stored order. The title
    /// cell's colspan comes from table 0, so a DataSet with no tables throws
    /// IndexOutOfRangeException, which escapes because only OdbcException is caught. With
    /// isColumnHeader set, each table gets the Control, WC and Criteria rows, a two-part
    /// fiscal-year banner and a header row. Data rows follow in every mode. If an ODBC error is
    /// caught, the method returns whatever markup the builder already holds.
    /// </summary>
    public string Export_Master_ExcelSalesDump(string CName, string ReportTitle, string Control, string WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Runs before any markup is appended, ahead of every read of the excel style strings used
        // below.
        fetchExcelCss();
        StringBuilder oStringBuilder = null;
        CName = "";
        // The session markers advance as the method proceeds, so an escaping exception leaves
        // ErrorPosition at the last step reached. All three methods write the same text, so the
        // markers do not say which method failed.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            DateTime i;
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            oStringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title cell is left open here; the first append inside the isColumnHeader block
            // closes it.
            oStringBuilder.Append("<table style=" + excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
            // Tables are written first to last; the other two methods walk them from last to
            // first.
            for (int icount = 0; icount < oDS.Tables.Count; icount++)
            {
                // This per-table count sets the colspan of the Control, WC and Criteria rows and
                // can differ from the title row's span, which is taken from table 0.
                int iColumns = oDS.Tables[icount].Columns.Count;
                if (isColumnHeader)
                {
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelMainHeader + ">" + Control);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + WC);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + Criteria);
                    oStringBuilder.Append("</TD></tr></table>");
                    // Opens the bordered data table; the title, Control, WC and Criteria rows stay
                    // in the unbordered table closed just before.
                    oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    
                    // Only the first table row, column 3, is parsed as a date to find the fiscal
                    // year. An unparsable value throws here, and only OdbcException is caught,
                    // so that error reaches the caller. An empty table leaves FYear blank.
                    string res = "";
                    if (oDS.Tables[icount].Rows.Count > 0)
                    {
                    // DateTime.Parse follows the current culture, and the value is re-formatted as
                    // day, abbreviated month and four-digit year for the pdate lookup. The month
                    // abbreviation also depends on the current culture.
                    i = DateTime.Parse(oDS.Tables[icount].Rows[0][3].ToString());
                    // The connection is held in the conn field and opened once for each table that
                    // has rows.
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    // ODBC binds '?' placeholders by position, so the name given to the parameter
                    // below plays no part in matching.
                    OdbcCommand command = new OdbcCommand("select FYear from pdate where date=?", conn);
                    command.Parameters.AddWithValue("@date", i.ToString("dd/MMM/yyyy"));
                    // ExecuteScalar returns null when no pdate row matches that date, and FYear
                    // is then left blank.
                    res = Convert.ToString(command.ExecuteScalar());
                    conn.Close();
                    }

                    oStringBuilder.Append("<tr style=" + excelHeader + ">");
                    oStringBuilder.Append("<td colspan=4>" + "</td>");
                    // The banner has four blank columns, then two five-column groups. The first
                    // group is labelled with FYear from index 5 on, the second with FYear's first
                    // four characters. For a nine-character FYear these are its last four and
                    // first four characters. An FYear shorter than five characters makes
                    // Substring(5) throw an exception that is not caught.
                    oStringBuilder.Append("<td colspan=5>" + "FY " + (res == "" ? "" : res.Substring(5)) + "</td>");
                    oStringBuilder.Append("<td colspan=5>" + "FY " + (res == "" ? "" : res.Substring(0, 4)) + "</td>");
                    oStringBuilder.Append("</tr>");
                    oStringBuilder.Append("<tr style=" + excelHeader + ">");

                    for (int inner = 0; inner <= oDS.Tables[icount].Columns.Count - 1; inner++)
                    {
                        string ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                        int position = 0;
                        TestMailImport p = new TestMailImport();
                        string Group = colGroup;
                        if (!(ColumnName).Contains('-'))
                        {
                            if (Group != null)
                            {
                                if ((Group).Contains("BRAND") || (Group).Contains("BRANDALIAS") || (Group).Contains("ITEMALIAS") || (Group).Contains("ITEM"))
                                {
                                    if ((ColumnName).Contains('~'))
                                    {
                                        position = ColumnName.IndexOf('~');
                                        String x = ColumnName.Substring(position + 1);
                                        ColumnName = x;

                                    }

                                }
                            }
                        }

                        // With isSrno and isColumnHeader, every column gets a header cell, SL
                        // included, and the name is first cleaned of ':{...}' markers and braces.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                string _ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                                int ColumnNameIndex = 0;
                                // Each pass replaces the span from the first ':{' through the
                                // first '}' with '-', then drops a leading '-'. 'A:{x}B' becomes
                                // 'A-B', and ':{x}B' becomes '-B' and then 'B'. The span length
                                // assumes that the first '}' comes after the first ':{'.
                                if (_ColumnName.IndexOf(":{") >= 0)
                                {
                                    string str = "";
                                    while (_ColumnName.IndexOf(":{") >= 0)
                                    {
                                        position = _ColumnName.IndexOf('}');
                                        ColumnNameIndex = _ColumnName.IndexOf(":{");
                                        str = _ColumnName.Substring(ColumnNameIndex, (position + 1) - ColumnNameIndex);
                                        _ColumnName = _ColumnName.Replace(str, "-");
                                        if (_ColumnName.IndexOf('-') == 0)
                                        {
                                            position = _ColumnName.IndexOf('-');
                                            str = _ColumnName.Substring(position + 1);
                                            _ColumnName = str;
                                        }
                                    }
                                    // Replace removes every remaining ':' in one call, so this
                                    // loop ends after one pass: 'A-B:C' becomes 'A-BC'.
                                    while (_ColumnName.IndexOf(":") >= 0)
                                    {
                                        str = _ColumnName.Substring(_ColumnName.IndexOf(":"), 1);
                                        str = _ColumnName.Replace(str, "");
                                        _ColumnName = str;
                                    }
                                    oStringBuilder.Append("<td> " + _ColumnName + " </td>");
                                }
                                else if (_ColumnName.ToString().Contains('}'))
                                {
                                    // A name with '}' but no ':{' keeps the text from its first
                                    // '}' on, with braces removed, so '{x}Name' becomes 'Name'.
                                    string ts = _ColumnName.Substring(_ColumnName.IndexOf('}'), (_ColumnName.Length - _ColumnName.IndexOf('}')));
                                    oStringBuilder.Append("<td> " + ts.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                }
                                else
                                {
                                    oStringBuilder.Append("<td> " + _ColumnName.ToString() + " </td>");
                                }
                            }
                        }


                        if (!isSrno)
                        {
                            // Without isSrno the SL column gets no header cell, which matches the
                            // data rows below because they also skip SL.
                            if (isColumnHeader && oDS.Tables[icount].Columns[inner].ColumnName != "SL")
                            {
                                    oStringBuilder.Append("<td> " + oDS.Tables[icount].Columns[inner].ColumnName.ToString() + " </td>");
                                                                
                            }
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }

                // Each DataRow becomes one table row. blnBreak is reset for each row and, once
                // set, suppresses every later cell of that row, but the row is still closed.
                for (int j = 0; j <= oDS.Tables[icount].Rows.Count - 1; j++)
                {
                    bool blnBreak = false;
                    oStringBuilder.Append("<tr style = " + excelTD + ">");
                    for (int k = 0; k <= oDS.Tables[icount].Columns.Count - 1; k++)
                    {
                        if (blnBreak == false)
                        {
                            bool isNumeric = IsNumeric(oDS.Tables[icount].Rows[j][k].ToString());
                            string Subtotal = "";
                            string ColName;
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                // Session SalesSubTotal names the column whose value marks
                                // subtotal rows. A null or empty name leaves Subtotal blank.
                                ColName = HttpContext.Current.Session["SalesSubTotal"] as string;

                                if (ColName == null || ColName == "")
                                {
                                    Subtotal = "";
                                }
                                else
                                {
                                    // This read happens for every cell in every mode whenever the
                                    // title contains SALES SUMMARY. A column name the table lacks
                                    // throws ArgumentException, which is not caught.
                                    Subtotal = oDS.Tables[icount].Rows[j][ColName].ToString();
                                }
                            }
                            string Value = oDS.Tables[icount].Rows[j][k].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // A cell gets the total style when the row's subtotal column
                                    // reads SUBTOTAL, or when the cell itself reads SUBTOTAL or
                                    // GRANDTOTAL. In the second case only that cell is styled, not
                                    // the rest of its row.
                                    if ((Subtotal == "SUBTOTAL" || Value == "SUBTOTAL" || Value == "GRANDTOTAL"))
                                    {
                                        if (isNumeric)
                                        {

                                            if (oDS.Tables[icount].Rows[j][k].ToString().Contains("."))
                                            {
                                                oStringBuilder.Append("<td style=" + excelTotal + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");

                                            }
                                            else
                                            {

                                                // A whole number has the two-decimal
                                                // mso-number-format rule removed from the total
                                                // style, so Excel does not pad it to two decimals.
                                                // Values containing '.' keep the rule.
                                                oStringBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "") + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Non-numeric total cells reuse the total style with
                                            // its right alignment changed to left.
                                            oStringBuilder.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                        }

                                    }
                                    else
                                    {
                                        if (isNumeric)
                                        {
                                            if (oDS.Tables[icount].Rows[j][k].ToString().Contains("."))
                                            {
                                                oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                            }
                                            else
                                            {

                                                oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") >= 0)
                                        {
                                            // Text with a colon is written whole when its first
                                            // colon is at index 14 or 15, or when it has no ':{'.
                                            // Otherwise only the part after the first colon is
                                            // written, so 'K:{x}Name' gives '{x}Name'.
                                            if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") != 15)
                                            {
                                                if (!(oDS.Tables[icount].Rows[j][k].ToString().Contains(":{")))
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString().Substring(oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf("}") >= 0)
                                        {
                                            // Text with '}' but no colon keeps what follows the
                                            // first '}', so '{x}Name' becomes 'Name'.
                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString().Substring(oDS.Tables[icount].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            // With isSrno but no column headers, the GRANDTOTAL column is skipped.
                            // A cell reading GRANDTOTAL or AVAILABILITY is not written and ends
                            // the row.
                            if (isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno)
                            {
                                // With headers but without isSrno, every column except SL is
                                // written as is, with no total styling and no row break.
                                if (isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL")
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            // With neither flag set, the SL and GRANDTOTAL columns are skipped,
                            // and a GRANDTOTAL or AVAILABILITY cell ends the row.
                            if (!isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL" && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");

                                }
                            }
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }
            }
            oStringBuilder.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are logged and swallowed. The caller then receives the markup
            // built so far, and every other exception type reaches the caller.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds forecast markup on the sales-dump skeleton but walks the tables from last to first
    /// and queries no database. Header cells show each column name after its last ':'. Names found
    /// in strForecastDistrict get a red asterisk, and names containing TOTAL get a dim grey
    /// background. Columns 0 and 1 of each row choose its styling. With isColumnHeader set, a null
    /// strForecastDistrict throws NullReferenceException, which is not caught.
    /// </summary>
    public string DepletionForecast_Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno, string strForecastDistrict)
    {
        fetchExcelCss();
        StringBuilder oStringBuilder = null;

        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            oStringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            oStringBuilder.Append("<table style=" + excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
            // Reverse order: the DataSet's last table is written first, and the title row still
            // takes its colspan from table 0.
            for (int icount = oDS.Tables.Count - 1; icount > -1; icount--)
            {
                int iColumns = oDS.Tables[icount].Columns.Count;
                if (isColumnHeader)
                {
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + Control);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + WC);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + Criteria);
                    oStringBuilder.Append("</TD></tr></table>");
                    oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    // This header row has no SL filter and no isSrno check, so every column gets a
                    // cell whenever isColumnHeader is set.
                    oStringBuilder.Append("<tr style=" + excelHeader + ">");
                    for (int inner = 0; inner <= oDS.Tables[icount].Columns.Count - 1; inner++)
                    {
                        string ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                        if (ColumnName.Contains(':'))
                        {
                            // Keeps only the text after the last ':', so 'A:B:Name' becomes
                            // 'Name'. A name ending in ':' becomes empty.
                            ColumnName = ColumnName.Substring(ColumnName.LastIndexOf(':') + 1, ColumnName.Length - 1 - ColumnName.LastIndexOf(':'));
                        }
                        // This is a substring test on the whole strForecastDistrict text. A column
                        // name that is only part of a listed entry, or an empty name, also gets
                        // the asterisk.
                        if (strForecastDistrict.Contains(ColumnName))
                        {
                            oStringBuilder.Append("<td> " + ColumnName + "<FONT color=\"Red\" size=\"2\">*</FONT></td>");
                        }
                        else if (ColumnName.Contains("TOTAL"))
                        {
                            oStringBuilder.Append("<td style=\"background-color:DimGray;\"> " + ColumnName + " </td>");
                        }
                        else
                        {
                            oStringBuilder.Append("<td> " + ColumnName + " </td>");
                        }
                    }
                    oStringBuilder.Append("</tr>");

                }

                for (int j = 0; j <= oDS.Tables[icount].Rows.Count - 1; j++)
                {
                    bool blnBreak = false;
                    oStringBuilder.Append("<tr style = " + excelTD + ">");
                    for (int k = 0; k <= oDS.Tables[icount].Columns.Count - 1; k++)
                    {
                        if (blnBreak == false)
                        {
                            bool isNumeric = IsNumeric(oDS.Tables[icount].Rows[j][k].ToString());
                            // Column 0 and column 1 of the current row are read for each of its
                            // cells in every mode. A table with rows but fewer than two columns
                            // throws IndexOutOfRangeException here.
                            string Style = oDS.Tables[icount].Rows[j][0].ToString();
                            string Subtotal = oDS.Tables[icount].Rows[j][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // The rules apply in this order. A non-empty column 1 styles
                                    // every cell of the row as a total. Failing that, a non-empty
                                    // column 0 gives the whole row the header style with left
                                    // alignment turned to right. Only then do the numeric and text
                                    // rules apply.
                                    if (Subtotal != "")
                                    {
                                        if (isNumeric)
                                        {

                                            if (oDS.Tables[icount].Rows[j][k].ToString().Contains("."))
                                            {
                                                oStringBuilder.Append("<td style=" + excelTotal + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");

                                            }
                                            else
                                            {

                                                // As in the sales dump, whole numbers lose the
                                                // two-decimal number-format rule, while values
                                                // containing '.' keep it.
                                                oStringBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "") + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                            }

                                        }
                                        else
                                        {
                                            oStringBuilder.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");

                                        }
                                    }
                                    else if (Style != "")
                                    {
                                        oStringBuilder.Append("<td style=" + excelHeader.Replace("left", "right") + ">" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                    }
                                    else if (isNumeric)
                                    {
                                        if (oDS.Tables[icount].Rows[j][k].ToString().Contains("."))
                                        {
                                            oStringBuilder.Append("<td>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                        }
                                        else
                                        {

                                            oStringBuilder.Append("<td>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                        }

                                    }
                                    else if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") >= 0)
                                    {
                                        // Unlike the sales dump, any text whose first colon is not
                                        // at index 14 or 15 is cut to what follows that colon,
                                        // whether or not ':{' follows. 'K:Name' becomes 'Name'.
                                        if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") != 15)
                                        {
                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString().Substring(oDS.Tables[icount].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                        }

                                    }
                                    else if (oDS.Tables[icount].Rows[j][k].ToString().IndexOf("}") >= 0)
                                    {

                                        // Text with '}' but no colon keeps only what follows the
                                        // first '}'.
                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString().Substring(oDS.Tables[icount].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                    }
                                }
                            }

                            // The three header-less or SL-filtered modes below behave as in the
                            // sales dump: GRANDTOTAL and SL columns are skipped where noted, and a
                            // GRANDTOTAL or AVAILABILITY cell ends the row.
                            if (isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL")
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL" && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {

                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }
            }
            oStringBuilder.Append("</table></body></html>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds the KFU tracking markup. Tables are written from last to first, under a fixed two-row
    /// header, and data cells get no total styling. The first header row spans seventeen columns
    /// whatever the table holds: five blank cells, then four three-column groups. While headers are
    /// written, some column names are shortened in the caller's DataSet itself. No database is
    /// queried.
    /// </summary>
    public string Export_Master_ExcelKFUTracking(string CName, string ReportTitle, string Control, string WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder oStringBuilder = null;

        string[] Month = new string[13];
        Month[1] = "JAN";
        Month[2] = "FEB";
        Month[3] = "MAR";
        Month[4] = "APR";
        Month[5] = "MAY";
        Month[6] = "JUN";
        Month[7] = "JUL";
        Month[8] = "AUG";
        Month[9] = "SEP";
        Month[10] = "OCT";
        Month[11] = "NOV";
        Month[12] = "DEC";
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            oStringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // Unlike the other two methods, the outer table here carries no excelTable style.
            oStringBuilder.Append("<table>");
            oStringBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
            for (int icount = oDS.Tables.Count - 1; icount > -1; icount--)
            {
                int iColumns = oDS.Tables[icount].Columns.Count;
                if (isColumnHeader)
                {
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + Control);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + WC);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle + ">" + Criteria);
                    oStringBuilder.Append("</TD></tr></table>");
                    oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\">");

                    for (int inner = 0; inner <= oDS.Tables[icount].Columns.Count - 1; inner++)
                    {
                        string ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                    }
                    // Fixed grouping row: five blank cells, then INITIAL, REPEAT SEP-OCT, REPEAT
                    // NOV and REPEAT DEC, each with colspan 3.
                    oStringBuilder.Append("<tr style=" + excelHeader + ">" + "<td></td>" + "<td></td>" + "<td></td>" + "<td></td>" + "<td></td>" +"<td align=\"center\" colspan = \"3\"><b>INITIAL</b></td>" + "<td align=\"center\" colspan = \"3\"><b>REPEAT SEP-OCT</b></td>" + "<td align=\"center\" colspan = \"3\"><b>REPEAT NOV</b></td>" +"<td align=\"center\" colspan = \"3\"><b>REPEAT DEC</b></td>");
                    oStringBuilder.Append("</tr>");

                    oStringBuilder.Append("<tr style=" + excelHeader + ">");
                    for (int inner = 0; inner <= oDS.Tables[icount].Columns.Count - 1; inner++)
                    {

                        string ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                        int position = 0;
                        TestMailImport p = new TestMailImport();
                        string Group = colGroup;
                        if (!(ColumnName).Contains('-'))
                        {
                            if (Group != null)
                            {
                                // Any group text containing BRAND or ITEM qualifies, which already
                                // covers the ALIAS variants. A column name with '~' and no '-'
                                // loses everything through its first '~', so 'A~Name' becomes
                                // 'Name'.
                                if ((Group).Contains("BRAND") || (Group).Contains("BRANDALIAS") || (Group).Contains("ITEMALIAS") || (Group).Contains("ITEM"))
                                {

                                    if ((ColumnName).Contains('~'))
                                    {
                                        position = ColumnName.IndexOf('~');
                                        String x = ColumnName.Substring(position + 1);
                                        ColumnName = x;
                                        // The rename is written back to the DataTable, so the
                                        // header text below, the SL and GRANDTOTAL checks in the
                                        // data loop, and the caller's DataSet all see the short
                                        // name. Column names must be unique within a table, so a
                                        // clash throws DuplicateNameException, which is not
                                        // caught.
                                        oDS.Tables[icount].Columns[inner].ColumnName = x;
                                        // AcceptChanges commits every pending change in the table,
                                        // not just the rename. Added and Modified rows become
                                        // Unchanged, and Deleted rows are removed.
                                        oDS.Tables[icount].AcceptChanges();

                                    }

                                }
                            }
                        }

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                string _ColumnName = oDS.Tables[icount].Columns[inner].ColumnName.ToString();
                                if (_ColumnName.Contains('_'))
                                {
                                    // In the isSrno header mode, a name containing '_' shows only
                                    // the text after its last '_', so 'X_Y_Qty' becomes 'Qty'.
                                    oStringBuilder.Append("<td style=" + excelTD + "> " + _ColumnName.Substring(_ColumnName.LastIndexOf('_') + 1) + " </td>");
                                }
                                else
                                {
                                    oStringBuilder.Append("<td style=" + excelTD + "> " + _ColumnName + " </td>");

                                }
                            }
                        }


                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[icount].Columns[inner].ColumnName != "SL")
                            {
                                // Without isSrno, the SL column gets no header cell, matching the
                                // data loop, which also skips SL.
                                oStringBuilder.Append("<td style=" + excelTD + "> " + oDS.Tables[icount].Columns[inner].ColumnName.ToString() + " </td>");
                            }
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }

                // Data rows follow the same four flag modes as the other two methods, with no
                // total styling.
                for (int j = 0; j <= oDS.Tables[icount].Rows.Count - 1; j++)
                {
                    bool blnBreak = false;
                    oStringBuilder.Append("<tr style = " + excelTD + ">");
                    for (int k = 0; k <= oDS.Tables[icount].Columns.Count - 1; k++)
                    {
                        if (blnBreak == false)
                        {
                            bool isNumeric = IsNumeric(oDS.Tables[icount].Rows[j][k].ToString());


                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Numeric cells keep the row's default alignment, and every
                                    // other value is left-aligned.
                                    if ((isNumeric))
                                    {
                                        oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                    }
                                    else
                                    {
                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                    }
                                }
                            }
                            // With isSrno but no headers, the GRANDTOTAL column is skipped, and a
                            // GRANDTOTAL or AVAILABILITY cell ends the row without being written.
                            if (isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL")
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            // With neither flag set, the SL and GRANDTOTAL columns are skipped,
                            // and a GRANDTOTAL or AVAILABILITY cell ends the row.
                            if (!isSrno && !isColumnHeader && oDS.Tables[icount].Columns[k].ColumnName != "SL" && oDS.Tables[icount].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string columnData = oDS.Tables[icount].Rows[j][k].ToString();
                                if (columnData == "GRANDTOTAL" || columnData == "AVAILABILITY")
                                {

                                    blnBreak = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[icount].Rows[j][k].ToString() + "</td>");

                                }
                            }
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }
            }
            oStringBuilder.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught and logged. Every other exception, such as a
            // column-rename clash, reaches the caller.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return oStringBuilder.ToString();
    }
    #endregion
}
