/*
 * Builds report exports from the tables of a DataSet and returns them as a string of HTML table
 * markup. Each public method calls fetchExcelCss first and then reads the style fields
 * excelMainHeader, excelTitle, excelHeader, excelTD and excelTotal while it appends rows to a
 * StringBuilder. The flags isColumnHeader and isSrno choose which header rows and which cells are
 * written. Marker names in column names or cell values steer the layout: SL, SUBTOTAL, TOTAL,
 * GRANDTOTAL, AVAILABILITY and DISTRICT. The session keys ErrorLocation and ErrorPosition are
 * overwritten as progress markers, and TrendAnalysis keeps its column grouping state in the shared
 * fields brandalias, distname and cnt.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.IO;
using System.Data.Odbc;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Xml.Xsl;
using System.Web.Services;
using System.Xml.Serialization;
using Newtonsoft.Json;

public partial class Export
{
    /// <summary>
    /// Writes one title block and one bordered grid for each DataTable, in DataSet order, and
    /// returns the markup. Control, WC and Criteria each become a full-width title row. The DataSet
    /// needs at least one table because oDS.Tables[0] is read for the title span.
    /// </summary>
    public String ExportToFLII_FLIII(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";
        // These session values record how far the export got. ErrorPosition is overwritten at each
        // stage and gets its final value only after the closing table tag has been appended.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        // Only OdbcException is caught. Any other exception propagates to the caller, such as an
        // index error from a DataSet with no tables or from a table with fewer than two columns.
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // The title cell spans the first table's column count, whatever the widths of later
            // tables. It is closed only inside the isColumnHeader block below.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // Tables are rendered in DataSet order. Each table's header block, when enabled, comes
            // before its data rows, so with several tables the title rows repeat before each grid.
            for (int ds = 0; ds < oDS.Tables.Count; ds++)
            {
                int nCols = oDS.Tables[ds].Columns.Count;

                // With isColumnHeader false, no title rows and no column header row are written.
                // The data loop below then uses its row-cutting branches instead.
                if (isColumnHeader)
                {

                    // Closes the title cell. Then writes Control, WC and Criteria as rows spanning
                    // this table's columns, ends the title table, and opens the bordered grid that
                    // holds the header and data rows.
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");




                    // Writes one header cell per column, taken from the column name as it stands
                    // in the DataTable.
                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {

                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString();
                        int j = 0;

                        CLImport.TestMailImport reportName = new CLImport.TestMailImport();



                        if ((!str.Contains("-")) || (!str.Contains("-")))
                        {
                            if (colGroup != null)
                            {
                                if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                {
                                    if ((str.Contains("~")))
                                    {
                                        j = str.IndexOf("~");
                                        string column = str.Substring(j + 1);
                                        str = column;
                                    }
                                }
                            }
                        }

                        // With isSrno, a name that contains ':' is shown after its first '}' if it
                        // has one, and otherwise after its first ':'. For example, '3:Sales'
                        // becomes 'Sales' and '2:{x}Qty' becomes 'Qty'. A name without ':' is
                        // shown whole even if it contains '}', and no column is skipped.
                        if (isSrno) { if (isColumnHeader) { string rr = oDS.Tables[ds].Columns[i].ColumnName.ToString(); if (rr.IndexOf(":") >= 0) { if (rr.IndexOf("}") >= 0) { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf("}") + 1) + " </td>"); } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf(":") + 1) + " </td>"); } } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.ToString() + " </td>"); } } }
                        // Without isSrno, the name is shown whole. A column named exactly SL gets
                        // no header cell, which matches the data rows below that also leave SL
                        // out.
                        if ((!isSrno)) { if (isColumnHeader && oDS.Tables[ds].Columns[i].ColumnName != "SL") { sb.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[ds].Columns[i].ColumnName.ToString() + " </td>"); } }
                    }


                    sb.Append("</tr>");
                }

                // Each row of the current table becomes one tr. This happens even with
                // isColumnHeader false.
                for (int i = 0; i <= oDS.Tables[ds].Rows.Count - 1; i++)
                {
                    // Once gTotal turns true, the check below skips every later cell of the row,
                    // so the row ends at its first GRANDTOTAL or AVAILABILITY value. The flag
                    // resets for each row.
                    bool gTotal = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");


                    for (int j = 0; j <= oDS.Tables[ds].Columns.Count - 1; j++)
                    {
                        if (gTotal == false)
                        {
                            // lTot separates numeric values from text. It changes the output only
                            // in the branch where both isSrno and isColumnHeader are true.
                            bool lTot = IsNumeric(oDS.Tables[ds].Rows[i][j].ToString());
                            string strTotal;

                            // Column index 1 of the row marks total rows, so every table needs at
                            // least two columns. With fewer, this indexer throws, and the
                            // exception is not caught here.
                            strTotal = oDS.Tables[ds].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // In a row whose second cell is SUBTOTAL or GRANDTOTAL, every
                                    // cell gets the excelTotal style, numeric or not.
                                    if (strTotal == "SUBTOTAL" || strTotal == "GRANDTOTAL")
                                    {
                                        if (lTot)


                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                        }

                                    }

                                    else
                                    {
                                        // Numeric cells are written unchanged, with no stripping.
                                        if (lTot)
                                        {
                                            sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            // A text value containing ':' is shown after its first
                                            // ':', unless that ':' sits at index 14 or 15, in
                                            // which case the value is kept whole. For example,
                                            // 'AB:North' has ':' at index 2 and becomes 'North'.
                                            if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 15)
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                                }
                                            }
                                            else if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") >= 0)
                                            {

                                                // Text that has no ':' but does have '}' is shown
                                                // after its first '}', so 'x}Zone' becomes 'Zone'.
                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                            }

                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                            }
                                        }
                                    }

                                }
                            }

                            // With isSrno but not isColumnHeader, columns named GRANDTOTAL are
                            // left out. A GRANDTOTAL or AVAILABILITY value is not written; it sets
                            // gTotal instead, which drops that cell and the rest of the row.
                            if ((isSrno) && (!isColumnHeader) && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string spVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (spVal == "GRANDTOTAL" || spVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }


                            if ((!isSrno))
                            {
                                // With isColumnHeader but not isSrno, every column except SL is
                                // written whole, with no total styling and no stripping.
                                if (isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL")
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");



                                }

                            }


                            // With neither flag set, both the SL and GRANDTOTAL columns are left
                            // out. A GRANDTOTAL or AVAILABILITY value cuts the row short, as in
                            // the isSrno branch above.
                            if ((!isSrno) && !isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL" && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string sVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (sVal == "GRANDTOTAL" || sVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }

                    }



                    sb.Append("</tr>");
                }




            }


            // A single closing table tag follows the rows of the last table.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException oe)
        {
            // The OdbcException is logged through WriteToLog, and the method still returns
            // whatever sb holds at that point.
            WriteToLog("Export_Master_Excel Function", oe.ToString());
        }

        return sb.ToString();
    }



    /// <summary>
    /// Builds a two-row grouped header and district-spanned data rows for each table. It walks the
    /// DataSet from the last table to the first, so the first table comes out at the bottom under a
    /// SCHEME DETAILS heading. Everything after the title, data rows included, is written only when
    /// isColumnHeader is true.
    /// </summary>
    public String TrendAnalysis(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";
        // brandalias is a shared field. It is cleared here and again for each table, so a group
        // name from an earlier call or table never carries over.
        brandalias = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // As in ExportToFLII_FLIII, the title spans the first table's column count.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // The loop runs in reverse: table Count - 1 is written first and table 0 last.
            for (int ds = oDS.Tables.Count - 1; ds > -1; ds--)
            {
                int nCols = oDS.Tables[ds].Columns.Count;

                // The data row loop sits inside this block as well. With isColumnHeader false,
                // only the title cell and the closing table tag are produced.
                if (isColumnHeader)
                {

                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Criteria);

                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // ds == 0 is the last pass of the reverse loop. The spacer row and the SCHEME
                    // DETAILS heading therefore land just before the first table's header rows,
                    // spanning that table's width.
                    if (ds == 0)
                    {
                        sb.Append("<tr><td height=\"10px\" colspan=" + oDS.Tables[0].Columns.Count + "></td></tr>");
                        sb.Append("<tr><TD align=center colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">SCHEME DETAILS</tr>");
                    }
                    brandalias = "";
                    // cnt counts how many adjacent columns share the group prefix held in
                    // brandalias.
                    cnt = 0;

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");




                    // The first header row groups adjacent columns by the text before their first
                    // '_'. Take the columns DISTRICT, A_TY, A_LY, B_TY. DISTRICT has no '_' and
                    // gets a blank cell. A_TY starts group A with cnt 1, and A_LY raises cnt to 2.
                    // B_TY flushes a cell 'A' spanning 2 and starts group B. After the loop, B is
                    // flushed spanning 1.
                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {

                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString().Trim();
                        if (str.Contains("_"))
                        {

                            // distname is a shared field that gets the prefix before the first
                            // '_', for example 'A' from 'A_TY'.
                            distname = str.Substring(0, str.IndexOf("_"));

                            if (distname == brandalias)
                            { cnt++; }
                            else
                            {
                                // At the first group brandalias is still empty, so there is
                                // nothing to flush yet.
                                if (brandalias != "")
                                {
                                    sb.Append("<td colspan = " + cnt + " style=" + excelTD.ToString() + "> " + brandalias + "</td>  ");
                                }
                                cnt = 1;
                                brandalias = distname;
                            }

                        }
                        else
                        {
                            // A column without '_' ends any open group by writing that group's
                            // spanning cell first, then gets a blank cell of its own. cnt is not
                            // reset here because the next group sets it back to 1.
                            if (brandalias != "")
                            {
                                sb.Append("<td colspan = " + cnt + " style=" + excelTD.ToString() + "> " + brandalias + "</td>  ");
                                brandalias = "";
                            }
                            sb.Append("<td style=" + excelTD.ToString() + "> </td>  ");
                        }

                    }


                    // Flushes the group still open after the last column, so a trailing group such
                    // as B in the example above is written.
                    if (brandalias != "")
                        sb.Append("<td colspan = " + cnt + " style=" + excelTD.ToString() + "> " + brandalias + "</td>  ");
                    sb.Append("</tr>");

                    // The second header row shows each column's role, taken from a marker in its
                    // name.
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {
                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString().Trim();

                        // '_TY_PER' is tested before '_TY', and '_LY_PER' before '_LY', because
                        // each shorter text is contained in the longer one. The tests match
                        // anywhere in the name. So 'A_TY_PER' gives '%', 'A_TY' gives 'TY',
                        // 'A_(-/+)' gives '+/-', and a name such as DISTRICT is shown whole.
                        if (str.Contains("_TY_PER"))
                        {
                            str = "%";
                        }
                        else if (str.Contains("_TY"))
                        {
                            str = "TY";
                        }
                        else if (str.Contains("_LY_PER"))
                        {
                            str = "%";
                        }
                        else if (str.Contains("_LY"))
                        {
                            str = "LY";
                        }
                        else if (str.Contains("_(-/+)"))
                        {
                            str = "+/-";
                        }
                        else if (str.Contains("_GRTH"))
                        {
                            str = "GRTH";
                        }

                        sb.Append("<td style=" + excelTD.ToString() + ">" + str + " </td>  ");
                    }
                    sb.Append("</tr>");

                    // preVal holds the last district value that was written with a rowspan. It is
                    // reset for each table.
                    string preVal = "";
                    for (int i = 0; i <= oDS.Tables[ds].Rows.Count - 1; i++)
                    {
                        sb.Append("<tr style = " + excelTD.ToString() + ">");


                        for (int j = 0; j <= oDS.Tables[ds].Columns.Count - 1; j++)
                        {
                            bool lTot = IsNumeric(oDS.Tables[ds].Rows[i][j].ToString());
                            string strTotal;
                            // Column index 1 marks total rows here with TOTAL or GRANDTOTAL, not
                            // SUBTOTAL as in the other methods. Each table therefore still needs
                            // at least two columns.
                            strTotal = oDS.Tables[ds].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // The DISTRICT column is checked first, so it never takes the
                                    // total style. The other columns of the same row fall through
                                    // to the checks below.
                                    if (oDS.Tables[ds].Columns[j].ColumnName == "DISTRICT")
                                    {
                                        // A SUBTOTAL district value is written as 'TOTAL' and
                                        // leaves preVal unchanged.
                                        if (oDS.Tables[ds].Rows[i][j].ToString() == "SUBTOTAL")
                                        {
                                            sb.Append("<td> TOTAL </td>");
                                        }
                                        else if (oDS.Tables[ds].Rows[i][j].ToString() != preVal)
                                        {
                                            // Single quotes are doubled so that a district
                                            // containing a quote still forms a valid
                                            // DataTable.Select string literal.
                                            string strFilter = "DISTRICT = '" + oDS.Tables[ds].Rows[i][j].ToString().Replace("'", "''") + "'";
                                            // Select counts every row of the table with this
                                            // district, not only the adjacent ones, so the rowspan
                                            // fits only when a district's rows are contiguous. For
                                            // rows X, X, SUBTOTAL, Y: the first X spans 2, the
                                            // second X writes no cell, SUBTOTAL writes TOTAL, and
                                            // Y spans 1.
                                            DataRow[] drRecords = oDS.Tables[ds].Select(strFilter);
                                            int iRows = drRecords.Length;
                                            preVal = oDS.Tables[ds].Rows[i][j].ToString();
                                            // Later rows with the same district emit no DISTRICT
                                            // cell, which leaves room for this spanning cell.
                                            sb.Append("<td valign=middle  rowspan=" + iRows + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                        }
                                    }
                                    else if (strTotal == "TOTAL" || strTotal == "GRANDTOTAL")
                                    {
                                        // Every non-DISTRICT cell of a TOTAL or GRANDTOTAL row
                                        // takes the excelTotal style, numeric or not.
                                        if (lTot)
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        else
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                    }
                                    else
                                    {
                                        // In ordinary rows, numbers are written plainly and text
                                        // is left aligned. Neither gets the ':' or '}' stripping
                                        // used by the other methods.
                                        if (lTot)
                                            sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        else
                                            sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                    }

                                }
                            }


                            if ((!isSrno))
                            {
                                // Without isSrno, every column except SL is written plainly. No
                                // district spanning and no total styling happen in this path.
                                if (isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL")
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");


                            }

                        }
                    }



                    // This tag is appended once per table, after all of its rows, inside the
                    // isColumnHeader block.
                    sb.Append("</tr>");
                }




            }
            // One closing table tag follows the last table written, which is table 0.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException oe)
        {
            // The OdbcException is logged, and the markup built so far is still returned.
            WriteToLog("Export_Master_Excel Function", oe.ToString());
        }

        return sb.ToString();
    }



    /// <summary>
    /// Follows the same steps as ExportToFLII_FLIII, but adds an extra header row above the column
    /// names. That row labels the period columns and blanks the others.
    /// </summary>
    public String SecondarySaleAsOnDistributor(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;


        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);


            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            for (int ds = 0; ds < oDS.Tables.Count; ds++)
            {
                int nCols = oDS.Tables[ds].Columns.Count;

                if (isColumnHeader)
                {

                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");




                    // Checks run in order and the first match wins. Names containing CITY or
                    // TARGET get a blank cell, and ACTUAL gets text taken from ReportTitle.
                    // Columns at positions 3 to 7 that did not match those three are read as
                    // dates; GROWTH and '%' are tested only after that, so such a column at those
                    // positions is also parsed as a date.
                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {

                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString().Trim();


                        if(str.Contains("CITY"))
                        {
                            str="";
                        }
                        else if(str.Contains("TARGET"))
                        {
                            str="";
                        }
                        else if(str.Contains("ACTUAL"))
                        {
                            // Takes the 8 characters starting at index 26 of ReportTitle. The
                            // title must be at least 34 characters long or Substring throws. Every
                            // '-' in the slice is shown as '*'.
                            string strGFrom = ReportTitle.Substring(26,8);
                            if(strGFrom.Contains("-"))
                            {
                             str = strGFrom.Replace("-","*");
                            }
                            else
                            {
                                str = strGFrom;
                            }

                        }
                        else if(i == 3 || i == 4 || i == 5 || i == 6 || i == 7)
                        {
                            // After any '*' is removed, the name is rearranged as characters 3-4,
                            // then 0-1, then 6-9, joined by '/', which swaps the first two fields.
                            // A name shorter than 10 characters makes Substring throw.
                            str = str.Replace("*","");
                            str = str.Substring(3, 2) + "/" + str.Substring(0, 2) + "/" + str.Substring(6, 4);

                            // DateTime.Parse uses the current culture. Text it cannot read throws
                            // FormatException, which the OdbcException handler does not catch.
                            DateTime dt = DateTime.Parse(str);
                          
                            // The header cell shows the abbreviated month name, then '*', then the
                            // four-digit year.
                            str  = dt.ToString("MMM*yyyy");
                             
                         
                        }
                        else if(str.Contains("GROWTH"))
                        {
                            str="";
                        }
                        else if(str.Contains("%"))
                        {
                            str="";
                        }


                        sb.Append("<td style=" + excelTD.ToString() + ">" + str + " </td>  ");

                    }


                    sb.Append("</tr>");

              

                        // The second header row shows the column names, built as in
                        // ExportToFLII_FLIII.
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {


                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString();


                        int j = 0;

                        CLImport.TestMailImport reportName = new CLImport.TestMailImport();



                        if ((!str.Contains("-")) || (!str.Contains("-")))
                        {
                            if (colGroup != null)
                            {
                                if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                {
                                    if ((str.Contains("_")))
                                    {
                                        j = str.IndexOf("_");
                                        string column = str.Substring(j + 1);
                                        str = column;
                                    }
                                }
                            }
                        }

                        // With isSrno, uses the same ':' and '}' stripping as the header row of
                        // ExportToFLII_FLIII. Names without ':' are shown whole.
                        if (isSrno) { if (isColumnHeader) { string rr = oDS.Tables[ds].Columns[i].ColumnName.ToString(); if (rr.IndexOf(":") >= 0) { if (rr.IndexOf("}") >= 0) { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf("}") + 1) + " </td>"); } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf(":") + 1) + " </td>"); } } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.ToString() + " </td>"); } } }
                        // Without isSrno, SL is the only column left out of the header.
                        if ((!isSrno)) { if (isColumnHeader && oDS.Tables[ds].Columns[i].ColumnName != "SL") { sb.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[ds].Columns[i].ColumnName.ToString() + " </td>"); } }
                    }



                    sb.Append("</tr>");

                }

                // Data rows follow the same rules as ExportToFLII_FLIII. SUBTOTAL or GRANDTOTAL in
                // column 1 styles the whole row, and when isColumnHeader is false a GRANDTOTAL or
                // AVAILABILITY value ends the row.
                for (int i = 0; i <= oDS.Tables[ds].Rows.Count - 1; i++)
                {
                    bool gTotal = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");


                    for (int j = 0; j <= oDS.Tables[ds].Columns.Count - 1; j++)
                    {
                        if (gTotal == false)
                        {
                            bool lTot = IsNumeric(oDS.Tables[ds].Rows[i][j].ToString());
                            string strTotal;

                            // Reading column index 1 requires at least two columns in every table.
                            strTotal = oDS.Tables[ds].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // In a total row, every cell takes the excelTotal style.
                                    if (strTotal == "SUBTOTAL" || strTotal == "GRANDTOTAL")
                                    {
                                        if (lTot)
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                        }

                                    }

                                    else
                                    {
                                        if (lTot)
                                        {
                                            sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            // Text with ':' at any index other than 14 or 15 is
                                            // cut after that ':'. Otherwise a '}' cuts the text
                                            // after it, and plain text is written whole.
                                            if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 15)
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                                }
                                            }
                                            else if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") >= 0)
                                            {

                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                            }

                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                            }
                                        }
                                    }

                                }
                            }

                            // Without isColumnHeader, GRANDTOTAL columns are skipped, and a
                            // GRANDTOTAL or AVAILABILITY value drops the rest of its row.
                            if ((isSrno) && (!isColumnHeader) && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string spVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (spVal == "GRANDTOTAL" || spVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }


                            if ((!isSrno))
                            {
                                if (isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL")
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");


                            }


                            // With neither flag set, SL and GRANDTOTAL columns are skipped and the
                            // same row cut applies.
                            if ((!isSrno) && !isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL" && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string sVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (sVal == "GRANDTOTAL" || sVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }

                    }



                    sb.Append("</tr>");
                }




            }
            // A single closing tag ends the markup after the last table.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException oe)
        {
            // Logs the OdbcException and falls through to return the partial markup.
            WriteToLog("Export_Master_Excel Function", oe.ToString());
        }

        return sb.ToString();
    }


    /// <summary>
    /// Builds markup by the same steps as ExportToFLII_FLIII. It writes a title block and a grid
    /// for each table in DataSet order, strips header names at ':' and '}', and marks total rows by
    /// SUBTOTAL or GRANDTOTAL in column 1.
    /// </summary>
    public String TargetVsAchivementBrandwise(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;
      
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

           
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // The title spans the column count of table 0, and oDS.Tables[0] must exist.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // Each table gets its own title rows and grid when isColumnHeader is true, or only
            // data rows otherwise.
            for (int ds = 0; ds < oDS.Tables.Count; ds++)
            {
                int nCols = oDS.Tables[ds].Columns.Count;

                if (isColumnHeader)
                {

                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + nCols + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");




                    for (int i = 0; i <= oDS.Tables[ds].Columns.Count - 1; i++)
                    {

                        string str = oDS.Tables[ds].Columns[i].ColumnName.ToString();
                        int j = 0;

                        CLImport.TestMailImport reportName = new CLImport.TestMailImport();



                        if ((!str.Contains("-")) || (!str.Contains("-")))
                        {
                            if (colGroup != null)
                            {
                                if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                {
                                    if ((str.Contains("~")))
                                    {
                                        j = str.IndexOf("~");
                                        string column = str.Substring(j + 1);
                                        str = column;
                                    }
                                }
                            }
                        }

                        // With isSrno, header text comes after the first '}' when the name has
                        // both ':' and '}', or after the first ':' when it has only ':'. For
                        // example, '1:Brand' becomes 'Brand'.
                        if (isSrno) { if (isColumnHeader) { string rr = oDS.Tables[ds].Columns[i].ColumnName.ToString(); if (rr.IndexOf(":") >= 0) { if (rr.IndexOf("}") >= 0) { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf("}") + 1) + " </td>"); } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.Substring(rr.IndexOf(":") + 1) + " </td>"); } } else { sb.Append("<td style=" + excelTD.ToString() + "> " + rr.ToString() + " </td>"); } } }
                        // Without isSrno, the SL column gets no header cell, matching its omission
                        // from the data rows.
                        if ((!isSrno)) { if (isColumnHeader && oDS.Tables[ds].Columns[i].ColumnName != "SL") { sb.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[ds].Columns[i].ColumnName.ToString() + " </td>"); } }
                    }



                    sb.Append("</tr>");
                }

                for (int i = 0; i <= oDS.Tables[ds].Rows.Count - 1; i++)
                {
                    // gTotal cuts the rest of the row once a GRANDTOTAL or AVAILABILITY value is
                    // met. It is set only in the branches where isColumnHeader is false.
                    bool gTotal = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");


                    for (int j = 0; j <= oDS.Tables[ds].Columns.Count - 1; j++)
                    {
                        if (gTotal == false)
                        {
                            bool lTot = IsNumeric(oDS.Tables[ds].Rows[i][j].ToString());
                            string strTotal;

                            // Column index 1 decides whether the row is a total row, so each table
                            // needs at least two columns.
                            strTotal = oDS.Tables[ds].Rows[i][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // Cells of a SUBTOTAL or GRANDTOTAL row all take the
                                    // excelTotal style.
                                    if (strTotal == "SUBTOTAL" || strTotal == "GRANDTOTAL")
                                    {
                                        if (lTot)
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                        }

                                    }

                                    else
                                    {
                                        if (lTot)
                                        {
                                            sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") >= 0)
                                            {
                                                // A ':' at index 14 or 15 keeps the text whole. At
                                                // any other index the text after the ':' is shown,
                                                // so 'Q1:East' becomes 'East'.
                                                if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") != 15)
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                                }
                                            }
                                            else if (oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") >= 0)
                                            {

                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString().Substring(oDS.Tables[ds].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                            }

                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");

                                            }
                                        }
                                    }

                                }
                            }

                            // With isSrno and no header, GRANDTOTAL-named columns are skipped, and
                            // a marker value stops the row.
                            if ((isSrno) && (!isColumnHeader) && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string spVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (spVal == "GRANDTOTAL" || spVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }


                            if ((!isSrno))
                            {
                                // With a header and no isSrno, every column except SL is written
                                // whole.
                                if (isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL")
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");


                            }


                            // With neither flag set, SL and GRANDTOTAL columns are skipped, and a
                            // GRANDTOTAL or AVAILABILITY value stops the row.
                            if ((!isSrno) && !isColumnHeader && oDS.Tables[ds].Columns[j].ColumnName != "SL" && oDS.Tables[ds].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string sVal = oDS.Tables[ds].Rows[i][j].ToString();

                                if (sVal == "GRANDTOTAL" || sVal == "AVAILABILITY")
                                {
                                    gTotal = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[ds].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }

                    }



                    sb.Append("</tr>");
                }




            }
            // The closing table tag comes after the last table's rows.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException oe)
        {
            // Only an OdbcException reaches this handler. It is logged, and the markup built so
            // far is returned.
            WriteToLog("Export_Master_Excel Function", oe.ToString());
        }

        return sb.ToString();
    }

}
