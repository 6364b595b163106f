/*
 * Builds report tables as HTML strings for opening in Excel.
 * Export_Master_ExcelProductLaunchingHtml and Export_Excel_AreaJumping walk every table of a
 * DataSet from the last to the first. For each table they write a title block, header rows when
 * isColumnHeader is set, then one row per data row, HTML-encoding text taken from the data.
 * Export_to_Excel instead renders a DataGrid page by page and hands the two renderings to conv.
 * Each method calls fetchExcelCss before appending the excel* style values, and records its
 * progress in session state. ODBC exceptions are written to the log through WriteToLog.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.Net.Mail;
using CLImport;
public partial class Export
{
    /// <summary>
    /// Produces the product-launch report from oDS. Only the first Count - 2 columns of each table
    /// are written, in both the header and the data rows, so the last two columns never appear as
    /// cells. selReportId chooses the group-header layout and the column that marks total rows.
    /// Col1BrandName and skuMain must contain a space, because their text before the first space is
    /// used to match column names. Without a space, IndexOf returns -1 and Substring throws
    /// ArgumentOutOfRangeException, which the OdbcException handler does not catch.
    /// </summary>
    public string Export_Master_ExcelProductLaunchingHtml(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet oDS, bool isColumnHeader, bool isSrno, string Col1BrandName, string col2SKU, int colCountRnd, int selReportId, string skuMain, string skuOther, string skuMainAlias, string skuOtherAlias)
    {
        // Loads the excel* style values first, because every cell below concatenates them into its
        // markup.
        fetchExcelCss();
        StringBuilder strRpt = null;
        string strIsTotalRecord = "";
        CName = "";
        try
        {

            System.IO.StringWriter sw1 = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter tw1 = new System.Web.UI.HtmlTextWriter(sw1);
            strRpt = new StringBuilder();
            // The session value is overwritten at each stage, so after a failure it shows the last
            // stage that was reached.
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            strRpt.Append("<table>");
            // The title cell spans the column count of table 0 and is left open here. It is closed
            // by the header branch at the first table written, so with isColumnHeader false the
            // cell stays unclosed.
            strRpt.Append("<" + "table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            // Tables are written in reverse order, with the highest index first and table 0 last.
            for (int i = oDS.Tables.Count - 1; i > -1; i--)
            {
                int j = oDS.Tables[i].Columns.Count;
                if (isColumnHeader == true)
                {
                    // This closes the open title cell, adds a Control subtitle spanning the
                    // current table's columns, ends the title table and opens the bordered data
                    // table.
                    strRpt.Append("<" + "/TD></tr>");
                    strRpt.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    strRpt.Append("<" + "/TD></tr>");
                    strRpt.Append("<" + "/table>");

                    strRpt.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");


                    // The first header row holds group headings. Report 1 starts with 6 blank
                    // columns and a 3-column BENCHMARK heading. Reports 2 and 3 start with 4 blank
                    // columns. Any other selReportId leaves this row empty.
                    strRpt.Append("<tr style=" + excelHeader.ToString() + ">");

                    if (selReportId == 1)
                    {
                        // When skuOther is empty, the separate skuMain and skuOther headings are
                        // omitted. The Total heading uses skuMain up to its first space, so "ABC
                        // 10MG" gives "ABC Total".
                        if (skuOther == "")
                        {
                            strRpt.Append("<TD colspan=6 style=" + excelTD.ToString() + "></td><TD colspan=3 style=" + excelTD.ToString() + ">BENCHMARK (" + HttpUtility.HtmlEncode(Col1BrandName) + ")</td>" +
                              "<TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td>" +
                              "<td style=" + excelTD.ToString() + ">YTD</td>" +
                              "<td style=" + excelTD.ToString() + ">% AGE</td>" +
                              "<td style=" + excelTD.ToString() + ">Flag</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                        else
                        {
                            strRpt.Append("<TD colspan=6 style=" + excelTD.ToString() + "></td><TD colspan=3 style=" + excelTD.ToString() + ">BENCHMARK (" + HttpUtility.HtmlEncode(Col1BrandName) + ")</td>" +
                              "<TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuOther) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td>" +
                              "<td style=" + excelTD.ToString() + ">YTD</td>" +
                              "<td style=" + excelTD.ToString() + ">% AGE</td>" +
                              "<td style=" + excelTD.ToString() + ">Flag</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                    }
                    else if (selReportId == 2 || selReportId == 3)
                    {
                        if (skuOther == "")
                        {
                            // For reports 2 and 3 the SKU heading spans 6 more columns than the
                            // caller passed. For example, colCountRnd 12 becomes colspan 18.
                            colCountRnd = colCountRnd + 6;

                            strRpt.Append(
                               "<TD colspan=4 style=" + excelTD.ToString() + "></td>" +
                              "<TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td>" +
                              "<td style=" + excelTD.ToString() + ">YTD</td>" +
                              "<td style=" + excelTD.ToString() + ">% AGE</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">Current Flag</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                        else
                        {
                            colCountRnd = colCountRnd + 6;

                            strRpt.Append(
                               "<TD colspan=4 style=" + excelTD.ToString() + "></td>" +
                              "<TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuOther) + "</td>" +
                              "<td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td>" +
                              "<td style=" + excelTD.ToString() + ">YTD</td>" +
                              "<td style=" + excelTD.ToString() + ">% AGE</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">Current Flag</td>" +
                              "<td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                    }

                    // The second header row names each column. It stops at Count - 3, like the
                    // data loop, so the headings line up with the data cells.
                    strRpt.Append("<" + "/tr>");
                    strRpt.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int x = 0; x <= oDS.Tables[i].Columns.Count - 3; x++)
                    {
                        string strColumnName = oDS.Tables[i].Columns[x].ColumnName.ToString();

                        CLImport.TestMailImport objMail = new CLImport.TestMailImport();
                        // The renames run in sequence on the current value of strColumnName. The
                        // prefix is Col1BrandName up to its first space. If Col1BrandName is "XYZ
                        // 5", the column "XYZAVG_PM" becomes "XYZ Avg pm".
                        if (strColumnName == Col1BrandName.Substring(0, Col1BrandName.IndexOf(' ')) + "AVG_PM")
                        {
                            strColumnName = strColumnName.Substring(0, strColumnName.IndexOf("AVG_PM")) + " Avg pm";
                        }
                        if (strColumnName == "NOOFPUR")
                        {
                            strColumnName = "# purchases";
                        }
                        // The skuMain prefix works the same way. With skuMain "ABC 10MG",
                        // "ABCTRGT_PM" becomes "ABC Tgt pm", "ABCYTDVOLUME" becomes "YTD Vol" and
                        // "ABCANULTRGT" becomes "Target".
                        if (strColumnName == skuMain.Substring(0, skuMain.IndexOf(' ')) + "TRGT_PM")
                        {
                            strColumnName = strColumnName.Substring(0, strColumnName.IndexOf("TRGT_PM")) + " Tgt pm";
                        }

                        // Several source columns are shown as the same "YTD Vol" heading. Only
                        // their position under the group headings above tells them apart.
                        if (strColumnName == "YTD" + skuMainAlias)
                        {
                            strColumnName = "YTD Vol";
                        }
                        if (strColumnName == "YTD" + skuOtherAlias)
                        {
                            strColumnName = "YTD Vol";
                        }
                        if (strColumnName == skuMain.Substring(0, skuMain.IndexOf(' ')) + "YTDVOLUME")
                        {
                            strColumnName = "YTD Vol";
                        }
                        if (strColumnName == skuMain.Substring(0, skuMain.IndexOf(' ')) + "ANULTRGT")
                        {
                            strColumnName = "Target";
                        }
                        if (strColumnName == "GROWTH")
                        {
                            strColumnName = "Ach";
                        }
                        if (strColumnName == "FLAGSTATUS")
                        {
                            strColumnName = "Status";
                        }
                        // The current flag columns (FLAG45, FLAG60) and the YTD flag columns
                        // (YTDFLAG45, YTDFLAG60) get identical short headings. They are told apart
                        // by the "Flag" and "YTD Flag Count" group cells.
                        if (strColumnName == "FLAG45")
                        {
                            strColumnName = "F-45";
                        }
                        if (strColumnName == "FLAG60")
                        {
                            strColumnName = "F-60";
                        }
                        if (strColumnName == "YTDFLAG45")
                        {
                            strColumnName = "F-45";
                        }
                        if (strColumnName == "YTDFLAG60")
                        {
                            strColumnName = "F-60";
                        }
                        if (strColumnName == "TOTALUNIVERSE")
                        {
                            strColumnName = "Universe";
                        }
                        if (strColumnName == "TARGETEDUNIVERSE")
                        {
                            strColumnName = "Targeted";
                        }
                        // The SL test uses the column's original name, not the renamed text. The
                        // SL heading is written only when isSrno is true.
                        if (isSrno == true || oDS.Tables[i].Columns[x].ColumnName != "SL")
                            strRpt.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(strColumnName.ToString()) + " </td>");
                    }
                    strRpt.Append("<" + "/tr>");
                }
                // Each data row covers the same column range as the header row, columns 0 to Count
                // - 3.
                for (int k = 0; k <= oDS.Tables[i].Rows.Count - 1; k++)
                {
                    // Once flagRecord is set, the remaining cells of this row are skipped, but the
                    // row is still closed at the end.
                    bool flagRecord = false;
                    decimal cellValue = 0;

                    strRpt.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int m = 0; m <= oDS.Tables[i].Columns.Count - 3; m++)
                    {

                        if (flagRecord == false)
                        {
                            // IsNumeric decides whether the cell is parsed and rounded, which is
                            // shown in the comment below. Non-numeric cells are written as encoded
                            // text.
                            bool isColNumeric = IsNumeric(oDS.Tables[i].Rows[k][m].ToString());

                            if (isColNumeric == true)
                            {
                                cellValue = decimal.Parse(oDS.Tables[i].Rows[k][m].ToString());
                                // The average and target per-month columns are matched by the
                                // column names of the table now being
                                // written. Those two keep one decimal place. Every other numeric
                                // column is rounded to a whole number, with halves rounded away
                                // from zero. For example, 12.45 becomes 12.5 in the average
                                // column, and 2.5 becomes 3 elsewhere.
                                if (oDS.Tables[i].Columns[m].ColumnName != Col1BrandName.Substring(0, Col1BrandName.IndexOf(' ')) + "AVG_PM" 
                                    && oDS.Tables[i].Columns[m].ColumnName != skuMain.Substring(0, skuMain.IndexOf(' ')) + "TRGT_PM")
                                {
                                    cellValue = decimal.Round(decimal.Parse(oDS.Tables[i].Rows[k][m].ToString()), 0, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    cellValue = decimal.Round(decimal.Parse(oDS.Tables[i].Rows[k][m].ToString()), 1, MidpointRounding.AwayFromZero);
                                }
                            }

                            // The total-row marker is read from column 2 for report 1 and from
                            // column 1 for reports 2 and 3. For any other id, strIsTotalRecord
                            // keeps its earlier value, which is an empty string before the first
                            // row.
                            if (selReportId == 1)
                            {
                                strIsTotalRecord = oDS.Tables[i].Rows[k][2].ToString();
                            }
                            else if (selReportId == 2 || selReportId == 3)
                            {
                                strIsTotalRecord = oDS.Tables[i].Rows[k][1].ToString();
                            }

                            // This is the main formatting path, used when both isSrno and
                            // isColumnHeader are true.
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // Any label containing "TOTAL" or "Total" counts as a total
                                    // row, so SUBTOTAL and GRANDTOTAL are covered by the Contains
                                    // test as well. Total rows use the excelTotal style for every
                                    // cell.
                                    if (strIsTotalRecord == "SUBTOTAL" || strIsTotalRecord == "GRANDTOTAL" || strIsTotalRecord.Contains("TOTAL") || strIsTotalRecord.Contains("Total"))
                                    {
                                        if (isColNumeric == true)
                                        {
                                            if (strIsTotalRecord.Contains("Sub Total"))
                                            {
                                                // The "Sub Total" and other total branches emit the
                                                // same markup. In both, GROWTH gets a percent sign,
                                                // so 87 is written as "87%".
                                                if (oDS.Tables[i].Columns[m].ColumnName.ToString() == "GROWTH")
                                                {
                                                    strRpt.Append("<td style=" + excelTotal.ToString() + ">" + cellValue + "%</td>");
                                                }
                                                else
                                                {
                                                    strRpt.Append("<td style=" + excelTotal.ToString() + ">" + cellValue + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                if (oDS.Tables[i].Columns[m].ColumnName.ToString() == "GROWTH")
                                                {
                                                    strRpt.Append("<td style=" + excelTotal.ToString() + ">" + cellValue + "%</td>");
                                                }
                                                else
                                                {
                                                    strRpt.Append("<td style=" + excelTotal.ToString() + ">" + cellValue + "</td>");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (strIsTotalRecord.Contains("Sub Total"))
                                            {
                                                strRpt.Append("<" + "td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</" + "td>");
                                            }
                                            else
                                            {
                                                strRpt.Append("<" + "td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</" + "td>");
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // Regular rows carry no cell style. Numeric values are
                                        // written as rounded by the step above.
                                        if (isColNumeric == true)
                                        {
                                            if (oDS.Tables[i].Columns[m].ColumnName.ToString() == "GROWTH")
                                            {
                                                strRpt.Append("<td>" + cellValue + "%</td>");
                                            }
                                            else if (oDS.Tables[i].Columns[m].ColumnName.ToString() == "FLAG45")
                                            {
                                                // FLAG45 and FLAG60 cells take a hover title from
                                                // the column two places to the right. The title is
                                                // attribute-encoded, and single quotes become &#39;
                                                // because the attribute is delimited with single
                                                // quotes.
                                                strRpt.Append("<td><SPAN title='" + HttpUtility.HtmlAttributeEncode(oDS.Tables[i].Rows[k][m + 2].ToString()).Replace("'", "&#39;") + "'>" + cellValue + "</SPAN></td>");
                                            }
                                            else if (oDS.Tables[i].Columns[m].ColumnName.ToString() == "FLAG60")
                                            {
                                                strRpt.Append("<td><SPAN title='" + HttpUtility.HtmlAttributeEncode(oDS.Tables[i].Rows[k][m + 2].ToString()).Replace("'", "&#39;") + "'>" + cellValue + "</SPAN></td>");
                                            }

                                            else
                                            {
                                                strRpt.Append("<td>" + cellValue + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // For text containing a colon, only the part after the
                                            // first colon is shown, unless that colon sits at
                                            // index 14 or 15, in which case the whole text is
                                            // kept. For example, "R01:North" is written as
                                            // "North".
                                            if (oDS.Tables[i].Rows[k][m].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[i].Rows[k][m].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[k][m].ToString().IndexOf(":") != 15)
                                                {
                                                    strRpt.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString().Substring(oDS.Tables[i].Rows[k][m].ToString().IndexOf(":") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    strRpt.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                strRpt.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                            }
                                        }
                                    }
                                }
                            }



                            // With isSrno true and no headers, values are written as plain encoded
                            // text, and any column named GRANDTOTAL is skipped. A cell whose text
                            // is GRANDTOTAL or AVAILABILITY is not written, and it ends the row.
                            if (isSrno == true)
                            {
                                if (isColumnHeader == false && oDS.Tables[i].Columns[m].ColumnName != "GRANDTOTAL")
                                {
                                    string strLastCell = (oDS.Tables[i].Rows[k][m]).ToString();
                                    if (strLastCell == "GRANDTOTAL" || strLastCell == "AVAILABILITY")
                                    {
                                        flagRecord = true;
                                    }
                                    else
                                    {
                                        strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                    }
                                }
                            }

                            // With isSrno false and headers on, values are written raw and
                            // encoded, with no rounding or total styling, and the SL column is
                            // left out.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[i].Columns[m].ColumnName != "SL")
                                {
                                    strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                }
                            }

                            // This is the same cut-off rule as in the isSrno branch above, except
                            // that the SL column is also skipped.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == false && oDS.Tables[i].Columns[m].ColumnName != "SL" && oDS.Tables[i].Columns[m].ColumnName != "GRANDTOTAL")
                                {
                                    string strLastCell = (oDS.Tables[i].Rows[k][m]).ToString();
                                    if (strLastCell == "GRANDTOTAL" || strLastCell == "AVAILABILITY")
                                    {
                                        flagRecord = true;
                                    }
                                    else
                                    {
                                        strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    strRpt.Append("<" + "/tr>");
                }
            }

            // This closes the last data table opened in the loop.
            strRpt.Append("<" + "/table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException OdbcEx)
        {
            WriteToLog("Export_Master_Excel Function", OdbcEx.ToString());
        }
        // After a logged ODBC exception, the markup appended so far is returned.
        return strRpt.ToString();
    }

    /// <summary>
    /// Produces the area-jumping report. Its layout is the same as the product-launch export, but
    /// there are differences. Every column is written, the title block also carries WC and
    /// Criteria, and no decimal rounding is done. Numeric text is cut at the decimal point instead.
    /// Column names holding "~" can be renamed in place in the caller's DataSet.
    /// </summary>
    public string Export_Excel_AreaJumping(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder strRpt = null;
        CName = "";
        // ErrorLocation names the routine, and ErrorPosition tracks the stage within it.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {

            System.IO.StringWriter sw1 = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter tw1 = new System.Web.UI.HtmlTextWriter(sw1);

            strRpt = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            strRpt.Append("<table>");
            // As in the other export, the title cell spans table 0's columns and stays open until
            // the header branch closes it.
            strRpt.Append("<" + "table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            for (int i = oDS.Tables.Count - 1; i > -1; i--)
            {
                int j = oDS.Tables[i].Columns.Count;
                if (isColumnHeader == true)
                {
                    strRpt.Append("<" + "/TD></tr>");
                    strRpt.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    strRpt.Append("<" + "/TD></tr>");

                    // The WC and Criteria rows follow the Control row, each spanning all columns
                    // of the current table.
                    strRpt.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    strRpt.Append("<" + "/TD></tr>");

                    strRpt.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    strRpt.Append("<" + "/TD></tr>");

                    strRpt.Append("<" + "/table>");

                    // The data table opened here is closed either at the next table's header
                    // branch or after the loop.
                    strRpt.Append("<table border=\"1\" cellspacing=\"0\" bordercolor=\"Navy\">");


                    strRpt.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int x = 0; x <= oDS.Tables[i].Columns.Count - 1; x++)
                    {

                        string strColumnName = oDS.Tables[i].Columns[x].ColumnName.ToString();
                        int ColumnCharater = 0;
                        CLImport.TestMailImport objMail = new CLImport.TestMailImport();
                        // The grouping text is read from the colGroup member for each column.
                        string tmp_strDataGridColGroup = colGroup;

                        // Names containing "-" are never renamed. Because "BRANDALIAS" contains
                        // "BRAND" and "ITEMALIAS" contains "ITEM", any grouping text containing
                        // BRAND or ITEM qualifies.
                        if (!strColumnName.Contains("-"))
                        {
                            if (tmp_strDataGridColGroup != null)
                            {
                                if (tmp_strDataGridColGroup.Contains("BRAND") || tmp_strDataGridColGroup.Contains("BRANDALIAS") || tmp_strDataGridColGroup.Contains("ITEMALIAS") || tmp_strDataGridColGroup.Contains("ITEM"))
                                {
                                    if (strColumnName.Contains("~"))
                                    {
                                        // The text after the first "~" becomes the name, so
                                        // "12~SKU A" becomes "SKU A". The DataSet column itself is
                                        // renamed, which changes the caller's data. A rename to a
                                        // name already in the table throws DuplicateNameException.
                                        ColumnCharater = strColumnName.IndexOf("~");
                                        string columnName = strColumnName.Substring(ColumnCharater + 1);
                                        strColumnName = columnName;
                                        oDS.Tables[i].Columns[x].ColumnName = columnName;
                                        // AcceptChanges commits all pending row changes in this
                                        // table, not only the rename.
                                        oDS.Tables[i].AcceptChanges();
                                    }
                                }
                            }
                        }

                        // With isSrno, every column heading is written, including SL. Without it,
                        // SL is skipped. Both branches read the name after any rename.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                strRpt.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(oDS.Tables[i].Columns[x].ColumnName.ToString()) + " </td>");
                            }
                        }
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[i].Columns[x].ColumnName != "SL")
                            {
                                strRpt.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(oDS.Tables[i].Columns[x].ColumnName.ToString()) + " </td>");
                            }
                        }


                    }
                    strRpt.Append("<" + "/tr>");
                }
                for (int k = 0; k <= oDS.Tables[i].Rows.Count - 1; k++)
                {
                    bool flagRecord = false;

                    strRpt.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int m = 0; m <= oDS.Tables[i].Columns.Count - 1; m++)
                    {

                        if (flagRecord == false)
                        {
                            bool isColNumeric = IsNumeric(oDS.Tables[i].Rows[k][m].ToString());
                            // The first column's text marks a total row when it equals "TOTAL".
                            string firstCol = oDS.Tables[i].Rows[k][0].ToString();

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {

                                    if (isColNumeric == true)
                                    {
                                        // x holds the text after the first '.'. When there is no
                                        // '.', IndexOf gives -1, so x is the whole text.
                                        string x = oDS.Tables[i].Rows[k][m].ToString().Substring((oDS.Tables[i].Rows[k][m].ToString().IndexOf(".") + 1));
                                        if (oDS.Tables[i].Rows[k][m].ToString().Contains("."))
                                        {
                                            // A numeric value with a decimal point is truncated,
                                            // not rounded. If its fractional digits contain a '0',
                                            // non-total rows show it in red, so "12.50" becomes a
                                            // red "12". Without a '0', as in "12.75", it is
                                            // written as " 12 " with no colour.
                                            if (x.Contains("0"))
                                            {
                                                if (firstCol == "TOTAL")
                                                {
                                                    strRpt.Append("<" + "td>" + oDS.Tables[i].Rows[k][m].ToString().Substring(0, oDS.Tables[i].Rows[k][m].ToString().IndexOf(".")) + "</" + "td>");
                                                }
                                                else
                                                {
                                                    strRpt.Append("<" + "td>" + " <font color='red'> " + oDS.Tables[i].Rows[k][m].ToString().Substring(0, oDS.Tables[i].Rows[k][m].ToString().IndexOf(".")) + "</font> " + "</" + "td>");
                                                }
                                            }
                                            else
                                            {
                                                strRpt.Append("<" + "td>" + " " + oDS.Tables[i].Rows[k][m].ToString().Substring(0, oDS.Tables[i].Rows[k][m].ToString().IndexOf(".")) + " </" + "td>");
                                            }
                                        }
                                        else
                                        {
                                            // Numeric text with no decimal point is written
                                            // encoded as it stands. The empty-text case is
                                            // left-aligned instead.
                                            if (oDS.Tables[i].Rows[k][m].ToString() != "")
                                            {
                                                if (oDS.Tables[i].Rows[k][m].ToString().Contains("."))
                                                {
                                                    strRpt.Append("<" + "td>" + oDS.Tables[i].Rows[k][m].ToString().Substring(0, oDS.Tables[i].Rows[k][m].ToString().IndexOf(".")) + "</" + "td>");
                                                }
                                                else
                                                {
                                                    strRpt.Append("<" + "td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</" + "td>");
                                                }
                                            }
                                            else
                                            {
                                                strRpt.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-numeric cells are left-aligned and encoded.
                                        strRpt.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                    }
                                }
                            }

                            // This has the same GRANDTOTAL and AVAILABILITY cut-off rule as the
                            // product-launch export. Once the marker cell is reached, no further
                            // cells of the row are written.
                            if (isSrno == true)
                            {
                                if (isColumnHeader == false && oDS.Tables[i].Columns[m].ColumnName != "GRANDTOTAL")
                                {
                                    string strLastCell = (oDS.Tables[i].Rows[k][m]).ToString();
                                    if (strLastCell == "GRANDTOTAL" || strLastCell == "AVAILABILITY")
                                    {
                                        flagRecord = true;
                                    }
                                    else
                                    {
                                        strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                    }
                                }
                            }

                            // With isSrno false, values are written encoded and unformatted, and
                            // the SL column is omitted.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[i].Columns[m].ColumnName != "SL")
                                {
                                    strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                }
                            }

                            // Without headers and without isSrno, the SL and GRANDTOTAL columns
                            // are dropped and the same cut-off markers apply.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == false && oDS.Tables[i].Columns[m].ColumnName != "SL" && oDS.Tables[i].Columns[m].ColumnName != "GRANDTOTAL")
                                {
                                    string strLastCell = (oDS.Tables[i].Rows[k][m]).ToString();
                                    if (strLastCell == "GRANDTOTAL" || strLastCell == "AVAILABILITY")
                                    {
                                        flagRecord = true;
                                    }
                                    else
                                    {
                                        strRpt.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[k][m].ToString()) + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    strRpt.Append("<" + "/tr>");
                }
            }

            // This closes the last data table.
            strRpt.Append("<" + "/table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException OdbcEx)
        {
            // Only ODBC exceptions are logged here. Other exceptions reach the caller.
            WriteToLog("Export_Master_Excel Function", OdbcEx.ToString());
        }
        return strRpt.ToString();
    }

    /// <summary>
    /// Exports a DataGrid. It writes a four-row title block spanning ColNo columns, then renders
    /// the grid's pages and appends the string that conv builds from the two renderings. Rendering
    /// changes the grid's state: pages after the first are rebound to ds, and the grid is left on
    /// its last page.
    /// </summary>
    public string Export_to_Excel(System.Web.UI.WebControls.DataGrid DataGrid, int ColNo, string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet ds)
    {
        fetchExcelCss();
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export_to_Excel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        StringBuilder strExpToExcel = null;

        try
        {

            CName = "";
            int j;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);

            System.IO.StringWriter sw1 = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter tw1 = new System.Web.UI.HtmlTextWriter(sw1);

            strExpToExcel = new StringBuilder();
            j = ColNo;

            HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";

            // This title block is a complete table: title, Control, WC and Criteria rows, closed
            // at the end.
            strExpToExcel.Append("<" + "table><tr><TD colspan=" + j + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
            strExpToExcel.Append("<" + "/TD></tr>");
            strExpToExcel.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
            strExpToExcel.Append("<" + "/TD></tr>");
            strExpToExcel.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
            strExpToExcel.Append("<" + "/TD></tr>");
            strExpToExcel.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
            strExpToExcel.Append("<" + "/TD></tr>");
            strExpToExcel.Append("<" + "/table>");

            HttpContext.Current.Session["ErrorPosition"] = "Before RenderControl()";
            // The grid is rendered first as it stands, into sw1, and this captures whichever page
            // it is currently on.
            DataGrid.RenderControl(tw1);

            int i;
            // Pages 1 to PageCount - 1 are rebound to ds and rendered into sw. With PageCount 3,
            // pages 1 and 2 go to sw. With a single page, sw stays empty.
            for (i = 1; i < DataGrid.PageCount; i++)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before DataBind()";
                DataGrid.CurrentPageIndex = i;
                DataGrid.DataSource = ds;
                DataGrid.DataBind();
                HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
                DataGrid.RenderControl(htw);
            }
            // conv receives the later pages first and the first rendering second. Its result is
            // appended after the title block.
            string strconertion = conv(sw.ToString(), sw1.ToString());
            strExpToExcel.Append(strconertion);
        }
        catch (OdbcException OdbcEx)
        {
            // Only ODBC exceptions are caught. Exceptions from rendering or binding propagate.
            WriteToLog("Export Class, Export_to_Excel Function", OdbcEx.ToString());
        }
        // This returns the title block plus whatever conv produced, or the markup built so far
        // after a logged ODBC exception.
        return strExpToExcel.ToString();
    }
}
