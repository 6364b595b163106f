/*
 * Turns a DataSet into HTML table markup shaped for opening as an Excel sheet, one method per
 * report layout: depot stock, month-wise sales, shortage and weekly sales. Each method calls
 * fetchExcelCss, writes a title row, then walks the DataSet's tables from the last to the first,
 * adding heading rows when isColumnHeader is set and then one table row per DataRow. The two flags
 * isSrno and isColumnHeader pick one of four cell-rendering branches for every cell. Progress
 * strings go into the session as each method runs, and the finished markup is returned as a
 * string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Text;
using System.IO;
using System.Web.UI;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Configuration;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using CLImport;


public partial class Export
{
    /// <summary>
    /// Export_Master_ExcelDepotStock
    /// </summary>
    public string Export_Master_ExcelDepotStock(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        // Runs before any of the excel* style values (excelMainHeader, excelTitle, excelHeader,
        // excelTD, excelTotal) are concatenated into the markup below.
        fetchExcelCss();
        StringBuilder sb = null;
        // Declared outside the table loop, so the running serial number is not reset between
        // tables; only the blank-row and TOTAL-row rule below resets it.
        int iSLCount = 0;
        CName = "";
        // These session entries need a current HttpContext with session state; ErrorPosition is
        // overwritten at each checkpoint, so the last value written shows which step was reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            //Creating Table Table and Setting Header
            sb.Append("<table>");
            // Opens the title cell without closing it; the heading block below closes it. The
            // colspan comes from the first table's column count, even though the tables are walked
            // from the last one. An empty DataSet makes Tables[0] throw, and only OdbcException is
            // caught, so that exception reaches the caller.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);



            //Taking number of column into Integer "j" for Future use 
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                // Column count of the current table, used as the colspan of the Control, WC and
                // Criteria banner rows.
                int j = oDS.Tables[k].Columns.Count;

                if (isColumnHeader == true)
                {
                    // Closes the title cell left open above. The banner rows and the fixed
                    // headings are written once per table, so a DataSet with two tables gets this
                    // block twice.
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Fixed two-row heading: each label in this row is continued by the cell under
                    // it in the next row (QTY over (PKT.), BEST over BEFORE). It only lines up
                    // when each data row renders eight cells.
                    sb.Append("<td>SL</td><td align=\"center\" >CODE</td><td align=\"center\" >PRODUCT</td><td align=\"center\">QTY</td><td align=\"center\" ><b>QTY</b></td><td align=\"center\" ><b>MFG.DT.</b></td><td align=\"center\" >BEST</td><td align=\"center\" >BATCH NO</td>");
                    sb.Append("</tr>");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    sb.Append("<td></td><td></td><td align=\"center\" ></td><td align=\"center\">(PKT.)</td><td align=\"center\" ><b>(KGS.)</b></td><td align=\"center\" ><b></b></td><td align=\"center\" >BEFORE</td><td align=\"center\" ></td>");
                    sb.Append("</tr>");

                }

                // One output row per DataRow; for a table with no rows only its heading block is
                // written.
                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    // Set once a cell holds the GRANDTOTAL or AVAILABILITY marker; after that, the
                    // remaining cells of the row are skipped, but the row is still closed.
                    Boolean isRowBreak = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j1 = 0; j1 <= oDS.Tables[k].Columns.Count - 1; j1++)
                    {
                        if (!isRowBreak)
                        {
                            // IsNumeric is checked per cell and decides alignment and blanking in
                            // the serial-number branch below.
                            bool b = IsNumeric(oDS.Tables[k].Rows[i][j1].ToString());

                            // Column 1 is read as the row's type and column 2 as its serial
                            // number, so every table needs at least three columns or this indexing
                            // throws.
                            string rowType = oDS.Tables[k].Rows[i][1].ToString();
                            string srNo = oDS.Tables[k].Rows[i][2].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // With both flags set, column 0's own value is never written;
                                    // a generated serial number replaces it.
                                    if (j1 == 0)
                                    {

                                        // Rows with no serial number or a TOTAL type get an empty
                                        // SL cell and restart numbering. Example rows: heading
                                        // (srNo ""), item, item, TOTAL, item produce SL cells
                                        // blank, 1, 2, blank, 1.
                                        if (srNo == "" || rowType.Contains("TOTAL"))
                                        {
                                            iSLCount = 0;
                                            sb.Append("<td></td>");
                                        }
                                        else
                                        {
                                            iSLCount = iSLCount + 1;
                                            sb.Append("<td>" + iSLCount + "</td>");
                                        }


                                    }
                                    else
                                    {
                                        // In a TOTAL row every cell after column 0 gets the
                                        // excelTotal style; both arms below emit the same markup,
                                        // so the numeric test has no effect here.
                                        if (rowType.Contains("TOTAL"))
                                        {
                                            if (b)
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                        }
                                        else if (b)
                                        {
                                            // Numeric values in rows without a serial number are
                                            // dropped, leaving an empty cell; this keeps group
                                            // heading rows free of figures.
                                            if (srNo == "")
                                            {
                                                sb.Append("<td></td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                        }
                                        else if (rowType.Contains("RAW") || rowType.Contains("C.I.M"))
                                        {
                                            // Non-numeric text in rows whose type contains RAW or
                                            // C.I.M is centred and bold, setting those rows apart
                                            // as group headings.
                                            sb.Append("<td align=center><b>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</b></td>");
                                        }
                                        else
                                        {
                                            // Any other non-numeric cell, such as a product name,
                                            // is left-aligned.
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }

                            }

                            // Serial numbers without headings: the GRANDTOTAL column is left out,
                            // and no SL counter is generated.
                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        // Exact, case-sensitive match; the marker cell itself is
                                        // not written, and neither are any cells after it in the
                                        // row.
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            isRowBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                            // Headings without serial numbers: every column except the one named
                            // SL is written, with no special TOTAL styling.
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL")
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }
                            // Neither flag: both the SL and GRANDTOTAL columns are left out, and
                            // the marker values end the row as in the serial-number branch.
                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL" && oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            isRowBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }
                            }
                        }

                    }
                    // Closes the row even after a row break, so each DataRow yields exactly one tr
                    // element.
                    sb.Append("</tr>");
                }

            }

            // One closing tag for everything; the bordered data table opened in the heading block
            // is closed here.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            // Only ODBC errors are logged and swallowed here; any other exception leaves the
            // method before the final return.
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        // Returns the whole markup; the caller decides how it is written out.
        return sb.ToString();
        

    }


    /// <summary>
    /// Export_Master_ExcelMonthWiseSales
    /// </summary>
    public string Export_Master_ExcelMonthWiseSales(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        // Must run before the style values are used in the title rows below.
        fetchExcelCss();
        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        // Counters for the RETAIL MARKET and INSTITUTIONAL MARKET colspans. Like the serial
        // counter above, they sit outside the table loop, so counts add up across all tables in
        // the DataSet.
        int iRTLCOUNT = 0;
        int iINSTCOUNT = 0;
        string strCol = "";

        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            //Creating Table Table and Setting Header
            sb.Append("<table>");
            // The main title and a WC row are written before any table, using the first table's
            // column count; with headings on, WC appears again in the banner below.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            sb.Append("</tr>");
            sb.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle.ToString() + ">" + WC);
            sb.Append("</td></tr>");

            //Taking number of column into Integer "j" for Future use 
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int j = oDS.Tables[k].Columns.Count;

                if (isColumnHeader == true)
                {
                    // Counts the columns whose names contain RTL or INST. A name holding both is
                    // counted in both groups.
                    for (int a = 0; a <= oDS.Tables[k].Columns.Count - 1; a++)
                    {
                        strCol = oDS.Tables[k].Columns[a].ColumnName.ToString();

                        if (strCol.Contains("RTL"))
                        {
                            iRTLCOUNT = iRTLCOUNT + 1;
                        }

                        if (strCol.Contains("INST"))
                        {
                            iINSTCOUNT = iINSTCOUNT + 1;
                        }

                    }


                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Group row: one empty cell over column 0, then retail, institutional and a
                    // two-column TOTAL span. Example: three RTL and two INST columns give colspans
                    // of 3 and 2, so the row covers 3+2+2+1 = 8 columns.
                    sb.Append("<td></td><td align=\"center\" colspan = \"" + iRTLCOUNT + "\"><b>RETAIL MARKET</b></td><td align=\"center\" colspan = \"" + iINSTCOUNT + "\"><b>INSTITUTIONAL MARKET</b></td>" + "<td align=\"center\" colspan = \"2\"><b>TOTAL </b></td>");
                    sb.Append("</tr>");
                    sb.Append("<tr style=\"font-weight:bold;\"><td></td>");

                    // Starts at 1 because column 0 sits under the empty corner cell.
                    for (int i = 1; i <= oDS.Tables[k].Columns.Count - 1; i++)
                    {
                        strCol = oDS.Tables[k].Columns[i].ColumnName.ToString();
                        // Keeps the text between the first and last underscore. Example:
                        // RTL_Jan_Qty gives IndexOf 3 and LastIndexOf 7, so Substring(4, 3)
                        // returns Jan. A name with fewer than two underscores gives a negative
                        // length and Substring throws, so every column visited here needs two.
                        strCol = strCol.Substring((strCol.IndexOf("_") + 1), (strCol.LastIndexOf("_") - strCol.IndexOf("_")) - 1);

                        // A segment equal to Value gets a single cell. Any other segment covers
                        // this column and the next one, so the i + 1 below skips the second column
                        // of the pair.
                        if (strCol == "Value")
                        {
                            sb.Append("<td align=\"center\" colspan = \"1\"><b>" + HttpUtility.HtmlEncode(strCol) + "</b></td>");
                        }
                        else
                        {
                            sb.Append("<td align=\"center\" colspan = \"2\"><b>" + HttpUtility.HtmlEncode(strCol) + "</b></td>");
                            // Together with the loop's own increment this moves two columns; the
                            // skipped column's name is never parsed.
                            i = i + 1;
                        }
                    }

                    sb.Append("</tr>");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    // Third heading row: one label per column, taken from the text after the last
                    // underscore, so RTL_Jan_Qty is shown as Qty. A name without an underscore,
                    // such as column 0, is shown whole.
                    for (int i = 0; i <= oDS.Tables[k].Columns.Count - 1; i++)
                    {
                        strCol = oDS.Tables[k].Columns[i].ColumnName.ToString();
                        if (strCol.Contains("_"))
                        {
                            // LastIndexOf finds the final underscore, so X_Y_Z yields Z.
                            strCol = strCol.Substring(strCol.LastIndexOf("_") + 1);
                        }

                        int iLen = 0;
                        TestMailImport togglegrid = new TestMailImport();
                        // colGroup is read from the instance, so the grouping chosen earlier on
                        // this object controls the tilde handling below.
                        string newcolG = colGroup;

                        // Labels containing a hyphen are left as they are; only the else branch
                        // strips text.
                        if ((strCol.Contains("-")) || (strCol.Contains("-")))
                        {

                        }
                        else
                        {

                            if (newcolG != null)
                            {

                                // BRANDALIAS already contains BRAND, and ITEMALIAS contains ITEM,
                                // so in practice only BRAND or ITEM needs to appear in colGroup.
                                if ((newcolG.Contains("BRAND")) || (newcolG.Contains("BRANDALIAS")) || (newcolG.Contains("ITEMALIAS")) || (newcolG.Contains("ITEM")))
                                {
                                    if (strCol.Contains("~"))
                                    {

                                        // Drops everything up to and including the first tilde.
                                        // Example: label 12~Tea becomes Tea.
                                        iLen = (strCol.IndexOf("~"));

                                        string strVal = strCol.Substring(iLen + 1);
                                        strCol = strVal;

                                        // Renames the column in the caller's DataSet, so later
                                        // checks against column names in this method see the
                                        // shortened name. If another column in the table already
                                        // has that name, the rename throws DuplicateNameException.
                                        oDS.Tables[k].Columns[i].ColumnName = strVal;
                                        // AcceptChanges also commits any pending row edits in the
                                        // table and resets their RowState.
                                        oDS.Tables[k].AcceptChanges();

                                    }

                                }

                            }
                        }

                        // Encoded only after the tilde handling, so the renamed column keeps the
                        // raw text.
                        strCol = HttpUtility.HtmlEncode(strCol);

                        // Inside this block headings are always on, so only isSrno matters: with
                        // it, every column gets a label.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                               
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + strCol + " </td>");
                                
                            }
                        }

                        if (!isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // Compares the column's current name, which the rename above may
                                // have changed.
                                if (oDS.Tables[k].Columns[i].ColumnName != "SL")
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + strCol + " </td>");
                                }
                            }
                        }
                    }

                    sb.Append("</tr>");
                }

                // Data rows use the same four flag branches as the stock export, with the
                // differences noted below.
                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    bool Rowbrk = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j1 = 0; j1 <= oDS.Tables[k].Columns.Count - 1; j1++)
                    {
                        if (!Rowbrk)
                        {
                            bool b = IsNumeric(oDS.Tables[k].Rows[i][j1].ToString());

                            // Column 1 is read as the row type, so each table needs at least two
                            // columns. There is no serial-number counter in this layout.
                            string RowType = oDS.Tables[k].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Contains, not equality: any row type holding TOTAL,
                                    // including GRAND TOTAL, gets the excelTotal style on every
                                    // cell.
                                    if (RowType.Contains("TOTAL"))
                                    {
                                        if (b)
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }

                                    }

                                    else if (b)
                                    {
                                        // Numeric cells are written as they are here; unlike the
                                        // stock layout, nothing is blanked for rows without a
                                        // serial number.
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }

                            // Serial numbers without headings: only the column named GRAND TOTAL
                            // (with a space) is written. Every other column produces no cell, and
                            // no row break is ever set in this branch.
                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j1].ColumnName == "GRAND TOTAL")
                                    {
                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }

                            // Headings without serial numbers: every column except SL is written.
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL")
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }

                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    // Neither flag: this branch matches the stock export's, and it
                                    // is the only branch here that sets Rowbrk.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL" && oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            Rowbrk = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }

                            }

                        }

                    }

                    // Closes the row whether or not a marker cut it short.
                    sb.Append("</tr>");


                }
            }

            // Closes the bordered data table, or the title table when headings are off.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            // Only ODBC failures are logged and swallowed; any other exception leaves the method
            // before the return.
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        return sb.ToString();
    }

    /// <summary>
    /// Export_Master_ExcelShortageReport
    /// </summary>
    public string Export_Master_ExcelShortageReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        // Same structure as the depot stock export; only the fixed headings and the bold row types
        // differ.
        fetchExcelCss();
        StringBuilder sb = null;
        // Running serial number shared across every table in the DataSet, reset only by
        // blank-serial or TOTAL rows.
        int iSLCount = 0;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {



            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            //Creating Table Table and Setting Header
            sb.Append("<table>");
            // Opens the title cell; the heading block closes it. Tables[0] must exist for the
            // colspan.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);



            //Taking number of column into Integer "j" for Future use 
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int j = oDS.Tables[k].Columns.Count;

                if (isColumnHeader == true)
                {
                    // Closes the title cell, then repeats the Control, WC and Criteria banners
                    // once per table.
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + j + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Top heading row: Dispatch and Pending each span two columns, giving seven
                    // columns in total.
                    sb.Append("<td>SL</td><td align=\"center\" >PRODUCT</td><td align=\"center\" >Ordered</td><td align=\"center\" colspan=\"2\">Dispatch</td><td align=\"center\" colspan=\"2\" ><b>Pending</b></td>");
                    sb.Append("</tr>");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Unit row under the headings: Cartons/No under Ordered, then Cartons and Kg
                    // under both Dispatch and Pending.
                    sb.Append("<td></td><td></td><td align=\"center\" >Cartons/No</td><td align=\"center\">(Cartons)</td><td align=\"center\" ><b>(Kg)</b></td><td align=\"center\" ><b>(Cartons)</b></td><td align=\"center\" >(Kg)</td>");
                    sb.Append("</tr>");

                }

                // One tr per DataRow, with the same four-way flag dispatch as the stock export.
                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    Boolean isRowBreak = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j1 = 0; j1 <= oDS.Tables[k].Columns.Count - 1; j1++)
                    {
                        if (!isRowBreak)
                        {
                            bool b = IsNumeric(oDS.Tables[k].Rows[i][j1].ToString());

                            // Column 1 is the row type and column 2 the serial number, so at least
                            // three columns are required.
                            string rowType = oDS.Tables[k].Rows[i][1].ToString();
                            string srNo = oDS.Tables[k].Rows[i][2].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (j1 == 0)
                                    {

                                        // Example: rows with srNo values "", 5, 6 and then a TOTAL
                                        // row render SL cells blank, 1, 2, blank; the source
                                        // serial value itself is never shown.
                                        if (srNo == "" || rowType.Contains("TOTAL"))
                                        {
                                            iSLCount = 0;
                                            sb.Append("<td></td>");
                                        }
                                        else
                                        {
                                            // Counts only the rows that render a number, so gaps
                                            // left by skipped rows don't appear in the SL column.
                                            iSLCount = iSLCount + 1;
                                            sb.Append("<td>" + iSLCount + "</td>");
                                        }


                                    }
                                    else
                                    {
                                        // Every cell of a TOTAL row after column 0 gets the
                                        // excelTotal style.
                                        if (rowType.Contains("TOTAL"))
                                        {
                                            if (b)
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                        }
                                        else if (b)
                                        {
                                            // Figures in rows without a serial number are blanked,
                                            // so group heading rows show text only.
                                            if (srNo == "")
                                            {
                                                sb.Append("<td></td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                            }
                                        }
                                        else if (rowType.Contains("CFA") || rowType.Contains("VIJ") || rowType.Contains("All"))
                                        {
                                            // Case-sensitive Contains: row types holding CFA, VIJ
                                            // or All are centred and bold as group headings.
                                            sb.Append("<td align=center><b>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</b></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }

                            }

                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    // Serial numbers without headings: the GRANDTOTAL column is
                                    // dropped.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        // The marker cell and every cell after it in the row are
                                        // skipped.
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            isRowBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // With headings and no serial numbers, only the SL column is
                                    // dropped.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL")
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    // Neither flag: SL and GRANDTOTAL columns are dropped, and
                                    // markers end the row.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL" && oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            isRowBreak = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }
                            }
                        }

                    }
                    // Each DataRow still yields one tr, even if it ends up empty.
                    sb.Append("</tr>");
                }

            }

            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            // Only ODBC failures are logged and swallowed here.
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        // Returns the accumulated markup.
        return sb.ToString();


    }

    /// <summary>
    /// Export_Master_ExcelWeeklyReport
    /// </summary>
    public string Export_Master_ExcelWeeklyReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        // Runs before the style values are used below.
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {



            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            //Creating Table Table and Setting Header
            sb.Append("<table>");
            // Opens the title cell; the heading block closes it. The colspan comes from the first
            // table.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "</FONT>");



            //Taking number of column into Integer "j" for Future use 
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int j = oDS.Tables[k].Columns.Count;

                if (isColumnHeader == true)
                {

                    // Closes the title cell. Unlike the other layouts, this block writes a fixed
                    // form header; WC and Criteria are not used anywhere in this method.
                    sb.Append("</TD></tr>");
                    // Fixed colspans of 5 and 4 are used instead of the table's column count, so
                    // the form header is nine columns wide whatever the data holds.
                    sb.Append("<tr><TD colspan=5" + " style=" + excelHeader.ToString() + ">" + "Date :");
                    sb.Append("</TD></tr>");


                    // The labels are written with no values beside them, leaving blanks to fill in
                    // on the sheet; the period text is fixed.
                    sb.Append("<tr><TD colspan=5" + " style=" + excelHeader.ToString() + ">" + "Name of the Officer :" + "</td>" + "<td colspan=4" + " style=" + excelHeader.ToString() + ">" + "Period    Saturday       to     Friday" + "</td>");
                    sb.Append("</tr>");

                    // Control is the only caller value placed in the form, after From.
                    sb.Append("<tr><TD colspan=5" + " style=" + excelHeader.ToString() + ">" + "Area Coverage : " + "</FONT></td>" + "<td align=left colspan=4" + " style=" + excelHeader.ToString() + ">" + "From : " + Control + "</td></tr>");
                    // Further labels with nothing after them, laid out in the same five-plus-four
                    // column split.
                    sb.Append("<tr><TD colspan=5" + " style=" + excelHeader.ToString() + ">" + "Nos of Institutions /Dealers : " + "</td>" + "<td colspan=4" + " style=" + excelHeader.ToString() + ">" + "No. of Working days : " + "</td></tr>");
                    // An empty row closes the form block and gives a blank line before the data
                    // table.
                    sb.Append("<tr>" + "<TD colspan=5" + " style=" + excelHeader.ToString() + ">" + "</td>" + "<td colspan=4" + " style=" + excelHeader.ToString() + ">" + "No. of Inst./dealer visited : " + "</td></tr>" + "<tr></tr>");

                    // Ends the title and form table; the data goes into a separate bordered table.
                    sb.Append("</table>");

                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Nine heading columns: an empty first cell, then Product, Target, two
                    // Achievement columns, Total Sales spanning two, Achieved and Remarks.
                    sb.Append("<td></td>" + "<td align=\"center\" ><b>Product</b></td><td align=\"center\"><b>Target</b></td><td align=\"center\" ><b>Achievement</b></td><td align=\"center\" ><b>Achievement</b></td><td align=\"center\" colspan=2 ><b>Total Sales </b></td><td align=\"center\" ><b>Achieved </b></td><td align=\"center\" ><b>Remarks </b></td>");
                    sb.Append("</tr>");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Second heading row splits Achievement into Dealers and Institution.
                    sb.Append("<td></td>" + "<td align=\"center\" ></td><td align=\"center\"></td><td align=\"center\" ><b>Dealers</b></td><td align=\"center\" ><b>Institution</b></td><td align=\"center\" colspan=2 ></td><td align=\"center\" ></td><td align=\"center\" ></td>");
                    sb.Append("</tr>");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Unit row: Kgs under the quantity columns, Value under the second Total Sales
                    // column, and a percent sign under Achieved.
                    sb.Append("<td></td>" + "<td align=\"center\" ><b></b></td><td align=\"center\"><b>(Kgs)</b></td><td align=\"center\" ><b>(Kgs) </b></td><td align=\"center\" ><b>(Kgs)</b></td><td align=\"center\" ><b>(Kgs) </b></td><td align=\"center\" ><b>(Value) </b></td><td align=\"center\" ><b>% </b></td><td></td>");
                    sb.Append("</tr>");

                }

                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    // Set only by a GRANDTOTAL or AVAILABILITY marker; once set, the rest of the
                    // row's cells are skipped.
                    bool Rowbrk = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int j1 = 0; j1 <= oDS.Tables[k].Columns.Count - 1; j1++)
                    {
                        if (!Rowbrk)
                        {
                            bool b = IsNumeric(oDS.Tables[k].Rows[i][j1].ToString());

                            // Column 1 is read as the row type. This layout has no serial-number
                            // counter, so with isSrno set, column 0 is written as it is.
                            string RowType = oDS.Tables[k].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Exact match, unlike the Contains checks in the other
                                    // layouts: only TOTAL or GRANDTOTAL rows get the excelTotal
                                    // style.
                                    if ((RowType == "TOTAL") || (RowType == "GRANDTOTAL"))
                                    {
                                        if (b)
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }

                                    }

                                    else if (b)
                                    {
                                        // Numeric cells in other rows are written plainly, and
                                        // non-numeric ones are left-aligned.
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }

                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    // Serial numbers without headings: the GRANDTOTAL column is
                                    // left out.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        // The marker cell and everything after it in the row are
                                        // skipped.
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            Rowbrk = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }

                            }

                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // With headings and no serial numbers, only the SL column is
                                    // left out.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL")
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                    }
                                }
                            }

                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    // Neither flag: SL and GRANDTOTAL columns are left out, and
                                    // markers end the row.
                                    if (oDS.Tables[k].Columns[j1].ColumnName != "SL" && oDS.Tables[k].Columns[j1].ColumnName != "GRANDTOTAL")
                                    {
                                        string value = oDS.Tables[k].Rows[i][j1].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            Rowbrk = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[k].Rows[i][j1].ToString()) + "</td>");
                                        }
                                    }

                                }

                            }

                        }

                    }

                    // Closes the row even when it was cut short.
                    sb.Append("</tr>");

                }
            }

            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            // Only ODBC failures are logged and swallowed; other exceptions reach the caller.
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        // Returns the form header, the headings and the data rows as one string.
        return sb.ToString();
    }
}
