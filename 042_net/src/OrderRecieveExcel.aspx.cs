/*
 * Builds and reads back a protected Excel order sheet for one distributor. Page_Load opens two
 * ODBC connections, conn and con, and fills the distributor list on first load. On every request
 * it also loads the visible column headings from ManualStockAndSalesDesign into strHeading and
 * finalCount, which the export uses. btnCreateExcel_Click drives Excel through COM to lay out
 * headers and one row per linked item, saves the workbook into the ManualExcelSheet folder and
 * streams it back as a download. ImportExcel saves an uploaded sheet into the same folder, reads
 * it with the ACE OLE DB provider, and creates or updates the received and placed order master and
 * detail rows; OnUnload closes both connections.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Data.OleDb;

public partial class OrderRecieveExcel : System.Web.UI.Page
{
    Order order = new Order();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Writes the exception message to the log in both the export and the import failure paths.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Read from the connectionstring setting on every load; ImportExcel also passes it to
    /// GetNextID when new master ids are needed.
    /// </summary>
    private string strConn;
    /// <summary>
    /// Two separate connections are opened per request. con carries the design and item queries and
    /// the master inserts, while conn carries the placed-order lookup and the detail writes in
    /// ImportExcel. OnUnload closes both.
    /// </summary>
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataReader rdr;
    private OdbcDataReader rdr1;
    private OdbcConnection con;
    /// <summary>
    /// Holds the Description of each visible design row in read order; with 18 slots, more than 18
    /// visible rows make the indexer throw during Page_Load.
    /// </summary>
    public string[] strHeading = new string[18];
    public string[] strIds = new string[150];
    /// <summary>
    /// strDynIds runs parallel to strHeading, while strDynVisible holds the Visible text of every
    /// row, hidden ones too, so their indexes differ once any row is hidden.
    /// </summary>
    public string[] strDynIds = new string[150];
    public string[] strDynVisible = new string[150];

    private string sConnectionString, strQuery, strCmd = "";
    private bool insert = false;
    /// <summary>
    /// 65 is the character code of 'A'. Cell names are built by casting columnNo plus an offset to
    /// char, so only the single-letter columns A to Z can be addressed this way.
    /// </summary>
    private int columnNo = 65;
    /// <summary>
    /// The number of visible design rows, reset and recounted on each Page_Load; it sets how many
    /// heading cells the export writes.
    /// </summary>
    private int finalCount = 0;
    /// <summary>
    /// Scratch values for the current sheet row during import: temp is column A, temp1 column C and
    /// temp3 column D.
    /// </summary>
    string temp = "", temp1 = "", temp3 = "";
    int ColTSTK = 0, ColTR = 0, ColOI = 0, ColSR = 0, ColOPG = 0, ColSLS = 0, ColSOS = 0, ColTSLS = 0, loop = 0;
    private Report rpt = new Report();
    string UserId = "";
    Order objOrder = new Order();

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        lblMsg.Text = "";
        UserId = (string)(Session["UserId"]);

        // Both connections are opened on every request, postback or not, and stay open until
        // OnUnload.
        conn = new OdbcConnection(strConn.Trim());
        conn.Open();

        con = new OdbcConnection(strConn.Trim());
        con.Open();

        if (!Page.IsPostBack)
        {
            // Lists only distributors whose area appears in the parent list of an area mapped to
            // the session user. The user id has its single quotes doubled before it goes into the
            // SQL text, and a missing session value becomes an empty string.
            ddlStockSales.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,(select areaid as aid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid  ORDER BY NAME");
            ddlStockSales.DataTextField = "Name";
            ddlStockSales.DataValueField = "Id";
            ddlStockSales.DataBind();
            // btnCreateExcel_Click treats index 0 as "nothing chosen", so this placeholder must
            // stay first.
            ddlStockSales.Items.Insert(0, "--Select--");

            // The text in this box becomes part of the export file name and of the header cells,
            // and ImportExcel uses it as the detail date.
            txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");

        }

        // readonly only blocks typing in the browser; the value is still posted back.
        txtToDate.Attributes.Add("readonly", "readonly");

        // Rebuilt on every request, postbacks included, because the arrays are instance fields
        // that start empty for each request.
        strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        bool b;
        int iter = 0;
        finalCount = 0;
        while (rdr.Read())
        {
            // bool.Parse accepts only true or false text, in any case; any other Visible value
            // throws and ends the page load.
            b = bool.Parse(rdr["Visible"].ToString());

            if (b)
            {
                strHeading[iter] = rdr["Description"].ToString();
                strDynIds[iter] = rdr["Id"].ToString();
                iter++;
                finalCount += 1;
            }
        }
        cmd.Dispose();
        rdr.Close();

        strQuery = "";
        // The second pass stores the raw Visible text of every row, so strDynVisible is indexed by
        // row position, while strHeading and strDynIds are indexed by visible position.
        strQuery = "select Visible from ManualStockAndSalesDesign where id > 1";
        iter = 0;
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        while (rdr.Read())
        {
            strDynVisible[iter] = rdr["Visible"].ToString();
            iter++;
        }
        rdr.Close();
        cmd.Dispose();

    }

    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        if (conn != null) conn.Close();
        if (con != null) con.Close();
    }

    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {
        // Index 0 is the --Select-- placeholder, so a real distributor must be chosen before a
        // sheet is built.
        if (ddlStockSales.SelectedIndex != 0)
        {
            bool valDate = true;
            // 11 characters means a two-digit day (2 + 1 + 3 + 1 + 4), which is checked against
            // dd-MMM-yyyy; any other length is checked against the one-digit-day pattern
            // d-MMM-yyyy.
            if (txtToDate.Text.Length == 11)
            {
                valDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                valDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }

            if (valDate == true)
            {

                System.GC.Collect();
                // Starts an Excel instance through COM on the server. The finally block below
                // closes the workbook and quits Excel, whatever happens in between.
                Excel.Application xlApp = new Excel.ApplicationClass();
                xlApp.SheetsInNewWorkbook = 1;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                Excel.Worksheet xlWorkSheet = null;

                Excel.Range rnTemp = null;

                string getSelectedDistString = ddlStockSales.SelectedItem.Text.ToString();
                string strtxtToDate = txtToDate.Text;
                // The name is the distributor text plus "_OrderReceived-", the date and ".xls",
                // with spaces turned into underscores. ImportExcel takes everything before the
                // last underscore and turns underscores back into spaces, so distributor "A B"
                // gives "A_B_OrderReceived-…" and comes back as "A B".
                string fname = "" + ddlStockSales.SelectedItem.Text.ToString() + "_OrderReceived-" + strtxtToDate + ".xls";

                fname = fname.Replace(' ', '_');
                string dsrxlsFileName = Server.MapPath("ManualExcelSheet" + "\\" + fname);

                try
                {
                    string fileToDelete = "";
                    // Every file already in ManualExcelSheet is deleted before the new sheet is
                    // written, including files that ImportExcel saved there.
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Server.MapPath("ManualExcelSheet" + "\\"));
                    foreach (System.IO.FileInfo file in di.GetFiles("*.*"))
                    {
                        fileToDelete = di + file.Name;
                        System.IO.File.Delete(fileToDelete);
                    }

                    // xlWorkSheet is still null here, so the else branch runs and the workbook's
                    // single active sheet is used.
                    if (xlWorkSheet != null)
                    {
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    }
                    else
                    {
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;

                    }

                    // ImportExcel reads the range [Order Received$A:F], so this sheet name must
                    // match it exactly.
                    xlWorkSheet.Name = "Order Received";
                        

                    // Rows 1 to 3 of column B hold the date, the distributor and the expected
                    // dispatch date; column A stays empty there, so the import's row filter skips
                    // these rows.
                    rnTemp = xlWorkSheet.get_Range("B1", "B1");
                    rnTemp.Merge(true);
                    rnTemp.Font.Bold = true;
                    rnTemp.Value2 = "Date : " + strtxtToDate;
                    rnTemp.WrapText = true;

                    rnTemp = xlWorkSheet.get_Range("B2", "B" + xlWorkSheet.Columns.Count);
                    rnTemp.Locked = true;
                    rnTemp = xlWorkSheet.get_Range("B2", "B2");
                    rnTemp.Merge(true);
                    rnTemp.Font.Bold = true;
                    rnTemp.Value2 = "Distributor : " + getSelectedDistString;
                    rnTemp.WrapText = true;

                    // ImportExcel finds the "Expected Dispatch Date" text in column B and takes
                    // the part after its last space as the indent date, so this label and its
                    // spacing must be kept.
                    rnTemp = xlWorkSheet.get_Range("B3", "B3");
                    rnTemp.Merge(true);
                    rnTemp.Font.Bold = true;
                    rnTemp.Value2 = "Expected Dispatch Date : " + strtxtToDate;
                    rnTemp.WrapText = true;

                    rnTemp = xlWorkSheet.get_Range("A5", "A5");
                    rnTemp.Locked = true;
                    rnTemp.Font.Bold = true;
                    rnTemp.WrapText = true;
                    rnTemp.Value2 = "Product Code";

                    rnTemp = xlWorkSheet.get_Range("B5", "B5");
                    rnTemp.Locked = true;
                    rnTemp.Font.Bold = true;
                    rnTemp.Value2 = "Product Description";


                    // Dynamic headings start in column B of row 5: x runs from 66 to 65 +
                    // finalCount, so with finalCount 3 the cells B5, C5 and D5 get strHeading[0],
                    // [1] and [2]. B5 ends with strHeading[0] because this loop runs after
                    // "Product Description", and C5 to E5 are set again further down.
                    int startRow = 5;
                    string cellName = "";
                    for (int x = columnNo + 1; x < columnNo + 1 + finalCount; x++)
                    {
                        cellName = (char)x + startRow.ToString();
                        rnTemp = xlWorkSheet.get_Range(cellName, cellName);
                        rnTemp.Locked = true;
                        rnTemp.Font.Bold = true;
                        rnTemp.WrapText = true;
                        rnTemp.Value2 = strHeading[x - (columnNo + 1)].ToString();
                    }

                    strCmd = "select count(*) from itemmaster where id in (select targetid from itemlink where distributorid = ?) ";
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("@distributorid", ddlStockSales.SelectedValue.ToString());
                    // The count uses the same filter as the item query below and only sizes the
                    // editable ranges, so both cover the same items.
                    int rowCnt = int.Parse(cmd.ExecuteScalar().ToString());

                    strCmd = "select Id, alias, name from itemmaster where id in (select targetid from itemlink where distributorid = ?) order by displayorder";
                    startRow = 6;
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("@distributorid", ddlStockSales.SelectedValue.ToString());
                    rdr = cmd.ExecuteReader();
                    int cnt = 1;
                    // One sheet row per item, starting at row 6: alias in A, name in B and the
                    // item id in F.
                    while (rdr.Read())
                    {
                        cellName = (char)columnNo + startRow.ToString();
                        rnTemp = xlWorkSheet.get_Range(cellName, cellName);
                        rnTemp.Locked = true;
                        rnTemp.WrapText = true;
                        rnTemp.Value2 = rdr["alias"].ToString();

                        cellName = (char)(columnNo + 1) + startRow.ToString();
                        rnTemp = xlWorkSheet.get_Range(cellName, cellName);
                        rnTemp.Locked = true;
                        rnTemp.ColumnWidth = 55;
                        rnTemp.Value2 = rdr["Name"].ToString();

                        // Column F (65 + 5) holds the item id at width 0, so it is hidden but is
                        // still read by ImportExcel as value index 5.
                        cellName = (char)(columnNo + 5) + startRow.ToString();
                        rnTemp = xlWorkSheet.get_Range(cellName, cellName);
                        rnTemp.Locked = true;
                        rnTemp.WrapText = true;
                        rnTemp.ColumnWidth = 0;
                        rnTemp.Value2 = rdr["id"].ToString();


                        cnt++;
                        startRow++;

                    }
                    // Items start at row 6, so this is the last data row: with 3 items, rows 6 to
                    // 8 are filled and rowCnt becomes 3 + 5 = 8.
                    rowCnt = rowCnt + 5;

                    rnTemp = xlWorkSheet.get_Range("C5", "C5");
                    rnTemp.Font.Bold = true;
                    rnTemp.Locked = true;
                    rnTemp.ColumnWidth = 15;
                    rnTemp.WrapText = true;
                    rnTemp.Value2 = "Order Received Cartons";

                    // Received cartons in column C are unlocked for entry, limited to decimals
                    // within the int range, and prefilled with 0; ImportExcel reads them as value
                    // index 2.
                    rnTemp = xlWorkSheet.get_Range("C6", "C" + rowCnt);
                    rnTemp.Locked = false;
                    rnTemp.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                    rnTemp.Validation.ErrorTitle = "Numeric Validation";
                    rnTemp.Validation.ErrorMessage = "Enter Numeric Values";
                    rnTemp.Validation.ShowError = true;
                    rnTemp.Value2 = "0";

                    rnTemp = xlWorkSheet.get_Range("D5", "D5");
                    rnTemp.Font.Bold = true;
                    rnTemp.ColumnWidth = 15;
                    rnTemp.WrapText = true;
                    rnTemp.Value2 = "Order Placed Cartons";

                    rnTemp = xlWorkSheet.get_Range("D6", "D" + rowCnt);
                    rnTemp.Locked = false;
                    rnTemp.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                    rnTemp.Validation.ErrorTitle = "Numeric Validation";
                    rnTemp.Validation.ErrorMessage = "Enter Numeric Values";
                    rnTemp.Validation.ShowError = true;

                    // Each placed-cartons cell starts as a formula copying the received value on
                    // the same row. It stays unlocked so the user can overwrite it, and
                    // ImportExcel reads it as value index 3.
                    for (int ix = 6; ix <= rowCnt; ix++)
                    {
                        rnTemp = xlWorkSheet.get_Range("D" + ix, "D" + ix);
                        rnTemp.Formula = "=C" + ix;
                    }

                    rnTemp = xlWorkSheet.get_Range("E5", "E5");
                    rnTemp.Locked = true;
                    rnTemp.ColumnWidth = 50;
                    rnTemp.Font.Bold = true;
                    rnTemp.WrapText = true;
                    rnTemp.Value2 = "Remarks";
                    rnTemp = xlWorkSheet.get_Range("E6", "E" + rowCnt);
                    rnTemp.Locked = false;
                    rnTemp.WrapText = true;

                    // Protection leaves only the unlocked ranges, the C, D and E data rows,
                    // editable; the password comes from the XlsPassword setting.
                    xlWorkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);

                }
                catch(Exception ex)
                {
                    // The return still runs the finally block first, so the workbook is saved and
                    // Excel quits, but no download is sent.
                    ex.Message.ToString();
                    exp.WriteToLog("OrderRecieveExcel, btnCreateExcel_Click", ex.Message);
                    lblMsg.Text = "Unable to create Excel sheet";
                    return;
                }
                finally
                {
                    // Saves to the same ManualExcelSheet path that the download below reads.
                    xlWorkBook.Close(true, Server.MapPath("ManualExcelSheet" + "\\" + fname), Type.Missing);
                    xlApp.Workbooks.Close();
                    xlApp.Quit();
                }


                string fname1 = "ManualExcelSheet" + "\\" + fname;

                string strName = System.IO.Path.GetFileName(fname1);

                Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
                Response.Buffer = true;
                Response.AppendHeader("content-disposition", "attachment; filename=" + strName);
                Response.ContentType = "application/msexcel";
                Response.WriteFile(fname1);
                // Ends the response right after the file, so no page markup follows it.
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
        // The success text is set first and stays unless ImportExcel replaces it on a failure
        // path.
        lblMsg.Text = "Import Successful";
        ImportExcel();
    }

    public void ImportExcel()
    {
        string path = FileUpload1.PostedFile.FileName;

        // Distributor 
        string DistributorId = "";

        string orderId = "", orderplacedid = "";
        string strQuery;

        string name = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        string path1 = Server.MapPath("ManualExcelSheet") + "\\" + name;
        try
        {
            // Rejects names with characters that are invalid in a file name and extensions that do
            // not start with .xls; .xlsx also passes this check.
            if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || !System.IO.Path.GetExtension(name).StartsWith(".xls"))
            {
                lblMsg.Text = "Invalid file";
                return;
            }

            // The upload is saved under its own name in ManualExcelSheet so that the OLE DB
            // provider can open it from disk.
            FileUpload1.PostedFile.SaveAs(path1);

            OleDbConnection ExcelConn = new OleDbConnection();


            if (path1 != "")
            {
                int _lastDot = path1.LastIndexOf('.');
                // path1 is never empty here. After the extension check, taking four characters
                // from the last dot always gives ".xls", for ".xlsx" too, so both tests pass.
                string _ext = path1.Substring(_lastDot, 4);

                if (_ext.Equals(".xls"))
                {
                    // HDR=NO treats every row as data, so title and header rows come through and
                    // are filtered by their content. IMEX=1 reads mixed columns as text. Values
                    // are read by column position, not by name.
                    sConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path1 + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";

                    try
                    {

                        ExcelConn.ConnectionString = sConnectionString;
                        ExcelConn.Open();

                        // get distributor short name
                        DistributorId = name.Substring(0, name.LastIndexOf("_"));
                        string ImportDate = "";

                        //get distributor id from short name
                        strCmd = "Select distributormaster.Id FROM Usermaster,distributormaster WHERE usermaster.id=distributormaster.userid and usermaster.name = ?";
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("@name", DistributorId.Replace('_', ' '));
                        // ExecuteScalar returns null when no user name matches, so ToString throws
                        // and the inner catch reports that the sheet has no data.
                        DistributorId = cmd.ExecuteScalar().ToString();

                        // No condition beyond the join, so the first distillery row returned is
                        // used.
                        strCmd = "Select DistilleryMaster.Id FROM Usermaster,DistilleryMaster WHERE usermaster.id=DistilleryMaster.userid ";
                        cmd = new OdbcCommand(strCmd, con);
                        string DistilleryId = cmd.ExecuteScalar().ToString();

                        OleDbCommand myCommand = new OleDbCommand("SELECT * FROM [Order Received$A:F]", ExcelConn);
                        OleDbDataReader myReader = myCommand.ExecuteReader();
                        if (myReader.HasRows)
                        {
                            string readText = "";
                            // The first pass scans column B of every row. If the dispatch-date
                            // text appears more than once the last one wins, and the text after
                            // its last space is used unchanged as the date.
                            while (myReader.Read())
                            {

                                readText = myReader.GetValue(1).ToString();
                                if (readText.Contains("Expected Dispatch Date"))
                                {
                                    ImportDate = readText.Substring(readText.LastIndexOf(" ") + 1);
                                }

                            }



                            GenClass g = new GenClass();

                            // There is one received-order master per distributor and indent date:
                            // an existing one is reused, otherwise a received master and a linked
                            // placed master are created.
                            OdbcCommand cmdSel = new OdbcCommand("select * from Orderreceivedmaster where DistributorId=? and IndentDate = ?", con);
                            cmdSel.Parameters.AddWithValue("@DistributorId", DistributorId);
                            cmdSel.Parameters.AddWithValue("@IndentDate", ImportDate);
                            OdbcDataReader rdr = cmdSel.ExecuteReader();
                            if (!(rdr.Read()))
                            {
                                rdr.Close();
                                // New ids come from GetNextID and are passed through FillZero with
                                // length 15.
                                orderId = g.FillZero(g.GetNextID(strConn, "OrderReceivedMaster", "Id").ToString(), 15);

                                strQuery = "insert into Orderreceivedmaster(id,distributorid,indentdate,dispatchdate,remarks, contact) values(?,?,?,?,'trailImport','')";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@id", orderId);
                                cmd.Parameters.AddWithValue("@distributorid", DistributorId);
                                cmd.Parameters.AddWithValue("@indentdate", ImportDate);
                                // indentdate is the date read from the sheet, while dispatchdate
                                // is the page's date box.
                                cmd.Parameters.AddWithValue("@dispatchdate", txtToDate.Text);
                                cmd.ExecuteNonQuery();

                                orderplacedid = g.FillZero(g.GetNextID(strConn, "OrderPlacedMaster", "Id").ToString(), 15);

                                strQuery = "insert into orderplacedmaster values(?,?,?,?,'testImportPlace')";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@id", orderplacedid);
                                cmd.Parameters.AddWithValue("@orderreceivedid", orderId);
                                cmd.Parameters.AddWithValue("@distilleryid", DistilleryId);
                                cmd.Parameters.AddWithValue("@date", ImportDate);
                                cmd.ExecuteNonQuery();

                            }
                            else
                            {
                                orderId = rdr["Id"].ToString();
                                rdr.Close();

                                strCmd = "Select Id FROM orderplacedmaster WHERE OrderReceivedId= ?";
                                // The existing placed master is found through the received id, on
                                // conn rather than con. A missing placed row makes ToString throw,
                                // which goes to the inner catch.
                                cmd = new OdbcCommand(strCmd, conn);
                                cmd.Parameters.AddWithValue("@OrderReceivedId", orderId);
                                orderplacedid = cmd.ExecuteScalar().ToString();
                            }



                        }

                        myCommand = new OleDbCommand("SELECT * FROM [Order Received$A:F]", ExcelConn);
                        myReader = myCommand.ExecuteReader();

                        // The second pass opens a new reader, because the first one has already
                        // been read to the end.
                        while (myReader.Read())
                        {
                            temp = myReader.GetValue(0).ToString();
                            // Skips rows with an empty column A (the title and blank rows) and the
                            // header row whose A cell contains "Product".
                            if ((myReader.GetValue(0).ToString() != "") && !(myReader.GetValue(0).ToString().Contains("Product")))
                            {
                                temp1 = myReader.GetValue(2).ToString();
                                temp3 = myReader.GetValue(3).ToString();


                                // A row is written only when its placed quantity in column D is
                                // present and non-zero; the received quantity in C plays no part
                                // in this test. int.Parse throws on non-integer text such as 2.5,
                                // which ends the import in the inner catch with earlier rows
                                // already written.
                                if (temp3 != "" && int.Parse(temp3) != 0)
                                {
                                    strQuery = "";

                                    strQuery = "SELECT count(*) FROM  OrderReceivedDetails WHERE itemID = ? AND orderid = ? and Date = ?";
                                    cmd = new OdbcCommand(strQuery, conn);
                                    // The hidden item id from column F is left-padded with zeros
                                    // to 15 characters; for example, 123 becomes 000000000000123.
                                    cmd.Parameters.AddWithValue("@itemID", myReader.GetValue(5).ToString().PadLeft(15, '0'));
                                    cmd.Parameters.AddWithValue("@orderid", orderId);
                                    cmd.Parameters.AddWithValue("@Date", txtToDate.Text);
                                    int cnt = int.Parse(cmd.ExecuteScalar().ToString());
                                    // Detail rows are matched by item, order and the page's date.
                                    // On a match both quantities are added to, so importing the
                                    // same sheet again for the same date adds its quantities a
                                    // second time.
                                    if (cnt == 0)
                                    {
                                        strQuery = "insert into OrderReceivedDetails(orderid,itemid,Qty,Date) values(?,?,?,?)";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("@orderid", orderId);
                                        cmd.Parameters.AddWithValue("@itemid", myReader.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("@Qty", myReader.GetValue(2).ToString());
                                        cmd.Parameters.AddWithValue("@Date", txtToDate.Text);
                                        cmd.ExecuteNonQuery();

                                        // to insert order placed details
                                        cmd = new OdbcCommand("insert into OrderPlacedDetails values(?,?,?)", conn);
                                        cmd.Parameters.AddWithValue("@orderid", orderplacedid);
                                        cmd.Parameters.AddWithValue("@itemid", myReader.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("@Qty", myReader.GetValue(3).ToString());
                                        cmd.ExecuteNonQuery();

                                    }
                                    else
                                    {
                                        // isnull treats a missing stored quantity as 0 before the
                                        // sheet's value is added.
                                        strQuery = "Update OrderReceivedDetails set Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ? and Date = ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("@Qty", myReader.GetValue(2).ToString());
                                        cmd.Parameters.AddWithValue("@orderid", orderId);
                                        cmd.Parameters.AddWithValue("@itemid", myReader.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("@Date", txtToDate.Text);
                                        cmd.ExecuteNonQuery();

                                        cmd = new OdbcCommand("Update OrderPlacedDetails set Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ?", conn);
                                        cmd.Parameters.AddWithValue("@Qty", myReader.GetValue(3).ToString());
                                        cmd.Parameters.AddWithValue("@orderid", orderplacedid);
                                        cmd.Parameters.AddWithValue("@itemid", myReader.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.ExecuteNonQuery();
                                    }

                                }
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure after the connection string is set ends up here, including
                        // an unknown distributor; rows written before the failure stay.
                        lblMsg.Text = "Excel Sheet Does Not Contain Data";
                        ex.Message.ToString();
                        exp.WriteToLog("CXls Class, ImportExcel Function", ex.Message);
                    }
                    finally
                    {
                        ExcelConn.Close();
                    }

                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("CXls Class, ImportExcel Function", ex.Message);
            lblMsg.Text = "Import Failed";
        }


    }
}
