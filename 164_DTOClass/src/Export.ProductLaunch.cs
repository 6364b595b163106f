/*
 * Renders a DataSet as an HTML table string that Excel can open, in two layouts: a product-launch
 * report and a KFU tracking report. Both methods build one StringBuilder by walking the tables
 * from last to first. For each table they write an optional header block with title rows, a
 * computed group-header row and a row of column labels, then one row per data row. Cell handling
 * depends on the isSrno and isColumnHeader flags. Only the product-launch method writes the markup
 * to filepath, and for report id 1 it reopens that file through Excel interop to add a cell
 * comment and hide two trailing columns. Both methods record their progress in the ErrorLocation
 * and ErrorPosition session keys and return the markup they built.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;
using CLImport;
using System.Xml.XPath;
using Newtonsoft.Json;
using System.Web.Services;
using System.Web.Configuration;
using System.Runtime.InteropServices;

public partial class Export
{
    /// <summary>
    /// Exports given dataset to Excelfile suitable for Customer Product Launching
    /// </summary>
    public string Export_Master_ExcelProductLaunching(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno, string Col1BrandName, string col2SKU, int colCountRnd, int selReportId, string skuMain, string skuOther, string skuMainAlias, string skuOtherAlias)
    {
        // fetchExcelCss is called before any of the style members (excelMainHeader, excelTitle,
        // excelHeader, excelTD, excelTotal) is read into the markup below.
        fetchExcelCss();
        StringBuilder sb =null;
        string trg = "";
        // CName is cleared on entry, so the value the caller passes has no effect on the output.
        CName = "";

        // These two session keys are overwritten at each stage of the export, so after a failure
        // they still hold the last stage the method reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // The title cell spans the column count of table 0. It is closed only inside the
            // isColumnHeader branch below, which also closes this first table.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
            // Tables are walked from the highest index down to 0, so the last table is rendered
            // first. Each table gets its own header block and rows in the same builder.
            for (int Tbl = oDS.Tables.Count - 1; Tbl > -1; Tbl--)
            {
                int colCount = oDS.Tables[Tbl].Columns.Count;
                if (isColumnHeader)
                {   
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control) );
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    //Title
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    // For report 1 the group-header row starts with 6 blank columns and a 3-column
                    // BENCHMARK span. Reports 2 and 3 start with 4 blank columns. Any other id
                    // leaves this row empty. A non-empty skuOther adds two cells, one for skuMain
                    // and one for skuOther.
                    if (selReportId == 1)
                    {
                        if (skuOther == "")
                        {
                            // skuMain.Substring(0, skuMain.IndexOf(' ')) keeps the text before the
                            // first space, so "ABC 10mg" gives "ABC Total". If there is no space,
                            // IndexOf returns -1 and Substring throws ArgumentOutOfRangeException,
                            // which the OdbcException handler does not catch. The same holds for
                            // Col1BrandName further down.
                            sb.Append("<TD colspan=6 style=" + excelTD.ToString() + "></td><TD colspan=3 style=" + excelTD.ToString() + ">BENCHMARK (" + HttpUtility.HtmlEncode(Col1BrandName) + ")</td><TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td><td style=" + excelTD.ToString() + ">YTD</td><td style=" + excelTD.ToString() + ">% AGE</td><td style=" + excelTD.ToString() + ">Flag</td><td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                        else {
                            sb.Append("<TD colspan=6 style=" + excelTD.ToString() + "></td><TD colspan=3 style=" + excelTD.ToString() + ">BENCHMARK (" + HttpUtility.HtmlEncode(Col1BrandName) + ")</td><TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuOther) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td><td style=" + excelTD.ToString() + ">YTD</td><td style=" + excelTD.ToString() + ">% AGE</td><td style=" + excelTD.ToString() + ">Flag</td><td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                    }
                    else if (selReportId == 2 || selReportId == 3)
                    {
                        if (skuOther == "") {
                            // The SKU span is widened by 6 before it is used, so 5 becomes 11. The
                            // parameter itself is changed, so each further table that writes a
                            // header adds another 6.
                            colCountRnd = colCountRnd + 6;
                            sb.Append("<TD colspan=4 style=" + excelTD.ToString() + "></td><TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td><td style=" + excelTD.ToString() + ">YTD</td><td style=" + excelTD.ToString() + ">% AGE</td><td colspan = 2 style=" + excelTD.ToString() + ">Current Flag</td><td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                        else {
                            colCountRnd = colCountRnd + 6;
                            sb.Append("<TD colspan=4 style=" + excelTD.ToString() + "></td><TD style=" + excelTD.ToString() + " colspan=" + colCountRnd + ">" + HttpUtility.HtmlEncode(col2SKU) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuOther) + "</td><td style=" + excelTD.ToString() + ">" + HttpUtility.HtmlEncode(skuMain.Substring(0, skuMain.IndexOf(' '))) + " Total</td><td style=" + excelTD.ToString() + ">YTD</td><td style=" + excelTD.ToString() + ">% AGE</td><td colspan = 2 style=" + excelTD.ToString() + ">Current Flag</td><td colspan = 2 style=" + excelTD.ToString() + ">YTD Flag Count</td>");
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    // Each dataset column name is mapped to a display label through a chain of
                    // exact, case-sensitive comparisons. A name that matches none of them is shown
                    // unchanged.
                    for (int Col = 0; Col <= oDS.Tables[Tbl].Columns.Count - 1; Col++)
                    {
                        //This label text passed from sp as Alias we have change according to our report
                        string col = oDS.Tables[Tbl].Columns[Col].ColumnName.ToString();
                        TestMailImport objCommn = new TestMailImport();
                        // With Col1BrandName "XYZ Brand", a column named "XYZAVG_PM" is shown as
                        // "XYZ Avg pm".
                        if (col == Col1BrandName.Substring(0, Col1BrandName.IndexOf(' ')) + "AVG_PM") {
                            col = col.Substring(0, col.IndexOf("AVG_PM")) + " Avg pm";
                        }
                        if (col == "NOOFPUR") {
                            col = "# purchases";
                        }
                        // With skuMain "ABC 10mg", a column named "ABCTRGT_PM" is shown as "ABC
                        // Tgt pm".
                        if (col == skuMain.Substring(0, skuMain.IndexOf(' ')) + "TRGT_PM") {
                            col = col.Substring(0, col.IndexOf("TRGT_PM")) + " Tgt pm";
                        }
                        // Several source names collapse to one label: YTD plus either alias, or
                        // the skuMain prefix plus YTDVOLUME, all become "YTD Vol". FLAG45 and
                        // YTDFLAG45 both become "F-45". Header labels can therefore repeat even
                        // though the dataset columns are distinct.
                        if (col == "YTD" + skuMainAlias) {
                            col = "YTD Vol";
                        }
                        if (col == "YTD" + skuOtherAlias) {
                            col = "YTD Vol";
                        }
                        if (col == skuMain.Substring(0, skuMain.IndexOf(' ')) + "YTDVOLUME") {
                            col = "YTD Vol";
                        }
                        if (col == skuMain.Substring(0, skuMain.IndexOf(' ')) + "ANULTRGT") {
                            col = "Target";
                        }
                        if (col == "GROWTH") {
                            col = "Ach";
                        }
                        if (col == "FLAGSTATUS") {
                            col = "Status";
                        }
                        if (col == "FLAG45") {
                            col = "F-45";
                        }
                        if (col == "FLAG60") {
                            col = "F-60";
                        }
                        if (col == "YTDFLAG45") {
                            col = "F-45";
                        }
                        if (col == "YTDFLAG60") {
                            col = "F-60";
                        }
                        if (col == "TOTALUNIVERSE") {
                            col = "Universe";
                        }
                        if (col == "TARGETEDUNIVERSE") {
                            col = "Targeted";
                        }
                        if (col == "DATES45") {
                            col = "Date Difference for F-45 count";
                        }
                        if (col == "DATES60") {
                            col = "Date Difference for F-60 count";
                        }
                        // The SL column gets a header cell only when isSrno is set. Its data cells
                        // are also written only on the isSrno paths, so headers and cells stay
                        // aligned.
                        if (isSrno || oDS.Tables[Tbl].Columns[Col].ColumnName != "SL")
                            sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(col.ToString()) + " </td>");
                    }
                    sb.Append("</tr>");
                }
                // Each data row becomes one tr. IsBreak and P_u start fresh for every row.
                for (int Row = 0; Row <= oDS.Tables[Tbl].Rows.Count - 1; Row++)
                {
                    Boolean IsBreak;
                    IsBreak = false;
                    decimal P_u;
                    P_u = 0;

                    sb.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int Col = 0; Col <= oDS.Tables[Tbl].Columns.Count - 1; Col++)
                    {
                        // Once IsBreak is set by a marker value, the remaining columns of the row
                        // are skipped and the row is closed short.
                        if (IsBreak == false)
                        {
                            // IsNumeric decides whether the cell text is handled as a number. P_u
                            // is parsed only when it is, and P_u is read only on numeric branches,
                            // so a value left from an earlier column is never written.
                            Boolean IsDecimal = IsNumeric(oDS.Tables[Tbl].Rows[Row][Col].ToString());
                            if (IsDecimal)
                            {
                                //Money Data
                                P_u = Decimal.Parse(oDS.Tables[Tbl].Rows[Row][Col].ToString());
                                //Rounding off decimal places
                                if (oDS.Tables[Tbl].Columns[Col].ColumnName != Col1BrandName.Substring(0, Col1BrandName.IndexOf(' ')) + "AVG_PM" && oDS.Tables[Tbl].Columns[Col].ColumnName != skuMain.Substring(0, skuMain.IndexOf(' ')) + "TRGT_PM")
                                {
                                    // Every numeric column is rounded to a whole number except the
                                    // brand AVG_PM and SKU TRGT_PM columns, which keep one
                                    // decimal. Midpoints round away from zero, so 2.5 becomes 3
                                    // and 12.45 becomes 12.5.
                                    P_u = Decimal.Round(decimal.Parse(oDS.Tables[Tbl].Rows[Row][Col].ToString()), 0, MidpointRounding.AwayFromZero);
                                }
                                else {
                                    P_u = Decimal.Round(decimal.Parse(oDS.Tables[Tbl].Rows[Row][Col].ToString()), 1, MidpointRounding.AwayFromZero);
                                }
                            }

                            // trg holds the row label, taken from column 2 for report 1 and from
                            // column 1 for reports 2 and 3. For any other id it is never assigned
                            // and stays "".
                            if (selReportId == 1)
                            {
                                trg = oDS.Tables[Tbl].Rows[Row][2].ToString();
                            }
                            else if (selReportId == 2 || selReportId == 3)
                            {
                                trg = oDS.Tables[Tbl].Rows[Row][1].ToString();
                            }
                            //--Reportable SrNo;
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // Total rows are found by a case-sensitive substring test: any
                                    // label containing "TOTAL" or "Total", such as "Sub Total" or
                                    // "GRANDTOTAL", puts every cell of the row in the excelTotal
                                    // style. The two equality tests are already covered by
                                    // Contains("TOTAL").
                                    if (trg == "SUBTOTAL" || trg == "GRANDTOTAL" || trg.Contains("TOTAL")||trg.Contains("Total"))
                                    {
                                        if (IsDecimal)
                                        {
                                            if (trg.Contains("Sub Total"))
                                            {
                                                // GROWTH values get a percent sign after rounding,
                                                // so 87.6 is written as "88%".
                                                if (oDS.Tables[Tbl].Columns[Col].ColumnName.ToString() == "GROWTH")
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + P_u.ToString() + "%</td>");
                                                }
                                                else {
                                                     sb.Append("<td style=" + excelTotal.ToString() + ">" + P_u.ToString() + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[Tbl].Columns[Col].ColumnName.ToString() == "GROWTH")
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + P_u.ToString() + "%</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + P_u.ToString() + "</td>");
                                            }
                                           
                                        }
                                        else
                                        {
                                            // Text cells in total rows are left-aligned and
                                            // HTML-encoded, and no colon prefix is trimmed from
                                            // them.
                                            if (trg.Contains("Sub Total")) {
                                                sb.Append("<td align=left style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                            }
                                            else {
                                                sb.Append("<td align=left style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                            }
                                            
                                        }
                                    }
                                    else
                                    {
                                        // This branch handles ordinary rows, meaning the row label
                                        // contains neither "TOTAL" nor "Total".
                                        if (IsDecimal)
                                        {

                                            if (oDS.Tables[Tbl].Columns[Col].ColumnName.ToString() == "GROWTH")
                                            {
                                                sb.Append("<td>" + P_u + "%</td>");
                                            }
                                            else if (oDS.Tables[Tbl].Columns[Col].ColumnName.ToString() == "FLAG45")
                                            {
                                                // The FLAG45 or FLAG60 value is wrapped in a SPAN
                                                // whose title is the cell two columns to the right.
                                                // That column must exist in the row, otherwise the
                                                // indexer throws IndexOutOfRangeException.
                                                sb.Append("<td><SPAN title='" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col+2].ToString()) + "'>" + P_u + "</SPAN></td>");
                                            }
                                            else if (oDS.Tables[Tbl].Columns[Col].ColumnName.ToString() == "FLAG60")
                                            {
                                                sb.Append("<td><SPAN title='" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col+2].ToString()) + "'>" + P_u + "</SPAN></td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td>" + P_u + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            //To remove initial part ahead of :
                                            //If list is displaying as Column1:Value
                                            if (oDS.Tables[Tbl].Rows[Row][Col].ToString().IndexOf(":") >= 0)
                                            {
                                                // When the first colon is at any index other than 14
                                                // or 15, everything up to and including it is
                                                // dropped, so "Region:North" becomes "North". A
                                                // colon at 14 or 15 leaves the text whole.
                                                if (oDS.Tables[Tbl].Rows[Row][Col].ToString().IndexOf(":") != 14 && oDS.Tables[Tbl].Rows[Row][Col].ToString().IndexOf(":") != 15)
                                                {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString().Substring(oDS.Tables[Tbl].Rows[Row][Col].ToString().IndexOf(":") + 1)) + "</td>");
                                                }
                                                else {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                                }
                                            }
                                            else {
                                                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                            //---Reportable Only SrNo
                            if (isSrno && !isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "GRANDTOTAL")
                            {
                                string chkLastRow = oDS.Tables[Tbl].Rows[Row][Col].ToString();
                                if (chkLastRow == "GRANDTOTAL" || chkLastRow == "AVAILABILITY")
                                {
                                    IsBreak = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }

                            //--NonReportable with column header
                            if (!isSrno)
                            {
                                // With a header but without isSrno, every column except SL is
                                // written as encoded raw text. Numbers are not rounded, and total
                                // rows get no special style.
                                if (isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "SL")
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }

                            //--NonReportable without column header
                            if (!isSrno && !isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "SL" && oDS.Tables[Tbl].Columns[Col].ColumnName != "GRANDTOTAL")
                            {
                                string chkLastRow = oDS.Tables[Tbl].Rows[Row][Col].ToString();
                                if (chkLastRow == "GRANDTOTAL" || chkLastRow == "AVAILABILITY")
                                {
                                    IsBreak = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            // A single closing tag ends the last table, whichever branch opened it.
            sb.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            HttpContext.Current.Session["ErrorLocation"] = "before write to file";
            HttpContext.Current.Session["ErrorPosition"] = "";
            WriteToLog("before write to file", "");

            // File.CreateText creates or overwrites the file at filepath. The HTML markup becomes
            // the file content, and the Excel step below opens that same path.
            TextWriter t = File.CreateText(filepath);

            t.WriteLine(sb.ToString());
            t.Close();

            HttpContext.Current.Session["ErrorLocation"] = "file created w/o comments";
            HttpContext.Current.Session["ErrorPosition"] = "";
            WriteToLog("file created w/o comments", "");

            // Only report 1 is reopened through Excel interop, which needs Excel's COM server on
            // the machine running this code. Reports 2 and 3 keep the plain HTML file.
            if (selReportId == 1)
            {
                //Start - To display Comments
                Excel.Application ExcelApplication = new Excel.ApplicationClass();
                Excel.Workbook Workbook = null;
                try
                {
                ExcelApplication.SheetsInNewWorkbook = 1;
                // Excel parses the HTML file into a workbook, and its active sheet holds the
                // rendered table.
                Workbook = ExcelApplication.Workbooks.Open(filepath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                HttpContext.Current.Session["ErrorLocation"] = "after open";
                HttpContext.Current.Session["ErrorPosition"] = "";
                WriteToLog("after open", "");

                Excel.Worksheet Worksheet = null;
                Excel.Range Range = null;
                string cellname = "";
                int cidx = 0;

                Worksheet = (Excel.Worksheet)Workbook.ActiveSheet;
                // With isColumnHeader and a single table, rows 1 to 3 are the title, the Control
                // text and the group header. Row 4 therefore holds the column labels.
                int rowNo = 4;
                //Adding Comments - To hide the date difference in F45 & F60
                cidx = (oDS.Tables[0].Columns.Count) - 3;
                // This converts a 1-based index to letters. For 28, floor(27/26) is 1, giving 'A',
                // and 27 % 26 is 1, giving 'B', so the result is "AB". Up to 26 a single letter is
                // used, so 26 gives "Z". The two-letter form reaches at most "ZZ" (702).
                if (cidx > 26)
                    cellname = Convert.ToChar((byte)(Math.Floor(((cidx - 1) / 26.0)) + 64)).ToString() + Convert.ToChar(((cidx - 1) % 26) + 65) + rowNo.ToString();
                else
                    cellname = (char)(cidx + 64) + rowNo.ToString();
                Range = Worksheet.get_Range(cellname, cellname);
                Range.AddComment("Date Difference in Hidden Columns");
                //To Hide the Date Difference attached in F45 F60 Growth columns
                cidx = (oDS.Tables[0].Columns.Count);
                if (cidx > 26)
                    cellname = Convert.ToChar((byte)(Math.Floor(((cidx - 1) / 26.0)) + 64)).ToString() + Convert.ToChar(((cidx - 1) % 26) + 65);
                else
                    cellname = ((char)(cidx + 64)).ToString();


                Range = Worksheet.get_Range(cellname + "1", cellname + oDS.Tables[0].Rows.Count.ToString());
                Range.EntireColumn.Hidden = true;

                // Count - 1 selects the second-to-last column, which is hidden the same way.
                cidx = (oDS.Tables[0].Columns.Count) - 1;
                if (cidx > 26)
                    cellname = Convert.ToChar((byte)(Math.Floor(((cidx - 1) / 26.0)) + 64)).ToString() + Convert.ToChar(((cidx - 1) % 26) + 65);
                else
                    cellname = ((char)(cidx + 64)).ToString();

                Range = Worksheet.get_Range(cellname + "1", cellname + oDS.Tables[0].Rows.Count.ToString());
                Range.EntireColumn.Hidden = true;

                HttpContext.Current.Session["ErrorLocation"] = "comment completed";
                HttpContext.Current.Session["ErrorPosition"] = "";
                WriteToLog("comment completed", "");
                // The workbook is saved and closed, then Quit ends the Excel process started for
                // this call, also when an exception occurs before that point.
                Workbook.Save();
                // Close(true, filepath) saves again to the same path. Workbooks.Close then closes
                // any workbook still open in this Excel instance.
                Workbook.Close(true, filepath, Type.Missing);
                ExcelApplication.Workbooks.Close();
                }
                finally
                {
                    // DisplayAlerts is turned off before Quit so that no prompt can hold Quit up.
                    // Releasing the COM references lets the Excel process exit.
                    ExcelApplication.DisplayAlerts = false;
                    ExcelApplication.Quit();
                    if (Workbook != null && Marshal.IsComObject(Workbook)) Marshal.ReleaseComObject(Workbook);
                    if (Marshal.IsComObject(ExcelApplication)) Marshal.ReleaseComObject(ExcelApplication);
                }
                //End
            }
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught and logged, and the markup built so far is returned.
            // Any other exception propagates to the caller.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // The returned string is the same markup written to filepath, whether or not the Excel
        // step ran.
        return sb.ToString();
    }

    /// <summary>
    /// Exports given dataset to Excelfile suitable for KFU Tracking Paragraph
    /// </summary>
    public string Export_Master_ExcelKFUTrackingPara(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        // As in the launch export, fetchExcelCss runs before the style members are read into the
        // markup below.
        fetchExcelCss();
        StringBuilder sb = null;
        int colCount = 0;
        string inihead = "";
        int sum = 0;
        int sum4 = 0;
        int sum1 = 0;
        int reptsum = 0;
        // This four-slot array is replaced by the result of Split below, so its length follows the
        // column name being split.
        string[] column;
        column = new string[4];
        // These arrays are filled from index 1 onward, because i starts at 1. That allows at most
        // 49 REPT TOTAL columns before IndexOutOfRangeException.
        int[] repst_period = new int[50];
        int[] repst_year = new int[50];
        // The months are indexed 1 to 12 and month[0] stays null, so a month number parsed from a
        // column name maps straight to its label.
        string[] month = new string[13];
        month[1] = "JAN";
        month[2] = "FEB";
        month[3] = "MAR";
        month[4] = "APR";
        month[5] = "MAY";
        month[6] = "JUN";
        month[7] = "JUL";
        month[8] = "AUG";
        month[9] = "SEP";
        month[10] = "OCT";
        month[11] = "NOV";
        month[12] = "DEC";
        int i = 1;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title cell spans table 0's columns and is closed only inside the isColumnHeader
            // branch.
            sb.Append("<table><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + oDS.Tables[0].Columns.Count + "> " + HttpUtility.HtmlEncode(ReportTitle));

            for (int Tbl = oDS.Tables.Count - 1; Tbl > -1; Tbl--)
            {
                int colCount1 = oDS.Tables[Tbl].Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr ><TD colspan=" + colCount1 + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr ><TD colspan=" + colCount1 + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr ><TD colspan=" + colCount1 + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    sb.Append("</TD></tr></table>");
                    // An empty ReportTitle gives a borderless data table. Otherwise the table is
                    // drawn with border 1.
                    if (ReportTitle == "")
                    {
                        sb.Append("<table width=\"100%\" cellpadding=\"3px\" cellspacing=\"1\" >");
                    }
                    else
                    {
                        sb.Append("<table width=\"100%\" cellpadding=\"3px\" cellspacing=\"1\" border=\"1\">");
                    }
                    // A first pass over the column names computes every count and label needed by
                    // the group-header row before any header cell is written.
                    for (int Col = 0; Col <= oDS.Tables[Tbl].Columns.Count - 1; Col++)
                    {
                        string dolph = oDS.Tables[Tbl].Columns[Col].ColumnName.ToString();
                        // colCount counts the names that contain no underscore, and the
                        // group-header row begins with that many blank cells.
                        if (!dolph.Contains("_"))
                        {
                            colCount++;
                        }
                        // Every name containing "INI", including INI_TOTAL, adds to sum. Other INI
                        // names are split on '_': "INI_1_3" gives "JAN-MAR" and "INI_4_4" gives
                        // "APR". The last such column processed sets inihead. Each name needs at
                        // least three parts and months from 1 to 12.
                        if (dolph.Contains("INI"))
                        {
                            sum = sum + 1;
                            if (dolph != "INI_TOTAL")
                            {
                                column = dolph.Split('_');
                                if (column[1] == column[2])
                                {
                                    inihead = month[Int16.Parse(column[1])];
                                }
                                else {
                                    inihead = month[Int16.Parse(column[1])] + "-" + month[Int16.Parse(column[2])];
                                }
                            }
                        }
                        if (dolph.Contains("REP_"))
                        {
                            sum4 = sum4 + 1;
                        }
                        // Every name containing "REPT" adds to sum1. For names that also contain
                        // TOTAL, the number between "REPT" and the first "_" is the period, and
                        // four characters after it plus one separator form the year. For
                        // "REPT3_2019_TOTAL", truepos is 4 and patrpos is 5, so the period is 3
                        // and the year is read from index 6 as "2019". The first "_" must follow
                        // "REPT", otherwise the substring length is negative.
                        if (dolph.Contains("REPT"))
                        {
                            int truepos = dolph.IndexOf("REPT") + 4;
                            int patrpos = dolph.IndexOf("_");
                            string index = dolph.Substring(dolph.IndexOf("REPT") + 4, (patrpos - truepos));
                            if (dolph.Contains("TOTAL"))
                            {
                                repst_period[i] = Int16.Parse(dolph.Substring(dolph.IndexOf("REPT") + 4, patrpos - truepos));
                                repst_year[i] = Int16.Parse(dolph.Substring(dolph.IndexOf("REPT") + 4 + repst_period[i].ToString().Length + 1, 4));
                                i = i + 1;
                                reptsum = reptsum + 1;
                            }
                            sum1 = sum1 + 1;
                        }
                    }

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int dsu = 0; dsu < colCount; dsu++)
                    {
                        sb.Append("<td></td>");
                    }
                    // INITIAL and "REPEAT " plus inihead each span sum columns.
                    sb.Append("<td align=\"center\" colspan = \"" + sum + "\"><b>INITIAL</b></td><td align=\"center\" colspan = \"" + sum + "\"><b>REPEAT " + inihead + "</b></td>");

                    // sum1 / sum is integer division, so sum 4 and sum1 8 give two REPEAT blocks
                    // labelled from repst entries 1 and 2. When sum is 0 this throws
                    // DivideByZeroException, which is not caught.
                    for (int dsu = 1; dsu <= sum1 / sum; dsu++)
                    {
                        sb.Append("<td align=\"center\" colspan = \"" + sum + "\"><b>REPEAT " + month[repst_period[dsu]] + " " + repst_year[dsu] + "</b></td>");
                    }
                    sb.Append("</tr>");

                    //Title
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    for (int Col = 0; Col <= oDS.Tables[Tbl].Columns.Count - 1; Col++)
                    {
                        //This label text passed from sp as Alias we have change according to our report
                        string col = oDS.Tables[Tbl].Columns[Col].ColumnName.ToString();
                        int markplace = 0;
                        TestMailImport objCommn = new TestMailImport();

                        // When colGroup is set and contains BRAND, BRANDALIAS, ITEMALIAS or ITEM,
                        // a name such as "G1~ABC" becomes "ABC". The DataColumn in the caller's
                        // DataSet is renamed, so the caller and the later passes see the new name.
                        // If another column already has that name, DataColumn throws
                        // DuplicateNameException.
                        if (!col.Contains("-") || !col.Contains("-"))
                        {
                            if (colGroup != null)
                            {
                                if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                {
                                    if(col.Contains("~")){
                                        markplace = col.IndexOf("~");
                                        string firstremoved = col.Substring(markplace + 1);
                                        col = firstremoved;
                                        oDS.Tables[Tbl].Columns[Col].ColumnName = firstremoved;
                                        oDS.Tables[Tbl].AcceptChanges();
                                    }
                                }
                            }
                        }

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                string colname = oDS.Tables[Tbl].Columns[Col].ColumnName.ToString();
                                // Names containing "_" show only their last segment, so
                                // "REPT3_2019_TOTAL" is shown as "TOTAL". GRAND_TOTAL is shown as
                                // GRANDTOTAL.
                                if (colname.Contains("_") && colname != "GRAND_TOTAL")
                                {
                                    sb.Append("<td style=\"align=right;\"> " + HttpUtility.HtmlEncode(colname.Substring(colname.LastIndexOf("_") + 1)) + " </td>");
                                }
                                else if(colname=="GRAND_TOTAL"){
                                    sb.Append("<td style=\"align=right;\"> GRANDTOTAL </td>");
                                }
                                else
                                {
                                    sb.Append("<td style=\"align=right;\"> " + HttpUtility.HtmlEncode(colname) + " </td>");
                                }
                            }
                        }

                        if (!isSrno)
                        {
                            // Without isSrno, each header shows the full column name and the SL
                            // column is left out.
                            if (isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "SL")
                            {
                                sb.Append("<td style=\"align=right;\"> " + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Columns[Col].ColumnName.ToString()) + " </td>");
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                //Variables
                for (int Row = 0; Row <= oDS.Tables[Tbl].Rows.Count - 1; Row++)
                {
                    Boolean IsBreak;
                    IsBreak = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int Col = 0; Col <= oDS.Tables[Tbl].Columns.Count - 1; Col++)
                    {
                        if (IsBreak == false)
                        {
                            Boolean IsDecimal = IsNumeric(oDS.Tables[Tbl].Rows[Row][Col].ToString());

                            //'--Reportable SrNo;
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (IsDecimal)
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                    }
                                }
                            }
                            //---Reportable Only SrNo
                            if (isSrno && !isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "GRANDTOTAL")
                            {
                                string chkLastRow = oDS.Tables[Tbl].Rows[Row][Col].ToString();
                                if (chkLastRow == "GRANDTOTAL" || chkLastRow == "AVAILABILITY")
                                {
                                    IsBreak = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }

                            //--NonReportable with column header
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "SL")
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }

                            //--NonReportable without column header
                            if (!isSrno && !isColumnHeader && oDS.Tables[Tbl].Columns[Col].ColumnName != "SL" && oDS.Tables[Tbl].Columns[Col].ColumnName != "GRANDTOTAL")
                            {
                                string chkLastRow = oDS.Tables[Tbl].Rows[Row][Col].ToString();
                                if (chkLastRow == "GRANDTOTAL" || chkLastRow == "AVAILABILITY")
                                {
                                    IsBreak = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[Tbl].Rows[Row][Col].ToString()) + "</td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            // This method writes no file. The markup exists only in the returned string.
            sb.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // After a caught OdbcException, the partly built markup is returned as it stands.
        return sb.ToString();
    }
}
