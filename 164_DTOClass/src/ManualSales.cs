/*
 * Builds Excel workbooks through Office COM automation and stores manual sales entries through
 * ODBC. The Export part either writes text to a file and re-saves it through Excel, or lays a
 * DataSet out on a new worksheet with a title block, optional header row and typed cell values,
 * then saves on close, quits Excel and releases the COM objects. ManualSalesClass follows the same
 * pattern as the purchase code for MANUALSALESENTRY: a transactional insert or update chosen by a
 * flag, plus query helpers that run caller-supplied SQL and log failures through an Export
 * instance instead of throwing.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Web.UI;

public partial class Export
{
    /// <summary>
    /// Replaces the file at strFilePath with the text in abc, then, when strexcelfileextension is
    /// exactly "xls" or "xlsx" (case-sensitive, no dot), reopens it in Excel and saves it as a
    /// workbook; any other extension leaves the plain text file.
    /// </summary>
    public void AddExcelObject(string strFilePath, string abc, string strexcelfileextension)
    {
        try
        {

            // Deleting first matters because AppendText would otherwise add to the old content.
            if (System.IO.File.Exists(strFilePath))
            {
                System.IO.File.Delete(strFilePath);
            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // AppendText creates the file, since it no longer exists at this point.
            System.IO.StreamWriter sw = System.IO.File.AppendText(strFilePath);
            sw.WriteLine(abc);
            sw.Close();
          
            // Both branches call the same method; the saved format is chosen there from the ending
            // of strFilePath, not from this argument.
            if (strexcelfileextension.Equals("xls"))
            {
                SaveAsExcel(strFilePath);
            }
            if (strexcelfileextension.Equals("xlsx"))
            {
                
                SaveAsExcel(strFilePath);
                
            }

         

        }
        catch (OdbcException ex)
        {
            WriteToLog("AddExcelObject", ex.ToString());
        }

    }

    /// <summary>
    /// Opens the file in a new Excel instance and saves it over itself, as an Open XML workbook
    /// when the path ends in ".xlsx" in any letter case and in the older normal workbook format
    /// otherwise, so text Excel can parse becomes a real workbook. Example: "report.XLSX" uses
    /// xlOpenXMLWorkbook, "report.xls" uses xlWorkbookNormal.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application xlApp;
            Excel.Workbook xlWorkBook;

            xlApp = new Excel.Application();
            // This setting applies to workbooks Excel creates; an opened file keeps its own
            // sheets.
            xlApp.SheetsInNewWorkbook = 1;

            // Type.Missing fills every optional COM argument so Excel uses its defaults.
            xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Alerts are turned off so saving over the opened file does not stop at an overwrite
            // prompt.
            xlApp.DisplayAlerts = false;
            // The two false arguments turn off read-only recommendation and backup creation;
            // xlLocalSessionChanges keeps this session's content if a save conflict arises.
            xlWorkBook.SaveAs(strFilePath, strFilePath.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? Excel.XlFileFormat.xlOpenXMLWorkbook : Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false,
                            Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            xlApp.DisplayAlerts = true;

            // Closes with SaveChanges true at the same path, then closes any remaining workbooks
            // and quits Excel.
            xlWorkBook.Close(true, strFilePath, Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.Quit();

           
        }
        catch (OdbcException ex)
        {
            WriteToLog("SaveAsExcel", ex.ToString());
        }

    }


    /// <summary>
    /// Writes the first table of ds to a new one-sheet workbook that is saved to strFilePath when
    /// it closes. Rows 1 to 6 hold CName, ReportTitle, a "Generated on" timestamp, Control, WC and
    /// Criteria, each merged across all data columns; row 7 takes the column names when
    /// isColumnHeader is true; data starts at row 8. Example: 10 rows and 3 columns give titles in
    /// A1:C6, a header in A7:C7 and data in A8:C17.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        try
        {
            int iCol = 0;
            int iRow = 0;
            int counterRow = 0;
            int counterColumn = 0; double result;
            string strValue = string.Empty;
            bool isnum;
            DateTime dtd;
            DataTable objTable;
            // ds must hold at least one table; only Tables[0] is exported.
            objTable = ds.Tables[0];

            Excel.Application excel;
            Excel.Workbook excelworkBook;
            Excel.Worksheet excelSheet;

            object misValue = System.Reflection.Missing.Value;

            excel = new Excel.Application();
            excel.SheetsInNewWorkbook = 1;

            // Workbooks.Add with a missing template creates a default workbook, which
            // SheetsInNewWorkbook limits to the single sheet used below.
            excelworkBook = excel.Workbooks.Add(misValue);
            excelSheet = (Excel.Worksheet)excelworkBook.Worksheets.get_Item(1);
            string strDate;
            // Day, short month name, year and 24-hour time, taken from the server clock.
            strDate = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            

            try
            {
                // The order of this array is the order of the six title rows.
                string[] arrtitle = { CName, ReportTitle, "Generated on " + strDate, Control, WC, Criteria };
                string[,] array = new string[objTable.Rows.Count + arrtitle.Length + 1, 1];
                // Sized one row beyond the data rows; the final range write uses the same height,
                // so that spare null row leaves the sheet row after the data blank.
                Object[,] data = new Object[objTable.Rows.Count + 1, objTable.Columns.Count];
                string[,] columnHeader = new string[1, objTable.Columns.Count];

                int j = 0, i1 = 0;
                // i1 is incremented before the range is built, so the loop writes rows 1 to 6.
                foreach (var val in arrtitle)
                {

                    array[i1, j] = val;

                    i1++;

                  
                    // Spans cell A of this row through the column matching the table's last
                    // column; Merge(true) merges each row of that span separately.
                    excelSheet.get_Range("A" + i1, excelSheet.get_Range(excelSheet.Cells[i1, 1], excelSheet.Cells[i1, objTable.Columns.Count])).Merge(true);
                    excelSheet.get_Range("A" + i1, excelSheet.get_Range(excelSheet.Cells[i1, 1], excelSheet.Cells[i1, objTable.Columns.Count])).Value2 = val;

                }

                // Colors the whole six-row title block, from A1 to row 6 of the last column.
                excelSheet.get_Range("A" + 1, excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[6, objTable.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);


                string strDatetime = string.Empty;
                if ((objTable.Rows.Count > 0))
                {
                    foreach (DataRow dr in objTable.Rows)
                    {
                        // counterColumn advances only during the first row, while column names are
                        // collected; with an empty table, no names are collected and the header
                        // row stays blank.
                        counterColumn = 0;
                        iCol = 0;
                        counterRow++;

                        foreach (DataColumn dc in objTable.Columns)
                        {
                            strDatetime = string.Empty;
                            if (counterRow == 1)
                            {
                                columnHeader[0, counterColumn] = objTable.Columns[counterColumn].ColumnName;
                                counterColumn++;
                            }
                            // DBNull and empty values both become an empty string.
                            if (!string.IsNullOrEmpty(dr[dc].ToString()))
                            {
                                strValue = dr[dc].ToString();
                            }
                            else
                            {
                                strValue = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(strValue) && double.TryParse(strValue, out result))
                            {
                                isnum = strValue.ToCharArray().All(ch => char.IsDigit(ch) || ch == '.');
                                if (isnum && strValue.Contains("."))
                                {
                                    data[iRow, iCol] = Math.Round(Convert.ToDecimal(strValue), 3);
                                }
                                else
                                {
                                    data[iRow, iCol] = Convert.ToDouble(strValue);
                                }


                            }
                            else if (!string.IsNullOrEmpty(strValue) && DateTime.TryParse(strValue, out dtd) == true && string.IsNullOrEmpty(strDateFormatType))
                            {
                                strDatetime = dtd.ToString("dd-MMM-yyyy HH:mm:ss");
                                data[iRow, iCol] = strDatetime.ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strValue) && DateTime.TryParse(strValue, out dtd) == true && !string.IsNullOrEmpty(strDateFormatType))
                            {
                                strDatetime = dtd.ToString(strDateFormatType);
                                data[iRow, iCol] = strDatetime.ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strValue))
                            {
                                data[iRow, iCol] = strValue.ToString().Trim();
                            }
                            else
                            {
                                data[iRow, iCol] ="";
                            }
                            iCol++;
                        }

                        iRow++;
                    }
                }

              
                // The header row sits just below the six title rows, at row 7.
                if (isColumnHeader)
                {
                    excelSheet.get_Range(excelSheet.Cells[arrtitle.Length + 1, 1], excelSheet.Cells[arrtitle.Length + 1, objTable.Columns.Count]).Value2 = columnHeader;

                    /*Formatting for column header row*/
                    excelSheet.get_Range(excelSheet.Cells[arrtitle.Length + 1, 1], excelSheet.Cells[arrtitle.Length + 1, objTable.Columns.Count]).Font.Bold = true;

                    excelSheet.get_Range(excelSheet.Cells[arrtitle.Length + 1, 1], excelSheet.Cells[arrtitle.Length + 1, objTable.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
                }

                // Sets the text format "@" on every cell from row 1 through the last row of the
                // data range before the values are written.
                excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[objTable.Rows.Count + arrtitle.Length + 2, objTable.Columns.Count]).NumberFormat = "@";
                // One bulk assignment of the object array fills the block from row 8, the title
                // rows plus the header row plus one, through row count + 8.
                excelSheet.get_Range(excelSheet.Cells[arrtitle.Length + 2, 1], excelSheet.Cells[objTable.Rows.Count + arrtitle.Length + 2, objTable.Columns.Count]).Value2 = data;
                // Widens every column that the data range touches to fit its contents.
                excelSheet.get_Range(excelSheet.Cells[arrtitle.Length + 2, 1], excelSheet.Cells[objTable.Rows.Count + arrtitle.Length + 2, objTable.Columns.Count]).EntireColumn.AutoFit();
                WriteToLog("", "Excel downloaded successfully");

                
            }

            catch (Exception ex)
            {
                WriteToLog("Excel downloaded failed", ex.ToString());
                WriteToLog("GenerateExcelUsingExcelObject()", "Error at row number=" + counterRow + " and column Number=" + counterColumn + " and value =" + strValue);

            }
            finally
            {
                // The workbook is saved here on close whether or not filling succeeded; Excel is
                // then quit and the application, workbook and sheet references are released.
                excelworkBook.Close(true, strFilePath, Type.Missing);
                excel.Workbooks.Close();
                excel.Quit();
                releaseObject(excel);
                releaseObject(excelworkBook);
                releaseObject(excelSheet);
            }

        }
        catch (OdbcException ex)
        {
            WriteToLog("GenerateExcelUsingExcelObject()", ex.ToString());
        }

    }

    /// <summary>
    /// Releases one COM reference to the given Excel object through its runtime wrapper, then
    /// forces a garbage collection so the remaining wrappers are collected and the Excel process
    /// can end after Quit; failures are logged and not thrown.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
           
        }
        catch (Exception ex)
        {
             WriteToLog("Excel object not released", ex.ToString());
        }
        finally
        {
            GC.Collect();
        }

    }

}
public class ManualSalesClass
{
    /// <summary>
    /// Logger used by the read methods.
    /// </summary>
    Export exp = new Export();
	public ManualSalesClass()
	{
	}
    /// <summary>
    /// Flag '0' inserts and any other character updates the row whose Id is mId. Each text argument
    /// is trimmed, so all except mId must be non-null, and lastEditDate may be null only on insert.
    /// </summary>
    public void Update(string ConnectionString, string mId, string DistributorId, string VoucherNumber, string VoucherDate, string CustomerId, string ItemId, string SaleQuantity, string FreeQuantity, string ChalanNumber, string ChalanDate, string CustomerCode, string ItemCode, string PriceToStockiest, string ExpiryDate, string lastEditDate,char Flag)
    {
        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction Trans = null;
        string strsql = "";
        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            Trans = Con.BeginTransaction();
            cmd.Connection = Con;
            cmd.Transaction = Trans;
            if (Flag == '0')
            {
                // The column list is named here, so the fourteen markers bind to these columns in
                // order and InsertedDate comes from the server's getdate().
                strsql = "INSERT INTO MANUALSALESENTRY (DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest,ExpiryDate,LastEditDate,InsertedDate) Values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,getdate())";
                cmd.CommandText = strsql;
                cmd.Parameters.AddWithValue("DistributorId", DistributorId.Trim());
                cmd.Parameters.AddWithValue("VoucherNumber", VoucherNumber.Trim());
                cmd.Parameters.AddWithValue("VoucherDate", VoucherDate.Trim());
                cmd.Parameters.AddWithValue("CustomerId", CustomerId.Trim());
                cmd.Parameters.AddWithValue("ItemId", ItemId.Trim());
                cmd.Parameters.AddWithValue("SaleQuantity", SaleQuantity.Trim());
                cmd.Parameters.AddWithValue("FreeQuantity", FreeQuantity.Trim());
                cmd.Parameters.AddWithValue("ChalanNumber", ChalanNumber.Trim());
                cmd.Parameters.AddWithValue("ChalanDate", ChalanDate.Trim());
                cmd.Parameters.AddWithValue("CustomerCode", CustomerCode.Trim());
                cmd.Parameters.AddWithValue("ItemCode", ItemCode.Trim());
                cmd.Parameters.AddWithValue("PriceToStockiest", PriceToStockiest.Trim());
                cmd.Parameters.AddWithValue("ExpiryDate", ExpiryDate.Trim());
                cmd.Parameters.AddWithValue("LastEditDate", lastEditDate ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
            else
            {
                // ISNULL makes a missing IsDelete count as 0, so only rows with IsDelete of 0 or
                // null are updated; an Id that matches a deleted row changes nothing and raises no
                // error.
                strsql = "UPDATE MANUALSALESENTRY Set DistributorId=?,VoucherNumber=?,VoucherDate=?,CustomerId=?,ItemId=?,SaleQuantity=?,FreeQuantity=?,ChalanNumber=?,ChalanDate=?,CustomerCode=?,ItemCode=?,PriceToStockiest=?,ExpiryDate=?,LastEditDate=? where Id=? and ISNULL(IsDelete, 0) = 0";
                cmd.CommandText = strsql;
                cmd.Parameters.AddWithValue("DistributorId", DistributorId.Trim());
                cmd.Parameters.AddWithValue("VoucherNumber", VoucherNumber.Trim());
                cmd.Parameters.AddWithValue("VoucherDate", VoucherDate.Trim());
                cmd.Parameters.AddWithValue("CustomerId", CustomerId.Trim());
                cmd.Parameters.AddWithValue("ItemId", ItemId.Trim());
                cmd.Parameters.AddWithValue("SaleQuantity", SaleQuantity.Trim());
                cmd.Parameters.AddWithValue("FreeQuantity", FreeQuantity.Trim());
                cmd.Parameters.AddWithValue("ChalanNumber", ChalanNumber.Trim());
                cmd.Parameters.AddWithValue("ChalanDate", ChalanDate.Trim());
                cmd.Parameters.AddWithValue("CustomerCode", CustomerCode.Trim());
                cmd.Parameters.AddWithValue("ItemCode", ItemCode.Trim());
                cmd.Parameters.AddWithValue("PriceToStockiest", PriceToStockiest.Trim());
                cmd.Parameters.AddWithValue("ExpiryDate", ExpiryDate.Trim());
                cmd.Parameters.AddWithValue("LastEditDate", lastEditDate.Trim());
                // Added last to match the Id=? marker; a null mId becomes an empty string.
                cmd.Parameters.AddWithValue("Id", mId ?? string.Empty);
                cmd.ExecuteNonQuery();
               
            }
            // Committed only after the statement succeeds; an ODBC error rolls it back below and
            // is rethrown.
            Trans.Commit();
        }
        catch (OdbcException err)
        {
            // Trans is null when Open or BeginTransaction failed, leaving nothing to roll back.
            if (Trans != null)
            {
                Trans.Rollback();
            }
            err.Message.ToString();
            Console.WriteLine(err.Message.ToString());
            throw;
        }
        finally
        {
            if ((Con.State == ConnectionState.Open))
            {
                Con.Close();

            }
        }

    }
      /// <summary>
      /// Runs tableName as the SELECT text and returns every result set; any exception is logged
      /// and the DataSet is returned as filled so far.
      /// </summary>
      public DataSet Search(string ConnectionString, string tableName)
    {
        OdbcConnection Con = new OdbcConnection(ConnectionString);
        DataSet ds = new DataSet();
        try
        {
            Con.Open();
            string query = "";
            query = tableName;
            OdbcDataAdapter da = new OdbcDataAdapter(query, Con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            Con.Close();
        }
        catch (Exception err)
        {
            exp.WriteToLog("ManualSalesClass.cs :Search Operation ", err.ToString());
        }
        finally
        {
            if ((Con.State == ConnectionState.Open))
            {
                Con.Close();

            }
        }
        return ds;
    
    }
      /// <summary>
      /// Runs TableName as the SQL text and returns the first column of the first row as text; it
      /// returns an empty string when there are no rows or any exception is logged.
      /// </summary>
      public string AssignToDropDown(string connectionString, string TableName)
      {
          string strValue = string.Empty;
          OdbcConnection Con = new OdbcConnection(connectionString);
          try
          {
              Con.Open();
              OdbcCommand cmd = new OdbcCommand();
              cmd.Connection = Con;
              cmd.CommandText = TableName;
              OdbcDataReader dr;
              dr = cmd.ExecuteReader();
              if (dr.HasRows && dr.Read())
              {
                  // A DBNull value becomes an empty string through ToString.
                  strValue=dr.GetValue(0).ToString();
              }
              Con.Close();
          }
          catch (Exception err)
          {
              exp.WriteToLog("ManualSalesClass.cs :AssignToDropDown Operation ", err.ToString());
          }
          finally
          {
              if ((Con.State == ConnectionState.Open))
              {
                  Con.Close();
              }
          }
          return strValue;
      }
    /// <summary>
    /// Works like Search, but the first result table is named after the SQL text itself, so callers
    /// find it as ds.Tables[sameSql]; further result sets get that name with 1, 2 and so on
    /// appended.
    /// </summary>
    public DataSet FillDropDown(string connectionString,string TableName)
    {
        DataSet ds = new DataSet();
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            conn.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            conn.Close();
        }
        catch (Exception err)
        {
            exp.WriteToLog("ManualSalesClass.cs :FillDropDown Operation ", err.ToString());
        }
        finally
        {
            if ((conn.State == ConnectionState.Open))
            {
                conn.Close();

            }
        }
        return ds;

    }
}
