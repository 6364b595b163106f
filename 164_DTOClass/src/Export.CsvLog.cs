/*
 * Turns DataSet and DataTable report data into files and strings. One path drives a hidden Excel
 * instance through COM to fill a worksheet and save it as HTML, XLS, text or CSV. Two others build
 * CSV text and an HTML table string directly. All three lay out columns by a header flag and a
 * serial-number flag: SL and GRANDTOTAL columns are dropped in some modes, and the two string
 * builders also stop a row at a GRANDTOTAL or AVAILABILITY cell. Progress is recorded in the
 * session keys ErrorLocation and ErrorPosition, which WriteToLog reads so a logged failure shows
 * the last step reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Web.UI;
using CLImport;
using System.Data.Odbc;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Data.Sql;
using System.Data.SqlClient;

/// <summary>
/// Generate Excel File
/// </summary>
public partial class Export
{
    #region--Excel Function--

    /// <summary>
    /// Fills the first worksheet of a new hidden Excel workbook from source.Tables[0] and saves it
    /// under rptPath + fileName. The format value chooses the extension: "1" HTML, "2" XLS, "3" tab
    /// text, "4" CSV. FullFilePath and OnlyFileName end up holding the saved name, so callers can
    /// read them afterwards. Errors are logged and swallowed, so a caller gets no exception; the
    /// layout depends on the SrNo and HeaderColumn flags handled in the branches below.
    /// </summary>
    public void excel(DataSet source, string fileName, string title, string title1, string format, bool HeaderColumn, bool SrNo)
    {
        // Base path without extension; the format switch appends the extension later, so until
        // then these fields hold a name with no extension.
        this.FullFilePath = rptPath + fileName;
        this.OnlyFileName = fileName;
        // Breadcrumbs read by WriteToLog; each step below overwrites ErrorPosition so a logged
        // failure names the last step reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Excel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Excel Variable Declaration";

        Excel.Application excel = null;
        Excel.Workbook excelworkBook = null;
        Excel.Worksheet excelSheet = null;
        Excel.Range excelCellrange = null;
        // Holds the Excel process started for this call, found by comparing process lists, so the
        // finally block can kill it after Quit.
        System.Diagnostics.Process sPr = null;
        try
        {
            int i;
            int j;
            int k;
            int z = 1;
            string p;
            //To use Excel ------
            //Get Current Excel Process Running In local System
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Running Process";
            // Snapshot taken before the COM object is created; any Excel process not in this list
            // afterwards is taken to be the one this call started.
            System.Diagnostics.Process[] excelProcsOld = System.Diagnostics.Process.GetProcessesByName("Excel");
            //before open excel
            //create a new Instance of Excel
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Object";
            excel = new Excel.ApplicationClass();
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating Our Excel Object";
            System.Diagnostics.Process[] excelProcsNew = System.Diagnostics.Process.GetProcessesByName("Excel");
            bool tempOld = false;
            HttpContext.Current.Session["ErrorPosition"] = "Before For Loop";
            // The first process in the new list whose id is absent from the old list is kept; if
            // every id is already known, sPr stays null and nothing is killed later.
            foreach (System.Diagnostics.Process pNew in excelProcsNew)
            {
                tempOld = false;
                // get the new (or current) EXCEL process only first time
                foreach (System.Diagnostics.Process pOld in excelProcsOld)
                {
                    // The two GetProcessesByName calls give separate Process instances, so they
                    // are matched by process id.
                    if (pNew.Id == pOld.Id) // if current exists in older processes.
                    {
                        tempOld = true;   // igbore ...
                    }
                }
                // if its not Older, its new or current
                // only first time ..
                if (!tempOld)
                {
                    sPr = pNew;
                    break; // we got our new or current
                }
            }
            //make EXCEL Visible : FALSE to stop excel from displaying what we are doing with it
            //we want to hide our work and only dispaly it when its done.
            excel.Visible = false;
            //open Excel Application
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding WorkBook";

            // Missing.Value asks Excel for a default new workbook; its active sheet receives all
            // output.
            excelworkBook = excel.Workbooks.Add(System.Reflection.Missing.Value);
            excelSheet = (Excel.Worksheet)excelworkBook.ActiveSheet;

            HttpContext.Current.Session["ErrorPosition"] = "Before Counting Table Column";

            int colCount = source.Tables[0].Columns.Count;

            // With zero rows no cells are written, but the workbook is still autofitted and saved,
            // giving an empty file.
            if (source.Tables[0].Rows.Count > 0)
            {
                // SrNo with HeaderColumn writes two bold titles in merged A1:D1 and A3:D3, column
                // names on row 5, and every column of every row from row 6 down, including SL and
                // GRANDTOTAL.
                if (SrNo)
                {
                    if (HeaderColumn)
                    {
                        //title 1 

                        excelSheet.Cells[1, 1] = title;
                        excelCellrange = excelSheet.Range["A1", "D1"];
                        excelCellrange.EntireRow.Justify();
                        excelCellrange.MergeCells = true;
                        excelCellrange.Cells.Font.Bold = true;
                        //title 2 

                        excelSheet.Cells[3, 1] = title1;
                        excelCellrange = excelSheet.Range["A3", "D3"];
                        excelCellrange.EntireRow.Justify();
                        excelCellrange.MergeCells = true;
                        excelCellrange.Cells.Font.Bold = true;

                        HttpContext.Current.Session["ErrorPosition"] = "Before Create Column For Loop";
                        //add columns
                        for (i = 0; i <= source.Tables[0].Columns.Count - 1; i++)
                        {
                            // Sheet cells are 1-based, so DataTable column i goes to sheet column
                            // i + 1.
                            excelSheet.Cells[5, i + 1] = source.Tables[0].Columns[i].ColumnName;
                        }
                        j = 6;
                        //add Data.
                        HttpContext.Current.Session["ErrorPosition"] = "Before Fill Data For Loop";
                        for (i = 0; i < source.Tables[0].Rows.Count; i++)
                        {
                            for (k = 0; k < source.Tables[0].Columns.Count; k++)
                            {
                                excelSheet.Cells[j, k + 1] = source.Tables[0].Rows[i][k].ToString();
                            }
                            j++;
                        }
                    }
                }
                // SrNo without headers writes data from row 1 and leaves GRANDTOTAL columns blank,
                // but the other cells keep their original column positions, so a skipped column
                // leaves an empty sheet column.
                if (SrNo && !HeaderColumn)
                {
                    z = 1;
                    //add Data.
                    HttpContext.Current.Session["ErrorPosition"] = "Before Fill Data For Loop";
                    // The bound Rows.Count - 1 stops one short, so the last DataTable row is not
                    // written; with 10 rows, rows 0 to 8 land on sheet rows 1 to 9.
                    for (i = 0; i < source.Tables[0].Rows.Count - 1; i++)
                    {
                        for (k = 0; k < source.Tables[0].Columns.Count; k++)
                        {
                            p = source.Tables[0].Columns[k].ColumnName.ToString();
                            if (p != "GRANDTOTAL")
                            {
                                excelSheet.Cells[z, k + 1] = source.Tables[0].Rows[i][k].ToString();
                            }
                        }
                        z++;
                    }
                }
                // Without SrNo and with headers, column names go on row 1 and data starts on row
                // 2; SL columns are removed and the remaining cells are packed leftward by the
                // counter s.
                if (!SrNo)
                {
                    if (HeaderColumn)
                    {
                        z = 2;
                        int s = 0;
                        //add columns
                        for (i = 0; i <= source.Tables[0].Columns.Count - 1; i++)
                        {
                            p = source.Tables[0].Columns[i].ColumnName.ToString();
                            if (p != "SL")
                            {
                                // s counts only written columns, so with columns SL, NAME, QTY the
                                // names land in A and B instead of B and C.
                                s = s + 1;
                                excelSheet.Cells[1, s] = source.Tables[0].Columns[i].ColumnName;
                            }
                        }
                        s = 0;

                        //add Data.
                        HttpContext.Current.Session["ErrorPosition"] = "Before Fill Data For Loop";
                        for (i = 0; i < source.Tables[0].Rows.Count; i++)
                        {
                            for (k = 0; k < source.Tables[0].Columns.Count; k++)
                            {
                                p = source.Tables[0].Columns[k].ColumnName.ToString();
                                if (p != "SL")
                                {
                                    s = s + 1;
                                    excelSheet.Cells[z, s] = source.Tables[0].Rows[i][k].ToString();
                                }
                            }
                            s = 0;
                            z++;
                        }
                    }
                }
                // With neither flag the layout packs cells as above but drops both SL and
                // GRANDTOTAL columns, and, as in the SrNo-only branch, the last row is left out.
                if (SrNo == false && HeaderColumn == false)
                {
                    z = 1;
                    //add Data.
                    HttpContext.Current.Session["ErrorPosition"] = "Before Fill Data For Loop";
                    int s = 0;
                    for (i = 0; i < source.Tables[0].Rows.Count - 1; i++)
                    {
                        for (k = 0; k < source.Tables[0].Columns.Count; k++)
                        {
                            p = source.Tables[0].Columns[k].ColumnName.ToString();
                            if (p != "SL" && p != "GRANDTOTAL")
                            {
                                s = s + 1;
                                excelSheet.Cells[z, s] = source.Tables[0].Rows[i][k].ToString();
                            }
                        }
                        s = 0;
                        z++;
                    }
                }

            }
            // A1 to IV1 spans all 256 columns of the classic sheet, so AutoFit sizes every column
            // that could hold data.
            excelCellrange = excelSheet.Range["A1", "IV1"];

            excelCellrange.EntireColumn.AutoFit();
            excel.Visible = false;
            excel.UserControl = false;
            //check format
            HttpContext.Current.Session["ErrorPosition"] = "Before Switch Case";
            // Any other format value matches no case, so nothing is saved here and FullFilePath
            // keeps no extension when the workbook is closed.
            switch (format)
            {
                case "1":
                    this.FullFilePath = this.FullFilePath + ".html";
                    this.OnlyFileName = this.OnlyFileName + ".html";
                    HttpContext.Current.Session["ErrorPosition"] = "Before Html File Save";
                    // xlExclusive with the other arguments missing uses Excel defaults for
                    // passwords and conflict handling.
                    excelworkBook.SaveAs(FullFilePath, Excel.XlFileFormat.xlHtml,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing);
                    break;
                case "2":

                    this.FullFilePath = this.FullFilePath + ".xls";
                    this.OnlyFileName = this.OnlyFileName + ".xls";
                    HttpContext.Current.Session["ErrorPosition"] = "Before Excel File Save";
                    excelworkBook.SaveAs(FullFilePath, Excel.XlFileFormat.xlWorkbookNormal,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing);
                    break;
                case "3":
                    this.FullFilePath = this.FullFilePath + ".txt";
                    this.OnlyFileName = this.OnlyFileName + ".txt";
                    HttpContext.Current.Session["ErrorPosition"] = "Before Txt File Save";
                    excelworkBook.SaveAs(FullFilePath, Excel.XlFileFormat.xlTextWindows,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing);
                    // Marks the workbook as saved so the Close in the finally block finds no
                    // pending changes after the text export.
                    excelworkBook.Saved = true;
                    break;
                case "4":
                    this.FullFilePath = this.FullFilePath + ".csv";
                    this.OnlyFileName = this.OnlyFileName + ".csv";
                    HttpContext.Current.Session["ErrorPosition"] = "Before CSV File Save";
                    excelworkBook.SaveAs(FullFilePath, Excel.XlFileFormat.xlCSVWindows,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing);
                    excelworkBook.Saved = true;
                    break;
            }

        }


        catch (Exception ex)
        {

            string ss = ex.Message;
            // The message is logged with the session breadcrumbs and the exception is not
            // rethrown.
            WriteToLog("Export Class, Excel Function ", ex.Message);
        }
        finally
        {
            // Runs on success and failure alike; the null checks cover failures that happen before
            // the workbook or application existed.
            HttpContext.Current.Session["ErrorPosition"] = "Before WorkBook Close";
            if (excelworkBook != null)
                excelworkBook.Close(true, FullFilePath, System.Reflection.Missing.Value);

            HttpContext.Current.Session["ErrorPosition"] = "Before Excel Application Close";
            if (excel != null)
            {
                // All workbooks are closed and the application told to quit before its COM
                // references are released.
                excel.Workbooks.Close();
                HttpContext.Current.Session["ErrorPosition"] = "Before Excel Application Quit";
                excel.Quit();
            }

            HttpContext.Current.Session["ErrorPosition"] = "Before Releasing COM Object";
            // Each wrapper is released so the runtime drops its reference to the Excel COM object;
            // the range, sheet and workbook are separate references from the application.
            if (excelCellrange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(excelCellrange);
            if (excel != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
            if (excelSheet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(excelSheet);
            if (excelworkBook != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(excelworkBook);

            HttpContext.Current.Session["ErrorPosition"] = "Before Current Process Kill";
            // Kills the process found at the start in case it is still running after Quit and the
            // releases.
            if (sPr != null)
                sPr.Kill();
            HttpContext.Current.Session["ErrorPosition"] = "After Current Process Kill";


            // Clearing the locals drops the last managed references to the released wrappers.
            excelCellrange = null;
            excel = null;
            excelSheet = null;
            excelworkBook = null;

            HttpContext.Current.Session["ErrorPosition"] = "--> After Nulling All Variable";
        }
    }

    /// <summary>
    /// Builds CSV text for a DataTable and returns it rather than writing a file. With
    /// isColumnHeader, title lines are shifted right by a third of the column count and followed by
    /// a header row. Data rows follow, with commas inside values replaced by spaces so each value
    /// stays one field. Only OdbcException is caught here, so other failures reach the caller.
    /// </summary>
    public string Export_to_CSV(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataTable dt, bool isColumnHeader, bool isSrno)
    {

        StringBuilder sb = null;
        CName = "";
        try
        {
            sb = new StringBuilder();
            int j = dt.Columns.Count;

            if (isColumnHeader)
            {
                // Integer division: 7 columns gives t = 2, so each title line starts with two
                // commas and lands in the third cell.
                int t = Convert.ToInt32(j / 3);
                string s = "";
                for (int i = 0; i < t; i++)
                {
                    s = s + ",";
                }
                sb.Append(s + ReportTitle);
                sb.Append("\n");
                // Control, WC and Criteria each add a line only when non-empty, using the same
                // left padding as the title.
                if (string.IsNullOrEmpty(Control) == false)
                {
                    sb.Append(s + Control);
                    sb.Append("\n");
                }
                if (string.IsNullOrEmpty(WC) == false)
                {
                    sb.Append(s + WC);
                    sb.Append("\n");
                }

                if (string.IsNullOrEmpty(Criteria) == false)
                {
                    sb.Append(s + Criteria);
                    sb.Append("\n");
                }

                // With isSrno every column name is written; without it, SL is left out of the
                // header row.
                for (int i = 0; i <= dt.Columns.Count - 1; i++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            sb.Append(dt.Columns[i].ToString());
                            sb.Append(",");
                        }
                    }
                    if (isSrno == false)
                    {
                        if (isColumnHeader && dt.Columns[i].ColumnName != "SL")
                        {
                            sb.Append(dt.Columns[i].ToString());
                            sb.Append(",");
                        }
                    }
                }
                // Removes the trailing comma after the last column name. Header lines end with \n
                // while data rows end with \r\n.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("\n");
            }

            // Append the data .. Trim by a , ..
            for (int i = 0; i <= dt.Rows.Count - 1; i++)
            {
                // Set once a cell's text is GRANDTOTAL or AVAILABILITY; the remaining cells of
                // that row are then skipped, but cells already appended stay.
                bool isRightfalse = false;
                for (int k = 0; k <= dt.Columns.Count - 1; k++)
                {
                    if (isRightfalse == false)
                    {
                        // isSrno with headers writes every cell, so the header row above lines up
                        // one to one with the data.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                sb.Append(dt.Rows[i][k].ToString().Replace(",", " "));
                                sb.Append(",");

                            }

                        }
                        // In the two modes without headers, a GRANDTOTAL column is skipped and a
                        // row is cut at the first GRANDTOTAL or AVAILABILITY cell; for cells A,
                        // GRANDTOTAL, 5 only A is kept.
                        if (isSrno && isColumnHeader == false && dt.Columns[k].ColumnName != "GRANDTOTAL")
                        {
                            string cellText = dt.Rows[i][k].ToString();
                            if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                            {
                                isRightfalse = true;
                            }
                            else
                            {
                                sb.Append(dt.Rows[i][k].ToString().Replace(",", " "));
                                sb.Append(",");
                            }


                        }
                        // Without isSrno but with headers, SL cells are dropped to match the
                        // header row, and no row is cut short.
                        if (isSrno == false)
                        {
                            if (isColumnHeader && dt.Columns[k].ColumnName != "SL")
                            {
                                sb.Append(dt.Rows[i][k].ToString().Replace(",", " "));
                                sb.Append(",");
                            }
                        }
                        // Here the cell text is compared after commas are replaced; the two marker
                        // words contain no commas, so the outcome is the same.
                        if (isSrno == false && isColumnHeader == false && dt.Columns[k].ColumnName != "SL" && dt.Columns[k].ColumnName != "GRANDTOTAL")
                        {
                            string cellText = dt.Rows[i][k].ToString().Replace(",", " ");
                            if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                            {
                                isRightfalse = true;
                            }
                            else
                            {
                                sb.Append(dt.Rows[i][k].ToString().Replace(",", " "));
                                sb.Append(",");
                            }

                        }

                    }

                }
                // Removes the comma after the last written cell before ending the row; if a row
                // wrote no cell, the character removed is the last one of the preceding text.
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append("\r\n");
                }

            }


        }
        catch (OdbcException ex)
        {
            WriteToLog("Inside createTextFile()", ex.ToString());
        }
        // Returns whatever was built so far, including after a logged OdbcException.
        return sb.ToString();
    }

    /// <summary>
    /// Appends one entry to the file at logFilePath + logFile: a separator, the current time, then
    /// the text entry. That entry is ErrorLocation ### ErrorPosition ### FunctionName ### message
    /// when both session keys hold text, or FunctionName ### message otherwise. Any failure while
    /// logging, including a missing session, is swallowed so logging never throws to the caller.
    /// </summary>
    public void WriteToLog(string FunctionName, string message)
    {
        string tempErrorLocation = string.Empty;
        string tempErrorPosition = string.Empty;
        try
        {
            if (HttpContext.Current.Session["ErrorLocation"] != null)
            {
                tempErrorLocation = Convert.ToString(HttpContext.Current.Session["ErrorLocation"]);
            }
            if (HttpContext.Current.Session["ErrorPosition"] != null)
            {
                tempErrorPosition = Convert.ToString(HttpContext.Current.Session["ErrorPosition"]);
            }

            // Creates an empty file first; the append-mode StreamWriter below then adds to it.
            if (!File.Exists(logFilePath + logFile))
            {
                using (FileStream fs0 = File.Create(logFilePath + logFile))
                {
                    fs0.Close();
                }
            }
            TextWriter tw = new StreamWriter(logFilePath + logFile, true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(DateTime.Now);

            // Example: location "Export Class, Excel Function" and position "Before Adding
            // WorkBook" give one line joining those two, the function name and the message with "
            // ### ".
            if (!string.IsNullOrEmpty(tempErrorLocation) && !string.IsNullOrEmpty(tempErrorPosition))
            {
                tw.WriteLine((tempErrorLocation + " ### " + tempErrorPosition + " ### " + FunctionName + " ### " + message));
            }
            else
            {
                tw.WriteLine((FunctionName + " ### " + message));
            }
            tw.Close();
        }
        catch (Exception ex)
        {
            string ss = ex.Message;
        }

    }



    /// <summary>
    /// Accepts anything that parses as int or, failing that, as double under the current culture:
    /// "12" and "3.5" return true, "" and "abc" return false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        int value;
        bool isNumeric;
        isNumeric = int.TryParse(NDays, out value);
        if (!isNumeric)
        {
            double value1;
            isNumeric = double.TryParse(NDays, out value1);
        }
        return isNumeric;
    }

    /// <summary>
    /// Appends one line to ReportLog.csv under logFilePath. On first use the file is created with
    /// an 11-column header, so message is expected to be a comma-separated line in that column
    /// order. Failures are swallowed.
    /// </summary>
    public void WriteToReportLog(String message)
    {
        try
        {
            TextWriter tw = null;
            // The header is written only when the file is absent, so an existing log is not given
            // a second header.
            if (!File.Exists(logFilePath + "ReportLog.csv"))
            {
                using (FileStream fs0 = File.Create(logFilePath + "ReportLog.csv"))
                {
                    fs0.Close();
                    tw = new StreamWriter(logFilePath + "ReportLog.csv", true);
                    tw.WriteLine("Report Name,User,Date Created,Row, Column,Date Period, Criteria, StartTime, EndTime,Binding Time, Execution Time");
                    tw.Close();
                }
            }
            // Every call, including the first, appends the message after any header.
            tw = new StreamWriter(logFilePath + "ReportLog.csv", true);
            tw.WriteLine(message);
            tw.Close();
        }
        catch (Exception ex)
        {
            string t = ex.Message;
        }

    }

    /// <summary>
    /// Returns an HTML table string, meant to be opened as a spreadsheet, covering every table in
    /// oDS from the last to the first. A title cell spans the first table's column count. With
    /// isColumnHeader each table gets Control, WC and Criteria rows, a group row for AVAL columns
    /// and a row of readable column labels, then one row per data row. Column names holding "~" may
    /// be renamed in oDS itself, so the caller's DataSet is changed. Only OdbcException is caught.
    /// </summary>
    public string Export_Master_ExcelAvailability(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Called before any of the style fields excelMainHeader, excelTitle, excelHeader and
        // excelTD are read below.
        fetchExcelCss();
        StringBuilder sb = null;
        // Month abbreviations fill slots 1 to 12 from April to March; slot 0 stays null.
        string[] monthname = new string[13];
        monthname[1] = "APR";
        monthname[2] = "MAY";
        monthname[3] = "JUN";
        monthname[4] = "JUL";
        monthname[5] = "AUG";
        monthname[6] = "SEP";
        monthname[7] = "OCT";
        monthname[8] = "NOV";
        monthname[9] = "DEC";
        monthname[10] = "JAN";
        monthname[11] = "FEB";
        monthname[12] = "MAR";
        int q = 1;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // Two table tags are opened. The title cell is closed only inside the header branch,
            // so without isColumnHeader the data rows follow the still-open title cell.
            sb.Append("<table>");
            sb.Append("<table>" + "<tr>" + "<TD colspan=" + oDS.Tables[0].Columns.Count + " " + "style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
            // Tables are visited from the highest index down, so the last table in oDS is rendered
            // first.
            for (int tableIndex = oDS.Tables.Count - 1; tableIndex > -1; tableIndex--)
            {
                int columnCols = oDS.Tables[tableIndex].Columns.Count;
                // Runs once per table, so with several tables the Control, WC and Criteria rows
                // repeat before each one.
                if (isColumnHeader)
                {
                    sb.Append("</TD>" + "</tr>");
                    sb.Append("<tr>" + "<TD colspan=" + columnCols + " " + "style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    sb.Append("</TD>" + "</tr>");
                    sb.Append("<tr>" + "<TD colspan=" + columnCols + " " + "style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    sb.Append("</TD>" + "</tr>");
                    sb.Append("<tr>" + "<TD colspan=" + columnCols + " " + "style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    sb.Append("</TD>" + "</tr>" + "</table>");

                }
                //Saving Column Header

                if (isColumnHeader)
                {
                    // A bordered table with cell spacing 0 and padding 3 holds this table's header
                    // rows and data.
                    sb.Append("<table border=" + '"' + 1 + '"' + " " + "cellspacing=" + '"' + 0 + '"' + " " + "cellpadding=" + '"' + 3 + '"' + ">");
                    sb.Append("<tr" + " " + "style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[tableIndex].Columns.Count - 1; i = i + 1)
                    {
                        String tempColName = oDS.Tables[tableIndex].Columns[i].ColumnName.ToString();
                        // An AVAL column opens a group cell spanning 4 columns. Its label is the
                        // name after the first five characters, with underscores as spaces:
                        // AVAL_APR gives APR.
                        if (tempColName.Contains("AVAL"))
                        {
                            tempColName = tempColName.Replace("_", " ");
                            sb.Append("<td align=" + '"' + "center" + '"' + ' ' + "colspan = " + '"' + '4' + '"' + "><b>" + " " + HttpUtility.HtmlEncode(tempColName.Substring(5)) + "</b></td>");
                            q = q + 1;
                        }
                        else if (!tempColName.Contains("AVG_SALE") && !tempColName.Contains("YTM_AVAILABLE") && !tempColName.Contains("YTM_AVG_SALE"))
                        {
                            // Other columns get an empty group cell, except AVG_SALE,
                            // YTM_AVAILABLE and YTM_AVG_SALE columns, which get no cell in this
                            // row.
                            sb.Append("<td align=" + '"' + "center" + '"' + "><b>" + " " + "</b></td>");
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr" + " " + "style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[tableIndex].Columns.Count - 1; i = i + 1)
                    {
                        String tempColumnName = oDS.Tables[tableIndex].Columns[i].ColumnName.ToString();
                        int index = 0;
                        TestMailImport clSpl = new TestMailImport();
                        string colGroup1 = colGroup;

                        // For names without "-", when colGroup mentions BRAND, BRANDALIAS,
                        // ITEMALIAS or ITEM, everything up to and including the first "~" is cut
                        // off: "12~COLA" becomes "COLA".
                        if (!tempColumnName.Contains("-"))
                        {
                            if (colGroup1 != null)
                            {
                                if (colGroup1.Contains("BRAND") || colGroup1.Contains("BRANDALIAS") || colGroup1.Contains("ITEMALIAS") || colGroup1.Contains("ITEM"))
                                {
                                    if (tempColumnName.Contains("~"))
                                    {

                                        index = tempColumnName.IndexOf("~");
                                        string trimmedName = tempColumnName.Substring(index + 1);
                                        tempColumnName = trimmedName;
                                        // The rename is applied to the DataTable itself, so the
                                        // data-row loop and the caller see the short name. If two
                                        // columns shorten to the same name, DataTable raises
                                        // DuplicateNameException, which the OdbcException catch
                                        // does not handle.
                                        oDS.Tables[tableIndex].Columns[i].ColumnName = trimmedName;
                                        oDS.Tables[tableIndex].AcceptChanges();

                                    }
                                }
                            }

                        }

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {

                                // k is read after any rename, so it matches tempColumnName.
                                string k = oDS.Tables[tableIndex].Columns[i].ColumnName.ToString();
                                // Names with an underscore become readable labels. The branch
                                // order matters because the tests are substring checks; for
                                // instance, YTM_AVG_SALE also contains AVG_SALE and takes that
                                // branch.
                                if (k.Contains("_") && k != "GRAND_TOTAL")
                                {

                                    if (tempColumnName.Contains("AVAL"))
                                    {
                                        // Drops the part after the last underscore, then rewrites
                                        // the prefix: AVAL_APR_1 becomes AVAL_APR and then NO OF
                                        // OUTLET PURCHASED IN APR.
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k.Substring(0, k.LastIndexOf('_')).Replace("AVAL_", "NO OF OUTLET PURCHASED IN ")) + " " + "</td>");
                                    }
                                    else if (tempColumnName.Contains("YTM_AVAILABLE"))
                                    {
                                        // YTM_AVAILABLE_APR_1 trims to YTM_AVAILABLE_APR and then
                                        // reads YTM - NO OF OUTLET PURCHASED - APR.
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k.Substring(0, k.LastIndexOf('_')).Replace("_AVAILABLE_", " - NO OF OUTLET PURCHASED - ")) + " " + "</td>");
                                    }
                                    else if (tempColumnName.Contains("AVAIL"))
                                    {
                                        // Here the whole name is kept: AVAIL_OUTLET_APR reads NO
                                        // OF OUTLET PURCHASED IN APR.
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k.Replace("AVAIL_OUTLET_", "NO OF OUTLET PURCHASED IN ")) + " " + "</td>");
                                    }
                                    else if (tempColumnName.Contains("AVG_SALE"))
                                    {
                                        // AVG_SALE_APR_1 trims to AVG_SALE_APR before the prefix
                                        // is replaced with the average purchase volume label and a
                                        // dash.
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k.Substring(0, k.LastIndexOf('_')).Replace("AVG_SALE_", "AVG PURCAHSE (VOL) - ")) + " " + "</td>");
                                    }
                                    else if (tempColumnName.Contains("AVG_PUR_"))
                                    {
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k.Replace("AVG_PUR_", "AVG PURCAHSE (VOL) ")) + " " + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k) + ' ' + "</td>");
                                    }
                                }
                                else if (k == "GRAND_TOTAL")
                                {
                                    // GRAND_TOTAL is shown as GRANDTOTAL; any name without an
                                    // underscore is shown unchanged by the next branch.
                                    sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + "GRANDTOTAL" + ' ' + "</td>");
                                }
                                else
                                {
                                    sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(k) + ' ' + "</td>");
                                }

                            }




                        }

                        if (isSrno == false)
                        {
                            // Without isSrno, header labels are the raw column names and SL is
                            // left out; the AVAL relabelling above is not applied.
                            if (isColumnHeader && oDS.Tables[tableIndex].Columns[i].ColumnName != "SL")
                            {
                                sb.Append("<td" + ' ' + "style=" + excelTD.ToString() + ">" + ' ' + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Columns[i].ColumnName.ToString()) + ' ' + "</td>");
                            }
                        }
                    }
                    sb.Append("</tr>");
                }

                // Append the data .. Trim by a , ..
                for (int i = 0; i <= oDS.Tables[tableIndex].Rows.Count - 1; i = i + 1)
                {
                    bool isRightFalse1 = false;
                    // Every data row carries the excelTD style on its tr, whatever the mode.
                    sb.Append("<tr" + " " + "style = " + excelTD.ToString() + ">");
                    for (int k = 0; k <= oDS.Tables[tableIndex].Columns.Count - 1; k = k + 1)
                    {
                        if (isRightFalse1 == false)
                        {
                            bool isNumber;
                            // This result decides alignment only in the isSrno-with-headers mode:
                            // text that does not parse as a number is left-aligned, and numbers
                            // keep the default alignment.
                            isNumber = IsNumeric(oDS.Tables[tableIndex].Rows[i][k].ToString());

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (isNumber == true)
                                    {
                                        sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][k].ToString()) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][k].ToString()) + "</td>");
                                    }

                                }

                            }


                            // The modes without headers follow the same cut rule as Export_to_CSV.
                            // GRANDTOTAL columns are skipped and a GRANDTOTAL or AVAILABILITY cell
                            // ends the row, leaving the earlier cells in place.
                            if (isSrno && isColumnHeader == false && oDS.Tables[tableIndex].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[tableIndex].Rows[i][k].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isRightFalse1 = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][k].ToString()) + "</td>");
                                }


                            }
                            if (isSrno == false)
                            {
                                // Drops SL cells so they line up with the header row written
                                // without SL.
                                if (isColumnHeader && oDS.Tables[tableIndex].Columns[k].ColumnName != "SL")
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][k].ToString()) + "</td>");
                                }
                            }
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[tableIndex].Columns[k].ColumnName != "SL" && oDS.Tables[tableIndex].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string cellText = oDS.Tables[tableIndex].Rows[i][k].ToString();
                                if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                {
                                    isRightFalse1 = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][k].ToString()) + "</td>");
                                }

                            }



                        }

                    }
                    // The row is closed even when it was cut short, so a cut row simply has fewer
                    // cells.
                    sb.Append("</tr>");



                }

            }

            // Closes the outer table opened at the start.
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // After a logged OdbcException the partial markup is returned as it stands.
        return sb.ToString();
    }


    #endregion
}
