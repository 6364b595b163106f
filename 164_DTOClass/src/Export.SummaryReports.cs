/*
 * Turns a DataSet into HTML table markup meant to open as a spreadsheet, in three report layouts,
 * and also appends lines to a CSV log. Each export method first loads style strings from session
 * through fetchExcelCss. It then writes a title cell and walks the DataSet's tables from last to
 * first. For each table it writes banner rows, header rows built by parsing column names, and data
 * rows whose cell styling depends on isSrno, isColumnHeader and the cell text. Progress markers go
 * into the session keys ErrorLocation and ErrorPosition. The scorecard and SNOP exports share the
 * instance fields brandalias and cnt as running state while grouping header columns.
 */
using System;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Text;
using System.Data;
using System.Data.Odbc;

//*******************************************************
//File Name     :       Export.cs clas
//Functionality :       Export Functionality for Summary Reports
//
//*******************************************************
/// <summary>
/// Summary description for Export
/// </summary>
public partial class Export
{

    /// <summary>
    /// Writes one report in which columns are gathered under topic bands. For each table with
    /// isColumnHeader set, it writes two banner rows, a band row whose spans come from counting
    /// column-name prefixes, and a row of column captions. It then writes every data row, whether
    /// or not isColumnHeader is set, styling each cell by the row's total markers, the cell's text
    /// and the column position.
    /// </summary>
    public string Export_Excel_TSMSummary(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Fills the style fields read by every style= attribute below from the current session, so
        // it has to run before any markup is built.
        fetchExcelCss();

        StringBuilder objstringBuilder = null;

        CName = "";
        // Progress markers kept in session; ErrorPosition is overwritten at later stages, so after
        // a failure it holds the last stage that was reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        // Band counters, one per topic. They are declared once for the whole method, so counts
        // from one table carry into the next table's band row.
        int gCol = 0, dCol = 0, vCol = 0, visCol = 0, pCol = 0, prCol = 0;
        try
        {
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            objstringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // The title cell opened on the next line is closed only by the first banner row inside
            // the loop. Its colspan is taken from table 0, even though tables are written from the
            // last one down.
            objstringBuilder.Append("<table>");

            objstringBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // Tables are visited from the highest index to 0, so with three tables the output
            // order is 2, 1, 0.
            for (var x = oDS.Tables.Count - 1; x > -1; x--)
            {
                var colspan = oDS.Tables[x].Columns.Count;

                // With isColumnHeader false, no banners, band row or caption row are written for
                // any table; only data rows are.
                if (isColumnHeader)
                {
                    objstringBuilder.Append("</TD></tr>");
                    objstringBuilder.Append("<tr><TD align=left colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + Control);
                    objstringBuilder.Append("</TD></tr>");
                    objstringBuilder.Append("<tr><TD align=left colspan=" + colspan + " style=" + excelTitle.ToString() + ">"  + WC);
                    // This closes the title table; the bordered table opened next holds the band
                    // row, the captions and the data.
                    objstringBuilder.Append("</TD></tr></table>");

                    objstringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\"  >");


                    // First pass over the columns. Only names containing "_" are counted, using
                    // the text before the first "_". The prefix is tested for each digit 1 to 6
                    // separately, so "3_Vol" adds one to vCol, while a prefix such as "12" adds
                    // one to both gCol and dCol.
                    for (int col = 0; col <= oDS.Tables[x].Columns.Count - 1; col++)
                    {
                        var columnName = oDS.Tables[x].Columns[col].ColumnName.ToString();

                        if (columnName.Contains("_"))
                        {
                            columnName = columnName.Substring(0, columnName.IndexOf("_"));

                            if (columnName.Contains("1"))
                                gCol++;
                            if (columnName.Contains("2"))
                                dCol++;
                            if (columnName.Contains("3"))
                                vCol++;
                            if (columnName.Contains("4"))
                                visCol++;
                            if (columnName.Contains("5"))
                                pCol++;
                            if (columnName.Contains("6"))
                                prCol++;
                        }                        
                    }
                    // The band row opens with four blank cells, the first 70px wide, so the band
                    // labels start at the fifth cell position.
                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    objstringBuilder.Append("<td border=\"1\" style=\"width:70px\"></td><td border=\"1\" style=" + excelTD.ToString() + "></td><td border=\"1\" style=" + excelTD.ToString() + "></td><td border=\"1\" style=" + excelTD.ToString() + "></td>");


                    // Labels are written in a fixed order, QUALITY through PROMOTIONS, each
                    // spanning its counter. A topic with a zero count gets no cell. The row lines
                    // up with the captions only when the columns are ordered by topic in the same
                    // way.
                    if (gCol > 0)
                        objstringBuilder.Append("<td border=\"1\" align=\"center\" colspan = \"" + gCol + "\">QUALITY</td>");
                    if (dCol > 0)
                        objstringBuilder.Append("<td align=\"center\" colspan = \"" + dCol + "\">DISTRIBUTION</td>");

                    if (vCol > 0)
                        objstringBuilder.Append("<td align=\"center\" colspan = \"" + vCol + "\">VOLUME</td>");


                    if (visCol > 0)
                        objstringBuilder.Append("<td align=\"center\" colspan = \"" + visCol + "\">VISIBILITY</td>");

                    if (pCol > 0)
                        objstringBuilder.Append("<td align=\"center\" colspan = \"" + pCol + "\">PRICE</td>");

                    if (prCol > 0)
                        objstringBuilder.Append("<td align=\"center\" colspan = \"" + prCol + "\">PROMOTIONS</td>");

                    objstringBuilder.Append("</tr>");


                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Second pass over the columns writes one caption cell per column.
                    for (var col = 0; col <= oDS.Tables[x].Columns.Count - 1; col++)
                    {
                        var columnName = oDS.Tables[x].Columns[col].ColumnName.ToString();
                        int indexot = 0;
                        CLImport.TestMailImport objMailImport = new CLImport.TestMailImport();
                        string groupcolName = this.colGroup;

                        // For names without "-", when colGroup names a brand or item grouping,
                        // everything up to and including the first "~" is dropped, so "12~Widget"
                        // becomes "Widget".
                        if (!(columnName.Contains("-") && columnName.Contains("-")))
                        {
                            if (groupcolName != null)
                            {
                                if (groupcolName.Contains("BRAND") || groupcolName.Contains("BRANDALIAS") || groupcolName.Contains("ITEMALIAS") || groupcolName.Contains("ITEM"))
                                {
                                    if (columnName.Contains("~"))
                                    {
                                        indexot = columnName.IndexOf("~");
                                        string newcolumn = columnName.Substring(indexot + 1);
                                        columnName = newcolumn;
                                    }
                                }
                            }
                        }


                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // With both isSrno and isColumnHeader, a caption is the text after
                                // the last "_", so "1_Quality_Score" shows "Score". Names without
                                // "_" show as they are, and an empty name gives a blank cell, so
                                // every column, SL included, gets a caption.
                                string Columnname = oDS.Tables[x].Columns[col].ColumnName.ToString();
                                if (Columnname.Contains("_"))
                                {
                                    objstringBuilder.Append("<td style=" + excelTD.ToString() + "> " + Columnname.Substring(Columnname.LastIndexOf("_") + 1) + " </td>");
                                }
                                else if (Columnname != "")
                                {
                                    objstringBuilder.Append("<td style=" + excelTD.ToString() + "> " + Columnname + " </td>");
                                }
                                else
                                {
                                    objstringBuilder.Append("<td style=" + excelTD.ToString() + "> </td>");
                                }
                            }
                        }
                        if (!isSrno)
                        {
                            // Without isSrno the SL column gets no caption. The data-row branches
                            // below skip SL in the same way, which keeps captions and values
                            // aligned.
                            if (isColumnHeader && oDS.Tables[x].Columns[col].ColumnName != "SL")
                                objstringBuilder.Append("<td style=" + excelTD.ToString() + "> " + oDS.Tables[x].Columns[col].ColumnName.ToString() + " </td>");
                        }
                    }
                    objstringBuilder.Append("</tr>");
                }

                // One output row per DataRow, written for every table whether or not headers were
                // written.
                for (var r = 0; r <= oDS.Tables[x].Rows.Count - 1; r++)
                {
                    // Once a cell's text marks the end of useful data, flag stops every later cell
                    // of this row from being written.
                    bool flag = false;
                    objstringBuilder.Append("<tr align=center style=" + excelHeader.ToString() + "\">");
                    for (var c = 0; c <= oDS.Tables[x].Columns.Count - 1; c++)
                    {
                        if (!flag)
                        {
                            bool dataValue = IsNumeric((oDS.Tables[x].Rows[r][c].ToString()));
                            string firstColumn;
                            // When set, the SalesSubTotal session value is the name of a column
                            // whose value in this row is checked for SUBTOTAL. When it is missing
                            // or empty, that check is switched off.
                            string sessionvalue = (string)HttpContext.Current.Session["SalesSubTotal"];
                            if (sessionvalue == null || sessionvalue=="")
                            {
                                firstColumn = "";
                            }
                            else
                            {
                                // The named column must exist in every exported table. Indexing a
                                // DataRow by an unknown column name throws ArgumentException,
                                // which the OdbcException handler does not catch.
                                firstColumn = oDS.Tables[x].Rows[r][(string)HttpContext.Current.Session["SalesSubTotal"]].ToString();
                            }

                            // Column index 1 is the other place a SUBTOTAL or GRANDTOTAL marker is
                            // looked for, so each table needs at least two columns.
                            var lastColumn = oDS.Tables[x].Rows[r][1].ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Cells of a total row are bold and use the excelTotal style.
                                    // For non-numeric cells the 0.00 number format is cut out of
                                    // that style so text is not given a numeric format. That
                                    // Replace matches only when the session style contains exactly
                                    // "mso-number-format:0\.00;".
                                    if (firstColumn == "SUBTOTAL" || lastColumn == "SUBTOTAL" || lastColumn == "GRANDTOTAL")
                                    {
                                        if (dataValue)
                                            objstringBuilder.Append("<td align=center style=" + excelTotal.ToString() + " ><b>" + oDS.Tables[x].Rows[r][c].ToString() + "</b></td>");
                                        else
                                        {
                                            objstringBuilder.Append("<td align=center style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + " ><b>" + oDS.Tables[x].Rows[r][c].ToString() + "</b></td>");
                                        }
                                    }
                                    else if (dataValue)
                                        objstringBuilder.Append("<td align=center>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    else if ((oDS.Tables[x].Rows[r][c].ToString().IndexOf(":") >= 0))
                                    {
                                        // Text containing ":" is shown from after its first ":",
                                        // so "East:Zone 4" shows "Zone 4". When that first ":"
                                        // sits at index 14 or 15, the whole text is kept.
                                        if (oDS.Tables[x].Rows[r][c].ToString().IndexOf(":") != 14 && oDS.Tables[x].Rows[r][c].ToString().IndexOf(":") != 15)
                                        {
                                            objstringBuilder.Append("<td align=center style=" + excelTD.ToString() + ">" + oDS.Tables[x].Rows[r][c].ToString().Substring(oDS.Tables[x].Rows[r][c].ToString().IndexOf(":") + 1) + "</td>");

                                        }
                                        else
                                        {
                                            objstringBuilder.Append("<td align=center style=" + excelTD.ToString() + ">" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                        }
                                    }
                                    else if ((oDS.Tables[x].Rows[r][c].ToString().IndexOf("ZZZZZ_") >= 0))
                                        objstringBuilder.Append("<td align=center style=" + excelTD.ToString() + ">" + oDS.Tables[x].Rows[r][c].ToString().Substring(oDS.Tables[x].Rows[r][c].ToString().IndexOf("ZZZZZ_") + 6) + "</td>");
                                    else if (c < 4)
                                    {
                                        if (c == 1)
                                        {
                                            objstringBuilder.Append("<td align=left width= \"200px\">" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            objstringBuilder.Append("<td align=left width=\"70px\">" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        objstringBuilder.Append("<td align=center>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }
                            }
                            // With isSrno but no headers, a column named GRANDTOTAL is skipped.
                            // When a cell's text is exactly GRANDTOTAL or AVAILABILITY, that cell
                            // and every later cell of the row are left out.
                            if (isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[x].Columns[c].ColumnName != "GRANDTOTAL")
                                    {
                                        var value = oDS.Tables[x].Rows[r][c].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            flag = true;
                                        }
                                        else
                                            objstringBuilder.Append("<td align=center>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }
                            }
                            // The four flag branches exclude each other. Here, with headers and no
                            // isSrno, every column except SL is written as plain centred text,
                            // with no total, colon or marker handling.
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[x].Columns[c].ColumnName != "SL")
                                        objstringBuilder.Append("<td align=center>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                }
                            }

                            // With neither flag set, columns SL and GRANDTOTAL are skipped, and
                            // the same end-of-data texts as above cut the row short.
                            if (!isSrno)
                            {
                                if (!isColumnHeader)
                                {
                                    if (oDS.Tables[x].Columns[c].ColumnName != "SL" && oDS.Tables[x].Columns[c].ColumnName != "GRANDTOTAL")
                                    {
                                        var value = oDS.Tables[x].Rows[r][c].ToString();
                                        if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                        {
                                            flag = true;
                                        }
                                        else
                                            objstringBuilder.Append("<td align=center>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    objstringBuilder.Append("</tr>");
                }
            }
            objstringBuilder.Append("</table>");
            // Reached only when the whole DataSet has been written.
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            // Only OdbcException is caught here; other exceptions leave the method. After a caught
            // one, the markup built so far is returned.
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        return objstringBuilder.ToString();
    }

    /*newly added written for weeklyplanlogging*/
    public void WriteToWeeklyPlanLog(String message)
    {
        // Appends one line to WeeklyPlanLog.csv under logFilePath. The message is written as
        // given, with no quoting, so the caller has to supply a row already laid out to match the
        // nine header columns.
        TextWriter output = null;
        try
        {
            // On first use the file is created and given its header row, so the header appears
            // once, before any message.
            if (!File.Exists(logFilePath + "WeeklyPlanLog.csv"))
            {
                // File.Create returns an open stream, which is closed at once so the StreamWriter
                // can open the same file for appending.
                FileStream newfile = File.Create(logFilePath + "WeeklyPlanLog.csv");
                newfile.Close();
                output = new StreamWriter(logFilePath + "WeeklyPlanLog.csv", true);
                output.WriteLine("User,Date,Tsm,Brand,Week1,Week2,Week3,Week4,LogMessage");
                output.Close();
            }
            output = new StreamWriter(logFilePath + "WeeklyPlanLog.csv", true);
            output.WriteLine(message);
            output.Close();
        }
        catch (Exception ex)
        {
            // Any exception is absorbed here, so a failed write is not reported to the caller.
            String str = ex.Message;
        }
    }




    /// <summary>
    /// Wraps each style string in double quotes so it can follow style= as one quoted attribute
    /// value; "color:red" becomes "\"color:red\"". A missing session key concatenates as empty,
    /// giving "\"\"". All three export methods call this first because their cells read these
    /// fields.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// Builds a two-level header followed by rounded, colour-coded figures. For each table with
    /// isColumnHeader set, the first header row groups neighbouring columns under a label found in
    /// their names, the second row shows each column's own caption, and the data rows follow. With
    /// isColumnHeader false, only the title row is written.
    /// </summary>
    public string Export_to_Excel_ScoreCard(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();

        StringBuilder objstringBuilder = null;

        CName = "";
        // brandalias and cnt are reset again before each table's group row.
        brandalias = "";

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            objstringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            objstringBuilder.Append("<table>");

            objstringBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (var x = oDS.Tables.Count - 1; x > -1; x--)
            {
                var colspan = oDS.Tables[x].Columns.Count;

                if (isColumnHeader)
                {
                    objstringBuilder.Append("</TD></tr>");
                    objstringBuilder.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + Control);
                    objstringBuilder.Append("</TD></tr>");
                    objstringBuilder.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + Criteria);
                    objstringBuilder.Append("</TD></tr></table>");

                    objstringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    string size = "";
                    brandalias = "";
                    cnt = 0;
                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    // This loop builds the group-label row. size holds the current label and keeps
                    // it across columns until a later column supplies a new one. A column whose
                    // name contains size either extends the open group (cnt + 1) or, when size has
                    // changed, writes the previous group's cell and starts a new group of one.
                    // Other columns get a blank cell at once, so blank cells are written before
                    // the label of any group that is still open.
                    for (var b = 0; b <= oDS.Tables[x].Columns.Count - 1; b++)
                    {
                        string Columnnamefirst = oDS.Tables[x].Columns[b].ColumnName.ToString().Trim();
                        if (Columnnamefirst.ToString().Contains("% Contr. to all India"))
                        {
                            // The label is the name from index 24 on, less " Vol", so "% Contr. to
                            // all India - Xyz Vol" gives "Xyz". A name that contains the phrase
                            // but is shorter than 24 characters makes Substring throw.
                            size = Columnnamefirst.Substring(24, (Columnnamefirst.Length - 24)).Replace(" Vol", "");
                        }
                        // Once a column names "All Brands", that becomes the group, and the group
                        // shows the heading TOTAL BRAVIDOR when it is flushed.
                        if (Columnnamefirst.ToString().Contains("All Brands"))
                        {
                            size = "All Brands";
                        }

                        // Until some column supplies a label, each column gets a blank cell.
                        if (size.ToString()!= "")
                        {
                            if (Columnnamefirst.Contains(size.ToString()))
                            {
                                if (size == brandalias)
                                    cnt = cnt + 1;
                                else
                                {
                                    // The first group to start has no earlier group to write, so
                                    // nothing is written while brandalias is still empty.
                                    if (brandalias != "")
                                    {
                                        if (brandalias.ToString() == "All Brands")
                                        {
                                            objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> TOTAL BRAVIDOR </td>  ");
                                        }
                                        else
                                        {
                                            objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias + "</td>  ");
                                        }
                                    }
                                    // Trace for columns "Name", "% Contr. to all India - Xyz Vol"
                                    // and "Xyz Growth": Name gives a blank cell, the second column
                                    // opens group Xyz with cnt 1, and the third raises cnt to 2.
                                    // The flush after the loop then writes Xyz spanning 2 cells.
                                    cnt = 1;
                                    brandalias = size;
                                }

                            }
                            else
                            {
                                objstringBuilder.Append("<td style=" + excelHeader.ToString() + "> </td>  ");
                            }
                        }
                        else
                        {
                            objstringBuilder.Append("<td style=" + excelHeader.ToString() + "> </td>  ");
                        }

                    }
                    // The last group is flushed after the loop because group headers are otherwise
                    // written only when the group changes.
                    objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias + "</td>  ");
                    objstringBuilder.Append("</tr>");

                    //Second Row
                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    // checkpercentage keeps the latest label taken from the same phrase and is cut
                    // out of every caption from that column on. With label "Xyz", "Xyz Growth"
                    // shows " Growth" and the phrase column itself shows "% Contr. to all India -
                    // Vol".
                    string checkpercentage = "";
                    for (var b = 0; b <= oDS.Tables[x].Columns.Count - 1; b++)
                    {
                        string Columnname = "";
                        string ColumnnameROLL = oDS.Tables[x].Columns[b].ColumnName.ToString();
                        if (ColumnnameROLL.ToString().Contains("% Contr. to all India"))
                        {
                            checkpercentage = ColumnnameROLL.Substring(24, (ColumnnameROLL.Length - 24)).Replace(" Vol", "");
                        }
                        // Names with ":" show only the part after the last ":", so "Q1:Sales"
                        // shows "Sales".
                        if (ColumnnameROLL.Contains(":"))
                        {
                            int output = ColumnnameROLL.LastIndexOf(System.Convert.ToChar(":"));
                            if (output >= 0)
                            {
                                Columnname = ColumnnameROLL.Substring(output + 1);
                                if (checkpercentage.ToString() == "")
                                    objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + Columnname.ToString() + "</td>  ");
                                else
                                    objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + Columnname.ToString().Replace(checkpercentage.ToString(), "") + "</td>  ");
                            }
                        }
                        else
                        {
                            if (checkpercentage.ToString() == "")
                                objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + ColumnnameROLL.ToString() + "</td>  ");
                            else
                                objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + ColumnnameROLL.ToString().Replace(checkpercentage.ToString(), "") + "</td>  ");
                        }

                        // Without isSrno, an extra cell holding the raw column name follows each
                        // caption, except for SL.
                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[x].Columns[b].ColumnName != "SL")
                                objstringBuilder.Append("<td> " + oDS.Tables[x].Columns[b].ColumnName.ToString() + " </td>");
                        }

                    }
                    objstringBuilder.Append("</tr>");

                    // Here the data rows are written only inside the isColumnHeader branch.
                    for (var r = 0; r <= oDS.Tables[x].Rows.Count - 1; r++)
                    {
                        bool flag = false;
                        objstringBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (var c = 0; c <= oDS.Tables[x].Columns.Count - 1; c++)
                        {
                            if (!flag)
                            {
                                bool dataValue = IsNumeric((oDS.Tables[x].Rows[r][c].ToString()));
                                // Column 0 decides whether the row is a total. When it contains
                                // TOTAL, every "Z" is removed first, so "ZZTOTAL" compares as
                                // "TOTAL".
                                string firstColumn = oDS.Tables[x].Rows[r][0].ToString();
                                if (firstColumn.Contains("TOTAL"))
                                {
                                    firstColumn = firstColumn.Replace("Z", "");
                                }
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        var column1 = oDS.Tables[x].Rows[r][c].ToString();
                                        // Cells of a total row take the excelTotal style. Numbers
                                        // are rounded with Math.Round, which rounds a midpoint to
                                        // the even neighbour, so 2.5 shows 2 and 3.5 shows 4. Text
                                        // has its "Z" characters removed.
                                        if (firstColumn.Contains("TOTAL") || firstColumn == "GRANDTOTAL")
                                        {
                                            if (dataValue)
                                            {
                                                double objective = Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString()));
                                                objstringBuilder.Append("<td style=" + excelTotal.ToString() + ">" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                            }
                                            else
                                                objstringBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[x].Rows[r][c].ToString().Replace("Z", "") + "</td>");
                                        }
                                        else
                                        {
                                            var column = oDS.Tables[x].Rows[r][c].ToString();

                                            if (dataValue)
                                            {
                                                double objNew = Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString()));
                                                // In other rows, a rounded figure whose text has "-"
                                                // gets a red background; -3.4 rounds to -3 and is
                                                // shown red. The grey background applies only when
                                                // the text is exactly "0.00", so "0" or "0.0" is
                                                // shown without colour.
                                                if (objNew.ToString().Contains("-"))
                                                {
                                                    objstringBuilder.Append("<td bgcolor='#FF9999'>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                                }
                                                else
                                                    if (oDS.Tables[x].Rows[r][c].ToString() == "0.00")
                                                {
                                                    objstringBuilder.Append("<td bgcolor='#808080'>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                                }
                                                else
                                                    objstringBuilder.Append("<td>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                            }
                                            else
                                            {
                                                // An empty non-numeric cell is shown as 0.
                                                if (oDS.Tables[x].Rows[r][c].ToString() == "")
                                                {
                                                    objstringBuilder.Append("<td>0</td>");
                                                }
                                                else
                                                {
                                                    objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                if (isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        if (oDS.Tables[x].Columns[c].ColumnName != "GRANDTOTAL")
                                        {
                                            var value = oDS.Tables[x].Rows[r][c].ToString();
                                            if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                            {
                                                flag = true;
                                            }
                                            else
                                                objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[x].Columns[c].ColumnName != "SL")
                                            objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        var objValue = oDS.Tables[x].Rows[r][c].ToString();
                                        if (objValue == "GRANDTOTAL" || objValue == "AVAILABILITY")
                                        {
                                            flag = true;
                                        }
                                        else
                                            objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    objstringBuilder.Append("</tr>");
                }
            }
            objstringBuilder.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }
        // Returns whatever was built; OdbcException is handled as in the other exports.
        return objstringBuilder.ToString();

    }


    /// <summary>
    /// Uses the same header-then-rows layout as the scorecard export. Here groups come from the
    /// text before the first "_" of each column name, and captions are built from parts of the name
    /// read as a revision and a year-month-day. Numeric cells follow the same rounding and colour
    /// rules.
    /// </summary>
    public string Export_to_Excel_SNOP(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();

        StringBuilder objstringBuilder = null;

        CName = "";
        brandalias = "";

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            objstringBuilder = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            objstringBuilder.Append("<table>");

            objstringBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (var x = oDS.Tables.Count - 1; x > -1; x--)
            {
                var colspan = oDS.Tables[x].Columns.Count;

                if (isColumnHeader)
                {
                    objstringBuilder.Append("</TD></tr>");
                    objstringBuilder.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + Control);
                    objstringBuilder.Append("</TD></tr>");
                    // This banner row is left empty; Criteria is shown in the group labels
                    // instead.
                    objstringBuilder.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" );
                    objstringBuilder.Append("</TD></tr></table>");

                    objstringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    string size = "";
                    brandalias = "";
                    cnt = 0;
                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (var b = 0; b <= oDS.Tables[x].Columns.Count - 1; b++)
                    {
                        string Columnnamefirst = oDS.Tables[x].Columns[b].ColumnName.ToString().Trim();
                        // The group label is the text before the first "_". Names without "_" keep
                        // the previous label, and a name that does not contain that label gets a
                        // blank cell.
                        if (Columnnamefirst.ToString().Contains("_"))
                        {
                            size = Columnnamefirst.Substring(0, Columnnamefirst.IndexOf('_'));
                        }

                        if (size.ToString()!= "")
                        {
                            if (Columnnamefirst.Contains(size.ToString()))
                            {
                                if (size == brandalias)
                                    cnt = cnt + 1;
                                else
                                {
                                    if (brandalias != "")
                                    {
                                        // A group whose prefix is exactly "ZZZ" is labelled TOTAL.
                                        // Otherwise any "ZZZ" inside the prefix becomes "TOTAL",
                                        // the first five characters are dropped and " - " plus
                                        // Criteria is added, so "AB123Pune" shows "Pune - "
                                        // followed by Criteria. A prefix shorter than five
                                        // characters makes Remove throw. The group flushed after
                                        // the loop gets only the ZZZ replacement, with neither the
                                        // cut nor Criteria.
                                        if (brandalias.ToString() == "ZZZ")
                                            objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> TOTAL </td>  ");
                                        else
                                            objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + (brandalias.ToString().Replace("ZZZ","TOTAL")).Remove(0, 5) + " - " + Criteria + "</td>  ");
                                    }
                                    cnt = 1;
                                    brandalias = size;
                                }

                            }
                            else
                            {
                                objstringBuilder.Append("<td style=" + excelHeader.ToString() + "> </td>  ");
                            }
                        }
                        else
                        {
                            objstringBuilder.Append("<td style=" + excelHeader.ToString() + "> </td>  ");
                        }

                    }
                    // The last group never meets a following group, so it is flushed here after
                    // the loop. If no column had "_", it is an empty cell.
                    objstringBuilder.Append("<td colspan = " + cnt + " style=" + excelHeader.ToString() + "> " + brandalias.ToString().Replace("ZZZ", "TOTAL") + "</td>  ");
                    objstringBuilder.Append("</tr>");

                    //Second Row
                    objstringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");

                    // These variables hold pieces of the latest parsed name and keep their values
                    // from one column to the next.
                    string Columnname = "";
                    string Columnname1 = "";
                    string Columnname2 = "";
                    string Columnname3 = "";
                    string Columnname4 = "";
                    string revisionDate = "";

                    for (var b = 0; b <= oDS.Tables[x].Columns.Count - 1; b++)
                    {
                        string ColumnnameROLL = oDS.Tables[x].Columns[b].ColumnName.ToString();
                        if (ColumnnameROLL.ToString().Contains("_"))
                        {
                            // For names with both "_" and "-", Columnname3 is the text before the
                            // first "_" and is later removed from the caption.
                            if (ColumnnameROLL.ToString().Contains("-"))
                            {
                                Columnname3 = ColumnnameROLL.Substring(0, ColumnnameROLL.IndexOf('_'));
                                Columnname = ColumnnameROLL.Substring(0, ColumnnameROLL.IndexOf('-'));
                                if (!ColumnnameROLL.Contains("Actuals"))
                                {
                                    // For names other than Actuals, revisionName is the text
                                    // before the last "-", and Columnname2 is that text before its
                                    // own last "_". The nine characters starting at that "_" lose
                                    // the underscore, leaving eight characters read as year, month
                                    // and day and shown as dd-MMM-yyyy. DateTime.Parse throws on
                                    // anything that is not a valid date, and that exception is not
                                    // caught here.
                                    string revisionName = ColumnnameROLL.Substring(0, ColumnnameROLL.LastIndexOf('-'));
                                    Columnname2 = revisionName.Substring(0, revisionName.LastIndexOf('_'));
                                    Columnname4 = revisionName.Substring(Columnname2.Length,9).Replace("_","");

                                    string year = Columnname4.Substring(0, 4);
                                    string month = Columnname4.Substring(4, 2);
                                    string day = Columnname4.Substring(6, 2);
                                    DateTime date = DateTime.Parse(year + "-" + month + "-" + day);
                                    revisionDate = date.ToString("dd-MMM-yyyy");
                                }
                            }
                            else
                            {
                                // For names with "_" but no "-", "_" becomes "_Revision-" and 11
                                // characters are kept from the first "_". "AA_3" gives
                                // "_Revision-3", shown as "Revision 3". Only one character after
                                // the "_" survives, and a name with nothing after the "_" makes
                                // Substring throw.
                                Columnname1 = ColumnnameROLL.ToString().Replace("_", "_Revision-");
                                Columnname1 = Columnname1.Substring(Columnname1.IndexOf('_'), 11);
                            }
                        }
                        // The last column is captioned "State Total" whenever its name has "_" and
                        // no "-", whatever the rest of the name says.
                        int length = oDS.Tables[x].Columns.Count - 1;
                        if (length == b)
                        {
                            Columnname1 = "OK";
                        }

                        if (ColumnnameROLL.ToString().Contains("_"))
                        {
                            if (ColumnnameROLL.ToString().Contains("-"))
                            {
                                // Trace for a name of the form AA_3_yyyyMMdd-X: "_" becomes
                                // "Revision(", giving "AARevision(3Revision(yyyyMMdd-X". Removing
                                // "AA" and turning "-" into ")" gives
                                // "Revision(3Revision(yyyyMMdd)X". Finally the eight digits are
                                // replaced by the dd-MMM-yyyy text. That replacement runs last, so
                                // the hyphens of the formatted date survive.
                                if (ColumnnameROLL.Contains("Actuals"))
                                    objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">Actuals</td>  ");
                                else
                                    if (Columnname.ToString() != "")
                                        objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + ColumnnameROLL.ToString().Replace("_", "Revision(").Replace(Columnname3, "").Replace("-", ")").Replace(Columnname4, revisionDate) + "</td>  ");
                            }
                            else
                            {
                                if (Columnname1.ToString().Contains("OK"))
                                {
                                    objstringBuilder.Append("<td style=" + excelHeader.ToString() + "> State Total </td>  ");
                                }
                                else
                                    objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + Columnname1.ToString().Replace("_", "").Replace("-", " ") + "</td>  ");
                            }
                        }
                        else
                        {
                            // Names without "_" appear as they are.
                            objstringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + ColumnnameROLL.ToString() + "</td>  ");
                        }

                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[x].Columns[b].ColumnName != "SL")
                                objstringBuilder.Append("<td> " + oDS.Tables[x].Columns[b].ColumnName.ToString() + " </td>");
                        }

                    }
                    objstringBuilder.Append("</tr>");

                    for (var r = 0; r <= oDS.Tables[x].Rows.Count - 1; r++)
                    {
                        bool flag = false;
                        objstringBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (var c = 0; c <= oDS.Tables[x].Columns.Count - 1; c++)
                        {
                            if (!flag)
                            {
                                bool dataValue = IsNumeric((oDS.Tables[x].Rows[r][c].ToString()));
                                // Total detection, rounding and colours follow the scorecard
                                // export; the one difference is in how non-numeric text is aligned
                                // below.
                                string firstColumn = oDS.Tables[x].Rows[r][0].ToString();
                                if (firstColumn.Contains("TOTAL"))
                                {
                                    firstColumn = firstColumn.Replace("Z", "");
                                }
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        var column1 = oDS.Tables[x].Rows[r][c].ToString();
                                        if (firstColumn.Contains("TOTAL") || firstColumn == "GRANDTOTAL")
                                        {
                                            if (dataValue)
                                            {
                                                double objective = Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString()));
                                                objstringBuilder.Append("<td style=" + excelTotal.ToString() + ">" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                            }
                                            else
                                                objstringBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[x].Rows[r][c].ToString().Replace("Z", "") + "</td>");
                                        }
                                        else
                                        {
                                            var column = oDS.Tables[x].Rows[r][c].ToString();

                                            if (dataValue)
                                            {
                                                double objNew = Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString()));
                                                if (objNew.ToString().Contains("-"))
                                                {
                                                    objstringBuilder.Append("<td bgcolor='#FF9999'>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                                }
                                                else
                                                    if (oDS.Tables[x].Rows[r][c].ToString() == "0.00")
                                                {
                                                    objstringBuilder.Append("<td bgcolor='#808080'>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                                }
                                                else
                                                    objstringBuilder.Append("<td>" + Math.Round(Convert.ToDouble(oDS.Tables[x].Rows[r][c].ToString())) + "</td>");
                                            }
                                            else
                                            {
                                                // Unlike the scorecard export, non-empty text here
                                                // is left aligned, and empty text still shows 0.
                                                if (oDS.Tables[x].Rows[r][c].ToString() == "")
                                                    objstringBuilder.Append("<td>0</td>");
                                                else
                                                    objstringBuilder.Append("<td align=left>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                                if (isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        if (oDS.Tables[x].Columns[c].ColumnName != "GRANDTOTAL")
                                        {
                                            var value = oDS.Tables[x].Rows[r][c].ToString();
                                            if (value == "GRANDTOTAL" || value == "AVAILABILITY")
                                            {
                                                flag = true;
                                            }
                                            else
                                                objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[x].Columns[c].ColumnName != "SL")
                                            objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        var objValue = oDS.Tables[x].Rows[r][c].ToString();
                                        if (objValue == "GRANDTOTAL" || objValue == "AVAILABILITY")
                                        {
                                            flag = true;
                                        }
                                        else
                                            objstringBuilder.Append("<td>" + oDS.Tables[x].Rows[r][c].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                    }
                    objstringBuilder.Append("</tr>");
                }
            }
            objstringBuilder.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            WriteToLog("Export_Master_Excel Function", err.ToString());
        }
        // Returns the markup built so far, including after a caught OdbcException.
        return objstringBuilder.ToString();

    }


}
