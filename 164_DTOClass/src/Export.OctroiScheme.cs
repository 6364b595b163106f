/*
 * Turns the tables of a DataSet into HTML table markup that Excel can open as a sheet, for four
 * reports: a distributor upload status grid, a tax report with paired columns under shared
 * headings, a scheme report with up to three titled outlet lists, and a target against achievement
 * report with three-column groups. Each method first calls fetchExcelCss to load the shared style
 * strings (excelTable, excelMainHeader, excelTitle, excelHeader, excelTD, excelTotal). It then
 * appends title rows, header rows and body rows to one StringBuilder and returns its text. The
 * three report methods share one body scheme in which isSrno and isColumnHeader choose the
 * cell-writing branch for each cell, and they read a column name from the session key
 * "SalesSubTotal" when the title holds "SALES SUMMARY". Every method writes its progress to the
 * session keys "ErrorLocation" and "ErrorPosition" and catches OdbcException; the three report
 * methods also pass the caught exception to WriteToLog.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.Web;
using System.Web.UI;
using CLImport;


public partial class Export
{
    /// <summary>
    /// Builds the distributor upload status sheet from the first table only. A column whose name
    /// holds "/" is a status column: its name is split over two header rows, and its cells are
    /// shown as green or red fills instead of text.
    /// </summary>
    public String DistributorFileUploadStatus_Excel(DataSet oDS, String userName)
    {
        // The style strings used below are loaded here, so this call must come before any of them
        // is read.
        fetchExcelCss();
        // Declared outside the try block so that the return after the catch can still read it.
        System.Text.StringBuilder stringWrite = null;
        // These session entries record how far the export got, so an error page can show where it
        // stopped. Later steps overwrite the position entry.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        // The "Begin" position stays in the session if anything fails before the builder is
        // created.
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            // Tables[0] is read before anything else in the try block. A DataSet with no tables
            // makes this indexing throw, and since only OdbcException is caught, that exception
            // reaches the caller.
            int ColumnsCount = oDS.Tables[0].Columns.Count;
            String ColName = "", tempValue = "";
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);
            // All markup is appended to this builder, and its text is the method's only output.
            stringWrite = new System.Text.StringBuilder();
            // Overwrites the "Begin" position, so an error page shows that the run got past
            // creating the builder.
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title and user rows span every data column, so they stay centred above the grid
            // whatever the column count. The two empty rows that follow leave a gap before the
            // grid table.
            stringWrite.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + ColumnsCount + " align='center'>Distributor File Upload Status</TD></tr>");
            // The user name is HTML-encoded, so characters such as "<" or "&" in it appear as text
            // instead of being read as markup.
            stringWrite.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + ColumnsCount + " align='center'>" + HttpUtility.HtmlEncode(userName) + "</TD></tr>");
            stringWrite.Append("<tr><TD colspan=" + ColumnsCount + "></TD></tr>");
            stringWrite.Append("<tr><TD colspan=" + ColumnsCount + "></TD></tr>");
            // Closing the title table and opening a bordered one keeps the grid lines off the
            // title and spacer rows.
            stringWrite.Append("</table><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            // Both header rows use the header style, so split and unsplit column names look the
            // same.
            stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");

            // Column headers for Excel output

            for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
            {
                ColName = oDS.Tables[0].Columns[j].ColumnName;
                // Header row one holds the part of the name before the first "/". For a column
                // named "North/D1", row one shows "North" and row two shows "D1". A name without
                // "/" is written whole in row one, and row two gets an empty cell in its place, so
                // both rows keep the same number of cells.
                if (!ColName.Contains("/"))
                {
                    // Unsplit names go into a header cell (TH), and split names go into a data
                    // cell (TD). Both take the style set on the row.
                    stringWrite.Append("<TH rowspan'2'>" + HttpUtility.HtmlEncode(ColName) + "</TH>");
                }
                else
                {
                    // Only the text before the first "/" is used here. A name that starts with
                    // "/", such as "/D1", gives an empty heading cell in row one.
                    stringWrite.Append("<TD rowspan'2'>" + HttpUtility.HtmlEncode(ColName.Substring(0, ColName.IndexOf("/"))) + "</TD>");
                }

            }
            // Ends header row one. Row two follows in the same column order, so each cell sits
            // under its row-one heading.
            stringWrite.Append("</tr>");
            stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");
            for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
            {
                ColName = oDS.Tables[0].Columns[j].ColumnName;
                if (ColName.Contains("/"))
                {
                    // Everything after the first "/" is kept, including any later "/". For
                    // "A/B/C", row one shows "A" and row two shows "B/C".
                    stringWrite.Append("<TD rowspan'2'>" + HttpUtility.HtmlEncode(ColName.Substring(ColName.IndexOf("/") + 1)) + "</TD>");
                }
                else
                {
                    stringWrite.Append("<TD rowspan'2'></TD>");
                }
            }

            stringWrite.Append("</tr>");

            // Write Rows

            for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
            {
                stringWrite.Append("<TR>");
                for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                {
                    // For a database null, ToString gives an empty string, so a null in a status
                    // column is shown as a red cell.
                    tempValue = oDS.Tables[0].Rows[i][j].ToString();
                    // The column name is read again for every cell, because the status rule
                    // depends on the column as well as on the value.
                    ColName = oDS.Tables[0].Columns[j].ColumnName;
                    // In a "/" column the value "1" gives a green cell and an empty value gives a
                    // red cell, both with no text. Any other value in a "/" column is written as
                    // text.
                    if (tempValue == "1" && ColName.Contains("/"))
                    {
                        stringWrite.Append("<TD bgcolor='#6B8E23'></TD>");
                    }
                    else if (tempValue == "" && ColName.Contains("/"))
                    {
                        stringWrite.Append("<TD bgcolor='#EE0000'></TD>");
                    }
                    else
                    {
                        // Non-status columns and any other status value end up here as encoded
                        // text. For example, "0" in a "North/D1" column shows the text 0, not a
                        // coloured fill.
                        stringWrite.Append("<TD>" + HttpUtility.HtmlEncode(tempValue) + "</TD>");
                    }
                }
                stringWrite.Append("</TR>");
            }
            // Closes the bordered grid and then the body and html wrapper opened before the title
            // rows.
            stringWrite.Append("</table>");
            stringWrite.Append("</body></html>");
        }
        catch (OdbcException)
        {
        }
        // After a caught OdbcException, the text built up to that point is returned, with no
        // closing tags for whatever was still open.
        return stringWrite.ToString();
    }

    /// <summary>
    /// Builds a tax report with two header rows. The first noOfRowColumns columns are plain columns
    /// that span both header rows. Each later pair of columns shares one group heading. The pairing
    /// only works if every such column name holds "_" and the columns come in pairs.
    /// </summary>
    public String Export_OctroiReport_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno, int noOfRowColumns)
    {
        // This call must come first here too, because every style string appended below is loaded
        // by it.
        fetchExcelCss();
        System.Text.StringBuilder stringWrite = null;
        CName = "";
        // Holds the group heading or sub-name cut from the current column name. It is overwritten
        // each time before it is written out.
        String match = string.Empty;
        // This counter is declared outside the table loop. The header rows are therefore written
        // only for the first table: for later tables the while loop below finds the counter
        // already at 3 and skips them, although the title rows are still written.
        int i1 = 1;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);
            stringWrite = new System.Text.StringBuilder();
            // This position entry is the last one set before the loop, so a failure inside any
            // table pass leaves it in the session.
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The report title cell is left open here. The header block at the top of each table
            // pass closes it before adding the Control, WC and Criteria rows.
            stringWrite.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
            // Every table in the set is written in turn to the same output. The colspan of the
            // title row above comes from Tables[0] only.
            for (int TableCount = 0; TableCount < oDS.Tables.Count; TableCount++)
            {
                // Sets the colspan of this table's Control, WC and Criteria rows, so they span
                // this table's own width.
                int ColumnsCount = oDS.Tables[TableCount].Columns.Count;
                // When isColumnHeader is false, this whole block is skipped: the title cell stays
                // open, no Control, WC or Criteria rows and no grid table are written, and the
                // body rows follow directly after the title text.
                if (isColumnHeader)
                {
                    // Closes the title cell that was left open before the loop.
                    stringWrite.Append("</TD></tr>");
                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    stringWrite.Append("</TD></tr>");
                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    stringWrite.Append("</TD></tr>");
                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    // Closes the title table, so the bordered grid opened next starts as a
                    // separate table.
                    stringWrite.Append("</TD></tr></table>");
                    stringWrite.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    // One pass for each header row. Pass 1 writes the group names and the plain
                    // columns; pass 2 writes the sub-names under each group.
                    while (i1 <= 2)
                    {
                        // Each pass of the while loop opens one header row. The same column loop
                        // runs for both rows, and i1 selects what each row writes.
                        stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");
                        // ColumnCount can also be moved on inside this loop when a grouped column
                        // is written in row one, so this bound is checked again after that extra
                        // step.
                        for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                        {
                            string oldstrColumnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                            int positionof;
                            TestMailImport tImport = new TestMailImport();
                            // The name trimmed below, up to the "~", is never written out. The
                            // header cells are built from the raw column name instead.
                            string valColGroup = colGroup;
                            if (!oldstrColumnName.Contains("-") || !oldstrColumnName.Contains("-"))
                            {

                                if (valColGroup != null)
                                {
                                    if (valColGroup.Contains("BRAND") || valColGroup.Contains("BRANDALIAS") || valColGroup.Contains("ITEMALIAS") || valColGroup.Contains("ITEM"))
                                    {
                                        if (oldstrColumnName.Contains("~"))
                                        {
                                            positionof = oldstrColumnName.IndexOf("~");
                                            String newstrColumnName = oldstrColumnName.Substring(positionof + 1);
                                            oldstrColumnName = newstrColumnName;
                                        }
                                    }
                                }
                            }


                            // Only this branch writes split headings. When isSrno is false, the
                            // branch further down writes the raw column names instead, with no
                            // grouping.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // The heading text starts again from the raw column name, not
                                    // from the trimmed oldstrColumnName above.
                                    string columnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                                    int first = 0;
                                    // Names without ":{" skip the stripping and go straight to the
                                    // row-one and row-two split.
                                    if (columnName.IndexOf(":{") >= 0)
                                    {
                                        string second = "";

                                        // Each ":{...}" segment is replaced by "-", and a "-" left
                                        // at the start is dropped. For "A:{1}B:{2}", the first
                                        // pass gives "A-B:{2}" and the second gives "A-B-". For
                                        // ":{1}X", the result is "X". The first "}" in the name
                                        // must come after the first ":{", or Substring receives a
                                        // negative length and throws.
                                        while (columnName.IndexOf(":{") >= 0)
                                        {
                                            positionof = columnName.IndexOf("}");
                                            first = columnName.IndexOf(":{");
                                            second = columnName.Substring(first, positionof + 1 - first);
                                            // Replace swaps every copy of that exact segment, so a
                                            // ":{1}" that appears twice is removed in a single
                                            // pass.
                                            columnName = columnName.Replace(second, "-");
                                            if (columnName.IndexOf("-") == 0)
                                            {
                                                positionof = columnName.IndexOf("-");
                                                second = columnName.Substring(positionof + 1);
                                                columnName = second;
                                            }

                                        }
                                        // Removes every remaining ":" from the name.
                                        while (columnName.IndexOf(":") >= 0)
                                        {
                                            // Replace removes every ":" at once, so this loop ends
                                            // after its first pass. For "A:B:C" the result is
                                            // "ABC".
                                            second = columnName.Substring(columnName.IndexOf(":"), 1);
                                            second = columnName.Replace(second, "");
                                            columnName = second;
                                        }
                                    }
                                    // i1 is 1 while header row one is written and 2 while row two
                                    // is written.
                                    if (i1 == 1)
                                    {
                                        // For a grouped column, row one shows the text before "_"
                                        // across two cells. The loop index is then moved on by one
                                        // so the partner column is not written again. For
                                        // "CST_AMT" followed by "CST_PCT", one cell "CST" spans
                                        // both. A name without "_" makes IndexOf return -1, and
                                        // Substring then throws.
                                        if (ColumnCount >= noOfRowColumns)
                                        {
                                            match = columnName.Substring(0, columnName.IndexOf('_'));
                                            stringWrite.Append("<td colspan=2> " + HttpUtility.HtmlEncode(match) + " </td>");
                                            ColumnCount = ColumnCount + 1;
                                        }
                                        else
                                        {
                                            // Plain columns span both header rows, so row two
                                            // writes nothing for them.
                                            stringWrite.Append("<td rowspan = 2> " + HttpUtility.HtmlEncode(columnName.ToString()) + " </td>");
                                        }
                                    }
                                    else
                                    {
                                        // Row two writes the text after "_" for every grouped
                                        // column, including the partner columns skipped in row
                                        // one. "CST_AMT" gives "AMT" and "CST_PCT" gives "PCT",
                                        // which matches the two cells that the row-one heading
                                        // spans.
                                        if (ColumnCount >= noOfRowColumns)
                                        {
                                            match = columnName.Substring(columnName.IndexOf('_') + 1);
                                            stringWrite.Append("<td> " + HttpUtility.HtmlEncode(match) + " </td>");
                                        }
                                    }
                                }
                            }
                            // Without serial numbers, a column named "SL" is left out of the
                            // header. The body uses the same rule at line 342, so headers and
                            // cells stay aligned.
                            if (isSrno == false)
                            {
                                // Raw names go into row one only. When isSrno is false, the pass
                                // with i1 at 2 therefore writes an empty header row.
                                if (isColumnHeader && i1 == 1)
                                {
                                    if (oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL")
                                    {
                                        stringWrite.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString()) + " </td>");
                                    }
                                }
                            }

                        }
                        // Moves on to the second header row. After it the counter stays at 3,
                        // which also holds for every later table in the set.
                        i1 = i1 + 1;
                        stringWrite.Append("</tr>");
                    }
                }
                // Table Body

                for (int RowCount = 0; RowCount <= oDS.Tables[TableCount].Rows.Count - 1; RowCount++)
                {
                    // Once set, this flag skips every remaining cell in the row. The cell that
                    // triggered it is skipped as well.
                    bool isRepeat = false;
                    // Every body row opens with the data cell style loaded by fetchExcelCss.
                    stringWrite.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        if (!isRepeat)
                        {
                            // IsNumeric is decided on the cell's text. Its result chooses between
                            // the number handling and the text handling below.
                            bool result = IsNumeric(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString());
                            String subtotalName = "";
                            // For sales summary titles, the session may hold the name of a column.
                            // A row whose value in that column is "SUBTOTAL" is styled as a total
                            // row. If no name is stored, only column 1 decides.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                // The cast yields null when the key has never been set, and the
                                // next check treats that the same as an empty name.
                                String result1 = (String)HttpContext.Current.Session["SalesSubTotal"];

                                if (result1 == null || result1 == "")
                                {
                                    subtotalName = "";
                                }
                                else
                                {
                                    // The value is looked up by column name, so the stored name
                                    // must be a column of the current table or the indexer throws.
                                    subtotalName = oDS.Tables[TableCount].Rows[RowCount][result1].ToString();
                                }
                            }
                            // Column 1 also marks total rows ("SUBTOTAL" or "GRANDTOTAL"), so
                            // every table needs at least two columns.
                            String CellValue = oDS.Tables[TableCount].Rows[RowCount][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Every cell of a total row takes a total style, chosen by its
                                    // own text: numbers follow the dot rule and text uses the
                                    // left-aligned variant.
                                    if (subtotalName == "SUBTOTAL" || CellValue == "SUBTOTAL" || CellValue == "GRANDTOTAL")
                                    {
                                        // A numeric total keeps the two-decimal Excel format only
                                        // if its text already holds a ".". A whole number has that
                                        // format removed from the style, so "120" is not shown as
                                        // "120.00".
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                // A numeric total that holds a "." keeps the full
                                                // total style, two-decimal format included. For
                                                // example, "120.5" is shown as 120.50.
                                                stringWrite.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                // The format is removed only if excelTotal holds
                                                // that exact text, backslash included. Otherwise the
                                                // style string is unchanged and the two-decimal
                                                // format stays.
                                                stringWrite.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // A text cell in a total row takes the total style
                                            // with right alignment switched to left, so labels
                                            // line up with the other text.
                                            stringWrite.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        // Both branches below write the same plain cell, so
                                        // outside total rows a number is shown as it is, with or
                                        // without a dot.
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") >= 0)
                                        {
                                            // A first colon at index 14 or 15 leaves the text
                                            // whole. At any other position, a value holding ":{"
                                            // loses everything up to and including its first
                                            // colon.
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 14 && oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains(":{"))
                                                {
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                                }
                                                else
                                                {
                                                    // For "AB:{3}Name", the first colon is at index 2,
                                                    // so the cell shows "{3}Name".
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") + 1)) + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") >= 0)
                                        {
                                            // For a value holding "}" but no ":", only the text
                                            // after the first "}" is shown.
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            // Plain text with no ":" and no "}" is left-aligned
                                            // and written unchanged.
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }

                            // This branch writes cells only when there is no column header. A
                            // column named "GRANDTOTAL" is skipped. A cell whose text is
                            // "GRANDTOTAL" or "AVAILABILITY" stops the rest of the row.
                            if (isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {

                                // The cell text is read once and compared with the two stop words.
                                // The flag is set only on an exact match.
                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    // The flag is declared inside the row loop, so it only affects
                                    // the rest of this row. The next row starts with it cleared.
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }
                            // With isSrno false and a header, every cell except those in an "SL"
                            // column is written as plain text, with no total or numeric styling.
                            if (isSrno == false)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL")
                                    {
                                        stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                    }
                                }
                            }

                            // Same rule as above when there are no serial numbers, except that an
                            // "SL" column is dropped as well.
                            if (!isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL" && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {
                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }
                        }
                    }
                    // A row that stopped early still gets its closing tag, so it may hold fewer
                    // cells than the header row.
                    stringWrite.Append("</tr>");

                }

            }
            // Closes the table that holds the last body rows.
            stringWrite.Append("</table>");
            // Reached only when no exception was thrown, so this position marks a completed run.
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // The exception text is logged, and the markup built so far is still returned below.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return stringWrite.ToString();
    }

    /// <summary>
    /// Builds the incentive scheme sheet with up to three outlet lists, one per table. Each list
    /// gets its own section title and a single header row.
    /// </summary>
    public String Export_SchemeReport_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        // Loads the style strings first, since every section title and cell below reads them.
        fetchExcelCss();
        System.Text.StringBuilder stringWrite = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);
            stringWrite = new System.Text.StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // The title cell is left open. It is closed by the first "</TD></tr>" in the header
            // block for table 0.
            stringWrite.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            // Tables are handled by index: tables 0, 1 and 2 each get a fixed section title, in
            // that order.
            for (int TableCount = 0; TableCount < oDS.Tables.Count; TableCount++)
            {
                // Sets the colspan of this table's title rows, so each section title spans its own
                // list's width.
                int ColumnsCount = oDS.Tables[TableCount].Columns.Count;
                if (isColumnHeader)
                {
                    // Only table 0 carries the Control, WC and Criteria rows, followed by the
                    // first list title.
                    if (TableCount == 0)
                    {
                        // Closes the title cell that was left open before the loop.
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                        stringWrite.Append("</TD></tr>");
                        // The first list's fixed section title. It is written only when
                        // isColumnHeader is true.
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">Regular Scheme Outlets");
                        stringWrite.Append("</TD></tr></table>");
                    }
                    // Tables 1 and 2 each start with blank title rows around their list name. A
                    // table past index 2 gets no section title: only a new grid opens for it.
                    if (TableCount == 1)
                    {

                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">");
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">Free Issue Outlets");
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">");
                        // For tables 1 and 2, the title rows above come after the previous list's
                        // body rows, and this tag closes that previous grid.
                        stringWrite.Append("</TD></tr></table>");
                    }
                    else if (TableCount == 2)
                    {

                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">");
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">Exceptional Outlets");
                        stringWrite.Append("</TD></tr>");
                        stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">");
                        stringWrite.Append("</TD></tr></table>");
                    }

                    // Each table in the set gets its own bordered grid, opened after its section
                    // title.
                    stringWrite.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // Opens a single header row. Unlike the tax report, this report has no second
                    // row and does not split names on "_".
                    stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");

                    // There is one header cell per column, except that an "SL" column is left out
                    // when isSrno is false.
                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        string oldstrColumnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                        int positionof;
                        TestMailImport tImport = new TestMailImport();
                        string valColGroup = colGroup;
                        if (!oldstrColumnName.Contains("-") || !oldstrColumnName.Contains("-"))
                        {

                            if (valColGroup != null)
                            {
                                if (valColGroup.Contains("BRAND") || valColGroup.Contains("BRANDALIAS") || valColGroup.Contains("ITEMALIAS") || valColGroup.Contains("ITEM"))
                                {
                                    if (oldstrColumnName.Contains("~"))
                                    {
                                        positionof = oldstrColumnName.IndexOf("~");
                                        String newstrColumnName = oldstrColumnName.Substring(positionof + 1);
                                        oldstrColumnName = newstrColumnName;
                                    }
                                }
                            }
                        }

                        // With isSrno true, every column name is written, "SL" included. With it
                        // false, "SL" is left out, matching the body.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                string columnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                                int first = 0;
                                if (columnName.IndexOf(":{") >= 0)
                                {
                                    string second = "";

                                    // The same ":{...}" stripping as in the tax report. For
                                    // "A:{1}B:{2}" the header shows "A-B-".
                                    while (columnName.IndexOf(":{") >= 0)
                                    {
                                        positionof = columnName.IndexOf("}");
                                        first = columnName.IndexOf(":{");
                                        second = columnName.Substring(first, positionof + 1 - first);
                                        columnName = columnName.Replace(second, "-");
                                        if (columnName.IndexOf("-") == 0)
                                        {
                                            positionof = columnName.IndexOf("-");
                                            second = columnName.Substring(positionof + 1);
                                            columnName = second;
                                        }

                                    }
                                    while (columnName.IndexOf(":") >= 0)
                                    {
                                        second = columnName.Substring(columnName.IndexOf(":"), 1);
                                        second = columnName.Replace(second, "");
                                        columnName = second;
                                    }
                                    // The stripped name is written whole, because this report has
                                    // no group split. For ":{1}Outlet" the header shows "Outlet".
                                    stringWrite.Append("<td> " + HttpUtility.HtmlEncode(columnName) + " </td>");
                                }
                                else
                                {
                                    // Names without ":{" are written exactly as stored in the
                                    // table.
                                    stringWrite.Append("<td> " + HttpUtility.HtmlEncode(columnName.ToString()) + " </td>");
                                }
                            }
                        }
                        if (isSrno == false)
                        {
                            if (isColumnHeader)
                            {
                                if (oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL")
                                {
                                    stringWrite.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString()) + " </td>");
                                }
                            }
                        }
                    }

                    stringWrite.Append("</tr>");
                }
                // Table Body

                for (int RowCount = 0; RowCount <= oDS.Tables[TableCount].Rows.Count - 1; RowCount++)
                {
                    bool isRepeat = false;
                    stringWrite.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        if (!isRepeat)
                        {
                            // The numeric test uses the cell text and chooses between the number
                            // handling and the text handling in total and normal rows.
                            bool result = IsNumeric(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString());
                            String subtotalName = "";
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                String result1 = (String)HttpContext.Current.Session["SalesSubTotal"];

                                if (result1 == null || result1 == "")
                                {
                                    subtotalName = "";
                                }
                                else
                                {
                                    // The session-held column name must exist in every table of
                                    // the set, since it is looked up in each one.
                                    subtotalName = oDS.Tables[TableCount].Rows[RowCount][result1].ToString();
                                }
                            }
                            // As in the tax report, column 1 marks total rows, so each of the
                            // three tables needs at least two columns.
                            String CellValue = oDS.Tables[TableCount].Rows[RowCount][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // A row counts as a total row if the session-named column
                                    // reads "SUBTOTAL", or if column 1 reads "SUBTOTAL" or
                                    // "GRANDTOTAL".
                                    if (subtotalName == "SUBTOTAL" || CellValue == "SUBTOTAL" || CellValue == "GRANDTOTAL")
                                    {
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                stringWrite.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                // A whole-number total, such as "75", has the
                                                // two-decimal format removed from the style, so it
                                                // is not shown as 75.00.
                                                stringWrite.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Replace swaps every "right" in the style text, not
                                            // only the alignment value.
                                            stringWrite.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") >= 0)
                                        {
                                            // A first colon at index 14 or 15 keeps the text
                                            // whole. At other positions, a value holding ":{" is
                                            // cut after its first colon.
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 14 && oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains(":{"))
                                                {
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                                }
                                                else
                                                {
                                                    // For "X:{2}Shop", the cell shows "{2}Shop".
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") + 1)) + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") >= 0)
                                        {
                                            // For "{2}Shop", which holds a "}" but no ":", the
                                            // cell shows "Shop".
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }

                            // Without a column header, a "GRANDTOTAL" column is left out, and a
                            // cell reading "GRANDTOTAL" or "AVAILABILITY" ends the row.
                            if (isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {

                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }
                            // With isSrno false and a header, cells are written as plain text,
                            // except those in an "SL" column.
                            if (isSrno == false)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL")
                                    {
                                        stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                    }
                                }
                            }

                            // This is the same stop rule as above for isSrno false, and "SL"
                            // columns are left out as well.
                            if (!isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL" && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {
                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }

                        }
                    }

                    // Each row is closed even when the stop rule ended it early.
                    stringWrite.Append("</tr>");

                }

            }
            // Closes the grid that holds the last list's body rows.
            stringWrite.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // The exception text is logged, and the partial markup is still returned below.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return stringWrite.ToString();
    }

    /// <summary>
    /// Builds the target against achievement sheet. Columns whose names hold "-" but no "_" come in
    /// groups of three under one heading. Other columns are single columns.
    /// </summary>
    public String Export_Master_Excel_TargetVsAchievement(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        // Loads the style strings first; the Control row below uses the main header style from
        // this call.
        fetchExcelCss();
        System.Text.StringBuilder stringWrite = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);
            stringWrite = new System.Text.StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // The title cell is left open here and closed by the header block of each table pass.
            stringWrite.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

            // Every table writes its own title rows and two header rows. The title row above takes
            // its colspan from Tables[0].
            for (int TableCount = 0; TableCount < oDS.Tables.Count; TableCount++)
            {
                int ColumnsCount = oDS.Tables[TableCount].Columns.Count;
                if (isColumnHeader == true)
                {
                    // Closes the title cell that was left open before the loop.
                    stringWrite.Append("</TD></tr>");
                    // Here the Control row uses the main header style, not the title style used in
                    // the other reports.
                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    stringWrite.Append("</TD></tr>");
                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    stringWrite.Append("</TD></tr>");

                    stringWrite.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    // Closes the title table, so the bordered grid below starts as a separate
                    // table.
                    stringWrite.Append("</TD></tr></table>");

                    // The grid has two header rows: group headings first, then the sub-names.
                    stringWrite.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");

                    // Holds the heading for the group currently being written in row one.
                    string ColName = "";
                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        // The raw column name decides whether the column starts a group.
                        string colValue = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                        // A grouped column gets a heading made of the first 8 characters of its
                        // name, spread over three cells. The loop index then moves past the next
                        // two columns. For "PERIOD-A-TGT", "PERIOD-A-ACH" and "PERIOD-A-VAR", one
                        // cell "PERIOD-A" spans all three. A qualifying name shorter than 8
                        // characters makes Substring throw.
                        if (colValue.Contains("-") && !(colValue.Contains("_")))
                        {
                            // The first 8 characters are taken whatever they are. "PERIOD-AB-TGT"
                            // also gives "PERIOD-A", because the cut does not look for a "-".
                            ColName = colValue.Substring(0, 8);
                            stringWrite.Append("<td colspan='3'> " + HttpUtility.HtmlEncode(ColName) + " </td>");
                            // Adding 2 here, plus the loop's own step, moves three columns on, to
                            // the column after the group.
                            ColumnCount = ColumnCount + 2;
                        }
                        else
                        {
                            // Every column that is not in a group gets an empty cell in row one,
                            // so row one and row two stay the same width.
                            stringWrite.Append("<td></td>");
                        }
                    }
                    // Ends row one. Row two below walks every column again, including the two
                    // partners that row one skipped.
                    stringWrite.Append("</tr>");
                    // The second header row takes the same header style as the first.
                    stringWrite.Append("<tr style=" + excelHeader.ToString() + ">");

                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        string oldstrColumnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                        int positionof;
                        TestMailImport tImport = new TestMailImport();
                        string valColGroup = colGroup;
                        if (!oldstrColumnName.Contains("-") || !oldstrColumnName.Contains("-"))
                        {

                            if (valColGroup != null)
                            {
                                if (valColGroup.Contains("BRAND") || valColGroup.Contains("BRANDALIAS") || valColGroup.Contains("ITEMALIAS") || valColGroup.Contains("ITEM"))
                                {
                                    if (oldstrColumnName.Contains("~"))
                                    {
                                        positionof = oldstrColumnName.IndexOf("~");
                                        String newstrColumnName = oldstrColumnName.Substring(positionof + 1);
                                        oldstrColumnName = newstrColumnName;
                                    }
                                }
                            }
                        }

                        // Row two is written only when serial numbers are on. Without them, this
                        // header row stays empty.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // Row two starts from the raw column name. The trimmed
                                // oldstrColumnName above is not used.
                                string columnName = oDS.Tables[TableCount].Columns[ColumnCount].ColumnName.ToString();
                                // Row two shows the text after the last "-". "PERIOD-A-TGT" gives
                                // "TGT". A name without "-" is shown whole.
                                if (columnName.IndexOf("-") >= 0)
                                {
                                    // A name holding both "-" and "_" is not grouped in row one,
                                    // but still shows only its last part here: "NET_A-B" gives
                                    // "B".
                                    stringWrite.Append("<td> " + HttpUtility.HtmlEncode(columnName.Substring(columnName.LastIndexOf('-') + 1)) + " </td>");
                                }
                                else
                                {
                                    // A name without "-" is written whole in row two, under the
                                    // empty row-one cell written for it.
                                    stringWrite.Append("<td> " + HttpUtility.HtmlEncode(columnName.ToString()) + " </td>");
                                }
                            }
                        }

                    }

                    stringWrite.Append("</tr>");
                }
                // Table Body

                for (int RowCount = 0; RowCount <= oDS.Tables[TableCount].Rows.Count - 1; RowCount++)
                {
                    bool isRepeat = false;
                    stringWrite.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int ColumnCount = 0; ColumnCount <= oDS.Tables[TableCount].Columns.Count - 1; ColumnCount++)
                    {
                        if (isRepeat == false)
                        {
                            // The numeric test on the cell text chooses between the number
                            // handling and the text handling below.
                            bool result = IsNumeric(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString());
                            String subtotalName = "";
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                String result1 = (String)HttpContext.Current.Session["SalesSubTotal"];

                                if (result1 == null || result1 == "")
                                {
                                    subtotalName = "";
                                }
                                else
                                {
                                    // Looked up by name, so the session-held column must exist in
                                    // this table or the indexer throws.
                                    subtotalName = oDS.Tables[TableCount].Rows[RowCount][result1].ToString();
                                }
                            }
                            // Column 1 marks total rows here as well, so the table needs at least
                            // two columns.
                            String CellValue = oDS.Tables[TableCount].Rows[RowCount][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // A total row is chosen by the session-named column or by
                                    // column 1, and every cell in it takes a total style.
                                    if (subtotalName == "SUBTOTAL" || CellValue == "SUBTOTAL" || CellValue == "GRANDTOTAL")
                                    {
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                stringWrite.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                // A whole-number total, such as "300", has the
                                                // two-decimal format removed from the style, so it
                                                // is not shown as 300.00.
                                                stringWrite.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Text cells in a total row take the total style with
                                            // every "right" in it changed to "left".
                                            stringWrite.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        if (result == true)
                                        {
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains("."))
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") >= 0)
                                        {
                                            // A first colon at index 14 or 15 keeps the text
                                            // whole. At other positions, a value holding ":{" is
                                            // cut after its first colon.
                                            if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 14 && oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Contains(":{"))
                                                {
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                                }
                                                else
                                                {
                                                    // For "T:{5}Zone", the cell shows "{5}Zone".
                                                    stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf(":") + 1)) + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") >= 0)
                                        {
                                            // Only the text after the first "}" is shown. For
                                            // "{5}Zone", the cell shows "Zone".
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().Substring(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString().IndexOf("}") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            stringWrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }

                            // Without a column header, a cell reading "GRANDTOTAL" or
                            // "AVAILABILITY" ends the row's output, and no further cells are
                            // written for that row.
                            if (isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {

                                // The cell text is compared with the two stop words. A match
                                // writes nothing for this cell and skips the rest of the row.
                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }
                            // With isSrno false and a header, cells are written as plain text,
                            // except those in an "SL" column.
                            if (isSrno == false)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL")
                                    {
                                        stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                    }
                                }
                            }

                            // Without a header or serial numbers, "SL" and "GRANDTOTAL" columns
                            // are left out, and the stop words end the row.
                            if (!isSrno && !isColumnHeader && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "SL" && oDS.Tables[TableCount].Columns[ColumnCount].ColumnName != "GRANDTOTAL")
                            {
                                string cell = oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString();
                                if (cell == "GRANDTOTAL" || cell == "AVAILABILITY")
                                {
                                    isRepeat = true;
                                }
                                else
                                {
                                    stringWrite.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[TableCount].Rows[RowCount][ColumnCount].ToString()) + "</td>");
                                }
                            }

                        }
                    }

                    // Each row is closed even if the stop rule ended it early.
                    stringWrite.Append("</tr>");

                }

            }
            // Closes the grid that holds the last body rows.
            stringWrite.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            // The exception text is logged, and whatever markup was built is still returned.
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // Returns the accumulated markup. The caller gets it as a single string.
        return stringWrite.ToString();
    }
}
