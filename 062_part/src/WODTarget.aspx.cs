/*
 * Builds a protected Excel sheet listing every TSM, and loads a filled-in copy back into the
 * TSMWODTarget table. btnGenerate_Click drives Excel through COM interop and writes a period
 * caption into C2 and headers into row 5. From row 6 it writes one row per TSM: the id in hidden
 * column B, the name in C, and a validated, unlocked target cell in D. It then saves the workbook
 * under the WODTarget folder. btnImportExcel_Click opens an uploaded workbook through the ACE OLE
 * DB provider, reads the WODTarget sheet by column position, turns the C2 caption into a date
 * range, and inserts one row for each TSM that has a target. The dropdown handlers disable one
 * choice while the other is selected.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.Data.Odbc;

using System.Data.OleDb;

public class WODTarget : System.Web.UI.Page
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
    protected HtmlForm Form1;

    string fileName = "";
    Excel.Application excelApp;
    string strCol = "";
    string strCol1 = "";

    string strId = "";
    string strLoginId;
    DirectoryInfo dir;
    string fName;
    string subPath = "WODTarget";
    

    Excel.Workbook WB;
    Excel.Worksheet sheet;
    Excel.Range range;
    Excel.Range range1;

    int i, j, k, year;

    public int endRange = 0;

    string strConn, strQuery;

    OdbcDataReader rdr;
    OdbcCommand cmd;

    /// <summary>
    /// Shared by generation and import; each handler opens the connection itself and closes it when
    /// done.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Set to "Y" for a fiscal-year sheet or "M" for a month sheet once the import has read the
    /// caption, and stored with each inserted row.
    /// </summary>
    private string MonthyearFlag="";
    protected void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        if (!Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            // For current year Y, the items offered are "(Y-1)-Y" and "Y-(Y+1)".
            year = DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            ddlFY.Items.Add(((year - 1) + "-" + year));
            ddlFY.Items.Add(year + "-" + (year + 1));
            // k = -1 adds the placeholder, and k = 0..2 adds the current month and the next two as
            // three-letter names, so a month's SelectedIndex minus 1 is its offset from now.
            for (int k = -1; k <= 2; k++)
            {
                if (k == -1)
                {
                    ddlMonth.Items.Add("Select Month");
                }
                else
                {
                    ddlMonth.Items.Add(DateTime.Now.AddMonths(k).ToString("MMM"));
                }
            }

        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Only the case with neither choice is rejected; if both are chosen, the month branch runs
        // second, so its file name and C2 caption win.
        if (ddlFY.SelectedItem.ToString() == "Fiscal Year" && ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            lblErrorMsg.Text = "Please select Fiscal Year or Month.";
            return;
        }

        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            fName = "TSMWODTarget_" + ddlFY.SelectedItem.ToString() + ".xls";
        }
        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            // AddMonths with the same offset gives the right year across a year end: in December,
            // index 2 is January and yields next year.
            fName = "TSMWODTarget_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".xls";
        }
        excelApp = new Excel.ApplicationClass();
        bool failed = false;

        try
        {
           
            WB = (Excel.Workbook)(excelApp.Workbooks.Add(System.Reflection.Missing.Value));
            excelApp.SheetsInNewWorkbook = 1;

            //Check for the directory and create if it doesn't exists
            bool exists = Directory.Exists(Server.MapPath(subPath));
            if (!exists)
                Directory.CreateDirectory(Server.MapPath(subPath));

            //Delete the file if it already exists
            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            // Removes an earlier export with the same name, so the workbook saved in the finally
            // block takes its place.
            foreach (FileInfo f in dir.GetFiles("*.*"))
            {
                fileName = f.Name;
                if (fileName.ToString() == fName.ToString())
                    File.Delete(dir + fileName);
            }

           
            // sheet is an instance field and each request gets a new page object, so on a click it
            // is still null and the workbook's active sheet is used.
            if (sheet != null)
            {
                sheet = (Excel.Worksheet)(WB.Worksheets.Add(System.Reflection.Missing.Value, sheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value));
            }
            else
            {
                sheet = (Excel.Worksheet)WB.ActiveSheet;
            }
            // The sheet name matters, because the import reads the range [WODTarget$A:D].
            sheet.Name = subPath;

            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                range = sheet.get_Range("C2", "C2");
                range.Merge(true);
                range.Font.Bold = true;
                range.ColumnWidth = 40;
                range.Value2 = "Fiscal Year : " + ddlFY.SelectedItem.ToString();
            }
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                range = sheet.get_Range("C2", "C2");
                range.Merge(true);
                range.Font.Bold = true;

                range.ColumnWidth = 40;
                range.Value2 = "Month : " + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
            }

            range = sheet.get_Range("C5", "C5");
            range.Merge(true);
            range.Font.Bold = true;
            range.Value2 = "TSM Name";

            range = sheet.get_Range("B5", "B5");
            range.Merge(true);
            range.Font.Bold = true;
            range.Value2 = "TSMId";

            range = sheet.get_Range("D5", "D5");
            range.Font.Bold = true;
            range.Value2 = "Target";

            // i, j and k track the next row for columns C, B and D; all start at 6, just below the
            // headers in row 5.
            i = 6;
            j = 6;
            k = 6;
            
            
            strQuery = "select Id, Name from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";
            
            con.Open();
            cmd = new OdbcCommand(strQuery, con);
            cmd.Connection = con;
            rdr = cmd.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    endRange = endRange + 1;
                    strCol = "C" + i++;

                    range = sheet.get_Range(strCol, strCol);
                    range.Value2 = rdr["Name"].ToString();

                    strId = "B" + j++;
                    range = sheet.get_Range(strId, strId);
                    // Hides column B, which the import reads back as the TSM id.
                    range.Columns.Hidden = true;
                    range.Value2 = rdr["Id"].ToString();

                    strId = "D" + k++;
                    range1 = sheet.get_Range(strId, strId);
                    //data validation for whole numbers from 1 to 10000
                    range1.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                    // Unlocking the cell leaves only the D target cells editable once Protect runs
                    // below.
                    range1.Locked = false;
                    
                }
            }
            // Protects drawing objects, contents and scenarios, with all Allow options false.
            sheet.Protect(subPath, true, true, true, System.Reflection.Missing.Value, false, false, false, false, false, false, false, false, false, false, false);
        }
        catch (Exception ex)
        {
            failed = true;
            lblErrorMsg.Text = "Unable to generate the file: " + ex.Message;
            
        }
        finally
        {
            if (rdr != null) rdr.Close();
            con.Close();
            if (WB != null)
                WB.Close(!failed, Server.MapPath(subPath + "\\" + fName), System.Reflection.Missing.Value);
            excelApp.Workbooks.Close();
            excelApp.Quit();
        }
    }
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
        string strConnExl;

        // Only the file name part of the client path is kept, and the upload is saved into the
        // WODTarget folder, replacing any earlier file of that name.
        string filename = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string extension = Path.GetExtension(filename);
        if (!string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase))
        {
            lblErrorMsg.Text = "Please select an Excel file.";
            return;
        }
        string SaveLocation = Server.MapPath("WODTarget") + "\\" + filename;
        FileUpload1.PostedFile.SaveAs(SaveLocation);
        string path = Server.MapPath("WODTarget") + "\\" + filename;
        OleDbConnection OleConExcel = new OleDbConnection();
        OdbcCommand OdbcCmd = new OdbcCommand();
        // HDR=NO treats every row as data, so columns are read by position (1 = B id, 2 = C
        // caption or name, 3 = D target); IMEX=1 reads mixed columns as text.
        strConnExl = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
        OleConExcel.ConnectionString = strConnExl;
        OleConExcel.Open();

        OleDbCommand cmdexcel = new OleDbCommand(@"SELECT * FROM [WODTarget$A:D]", OleConExcel);
        OleDbDataReader dexcel = cmdexcel.ExecuteReader();
        String fromDate = "";
        String ToDate = "";
        con.Open();
        // Rows arrive in sheet order, so the C2 caption sets fromDate, ToDate and MonthyearFlag
        // before the TSM rows from row 6 are inserted.
        while (dexcel.Read())
        {
            if (dexcel.GetValue(2).ToString().Contains("Fiscal Year") || dexcel.GetValue(2).ToString().Contains("Month"))
            {
                string myStr = dexcel.GetValue(2).ToString();
                // Length 23 matches "Fiscal Year : " plus "AAAA-BBBB". The four characters after
                // ": " give 01-Apr-AAAA, and the four after the first "-" give 31-Mar-BBBB.
                if (myStr.Length == 23)
                {
                    fromDate = "01-Apr-" + myStr.Substring(myStr.IndexOf(":") + 2, 4);
                    
                    ToDate = "31-Mar-" + myStr.Substring(myStr.IndexOf("-") + 1, 4);
                    
                    MonthyearFlag = "Y";
                }
                // Length 16 matches "Month : " plus "MMM-YYYY". The range runs from the first of
                // that month to one day before the first of the next, so February ends on the 28th
                // or 29th.
                if (myStr.Length == 16)
                {
                    fromDate = "01-" + myStr.Substring(myStr.IndexOf(":") + 2, 3) + "-" + myStr.Substring(myStr.IndexOf("-") + 1, 4);

                    DateTime dt = Convert.ToDateTime(fromDate);
                    

                    fromDate = dt.ToString("dd-MMM-yyyy");
                    DateTime dt1=dt.AddMonths(1);
                    TimeSpan ts = new TimeSpan(24, 00, 00);

                    ToDate = dt1.Subtract(ts).ToString("dd-MMM-yyyy");
                    MonthyearFlag = "M";
                }
            }

            // Skips blank id cells, the TSMId header in row 5, and TSMs with no target entered.
            if (dexcel.GetValue(1).ToString() != "" && dexcel.GetValue(1).ToString() != "TSMId" && dexcel.GetValue(3).ToString() != "")
            {


                string strInsert = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values (?, ?, ?, ?, ?)";
                String tsmid = dexcel.GetValue(1).ToString();
                String target = dexcel.GetValue(3).ToString();

                OdbcCmd = new OdbcCommand(strInsert, con);
                // Ids are left-padded with zeros to 15 characters, so "123" is stored as twelve
                // zeros followed by 123.
                OdbcCmd.Parameters.AddWithValue("@TSMId", tsmid.PadLeft(15, '0'));
                OdbcCmd.Parameters.AddWithValue("@FromDate", fromDate);
                OdbcCmd.Parameters.AddWithValue("@ToDate", ToDate);
                OdbcCmd.Parameters.AddWithValue("@Target", target);
                OdbcCmd.Parameters.AddWithValue("@MonthYearType", MonthyearFlag);
                OdbcCmd.ExecuteNonQuery();
                strInsert = "";
            }
        }
        dexcel.Close();
        OleConExcel.Close();
        con.Close();
    }
}
