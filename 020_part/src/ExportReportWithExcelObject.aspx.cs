/*
 * Runs a fixed prSalesAnalysis call on SQL Server and copies the first result table into a
 * two-dimensional array. It writes that array to an Excel workbook through Office interop, then
 * saves it as .xlsx in an UnknownPartyList folder beside the page. Button1_Click does all the
 * work, and IsNumber decides which cell values become numbers. The Excel process is found by
 * comparing the process list before and after Excel starts. The finally block then quits Excel,
 * releases the COM objects and kills that process so it does not stay running on the server.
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
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Linq;

using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

public partial class ExportReportWithExcelObject : System.Web.UI.Page
{
    string strConn = string.Empty;
    /// <summary>
    /// fileName holds the full disk path given to SaveAs, while filename holds the same file as a
    /// site-relative path.
    /// </summary>
    string fileName = "";
    string filename = "";
    Export exp = new Export();
    private string strFileName;
    private string strFilePath;

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// It builds a workbook from the prSalesAnalysis result and saves it as .xlsx; at the end only the
    /// EXCEL process this request started is killed, not ones started by other requests or users.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        //Excel processes already running, so that only the one this request starts is killed
        Process[] oldExcel = Process.GetProcessesByName("EXCEL");

        //Create COM Objects. Create a COM object for everything that is referenced.
        Excel.Application xlApp = new Excel.ApplicationClass();
        // The first EXCEL process whose Id was not in the earlier snapshot is taken as the one
        // just started; if none is found this is null, which the finally block checks before
        // killing.
        Process xlProcess = Process.GetProcessesByName("EXCEL").FirstOrDefault(p => !oldExcel.Any(o => o.Id == p.Id));
        Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(System.Type.Missing);

        Excel.Worksheet xlWorkSheet = null;
        Excel.Range range = null;

        Excel.Range range1 = null;
        Excel.Range range2 = null;

        Excel.Range range3 = null;
        Excel.Range range4 = null;

        // xlWorkSheet is still null at this point, so the active sheet of the new workbook is used
        // and renamed.
        if (xlWorkSheet != null)
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet,
                                                                     System.Reflection.Missing.Value,
                                                                     System.Reflection.Missing.Value);
        else
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;

        xlWorkSheet.Name = "Data";

        // Turns off Excel prompts, such as the overwrite confirmation on SaveAs, which would block
        // a server process that has no user to answer them.
        xlApp.DisplayAlerts = false;
        //For Generating Excel Report
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString1"];
        using (SqlConnection objConn = new SqlConnection(strConn))
        {
            exp.WriteToLog("Before sp call ", System.DateTime.Now.ToString());
            objConn.Open();

            // Every argument is fixed text inside the command; nothing from the request is passed
            // in.
            System.Data.SqlClient.SqlCommand scmd = new System.Data.SqlClient.SqlCommand("exec prSalesAnalysis 'DISTRIBUTOR,DEALERCODE,VOUCHER,ITEM,ITEMALIAS', 'MONTH,WEEK', '0000000000000012017Oct27063537', '0', '<>0', 'SALE', '000000000000001', 0, '', '','DISTRIBUTOR','2','','2','3','False','True','True','1'", objConn);

            // Zero means the procedure call has no timeout.
            scmd.CommandTimeout = 0;
            System.Data.SqlClient.SqlDataAdapter sda = new System.Data.SqlClient.SqlDataAdapter(scmd);
            DataSet ds = new DataSet("ExportData");

            //filling the dataset with records from table
            sda.Fill(ds);
            // Only the first result table is exported.
            DataTable dTable = ds.Tables[0];

            exp.WriteToLog("After sp call", System.DateTime.Now.ToString());
            int rowcnt = dTable.Rows.Count;
            try
            {
                // With no rows, nothing is written or saved, but the finally block still shuts
                // Excel down.
                if (rowcnt > 0)
                {
                    // The array gets one extra row and filling starts at index 1, so array row 0
                    // stays empty.
                    object[,] cellData = new object[dTable.Rows.Count + 1, dTable.Columns.Count];
                    int rowIndex = 1;
                    int colIndex = 0;
                    string cellValue = string.Empty;
                    string columnName = string.Empty;
                    int rowCounter = 1;
                    int headerRow = 0;
                    int headerCol = 0;
                    int headerRowCount = 1;
                    string[,] headers = new string[headerRowCount, dTable.Columns.Count];
                    exp.WriteToLog("Before Excel Creation", System.DateTime.Now.ToString());

                    foreach (DataRow dr in dTable.Rows)
                    {
                        headerCol = 0;
                        colIndex = 0;
                        rowCounter++;
                        foreach (DataColumn dc in dTable.Columns)
                        {
                            // rowCounter equals 2 only during the first data row, so the column
                            // names are collected into headers exactly once.
                            if (rowCounter == 2)
                            {
                                columnName = dTable.Columns[headerCol].ColumnName;
                                headers[headerRow, headerCol] = columnName.ToString();
                                headerCol++;
                            }
                            cellValue = dr[dc].ToString();
                            // Values like "1.2.3" match IsNumber but are not decimals, so more
                            // than one dot keeps them as text. Text that matches but does not
                            // parse as a number, such as "1,234" with no dot, is kept as text.
                            if (IsNumber(cellValue))
                            {
                                // Assuming the server culture groups with commas and uses a dot
                                // for decimals, "1,234.50" has one dot and decimal.TryParse
                                // accepts the grouping, giving 1234.50. "-7" has no dot and
                                // becomes the long -7.
                                if (cellValue.Contains("."))
                                {
                                    int dotCount = cellValue.ToCharArray().Count(c => c == '.');
                                    decimal decValue;
                                    if (dotCount > 1 || !decimal.TryParse(cellValue, out decValue))
                                        cellData[rowIndex, colIndex] = cellValue.ToString();
                                    else
                                        cellData[rowIndex, colIndex] = decValue;
                                }
                                else
                                {
                                    long longValue;
                                    // An integer too large for long, such as a 20-digit code,
                                    // fails TryParse and is kept as text.
                                    if (long.TryParse(cellValue, out longValue))
                                        cellData[rowIndex, colIndex] = longValue;
                                    else
                                        cellData[rowIndex, colIndex] = cellValue.ToString();
                                }
                            }
                            else
                            {
                                cellData[rowIndex, colIndex] = cellValue.ToString();
                            }
                            colIndex++;
                        }
                        rowIndex++;
                    }

                    // get_Range given two ranges returns the rectangle covering both. Assigning
                    // the object array to Value2 writes all the cells in one interop call instead
                    // of one call per cell.
                    range1 = xlWorkSheet.get_Range(xlWorkSheet.Cells[5, 1], xlWorkSheet.Cells[5, 1]);
                    range2 = xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[dTable.Rows.Count + 1, dTable.Columns.Count]);
                    range = xlWorkSheet.get_Range(range1, range2);
                    range.Value2 = cellData;
                    range.EntireColumn.AutoFit();

                    // The column names go into row 4, across as many columns as the table has.
                    range3 = xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, 1]);
                    range4 = xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dTable.Columns.Count]);
                    range = xlWorkSheet.get_Range(range3, range4);
                    range.Value2 = headers;
                    range.EntireColumn.AutoFit();

                    // Rows 1 to 3 get title text, each merged across columns A to V.
                    range = xlWorkSheet.get_Range("A1", "A1");
                    range.Value2 = "Report Hard Coded Value";
                    xlWorkSheet.get_Range("A1", "V1").Merge(System.Type.Missing);

                    range = xlWorkSheet.get_Range("A2", "A2");
                    range.Value2 = "Dist Data as per Required ";
                    xlWorkSheet.get_Range("A2", "V2").Merge(System.Type.Missing);

                    range = xlWorkSheet.get_Range("A3", "A3");
                    range.Value2 = "From Date To Date ";
                    xlWorkSheet.get_Range("A3", "V3").Merge(System.Type.Missing);

                    // Row 4 and row number rows+1 are shaded orange; with 10 data rows the second
                    // one is row 11.
                    xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dTable.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
                    xlWorkSheet.get_Range(xlWorkSheet.Cells[dTable.Rows.Count + 1, 1], xlWorkSheet.Cells[dTable.Rows.Count + 1, dTable.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);

                    exp.WriteToLog("After Excel Creation", System.DateTime.Now.ToString());

                    // The name is the user name, a fixed tag and a timestamp with a 12-hour clock
                    // (hh); the folder is created on first use.
                    strFileName = (string)Session["UserName"] + "_UnknownPartyListExcel_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xlsx";
                    strFilePath = Server.MapPath("UnknownPartyList\\");
                    if (!Directory.Exists(strFilePath))
                    {
                        Directory.CreateDirectory(strFilePath);
                    }
                    fileName = strFilePath + strFileName;
                    filename = "UnknownPartyList/" + strFileName;
                    xlWorkSheet.SaveAs(fileName, System.Type.Missing, System.Type.Missing, System.Type.Missing, false, false,
                                       Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                                       System.Type.Missing, System.Type.Missing);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("exceptionExportReportWithExcelObject.aspx.cs:Button1_Click()", ex.ToString());
            }
            finally
            {
                //Quit Excel Application.
                xlApp.Quit();

                // Excel that runs in this process (the interop's stand-in, no COM server) has no COM object to release.
                if (Marshal.IsComObject(xlApp))
                {
                    Marshal.ReleaseComObject(xlWorkBook);
                    Marshal.ReleaseComObject(xlApp);
                }

                xlApp = null;

                //Kill the excel process this request started
                if (xlProcess != null && !xlProcess.HasExited)
                    xlProcess.Kill();
            }
        }
    }

    //function to find whether the value is numeric or not
    public bool IsNumber(string strValue)
    {
        // Accepts any number of leading minus signs followed by one or more digits, commas or
        // dots, so "--5", "," and "1.2.3" all pass and the caller must still parse the value. An
        // empty string fails because + needs at least one character.
        string validatecheque = "^-*[0-9,\\.]+$";
        return Regex.Match(strValue, validatecheque).Success;
    }
}
