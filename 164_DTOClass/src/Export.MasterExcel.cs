/*
 * Builds HTML table markup from a DataSet as a string for an Excel export, using style strings
 * held in fields such as excelMainHeader, excelTitle, excelHeader, excelTD and excelTotal. Each
 * method calls fetchExcelCss before reading those fields. Export_Detail_Excel renders tables 0 and
 * 1 of the set, while Export_Master_Excel renders every table, each with its own title block. In
 * both methods, isColumnHeader and isSrno choose among four rendering modes: whether title and
 * header rows appear, whether the "SL" column is kept, and whether a row stops at a "GRANDTOTAL"
 * or "AVAILABILITY" cell. Session keys ErrorLocation and ErrorPosition are overwritten at
 * checkpoints, and an OdbcException is logged through WriteToLog while the markup built so far is
 * still returned.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using System.Text;
using System.Web.UI;   
using L = Microsoft.Office.Interop.Excel;
using System.Net.Mail;
using Newtonsoft.Json;
using CLImport;

public partial class Export
{
    #region "Export MasterReport Excel Function"

    /// <summary>
    /// Returns the markup for the first two tables of oDS: a title table, then a bordered grid for
    /// table 0, then spacer rows and a second grid for table 1. It reads Tables[0] and Tables[1]
    /// directly, so a set with fewer than two tables raises an error that is not an OdbcException
    /// and therefore leaves the method. Column names and cell values are rewritten by the same
    /// marker rules (":" , "}" , "~") in both halves.
    /// </summary>
    public string Export_Detail_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Runs outside the try block and before any style field is read below, so anything it
        // throws reaches the caller.
        fetchExcelCss();

        StringBuilder sb = null;
        CName = "";
        // Each later assignment to ErrorPosition overwrites this one, so after a failure the
        // session holds the last checkpoint reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            sb = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            sb.Append("<table>");

            // The title cell spans as many columns as table 0 has, and it is left open here. The
            // isColumnHeader block below closes its row.
            sb.Append("<table><tr align=center><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() +
                ">" + HttpUtility.HtmlEncode(ReportTitle));

            int n = 0;
            // n selects the table being rendered: 0 for this half and 1 from the second half
            // onward.
            int colspan = oDS.Tables[n].Columns.Count;
            // With headers on, the Control, WC and Criteria rows are added to the title table at
            // the same width, that table is closed, and a bordered grid opens with a styled header
            // row.
            if (isColumnHeader)
            {
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString()+">" + HttpUtility.HtmlEncode(Control));
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                sb.Append("</TD></tr></table>");
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                
                sb.Append("<tr style=" + excelHeader.ToString() + ">");

              
                // Builds one header cell per column. The displayed text is derived from
                // ColumnName, while the "SL" test below still uses the raw name.
                for (int j = 0; j <= oDS.Tables[n].Columns.Count - 1; j++)
                {
                    String gs = oDS.Tables[n].Columns[j].ColumnName.ToString();
                    int icode = 0;
                    TestMailImport tMail = new TestMailImport();
                    string Catcols = colGroup;

                    // Both operands are the same test, so this holds exactly when the name has no
                    // "-".
                    if (!gs.Contains("-") || !gs.Contains("-"))
                    {
                        if (Catcols != null)
                        {
                            // "BRANDALIAS" contains "BRAND" and "ITEMALIAS" contains "ITEM", so
                            // the test passes whenever colGroup contains "BRAND" or "ITEM". In
                            // that case everything up to and including the first "~" is dropped,
                            // for example "101~Soap" becomes "Soap".
                            if (Catcols.Contains("BRAND") || Catcols.Contains("BRANDALIAS") || Catcols.Contains("ITEMALIAS") || Catcols.Contains("ITEM"))
                            {
                                if (gs.Contains("~"))
                                {
                                    icode = gs.IndexOf("~");
                                    string val = gs.Substring(icode + 1);
                                    gs = val;
                                }
                            }
                        }
                    }

                    // With isSrno on, every column is shown, "SL" included. A name with ":" is cut
                    // after the first "}" if it has one, and otherwise after the first ":". For
                    // example, "1:{2}Qty" shows "Qty" and "A:Qty" shows "Qty".
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            string s = gs;
                            if (s.IndexOf(":") >= 0)
                            {
                                if (s.IndexOf("}") >= 0)
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.Substring(s.IndexOf("}") + 1)) + " </td>");
                                }
                                else
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.Substring(s.IndexOf(":") + 1)) + " </td>");
                                }
                            }
                            else
                            {
                                sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.ToString()) + " </td>");
                            }
                        }
                    }
                    // Without isSrno, the column literally named "SL" is left out of the header,
                    // and cells are only written when isColumnHeader is true.
                    if (!isSrno)
                    {
                        if (isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL")
                        {
                            sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(gs) + " </td>");
                        }
                    }
                }
                sb.Append("</tr>");
            }

            //Write Data into Excel
            for (int i = 0; i <= oDS.Tables[n].Rows.Count - 1; i++)
            {
                
                // ex turns true at the first cell whose value is "GRANDTOTAL" or "AVAILABILITY".
                // From then on, that cell and every later cell in the row are skipped. This
                // happens only in the modes without headers.
                bool ex = false;
                sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
              
                for (int j = 0; j <= oDS.Tables[n].Columns.Count - 1; j++)
                {
                    if (!ex)
                    {
                        // IsNumeric decides whether the cell keeps right alignment or goes through
                        // the text-trimming rules below.
                        bool resultA = IsNumeric(oDS.Tables[n].Rows[i][j].ToString());
                        // Column index 1 is read for every cell, so the table needs at least two
                        // columns. A "SUBTOTAL" or "GRANDTOTAL" there styles the whole row as a
                        // total.
                        string firstColumn = oDS.Tables[n].Rows[i][1].ToString();
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // In a total row, every cell gets excelTotal whether or not it is
                                // numeric, because both branches write the same markup.
                                if (firstColumn == "SUBTOTAL" || firstColumn == "GRANDTOTAL")
                                {
                                    if (resultA)
                                    {
                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                }
                                else
                                {
                                    // Non-total rows: numbers stay right-aligned, and text is
                                    // left-aligned after trimming a prefix ended by ":" or "}".
                                    // For example, "A:Cash" shows "Cash" and "7}North" shows
                                    // "North".
                                    if (resultA)
                                    {
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                    else if (oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") >= 0)
                                    {
                                        // A value whose first ":" sits at index 14 or 15 is
                                        // written whole. Any other colon position drops everything
                                        // up to and including that colon.
                                        if (oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 15)
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[n].Rows[i][j].ToString().IndexOf("}") >= 0)
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                }
                            }
                        }
                        // isSrno without headers writes every column except one named
                        // "GRANDTOTAL", all right-aligned, and stops the row at a marker value as
                        // described for ex.
                        if (isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            string lastColumn = oDS.Tables[n].Rows[i][j].ToString();
                            if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
                            {
                                ex = true;
                            }
                            else
                            {
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                            }
                        }
                        // Without isSrno but with headers, each column except "SL" is written
                        // unchanged and right-aligned. No trimming or total styling applies.
                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL")
                            {
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                            }
                        }
                        // Without isSrno and without headers, both "SL" and "GRANDTOTAL" columns
                        // are dropped, and the row is cut at the first marker value.
                        if (!isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL" && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            string lastColumn = oDS.Tables[n].Rows[i][j].ToString();
                            if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
                            {
                                ex = true;
                            }
                            else
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                        }
                    }
                }
                sb.Append("</tr>");


            }
         
            // Switches to the second table. colspan now follows table 1's width for the spacer
            // rows below.
            n = 1;
            colspan = oDS.Tables[n].Columns.Count;
            if (isColumnHeader)
            {
                // Three empty excelTD rows separate the two grids before the second bordered table
                // and its header row open.
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTD.ToString() + ">");
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTD.ToString() + ">");
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTD.ToString() + ">");
                sb.Append("</TD></tr></table>");
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");


                sb.Append("<tr style=" + excelHeader.ToString() + ">");


                // Header cells for table 1 follow exactly the same "~", ":" and "}" rules as those
                // for table 0.
                for (int j = 0; j <= oDS.Tables[n].Columns.Count - 1; j++)
                {
                    String gs = oDS.Tables[n].Columns[j].ColumnName.ToString();
                    int icode = 0;
                    TestMailImport tMail = new TestMailImport();
                    string Catcols = colGroup;

                    if (!gs.Contains("-") || !gs.Contains("-"))
                    {
                        if (Catcols != null)
                        {

                            if (Catcols.Contains("BRAND") || Catcols.Contains("BRANDALIAS") || Catcols.Contains("ITEMALIAS") || Catcols.Contains("ITEM"))
                            {
                                if (gs.Contains("~"))
                                {
                                    icode = gs.IndexOf("~");
                                    string val = gs.Substring(icode + 1);
                                    gs = val;
                                }
                            }
                        }
                    }

                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            string s = gs;
                            if (s.IndexOf(":") >= 0)
                            {
                                if (s.IndexOf("}") >= 0)
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.Substring(s.IndexOf("}") + 1)) + " </td>");
                                }
                                else
                                {
                                    sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.Substring(s.IndexOf(":") + 1)) + " </td>");
                                }
                            }
                            else
                            {
                                sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(s.ToString()) + " </td>");
                            }
                        }
                    }
                    if (!isSrno)
                    {
                        if (isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL")
                        {
                            sb.Append("<td style=" + excelTD.ToString() + "> " + HttpUtility.HtmlEncode(gs) + " </td>");
                        }
                    }
                }
                sb.Append("</tr>");
            }

            //Write Data into Excel
            for (int i = 0; i <= oDS.Tables[n].Rows.Count - 1; i++)
            {

                // ex restarts for each row, so a marker value truncates only its own row.
                bool ex = false;
                // Rows of the second table take excelTD as the row style instead of the fixed
                // white 8pt style used for table 0.
                sb.Append("<tr  style=" + excelTD.ToString() + ">");

                for (int j = 0; j <= oDS.Tables[n].Columns.Count - 1; j++)
                {
                    if (!ex)
                    {
                        bool resultA = IsNumeric(oDS.Tables[n].Rows[i][j].ToString());
                        string firstColumn = oDS.Tables[n].Rows[i][1].ToString();
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                if (firstColumn == "SUBTOTAL" || firstColumn == "GRANDTOTAL")
                                {
                                    if (resultA)
                                    {
                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                }
                                else
                                {
                                    if (resultA)
                                    {
                                        // In this half, numeric cells carry no explicit alignment
                                        // and rely on the row style.
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                    else if (oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") >= 0)
                                    {
                                        if (oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 15)
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[n].Rows[i][j].ToString().IndexOf("}") >= 0)
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                    }
                                }
                            }
                        }
                        // Same truncation rule as for table 0: the "GRANDTOTAL" column is skipped,
                        // and a marker value ends the row.
                        if (isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            string lastColumn = oDS.Tables[n].Rows[i][j].ToString();
                            if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
                            {
                                ex = true;
                            }
                            else
                            {
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL")
                            {
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                            }
                        }
                        if (!isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL" && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            string lastColumn = oDS.Tables[n].Rows[i][j].ToString();
                            if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
                            {
                                ex = true;
                            }
                            else
                                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                        }
                    }
                }
                sb.Append("</tr>");


            }
            // One closing tag ends the second grid. The outer table opened at the start gets no
            // closing tag of its own.
            sb.Append("</table>");
            
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {          
            // Only an OdbcException is caught. The log entry carries the full exception text, and
            // execution continues to the return with whatever markup was already appended.
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        // sb is assigned before anything inside the try can fail, so this returns the markup built
        // so far, including after a logged exception.
        return sb.ToString();
    }
    #endregion

    #region "Export Master Excel Function"

    /// <summary>
    /// Returns the markup for every table in oDS. A company line opens the output, and each table
    /// is preceded by its own title, timestamp, Control, WC and Criteria rows when isColumnHeader
    /// is set. Unlike Export_Detail_Excel, header names here are decoded by repeatedly removing
    /// ":{...}" segments, and total rows adjust excelTotal per cell.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Must run before the style fields are read. Because it sits outside the try, its errors
        // are not caught here.
        fetchExcelCss();

        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
		
        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            sb = new StringBuilder();

			// For an empty set nothing is appended, and the method returns an empty string because
			// sb already exists.
			if (oDS.Tables.Count > 0)
			{
				HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

				// The company cell's width comes from table 0, even when later tables have a
				// different number of columns.
				sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + 
					"> Company Name:-" + HttpUtility.HtmlEncode(CName));

				// Each table is rendered in turn, and colspan follows the current table so its
				// title rows span its own grid.
				for (int n = 0; n < oDS.Tables.Count; n++)
				{
					int colspan = oDS.Tables[n].Columns.Count;
					if (isColumnHeader)
					{
						// This block repeats for each table, so with headers on, every table gets
						// its own title rows and is closed before its bordered grid opens.
						sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
						sb.Append("</TD></tr>");
                        // The timestamp uses the server's local clock and the current culture's
                        // default format at the moment the markup is built.
                        sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                        sb.Append("</TD></tr></table>");
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                            colspan = oDS.Tables[n].Columns.Count;
						sb.Append("<tr style=" + excelHeader.ToString() + ">");

						//Write Header Part
						for (int x = 0; x <= oDS.Tables[n].Columns.Count - 1; x++)
						{
							String gs = oDS.Tables[n].Columns[x].ColumnName.ToString();
							int icode = 0;
							TestMailImport tMail = new TestMailImport();
							string Catcols = colGroup;

							// Same rule as the detail export: a name without "-" loses its text up
							// to the first "~" when colGroup contains "BRAND" or "ITEM".
							if (!gs.Contains("-") || !gs.Contains("-"))
							{
								if (Catcols != null)
								{
									if (Catcols.Contains("BRAND") || Catcols.Contains("BRANDALIAS") || Catcols.Contains("ITEMALIAS") || Catcols.Contains("ITEM"))
									{
										if (gs.Contains("~"))
										{
											icode = gs.IndexOf("~");
											string val = gs.Substring(icode + 1);
											gs = val;
										}
									}
								}
							}
							if (isSrno)
							{
								if (isColumnHeader)
								{
                                    // Decodes grouped names when isSrno and isColumnHeader are
                                    // both on. Header cells here are unstyled and rely on the
                                    // excelHeader row style.
                                    string colscount = gs;

                                    int start = 0;
                                    if (colscount.IndexOf(":{") >= 0)
                                    {
                                        string resultString = "";
                                        // Each pass takes the text from the first ":{" to the
                                        // first "}", replaces every copy of it with "-", and drops
                                        // a leading "-". For example, "A:{x}B:{y}C" becomes
                                        // "A-B:{y}C" and then "A-B-C", and ":{1}Sales" becomes
                                        // "-Sales" and then "Sales".
                                        while (colscount.IndexOf(":{") >= 0)
                                        {
                                            icode = colscount.IndexOf("}");
                                            start = colscount.IndexOf(":{");
                                            // The length is the index of "}" plus one minus the
                                            // start. If no "}" follows the ":{", the length is
                                            // negative and Substring throws.
                                            resultString = colscount.Substring(start, icode + 1 - start);
                                            colscount = colscount.Replace(resultString, "-");
                                            if (colscount.IndexOf("-") == 0)
                                            {
                                                icode = colscount.IndexOf("-");
                                                resultString = colscount.Substring(icode + 1);
                                                colscount = resultString;
                                            }
                                        }
                                        // The single character taken is always ":", and Replace
                                        // removes every ":" at once, so this loop ends after one
                                        // pass.
                                        while (colscount.IndexOf(":") >= 0)
                                        {
                                            resultString = colscount.Substring(colscount.IndexOf(":"), 1);
                                            resultString = colscount.Replace(resultString, "");
                                            colscount = resultString;
                                        }

                                        sb.Append("<td> " + HttpUtility.HtmlEncode(colscount) + " </td>");
                                    }
                                    else if (colscount.ToString().Contains("}"))
                                    {
                                        // Keeps the text from the first "}" onward and then
                                        // removes all braces. For example, "{12}Qty" becomes
                                        // "}Qty" and then "Qty".
                                        string resultString1 = colscount.Substring(colscount.IndexOf('}'), colscount.Length- colscount.IndexOf('}'));
                                        sb.Append("<td> " + HttpUtility.HtmlEncode(resultString1.ToString().Replace("}", "").Replace("{", "")) + " </td>");

                                    }                                   
                                    else
                                    {
                                        sb.Append("<td> " + HttpUtility.HtmlEncode(colscount.ToString()) + " </td>");

                                    }
								}
							}
							// Without isSrno, the header shows every column except the one named
							// "SL", using the "~"-adjusted name only.
							if (!isSrno)
							{
								if (isColumnHeader && oDS.Tables[n].Columns[x].ColumnName != "SL")
								{
                                    sb.Append("<td> " + HttpUtility.HtmlEncode(gs) + " </td>");

								}
							}
						}
						sb.Append("</tr>");
					}

					//Write Data into Excel
					for (int i = 0; i <= oDS.Tables[n].Rows.Count - 1; i++)
					{
						// Reset for each row. Once set by a marker value, the rest of the row's
						// cells are skipped.
						bool ex = false;
						sb.Append("<tr>");
						for (int j = 0; j <= oDS.Tables[n].Columns.Count - 1; j++)
						{
							if (!ex)
							{
                                   // IsNumeric picks between the numeric branches, which check for
                                   // a ".", and the text-trimming branches.
                                   bool resultA = IsNumeric(oDS.Tables[n].Rows[i][j].ToString());
                                string firstColumn = "";
                                // Only a report title containing "SALES SUMMARY" looks up a
                                // subtotal column. For any other title, firstColumn stays "" and
                                // only a cell's own value can mark a total.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string sale = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (sale == null || sale == "")
                                    {
                                        firstColumn = "";
                                    }
                                    else
                                    {                                    
                                         // The session value is used as a column name. The row's
                                         // value in that column decides whether the whole row is a
                                         // subtotal row, so the name must exist in every table
                                         // rendered.
                                         firstColumn = oDS.Tables[n].Rows[i][sale].ToString();
                                    }
                                }
                                // Despite its name, this holds the current cell's value. It is
                                // compared against the total and marker words below.
                                string lastColumn = oDS.Tables[n].Rows[i][j].ToString();                                
								if (isSrno)
								{
									if (isColumnHeader)
									{
										// A row is treated as a total when the named subtotal
										// column says "SUBTOTAL". Otherwise only the individual
										// cell whose value is "SUBTOTAL" or "GRANDTOTAL" is styled
										// as one.
										if (firstColumn == "SUBTOTAL" || lastColumn == "SUBTOTAL" || lastColumn == "GRANDTOTAL")
										{
											if (resultA)
											{
													if(oDS.Tables[n].Rows[i][j].ToString().Contains("."))
													{
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
													}
													else
													{
                                                        // A whole number gets excelTotal with the
                                                        // "mso-number-format:0\.00;" text removed, so Excel
                                                        // does not show it with two decimals. If that exact
                                                        // text is absent, the style is unchanged.
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
													}
											}
											else
											{
                                                // Text in a total row swaps every occurrence of
                                                // "right" in excelTotal for "left", which
                                                // left-aligns the label while keeping the rest of
                                                // the style.
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
											}
										}
										else
										{
											// Ordinary numeric cells are written unchanged and
											// unstyled, whether or not they contain a ".".
											if (resultA)
											{
													if(oDS.Tables[n].Rows[i][j].ToString().Contains("."))
													{
                                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
													}
													else
													{
                                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
													}
											}
											else if(oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") >= 0)
											{
                                                    // A first ":" at index 14 or 15 keeps the value
                                                    // whole, as in the detail export.
                                                    if(oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") != 15)
                                                    {
                                                        // Values with a ":" but no ":{" are kept whole.
                                                        // Values with ":{" lose only the text up to the
                                                        // first ":", so "X:{3}Name" shows "{3}Name".
                                                        if (!oDS.Tables[n].Rows[i][j].ToString().Contains(":{"))
                                                        {
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                                        }
                                                        else
                                                        {
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf(":") + 1)) + "</td>");
                                                        }
                                                    }
                                                else
                                                {
                                                      sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
                                                  }
											}
											else if (oDS.Tables[n].Rows[i][j].ToString().StartsWith("}"))
											{
                                                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString().Substring(oDS.Tables[n].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
											}
											else
											{
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
											}
										}
									}
								}
								// isSrno without headers writes unstyled cells, skips a
								// "GRANDTOTAL" column, and stops the row at "GRANDTOTAL" or
								// "AVAILABILITY".
								if (isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
								{
									if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
									{
										ex = true;
									}
									else
									{
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
									}
								}
								// Without isSrno but with headers, every column except "SL" is
								// copied unchanged.
								if (!isSrno)
								{
									if (isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL")
									{
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
									}
								}
								// Without isSrno and without headers, "SL" and "GRANDTOTAL"
								// columns are dropped, and the row is cut at a marker value.
								if (!isSrno && !isColumnHeader && oDS.Tables[n].Columns[j].ColumnName != "SL" && oDS.Tables[n].Columns[j].ColumnName != "GRANDTOTAL")
								{
									if (lastColumn == "GRANDTOTAL" || lastColumn == "AVAILABILITY")
									{
										ex = true;
									}
									else
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[n].Rows[i][j].ToString()) + "</td>");
								}
							}
						}
						// The row is closed even when ex cut it short, so truncated rows simply
						// have fewer cells.
						sb.Append("</tr>");
					}
				}
				// A single closing tag follows the last table's grid, whatever the number of
				// tables.
				sb.Append("</table>");
				HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
			}
        }
        catch (OdbcException ex)
        {          
            // Only an OdbcException is logged here. Any other error, such as a missing subtotal
            // column or a malformed ":{" name, leaves the method.
            WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        // Returns the accumulated markup, which is empty for a set with no tables and partial
        // after a logged exception.
        return sb.ToString();
    }
    #endregion
}
