/*
 * Lets a user download an order sheet for one distributor as an Excel workbook and import a filled
 * copy back into the order tables. Page_Load opens two ODBC connections that stay open for the
 * request and fills the distributor list on first load. On every request it also reads the visible
 * column headings from ManualStockAndSalesDesign into page fields. The export button builds a
 * protected worksheet through Excel automation, saves it under ManualExcelSheet and streams it to
 * the browser. The import reads that same layout back through OLE DB. The file name gives the
 * distributor and the header gives the dispatch date. Each item row adds received and placed
 * quantities to the detail tables.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Web;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using OleDbExcel;

public partial class OrderRecieveExcel : System.Web.UI.Page
{
    #region Declaration

    Order order = new Order();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Provides WriteToLog for errors and the Excel connection string used by the import.
    /// </summary>
    Export exp = new Export();

    private string strConn;
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataReader rdr, rdr1;
    private OdbcConnection con;
    private string sConnectionString;

    /// <summary>
    /// Filled by Page_Load with the descriptions of visible design rows in query order; the export
    /// writes the first finalCount of them as row-5 headings.
    /// </summary>
    public string[] strHeading = new string[18];
    public string[] strIds = new string[150];
    /// <summary>
    /// Ids of the visible design rows, parallel to strHeading.
    /// </summary>
    public string[] strDynIds = new string[150];
    /// <summary>
    /// Visible flag text of every design row with an id above 1, whether visible or not.
    /// </summary>
    public string[] strDynVisible = new string[150];

    string strQuery = "";
    string strCmd = "";
    Boolean insert = false;
    /// <summary>
    /// Number of visible design rows; Page_Load resets it before counting.
    /// </summary>
    int finalCount = 0;

    int ColTSTK;
    int ColTR;
    int ColOI;
    int ColSR;
    int ColOPG;

    int ColSLS;
   int ColSOS;
   int ColTSLS;
   /// <summary>
   /// Character code of 'A'; the export adds offsets to it to name the item columns A, B and F.
   /// </summary>
   int columnNo = 65;
   /// <summary>
   /// Worksheet row of the next item during export, starting at 6 just below the headings.
   /// </summary>
   int loop;
    string temp = "";
    string temp1 = "";
    string temp3 = "";
    #endregion

    /// <summary>
    /// Supplies ValidateDate for the export's date check.
    /// </summary>
    Report rpt = new Report();
    private string UserId = "";
    Order objOrder = new Order();
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        lblMsg.Text = "";
        // May be null; the distributor query below then matches an empty user id.
        UserId = (string)Session["UserId"];
        
        {
            // Both connections stay open for the whole request, are used by export and import
            // alike, and are closed in OnUnload.
            conn = new OdbcConnection(strConn.Trim());
            conn.Open();

            con = new OdbcConnection(strConn.Trim());
            con.Open();

            if (!Page.IsPostBack)
            {
                // Lists distributors whose area appears in the parent-area list (a LIKE match on
                // AreaParentId) of any area mapped to the session user, sorted by name.
                ddlStockSales.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,  (select areaid as aid from AreaParentList, (select userareaid from UserAreaMapping where UserId = '" + (UserId ?? "").Replace("'", "''") + "') as a where AreaParentId like '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.aid  ORDER BY NAME");
                ddlStockSales.DataTextField = "Name";
                ddlStockSales.DataValueField = "Id";
                ddlStockSales.DataBind();
                // Placeholder at index 0; btnCreateExcel_Click treats index 0 as no selection.
                ddlStockSales.Items.Insert(0, "--Select--");
                // The default uses the same dd-MMM-yyyy pattern that the export validates and
                // writes into the file name.
                txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
            }
        }

        // The readonly attribute only stops typing in the browser; the posted text is still
        // validated on the server.
        txtToDate.Attributes.Add("readonly", "readonly");

        // Runs on every request, postbacks included, because the arrays it fills are instance
        // fields and would be empty when a button handler runs.
        strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        Boolean b;
        int count = 0;
        finalCount = 0;
        while (rdr.Read())
        {
            // Visible must hold text that Boolean.Parse accepts, such as True or False; other text
            // throws out of Page_Load.
            b = Boolean.Parse(rdr["Visible"].ToString());
            if (b)
            {
                strHeading[count] = rdr["Description"].ToString();
                strDynIds[count] = rdr["Id"].ToString();
                count++;
                finalCount++;
            }
        }
        cmd.Dispose();
        rdr.Close();

        strQuery = "";
        // A second pass over the same rows keeps every Visible value, so strDynVisible is indexed
        // by row position, not by visible column.
        strQuery = "select Visible from ManualStockAndSalesDesign where id > 1";
        count = 0;
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        while (rdr.Read())
        {
            strDynVisible[count] = rdr["Visible"].ToString();
            count++;
        }
        rdr.Close();
    }
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        if (conn != null) conn.Close();
        if (con != null) con.Close();
    }
    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {
        // Index 0 is the placeholder, so a real distributor must be chosen.
        if (ddlStockSales.SelectedIndex != 0)
        {
            Boolean validDate = true;
            // Eleven characters means a two-digit day (2 + 1 + 3 + 1 + 4 with the dashes,
            // three-letter month and four-digit year); any other length is checked against the
            // one-digit-day pattern.
            if(txtToDate.Text.Length == 11)
            {
                validDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }                
            else
            {
                validDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }
            
            if (validDate)
            {
                GC.Collect();
                // Starts an Excel automation instance whose new workbook has a single sheet; the
                // finally block below saves the workbook, closes it and quits Excel.
                Excel.Application xlApp = new Excel.Application();
                xlApp.SheetsInNewWorkbook = 1;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                Excel.Worksheet xlWorkSheet = null;
                Excel.Range range;

                string distributorName = ddlStockSales.SelectedItem.Text.ToString();
                // ImportExcel cuts this name at its last underscore to recover the distributor.
                // For example, AB CD becomes AB_CD_OrderReceived-<date>.xls, and the import turns
                // it back into AB CD.
                string strFile = ddlStockSales.SelectedItem.Text.ToString() + "_OrderReceived-" + txtToDate.Text + ".xls";

                strFile = strFile.Replace(' ', '_');
                string strPath = Server.MapPath("ManualExcelSheet/" + strFile);
                try
                {
                    string path = "";
                    // Empties the whole ManualExcelSheet folder first, including files saved there
                    // by ImportExcel.
                    DirectoryInfo TheFolder = new DirectoryInfo(Server.MapPath("ManualExcelSheet/"));
                    foreach (var file in TheFolder.GetFiles("*.*"))
                    {
                        path = TheFolder + "" + file.Name;
                        System.IO.File.Delete(path);
                    }

                    // xlWorkSheet is still null at this point, so the workbook's active sheet is
                    // used.
                    if (xlWorkSheet != null)
                    {
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    }
                    else
                    {
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                    }

                    xlWorkSheet.Name = "Order Received";
                    int rowIndex = 1;

                    range = xlWorkSheet.get_Range("B" + rowIndex.ToString(), "B" + rowIndex.ToString());
                    range.Merge(true);
                    range.Font.Bold = true;
                    range.Value2 = "Date : " + txtToDate.Text;
                    range.WrapText = true;
                    
                    rowIndex = 2;

                    range = xlWorkSheet.get_Range("B" + rowIndex.ToString() + ":" + "B" + (xlWorkSheet.Columns.Count).ToString(), "B" + rowIndex.ToString() + ":" + "B" + (xlWorkSheet.Columns.Count).ToString());
                    range.Locked = true;
                    range = xlWorkSheet.get_Range("B" + rowIndex.ToString(), "B" + rowIndex.ToString());
                    range.Merge(true);
                    range.Font.Bold = true;
                    range.Value2 = "Distributor : " + distributorName;
                    range.WrapText = true;

                    rowIndex = 3;

                    range = xlWorkSheet.get_Range("B" + rowIndex.ToString() + ":" + "B" + (xlWorkSheet.Columns.Count).ToString(), "B" + rowIndex.ToString() + ":" + "B" + (xlWorkSheet.Columns.Count).ToString());
                    range.Locked = true;
                    range = xlWorkSheet.get_Range("B" + rowIndex.ToString(), "B" + rowIndex.ToString());
                    range.Merge(true);
                    range.Font.Bold = true;
                    // The import scans column B for this label and takes the text after the last
                    // space, so the date written here must contain no spaces.
                    range.Value2 = "Expected Dispatch Date : " + txtToDate.Text;
                    range.WrapText = true;

                    range = xlWorkSheet.get_Range("A"+5, "A"+5);
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.WrapText = true;
                    range.Value2 = "Product Code";

                    range = xlWorkSheet.get_Range("B"+5, "B"+5);
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.Value2 = "Product Description";

                    rowIndex = 5;

                    string strColumnName = "";

                    // Character codes name the columns, and 66 is 'B'. The first heading lands in
                    // B5 and later ones in C5, D5 and onward. This single-letter scheme only
                    // reaches column Z, and C5 to E5 are written again further down.
                    int currentColumn = 66;

                    for (int i = 0; i < finalCount; i++)
                    {
                        strColumnName = (char)currentColumn + rowIndex.ToString();
                        currentColumn++;

                        range = xlWorkSheet.get_Range(strColumnName, strColumnName);
                        range.Locked = true;
                        range.Font.Bold = true;
                        range.WrapText = true;
                        range.Value2 = strHeading[i].ToString();
                    }

                    // The item count sets the last data row for the editable columns.
                    strCmd = "select count(*) from itemmaster where id in (select targetid from itemlink where distributorid = ?) ";
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("?", ddlStockSales.SelectedValue.ToString());
                    int totalItems = int.Parse(cmd.ExecuteScalar().ToString());

                    strCmd = "select Id, alias, name from itemmaster where id in (select targetid from itemlink where distributorid = ?) order by displayorder";
                    rowIndex = 6;
                    loop = 6;
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("?", ddlStockSales.SelectedValue.ToString());
                    rdr = cmd.ExecuteReader();
                    int count = 1;
                    // Writes one row per linked item from row 6, in display order: alias in A and
                    // name in B. The item id goes in F (columnNo + 5) with zero width, hidden from
                    // view yet read back by the import as the item key.
                    while (rdr.Read())
                    {
                        strColumnName = (char)columnNo + loop.ToString();
                        range = xlWorkSheet.get_Range(strColumnName, strColumnName);
                        range.Locked = true;
                        range.WrapText = true;
                        range.Value2 = rdr["alias"].ToString();

                        strColumnName = (char)(columnNo + 1) + loop.ToString();
                        range = xlWorkSheet.get_Range(strColumnName, strColumnName);
                        range.Locked = true;
                        range.ColumnWidth = 55;
                        range.Value2 = rdr["Name"].ToString();

                        strColumnName = (char)(columnNo + 5) + loop.ToString();
                        range = xlWorkSheet.get_Range(strColumnName, strColumnName);
                        range.Locked = true;
                        range.WrapText = true;
                        range.ColumnWidth = 0;
                        range.Value2 = rdr["id"].ToString();
                        count++;
                        loop = loop + 1;
                    }
                    // Turns the item count into the last data row: with 3 items the rows are 6 to
                    // 8, and 3 + 5 = 8.
                    totalItems = totalItems + 5;

                    range = xlWorkSheet.get_Range("C5", "C5");
                    range.Font.Bold = true;
                    range.Locked = true;
                    range.ColumnWidth = 15;
                    range.WrapText = true;
                    range.Value2 = "Order Received Cartons";

                    // Only the C, D and E data cells are unlocked, so once the sheet is protected
                    // they are the only cells a user can edit.
                    range = xlWorkSheet.get_Range("C6", "C" + totalItems.ToString());
                    range.Locked = false;
                    // Decimal validation between the Int32 bounds rejects non-numeric entries, and
                    // every received cell starts at 0.
                    range.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                    range.Validation.ErrorTitle = "Numeric Validation";
                    range.Validation.ErrorMessage = "Enter Numeric Values";
                    range.Validation.ShowError = true;

                    range.Value2 = "0";

                    range = xlWorkSheet.get_Range("D5", "D5");
                    range.Font.Bold = true;
                    
                    range.ColumnWidth = 15;
                    range.WrapText = true;
                    range.Value2 = "Order Placed Cartons";

                    range = xlWorkSheet.get_Range("D6", "D" + totalItems.ToString());
                    range.Locked = false;
                    range.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, Int32.MinValue, Int32.MaxValue);
                    range.Validation.ErrorTitle = "Numeric Validation";
                    range.Validation.ErrorMessage = "Enter Numeric Values";
                    range.Validation.ShowError = true;

                    // Each placed quantity defaults to a formula copying the received quantity on
                    // its row, so D7 holds =C7 until the user types over it.
                    for (int i = 6; i <= totalItems; i++)
                    {
                        range = xlWorkSheet.get_Range("D" + i, "D" + i);
                        range.Formula = "=C" + i;
                    }

                    range = xlWorkSheet.get_Range("E5", "E5");
                    range.Locked = true;
                    range.ColumnWidth = 50;
                    range.Font.Bold = true;
                    range.WrapText = true;
                    range.Value2 = "Remarks";

                    range = xlWorkSheet.get_Range("E6", "E" + totalItems.ToString());
                    range.Locked = false;
                    range.WrapText = true;

                    // Protects the sheet with the XlsPassword app setting, so every cell not
                    // unlocked above is read-only.
                    xlWorkSheet.Protect(System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);

                }
                catch (Exception ex)
                {
                    ex.Message.ToString();
                    exp.WriteToLog("OrderRecieveExcel, btnCreateExcel_Click", ex.Message);
                    lblMsg.Text = "Unable to create Excel sheet";
                    // The finally block still runs after this return, so the workbook is saved and
                    // Excel quits, but no download is sent.
                    return;
                }
                finally
                {
                    // Saves to the same path built earlier, then closes all workbooks and quits
                    // the Excel instance.
                    xlWorkBook.Close(true, Server.MapPath("ManualExcelSheet/" + strFile), System.Type.Missing);
                    xlApp.Workbooks.Close();
                    xlApp.Quit();
                }
                string filePath = "ManualExcelSheet/" + strFile;

                string FileName = System.IO.Path.GetFileName(filePath);
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Buffer = true;
                Response.AppendHeader("content-disposition", "attachment; filename=" + FileName);
                Response.ContentType = "application/msexcel";
                Response.WriteFile(filePath);

                // Ends the response after the file, so no page markup follows it.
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
    protected void btnImport_Click(object sender, EventArgs e)
    {
        ImportExcel();
    }
    /// <summary>
    /// Saves the upload into ManualExcelSheet and takes the distributor from the file name and the
    /// dispatch date from the sheet. It then finds or creates the received and placed order masters
    /// and adds each item row's quantities to the detail tables.
    /// </summary>
    public void ImportExcel()
    {
        String filePath = FileUpload1.PostedFile.FileName;
        string strFilename = "";
        string qty = "";
        string strDistributorID;
        string strOrderReceivedMasterID = "";
        string strOrderPlacedMasterID = "";

        string strDistributor = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string fileName = Server.MapPath("ManualExcelSheet") + "\\" + strDistributor;
        try
        {
            // StartsWith accepts both .xls and .xlsx, and the four-character check below passes
            // for both as well; an upper-case extension is rejected because the comparison is
            // case-sensitive.
            if (!Path.GetExtension(strDistributor).StartsWith(".xls"))
            {
                lblMsg.Text = "Select an Excel file (.xls)";
                return;
            }
            FileUpload1.PostedFile.SaveAs(fileName);
            OleDbConnection objConn = new OleDbConnection();


            if (fileName != "")
            {
                int length = fileName.LastIndexOf(".");
                string fileExtension = fileName.Substring(length, 4);
                if (fileExtension.Equals(".xls"))
                {
                    try
                    {
                        // HDR=NO returns the title and heading rows as data rows, and IMEX=1 reads
                        // mixed columns as text. The sheet name queried below must match the Order
                        // Received name the export gives the worksheet.
                        sConnectionString = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", fileName, "Excel 8.0;HDR=NO;IMEX=1");
                        objConn.ConnectionString = sConnectionString;
                        objConn.Open();


                        // Cutting at the last underscore drops _OrderReceived-<date>.xls, and the
                        // remaining underscores become spaces again for the name match below. A
                        // name with no underscore makes Substring throw, which is reported as no
                        // data.
                        strDistributor = strDistributor.Substring(0, strDistributor.LastIndexOf("_"));

                        string strOrderDate = "";

                        // Matches the name against usermaster.name and returns the linked
                        // distributormaster id; only the first match is used, and no match makes
                        // ToString throw.
                        strCmd = "Select distributormaster.Id FROM Usermaster,distributormaster WHERE usermaster.id=distributormaster.userid and " +
                                 "usermaster.name = ?";
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("?", strDistributor.Replace('_', ' '));
                        strDistributor = cmd.ExecuteScalar().ToString();

                        // The only filter is the join, so the first distillery row returned is
                        // used.
                        strCmd = "Select DistilleryMaster.Id FROM Usermaster,DistilleryMaster WHERE usermaster.id=DistilleryMaster.userid ";
                        cmd = new OdbcCommand(strCmd, con);
                        string strDistilleryID = cmd.ExecuteScalar().ToString();

                        OleDbCommand objCmd = new OleDbCommand("SELECT * FROM [Order Received$A:F]", objConn);
                        OleDbDataReader objDr = objCmd.ExecuteReader();

                        if (objDr.HasRows)
                        {
                            string strData = "";
                            // The first pass looks only at column B for the dispatch-date label;
                            // if several rows match the last one wins, and if none match the date
                            // stays empty.
                            while (objDr.Read())
                            {
                                strData = (objDr.GetValue(1).ToString());
                                if(strData.Contains("Expected Dispatch Date"))
                                {
                                    strOrderDate = strData.Substring(strData.LastIndexOf(" ") + 1);
                                }
                            }
                            GenClass objGen = new GenClass();

                            // One received master exists per distributor and indent date, and an
                            // existing one is reused so that re-imports add to the same order.
                            OdbcCommand objCmd1 = new OdbcCommand("select * from Orderreceivedmaster where DistributorId=? and IndentDate = ?", con);
                            objCmd1.Parameters.AddWithValue("?", strDistributor);
                            objCmd1.Parameters.AddWithValue("?", strOrderDate);
                            OdbcDataReader objDr1 = objCmd1.ExecuteReader();

                            if (!objDr1.Read())
                            {
                                objDr1.Close();
                                // New ids come from GetNextID on the Id column, passed through
                                // FillZero with width 15.
                                strOrderReceivedMasterID = objGen.FillZero(objGen.GetNextID(strConn, "OrderReceivedMaster", "Id"), 15);
                                strQuery = "insert into Orderreceivedmaster(id,distributorid,indentdate,dispatchdate,remarks, contact) " +
                                    "values(?,?,?,?,'trailImport','')";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                cmd.Parameters.AddWithValue("?", strDistributor);
                                cmd.Parameters.AddWithValue("?", strOrderDate);
                                // The dispatch date takes the page's date box, while the indent
                                // date takes the date read from the sheet.
                                cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                cmd.ExecuteNonQuery();

                                strOrderPlacedMasterID = objGen.FillZero(objGen.GetNextID(strConn, "OrderPlacedMaster", "Id"), 15);
                                // Positional insert in table column order: id, received-order id,
                                // distillery id, date and a fixed remark.
                                strQuery = "insert into orderplacedmaster values(?,?,?,?,'testImportPlace')";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("?", strOrderPlacedMasterID);
                                cmd.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                cmd.Parameters.AddWithValue("?", strDistilleryID);
                                cmd.Parameters.AddWithValue("?", strOrderDate);
                                cmd.ExecuteNonQuery();

                            }
                            else
                            {
                                strOrderReceivedMasterID = objDr1["Id"].ToString();
                                objDr1.Close();

                                strCmd = "Select Id FROM orderplacedmaster WHERE OrderReceivedId= ?";
                                // Reads the placed master linked to the reused received master;
                                // its id keys the placed details.
                                cmd = new OdbcCommand(strCmd, conn);
                                cmd.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                strOrderPlacedMasterID = cmd.ExecuteScalar().ToString();
                            }
                        }

                        // A fresh reader restarts from the top of the sheet, because the first
                        // reader was read to the end.
                        objCmd = new OleDbCommand("SELECT * FROM [Order Received$A:F]", objConn);
                        objDr = objCmd.ExecuteReader();
                        while (objDr.Read())
                        {
                            string strValNull = objDr.GetValue(0).ToString();
                            // Skips rows with an empty column A (title and blank rows) and any row
                            // whose column A contains Product, which covers the heading row.
                            if((objDr.GetValue(0).ToString() != "") && (!(objDr.GetValue(0).ToString()).Contains("Product")))
                            { 
                                // Column C holds the received quantity, column D the placed
                                // quantity, and column F the hidden item id.
                                strFilename = objDr.GetValue(2).ToString();
                                qty = objDr.GetValue(3).ToString();
                                // A row is processed only when the placed quantity in D is
                                // non-empty and non-zero, so a received quantity in C alone is
                                // ignored. Int32.Parse throws on a value such as 1.5, which ends
                                // the import with the no-data message and leaves earlier rows
                                // written.
                                if (qty != "" && Int32.Parse(qty) != 0)
                                {
                                    strQuery = "";
                                    strQuery = "SELECT count(*) FROM  OrderReceivedDetails WHERE itemID = ? AND orderid = ? and Date = ?";
                                    OdbcCommand cmd1 = new OdbcCommand(strQuery, conn);
                                    // Item ids are left-padded with zeros to 15 characters, so 42
                                    // becomes thirteen zeros followed by 42.
                                    cmd1.Parameters.AddWithValue("?", objDr.GetValue(5).ToString().PadLeft(15, '0'));
                                    cmd1.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                    cmd1.Parameters.AddWithValue("?", txtToDate.Text);
                                    int countItemPresent = int.Parse(cmd1.ExecuteScalar().ToString());
                                    // The first import of an item for this order and date inserts
                                    // both detail rows, and later imports add to them.
                                    if (countItemPresent == 0)
                                    {
                                        strQuery = "insert into OrderReceivedDetails(orderid,itemid,Qty,Date) values(?,?,?,?)";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(2).ToString());
                                        cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                        cmd.ExecuteNonQuery();

                                        // Positional insert: placed-master id, item id and the
                                        // placed quantity.
                                        cmd = new OdbcCommand("insert into OrderPlacedDetails values(?,?,?)", conn);
                                        cmd.Parameters.AddWithValue("?", strOrderPlacedMasterID);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(3).ToString());
                                        cmd.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        // Adds rather than replaces, so importing the same sheet
                                        // twice for one date doubles the quantities: 5 cartons,
                                        // then 5 again, gives 10.
                                        strQuery = "Update OrderReceivedDetails set  Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ? and Date = ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(2).ToString());
                                        cmd.Parameters.AddWithValue("?", strOrderReceivedMasterID);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                        cmd.ExecuteNonQuery();

                                        // The placed-detail update filters by order and item only,
                                        // not by date.
                                        cmd = new OdbcCommand("Update OrderPlacedDetails set  Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ? ", conn);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(3).ToString());
                                        cmd.Parameters.AddWithValue("?", strOrderPlacedMasterID);
                                        cmd.Parameters.AddWithValue("?", objDr.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        lblMsg.Text = "Import Successful";
                    }
                    catch (Exception exc1)
                    {
                        // Any failure in the import, such as a lookup miss or a bad number, shows
                        // this message, and rows written before the failure stay in the tables.
                        lblMsg.Text = "Excel Sheet Does Not Contain Data";
                        exc1.Message.ToString();
                        exp.WriteToLog("CXls Class, ImportExcel Function", exc1.Message);
                    }
                    finally
                    {
                        objConn.Close();
                    }


                }

            }


        }
        catch (Exception ex)
        {
            // Failures before the OLE DB stage, such as saving the upload, are only logged, so the
            // message label stays empty.
            exp.WriteToLog("CXls Class, ImportExcel Function", ex.Message);
        }
    }

}
