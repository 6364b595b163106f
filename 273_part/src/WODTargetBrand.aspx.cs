/*
 * Builds a downloadable Excel template of per-brand targets for each TSM, and loads a filled-in
 * copy of that template back into the database. On generate, brand and user rows come from
 * GenClass queries and are written through Excel interop into a protected sheet. That workbook is
 * saved under the WODTarget folder and streamed back as an attachment. On import, the uploaded
 * file is saved to the same folder and read through an OLE DB adapter; its period label becomes a
 * from/to date range and a flag, and each filled target cell becomes one parameterised INSERT over
 * the page's ODBC connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Data.Odbc;
using System.Drawing;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;

public class WODTargetBrand : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblFY;
    protected DropDownList ddlFY;
    protected Label lblMonth;
    protected DropDownList ddlMonth;
    protected Button btnGenerate;
    protected Label Label1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Label lblErrorMsg;
    protected Label lblMessage;
    protected HtmlForm Form1;

    /// <summary>
    /// Helper used for the scalar and DataSet queries in Page_Load and btnGenerate_Click.
    /// </summary>
    GenClass genObj = new GenClass();
    string fileName = "";
    Excel.Application excelApp;
    string strCol = "", strCol1 = "";
    string strId = "";
    /// <summary>
    /// Used both as the folder under the application root and as the worksheet name; the import
    /// query reads sheet [WODTarget$], so both sides depend on this value.
    /// </summary>
    string subPath = "WODTarget";
    /// <summary>
    /// Set to "Y" for a fiscal-year file or "M" for a month file while the import scans the period
    /// row, then stored as MonthYearType with each inserted target.
    /// </summary>
    string MonthyearFlag = "";
    /// <summary>
    /// Filled on every request from the Settings table; the generate loop compares it with each
    /// BRANDID to replace that brand's header text with a fixed label.
    /// </summary>
    string DefaultSmirId = "";
    /// <summary>
    /// The connection the import inserts run on; it is opened and closed around each single INSERT.
    /// </summary>
    private OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    #region Declaration Section

    string strLoginId;
    DirectoryInfo dir;
    string fName;
    Excel.Workbook WB;
    Excel.Worksheet sheet;
    Excel.Range range, range1;
    /// <summary>
    /// btnGenerate_Click declares its own local k, strCol and strCol1, which hide these fields
    /// inside that method; i and j are the fields.
    /// </summary>
    int i, j, k, year, endRange;

    string strConn, strQuery;
    OdbcDataReader rdr;
    OdbcCommand cmd;

    #endregion

    #region Protected Methods

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)(Session["LoginId"]);
        strConn = ConfigurationManager.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            // In 2024, for example, the list holds "2023-2024" and "2024-2025"; the import parses
            // the first four characters as the start year and the four characters after the dash
            // as the end year.
            year = DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            ddlFY.Items.Add(year - 1 + "-" + year);
            ddlFY.Items.Add(year + "-" + (year + 1));
            ToDateFillMonth();
            ddlMonth.SelectedIndex = 0;
        }
      // Runs on postbacks too, so DefaultSmirId is already set when the generate click handler
      // runs later in the same request.
      DefaultSmirId =  genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select name from Settings where id = 'SMIRNOFF_FLAVOUR_ID'");
    
    }
    
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
       
       
        // Only the case where neither period is chosen is rejected; if both were chosen, the month
        // branch below runs last and its name wins.
        if (ddlFY.SelectedItem.ToString() == "Fiscal Year" && ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            lblErrorMsg.Text = "Please select Fiscal Year or Month.";
            return;
        }
        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            // For example "TSMWODTarget_2024-2025.xls".
            fName = "TSMWODTarget_" + ddlFY.SelectedItem.ToString() + ".xls";
        }

        if (ddlMonth.SelectedItem.ToString() !="Select Month")
        {
            // Month files take the current calendar year, so choosing Apr in 2024 gives
            // "TSMWODTarget_Apr-2024.xls".
            fName = "TSMWODTarget_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.Year + ".xls";
        }    
        

        // Decides both whether the workbook is saved when it is closed in finally and whether the
        // file is sent to the client afterwards.
        bool failed = false;
        excelApp = new Excel.ApplicationClass();
        try
        {
            WB = excelApp.Workbooks.Add(Type.Missing);
            excelApp.SheetsInNewWorkbook = 1;
            // Create a new Excel file and applicate format.
            bool dirExists = Directory.Exists(Server.MapPath(subPath));
            if (!dirExists)
            {
                Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = (new DirectoryInfo(Server.MapPath(subPath + "\\")));

            // Deletes any earlier file with the same name so the save in finally can write the new
            // workbook under that name.
            foreach (System.IO.FileInfo file in dir.GetFiles("*.*"))
            {
                fileName = file.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }
            // A new page object serves each request, so sheet is normally null here and the new
            // workbook's active sheet is used.
            if (sheet != null)
            {
                sheet = ((Excel.Worksheet)WB.Worksheets.Add(System.Reflection.Missing.Value, sheet, System.Reflection.Missing.Value,
                System.Reflection.Missing.Value));
            }
            else
            {
                sheet = (Excel.Worksheet)WB.ActiveSheet;
            }

            // Naming the sheet after subPath is what lets the import find it as [WODTarget$].
            sheet.Name = subPath;

            // Cell C2 holds a "Fiscal Year" or "Month" label and D2 holds its value; the import
            // looks for a cell containing "Year" or "Month" and reads the cell to its right.
            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {

                range = sheet.get_Range("C2", "C2");
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                range.Value2 = "Fiscal Year";
                range.EntireRow.Font.Name = "Verdana";
                range.Font.Size = "10";

                range = sheet.get_Range("D2", "D2");
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                range.Value2 = ddlFY.SelectedItem.ToString();
                range.EntireRow.Font.Name = "Verdana";
                range.Font.Size = "10";
            }
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {

                range = sheet.get_Range("C2", "C2");
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                range.Value2 = "Month";                
                range.EntireRow.Font.Name = "Verdana";
                range.Font.Size = "10";

                range = sheet.get_Range("D2", "D2");
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                range.Value2 = ddlMonth.SelectedItem.ToString() + "-" + System.DateTime.Now.Year;          
                range.EntireRow.Font.Name = "Verdana";
                range.Font.Size = "10";
            }

            // Column A carries user Ids and is hidden; the "TSM_Code" text in its header cell is
            // the marker the import uses to find the header row.
            range = sheet.get_Range("A4", "A4");
            range.Locked = true;
            range.EntireColumn.Hidden = true;
            range.Font.Bold = true;
            range.WrapText = true;
            range.Value2 = "TSM_Code";
            range.Interior.Color = 13395507;
            range.EntireRow.Font.Name = "Verdana";
            range.Font.Size = "10";
            range.Cells.Font.Color = System.Drawing.ColorTranslator.ToOle
       (System.Drawing.Color.White);


            range = sheet.get_Range("B4", "B4");
            range.Locked = true;
            range.Font.Bold = true;
            range.WrapText = true;
            range.Value2 = "TSM Name";
            range.ColumnWidth = 30;
            range.Font.Size = "10";
            range.Interior.Color = 13395507;
            range.Cells.Font.Color = System.Drawing.ColorTranslator.ToOle
       (System.Drawing.Color.White);



            // One column per TSM-relevant brand, starting at column C and following BRANDSEQUENCE
            // order.
            strQuery = "SELECT DISTINCT BRANDID,BRAND,BRANDSEQUENCE FROM PITEM WHERE TSMRELEVANCE ='1' ORDER BY BRANDSEQUENCE";
            DataSet dsBrand = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            i = 3; j = 4;
            string strCol = "", strCol1 = "";
            int k = 67;
            foreach (DataRow dr in dsBrand.Tables[0].Rows)
            {
                // (char)67 is 'C', so the first brand goes to C3 and C4 and the second to D3 and
                // D4. Row 3, which is hidden, holds the BRANDID that the import reads from the row
                // above the header.
                strCol1 = ((char)k).ToString() + i.ToString();
                range = sheet.get_Range(strCol1, strCol1);
                range.EntireRow.Hidden = true;
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                range.Value2 = dr["BRANDID"].ToString();


                strCol = ((char)k).ToString() + j.ToString();
                range = sheet.get_Range(strCol, strCol);
                range.Locked = true;
                range.Font.Bold = true;
                range.WrapText = true;
                if (DefaultSmirId == dr["BRANDID"].ToString())
                {
                    range.Value2 = "SMIRNOFF FLAVOUR";
                }
                else
                {
                    
                    range.Value2 = dr["BRAND"].ToString();
                }
                range.Interior.Color = 13395507;
                
                range.ColumnWidth = 30;
                range.Cells.Font.Color = System.Drawing.ColorTranslator.ToOle
           (System.Drawing.Color.White);
                
                
                range.Font.Size = "10";
                k++;
            }
          // FOR XML PATH('') joins one fragment per brand into a column list such as '' as
          // [BrandA],'' as [BrandB], and the trailing comma is cut off below, so each user row
          // gets an empty column per brand.
          string   strCnt = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
              " SELECT SUBSTRING((SELECT ''''' as [' + BRAND + '],' FROM "
 + "(select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem FOR XML PATH('')),0,1000)");
               strCnt = strCnt.Substring(0, strCnt.Length - 1);
              // Only users listed as a TSMID in TSMHIERARCHY are included, ordered by name; the
              // columns are Id, TSMName, then the empty brand columns.
              strQuery = "select Id, Name as TSMName ," + strCnt + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";

            DataSet ds = new DataSet();
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // Data rows start at row 5 directly under the headers, and each row begins at column A
            // ((char)65).
            j = 5;
            for (; j < ds.Tables[0].Rows.Count + 5; j++)
            {
                k = 65;
                int rw = 0;
                for (int m = 0; m < ds.Tables[0].Columns.Count; m++)
                {
                    strCol = ((char)(k)).ToString() + j.ToString();
                    range = sheet.get_Range(strCol, strCol);                    
                    range.WrapText = true;
                    
                    // Columns 0 and 1 (Id and name) stay locked. Later columns are unlocked and
                    // given decimal validation, so after protection only numeric targets can be
                    // typed into them.
                    if (m > 1)
                    {
                        range.Locked = false;
                        
                        range.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween,
                             int.MinValue, int.MaxValue);
                        range.Validation.ErrorTitle = "Numeric Validation";
                        range.Validation.ErrorMessage = "Enter Numeric Values";
                        range.Validation.ShowError = true;

                    }
                    else
                     range.Locked = true;
                    
                    range.Value2 = ds.Tables[0].Rows[j - 5][m].ToString();
                    range.Font.Name = "Verdana";
                    range.Font.Size = "10";
                    k++;
                    rw++;
                }
            }

                // Protects the sheet with the XlsPassword setting; locked cells become read-only
                // while the unlocked target cells stay editable.
                sheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"],true,true,true, System.Type.Missing,false,false,false,false,false,false,false,false,false, false, false);           
           }

        catch (Exception err)
        {
            failed = true;
            lblErrorMsg.Text = "Unable to generate the file.";
        }

        finally
        {
            // Passing !failed saves the workbook to WODTarget\fName only when generation finished;
            // the Excel process is then quit and its COM object released.
            WB.Close(!failed, Server.MapPath(subPath + "\\" + fName), System.Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            if (System.Runtime.InteropServices.Marshal.IsComObject(excelApp))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
        }


        // After a failure the page returns with the error label set instead of sending a file.
        if (failed)
            return;

        {
            string filePath = "WODTarget\\" + fName;
            string filename = Path.GetFileName(filePath);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Buffer = true;
            Response.AppendHeader("content-disposition", "attachment; filename=" + filename);
            Response.ContentType = "application/msexcel";
            Response.WriteFile(filePath);
            // Response.End stops the request after the file is written, so nothing else is added
            // to the download.
            Response.End();
        }
    }

    #endregion

    #region Private Methods

    #endregion
    
    
    /// <summary>
    /// Choosing a fiscal year disables the month list, and clearing it enables the list again; the
    /// month handler below mirrors this.
    /// </summary>
    protected void ddlFY_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            ddlMonth.Enabled = false;
        }
        else
        {
            ddlMonth.Enabled = true;
        }
    }
 
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            ddlFY.Enabled = false;
        }
        else
        {
            ddlFY.Enabled = true;
        }
    }
    
    
    protected void btnImportExcel_Click(object sender, EventArgs e)
    {

        string connectionstring;
        String str = null;
        string strVal = "";
        string fromdate = "";
        string todate = "";
        int stCnt = 0;
        string localpath = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        string extension = System.IO.Path.GetExtension(localpath);
        // Rejects an empty upload or any extension other than .xls or .xlsx, compared without
        // regard to case.
        if (string.IsNullOrEmpty(localpath) ||
            !(string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase) ||
              string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase)))
        {
            lblErrorMsg.Text = "Please select an Excel file.";
            return;
        }
        string path = Server.MapPath("WODTarget") + "\\" + localpath;
        FileUpload1.PostedFile.SaveAs(path);
        String filepath = Server.MapPath("WODTarget") + "\\" + localpath;
        OleDbConnection con = new OleDbConnection();
        OdbcCommand cmd = new OdbcCommand();  
        // HDR=NO keeps the label and header rows as ordinary data rows, which the scan below needs
        // to find the period and the TSM_Code marker; IMEX=1 is passed as part of the extended
        // properties.
        connectionstring = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", filepath, "Excel 8.0;HDR=NO;IMEX=1");
        con.ConnectionString = connectionstring;
        OleDbDataAdapter oleAdd = new OleDbDataAdapter("SELECT * FROM [WODTarget$]", con);
        DataSet dt = new DataSet();
        oleAdd.Fill(dt);
        // Scans every cell: the period label sets the date range and flag, and the TSM_Code cell
        // records the header row index and ends the scan of that row.
        for (int j = 0; j < dt.Tables[0].Rows.Count; j++)
        {
            for (int x = 0; x < dt.Tables[0].Columns.Count; x++)
            {
                strVal = dt.Tables[0].Rows[j][x].ToString();
                if (strVal != "")
                {
                    if (strVal.Contains("Year"))
                    {
                        // For example "2024-2025" gives fromdate "01-Apr-2024" and todate
                        // "31-Mar-2025".
                        string fromto = dt.Tables[0].Rows[j][x + 1].ToString();
                        fromdate = "01-Apr-" + fromto.Substring(0,4);
                        todate = "31-Mar-" + fromto.Substring(fromto.IndexOf("-")+ 1 , 4);
                        MonthyearFlag = "Y";

                    }
                    else if (strVal.Contains("Month"))
                    {
                        // For example "Apr-2024" becomes "01-Apr-2024" and is parsed with the
                        // current culture; todate is the first of the next month minus one day,
                        // "30-Apr-2024".
                        string month = dt.Tables[0].Rows[j][x + 1].ToString();
                        fromdate = "01-" + month;
                        DateTime date = Convert.ToDateTime(fromdate);
                        fromdate = date.ToString("dd-MMM-yyyy");
                        DateTime nextmonth = date.AddMonths(1);
                        TimeSpan day = new TimeSpan(24, 00, 00);
                        todate = nextmonth.Subtract(day).ToString("dd-MMM-yyyy");
                        MonthyearFlag = "M";
                    }
                    else if (strVal.Contains("TSM_Code"))
                    {
                        stCnt = j;
                        break;
                    }

                    // Inserts only after the header row has been found, only for rows below it and
                    // only from column index 2 on, which are the target columns; empty cells were
                    // already skipped by the check above.
                    if (stCnt != 0 && j > stCnt && x > 1)
                    {
                        str = "INSERT INTO TSMWODTarget (TSMId,BrandId, FromDate, ToDate, Target, MonthYearType) values (?,?,?,?,?,?)";

                        using (OdbcCommand insertCmd = new OdbcCommand(str, this.con))
                        {
                            // TSMId comes from column 0 and BrandId from the hidden row just above
                            // the header in the same column. Both are trimmed and zero-padded to
                            // 15 characters, so "123" becomes "000000000000123".
                            insertCmd.Parameters.AddWithValue("TSMId", dt.Tables[0].Rows[j][0].ToString().Trim().PadLeft(15, '0'));
                            insertCmd.Parameters.AddWithValue("BrandId", dt.Tables[0].Rows[stCnt - 1][x].ToString().Trim().PadLeft(15, '0'));
                            insertCmd.Parameters.AddWithValue("FromDate", fromdate);
                            insertCmd.Parameters.AddWithValue("ToDate", todate);
                            insertCmd.Parameters.AddWithValue("Target", strVal);
                            insertCmd.Parameters.AddWithValue("MonthYearType", MonthyearFlag);
                            // Opened and closed around every single insert; the finally block
                            // closes the connection even when ExecuteNonQuery throws, and the
                            // exception then leaves the handler.
                            this.con.Open();
                            try
                            {
                                insertCmd.ExecuteNonQuery();
                            }
                            finally
                            {
                                this.con.Close();
                            }
                        }
                    }

                }
            }
        }


        // Set once the whole scan ends without an exception.
        lblMessage.Text = "File Imported Sucessfully";
    }

    /// <summary>
    /// These texts become the D2 value of a month template, and the import parses them again with
    /// Convert.ToDateTime, so they must stay parseable month names.
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Select Month");
        ddlMonth.Items.Add("Jan");
        ddlMonth.Items.Add("Feb");
        ddlMonth.Items.Add("Mar");
        ddlMonth.Items.Add("Apr");
        ddlMonth.Items.Add("May");
        ddlMonth.Items.Add("June");
        ddlMonth.Items.Add("July");
        ddlMonth.Items.Add("Aug");
        ddlMonth.Items.Add("Sep");
        ddlMonth.Items.Add("Oct");
        ddlMonth.Items.Add("Nov");
        ddlMonth.Items.Add("Dec");

    }

    
}
