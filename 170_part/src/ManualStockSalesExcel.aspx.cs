/*
 * Builds a protected Excel worksheet for one distributor and date range, and reads order workbooks
 * back into the database. Page_Load fills the distributor list and default dates on the first
 * request, and on every request it loads the visible column definitions from
 * ManualStockAndSalesDesign into the heading and id arrays. btnCreateExcel_Click uses those arrays
 * from the same request. It lists the distributor's items down column A, adds a column for each
 * visible design id from 2 to 18 in fixed order, fills some columns from the database, leaves
 * input columns unlocked with whole-number validation, writes formula columns and puts hidden ids
 * in X to Z, then saves the file and streams it to the browser. ImportExcel drives Excel through
 * COM, creates one order per sheet through pr_ImportOrder and one detail through pr_ImportDetails
 * for each positive quantity cell, and logs failed cells to importorderlog.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
public partial class ManualStockSalesExcel : System.Web.UI.Page
{
    private string strConn;
    private string strLoginId;
    private Order order = new Order();
    private GenClass cmGen = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Descriptions of the visible design rows, in the order Page_Load reads them; index i pairs
    /// with strDynIds[i], and the array has room for 18 entries.
    /// </summary>
    public string[] strHeading = new string[18];
    /// <summary>
    /// Item ids for the chosen distributor, stored from index 1 so that index k belongs to sheet
    /// row k + 3; index 0 is left unused.
    /// </summary>
    public string[] strIds = new string[150];
    /// <summary>
    /// Design ids, as text, of the visible rows, parallel to strHeading; the click handler scans
    /// the first finalCount entries for each id from "2" to "18" to decide which columns to build.
    /// </summary>
    public string[] strDynIds = new string[150];
    /// <summary>
    /// Visible flag text of every design row above id 1, hidden ones included, in read order, so an
    /// index here need not match the same index in strDynIds.
    /// </summary>
    public string[] strDynVisible = new string[150];
    string strCmd = "";
    /// <summary>
    /// Character code of the sheet column being filled, turned into a letter by a char cast: 65 is
    /// "A", which holds the item names, and each built data column adds one, so the first data
    /// column is "B".
    /// </summary>
    int columnNo = 65;
    /// <summary>
    /// Scratch text for the formulas: each holds a cell reference such as "J4", or "0" when the
    /// referenced column is not shown.
    /// </summary>
    string temp = "";
    string temp1 = "";
    string temp3 = "";
    private Report rpt = new Report();
    private OdbcConnection conn;
    /// <summary>
    /// cmd and rdr are reassigned for each query in the click handler rather than kept one per
    /// query.
    /// </summary>
    private OdbcCommand cmd;
    private OdbcDataReader rdr;
    private OdbcDataReader rdr1;
    private OdbcConnection con;
    private string sConnectionString;
    private string strQuery;
    /// <summary>
    /// Set when a column that a later formula step depends on has been built; it is cleared before
    /// each new group, so each formula block responds only to its own group.
    /// </summary>
    private bool insert;
    /// <summary>
    /// Number of visible design rows loaded in Page_Load; it bounds every loop over strHeading and
    /// strDynIds.
    /// </summary>
    private int finalCount;
    /// <summary>
    /// Character codes of the columns for ids 10, 7, 8, 9, 11, 12, 13 and 14 (ColTSTK, ColTR,
    /// ColOI, ColSR, ColOPG, ColSLS, ColSOS, ColTSLS); 0 means that column is not shown, and the
    /// formulas then use the literal 0 in its place.
    /// </summary>
    private int ColTSTK;
    private int ColTR;
    private int ColOI;
    private int ColSR;
    private int ColOPG;
    private int ColSLS;
    private int ColSOS;
    private int ColTSLS;
    /// <summary>
    /// Item index shared by the per-item query loops, running from 1 to j - 1.
    /// </summary>
    private int loop;

    /// <summary>
    /// Runs on every request before any button handler, so the design arrays and finalCount are
    /// always reloaded; the distributor list and default dates are filled only on the first
    /// request, since view state carries them across postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each button disables itself in the browser and then posts back through the generated
            // __doPostBack call, because a disabled button would not submit by itself; this blocks
            // a second click while the first request is running.
            btnCreateExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnCreateExcel, "").ToString());
            btnImport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnImport, "").ToString());
            // The connection is opened here and closed in the finally block; the click handler
            // reopens it when it needs it.
            strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
            lblMsg.Text = "";
            strLoginId = (string)(Session["LoginId"]);
            con = new OdbcConnection(strConn.Trim());
            con.Open();
            string Userareaid = (string)(Session["UserAreaID"]);
            bool Visible;
            if (Page.IsPostBack == false)
            {
                lblDistributor.Text = "Select " + cmGen.getLabelName("DISTRIBUTOR");
                // Lists the distributors whose area is among the areas whose AreaParentId text
                // contains any area id mapped to the logged-in user; single quotes in the login id
                // are doubled before it goes into the SQL text.
                ddlStockSales.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid  ORDER BY NAME");
                ddlStockSales.DataTextField = "Name";
                ddlStockSales.DataValueField = "Id";
                ddlStockSales.DataBind();
                // This placeholder sits at index 0, and the click handler only builds a sheet when
                // SelectedIndex is not 0.
                ddlStockSales.Items.Insert(0, "--Select--");

                // Default From date is the first day of the previous month; in January the month
                // is set to 12 with the current year.
                DateTime previousDate;
                if (DateTime.Now.Month == 1)
                {
                    previousDate = new DateTime(DateTime.Now.Year, 12, 1);
                }
                else
                {
                    previousDate = new DateTime(DateTime.Now.Year, (DateTime.Now.Month - 1), 1);
                }

                previousDate = previousDate.AddDays(-(previousDate.Day - 1));

                txtFromDate.Text = previousDate.ToString("dd-MMM-yyyy");

                if (DateTime.Now.Month == 1)
                {
                    previousDate = new DateTime(DateTime.Now.Year, 12, 1);
                }
                else
                {
                    previousDate = new DateTime(DateTime.Now.Year, (DateTime.Now.Month - 1), 1);
                }
                // Moving to the first of the next month and stepping back by its day number gives
                // the last day of the month. Example on 15 March 2024: 1 Feb, then 1 Mar, minus 1
                // day gives 29-Feb-2024, while From shows 01-Feb-2024.
                previousDate = previousDate.AddMonths(1);
                previousDate = previousDate.AddDays(-(previousDate.Day));

                txtToDate.Text = previousDate.ToString("dd-MMM-yyyy");
            }

            // Rows above id 1 describe the sheet columns; row 1 describes the item list and is
            // read in the click handler.
            strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";

            cmd = new OdbcCommand(strQuery, con);
            rdr = cmd.ExecuteReader();
            int i = 0;
            finalCount = 0;
            while (rdr.Read())
            {
                // Boolean.Parse accepts only true or false text in any case; any other value
                // throws and ends the load in the catch.
                Visible = Boolean.Parse(rdr["Visible"].ToString());
                if (Visible == true)
                {
                    // Only visible rows take a slot, so i and finalCount stay equal and both count
                    // visible columns only.
                    strHeading[i] = rdr["Description"].ToString();
                    strDynIds[i] = rdr["Id"].ToString();
                    i++;
                    finalCount++;
                }
            }
            cmd.Dispose();
            rdr.Close();

            strQuery = "";
            // A second pass over the same rows records the flag of every row, hidden ones
            // included.
            strQuery = "select Visible from ManualStockAndSalesDesign where id > 1";
            i = 0;
            cmd = new OdbcCommand(strQuery, con);
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                strDynVisible[i] = rdr["Visible"].ToString();
                i++;
            }

        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the arrays keep whatever was filled before
            // the failure.
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closing here means the click handler, which runs later in the same request, finds
            // the connection closed and reopens it.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Builds the sheet only when a distributor is chosen and both dates validate, then sends the
    /// saved file. It relies on Page_Load having filled strHeading, strDynIds, strDynVisible and
    /// finalCount earlier in the same request.
    /// </summary>
    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlStockSales.SelectedIndex != 0)
            {
                bool dateValidated = true;
                bool dateValidated1 = true;
                // An 11-character date such as 05-Mar-2024 is checked against a two-digit day; a
                // shorter one such as 5-Mar-2024 is checked against a one-digit day.
                if (txtFromDate.Text.Length == 11)
                {
                    dateValidated = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    dateValidated = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                }
                if (txtToDate.Text.Length == 11)
                {
                    dateValidated1 = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    dateValidated1 = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                }
                if (dateValidated && dateValidated1 != false)
                {
                    // Starts an Excel instance through COM; the inner finally saves the workbook
                    // and quits Excel whether or not the build succeeds.
                    Excel.Application exapp = new Excel.Application();
                    exapp.SheetsInNewWorkbook = 1;
                    Excel.Workbook exWorkbook = exapp.Workbooks.Add(System.Type.Missing);
                    Excel.Worksheet exsheet = null;
                    Excel.Range exRange = null;
                    string distributorName = ddlStockSales.SelectedItem.Text.ToString();
                    // The file name is the distributor name plus the From date with spaces turned
                    // into underscores, e.g. "Dist One 01-Feb-2024.xls" becomes
                    // "Dist_One_01-Feb-2024.xls".
                    string fileName = ddlStockSales.SelectedItem.Text.ToString() + " " + txtFromDate.Text + ".xls";
                    fileName = fileName.Replace(' ', '_');
                    string selExcelFile = Server.MapPath("ManualExcelSheet\\" + fileName);
                    try
                    {
                        string filePath = "";
                        DirectoryInfo curDirInfo = new DirectoryInfo(Server.MapPath("ManualExcelSheet\\"));
                        // Every file already in the ManualExcelSheet folder is deleted before the
                        // new sheet is built.
                        foreach (FileInfo fileInfo in curDirInfo.GetFiles("*.*"))
                        {
                            filePath = curDirInfo + fileInfo.Name;
                            File.Delete(filePath);
                        }
                        // exsheet was just set to null, so the else branch runs and the single
                        // sheet of the new workbook is used.
                        if (exsheet != null)
                        {
                            exsheet = (Excel.Worksheet)exWorkbook.Worksheets.Add(Missing.Value, exsheet, Missing.Value, Missing.Value);
                        }
                        else
                        {
                            exsheet = (Excel.Worksheet)exWorkbook.ActiveSheet;

                        }

                        exsheet.Name = "Manual Stock And Sales";
                        // Layout: row 1 holds the title in A1, the From date in B1 and the To date
                        // in C1; row 3 holds the headings; item rows start at row 4.
                        exRange = exsheet.get_Range("A1", "A1");
                        exRange.Merge(true);
                        exRange.Font.Bold = true;
                        exRange.Value2 = distributorName + " -- For The Month: ";
                        exRange.WrapText = true;

                        exRange = exsheet.get_Range("A1", "A" + exsheet.Columns.Count);
                        exRange.Locked = true;

                        exRange = exsheet.get_Range("B1", "B1");
                        exRange.EntireColumn.Locked = true;
                        exRange.Font.Bold = true;
                        exRange.Value2 = txtFromDate.Text;

                        exRange = exsheet.get_Range("C1", "C1");
                        exRange.Font.Bold = true;
                        exRange.Locked = true;
                        exRange.Value2 = txtToDate.Text;

                        exRange = exsheet.get_Range("A3", "A3");
                        exRange.Locked = true;
                        exRange.Font.Bold = true;
                        exRange.Value2 = "Items";

                        // Headings run across row 3 from column code 66, "B", one per visible
                        // design row in the order Page_Load read them. Data columns below follow
                        // the fixed id order 2 to 18, so a heading sits over its own data only
                        // when the visible rows were read in that order.
                        int rowNumber = 3;
                        string columnId = "";
                        int headingColumnNo = 66;

                        int i = 0;
                        for (i = 0; i < finalCount; i++)
                        {
                            columnId = (char)headingColumnNo + (rowNumber.ToString());
                            exRange = exsheet.get_Range(columnId, columnId);
                            exRange.Locked = true;
                            exRange.Font.Bold = true;
                            exRange.WrapText = true;
                            exRange.Value2 = strHeading[i].ToString();
                            headingColumnNo++;
                        }

                        // The item query is built from design row 1: Source is the table,
                        // BoundData the id column and DisplayData the shown column. Later code
                        // reads rdr["Name"] and sorts by Source.Name, so DisplayData must name a
                        // column called Name; the text is appended once per row read, so it forms
                        // a single query only for one row.
                        strCmd = "select Distinct ";

                        if (con.State != ConnectionState.Open)
                        {
                            con.Open();
                        }
                        strQuery = "select DisplayData,BoundData,Source from ManualStockAndSalesDesign where id = 1";

                        cmd = new OdbcCommand(strQuery, con);
                        rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            strCmd = strCmd + rdr["Source"].ToString() + "." + rdr["BoundData"].ToString() + " As Id,";
                            strCmd = strCmd + rdr["Source"].ToString() + "." + rdr["DisplayData"].ToString();
                            // ODBC parameters are positional: the three ? markers take the
                            // distributor id, From and To values in the order they are added
                            // below, and the @ names are not matched.
                            strCmd = strCmd + " from " + rdr["Source"].ToString() + " where " + rdr["Source"].ToString() + ".DistributorId = ?";
                            strCmd = strCmd + " And " + rdr["Source"].ToString() + ".InsertDate between ? AND ?";
                            strCmd = strCmd + " order by " + rdr["Source"].ToString() + ".Name";
                        }

                        // Each item name goes into column A from row 4, and its id into strIds
                        // from index 1; after the loop j is the item count plus one. Example:
                        // three items fill A4:A6 and strIds[1..3], and j ends at 4.
                        rowNumber = 4;
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                        cmd.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                        rdr = cmd.ExecuteReader();
                        int j = 1;

                        while (rdr.Read())
                        {
                            columnId = (char)columnNo + (rowNumber.ToString());
                            exRange = exsheet.get_Range(columnId, columnId);
                            exRange.Locked = true;
                            exRange.ColumnWidth = 40;
                            exRange.Value2 = rdr["Name"].ToString();
                            strIds[j] = rdr["Id"].ToString();
                            j++;
                            rowNumber++;
                        }

                        // Id 2 is the opening-stock column: when it is visible, columnNo moves on
                        // one letter and the per-item block below fills that column.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("2"))
                            {
                                exRange.Locked = false;
                                exRange.Locked = strDynVisible[2].ToString();
                                insert = true;
                                columnNo++;
                            }
                        }

                        // For each item, the first OpeningStock row stored for that item and
                        // distributor goes into the unlocked cell, or 0 when there is none;
                        // whole-number validation from Int32.MinValue to Int32.MaxValue then
                        // rejects anything else with the message below.
                        if (insert == true)
                        {
                            rowNumber = 4;
                            for (loop = 1; loop < j; loop++)
                            {
                                strQuery = "select OpeningStock from ManualStockAndSales where ItemId=? AND DistributorId=?";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@ItemId", strIds[loop].ToString());
                                cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                                rdr = cmd.ExecuteReader();
                                // This is the letter columnNo reached in the id 2 step; with id 2
                                // visible it is "B".
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                exRange.Locked = false;

                                if (rdr.Read())
                                {
                                    exRange.Value2 = rdr["OpeningStock"].ToString();
                                }
                                else
                                {
                                    exRange.Value2 = 0;
                                }
                                // The reader is closed on each pass before the next command runs
                                // on the same connection.
                                rdr.Close();

                                exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                exRange.Validation.ErrorTitle = "Numeric Validation";
                                exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                exRange.Validation.ShowError = true;

                                rowNumber++;
                            }
                        }

                        // Id 3 is a locked column filled with purchase totals for the date range.
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("3"))
                            {
                                exRange.Locked = true;
                                insert = true;
                                columnNo++;
                            }
                        }

                        if (insert == true)
                        {
                            rowNumber = 4;
                            for (loop = 1; loop < j; loop++)
                            {
                                // SUM without GROUP BY returns one row even when an item has no
                                // purchases, so rowNumber advances once per item; an empty total
                                // is written as the empty text that DBNull gives.
                                strQuery = "select SUM(PurchaseQuantity) as sum from PURCHASES where ItemId=? AND VoucherDate BETWEEN ? AND ? And DistributorId=?";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@ItemId", strIds[loop].ToString());
                                cmd.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                                cmd.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                                cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                                rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = true;
                                    exRange.Value2 = rdr["sum"].ToString();
                                    rowNumber++;
                                }
                            }
                        }

                        // Ids 4, 5 and 6 each add an unlocked whole-number input column over the
                        // item rows, left empty for the user.
                        rowNumber = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("4"))
                            {
                                columnNo++;
                                // k counts items, so rows 4 through j + 2 are covered; with j = 4
                                // that is rows 4 to 6.
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("5"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("6"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                            }
                        }

                        int maxrow = exsheet.Rows.Count;
                        rowNumber = 4;
                        // Column code 66, "B", is the left edge of the SUM in the id 7 formula.
                        int col = 66;
                        for (i = 0; i < finalCount; i++)
                        {
                            // Id 7 is a locked column; its letter is kept in ColTR for the id 10
                            // formula.
                            if (strDynIds[i].Equals("7"))
                            {
                                insert = true;
                                columnNo++;
                                ColTR = columnNo;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = true;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                            }
                        }

                        rowNumber = 4;
                        // Fills the id 7 column with the sum of every column from B up to two
                        // columns to its left, minus the column just to its left. Example with ids
                        // 2 to 7 all visible: columnNo is 71, "G", and G4 gets =SUM(B4:E4)-F4.
                        if (insert == true)
                        {
                            for (int k = 0; k < j - 1; k++)
                            {
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                exRange.EntireColumn.Locked = true;
                                exRange.Value2 = "=SUM(" + (char)col + rowNumber.ToString() + ":" + (char)(columnNo - 2) + rowNumber.ToString() + ")-" + (char)(columnNo - 1) + rowNumber.ToString();
                                exRange.Locked = true;
                                rowNumber++;
                            }
                        }

                        // Ids 8 and 9 are input columns whose letters are kept in ColOI and ColSR.
                        rowNumber = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("8"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                ColOI = columnNo;
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("9"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                ColSR = columnNo;
                            }
                        }

                        // Id 10 is an input column recorded as ColTSTK; setting insert makes the
                        // next block replace its cells with a formula.
                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("10"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColTSTK = columnNo;
                            }
                        }

                        rowNumber = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < j - 1; k++)
                            {
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                exRange.EntireColumn.Locked = true;
                                temp = ColTR == 0 ? "0" : (char)ColTR + rowNumber.ToString();
                                temp1 = ColOI == 0 ? "0" : (char)ColOI + rowNumber.ToString();
                                string temp2 = ColSR == 0 ? "0" : (char)ColSR + rowNumber.ToString();
                                exRange.Value2 = "=(" + temp + "-" + temp1 + "+" + temp2 + ")";
                                rowNumber++;
                            }
                        }

                        rowNumber = 4;
                        insert = false;

                        // Id 11 is an input column recorded as ColOPG; id 12 follows as ColSLS and
                        // is then filled by formula.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("11"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                ColOPG = columnNo;
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("12"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColSLS = columnNo;
                            }
                        }

                        // Each id 12 cell becomes =(TSTK-OPG) for its row; continuing the example,
                        // K is id 11 and L4 gets =(J4-K4).
                        rowNumber = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < j - 1; k++)
                            {
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                temp = ColTSTK == 0 ? "0" : (char)ColTSTK + rowNumber.ToString();
                                temp1 = ColOPG == 0 ? "0" : (char)ColOPG + rowNumber.ToString();
                                exRange.Value2 = "=(" + temp + "-" + temp1 + ")";
                                rowNumber++;
                            }
                        }

                        rowNumber = 4;
                        insert = false;

                        // Id 13 is an input column recorded as ColSOS; id 14, recorded as ColTSLS,
                        // is then filled by formula.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("13"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                ColSOS = columnNo;
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("14"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        // Each id 14 cell becomes =(SLS+SOS); continuing the example, M is id 13
                        // and N4 gets =(L4+M4).
                        rowNumber = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < j - 1; k++)
                            {
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                temp = ColSLS == 0 ? "0" : (char)ColSLS + rowNumber.ToString();
                                temp1 = ColSOS == 0 ? "0" : (char)ColSOS + rowNumber.ToString();
                                exRange.Value2 = "=(" + temp + "+" + temp1 + ")";
                                rowNumber++;
                            }
                        }

                        rowNumber = 4;
                        insert = false;

                        // Id 15 is a locked column filled by the formula block below.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("15"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = true;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                            }

                        }

                        rowNumber = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < j - 1; k++)
                            {
                                columnId = (char)columnNo + (rowNumber.ToString());
                                exRange = exsheet.get_Range(columnId, columnId);
                                // With both the id 10 and id 14 columns present, the cell is TSTK
                                // minus TSLS; in the example O4 gets =(J4-N4).
                                if (ColTSTK != 0 && ColTSLS != 0)
                                {
                                    temp = ColTSTK == 0 ? "0" : (char)ColTSTK + rowNumber.ToString();
                                    temp1 = ColTSLS == 0 ? "0" : (char)ColTSLS + rowNumber.ToString();
                                    exRange.Value2 = "=(" + temp + "-" + temp1 + ")";
                                }
                                else
                                {
                                    // Otherwise fixed letters are used, and B, C and E are the id
                                    // 2, 3 and 5 columns only when ids 2 to 5 are all visible.
                                    temp = "B" + rowNumber.ToString();
                                    temp1 = "C" + rowNumber.ToString();
                                    temp3 = "E" + rowNumber.ToString();
                                    exRange.Value2 = "=(" + temp + "+" + temp1 + "-" + temp3 + ")";
                                }
                                rowNumber++;
                            }
                        }

                        rowNumber = 4;

                        // Ids 16, 17 and 18 add further input columns, P, Q and R when every id is
                        // visible.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("16"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("17"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        rowNumber = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("18"))
                            {
                                columnNo++;
                                for (int k = 0; k < j - 1; k++)
                                {
                                    columnId = (char)columnNo + (rowNumber.ToString());
                                    exRange = exsheet.get_Range(columnId, columnId);
                                    exRange.Locked = false;
                                    exRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                                    exRange.Validation.ErrorTitle = "Numeric Validation";
                                    exRange.Validation.ErrorMessage = "Enter Numeric Values";
                                    exRange.Validation.ShowError = true;
                                    rowNumber++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        // Hidden column X repeats the distributor id on every item row, so the
                        // sheet carries it without showing it.
                        insert = false;
                        rowNumber = 4;
                        for (int k = 0; k < j - 1; k++)
                        {
                            columnId = "X" + rowNumber.ToString();
                            exRange = exsheet.get_Range(columnId, columnId);
                            exRange.EntireColumn.Hidden = true;
                            exRange.Value2 = ddlStockSales.SelectedValue.ToString();
                            rowNumber++;
                        }

                        // Hidden column Y gets BottlePerCase from ItemLink for each item.
                        // rowNumber advances once per returned row, not once per item, so the
                        // values stay on their item rows only when each item has exactly one
                        // ItemLink row.
                        rowNumber = 4;

                        for (loop = 1; loop < j; loop++)
                        {
                            strQuery = "select BottlePerCase from ItemLink where DistributorId=? AND TargetId = ?";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@TargetId", strIds[loop]);
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                columnId = "Y" + rowNumber.ToString();
                                exRange = exsheet.get_Range(columnId, columnId);
                                exRange.EntireColumn.Hidden = true;
                                exRange.Value2 = rdr["BottlePerCase"].ToString();
                                rowNumber++;
                            }

                        }

                        // Hidden column Z holds each row's item id: strIds[k + 1] goes to row k +
                        // 4.
                        rowNumber = 4;
                        for (int k = 0; k < j - 1; k++)
                        {
                            columnId = "Z" + rowNumber.ToString();
                            exRange = exsheet.get_Range(columnId, columnId);
                            exRange.EntireColumn.Hidden = true;
                            exRange.Value2 = strIds[k + 1];
                            rowNumber++;
                        }

                        // Protects the sheet with the XlsPassword setting and the three true flags
                        // for drawing objects, contents and scenarios; only cells set Locked =
                        // false above stay editable.
                        exsheet.Protect(System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the sheet is reported and rethrown. The finally
                        // block still saves whatever was built, but the file is not sent.
                        lblMsg.Text = "Unable to create the Excel sheet";
                        throw;
                    }
                    finally
                    {

                        // Saves the workbook to the mapped ManualExcelSheet path, then closes all
                        // workbooks and quits Excel, on success or failure.
                        exWorkbook.Close(true, Server.MapPath("ManualExcelSheet\\" + fileName), Type.Missing);
                        exapp.Workbooks.Close();
                        exapp.Quit();
                    }

                    // The saved file is sent as a no-cache attachment named after the file, and
                    // Response.End stops the rest of the page.
                    string path = "ManualExcelSheet\\" + fileName;
                    string name = Path.GetFileName(path);

                    Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
                    Response.Buffer = true;
                    Response.AppendHeader("content-disposition", "attachment; filename=" + name);
                    Response.ContentType = "application/msexcel";
                    Response.WriteFile(path);
                    Response.End();

                }
                else
                {
                    lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                }
            }
            else
            {
                lblMsg.Text = "Select Distributor";
            }
        }
        catch (Exception ex)
        {
            // Any failure, including the rethrown sheet error, is logged here; lblMsg keeps any
            // text set before the throw.
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :btnCreateExcel ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnImport_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Reads every sheet of an order workbook into the database. Layout read: B1 salesman, B2 order
    /// reference, B3 remarks, row 5 column ids, and data from row 6 with the item code in column A,
    /// quantities from column B to one before the last used column, and row remarks in the last
    /// used column. The Excel process started for this call is found by comparing process lists
    /// before and after it starts, so it can be killed at the end.
    /// </summary>
    public void ImportExcel(string filename, string userid)
    {
        OdbcConnection conn = null;
        Excel.Application exapp = null;
        Process p3 = null;
        try
        {

            // ErrorLocation and ErrorPosition in the session record the last step reached, so
            // after a failure they show where it stopped.
            HttpContext.Current.Session["ErrorLocation"] = "CXls Class, ImportExcel Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Process";
            Process[] p;
            // Excel processes that exist before the new Application is created; the next snapshot
            // is compared with this one to find the process this call starts.
            p = Process.GetProcessesByName("Excel");

            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Application Object";
            exapp = new Excel.Application();

            HttpContext.Current.Session["ErrorPosition"] = "Before Opening WorkBook";
            Excel.Workbook exWorkbook;
            // Opens the file read-only, passing XlsPassword as both the open and the write
            // password.
            exWorkbook = exapp.Workbooks.Open(filename, 0, true, 5, System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, false, false);

            Excel.Sheets exsheets;
            exsheets = exWorkbook.Worksheets;

            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
            Process[] p1;
            // The first Excel process whose id was not in the earlier list is taken as the one
            // just started; if none is new, p3 stays null.
            p1 = Process.GetProcessesByName("Excel");
            bool flag = false;
            p3 = null;
            foreach (Process px in p1)
            {
                flag = false;
                foreach (Process py in p)
                {
                    if (px.Id == py.Id)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    p3 = px;
                    break;
                }
            }

            int i;
            // Excel collections are numbered from 1.
            for (i = 1; i <= exsheets.Count; i++)
            {
                string sheetName;
                string ItemCode;
                string qty;
                string OrderNo;
                string ID;
                string salesman;
                string remarks;
                string orderReference;
                sheetName = ((Excel.Worksheet)exsheets[i]).Name;
                ID = "";
                ItemCode = "";
                qty = "";
                OrderNo = "";
                salesman = "";
                remarks = "";
                orderReference = "";
                Excel.Worksheet exsheet;
                exsheet = (Excel.Worksheet)exsheets[i];
                Excel.Range exRange;
                exRange = exsheet.UsedRange;
                // A sheet is read only when its used range holds some value.
                if (exRange.EntireColumn.Value2 != null)
                {
                    if (((Excel.Range)exsheet.Cells[1, 2]).Value2 != null)
                    {
                        salesman = ((Excel.Range)exsheet.Cells[1, 2]).Value2.ToString();
                    }
                    if (((Excel.Range)exsheet.Cells[2, 2]).Value2 != null)
                    {
                        orderReference = ((Excel.Range)exsheet.Cells[2, 2]).Value2.ToString();
                    }
                    if (((Excel.Range)exsheet.Cells[3, 2]).Value2 != null)
                    {
                        remarks = ((Excel.Range)exsheet.Cells[3, 2]).Value2.ToString();
                    }
                    // An order header is created only when the sheet name, order reference and
                    // remarks are all present; the first column of the first returned row becomes
                    // the order number. Without it OrderNo stays empty and no detail rows are
                    // inserted for that sheet.
                    if (sheetName != "" && orderReference != "" && remarks != "")
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionString"]);
                        HttpContext.Current.Session["ErrorPosition"] = "Before Executing pr_ImportOrder Store Procedure";
                        System.Data.Odbc.OdbcDataAdapter dtadapter;
                        // Fill opens and closes the still-closed connection itself; a
                        // CommandTimeout of 0 lets the procedure run with no time limit.
                        dtadapter = new System.Data.Odbc.OdbcDataAdapter("pr_ImportOrder ?,?,?,?", conn);
                        dtadapter.SelectCommand.Parameters.AddWithValue("@SheetName", sheetName);
                        dtadapter.SelectCommand.Parameters.AddWithValue("@Salesman", salesman);
                        dtadapter.SelectCommand.Parameters.AddWithValue("@OrderReference", orderReference);
                        dtadapter.SelectCommand.Parameters.AddWithValue("@Remarks", remarks);
                        System.Data.DataSet ds;
                        ds = new DataSet();
                        dtadapter.SelectCommand.CommandTimeout = 0;
                        dtadapter.Fill(ds, "order");
                        HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Order";
                        if (ds.Tables["order"].Rows.Count > 0)
                        {
                            OrderNo = ds.Tables["order"].Rows[0].ItemArray[0].ToString();
                        }
                    }
                    int j;
                    // Data rows start at 6. The loop runs through the last used row, and the
                    // column loop stops before the last used column, which holds
                    // remarks.
                    for (j = 6; j < exsheet.UsedRange.Row + exsheet.UsedRange.Rows.Count; j++)
                    {
                        ItemCode = "";
                        if (((Excel.Range)exsheet.Cells[j, 1]).Value2 != null)
                        {
                            ItemCode = ((Excel.Range)exsheet.Cells[j, 1]).Value2.ToString();
                        }
                        // A row's remarks come from its last used column; when that cell is empty,
                        // remarks keeps the value from the previous row or from B3.
                        if (((Excel.Range)exsheet.Cells[j, exsheet.UsedRange.Columns.Count]).Value2 != null)
                        {
                            remarks = ((Excel.Range)exsheet.Cells[j, exsheet.UsedRange.Columns.Count]).Value2.ToString();
                        }
                        int k;
                        for (k = 2; k < exsheet.UsedRange.Columns.Count; k++)
                        {
                            qty = "0";
                            // Row 5 gives the id for column k, and an empty row 5 cell leaves ID
                            // at the previous column's value; qty starts at "0", so an empty cell
                            // fails the > 0 test.
                            if (((Excel.Range)exsheet.Cells[5, k]).Value2 != null)
                            {
                                ID = ((Excel.Range)exsheet.Cells[5, k]).Value2.ToString();
                            }
                            if (((Excel.Range)exsheet.Cells[j, k]).Value2 != null)
                            {
                                qty = ((Excel.Range)exsheet.Cells[j, k]).Value2.ToString();
                            }
                            try
                            {
                                // Once OrderNo is set, the quantity is converted even for a blank
                                // item code, since & does not short-circuit. A cell holding 4
                                // reads as "4" and converts, while 4.5 or text throws and goes to
                                // the catch.
                                if (OrderNo != "" && ItemCode != "" & Convert.ToInt32(qty) > 0 && remarks != "")
                                {
                                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                                    // Each detail insert opens its own connection and closes it
                                    // after ExecuteNonQuery.
                                    conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionString"]);
                                    conn.Open();
                                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                                    OdbcCommand cmd;
                                    cmd = new OdbcCommand("pr_ImportDetails ?,?,?,?,?", conn);
                                    cmd.Parameters.AddWithValue("@OrderNo", OrderNo);
                                    cmd.Parameters.AddWithValue("@ItemCode", ItemCode);
                                    cmd.Parameters.AddWithValue("@ID", ID);
                                    cmd.Parameters.AddWithValue("@Qty", qty);
                                    cmd.Parameters.AddWithValue("@Remarks", remarks);
                                    cmd.ExecuteNonQuery();
                                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                    conn.Close();
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed cell is written to the file log and to importorderlog
                                // with the user, the file name, today's date as dd/MMM/yyyy text,
                                // and the sheet name with the error message; the loop then moves
                                // on to the next cell.
                                exp.WriteToLog("ImportExcel Function", e.Message);
                                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Inside Catch";
                                conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionString"]);
                                conn.Open();
                                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Inside Catch";
                                OdbcCommand cmd;
                                cmd = new OdbcCommand("insert into importorderlog (userid,filename,datetime,remarks) values(?,?,?,?)", conn);
                                cmd.Parameters.AddWithValue("@UserId", userid ?? "");
                                cmd.Parameters.AddWithValue("@FileName", filename ?? "");
                                cmd.Parameters.AddWithValue("@DateTime", DateTime.Now.ToString("dd/MMM/yyyy"));
                                cmd.Parameters.AddWithValue("@Remarks", sheetName + ":" + e.Message);
                                cmd.ExecuteNonQuery();
                                conn.Close();
                                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Inside Catch";
                            }
                        }
                    }
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "Before WorkBook Close";
            // The workbook was opened read-only; after it is closed, every workbook is closed and
            // Excel is asked to quit before the process itself is killed.
            exWorkbook.Close(Missing.Value, filename, Missing.Value);

            HttpContext.Current.Session["ErrorPosition"] = "Before Application WorkBook Close";
            exapp.Workbooks.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Application Quit";
            exapp.Quit();

            HttpContext.Current.Session["ErrorPosition"] = "Before Killing Current Process";
            // If p3 is null this throws, and the catch below asks the Application to quit instead.
            p3.Kill();

            HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";


            HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
        }

        catch (Exception ex)
        {
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :ImportExcel ", ex.ToString());
            try
            {
                // On failure, the started process is killed if it was found and is still running;
                // otherwise the Application is asked to quit, and errors here are only logged.
                if (p3 != null && !p3.HasExited)
                {
                    p3.Kill();
                }
                else if (exapp != null)
                {
                    exapp.Quit();
                }
            }
            catch (Exception ex1)
            {
                exp.WriteToLog("ManualStockSalesEntry.aspx.cs :ImportExcel ", ex1.ToString());
            }
        }
        finally
        {
            // conn holds the most recently created connection; it is closed here if an exception
            // left it open.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
}
