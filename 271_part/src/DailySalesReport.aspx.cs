/*
 * Builds a sales sheet for a chosen salesman, area and month with Excel automation and sends it to
 * the browser as a download. Page_Load makes sure the DailyExcelSheet folder exists and, on first
 * load, fills the salesman and area lists, each led by a prompt item. Export_Click clears that
 * folder and lays out customer names from one query as rows and item sizes from nested queries as
 * columns. It then adds SUM totals, unlocks and validates the entry cells, protects the sheet,
 * saves the workbook into the folder and streams it back. SearchRecord and GetLastColumnName serve
 * it, and the conn, cmd and rdr fields are shared between Export_Click and SearchRecord.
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
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.SqlClient;
using System.Data.Odbc;
using PasswordPolicyCL;
using System.IO;

public partial class DailySalesReport : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Disk path of the DailyExcelSheet folder, mapped again on every request in Page_Load.
    /// </summary>
    string strFilePath = string.Empty;
    #region Declaration
    string strConn;
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// SearchRecord replaces conn and rdr, so after a call conn refers to the connection behind the
    /// reader it returned.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr, rdr1;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        // The login id is spliced into the fillCombo queries to limit the lists to the user's
        // children and mapped areas.
        strLoginId = (string)Session["LoginId"];
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        lblErrorMsg.Text = "";
        try
        {
            // The folder is created here so that Export_Click can list, delete and save files in
            // it.
            strFilePath = Server.MapPath("DailyExcelSheet\\");
            if (!Directory.Exists(strFilePath))
            {
                Directory.CreateDirectory(strFilePath);                   
            }
            strAreaId = (string)Session["UserAreaID"];
            // The lists are filled only on the first request so that selections survive postbacks.
            if (!Page.IsPostBack)
            {
                lblSalesman.Text = cmGen.getLabelName("SALESMAN");
                lblArea.Text = cmGen.getLabelName("AREA");
                fillCombo();
                lblErrorMsg.Text = "";
            }                
        }
        catch (Exception ex)
        {
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
    }

    protected void Export_Click(object sender, EventArgs e)
    {
        // Index 0 is the inserted "Select ..." prompt, so each of the three lists needs a real
        // choice.
        if(ddlArea.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0 && ddlSalesman.SelectedIndex != 0 )
        {
            lblErrorMsg.Text = "";
            Excel.Application xlApp = new Excel.Application();
            xlApp.SheetsInNewWorkbook = 1;
            Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
            Excel.Worksheet oSheet = null;
            Excel.Range oRange = null;
            string strFileName = ddlSalesman.SelectedItem.Text.ToString() + " " + ddlMonth.SelectedItem.Text + DateTime.Today.Year + ".xls";
            strFileName = strFileName.Replace(' ', '_');
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                strFileName = strFileName.Replace(invalidChar, '_');
            }
            string filefullpath = Server.MapPath("DailyExcelSheet\\" + strFileName);
            conn = new OdbcConnection(strConn);
            try
            {
                string strPath = "";
                // Deletes every file in the folder before building, so only the new workbook
                // remains there.
                DirectoryInfo dirInfo = new DirectoryInfo(Server.MapPath("DailyExcelSheet\\"));
                foreach (FileInfo file in dirInfo.GetFiles("*.*"))
                {
                    strPath = dirInfo + file.Name;
                    File.Delete(strPath);
                }
                if (oSheet != null)
                {
                    //Adding new sheet after previously created sheet.  
                    oSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value,
                        oSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {
                    //first time, get the reference to the active sheet from new workbook  
                    oSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                }
                // oSheet is still null here, so the sheet used is the active one, the only sheet
                // since SheetsInNewWorkbook is 1.
                oSheet.Name = "Daily Sales Report";
                //Add table headers going cell by cell.
                oRange = oSheet.Range["A1", "G1"];
                oRange.Merge(true);
                oRange.Font.Bold = true;
                oRange.Value2 = "For The Month: " + ddlMonth.SelectedItem.Text + DateTime.Today.Year;
                oRange = oSheet.Range["A1", "A" + oSheet.Columns.Count];
                string[] headers = new string[] { "SrNo.", "Dealers Name", "Visit Date", "Total", "Value", "Last Visit", "value", "Date" };
                oRange = oSheet.Range["A3", "A3"];
                oRange.ColumnWidth = 10;
                oRange.Value2 = headers[0];
                oRange.Font.Bold = true;
                oRange = oSheet.Range["B3", "B3"];
                oRange.ColumnWidth = 50;
                oRange.Value2 = headers[1];
                oRange.Font.Bold = true;
                oRange = oSheet.Range["C3", "C3"];
                oRange.ColumnWidth = 15;
                oRange.Value2 = headers[2];
                oRange.Font.Bold = true;
                // StartRow ends up as the customer count, EndRow as the row after the last
                // customer, ItemCount as the item heading row (row 2) and ColomnCount as the last
                // used column index.
                int row = 4, rowcount = 1, CustCount=0, StartRow = 0, ItemCount = 0, EndRow = 0;
                string CustomerCell = "", FilterDataCellStart = "", FilterDataCellEnd = "", lastColomnName = "";
                int ColomnCount = 0, ColomnCountForCustomerCode = 0;
                string strCustId = "";
                string strCustName = "";
                string areaCode = "", salesmancode = "";
                areaCode = ddlArea.SelectedValue.ToString();
                salesmancode = ddlSalesman.SelectedValue.ToString();
                string selectQueryForCustomerName = "SELECT distinct Name from USERMASTER,CUSTOMERDIVISIONSALESMAN where USERMASTER.Id=CUSTOMERDIVISIONSALESMAN.CustomerId and USERMASTER.areaid in(select areaid from AreaParentList where AreaParentid like '%' + ? + '%') and CUSTOMERDIVISIONSALESMAN.UserId=?";
                rdr = SearchRecord(strConn, selectQueryForCustomerName, areaCode, salesmancode);
                // Names go down column B from row 4; with three customers they fill B4:B6 and row
                // ends at 7.
                while (rdr.Read())
                {
                    CustCount++;
                    CustomerCell = "B" + row++;
                    oRange = oSheet.Range[CustomerCell, CustomerCell];
                    oRange.Value2 = rdr["Name"].ToString();
                }
                // Closing this reader also closes conn (CommandBehavior.CloseConnection), which
                // must happen before conn is opened again below.
                rdr.Close();
                EndRow = row;
                StartRow = CustCount;
                // With three customers, TOTAL goes in row 8, leaving row 7 blank, and ExportRow 6
                // is the last customer row each SUM covers.
                int TotalCustomer = StartRow + 5;
                int ExportRow = StartRow + 3;
                oRange = oSheet.Range["B" + TotalCustomer, "B" + TotalCustomer];
                oRange.Value2 = "TOTAL";
                oRange.Font.Bold = true;
                CustomerCell = "";
                CustCount = 0;
                row = 4;
                rowcount = 1;
                // Serial numbers 1..StartRow go in column A beside the names, starting at row 4.
                for (int i = 1; i <= StartRow; i++)
                {
                    CustomerCell = "A" + row++;
                    oRange = oSheet.Range[CustomerCell, CustomerCell];
                    oRange.Value2 = i;
                }
                CustomerCell = "";
                ColomnCount = 3;
                string selectQueryForItemCode = "";
                string TempAlias = null; // no alias before the first item: an item without one ("") is not merged with it
                string FirstRowCell = "";
                string MergeStartCell = "";               
                row = 3;
                rowcount = 0;
                // DISTINCT over alias and id, ordered by alias, lists items that share an alias
                // next to each other, which the row-2 merge below relies on.
                selectQueryForItemCode = "select distinct ItemAlias Alias, ItemId Id from PItem order by Alias";
                // conn is the object SearchRecord stored and closed via its reader; it is reopened
                // here, and the one created before the try is no longer referenced.
                conn.Open();
                cmd = new OdbcCommand(selectQueryForItemCode, conn);
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    strCustId = rdr["Id"].ToString();
                    strCustName = rdr["Alias"].ToString();
                    string strQuery = "SELECT DISTINCT SUBGROUPMASTER.Alias FROM PItem INNER JOIN ITEMDETAILS ON PItem.ItemId = ITEMDETAILS.ItemId INNER JOIN SUBGROUPMASTER ON ITEMDETAILS.SubGroupId = SUBGROUPMASTER.Id WHERE (SUBGROUPMASTER.GroupId = 'ITEMSIZE') AND (PItem.ItemId = ?) ORDER BY SUBGROUPMASTER.Alias";
                    // A second connection is used because rdr is still reading item rows on conn.
                    OdbcConnection conn1 = new OdbcConnection(strConn);
                    conn1.Open();
                    cmd = new OdbcCommand(strQuery, conn1);
                    cmd.Parameters.AddWithValue("?", strCustId);
                    rdr1 = cmd.ExecuteReader();
                    bool hasSize = false;
                    while (rdr1.Read())
                    {
                        hasSize = true;
                        // strCustId now holds the size alias; the item id was already bound as the
                        // parameter above, so the query is unaffected.
                        strCustId = rdr1["Alias"].ToString();
                        // Columns start after C (Visit Date), so the first size lands in column D
                        // (index 4).
                        ColomnCount++;
                        ColomnCountForCustomerCode = ColomnCount;
                        lastColomnName = GetLastColumnName(ColomnCountForCustomerCode);
                        CustomerCell = lastColomnName + row;
                        oRange = oSheet.Range[CustomerCell, CustomerCell];
                        oRange.ColumnWidth = 15;
                        oRange.Value2 = strCustId;
                        oRange.Font.Bold = true;
                        FirstRowCell = lastColomnName + (row + 1);
                        // The entry range runs from row 4 to EndRow - 1, the last customer row,
                        // and only whole numbers are accepted there.
                        MergeStartCell = lastColomnName + (EndRow - 1);
                        oRange = oSheet.Range[FirstRowCell, MergeStartCell];
                        oRange.Locked = false;
                        oRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                        oRange.Validation.ErrorTitle = "Numeric Validation";
                        oRange.Validation.ErrorMessage = "Enter Numeric Values";
                        oRange.Validation.ShowError = true;
                        // With no customers ExportRow would be 3, so it is raised to 4 to keep the
                        // SUM range from running backwards.
                        if (StartRow == 0)
                        {
                            ExportRow = 4;
                        }
                        oRange = oSheet.Range[lastColomnName + TotalCustomer, lastColomnName + TotalCustomer];
                        oRange.Value2 = "=SUM(" + lastColomnName + "4:" + lastColomnName + ExportRow + ")";
                        oRange.Font.Bold = true;
                        // Also unlocks the column left of the current size, which makes column C
                        // (Visit Date) editable for the first size.
                        lastColomnName = GetLastColumnName(ColomnCountForCustomerCode - 1);
                        FirstRowCell = lastColomnName + (row + 1);
                        MergeStartCell = lastColomnName + (EndRow - 1);
                        oRange = oSheet.Range[FirstRowCell, MergeStartCell];
                        oRange.Locked = false;
                    }
                    rdr1.Close();
                    conn1.Close();
                    // row stays 3 here, so item aliases go one row above the size headers, in row
                    // 2.
                    ItemCount = row - 1;
                    if (!hasSize) continue; // an item without sizes has no columns to head
                    lastColomnName = GetLastColumnName(ColomnCount); // its alias heads its last size's column
                    // When this item's alias matches the previous one, row 2 is merged from the
                    // previous alias cell to this item's last size column.
                    if (strCustName == TempAlias)
                    {
                        TempAlias = lastColomnName + ItemCount;
                        oRange = oSheet.Range[FilterDataCellEnd, TempAlias];
                        oRange.Merge(true);
                    }
                    CustomerCell = lastColomnName + ItemCount;
                    oRange = oSheet.Range[CustomerCell, CustomerCell];
                    oRange.ColumnWidth = 15;
                    oRange.Value2 = strCustName;
                    oRange.Font.Bold = true;
                    TempAlias = strCustName;
                    FilterDataCellEnd = CustomerCell;
                }
                // The column after the last size column gets "Total" in row 2 and "Value" in row
                // 3, with an entry range and a SUM.
                ColomnCountForCustomerCode++;
                lastColomnName = GetLastColumnName(ColomnCountForCustomerCode);
                CustomerCell = lastColomnName + ItemCount;
                oRange = oSheet.Range[CustomerCell, CustomerCell];
                oRange.ColumnWidth = 30;
                oRange.Value2 = headers[3];
                oRange.Font.Bold = true;
                lastColomnName = GetLastColumnName(ColomnCountForCustomerCode);
                CustomerCell = lastColomnName + row;
                oRange = oSheet.Range[CustomerCell, CustomerCell];
                oRange.ColumnWidth = 30;
                oRange.Value2 = headers[4];
                oRange.Font.Bold = true;
                FirstRowCell = lastColomnName + (row + 1);
                MergeStartCell = lastColomnName + (EndRow - 1);
                oRange = oSheet.Range[FirstRowCell, MergeStartCell];
                oRange.Locked = false;
                oRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                oRange.Validation.ErrorTitle = "Numeric Validation";
                oRange.Validation.ErrorMessage = "Enter Numeric Values";
                oRange.Validation.ShowError = true;
                oRange = oSheet.Range[lastColomnName + TotalCustomer, lastColomnName + TotalCustomer];
                oRange.Value2 = "=SUM(" + lastColomnName + "4:" + lastColomnName + ExportRow + ")";
                oRange.Font.Bold = true;
                // The next column is "value", and its row-2 cell starts the span that will read
                // "Last Visit".
                ColomnCountForCustomerCode++;
                lastColomnName = GetLastColumnName(ColomnCountForCustomerCode);
                CustomerCell = lastColomnName + row;
                oRange = oSheet.Range[CustomerCell, CustomerCell];
                oRange.ColumnWidth = 30;
                oRange.Value2 = headers[6];
                oRange.Font.Bold = true;
                FilterDataCellStart = lastColomnName + ItemCount;
                FirstRowCell = lastColomnName + (row + 1);
                MergeStartCell = lastColomnName + (EndRow - 1);
                oRange = oSheet.Range[FirstRowCell, MergeStartCell];
                oRange.Locked = false;
                oRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                oRange.Validation.ErrorTitle = "Numeric Validation";
                oRange.Validation.ErrorMessage = "Enter Numeric Values";
                oRange.Validation.ShowError = true;
                oRange = oSheet.Range[lastColomnName + TotalCustomer, lastColomnName + TotalCustomer];
                oRange.Value2 = "=SUM(" + lastColomnName + "4:" + lastColomnName + ExportRow + ")";
                oRange.Font.Bold = true;
                // The "Date" column is unlocked but has neither number validation nor a SUM; its
                // row-2 cell ends the "Last Visit" span.
                ColomnCountForCustomerCode++;
                lastColomnName = GetLastColumnName(ColomnCountForCustomerCode);
                CustomerCell = lastColomnName + row;
                oRange = oSheet.Range[CustomerCell, CustomerCell];
                oRange.ColumnWidth = 15;
                oRange.Value2 = headers[7];
                oRange.Font.Bold = true;
                FilterDataCellEnd = lastColomnName + ItemCount;
                FirstRowCell = lastColomnName + (row + 1);
                MergeStartCell = lastColomnName + (EndRow - 1);
                oRange = oSheet.Range[FirstRowCell, MergeStartCell];
                oRange.Locked = false;
                // For example, with sizes in D:E, Total/Value sit in F, value in G and Date in H,
                // and G2:H2 is merged to show "Last Visit".
                oRange = oSheet.Range[FilterDataCellStart, FilterDataCellEnd];
                oRange.Merge(true);
                oRange.Value2 = headers[5];
                oRange.Font.Bold = true;

                // Protects drawing objects, contents and scenarios with every Allow flag false, so
                // only the cells unlocked above can be edited.
                oSheet.Protect("SHEET_PASSWORD", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            }
            catch (Exception ex)
            {
                // Returning here still runs the finally block, so the workbook is saved and Excel
                // quits, but nothing is streamed.
                exp.WriteToLog("DailySalesReport.aspx.cs Class, Export_Click() Event", ex.ToString());
                lblErrorMsg.Text = "Error while exporting";
                return;
            }
            finally
            {
                // Compares the enum's name, so conn is closed only if it is still open, for
                // example after an exception while the item reader was active.
                if (conn.State.ToString() == "Open")
                {
                    conn.Close();
                }
                // Saves the workbook under the same name as strFileName before Excel is quit, so
                // the file exists for the response below.
                xlWorkBook.Close(true, Server.MapPath("DailyExcelSheet\\" + strFileName), Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();
            }
            string strPath1 = "DailyExcelSheet\\" + strFileName;
            string strFileName1 = Path.GetFileName(strPath1);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Buffer = true;
            // The attachment header makes the browser download the file under its generated name
            // instead of showing it.
            Response.AppendHeader("content-disposition", "attachment; filename=" + strFileName1);
            Response.ContentType = "application/msexcel";
            Response.WriteFile(strPath1);
            // Ends the response so no page markup follows the file bytes.
            Response.End();
        }
        else
        {
            lblErrorMsg.Text = "Select All Controls";
        }            
    }

    private void fillCombo()
    {
        // The filter text is appended after FROM by FillDropDown, and the rows bind with Name
        // shown and id as value.
        ddlSalesman.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where Type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) ORDER BY NAME");
        ddlSalesman.DataTextField = "Name";
        ddlSalesman.DataValueField = "id";
        ddlSalesman.DataBind();
        // The prompt is the label text without its last two characters; for example, "Salesman :"
        // gives "Select Salesman". A label shorter than two characters would throw.
        ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));

        ddlArea.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where Groupid='AREA' and id in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME");
        ddlArea.DataTextField = "Name";
        ddlArea.DataValueField = "id";
        ddlArea.DataBind();
        ddlArea.Items.Insert(0, "Select " + lblArea.Text.Substring(0, lblArea.Text.Length - 2));
    }

    /// <summary>
    /// Calls the parameterised overload with no parameters.
    /// </summary>
    protected OdbcDataReader SearchRecord(string ConnectString, string strQuery)
    {
        return SearchRecord(ConnectString, strQuery, new string[0]);
    }

    /// <summary>
    /// Binds the parameters to the '?' markers in the given order and returns an open reader whose
    /// Close also closes the connection.
    /// </summary>
    private OdbcDataReader SearchRecord(string ConnectString, string strQuery, params string[] parameters)
    {
        // These Session values record how far the call got before any failure.
        Session["ErrorLocation"] = "DailySalesReport.aspx.cs Class, SearchRecord() Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            conn = new OdbcConnection(ConnectString);
            conn.Open();

            cmd = new OdbcCommand(strQuery, conn);
            foreach (string parameter in parameters)
            {
                cmd.Parameters.AddWithValue("?", parameter);
            }
            rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            Session["ErrorPosition"] = "After ExecuteReader()";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DailySalesReport.aspx.cs Class, SearchRecord() Event", ex.ToString());
        }
        finally
        {
            // The connection is closed here only when no open reader holds it; otherwise the
            // caller closes it by closing the reader.
            if (rdr == null || rdr.IsClosed)
            {
                cmd.Dispose();
                conn.Close();
            }
        }
        return rdr;
    }

    /// <summary>
    /// Turns a 1-based column index into Excel letters, valid from 1 to 702 (A to ZZ).
    /// </summary>
    private string GetLastColumnName(int lastColumnIndex)
    {
        string lastColumnName = "";
        if (lastColumnIndex > 26)
        {
            // The first letter is (n - 1) / 26: 27 → 1 → 'A', 52 → 1 → 'A' and 53 → 2 → 'B'.
            var modifyCol1 = Convert.ToChar(64 + ((lastColumnIndex - 1) / 26));
            // The second letter is n % 26, where 0 stands for 26: 27 → 'A' gives "AA", 52 → 'Z'
            // gives "AZ" and 53 → 'A' gives "BA".
            var modifyCol2 = Convert.ToChar(64 + (((lastColumnIndex % 26) == 0) ? 26 : (lastColumnIndex % 26)));
            lastColumnName = modifyCol1.ToString() + modifyCol2.ToString();
        }
        else
        {
            lastColumnName = Convert.ToChar(64 + lastColumnIndex).ToString();
        }
        return lastColumnName;
    }
}
