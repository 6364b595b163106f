/*
 * Moves order and placement data between the database, through ODBC queries and stored procedures,
 * and password-protected Excel workbooks driven through Excel COM interop. CreateExcel and
 * CreatePlacementExcel build a workbook from query results, lock every cell except the input
 * cells, protect it with the XlsPassword setting, and save it in the folder named by the EXCELPATH
 * setting. ImportExcel and ImportPlacementExcel open such a workbook read-only with the same
 * password, walk the row and column layout written by the matching Create method, and post each
 * positive quantity through a stored procedure. Each method that starts Excel takes a snapshot of
 * running Excel processes before and after starting it, so it can find the new process and kill it
 * after Quit. Progress is recorded in the session keys ErrorLocation and ErrorPosition, and
 * failures go to WriteToLog; the import methods also write each failed cell to the importorderlog
 * table.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

public class CXls
{
    /// <summary>
    /// Shared by every method in the class: each logged failure goes through this instance's
    /// WriteToLog, with the method name as the first argument.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Returns the id and name of each AREA subgroup that is a leaf in areatree. If an ODBC error
    /// occurs, it is logged and the method returns null, because the named table is never created
    /// in the DataSet.
    /// </summary>
    public DataTable FillAreaList()
    {
        DataSet AsmAreaDS = new DataSet();
        OdbcConnection OdbcCon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionString"]);
        try
        {
            // The two session keys act as a trail of steps. Each risky step overwrites
            // ErrorPosition first, so after a failure the session holds the last position reached.
            HttpContext.Current.Session["ErrorLocation"] = "CXls Class, FillAreaList Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // The NOT IN subquery removes every subgroup that is the parent of another area. The
            // parentid IS NOT NULL filter keeps NULL parent ids out of the list, so they cannot
            // make NOT IN match nothing.
            string AsmAreaSQL = "select subgroupmaster.name,subgroupmaster.id from subgroupmaster where groupid='AREA' and subgroupmaster.id not in(select parentid from areatree where parentid is not null)";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter AsmAreaDA = new OdbcDataAdapter(AsmAreaSQL, OdbcCon);
            // A timeout of 0 makes ADO.NET wait for the query without any limit.
            AsmAreaDA.SelectCommand.CommandTimeout = 0;
            AsmAreaDA.Fill(AsmAreaDS, "AsmAreaList");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For AsmAreaList";
        }
        catch (OdbcException OdbcExp)
        {
            // Only OdbcException is caught here. Any other exception goes to the caller without
            // being logged.
            exp.WriteToLog("CXls Class, FillAreaList Function", OdbcExp.ToString());
        }
        finally
        {
            if (OdbcCon.State == ConnectionState.Open)
            {
                OdbcCon.Close();
            }
        }
        // The DataTableCollection indexer returns null for a missing name, so a failed Fill gives
        // null, not an empty table.
        return AsmAreaDS.Tables["AsmAreaList"];
    }

    /// <summary>
    /// Reads a workbook in the layout written by CreatePlacementExcel. Every odd row from 3 that
    /// has a state code and a state name gets an order number from pr_ImportPlacement. Each
    /// positive quantity in column G or later is then posted with pr_ImportPlacementDetails, using
    /// the code in row 1 of that column.
    /// </summary>
    public void ImportPlacementExcel(string FileName,string UserId)
    {
        HttpContext.Current.Session["ErrorLocation"] = "CXls Class, ImportPlacementExcel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Process";
        OdbcConnection OCon = null;
        try
        {
            // First of the two process snapshots. Only an Excel process that is missing from this
            // list, and present once ApplicationClass has started, is treated as the one this call
            // created.
            Process[] BeforeExcelProcess = Process.GetProcessesByName("Excel");
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Application Object";
            Excel.Application ImportExcelApp = new Excel.ApplicationClass();
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening WorkBook";
            // Workbooks.Open takes the file read-only (third argument). The configured password is
            // passed both as the open password and as the write-reservation password, the same one
            // the Create methods use to protect the file.
            Excel.Workbook ImportExcelWorkBook = ImportExcelApp.Workbooks.Open(FileName, 0, true, 5, (string)ConfigurationSettings.AppSettings["XlsPassword"], (string)ConfigurationSettings.AppSettings["XlsPassword"], true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, false,false);
            Excel.Sheets ImportExcelWorkSheet = (Excel.Sheets)ImportExcelWorkBook.Worksheets;
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
            Process[] AfterExcelProcess = Process.GetProcessesByName("Excel");
            Boolean IsInProcessList = false;
            Process ExcelProcess = null;
            // PrcBefore walks the later snapshot and PrcAfter the earlier one. The first process
            // id that is absent from the earlier snapshot is taken, and the search stops there.
            foreach (Process PrcBefore in AfterExcelProcess)
            {
                IsInProcessList = false;
                foreach (Process PrcAfter in BeforeExcelProcess)
                {
                    if (PrcBefore.Id == PrcAfter.Id)
                    {
                        IsInProcessList = true;
                    }
                }
                if (!IsInProcessList)
                {
                    ExcelProcess = PrcBefore;
                    break;
                }
            }
            // COM collections are 1-based, so the loop runs from 1 to Count inclusive.
            for (int I = 1; I <= ImportExcelWorkSheet.Count; I++)
            {
                string CodeWiseRemarks="", Remarks="";
                string StateCode = "", StateName = "", OrderNo = "", ExcelClm2 = "", ExcelClm3 = "";
                Excel.Worksheet CurrentWorkSheet = (Excel.Worksheet)ImportExcelWorkSheet.get_Item(I);
                Excel.Range ImportExcelRange = CurrentWorkSheet.UsedRange;
                // Rows 1 and 2 hold the header and the first data row written by
                // CreatePlacementExcel. The read starts at row 3, and quantities start in column 7
                // (G). Column A holds the state code, C the state name, E the remarks and F the
                // code-wise remarks.
                int StartRow = 3, StartCell = 7;
                // A blank sheet gives null here and is skipped whole.
                if (ImportExcelRange.EntireColumn.Value2 != null)
                {
                    // The step of 2 reads rows 3, 5, 7 and so on, the same rows that
                    // CreatePlacementExcel shades and unlocks. With 8 used rows, that means rows
                    // 3, 5 and 7.
                    for (int J = StartRow; J <= CurrentWorkSheet.UsedRange.Rows.Count; J=J+2)
                    {
                        // These values, including OrderNo, are cleared for each row, so a row
                        // without a state code or name posts no quantities. ExcelClm2 is not
                        // cleared.
                        StateCode = ""; StateName = ""; CodeWiseRemarks = "";Remarks=""; OrderNo = "";
                        if (((Excel.Range)CurrentWorkSheet.Cells[J, 1]).Value2 != null)
                        {
                            StateCode = ((Excel.Range)CurrentWorkSheet.Cells[J, 1]).Value2.ToString();
                        }
                        if (((Excel.Range)CurrentWorkSheet.Cells[J, 3]).Value2 != null)
                        {
                            StateName = ((Excel.Range)CurrentWorkSheet.Cells[J, 3]).Value2.ToString();
                        }
                        if (((Excel.Range)CurrentWorkSheet.Cells[J, 5]).Value2 != null)
                        {
                            Remarks = ((Excel.Range)CurrentWorkSheet.Cells[J, 5]).Value2.ToString();
                        }
                        if (((Excel.Range)CurrentWorkSheet.Cells[J, 6]).Value2 != null)
                        {
                            CodeWiseRemarks= ((Excel.Range)CurrentWorkSheet.Cells[J, 6]).Value2.ToString();
                        }                        
                        // Both fields must be present for an order to be requested. Otherwise
                        // OrderNo stays empty, and the column loop below still runs but posts
                        // nothing.
                        if (StateCode != "" && StateName != "")
                        {
                            // Excel hands numeric codes back as numbers, which drops leading
                            // zeros. PadLeft restores a 15-character code, so 1234 becomes
                            // 000000000001234. A code longer than 15 characters is passed on
                            // unchanged.
                            if (StateCode.Length != 15)
                            {
                                StateCode = StateCode.PadLeft(15, '0');

                            }
                            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                            OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                            // The connection is given to the adapter closed. Fill opens it and
                            // closes it again, so OCon is closed when the loop continues.
                            OdbcDataAdapter OdbcDA = new OdbcDataAdapter("exec pr_ImportPlacement ?,?,?", OCon);
                            OdbcDA.SelectCommand.Parameters.AddWithValue("@StateCode", StateCode);
                            OdbcDA.SelectCommand.Parameters.AddWithValue("@StateName", StateName);
                            OdbcDA.SelectCommand.Parameters.AddWithValue("@Remarks", Remarks);
                            DataSet OrderDS = new DataSet();
                            OdbcDA.SelectCommand.CommandTimeout = 0;
                            OdbcDA.Fill(OrderDS, "order");
                            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Order";
                            // The order number is the first column of the procedure's first result
                            // row. If the procedure returns no rows, the row is skipped.
                            if (OrderDS.Tables["order"].Rows.Count > 0)
                            {
                                OrderNo = OrderDS.Tables["order"].Rows[0].ItemArray[0].ToString();
                            }
                        }
                        // The last used column is included here, unlike ImportExcel, which keeps
                        // its last column for LastColumn.
                        for (int K = StartCell; K <= CurrentWorkSheet.UsedRange.Columns.Count; K++)
                        {
                            // An empty cell counts as quantity 0. It passes the numeric test and
                            // is not posted.
                            ExcelClm3 = "0";
                            if (((Excel.Range)CurrentWorkSheet.Cells[1, K]).Value2 != null)
                            {
                                ExcelClm2 = ((Excel.Range)CurrentWorkSheet.Cells[1, K]).Value2.ToString();
                            }
                            if (((Excel.Range)CurrentWorkSheet.Cells[J, K]).Value2 != null)
                            {
                                ExcelClm3 = ((Excel.Range)CurrentWorkSheet.Cells[J, K]).Value2.ToString();
                            }
                            try
                            {
                                // The & operator binds tighter than &&, so Convert.ToInt32 runs
                                // whenever OrderNo is non-empty, even if CodeWiseRemarks is empty.
                                // A cell holding 12 arrives as "12" and is posted. A cell holding
                                // 2.5 or text throws FormatException and goes to the catch below.
                                if (OrderNo != "" && CodeWiseRemarks != "" & Convert.ToInt32(ExcelClm3) > 0)
                                {
                                    HttpContext.Current.Session["ErrorPosition"] = "Before Calling pr_ImportPlacementDetails Store Procedure";
                                    // Each posted cell opens and closes its own connection, so a
                                    // failure on one cell leaves no shared connection open.
                                    OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                                    OCon.Open();
                                    OdbcCommand UpdateCmd = new OdbcCommand("exec pr_ImportPlacementDetails ?,?,?,?", OCon);
                                    UpdateCmd.Parameters.AddWithValue("@OrderNo", OrderNo);
                                    UpdateCmd.Parameters.AddWithValue("@Quantity", ExcelClm3);
                                    UpdateCmd.Parameters.AddWithValue("@CodeWiseRemarks", CodeWiseRemarks);
                                    UpdateCmd.Parameters.AddWithValue("@Code", ExcelClm2);
                                    UpdateCmd.ExecuteNonQuery();
                                    HttpContext.Current.Session["ErrorPosition"] = "After Calling pr_ImportPlacementDetails Store Procedure";
                                    OCon.Close();
                                }
                            }

                            catch (Exception Exp)
                            {
                                // A failed cell is logged and also recorded in importorderlog with
                                // the user, file and message, and the loop then moves to the next
                                // column. If this insert itself fails, the exception reaches the
                                // outer catch and the whole import stops.
                                exp.WriteToLog("ImportPlacementExcel Function", Exp.Message);
                                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Inside Catch";
                                OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                                OCon.Open();
                                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Inside Catch";
                                OdbcCommand UpdateCmdR = new OdbcCommand("insert into importorderlog (userid,filename,datetime,remarks) values(?,?,?,?)", OCon);
                                UpdateCmdR.Parameters.AddWithValue("@userid", UserId ?? "");
                                UpdateCmdR.Parameters.AddWithValue("@filename", FileName ?? "");
                                // The log date is stored as text: a two-digit day, the abbreviated
                                // month name in the current culture, and a four-digit year.
                                UpdateCmdR.Parameters.AddWithValue("@datetime", DateTime.Now.ToString("dd/MMM/yyyy"));
                                UpdateCmdR.Parameters.AddWithValue("@remarks", Exp.Message);
                                UpdateCmdR.ExecuteNonQuery();
                                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Inside Catch";
                                OCon.Close();
                            }

                        }
                    }
                }

            }
            HttpContext.Current.Session["ErrorPosition"] = "Before WorkBook Close";
            // The workbook was opened read-only. Close is given the same FileName and does not
            // save any edits.
            ImportExcelWorkBook.Close(Missing.Value, FileName, Missing.Value);
            HttpContext.Current.Session["ErrorPosition"] = "Before Application WorkBook Close";
            ImportExcelApp.Workbooks.Close();
            HttpContext.Current.Session["ErrorPosition"] = "Before Application Quit";
            ImportExcelApp.Quit();
            HttpContext.Current.Session["ErrorPosition"] = "Before Killing Current Process";
            // The process is killed after Quit in case Excel stays resident. ExcelProcess is null
            // if no new process was detected (the interop's stand-in, no COM server): then there is
            // no process to end and no COM object to release.
            if (ExcelProcess != null)
            {
                ExcelProcess.Kill();
                HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";
                Marshal.ReleaseComObject(ImportExcelApp);
                Marshal.ReleaseComObject(ImportExcelWorkSheet);
                Marshal.ReleaseComObject(ImportExcelWorkBook);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
        }
        catch (Exception Exp)
        {
            // Errors that escape the per-cell catch are logged and passed on to the caller.
            // Excel may keep running because the cleanup above is skipped.
            exp.WriteToLog("CXls Class, ImportPlacementExcel Function", Exp.Message);
            throw;
        }
        finally
        {
            // OCon holds only the connection created most recently. This closes it if an exception
            // left it open between Open and Close.
            if (OCon != null && OCon.State == ConnectionState.Open)
            {
                OCon.Close();
            }
        }
    }

    /// <summary>
    /// Reads a workbook in the layout written by CreateExcel. Each sheet is one distributor's
    /// order: B1 holds the contact person, B2 the indent date and B3 the dispatch date. Row 5 holds
    /// column codes, column A holds row codes, and the quantities start at row 6, column B.
    /// </summary>
    public void ImportExcel(string FileName,string UserId)
    {
        OdbcConnection OCon = null;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CXls Class, ImportExcel Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Process";
            Process[] BeforeExcelProcess = Process.GetProcessesByName("Excel");
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Application Object";
            Excel.Application ImportExcelApp = new Excel.ApplicationClass();
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening WorkBook";
            // The file is opened read-only with the configured password, as in
            // ImportPlacementExcel.
            Excel.Workbook ImportExcelWorkBook = ImportExcelApp.Workbooks.Open(FileName, 0, true, 5, (string)ConfigurationSettings.AppSettings["XlsPassword"], (string)ConfigurationSettings.AppSettings["XlsPassword"], true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, false, false);
            Excel.Sheets ImportExcelWorkSheet = (Excel.Sheets)ImportExcelWorkBook.Worksheets;
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
            Process[] AfterExcelProcess = Process.GetProcessesByName("Excel");
            Boolean IsInProcessList = false;
            Process ExcelProcess = null;
            foreach (Process PrcBefore in AfterExcelProcess)
            {
                IsInProcessList = false;
                foreach (Process PrcAfter in BeforeExcelProcess)
                {
                    if (PrcBefore.Id == PrcAfter.Id)
                    {
                        IsInProcessList = true;
                    }
                }
                if (!IsInProcessList)
                {
                    ExcelProcess = PrcBefore;
                    break;
                }
            }
            for (int I = 1; I <= ImportExcelWorkSheet.Count; I++)
            {
                string SheetName = "", ExcelClm1 = "", ExcelClm2 = "", ExcelClm3 = "", ExcelClm4 = "", ExcelClm5 = "", ExcelClm6 = "";
                // The sheet name is the distributor name that CreateExcel wrote there, minus the
                // characters it stripped. It is passed to pr_ImportOrder as SheetName.
                SheetName = ((Excel.Worksheet)(ImportExcelWorkSheet.get_Item(I))).Name;
                string OfferName = "";
                Excel.Worksheet CurrentWorkSheet = (Excel.Worksheet)ImportExcelWorkSheet.get_Item(I);
                Excel.Range ImportExcelRange = CurrentWorkSheet.UsedRange;
                
                // A blank sheet gives null here, so no order is created and no rows are read.
                if (ImportExcelRange.EntireColumn.Value2 != null)
                {
                    // ExcelClm3, ExcelClm6 and ExcelClm5 hold the contact person, indent date and
                    // dispatch date. Only the two dates are required to create an order.
                    if (((Excel.Range)CurrentWorkSheet.Cells[1, 2]).Value2 != null)
                    {
                        ExcelClm3 = ((Excel.Range)CurrentWorkSheet.Cells[1, 2]).Value2.ToString();
                    }
                    if (((Excel.Range)CurrentWorkSheet.Cells[2, 2]).Value2 != null)
                    {
                        ExcelClm6 = ((Excel.Range)CurrentWorkSheet.Cells[2, 2]).Value2.ToString();
                    }
                    if (((Excel.Range)CurrentWorkSheet.Cells[3, 2]).Value2 != null)
                    {
                        ExcelClm5 = ((Excel.Range)CurrentWorkSheet.Cells[3, 2]).Value2.ToString();
                    }
                    // If either date is missing, OfferName stays empty, and the quantity loop runs
                    // without posting anything for this sheet.
                    if (SheetName != "" && ExcelClm6 != "" && ExcelClm5 != "")
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                        OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                        HttpContext.Current.Session["ErrorPosition"] = "Before Executing pr_ImportOrder Store Procedure";
                        // As with the placement import, Fill opens and closes the connection
                        // itself. The first column of the first result row becomes OfferName, and
                        // this sheet's quantities are tied to it.
                        OdbcDataAdapter OdbcDA = new OdbcDataAdapter("exec pr_ImportOrder ?,?,?,?", OCon);
                        OdbcDA.SelectCommand.Parameters.AddWithValue("@SheetName", SheetName);
                        OdbcDA.SelectCommand.Parameters.AddWithValue("@ContactPerson", ExcelClm3);
                        OdbcDA.SelectCommand.Parameters.AddWithValue("@IndentDate", ExcelClm6);
                        OdbcDA.SelectCommand.Parameters.AddWithValue("@DispatchDate", ExcelClm5);
                        DataSet OrderDS = new DataSet();
                        OdbcDA.SelectCommand.CommandTimeout = 0;
                        OdbcDA.Fill(OrderDS, "order");
                        HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Order";
                        if (OrderDS.Tables["order"].Rows.Count > 0)
                        {
                            OfferName = OrderDS.Tables["order"].Rows[0].ItemArray[0].ToString();
                        }
                    }
                    // Reads from row 6 up to, but not including, the used row count. With a used
                    // range of 10 rows starting at A1, rows 6 to 9 are read.
                    for (int J = 6; J < CurrentWorkSheet.UsedRange.Rows.Count; J++)
                    {
                        // Column A is the row code sent as RowCode.
                        ExcelClm1 = ((Excel.Range)CurrentWorkSheet.Cells[J, 1]).Value2.ToString();
                        // The value in the last used column is sent as LastColumn for every
                        // quantity in the row. If that cell is empty, ExcelClm5 stays empty and
                        // the row is not posted.
                        ExcelClm5 = "";
                        if (((Excel.Range)CurrentWorkSheet.Cells[J, CurrentWorkSheet.UsedRange.Columns.Count]).Value2 != null)
                        {
                            ExcelClm5 = ((Excel.Range)CurrentWorkSheet.Cells[J, CurrentWorkSheet.UsedRange.Columns.Count]).Value2.ToString();
                        }
                        // Runs from column B up to, but not including, the last used column. That
                        // last column is read separately as LastColumn, above.
                        for (int K = 2; K < CurrentWorkSheet.UsedRange.Columns.Count; K++)
                        {
                            // An empty cell counts as quantity 0 and is not posted.
                            ExcelClm4 = "0";
                            if (((Excel.Range)CurrentWorkSheet.Cells[5, K]).Value2 != null)
                            {
                                // If a row-5 header cell is empty, ExcelClm2 keeps the previous
                                // column's code, or that of an earlier row.
                                ExcelClm2 = ((Excel.Range)CurrentWorkSheet.Cells[5, K]).Value2.ToString();
                            }
                            if (((Excel.Range)CurrentWorkSheet.Cells[J, K]).Value2 != null)
                            {
                                ExcelClm4 = ((Excel.Range)CurrentWorkSheet.Cells[J, K]).Value2.ToString();
                            }
                            try
                            {
                                // Because & binds tighter than &&, Convert.ToInt32 runs whenever
                                // OfferName is non-empty. A quantity of 3 is posted only when the
                                // row code and LastColumn are also present. A non-integer such as
                                // 1.5 goes to the catch below.
                                if (OfferName != "" && ExcelClm1 != "" & Convert.ToInt32(ExcelClm4) > 0 && ExcelClm5 !="")
                                {
                                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                                    OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                                    OCon.Open();
                                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                                    OdbcCommand UpdateCmd = new OdbcCommand("exec pr_ImportDetails ?,?,?,?,?", OCon);
                                    UpdateCmd.Parameters.AddWithValue("@OfferName", OfferName);
                                    UpdateCmd.Parameters.AddWithValue("@RowCode", ExcelClm1);
                                    UpdateCmd.Parameters.AddWithValue("@ColumnCode", ExcelClm2);
                                    UpdateCmd.Parameters.AddWithValue("@Quantity", ExcelClm4);
                                    UpdateCmd.Parameters.AddWithValue("@LastColumn", ExcelClm5);
                                    UpdateCmd.ExecuteNonQuery();
                                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                    OCon.Close();
                                }
                            }

                            catch (Exception Exp)
                            {
                                // Same recovery as the placement import, but the remark is
                                // prefixed with the sheet name, so a log entry shows which
                                // distributor's sheet failed.
                                exp.WriteToLog("ImportExcel Function", Exp.Message);
                                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Inside Catch";
                                OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                                OCon.Open();
                                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Inside Catch";
                                OdbcCommand UpdateCmdR = new OdbcCommand("insert into importorderlog (userid,filename,datetime,remarks) values(?,?,?,?)", OCon);
                                UpdateCmdR.Parameters.AddWithValue("@userid", UserId ?? "");
                                UpdateCmdR.Parameters.AddWithValue("@filename", FileName ?? "");
                                UpdateCmdR.Parameters.AddWithValue("@datetime", DateTime.Now.ToString("dd/MMM/yyyy"));
                                UpdateCmdR.Parameters.AddWithValue("@remarks", SheetName + ":" + Exp.Message);
                                UpdateCmdR.ExecuteNonQuery();
                                OCon.Close();
                                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Inside Catch";
                            }
                        }
                    }
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "Before WorkBook Close";
            // The workbook was opened read-only and is closed without saving.
            ImportExcelWorkBook.Close(Missing.Value, FileName, Missing.Value);
            HttpContext.Current.Session["ErrorPosition"] = "Before Application WorkBook Close";
            ImportExcelApp.Workbooks.Close();
            HttpContext.Current.Session["ErrorPosition"] = "Before Application Quit";
            ImportExcelApp.Quit();
            HttpContext.Current.Session["ErrorPosition"] = "Before Killing Current Process";
            // ExcelProcess is null when no new Excel process appeared between the two snapshots
            // (the interop's stand-in, no COM server): then there is no process to end and no COM
            // object to release.
            if (ExcelProcess != null)
            {
                ExcelProcess.Kill();
                HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";
                Marshal.ReleaseComObject(ImportExcelApp);
                Marshal.ReleaseComObject(ImportExcelWorkSheet);
                Marshal.ReleaseComObject(ImportExcelWorkBook);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("CXls Class, ImportExcel Function", Exp.Message);
            throw;
        }
        finally
        {
            if (OCon != null && OCon.State == ConnectionState.Open)
            {
                OCon.Close();
            }
        }
    }

    /// <summary>
    /// Builds one protected sheet of placement data for a distillery and saves it as distillery
    /// name + ddMMyyyy + .xls under EXCELPATH. Returns the full path, or null if the name is
    /// rejected or an ODBC error occurs. Any other exception goes to the caller.
    /// </summary>
    public string  CreatePlacementExcel(string distilleryid ,string distillery)
    {
        OdbcConnection OCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CXls Class, CreatePlacementExcel Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            // EXCELPATH is read from the settings table. The connection is closed again before
            // Excel is started.
            OdbcCommand PathCmd = new OdbcCommand("select name from settings where id='EXCELPATH'", OCon);
            OCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string Path = "";
            Path = PathCmd.ExecuteScalar().ToString();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            OCon.Close();
            // The date part uses day, month and year with no separators. A second export for the
            // same distillery on the same day gets the same name and replaces the earlier file.
            string XlsName = distillery + DateTime.Now.ToString("ddMMyyyy") + ".xls";
            // The check runs before Excel is started, so a rejected name starts no Excel process.
            if (!IsPlainFileName(XlsName))
            {
                return null;
            }
            // Plain concatenation, so the EXCELPATH value must end with a directory separator.
            string FileName = Path + XlsName;
            Process ExcelProcess = null;
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Process";
            // The same before/after snapshot as in the import methods. It is taken around
            // ApplicationClass and Workbooks.Add.
            Process[] BeforeExcelProcess = Process.GetProcessesByName("Excel");
            Excel.Application ExportExcelApp = new Excel.ApplicationClass();
            Excel.Workbook ExportExcelWorkBook = null;
            Excel.Worksheet ExportExcelWorkSheet = null;
            Excel.Range ExportExcelRange = null;
            ExportExcelWorkBook = ExportExcelApp.Workbooks.Add(Missing.Value);
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
            Process[] AfterExcelProcess = Process.GetProcessesByName("Excel");
            Boolean IsInProcessList = false;
            foreach (Process PrcBefore in AfterExcelProcess)
            {
                IsInProcessList = false;
                foreach (Process PrcAfter in BeforeExcelProcess)
                {
                    if (PrcBefore.Id == PrcAfter.Id)
                    {
                        IsInProcessList = true;
                    }
                }
                if (!IsInProcessList)
                {
                    ExcelProcess = PrcBefore;
                    break;
                }
            }
            if (ExportExcelWorkSheet != null)
            {
                ExportExcelWorkSheet = (Excel.Worksheet)ExportExcelWorkBook.Worksheets.Add(Missing.Value, ExportExcelWorkSheet, Missing.Value, Missing.Value);
            }
            else
            {
                // The sheet variable is still null here, so the data goes on the new workbook's
                // active sheet.
                ExportExcelWorkSheet = (Excel.Worksheet)ExportExcelWorkBook.ActiveSheet;
            }
            // Removes &, (, ) and . from the distillery name. For example, "A&B (Pvt.) Ltd."
            // becomes "AB Pvt Ltd".
            ExportExcelWorkSheet.Name = distillery.Replace("&","").Replace("(", "").Replace(")", "").Replace(".", "");
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            DataSet BrandDS = new DataSet();
            // OCon now refers to a new connection, and the finally block checks this one. Fill
            // opens and closes it.
            OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
            // The procedure gets the distillery id, plus two empty-string literals written in the
            // SQL text.
            OdbcDataAdapter OdbcDA = new OdbcDataAdapter("exec pr_CreatePlacementExcel ?,'',''", OCon);
            OdbcDA.SelectCommand.Parameters.AddWithValue("@DistilleryId", distilleryid ?? "");
            OdbcDA.SelectCommand.CommandTimeout = 0;
            OdbcDA.Fill(BrandDS, "Brand");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Brand";
            DataTable Brand = BrandDS.Tables["Brand"];
            // Column A is formatted as text, so codes keep their leading zeros, and it is hidden
            // and locked. Row 1 becomes the bold header row.
            ExportExcelRange = ExportExcelWorkSheet.get_Range("A1", "A1");
            ExportExcelRange.EntireRow.Font.Bold = true;
            ExportExcelRange.EntireColumn.NumberFormat = "@";
            ExportExcelRange.EntireColumn.Hidden = true;
            ExportExcelRange.EntireColumn.Locked = true;
            int R = 1;
            // The captions of the result columns go into row 1.
            for (int I = 0; I < Brand.Columns.Count; I++)
            {
                ExportExcelWorkSheet.Cells[R, I + 1] = Brand.Columns[I].Caption;
            }
            int ExcelRow = R;
            // Data rows start at row 2. With three result rows, rows 2, 3 and 4 are filled.
            foreach (DataRow DR in Brand.Rows)
            {
                for (int J = 0; J < Brand.Columns.Count; J++)
                {
                    ExportExcelWorkSheet.Cells[ExcelRow + 1, J + 1] = DR[J].ToString();
                }
                ExcelRow++;
            }
            // Every odd row from 3 gets a solid fill (colour index 6) and is unlocked. These are
            // the rows ImportPlacementExcel reads. Even rows stay locked once the sheet is
            // protected.
            for (int L = 3; L <= ExportExcelWorkSheet.UsedRange.Rows.Count; L=L+2)
            {
                ((Excel.Range)ExportExcelWorkSheet.Cells[L, 1]).EntireRow.Interior.ColorIndex = 6;
                ((Excel.Range)ExportExcelWorkSheet.Cells[L, 1]).EntireRow.Interior.Pattern = Excel.XlPattern.xlPatternSolid;
                ((Excel.Range)ExportExcelWorkSheet.Cells[L, 1]).EntireRow.Locked = false;
            }
            // Autofits columns 1 to Count-1. The last result column is not autofit.
            for (int L = 1; L < Brand.Columns.Count; L++)
            {
                ((Excel.Range)ExportExcelWorkSheet.Cells[1, L]).EntireColumn.AutoFit();
            }
            // Setting Locked on a whole column runs after the odd rows were unlocked, so it locks
            // those rows' cells in A, B, D and F again. In an odd row, only the cells outside
            // these columns can be edited.
            ExportExcelRange = ExportExcelWorkSheet.get_Range("A1", "A1");
            ExportExcelRange.EntireColumn.Hidden = true;
            ExportExcelRange.EntireColumn.Locked = true;
            ExportExcelRange = ExportExcelWorkSheet.get_Range("B1", "B1");
            ExportExcelRange.EntireColumn.Locked = true;
            ExportExcelRange = ExportExcelWorkSheet.get_Range("D1", "D1");
            ExportExcelRange.EntireColumn.Locked = true;
            ExportExcelRange = ExportExcelWorkSheet.get_Range("F1", "F1");
            ExportExcelRange.EntireColumn.Locked = true;
            // Locked only takes effect once the sheet is protected. After this, with every Allow
            // option false, users can change only the unlocked cells, and only by entering values.
            ExportExcelWorkSheet.Protect((string)ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            if (ExportExcelWorkBook != null && ExportExcelApp != null && ExportExcelWorkSheet != null)
            {
                // Any file already saved under this name is removed before SaveAs writes the new
                // workbook.
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
                // Workbook protection with the same password guards the sheet structure, such as
                // renaming or adding sheets.
                ExportExcelWorkBook.Protect((string)ConfigurationSettings.AppSettings["XlsPassword"], Type.Missing, Type.Missing);
                HttpContext.Current.Session["ErrorPosition"] = "Before SaveAs WorkBook";
                // xlWorkbookNormal is the classic .xls format, which matches the extension. The
                // file is written with exclusive access.
                ExportExcelWorkBook.SaveAs(FileName, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlExclusive, Missing.Value, Missing.Value, Missing.Value, Missing.Value, false);
                HttpContext.Current.Session["ErrorPosition"] = "Before Close WorkBook";
                ExportExcelWorkBook.Close(Missing.Value, FileName, Missing.Value);
                HttpContext.Current.Session["ErrorPosition"] = "Before Close Application WorkBook";
                ExportExcelApp.Workbooks.Close();
                HttpContext.Current.Session["ErrorPosition"] = "Before Quit Application";
                ExportExcelApp.Quit();
                HttpContext.Current.Session["ErrorPosition"] = "Before Killing Current Process";
                // No new Excel process is found where Excel runs in this process (the interop's
                // stand-in, no COM server): then there is no process to end and no COM object to release.
                if (ExcelProcess != null)
                {
                    ExcelProcess.Kill();
                    HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";
                    Marshal.ReleaseComObject(ExportExcelApp);
                    Marshal.ReleaseComObject(ExportExcelWorkSheet);
                    Marshal.ReleaseComObject(ExportExcelWorkBook);
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
                // The caller receives the full path that was just saved.
                return FileName;
            }
        }
        catch (OdbcException OdbcExp)
        {
            // Only ODBC errors are logged here, and the method then returns null. COM and file
            // errors go to the caller.
            exp.WriteToLog("CXls Class, CreatePlacementExcel Function", OdbcExp.ToString());
        }
        finally
        {
            if (OCon.State == ConnectionState.Open)
            {
                OCon.Close();
            }
        }
        // Reached after a logged ODBC error.
        return null;
    }

    /// <summary>
    /// Builds one sheet per distributor in area Asm, each holding that distributor's items from
    /// pr_CreateExcel, and saves the workbook as Asm + ddMMyyyy + .xls under EXCELPATH. Returns the
    /// path, or null when the name is rejected, no distributor matches, or an ODBC error occurs.
    /// </summary>
    public string  CreateExcel(string Asm)
    {
        HttpContext.Current.Session["ErrorLocation"] = "CXls Class, CreateExcel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection OCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            OdbcCommand PathCmd = new OdbcCommand("select name from settings where id='EXCELPATH'", OCon);
            OCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string Path = "";
            Path = PathCmd.ExecuteScalar().ToString();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            OCon.Close();
            // Same naming rule as CreatePlacementExcel, with the area name as prefix. A rejected
            // name returns null before any query or Excel start.
            string XlsName = Asm + DateTime.Now.ToString("ddMMyyyy") + ".xls";
            if (!IsPlainFileName(XlsName))
            {
                return null;
            }
            string FileName = Path + XlsName;
            Process ExcelProcess = null;
            OCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Lists each distributor whose AREA subgroup has the name Asm and that has at least
            // one row in distributoritemlink, ordered by user name. The ODBC ? placeholder binds
            // to the single parameter below.
            string AsmArea = "select usermaster.name,distributormaster.id from usermaster,distributormaster,distributordetails,subgroupmaster where  distributormaster.userid=usermaster.id and  distributormaster.id=distributordetails.distributorid  and distributordetails.subgroupid=subgroupmaster.id and  distributordetails.groupid='AREA' and subgroupmaster.name=? and distributormaster.id in(select distinct distributorid from distributoritemlink ) order by usermaster.name";
            OdbcDataAdapter OdbcDA = new OdbcDataAdapter(AsmArea, OCon);
            OdbcDA.SelectCommand.Parameters.AddWithValue("@Asm", Asm ?? "");
            DataSet DistDS = new DataSet();
            OdbcDA.SelectCommand.CommandTimeout = 0;
            OdbcDA.Fill(DistDS, "Dist");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Dist";
            // If no distributor matches, Excel is never started and the method returns null.
            if (DistDS.Tables["Dist"].Rows.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process";
                Process[] BeforeExcelProcess = Process.GetProcessesByName("Excel");
                HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Application Object";
                Excel.Application ExportExcelApp = new Excel.ApplicationClass();
                Excel.Workbook ExportExcelWorkBook = null;
                Excel.Worksheet ExportExcelWorkSheet = null;
                Excel.Range ExportExcelRange = null;
                ExportExcelWorkBook = ExportExcelApp.Workbooks.Add(Missing.Value);
                HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
                Process[] AfterExcelProcess = Process.GetProcessesByName("Excel");
                Boolean IsInProcessList = false;
                foreach (Process PrcBefore in AfterExcelProcess)
                {
                    IsInProcessList = false;
                    foreach (Process PrcAfter in BeforeExcelProcess)
                    {
                        if (PrcBefore.Id == PrcAfter.Id)
                        {
                            IsInProcessList = true;
                        }
                    }
                    if (!IsInProcessList)
                    {
                        ExcelProcess = PrcBefore;
                        break;
                    }
                }
                // Each distributor gets its own pr_CreateExcel call and its own sheet, in the
                // order of the query's names.
                foreach (DataRow DistRow in DistDS.Tables["Dist"].Rows)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection ForEach Dist Table";
                    DataSet BrandDS = new DataSet();
                    OCon = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                    string AsmDist = "exec pr_CreateExcel ?";
                    HttpContext.Current.Session["ErrorPosition"] = "Before Executing  pr_CreateExcel Store Procedure";
                    OdbcDA = new OdbcDataAdapter(AsmDist, OCon);
                    OdbcDA.SelectCommand.Parameters.AddWithValue("@DistributorId", DistRow["id"].ToString());
                    OdbcDA.SelectCommand.CommandTimeout = 0;
                    OdbcDA.Fill(BrandDS, "Brand");
                    HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Brand";
                    DataTable Brand = BrandDS.Tables["Brand"];
                    // A failure while laying out one sheet, such as a name Excel rejects or a
                    // duplicate distributor name, is logged. The loop then moves to the next
                    // distributor, and the failed sheet stays partly filled.
                    try
                    {
                        // The first distributor uses the active sheet. Each later one is added
                        // after the previous sheet, so the tabs follow the distributor order.
                        if (ExportExcelWorkSheet != null)
                        {
                            ExportExcelWorkSheet = (Excel.Worksheet)ExportExcelWorkBook.Worksheets.Add(Missing.Value, ExportExcelWorkSheet, Missing.Value, Missing.Value);

                        }
                        else
                        {
                            ExportExcelWorkSheet = (Excel.Worksheet)ExportExcelWorkBook.ActiveSheet;
                        }
                        // Removes &, ( and ) from the distributor's user name. ImportExcel later
                        // sends this sheet name back as SheetName.
                        ExportExcelWorkSheet.Name = DistRow[0].ToString().Replace("&", "").Replace("(", "").Replace(")", "");
                        // Row 5 is the bold, locked header row, and ImportExcel reads its column
                        // codes from there.
                        ExportExcelRange = ExportExcelWorkSheet.get_Range("A5", "A5");
                        ExportExcelRange.EntireRow.Locked = true;
                        ExportExcelRange.EntireRow.Font.Bold = true;

                        // Rows 1 to 3 are the order header: labels in A, hints in C, and unlocked
                        // input cells in B1 to B3, which ImportExcel reads as contact person,
                        // indent date and dispatch date.
                        ExportExcelWorkSheet.Cells[1, 1] = "Contact Person";
                        ((Excel.Range)ExportExcelWorkSheet.Cells[1, 1]).Font.Bold = true;
                        ((Excel.Range)ExportExcelWorkSheet.Cells[1, 2]).Locked = false;

                        ExportExcelWorkSheet.Cells[2, 1] = "Indent Dt.";
                        ExportExcelWorkSheet.Cells[2, 3] = "(MM/dd/yyyy)";
                        ((Excel.Range)ExportExcelWorkSheet.Cells[2, 1]).Font.Bold = true;
                        ((Excel.Range)ExportExcelWorkSheet.Cells[2, 2]).Locked = false;

                        ExportExcelWorkSheet.Cells[3, 1] = "Dispatch Dt.";
                        ExportExcelWorkSheet.Cells[3, 3] = "(MM/dd/yyyy)";
                        ((Excel.Range)ExportExcelWorkSheet.Cells[3, 1]).Font.Bold = true;
                        ((Excel.Range)ExportExcelWorkSheet.Cells[3, 2]).Locked = false;

                        // Result column captions go into row 5.
                        for (int I = 0; I < Brand.Columns.Count; I++)
                        {
                            ExportExcelWorkSheet.Cells[5, I + 1] = Brand.Columns[I].Caption;
                        }
                        // Data rows start at row 6. With four result rows, rows 6 to 9 are filled.
                        int ExcelRow = 5;
                        foreach (DataRow DR in Brand.Rows)
                        {
                            for (int J = 0; J < Brand.Columns.Count; J++)
                            {
                                ExportExcelWorkSheet.Cells[ExcelRow + 1, J + 1] = DR[J].ToString();
                            }
                            ExcelRow++;
                        }
                        int ExcelActualRow = ExportExcelWorkSheet.UsedRange.Rows.Count;
                        int ExcelActualClm = ExportExcelWorkSheet.UsedRange.Columns.Count;
                        // The range B6:Bn is widened to its entire rows, so every cell of rows 6
                        // to n must hold a whole number of at least 0 and is unlocked. With data
                        // in rows 6 to 9, the rule and the unlocking cover rows 6 to 9.
                        ExportExcelRange = ExportExcelWorkSheet.get_Range("B6", "B" + ExportExcelWorkSheet.UsedRange.Rows.Count);
                        ExportExcelRange.EntireRow.Cells.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlGreaterEqual, 0, Missing.Value);
                        ExportExcelRange.EntireRow.Locked = false;
                        // Relocks column A after the rows were unlocked, so the row codes cannot
                        // be edited while the quantity cells stay open.
                        ExportExcelRange = ExportExcelWorkSheet.get_Range("A1", "A1");
                        ExportExcelRange.EntireColumn.Locked = true;
                        ExportExcelRange = ExportExcelWorkSheet.get_Range("A1", "A1");
                        ExportExcelRange.EntireColumn.AutoFit();
                        HttpContext.Current.Session["ErrorPosition"] = "Before WorkSheet Protect";
                        // Protects the sheet with the configured password, with the same options
                        // as CreatePlacementExcel, so only the unlocked cells can take input.
                        ExportExcelWorkSheet.Protect((string)ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    catch(Exception Exp)
                    { exp.WriteToLog("CXls Class, CreateExcel Function", Exp.Message); }
                }
                // The sheet variable is set on the first pass of the loop, so once any distributor
                // exists, this block saves the workbook and returns its path.
                if (ExportExcelWorkBook != null && ExportExcelApp != null && ExportExcelWorkSheet != null)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before File Exist";
                    if (File.Exists(FileName))
                    {
                        File.Delete(FileName);
                    }
                    HttpContext.Current.Session["ErrorPosition"] = "Before workbook Protect Inside If";
                    ExportExcelWorkBook.Protect((string)ConfigurationSettings.AppSettings["XlsPassword"], Type.Missing, Type.Missing);
                    HttpContext.Current.Session["ErrorPosition"] = "Before Workbook SaveAs";
                    ExportExcelWorkBook.SaveAs(FileName, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlExclusive, Missing.Value, Missing.Value, Missing.Value, Missing.Value, false);
                    HttpContext.Current.Session["ErrorPosition"] = "Before Workbook Close";
                    ExportExcelWorkBook.Close(Missing.Value, FileName, Missing.Value);
                    HttpContext.Current.Session["ErrorPosition"] = "Before Application Workbook Close";
                    ExportExcelApp.Workbooks.Close();
                    HttpContext.Current.Session["ErrorPosition"] = "Before Application Quit";
                    ExportExcelApp.Quit();
                    HttpContext.Current.Session["ErrorPosition"] = "Before Current Process Kill";
                    // No new Excel process is found where Excel runs in this process (the interop's
                    // stand-in, no COM server): then there is no process to end and no COM object to release.
                    if (ExcelProcess != null)
                    {
                        ExcelProcess.Kill();
                        HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";
                        Marshal.ReleaseComObject(ExportExcelApp);
                        Marshal.ReleaseComObject(ExportExcelWorkSheet);
                        Marshal.ReleaseComObject(ExportExcelWorkBook);
                    }
                    HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
                    return FileName;
                }
            }
        }
        catch (OdbcException OdbcExp)
        {
            // Only ODBC errors are logged, and the method then returns null. Other exceptions go
            // to the caller.
            exp.WriteToLog("CXls Class, CreateExcel Function", OdbcExp.ToString());
        }
        finally
        {
            if (OCon.State == ConnectionState.Open)
            {
                OCon.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Accepts a non-empty name with none of the platform's invalid file-name characters and that
    /// is not . or .. itself. A name built from "North/East" fails because of the slash.
    /// </summary>
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
            && name != "." && name != "..";
    }


}
