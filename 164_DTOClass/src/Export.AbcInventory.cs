/*
 * Turns the tables of a DataSet into one HTML string styled for Excel, in three report layouts
 * that share the style fields excelTable, excelMainHeader, excelTitle, excelHeader, excelTD and
 * excelTotal, each read only after fetchExcelCss has been called. Each method can write a title
 * block from ReportTitle and the criteria texts, then for every table up to two header rows and
 * one HTML row per data row. The header captions are cut out of the column names at underscores,
 * colons and braces. Cell styles depend on marker values in the data such as SUBTOTAL, GRANDTOTAL
 * and TOTAL, and on IsNumeric. The first two layouts group columns through the instance fields
 * brandalias and cnt; all three leave progress text in the session keys ErrorLocation and
 * ErrorPosition and catch only OdbcException.
 */
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using CLImport;

public partial class Export
{
    ///<summary>
    /// Export To Excel
    /// </summary>
    /// <param name="CName">Controller Name</param>
    /// <param name="ReportTitle">Headline of the Report</param>
    /// <param name="Control">Control Criteria</param>
    /// <param name="WC">Where Condition</param>
    /// <param name="Criteria">Selection Criteria</param>
    /// <param name="oDS">Dataset</param>
    /// <returns>Return Excel File</returns>
    #region Export_To_Excel_ABCMonthCompare
    public string Export_To_Excel_ABCMonthCompare(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS,
                                          Boolean isColumnHeader, Boolean isSrno)
    {
        // Must come first, because every style field used below is read only after this call. The
        // markup is then built in HTMLStr in three passes per table: a grouped header row, a
        // caption row, and the data rows.
        fetchExcelCss();
        StringBuilder HTMLStr = null;
        // CName is overwritten straight away, so the value a caller passes has no effect on the
        // output.
        CName = "";
        // The two session keys work as breadcrumbs: ErrorPosition is rewritten at each stage, so
        // after a failure it shows how far the export got.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter sw;
            HtmlTextWriter hw;
            sw = new StringWriter();
            hw = new HtmlTextWriter(sw);
            HTMLStr = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title cell spans as many columns as the first table and is left open here; the
            // header block below starts with </TD></tr> to close it before the Control, WC and
            // Criteria rows.
            HTMLStr.Append("<table style=" + excelTable.ToString() + "><table><tr>" + "<TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            // Every table in the DataSet is appended in order to the same string, each with its
            // own optional header block and then its data rows.
            for (int p = 0; p < oDS.Tables.Count; p++)
            {
                int iColCount = oDS.Tables[p].Columns.Count;
                // Only when isColumnHeader is true are the criteria rows and both header rows
                // written; otherwise the table goes straight to its data rows.
                if (isColumnHeader == true)
                {
                    HTMLStr.Append("</TD>" + "</tr>");
                    // The criteria rows span the current table's column count, which can differ
                    // from the title's span taken from table 0.
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Control);
                    HTMLStr.Append("</TD>" + "</tr>");
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + WC);
                    HTMLStr.Append("</TD>" + "</tr>");
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                    HTMLStr.Append("</TD>" + "</tr>" + "</table>");

                    //show column headings
                    HTMLStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // First header row: consecutive columns that share the same key taken from
                    // their names are merged into one cell whose colspan is the length of the run.
                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");
                    // strBrIt is declared once per table, not once per column, so a column without
                    // an underscore is still tested against the key of the last underscored column
                    // before it.
                    string strBrIt = "";
                    brandalias = "";
                    cnt = 0;

                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString().Trim();
                        if (columnName.ToString().Contains("_"))
                        {
                            // The key is the tail from the first underscore, underscore included:
                            // JAN_A gives _A.
                            strBrIt = columnName.Substring(columnName.IndexOf('_'), columnName.Length - columnName.IndexOf('_'));
                        }
                        // Columns that come before the first underscored name have no key yet and
                        // get an empty header cell.
                        if (strBrIt.ToString() == "")
                        {
                            HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + "</td>  ");
                        }
                        else
                        {
                            // A column joins the running group only if its own name contains the
                            // key. Otherwise, as with a plain column after a keyed one, it gets a
                            // blank cell and the group stays open.
                            if (columnName.Contains(strBrIt.ToString()))
                            {
                                // brandalias and cnt are instance fields. They are reset before
                                // each table's header row, so the first group starts empty.
                                if (strBrIt == brandalias)
                                {
                                    cnt++;
                                }
                                else
                                {
                                    // A new key flushes the group that just ended. The empty check
                                    // keeps the first key from writing a cell for the group that
                                    // has not started yet.
                                    if (!string.IsNullOrEmpty(brandalias))
                                    {
                                        // A group whose key is exactly ZZ_ is captioned STATUS
                                        // instead of its own text.
                                        if (brandalias.ToString() == "ZZ_")
                                        {
                                            HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + "STATUS" + "</td>  ");
                                        }
                                        else
                                        {
                                            // Hyphens and underscores are removed from the
                                            // caption, so key _A is shown as A.
                                            HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias.ToString().Replace("-", "").Replace("_", "") + "</td>  ");
                                        }
                                    }
                                    // The new group begins with the current column, so its width
                                    // starts at 1.
                                    cnt = 1;
                                    brandalias = strBrIt;
                                }
                            }
                            else
                            {
                                HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + "</td>  ");
                            }
                        }
                    }
                    // The last open group is flushed here without the ZZ_ test. For columns SL,
                    // ITEM, JAN_A, FEB_A, JAN_B, FEB_B the row is two blank cells, A with colspan
                    // 2 (written when JAN_B changes the key), then B with colspan 2 here, six
                    // columns in all.
                    HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias.ToString().Replace("-", "").Replace("_", "") + "</td>  ");
                    HTMLStr.Append("</tr>");

                    // Second header row: one caption per column, cut down from the column name so
                    // that it sits under the group cell above.
                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");  
                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString();
                        int ValueAt = 0;

                        TestMailImport cImpClass = new TestMailImport();

                        string colGroup = this.colGroup;

                        if ((!columnName.Contains("-") || !columnName.Contains("-")) && colGroup != null)
                        {
                            if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                            {
                                if (columnName.Contains("~"))
                                {
                                    ValueAt = columnName.IndexOf("~");
                                    string trimmedName = columnName.Substring(ValueAt + 1);
                                    columnName = trimmedName;
                                }
                            }
                        }
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                string headerText = oDS.Tables[p].Columns[j].ColumnName.ToString();
                                int Start=0;
                                // For names holding :{...} segments, each segment from the first
                                // :{ to the first } becomes a hyphen, a leading hyphen is dropped,
                                // and every remaining colon is removed. For example, A:{1}B
                                // becomes A-B and :{1}NAME becomes NAME.
                                if (headerText.IndexOf(":{") >= 0)
                                {
                                    string ClRemove = "";
                                    while (headerText.IndexOf(":{") >= 0)
                                    {
                                        // The first } must come after the first :{. Otherwise the
                                        // Substring length is negative and
                                        // ArgumentOutOfRangeException is thrown, which the
                                        // OdbcException handler does not catch.
                                        ValueAt = headerText.IndexOf("}");
                                        Start = headerText.IndexOf(":{");
                                        ClRemove = headerText.Substring(Start, (ValueAt + 1) - Start);
                                        // Replace swaps every copy of the segment at once, so
                                        // identical repeated segments are all handled in one pass
                                        // of the loop.
                                        headerText = headerText.Replace(ClRemove, "-");
                                        if (headerText.IndexOf("-") == 0)
                                        {
                                            ValueAt = headerText.IndexOf("-");
                                            ClRemove = headerText.Substring(ValueAt + 1);
                                            headerText = ClRemove;
                                        }
                                    }
                                    // Replace removes every colon in one go, so this loop body
                                    // runs at most once.
                                    while (headerText.IndexOf(":") >= 0)
                                    {
                                        ClRemove = headerText.Substring(headerText.IndexOf(":"), 1);
                                        ClRemove = headerText.Replace(ClRemove, "");
                                        headerText = ClRemove;
                                    }
                                    HTMLStr.Append("<td> " + headerText + " </td>");
                                }
                                else if (headerText.Contains("_"))
                                {
                                    // The caption is the text before the last underscore, with ZZ
                                    // removed: JAN_A gives JAN, which sits under the A group cell
                                    // written above.
                                    string trimmedHeader = headerText.Substring(0, headerText.LastIndexOf('_')); //after splitting month numeral from alphabet
                                    HTMLStr.Append("<td> " + trimmedHeader.ToString().Replace("ZZ", "") + " </td>");
                                }
                                else
                                {
                                    HTMLStr.Append("<td> " + headerText.ToString() + " </td>");
                                }
                            }
                        }
                        // Without serial-number handling the raw column name is written and the SL
                        // column is left out of the caption row.
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[p].Columns[j].ColumnName != "SL")
                            {
                                HTMLStr.Append("<td> " + oDS.Tables[p].Columns[j].ColumnName.ToString() + " </td>");
                            }
                        }
                    }    // end of for loop

                    HTMLStr.Append("</tr>");
                }

                // Data rows. isNumber is reset for each row. Once a branch that checks for it
                // meets a GRANDTOTAL or AVAILABILITY cell, that cell and every later cell of the
                // row are skipped.
                for (int i = 0; i <= oDS.Tables[p].Rows.Count - 1; i++)
                {
                    Boolean isNumber = false;
                    // Every data row carries excelTD; single cells may add a style of their own.
                    HTMLStr.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        if (!isNumber)
                        {
                            // The cell text comes from ToString, so a DBNull value reaches
                            // IsNumeric and the output as an empty string.
                            Boolean isnum = IsNumeric(oDS.Tables[p].Rows[i][j].ToString());
                            string Ccfm = "";
                            // In SALES SUMMARY reports the session value SalesSubTotal names a
                            // column, and that column's value in the current row becomes Ccfm. A
                            // name that is not in the table makes the row indexer throw
                            // ArgumentException.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string isSales = (string)HttpContext.Current.Session["SalesSubTotal"];
                                if (isSales == null || isSales == "")
                                {
                                    Ccfm = "";
                                }
                                else
                                {
                                    Ccfm = oDS.Tables[p].Rows[i][isSales].ToString();
                                }
                            }
                            // Column 1 is read for every cell, so each table needs at least two
                            // columns, or the indexer throws IndexOutOfRangeException.
                            string sSubTot1 = oDS.Tables[p].Rows[i][1].ToString();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // A row is a total row when Ccfm is SUBTOTAL or column 1 holds
                                    // SUBTOTAL or GRANDTOTAL; all of its cells take the excelTotal
                                    // style.
                                    if (Ccfm == "SUBTOTAL" || sSubTot1 == "SUBTOTAL" || sSubTot1 == "GRANDTOTAL")
                                    {

                                        if (isnum == false)
                                        {
                                            // Text cells in total rows get excelTotal with every
                                            // occurrence of right replaced by left, so the text is
                                            // left-aligned.
                                            HTMLStr.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");

                                        }
                                        else
                                        {
                                            // Numeric total cells with a decimal point keep the
                                            // full style, including its 0\.00 number format.
                                            if (oDS.Tables[p].Rows[i][j].ToString().Contains("."))
                                            {
                                                HTMLStr.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {

                                                // Whole numbers drop the 0\.00 number format from
                                                // the style, so 150 stays 150, while 150.5 keeps the
                                                // two-decimal format.
                                                HTMLStr.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }

                                        }
                                    }

                                    else
                                    {
                                        // In ordinary rows numbers are written unstyled. Text goes
                                        // through the rules below in order, and the first rule
                                        // that matches decides the output.
                                        if (isnum == true)
                                        {
                                            if (oDS.Tables[p].Rows[i][j].ToString().Contains("."))
                                            {
                                                HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {
                                            // When the first colon sits at index 14 or 15, the
                                            // text is kept whole. Otherwise, a value holding :{ is
                                            // cut to what follows its first colon, so AB:{C}D
                                            // gives {C}D.
                                            if (oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") == 14 || oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") == 15)
                                            {
                                                HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                if (!oDS.Tables[p].Rows[i][j].ToString().Contains(":{"))
                                                {
                                                    HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString().Substring(oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().IndexOf("}") >= 0)
                                        {
                                            // Text with a } but no colon is cut after its first },
                                            // so {7}North gives North.
                                            HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString().Substring(oDS.Tables[p].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().Contains("Same"))
                                        {
                                            HTMLStr.Append("<td align=left style=\"background-color:#FFF202\">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().Contains("-Change"))
                                        {
                                            HTMLStr.Append("<td align=left style=\"background-color:#FA0000\">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().Contains("+Change"))
                                        {
                                            HTMLStr.Append("<td align=left style=\"background-color:#049800\">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                          // Any other text is written as it is, aligned left.
                                          HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            // Headerless mode with serial numbers skips cells under a column named
                            // GRANDTOTAL. A cell whose text is GRANDTOTAL or AVAILABILITY ends the
                            // row. For example, cells 1, GRANDTOTAL, 50 write only 1.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[p].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[p].Rows[i][j].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isNumber = true;
                                }
                                else
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false)
                            {
                                // Without serial numbers but with headers every cell is written
                                // plainly except the SL column, matching the caption row.
                                if (isColumnHeader == true && oDS.Tables[p].Columns[j].ColumnName != "SL")
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            // Headerless mode without serial numbers skips both the SL and
                            // GRANDTOTAL columns, and a GRANDTOTAL or AVAILABILITY cell ends the
                            // row as above.
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[p].Columns[j].ColumnName != "SL" && oDS.Tables[p].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[p].Rows[i][j].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isNumber = true;
                                }
                                else
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    // Rows are closed even when isNumber cut them short, so the row may have fewer
                    // cells than the header.
                    HTMLStr.Append("</tr>");
                }
            }
            // A single closing tag is appended after all tables.
            HTMLStr.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is logged here; any other exception propagates to the caller.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }

        // Returns the markup built so far, also after a logged OdbcException.
        return HTMLStr.ToString();
    }
    #endregion

    #region Export_TO_Excel_InventoryStateCode
    /// <summary>
    /// Follows Export_To_Excel_ABCMonthCompare step for step, with three differences: the Control
    /// row uses excelMainHeader, column names are read as group_caption (the group before the first
    /// underscore, the caption after it), and text cells get no Same or Change colouring.
    /// </summary>
    public string Export_TO_Excel_InventoryStateCode(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS,
                                       Boolean isColumnHeader, Boolean isSrno)
    {
        fetchExcelCss();
        StringBuilder HTMLStr = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter sw;
            HtmlTextWriter hw;
            sw = new StringWriter();
            hw = new HtmlTextWriter(sw);
            HTMLStr = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            HTMLStr.Append("<table style=" + excelTable.ToString() + "><table><tr>" + "<TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (int p = 0; p < oDS.Tables.Count; p++)
            {
                int iColCount = oDS.Tables[p].Columns.Count;
                if (isColumnHeader == true)
                {
                    HTMLStr.Append("</TD>" + "</tr>");
                    // Here Control is styled like the report title, while WC and Criteria keep
                    // excelTitle.
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                    HTMLStr.Append("</TD>" + "</tr>");
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + WC);
                    HTMLStr.Append("</TD>" + "</tr>");
                    HTMLStr.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                    HTMLStr.Append("</TD>" + "</tr>" + "</table>");

                    //show column headings
                    HTMLStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");
                    string strBrIt = "";
                    brandalias = "";
                    cnt = 0;

                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString().Trim();
                        if (columnName.ToString().Contains("_"))
                        {
                            // The key is the text before the first underscore, underscore
                            // excluded: A_JAN gives A. For columns A_JAN, A_FEB, B_JAN the group
                            // row becomes A with colspan 2 and then B with colspan 1.
                            strBrIt = columnName.Substring(0, columnName.IndexOf('_'));
                        }
                        if (strBrIt.ToString() == "")
                        {
                            HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + "</td>  ");
                        }
                        else
                        {
                            // Contains checks the whole name, so a later column whose name holds
                            // the key anywhere also joins the running group.
                            if (columnName.Contains(strBrIt.ToString()))
                            {
                                // brandalias and cnt are instance fields. They are reset before
                                // each table's header row, so the first group starts empty.
                                if (strBrIt == brandalias)
                                {
                                    cnt++;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(brandalias))
                                    {
                                        if (brandalias.ToString() == "ZZ_")
                                        {
                                            HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + "STATUS" + "</td>  ");
                                        }
                                        else
                                        {
                                            HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias.ToString().Replace("-", "").Replace("_", "") + "</td>  ");
                                        }
                                    }
                                    cnt = 1;
                                    brandalias = strBrIt;
                                }
                            }
                            else
                            {
                                HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + "</td>  ");
                            }
                        }
                    }
                    // Flushes the last open group after the loop, as in the month layout.
                    HTMLStr.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias.ToString().Replace("-", "").Replace("_", "") + "</td>  ");
                    HTMLStr.Append("</tr>");

                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");  
                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString();
                        int ValueAt = 0;

                        TestMailImport cImpClass = new TestMailImport();

                        string colGroup = this.colGroup;

                        if ((!columnName.Contains("-") || !columnName.Contains("-")) && colGroup != null)
                        {
                            if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                            {
                                if (columnName.Contains("~"))
                                {
                                    ValueAt = columnName.IndexOf("~");
                                    string trimmedName = columnName.Substring(ValueAt + 1);
                                    columnName = trimmedName;
                                }
                            }
                        }
                        // The colon-and-brace clean-up below is the same as in the month layout;
                        // only the underscore rule differs.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                string headerText = oDS.Tables[p].Columns[j].ColumnName.ToString();
                                int Start=0;
                                if (headerText.IndexOf(":{") >= 0)
                                {
                                    string ClRemove = "";
                                    while (headerText.IndexOf(":{") >= 0)
                                    {
                                        ValueAt = headerText.IndexOf("}");
                                        Start = headerText.IndexOf(":{");
                                        ClRemove = headerText.Substring(Start, (ValueAt + 1) - Start);
                                        headerText = headerText.Replace(ClRemove, "-");
                                        if (headerText.IndexOf("-") == 0)
                                        {
                                            ValueAt = headerText.IndexOf("-");
                                            ClRemove = headerText.Substring(ValueAt + 1);
                                            headerText = ClRemove;
                                        }
                                    }
                                    while (headerText.IndexOf(":") >= 0)
                                    {
                                        ClRemove = headerText.Substring(headerText.IndexOf(":"), 1);
                                        ClRemove = headerText.Replace(ClRemove, "");
                                        headerText = ClRemove;
                                    }
                                    HTMLStr.Append("<td> " + headerText + " </td>");
                                }
                                else if (headerText.Contains("_"))
                                {
                                    // The caption is the text after the first underscore with all
                                    // underscores removed: A_JAN gives JAN, and A_JAN_X gives
                                    // JANX.
                                    string trimmedHeader = headerText.Substring(headerText.IndexOf('_'), headerText.Length - headerText.IndexOf('_'));
                                    HTMLStr.Append("<td> " + trimmedHeader.ToString().Replace("_", "") + " </td>");
                                }
                                else
                                {
                                    HTMLStr.Append("<td> " + headerText.ToString() + " </td>");
                                }
                            }
                        }
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[p].Columns[j].ColumnName != "SL")
                            {
                                HTMLStr.Append("<td> " + oDS.Tables[p].Columns[j].ColumnName.ToString() + " </td>");
                            }
                        }
                    }    // end of for loop

                    HTMLStr.Append("</tr>");
                }

                // Data rows follow the same rules and skips as in the month layout, including the
                // need for at least two columns.
                for (int i = 0; i <= oDS.Tables[p].Rows.Count - 1; i++)
                {
                    Boolean isNumber = false;
                    HTMLStr.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j = 0; j <= oDS.Tables[p].Columns.Count - 1; j++)
                    {
                        if (!isNumber)
                        {
                            Boolean isnum = IsNumeric(oDS.Tables[p].Rows[i][j].ToString());
                            string Ccfm = "";
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string isSales = (string)HttpContext.Current.Session["SalesSubTotal"];
                                if (isSales == null || isSales == "")
                                {
                                    Ccfm = "";
                                }
                                else
                                {
                                    Ccfm = oDS.Tables[p].Rows[i][isSales].ToString();
                                }
                            }
                            string sSubTot1 = oDS.Tables[p].Rows[i][1].ToString();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (Ccfm == "SUBTOTAL" || sSubTot1 == "SUBTOTAL" || sSubTot1 == "GRANDTOTAL")
                                    {

                                        if (isnum == false)
                                        {
                                            HTMLStr.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");

                                        }
                                        else
                                        {
                                            if (oDS.Tables[p].Rows[i][j].ToString().Contains("."))
                                            {
                                                HTMLStr.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {

                                                HTMLStr.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }

                                        }
                                    }

                                    else
                                    {
                                        if (isnum == true)
                                        {
                                            if (oDS.Tables[p].Rows[i][j].ToString().Contains("."))
                                            {
                                                HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {
                                            if (oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") == 14 || oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") == 15)
                                            {
                                                HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                if (!oDS.Tables[p].Rows[i][j].ToString().Contains(":{"))
                                                {
                                                    HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString().Substring(oDS.Tables[p].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                        }
                                        else if (oDS.Tables[p].Rows[i][j].ToString().IndexOf("}") >= 0)
                                        {
                                            HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString().Substring(oDS.Tables[p].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            // This layout has no colour markers: any other text is
                                            // written left-aligned as it is.
                                            HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[p].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[p].Rows[i][j].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isNumber = true;
                                }
                                else
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[p].Columns[j].ColumnName != "SL")
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[p].Columns[j].ColumnName != "SL" && oDS.Tables[p].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[p].Rows[i][j].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isNumber = true;
                                }
                                else
                                {
                                    HTMLStr.Append("<td >" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    HTMLStr.Append("</tr>");
                }
            }
            HTMLStr.Append("</table>");
            // Reached only when every table was written; after a caught OdbcException the previous
            // position stays in the session.
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }

        return HTMLStr.ToString();
    }
    #endregion

    #region Export_to_Excel_TopNOutlet
    /// <summary>
    /// Writes the tables from last to first. The first and last columns of each table are never
    /// written. In category mode the header has two rows: groups keyed by the text before each
    /// middle column's first underscore, over captions taken from after it.
    /// </summary>
    public string Export_to_Excel_TopNOutlet(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS,
                                Boolean isColumnHeader, Boolean isSrno, Boolean isCategory)
    {
        fetchExcelCss();
        // cntBrand counts the columns in the current group and cntNew marks that the current
        // column opened a new group. Both are locals and are not reset between tables.
        int cntBrand = 0, cntNew = 0;
        StringBuilder HTMLStr = null;
        string brName = "";
        brandalias = "";
        // Total rows use excelTotal with text-align:right; removed, so text cells in them can be
        // set left with align=left.
        string style = excelTotal;
        style = style.Replace("text-align:right;", "");
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export_to_Excel_TopNOutlet Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_to_Excel_TopNOutlet Function, Begin";
        try
        {
            StringWriter sw;
            HtmlTextWriter hw;
            sw = new StringWriter();
            hw = new HtmlTextWriter(sw);
            HTMLStr = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export_to_Excel_TopNOutlet Function, After StringBuilder Object";
            // The title block holds ReportTitle, Control and Criteria but no WC row, and is
            // written only when isColumnHeader is true. Its width is the column count of table 0.
            if (isColumnHeader == true)
            {
                int ColCount = oDS.Tables[0].Columns.Count;
                HTMLStr.Append("<table>");
                HTMLStr.Append("<table><tr><TD colspan=" + ColCount + " style=" + excelMainHeader.ToString() + " align=left>" +
                                                ReportTitle);
                HTMLStr.Append("</TD>" + "</tr>");
                HTMLStr.Append("<tr>" + "<TD colspan=" + ColCount + " style=" + excelTitle.ToString() + " align=left>" +
                                        Control);
                HTMLStr.Append("</TD>" + "</tr>");
                HTMLStr.Append("<tr>" + "<TD colspan=" + ColCount + " style=" + excelTitle.ToString() + " align=left>" +
                                        Criteria);
                // Closes the Criteria cell and adds an empty spacer row before the data tables.
                HTMLStr.Append("</TD>" + "</tr>" + "<tr><td>");

                HTMLStr.Append("</TD>" + "</tr>" + "</table>");
            }
            // Tables are visited from the last index down to 0, and each opens its own bordered
            // table element.
            for (int p = oDS.Tables.Count - 1; p > -1; p--)
            {
                int iColCount = oDS.Tables[p].Columns.Count;

                HTMLStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");


                //show column headings
                if (isCategory == false)
                {
                    // Single caption row: only columns 1 to Count-2 are shown, the same range the
                    // data rows use.
                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 1; j <= oDS.Tables[p].Columns.Count - 2; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString().Trim();
                        // Columns up to index 4 keep their full name; from index 5 on, the name is
                        // cut at the first underscore.
                        if (j <= 4 || j == oDS.Tables[p].Columns.Count - 1)
                        {
                            HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + columnName + "</td>  ");
                        }
                        else
                        {
                            // A ZOTHERBRAND name keeps the part before the underscore and needs
                            // one, because IndexOf returning -1 makes Substring(0, -1) throw.
                            // Other names keep the part after it, and a name without an underscore
                            // stays whole because -1 + 1 is 0.
                            if (columnName.Contains("ZOTHERBRAND"))
                            {
                                columnName = columnName.Substring(0, columnName.IndexOf("_"));
                            }
                            else
                            {
                                columnName = columnName.Substring(columnName.IndexOf("_") + 1);
                            }
                            HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + columnName + "</td>  ");
                        }
                    }
                    HTMLStr.Append("</tr>");
                }
                else
                {
                    // Category mode, first row: columns 1 to 4, and those from Count-3 on, span
                    // both header rows. The middle columns 5 to Count-4 are grouped by the text
                    // before their first underscore.
                    for (int j = 1; j <= oDS.Tables[p].Columns.Count - 2; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString().Trim();
                        if (j <= 4 || j >= oDS.Tables[p].Columns.Count - 3)
                        {
                            HTMLStr.Append("<td rowspan = 2 style=" + excelHeader.ToString() + "> " + columnName + "</td>  ");
                        }
                        else
                        {
                            // The first middle column not named TOTAL starts the first group. A
                            // column named exactly TOTAL never starts a group; it only adds one to
                            // the current span.
                            if (cntBrand == 0 && columnName != "TOTAL")
                            {
                                brName = columnName.Substring(0, columnName.IndexOf("_"));
                                cntBrand++;
                            }
                            else if (columnName != "TOTAL" && columnName.Substring(0, columnName.IndexOf("_")) != brName)
                            {
                                cntNew = 1;
                            }
                            else
                            {
                                cntBrand++;
                            }

                            // A group is flushed when the prefix changes or at the last middle
                            // column. Example with Count 11 and middle columns A_x, A_y, B_x: A_x
                            // starts A, A_y makes the span 2, and B_x flushes A with colspan 2.
                            // Because B_x is also the last middle column, lastNew then writes B
                            // with colspan 1.
                            if (cntNew == 1 || j == oDS.Tables[p].Columns.Count - 4)
                            {
                                HTMLStr.Append("<td align=\"center\" colspan = " + cntBrand + " style=" + excelHeader.ToString() + "> " + brName + "</td>  ");
                                // lastNew has to be computed before cntNew is reset. Without the
                                // extra cell, a new group on the last middle column would get no
                                // caption.
                                bool lastNew = cntNew == 1 && j == oDS.Tables[p].Columns.Count - 4;
                                cntBrand = 1;
                                cntNew = 0;
                                if (columnName != "TOTAL")
                                {
                                    brName = columnName.Substring(0, columnName.IndexOf("_"));
                                }
                                if (lastNew)
                                {
                                    HTMLStr.Append("<td align=\"center\" colspan = 1 style=" + excelHeader.ToString() + "> " + brName + "</td>  ");
                                }

                            }
                        }
                    }
                    HTMLStr.Append("</tr>");
                    // Second row: one caption per middle column, taken after the first underscore,
                    // with ZOTHERBRAND shown as OTHER BRAND; a TOTAL column keeps its whole name.
                    HTMLStr.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 5; j < oDS.Tables[p].Columns.Count - 3; j++)
                    {
                        string columnName = oDS.Tables[p].Columns[j].ColumnName.ToString().Trim();
                        columnName = columnName.Substring(columnName.IndexOf("_") + 1);
                        if (columnName.Contains("ZOTHERBRAND"))
                        {
                            columnName = columnName.Replace("ZOTHERBRAND", "OTHER BRAND");
                        }
                        HTMLStr.Append("<td style=" + excelHeader.ToString() + "> " + columnName + "</td>  ");
                    }
                    HTMLStr.Append("</tr>");
                }


                // Every row of the table is written, covering columns 1 to Count-2 so that the
                // cells line up with the header.
                for (int i = 0; i <= oDS.Tables[p].Rows.Count - 1; i++)
                {

                    HTMLStr.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j = 1; j <= oDS.Tables[p].Columns.Count - 2; j++)
                    {

                        Boolean isnum = IsNumeric(oDS.Tables[p].Rows[i][j].ToString());
                        // A row counts as a total row when column 1 is GRANDTOTAL, or column 4 is
                        // TOTAL or contains " OUTLET TOTAL"; reading index 4 needs at least five
                        // columns.
                        string sCol1 = oDS.Tables[p].Rows[i][1].ToString();
                        string sTot = oDS.Tables[p].Rows[i][4].ToString();
                        if (sCol1 == "GRANDTOTAL" || sTot == "TOTAL" || sTot.Contains(" OUTLET TOTAL"))
                        {
                            if (isnum == true)
                            {
                                HTMLStr.Append("<td style=" + style.ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                            }
                            else if (oDS.Tables[p].Rows[i][j].ToString() == "")
                            {
                                // An empty value is written as &nbsp;, so the styled cell still
                                // has content.
                                HTMLStr.Append("<td style=" + style.ToString() + ">&nbsp;</td>");
                            }
                            else
                            {
                                HTMLStr.Append("<td align=left style=" + style.ToString() + ">" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                            }
                        }
                        else
                        {
                            if (isnum == true)
                            {
                                HTMLStr.Append("<td>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                            }
                            else if (oDS.Tables[p].Rows[i][j].ToString() == "")
                            {
                                HTMLStr.Append("<td>&nbsp;</td>");
                            }
                            else
                            {
                                // Text in ordinary rows is left-aligned, while numbers keep the
                                // cell's default alignment.
                                HTMLStr.Append("<td align=left>" + oDS.Tables[p].Rows[i][j].ToString() + "</td>");
                            }
                        }
                    }

                    HTMLStr.Append("</tr>");
                }
            }
            // One closing tag follows all tables, as in the other layouts.
            HTMLStr.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export_to_Excel_TopNOutlet Function, End";
        }
        catch (OdbcException ex)
        {

            // Logs only OdbcException; the partial markup is still returned below, and other
            // exceptions reach the caller.
            WriteToLog("Export_to_Excel_TopNOutlet Function", ex.ToString());
        }

        return HTMLStr.ToString();
    }
    #endregion
}
