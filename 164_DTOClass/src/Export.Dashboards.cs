/*
 * Builds HTML table markup, returned as a string, from the tables of a DataSet so that several
 * dashboard reports can be exported for a spreadsheet. Each method first calls fetchExcelCss, then
 * writes a title row whose colspan comes from table 0, then walks the tables from the last index
 * down to 0, writing header rows and one HTML row per data row with the inline style fields
 * excelMainHeader, excelTitle, excelHeader, excelTD and excelTotal. The session keys ErrorLocation
 * and ErrorPosition are overwritten at the start, after the builder is created, and at the end, so
 * the last value stored shows how far a run got. The isSrno and isColumnHeader flags pick which
 * header and cell branches run, and in the branches without a header, a cell equal to GRANDTOTAL
 * or AVAILABILITY drops the rest of its row. Only OdbcException is caught, and it is passed to
 * WriteToLog.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web;
using System.Text;
using System.Web.UI.WebControls;
using System.Data.OleDb;

public partial class Export
{
    /// <summary>
    /// Packwise Export Excel
    /// </summary>
    public string PackWise_Export_Excel(String CName, String ReportTitle, String Control, String WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Called before any of the excel* style fields are concatenated into the markup below.
        fetchExcelCss();
        StringBuilder sb_xls = null;
        CName = "";
        // The session keeps only the latest ErrorLocation and ErrorPosition, so each later
        // assignment replaces this one as the run goes on.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);
            sb_xls = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The first tag opens an outer table and the second opens the title table. The title
            // cell is left open here, and the header block in the loop closes it with </TD></tr>.
            // The colspan reads table 0, so oDS needs at least one table.
            sb_xls.Append("<table>");
            sb_xls.Append("<table>" + "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // Tables are written in reverse index order: with two tables, table 1 comes out before
            // table 0. Each pass repeats the Control, WC and Criteria rows and opens a new
            // bordered table for its own data.
            for (int iTable = oDS.Tables.Count - 1; iTable > -1; iTable--)
            {
                int iColumns = oDS.Tables[iTable].Columns.Count;

                if (isColumnHeader == true)
                {
                    // Closes the title cell that was left open before the loop. On a second pass
                    // it closes the last Criteria cell instead, because this block starts each
                    // table's header.
                    sb_xls.Append("</TD></tr>");
                    sb_xls.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle.ToString() + ">" + Control);
                    sb_xls.Append("</TD></tr>");
                    sb_xls.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle.ToString() + ">" + WC);
                    sb_xls.Append("</TD></tr>");
                    sb_xls.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb_xls.Append("</TD></tr></table>");
                    // A new bordered table starts here, so the title rows above sit in their own
                    // borderless table.
                    sb_xls.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb_xls.Append("<tr style=" + excelHeader.ToString() + ">");

                    for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {

                        String strCols = oDS.Tables[iTable].Columns[iCol].ColumnName.ToString();

                        int icount = 0;

                        var obj = new CLImport.TestMailImport();



                        string gpname = this.colGroup;

                        if (!(strCols.Contains("-") && strCols.Contains("-")))
                        {
                            if (gpname != null)
                            {
                                if (gpname.Contains("BRAND") || gpname.Contains("BRANDALIAS") || gpname.Contains("ITEMALIAS") || gpname.Contains("ITEM"))
                                {
                                    if (strCols.Contains("~"))
                                    {
                                        icount = strCols.IndexOf("~");
                                        string item1 = strCols.Substring(icount + 1);
                                        strCols = item1;
                                    }
                                }
                            }
                        }

                        // With isSrno on, every column gets a header cell. A name containing ':'
                        // is cut: after the first '}' if there is one, otherwise after the first
                        // ':'. For example "3:Qty" gives "Qty" and "1:{x}Sales" gives "Sales". A
                        // name without ':' is written whole, even if it contains '}'.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                var colname = oDS.Tables[iTable].Columns[iCol].ColumnName.ToString();


                                if (colname.IndexOf(":") >= 0)
                                {

                                    if (colname.IndexOf("}") >= 0)
                                    {
                                        sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.Substring(colname.IndexOf("}") + 1) + " </td>");

                                    }

                                    else
                                    {
                                        sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.Substring(colname.IndexOf(":") + 1) + " </td>");

                                    }

                                }
                                else
                                {
                                    sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.ToString() + " </td>");
                                }



                            }
                        }
                        // With isSrno off, the column named exactly "SL" gets no header cell. The
                        // data branches below skip the same column, so headers and cells stay
                        // aligned.
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                            {
                                sb_xls.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[iTable].Columns[iCol].ColumnName.ToString() + " </td>");

                            }
                        }






                    }

                    sb_xls.Append("</tr>");
                }

                // One HTML row is written per DataRow. flag starts false for each row, and once it
                // is set, no further cells of that row are written, although the closing </tr> is
                // still added.
                for (int iRow = 0; iRow <= oDS.Tables[iTable].Rows.Count - 1; iRow++)
                {
                    bool flag = false;

                    sb_xls.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {
                        if (flag != true)
                        {
                            // IsNumeric on the cell's text decides between numeric and text
                            // formatting in the header-on branch.
                            bool num = IsNumeric(oDS.Tables[iTable].Rows[iRow][iCol].ToString());
                            // Column 3 and column 1 of the row mark total rows, so every row needs
                            // at least four columns. Contains is used, so a column 3 value such as
                            // "SUBTOTAL" also counts as TOTAL.
                            var check = oDS.Tables[iTable].Rows[iRow][3].ToString();
                            var c = oDS.Tables[iTable].Rows[iRow][1].ToString();

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // In a total row every cell uses excelTotal, adjusted for its
                                    // content. Numeric values with a '.' keep the style as it is,
                                    // whole numbers lose the two-decimal number format, and text
                                    // has "right" swapped for "left".
                                    if (check.Contains("TOTAL") || c.Contains("GRANDTOTAL"))
                                    {
                                        if (num == true)
                                        {

                                            if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().Contains("."))
                                            {
                                                sb_xls.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // Removing the exact text "mso-number-format:0\.00;"
                                                // from the total style lets a value such as "25"
                                                // appear as written, while "25.50" keeps the
                                                // two-decimal format. If excelTotal does not contain
                                                // that exact text, Replace leaves it unchanged.
                                                sb_xls.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                            }

                                        }
                                        else
                                        {
                                            // Replace changes every "right" in the style string to
                                            // "left", so text cells in total rows are left-aligned
                                            // while numbers stay as the style sets them.
                                            sb_xls.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");

                                        }
                                    }
                                    else

                                        if (num == true)
                                    {
                                        // Column data Numeric Format                                   
                                        if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().Contains("."))
                                        {
                                            sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                    }
                                    else

                                        if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") >= 0)
                                    {
                                        // A colon at index 14 or 15 keeps the full value. Any
                                        // other colon position shows only the text after the first
                                        // colon, so "Region:North" (colon at 6) gives "North".
                                        if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 14 && oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 15)
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") >= 0)
                                    {
                                        // Reached only when the value has no ':'. The text after
                                        // the first '}' is kept, so "{g}East" gives "East".
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                    }
                                }
                            }

                            // Without a header, isSrno on writes every column except one named
                            // GRANDTOTAL. A cell whose whole text is GRANDTOTAL or AVAILABILITY
                            // writes nothing and sets flag. For the row [1, "A", "AVAILABILITY",
                            // 5], only "1" and "A" are written.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }

                            }

                            // Header on with isSrno off writes every cell except the "SL" column,
                            // with no special total or marker handling.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }

                            // Both flags off drops the SL and GRANDTOTAL columns, and it applies
                            // the same GRANDTOTAL and AVAILABILITY cut-off as the isSrno branch
                            // above.
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL" && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    sb_xls.Append("</tr>");

                }

            }
            // Closes the last table opened in the loop.
            sb_xls.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        return sb_xls.ToString();
    }

    /// <summary>
    /// Writes a fixed two-row header for every table, whatever isColumnHeader is. The first row has
    /// Name and then KFUQ, KFUP, HNKQ and HNKP, each spanning two columns. The second row has an
    /// empty cell under Name and F-45 and F-60 under each group, so the header is nine columns
    /// wide. Data cells follow the same flag rules as PackWise_Export_Excel. Total rows are found
    /// by an exact match on column 1.
    /// </summary>
    public string Export_KFUHNKExecutiveWise(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb_xls = null;
        // Declared outside the loops and overwritten from column 1 for every cell, so it always
        // holds the current row's value.
        string staffname = "";
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);
            sb_xls = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb_xls.Append("<table>");
            // As in PackWise_Export_Excel, the title cell stays open and the first header
            // statement in the loop closes it.
            sb_xls.Append("<table>" + "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            for (int iTable = oDS.Tables.Count - 1; iTable > -1; iTable--)
            {
                int iColumns = oDS.Tables[iTable].Columns.Count;


                // Unlike PackWise_Export_Excel, this block is not guarded by isColumnHeader. Only
                // the Control row is written; WC and Criteria are not.
                sb_xls.Append("</TD></tr>");
                sb_xls.Append("<tr><TD colspan=" + iColumns + " style=" + excelTitle.ToString() + ">" + Control);

                sb_xls.Append("</TD></tr></table>");
                sb_xls.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                sb_xls.Append("<tr style=" + excelHeader.ToString() + ">");
                // The Name cell spans one column and each group spans two, giving the 1 + 4×2
                // layout that the sub-header row below fills.
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">Name</td>");
                sb_xls.Append("<TD colspan=2 style=" + excelTD.ToString() + ">KFUQ</td>");
                sb_xls.Append("<TD colspan=2 style=" + excelTD.ToString() + ">KFUP</td>");
                sb_xls.Append("<TD colspan=2 style=" + excelTD.ToString() + ">HNKQ</td>");
                sb_xls.Append("<TD colspan=2 style=" + excelTD.ToString() + ">HNKP</td>");
                sb_xls.Append("</tr>");

                sb_xls.Append("<tr style=" + excelHeader.ToString() + ">");

                // The empty first cell sits under Name, so the eight F-45/F-60 cells line up under
                // the four two-column groups.
                sb_xls.Append("<TD style=" + excelTD.ToString() + "></td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-45</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-60</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-45</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-60</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-45</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-60</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-45</td>");
                sb_xls.Append("<TD style=" + excelTD.ToString() + ">F-60</td>");

                sb_xls.Append("</tr>");

                for (int iRow = 0; iRow <= oDS.Tables[iTable].Rows.Count - 1; iRow++)
                {
                    bool flag = false;

                    sb_xls.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {
                        if (flag != true)
                        {
                            bool num = IsNumeric(oDS.Tables[iTable].Rows[iRow][iCol].ToString());
                            // Column 1 identifies subtotal and total rows, so every row needs at
                            // least two columns.
                            staffname = oDS.Tables[iTable].Rows[iRow][1].ToString();

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // Only the exact texts SUBTOTAL and GRANDTOTAL match here.
                                    // Such rows get excelTotal on every cell, and the numeric and
                                    // text branches produce the same markup.
                                    if (staffname == "SUBTOTAL" || staffname == "GRANDTOTAL")
                                    {
                                        if (num == true)
                                        {
                                            sb_xls.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");

                                        }
                                        else
                                        {
                                            sb_xls.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");

                                        }


                                    }
                                    else if (num == true)
                                    {
                                        // Column data Numeric Format                                   
                                        sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                    }
                                    else if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") >= 0)
                                    {
                                        // Same colon rule as PackWise_Export_Excel: a colon at
                                        // index 14 or 15 keeps the whole value, and any other
                                        // position keeps the text after the first colon.
                                        if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 14 && oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 15)
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") >= 0)
                                    {
                                        // Reached only for values without ':'. The text after the
                                        // first '}' is written.
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                    }
                                }
                            }

                            // Same cut-off as in PackWise_Export_Excel: with the header off, a
                            // GRANDTOTAL or AVAILABILITY cell ends the row's output, and the
                            // GRANDTOTAL column is skipped.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }

                            }

                            // Header on and isSrno off writes every cell except those in the "SL"
                            // column.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }

                            // Both flags off skips the SL and GRANDTOTAL columns and applies the
                            // same marker cut-off.
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL" && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    sb_xls.Append("</tr>");

                }

            }
            sb_xls.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        // Returns the markup built so far.
        return sb_xls.ToString();
    }

    /// <summary>
    /// Writes a header row of column names when isColumnHeader is set, then colors each data cell
    /// by its 1-based column position. Rows whose fifth column is empty become rows of empty cells.
    /// There are no Control, WC or Criteria rows and no GRANDTOTAL cut-off in this export.
    /// </summary>
    public string Export_Productivity_Dashboard(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb_xls = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);
            sb_xls = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb_xls.Append("<table>");
            // The title cell is closed only inside the isColumnHeader block below.
            sb_xls.Append("<table>" + "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            for (int iTable = oDS.Tables.Count - 1; iTable > -1; iTable--)
            {
                int iColumns = oDS.Tables[iTable].Columns.Count;

                // Closes the title cell and the title table, then opens the bordered data table
                // with a header row.
                if (isColumnHeader == true)
                {
                    sb_xls.Append("</TD></tr>");
                    sb_xls.Append("</table>");
                    sb_xls.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb_xls.Append("<tr style=" + excelHeader.ToString() + ">");

                    for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {

                        // Header names follow the same ':' and '}' trimming as
                        // PackWise_Export_Excel when isSrno is set. When isSrno is off, the "SL"
                        // column is left out of the header, but the data loop below still writes
                        // it.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                var colname = oDS.Tables[iTable].Columns[iCol].ColumnName.ToString();

                                if (colname.IndexOf(":") >= 0)
                                {

                                    if (colname.IndexOf("}") >= 0)
                                    {
                                        sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.Substring(colname.IndexOf("}") + 1) + " </td>");

                                    }

                                    else
                                    {
                                        sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.Substring(colname.IndexOf(":") + 1) + " </td>");

                                    }

                                }
                                else
                                {
                                    sb_xls.Append("<td style=" + excelTD.ToString() + "> " + colname.ToString() + " </td>");
                                }



                            }
                        }
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                            {
                                sb_xls.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[iTable].Columns[iCol].ColumnName.ToString() + " </td>");

                            }
                        }






                    }

                    sb_xls.Append("</tr>");
                }

                // Every column is written for every row, with no SL or marker filtering. Each data
                // row therefore has exactly as many cells as the table has columns.
                for (int iRow = 0; iRow <= oDS.Tables[iTable].Rows.Count - 1; iRow++)
                {

                    sb_xls.Append("<tr style = " + excelTD.ToString() + ">");
                    // icount is the 1-based position of the current column, so icount equals iCol
                    // + 1.
                    int icount = 0;
                    for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {
                        icount = icount + 1;
                        var ccol = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                        // The fifth column (index 4) decides the whole row: when its text is
                        // empty, every cell is written as an empty <td>. This keeps spacer rows
                        // the same width. Every row needs at least five columns.
                        if (oDS.Tables[iTable].Rows[iRow][4].ToString() != "")
                        {
                            // Positions 5, 6, 13, 14 and 17 (iCol 4, 5, 12, 13 and 16) share one
                            // background. Position 15 and position 16 each get their own
                            // background. All other cells are right-aligned without a background.
                            if (icount == 5 || icount == 6 || icount == 13 || icount == 14 || icount == 17)
                            {
                                sb_xls.Append("<td align=right style=\"background-color:#F7F75A;\">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                            }
                            else if (icount == 15)
                            {
                                sb_xls.Append("<td align=right style=\"background-color:#FF0000;\">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                            }
                            else if (icount == 16)
                            {
                                sb_xls.Append("<td align=right style=\"background-color:#7DE27F;\">" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                            }

                            else
                            {
                                sb_xls.Append("<td align=right>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                            }
                        }
                        else
                        {
                            sb_xls.Append("<td></td>");
                        }


                    }
                    sb_xls.Append("</tr>");

                }

            }
            // Closes the final data table.
            sb_xls.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught; other exceptions propagate to the caller.
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        return sb_xls.ToString();
    }

    /// <summary>
    /// Writes a header row and data rows with the last column of each table excluded. In the
    /// header-on, isSrno branch, numeric cells take their bgcolor from that last column's text, so
    /// the table's final column carries each row's colour. Header captions are derived from
    /// '_'-separated column names. Special columns named RowHeader1 and RowHeader2 share one
    /// two-column caption.
    /// </summary>
    public string Export_DashBoardSummary(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb_xls = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);
            sb_xls = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb_xls.Append("<table>");
            // The title colspan counts every column of table 0, including the colour column that
            // is not shown.
            sb_xls.Append("<table>" + "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (int iTable = oDS.Tables.Count - 1; iTable > -1; iTable--)
            {
                int iColumns = oDS.Tables[iTable].Columns.Count;

                if (isColumnHeader == true)
                {
                    sb_xls.Append("</TD></tr>");
                    sb_xls.Append("<tr><TD align=left colspan=" + iColumns + " style=" + excelTitle.ToString() + ">" + Control);
                    sb_xls.Append("</TD></tr></table>");
                    sb_xls.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
                    sb_xls.Append("<tr style=" + excelHeader.ToString() + ">");

                    // The loop stops before the last column, so the header row matches the data
                    // rows, which leave out the same colour column.
                    for (int iCol = 0; iCol < oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {

                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                var colname = oDS.Tables[iTable].Columns[iCol].ColumnName.ToString();
                                // For a name with '_', the text before the last '_' is used. If
                                // that text still has a '_', the caption becomes "TOTAL " plus
                                // what follows its first '_'. For example "A_Sales_Q" gives
                                // "A_Sales" and then "TOTAL Sales", while "Sales_Q" gives "Sales".
                                if (colname.IndexOf("_") >= 0)
                                {
                                    string firstcol = colname.Substring(0, colname.LastIndexOf("_"));
                                    if (firstcol.IndexOf("_") >= 0)
                                    {
                                        sb_xls.Append("<td width ='30px' style=" + excelTD.ToString() + "> TOTAL " + firstcol.Substring(firstcol.IndexOf("_") + 1) + " </td>");
                                    }
                                    else
                                    {
                                        sb_xls.Append("<td width ='30px' style=" + excelTD.ToString() + "> " + firstcol + " </td>");
                                    }
                                   
                                    
                                }
                                else if (colname.IndexOf("RowHeader1") >= 0)
                                {
                                    // A RowHeader1 column gets one cell spanning two columns with
                                    // a fixed caption. A RowHeader2 column gets no cell, so
                                    // together they still take up two positions. Both checks use
                                    // IndexOf, so any name containing these texts matches.
                                    sb_xls.Append("<td width ='100px' colspan='2' style=" + excelTD.ToString() + "> QDVP DASHBOARD BY RBM </td>");
                                }
                                else if (colname.IndexOf("RowHeader2") < 0)
                                {
                                    // Any other name without '_' is written unchanged.
                                    sb_xls.Append("<td width ='30px' style=" + excelTD.ToString() + "> " + colname + " </td>");
                                }

                            }
                        }
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                            {
                                // With isSrno off, the caption starts at the last '_' and keeps
                                // it, so "A_B" gives "_B". A name without '_' makes LastIndexOf
                                // return -1, and Substring then throws
                                // ArgumentOutOfRangeException, so every shown column name needs a
                                // '_' here.
                                sb_xls.Append("<td width ='30px' style=" + excelTD.ToString() + "> " + oDS.Tables[iTable].Columns[iCol].ColumnName.ToString().Substring(oDS.Tables[iTable].Columns[iCol].ColumnName.ToString().LastIndexOf("_")) + " </td>");

                            }
                        }

                    }

                    sb_xls.Append("</tr>");
                }

                // Like the header, the data loop leaves out the last column, so each row's colour
                // text never appears as a cell of its own.
                for (int iRow = 0; iRow <= oDS.Tables[iTable].Rows.Count - 1; iRow++)
                {
                    bool flag = false;

                    sb_xls.Append("<tr style = " + excelTD.ToString() + ">");
                    int icount = 0;
                    for (int iCol = 0; iCol < oDS.Tables[iTable].Columns.Count - 1; iCol++)
                    {
                        icount = icount + 1;
                        // Column 0 holds the row label that selects the colouring of numeric cells
                        // below.
                        var cName = oDS.Tables[iTable].Rows[iRow][0].ToString();
                        var col = oDS.Tables[iTable].Rows[iRow][1].ToString();
                        if (flag != true)
                        {
                            bool num = IsNumeric(oDS.Tables[iTable].Rows[iRow][iCol].ToString());
                            var s = (string)HttpContext.Current.Session["SalesSubTotal"];
                            if (s != null)
                            {
                                if (s != "")
                                {
                                    var tt = oDS.Tables[iTable].Rows[iRow][(string)HttpContext.Current.Session["SalesSubTotal"]];
                                }
                            }
                            var c = oDS.Tables[iTable].Rows[iRow][1].ToString();

                            if (isSrno == true)
                            {


                                if (isColumnHeader == true)
                                {
                                    if (num == true)
                                    {
                                        // color is the index of the table's last column, whose
                                        // text is used as the bgcolor value for numeric cells in
                                        // this row.
                                        var color = oDS.Tables[iTable].Columns.Count - 1;
                                        // A label containing '%' shows the value rounded to a
                                        // whole number with "%" appended. Math.Round on a decimal
                                        // rounds halves to the nearest even number, so "45.6"
                                        // gives "46%" and "2.5" gives "2%".
                                        if (cName.Contains("%"))
                                        {
                                            sb_xls.Append("<td align=center bgcolor='"+ oDS.Tables[iTable].Rows[iRow][color].ToString() + "'>" + Math.Round(Convert.ToDecimal(oDS.Tables[iTable].Rows[iRow][iCol].ToString()))+"%</td>");
                                        }
                                        else if (cName == "Universe")
                                        {
                                            // Rows labelled exactly "Universe" ignore the colour
                                            // column and use a fixed background.
                                            sb_xls.Append("<td align=center bgcolor='#F8BF05'>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                        else if (cName == "TOTAL Number of outlets covered for the month")
                                        {
                                            // This exact label also uses its own fixed background
                                            // instead of the colour column.
                                            sb_xls.Append("<td align=center bgcolor='#FFFF00'>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                        

                                        else
                                        {
                                            // All other numeric cells are centred, with the row's
                                            // last-column text as the bgcolor attribute.
                                            sb_xls.Append("<td align=center bgcolor='" + oDS.Tables[iTable].Rows[iRow][color].ToString() + "'>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") >= 0)
                                    {
                                        // Non-numeric cells follow the shared colon rule: a colon
                                        // at index 14 or 15 keeps the whole value, and any other
                                        // position keeps the text after the first colon.
                                        if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 14 && oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") != 15)
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") >= 0)
                                    {
                                        // Reached only when the value has no ':'. The text after
                                        // the first '}' is written.
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRow][iCol].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        sb_xls.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                    }
                                }
                            }

                            // Header off with isSrno on skips the GRANDTOTAL column. A GRANDTOTAL
                            // or AVAILABILITY cell stops the row's remaining output, as in the
                            // other exports.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }

                            }

                            // Header on and isSrno off writes every shown cell except those in the
                            // "SL" column, with no colouring.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }

                            // Both flags off drops the SL and GRANDTOTAL columns and applies the
                            // marker cut-off.
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL" && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                            {
                                var value = oDS.Tables[iTable].Rows[iRow][iCol].ToString();
                                if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                {
                                    flag = true;
                                }
                                else
                                {
                                    sb_xls.Append("<td>" + oDS.Tables[iTable].Rows[iRow][iCol].ToString() + "</td>");
                                }
                            }
                        }

                    }
                    sb_xls.Append("</tr>");

                }

            }
            // Closes the last data table before the session position is updated.
            sb_xls.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        // Returns the accumulated markup for the caller to send or save.
        return sb_xls.ToString();
    }
}
