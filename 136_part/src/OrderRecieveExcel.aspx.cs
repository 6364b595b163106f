/*
 * Builds a protected Excel order sheet for one distributor and reads a filled-in copy back into
 * the order tables. On every request Page_Load opens two ODBC connections, conn and con, and loads
 * the visible column headings from ManualStockAndSalesDesign into fields that the create handler
 * reads later. The create handler checks the date and uses Excel COM interop to lay out a sheet:
 * header cells, one row per item linked to the distributor with the item id in column F, and
 * editable quantity and remarks columns. It then saves the workbook under ManualExcelSheet and
 * streams it to the browser. The import handler saves an uploaded sheet to that folder and reads
 * it through OLE DB. It finds or creates an order-received header and an order-placed header, then
 * inserts each item's detail rows or adds to the ones already there.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using Excel=Microsoft.Office.Interop.Excel;


public partial class OrderRecieveExcel : System.Web.UI.Page
{
    Order order = new Order();
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Holds at most 18 headings; Page_Load writes one entry per visible design row, starting at
    /// index 0.
    /// </summary>
    public string[] strHeading = new string[18];
    public string[] strIds = new string[150];
    /// <summary>
    /// Ids of the visible design rows, at the same index as their heading in strHeading.
    /// </summary>
    public string[] strDynIds = new string[150];
    /// <summary>
    /// Visible text for every design row with id above 1, hidden rows included, so its index need
    /// not line up with strHeading.
    /// </summary>
    public string[] strDynVisible=new string[150];
      private string strConn,strCmd="";
    /// <summary>
    /// Both conn and con are opened on the same connection string in Page_Load and stay open for
    /// the click handlers; ImportExcel uses both.
    /// </summary>
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataReader rdr,rdr1;
     /// <summary>
     /// Character code of 'A'; the create handler adds offsets to it to reach columns B and F.
     /// </summary>
     private int columnNo = 65;
    private OdbcConnection con;
    private string sConnectionString,temp="",temp1="",temp3="",strQuery;
    bool insert;
    /// <summary>
    /// Number of visible headings found in Page_Load; it bounds the heading loop in the create
    /// handler.
    /// </summary>
    int finalCount;
    private int ColTSTK, ColTR, ColOI, ColSR, ColOPG, ColSLS, ColSOS, ColTSLS, loop;
    Report rpt = new Report();
    string UserId = "";
    Order objOrder = new Order();

    /// <summary>
    /// Runs on every request, postbacks included, so the connections are opened and the headings
    /// reloaded before either button handler runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
       
        lblMsg.Text = "";
        // When the session has no UserId this is null, and the area query below then receives an
        // empty string.
        UserId = (string)Session["UserId"];
        conn = new OdbcConnection(strConn.Trim());
        conn.Open();
        con = new OdbcConnection(strConn.Trim());
        con.Open();
        if (!this.Page.IsPostBack)
        {
            
            // An area matches when its AreaParentId text contains the user's mapped area id (LIKE
            // '%id%'), so distributors in those areas are listed, sorted by name.
            OdbcCommand areaCmd = new OdbcCommand("select DistributorId as Id,Distributor as Name from PDistributor," +
                "(select areaid as aid from AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as a" +
                " where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid"+
            "  ORDER BY NAME", con);
            areaCmd.Parameters.AddWithValue("?", UserId ?? "");
            DataTable dtDistributors = new DataTable();
            using (OdbcDataAdapter areaAdapter = new OdbcDataAdapter(areaCmd))
            {
                areaAdapter.Fill(dtDistributors);
            }
            areaCmd.Dispose();
            ddlStockSales.DataSource = dtDistributors;
            
            ddlStockSales.DataTextField = "Name";
            ddlStockSales.DataValueField = "Id";
            ddlStockSales.DataBind();
            // The placeholder sits at index 0, and the create handler treats SelectedIndex 0 as no
            // distributor chosen.
            ddlStockSales.Items.Insert(0, "--Select--");
            // The dd-MMM-yyyy pattern always gives eleven characters, which is the length the
            // create handler checks for.
            txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
            
        }
        txtToDate.Attributes.Add("readonly", "readonly");


        // There is no ORDER BY, so headings appear in whatever order the database returns the
        // rows.
        strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        bool bResult;
        int k = 0;
        finalCount = 0;
        while (rdr.Read())
        {

            // Visible must read as True or False text; any other value makes bool.Parse throw.
            bResult = bool.Parse(rdr["Visible"].ToString());
            if (bResult)
            {
                // k and finalCount advance together, so strHeading[0] to strHeading[finalCount-1]
                // are the filled entries.
                strHeading[k] = rdr["Description"].ToString();
                strDynIds[k] = rdr["Id"].ToString(); k++;
                finalCount++;
            }
        }
        cmd.Dispose();
        rdr.Close();
        strQuery = "";

        // A second pass over the same rows records Visible for every row, hidden ones included.
        strQuery = "select Visible from ManualStockAndSalesDesign where id > 1";
        k = 0;
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        while (rdr.Read())
        {

            strDynVisible[k] = rdr["Visible"].ToString(); k++;

        }
    }
    /// <summary>
    /// Only works on a valid distributor and date. It writes the sheet cell by cell through Excel,
    /// saves the file, then sends it as an attachment and ends the response.
    /// </summary>
    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {

        if (ddlStockSales.SelectedIndex != 0)
        {

            bool bResult = true;

            // Eleven characters means a two-digit day; any other length is checked against the
            // pattern with a one-digit day.
            if (txtToDate.Text.Length == 11)
            {
                bResult = rpt.ValidateDate(txtToDate.Text.ToString(), "dd-MMM-yyyy");
            }

            else
            {
                bResult = rpt.ValidateDate(txtToDate.Text.ToString(), "d-MMM-yyyy");
            }


            if (bResult)
            {
                GC.Collect();

                // Starts an Excel instance; with SheetsInNewWorkbook set to 1, the new workbook
                // has a single sheet.
                Excel.Application xlApp = new Excel.ApplicationClass();
                xlApp.SheetsInNewWorkbook = 1;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                Excel.Worksheet xlWorkSheet = null;
                Excel.Range xlRange = null;


                string strCredit, strDebit;
                strCredit = ddlStockSales.SelectedItem.Text.ToString();

                // Spaces become underscores, so "Sri Ram" gives
                // "Sri_Ram_OrderReceived-<date>.xls". ImportExcel later cuts the name at the last
                // underscore and turns underscores back into spaces to get "Sri Ram".
                string cName = ddlStockSales.SelectedItem.Text.ToString() + "_OrderReceived-" + txtToDate.Text + ".xls";
                cName = cName.Replace(' ', '_');


                string strFileName = Server.MapPath("ManualExcelSheet\\" + cName);

                try
                {
                    string strfname = "";
                    // Every file in ManualExcelSheet is deleted before the new sheet is built,
                    // including files saved there by earlier imports.
                    DirectoryInfo dinfo = new DirectoryInfo(Server.MapPath("ManualExcelSheet\\"));
                    foreach (FileInfo finfo in dinfo.GetFiles("*.*"))
                    {
                        strfname = dinfo + finfo.Name;
                        File.Delete(strfname);
                    }


                    // xlWorkSheet is still null here, so the active sheet of the new workbook is
                    // always the one used.
                    if (xlWorkSheet != null)
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    // When adding new Worksheet, Add it after the last Worksheet
                    else
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                    // ImportExcel selects from "Order Received$", so this sheet name must match
                    // it.
                    xlWorkSheet.Name = "Order Received";

                    xlRange = xlWorkSheet.get_Range("B1", "B1");
                    xlRange.Merge(true);
                    xlRange.Font.Bold = true;
                    xlRange.Value2 = "Date : " + txtToDate.Text;
                    xlRange.WrapText = true;

                    // Locked takes effect only once the sheet is protected at the end of this
                    // block.
                    xlRange = xlWorkSheet.get_Range("B2", "B" + xlWorkSheet.Columns.Count);
                    xlRange.Locked = true;

                    xlRange = xlWorkSheet.get_Range("B2", "B2");
                    xlRange.Merge(true);
                    xlRange.Font.Bold = true;
                    xlRange.Value2 = "Distributor : "+strCredit;
                    xlRange.WrapText = true;

                    // ImportExcel looks for this label in column B and takes the text after the
                    // last space as the indent date.
                    xlRange = xlWorkSheet.get_Range("B3", "B3");
                    xlRange.Merge(true);
                    xlRange.Font.Bold = true;
                    xlRange.Value2 = "Expected Dispatch Date : " + txtToDate.Text;
                    xlRange.WrapText = true;

                    // Row 5 is the header row; item rows start at row 6.
                    xlRange = xlWorkSheet.get_Range("A5", "A5");
                    xlRange.Locked = true;
                    xlRange.Font.Bold = true;
                    xlRange.WrapText = true;
                    xlRange.Value2 = "Product Code";

                    xlRange = xlWorkSheet.get_Range("B5", "B5");
                    xlRange.Locked = true;
                    xlRange.Font.Bold = true;
                    xlRange.Value2 = "Product Description";

                     int iRowNo = 5;
                    string columnName = "";
                    // 66 is 'B'. Headings fill row 5 from column B, one column per visible design
                    // row; with three headings they land in B5, C5 and D5. The fixed titles
                    // written later into C5, D5 and E5 replace whatever is in those cells.
                    int asci = 66;

                    for (int i = 0; i < finalCount; i++)
                    {
                        columnName = ((char)asci).ToString() + iRowNo.ToString();

                        xlRange = xlWorkSheet.get_Range(columnName, columnName);
                        xlRange.Locked = true;
                        xlRange.Font.Bold = true;
                        xlRange.WrapText = true;
                        xlRange.Value2 = strHeading[i].ToString();
                        asci++;
                    }




                    // The count of linked items sets how many rows get validation and formulas,
                    // while the reader below sets how many rows get item data.
                    strCmd = "select count(*) from itemmaster where id in (select targetid from itemlink where distributorid = ?) ";
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("?", ddlStockSales.SelectedValue.ToString());
                    int lastRow = int.Parse(cmd.ExecuteScalar().ToString());

                    // Items are written one per row from row 6 in displayorder.
                    strCmd = "select Id, alias, name from itemmaster where id in (select targetid from itemlink where distributorid = ?) order by displayorder";
                    iRowNo = 6;
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("?", ddlStockSales.SelectedValue.ToString());
                    rdr = cmd.ExecuteReader();
                    int iNoFounded = 1;
                    
                        while (rdr.Read())
                        {

                        // Alias goes in column A and name in column B, which is 55 wide. The id
                        // goes in column F (65 + 5), which has width 0 so it is hidden;
                        // ImportExcel reads the id back from column index 5.
                        columnName = ((char)columnNo).ToString() + iRowNo.ToString();

                       
                        xlRange = xlWorkSheet.get_Range(columnName, columnName);
                        xlRange.Locked = true;
                        xlRange.WrapText = true;
                      
                        xlRange.Value2 = rdr["alias"].ToString();
                        
                        columnName = ((char)(columnNo + 1)).ToString() + iRowNo.ToString();
                       
                        xlRange = xlWorkSheet.get_Range(columnName, columnName);
                        xlRange.Locked = true;
                        xlRange.ColumnWidth = 55;
                        xlRange.Value2 = rdr["Name"].ToString();


                        columnName = ((char)(columnNo + 5)).ToString() + iRowNo.ToString();

                        xlRange = xlWorkSheet.get_Range(columnName, columnName);
                        xlRange.Locked = true;
                        xlRange.WrapText = true;
                        xlRange.ColumnWidth = 0;
                        xlRange.Value2 = rdr["id"].ToString();

                        
                        iNoFounded++;
                        iRowNo++;
                    }//End while

                    // With 4 items the data rows are 6 to 9, and 4 + 5 gives 9.
                    lastRow += 5;

                    xlRange = xlWorkSheet.get_Range("C5", "C5");
                    xlRange.Font.Bold = true;
                    xlRange.Locked = true;
                    xlRange.ColumnWidth = 15;
                    xlRange.WrapText = true;
                    xlRange.Value2 = "Order Received Cartons";

                    // Column C is left unlocked so it can be edited after protection. Whole
                    // numbers across the full int range are accepted, and each cell starts at 0.
                    xlRange = xlWorkSheet.get_Range("C6", "C" + lastRow);
                    xlRange.Locked = false;
                    xlRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                    Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                    xlRange.Validation.ErrorTitle = "Numeric Validation";
                    xlRange.Validation.ErrorMessage = "Enter Numeric Values";
                    xlRange.Validation.ShowError = true;
                    xlRange.Value2 = "0";

                    

                    xlRange = xlWorkSheet.get_Range("D5", "D5");
                    xlRange.Font.Bold = true;
                    xlRange.ColumnWidth = 15;
                    xlRange.WrapText = true;
                    xlRange.Value2 = "Order Placed Cartons";

                    // Column D gets the same unlocked range and validation as column C.
                    xlRange = xlWorkSheet.get_Range("D6", "D" + lastRow);
                    xlRange.Locked = false;
                    xlRange.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                    Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                    xlRange.Validation.ErrorTitle = "Numeric Validation";
                    xlRange.Validation.ErrorMessage = "Enter Numeric Values";
                    xlRange.Validation.ShowError = true;


                    // Each D cell defaults to =C of its own row, so the placed quantity follows
                    // the received quantity until it is typed over. This loop variable hides the
                    // field of the same name.
                    for (int loop = 6; loop <= lastRow; loop++)
                    {
                        xlRange = xlWorkSheet.get_Range("D" + loop, "D" + loop);
                        xlRange.Formula = "=C" + loop;
                    }

                    xlRange = xlWorkSheet.get_Range("E5", "E5");
                    xlRange.Locked = true;

                    xlRange.ColumnWidth = 50;
                    xlRange.Font.Bold = true;
                    xlRange.WrapText = true;


                    xlRange.Value2 = "Remarks";

                    // Remarks in column E stay editable over the same row range.
                    xlRange = xlWorkSheet.get_Range("E6", "E" + lastRow);
                    xlRange.Locked = false;
                    xlRange.WrapText = true;

                    // Protects the sheet with the XlsPassword setting, so only the unlocked C, D
                    // and E data cells can be edited.
                    xlWorkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);

                }
                catch (Exception ex)
                {
                    // The return here still runs the finally block, so the workbook is saved and
                    // Excel is closed even when building the sheet fails.
                    string err = ex.Message.ToString();
                    lblMsg.Text = "Error creating Excel sheet";
                    return;
                }
                finally
                {
                    // Closing with SaveChanges true writes the workbook to the given path, and
                    // Quit then ends the Excel instance.
                    xlWorkBook.Close(true, Server.MapPath("ManualExcelSheet\\" + cName), Type.Missing);
                    xlApp.Workbooks.Close();
                    xlApp.Quit();
                }



                //This is to Download Excel File
                string path = "ManualExcelSheet\\" + cName;

                string Download = path;
                string downloadFileName = Path.GetFileName(path);
                Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
                Response.Buffer = true;
                // The attachment header makes the browser download the saved file under its
                // generated name.
                Response.AppendHeader("content-disposition", "attachment; filename=" + downloadFileName);
                Response.ContentType = "application/msexcel";
                Response.WriteFile(Download);
                // Ends the response, so nothing after this point is rendered.
                Response.End();

            }
            else
            {
                lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                return;
            }
        }
        else
        {
            lblMsg.Text = "Select Distributor";
            return;
        }
    }
  
    /// <summary>
    /// The success text is set first, and ImportExcel replaces it only on the failures it catches
    /// or detects, so otherwise it stays.
    /// </summary>
    protected void btnImport_Click(object sender, System.EventArgs e)
    {
        lblMsg.Text = "Import Successful";

        ImportExcel();
    }
      /// <summary>
      /// Reads the sheet twice. The first pass finds the dispatch date and sets up the header ids;
      /// the second writes detail rows for each product row with a nonzero column D quantity.
      /// </summary>
      public void ImportExcel()
      {
          string Ename = FileUpload1.PostedFile.FileName; 
        string qty = "", date = "", id = "",strQuery="",proCode,secondaryId="";

          string fname = Path.GetFileName(FileUpload1.PostedFile.FileName);
          // The upload is saved under its client file name in the same folder that the create
          // handler clears.
          string path = Server.MapPath("ManualExcelSheet") + "\\" + fname;

          try
          {

              // A name ending in .xlsx also passes, because its extension starts with ".xls".
              if (!Path.GetExtension(fname).StartsWith(".xls"))
              {
                  lblMsg.Text = "Select an Excel file (.xls)";
                  return;
              }

              FileUpload1.PostedFile.SaveAs(path);

              System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection();

              int len;

              if ((path != ""))
              {
                  len = path.LastIndexOf(".");
                  string filExt;
                  // Takes four characters from the last dot, so ".xlsx" also yields ".xls" and
                  // passes this check.
                  filExt = path.Substring(len, 4);

                  if (filExt.Equals(".xls"))
                  {
                      try
                      {

                          // HDR=NO makes the first sheet row data, so columns are read by
                          // position. IMEX=1 reads columns of mixed type as text.
                          sConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";


                          objConn.ConnectionString = sConnectionString;
                          objConn.Open();
                          
                          // A name without an underscore makes LastIndexOf return -1 and Substring
                          // throw. The inner catch then shows its no-data message.
                          string name = fname.Substring(0, fname.LastIndexOf("_"));
                           
                           strCmd = "Select distributormaster.Id FROM Usermaster,distributormaster WHERE usermaster.id=distributormaster.userid and usermaster.name = ?";
                           cmd = new OdbcCommand(strCmd, con);
                           cmd.Parameters.AddWithValue("?", name.Replace('_', ' '));
                           // name is reused to hold the distributormaster id. When no user
                           // matches, ExecuteScalar gives null and ToString throws into the inner
                           // catch.
                           name = cmd.ExecuteScalar().ToString();

                           //Master Data 
                           strCmd = "Select DistilleryMaster.Id FROM Usermaster,DistilleryMaster WHERE usermaster.id=DistilleryMaster.userid ";
                           // The query has no filter, so the first DistilleryMaster id returned is
                           // used.
                           cmd = new OdbcCommand(strCmd, con);
                           string distilleryId = cmd.ExecuteScalar().ToString();
                          
                          

                        DateTime currentDate;

                                 

                        // Reads columns A to F of the sheet the create handler named.
                        OleDbCommand objCmdSelectALL = new OleDbCommand("SELECT * FROM [Order Received$A:F]", objConn);

                        OleDbDataReader objDR = objCmdSelectALL.ExecuteReader();
                          string check = "";
                          int eachRowOrRecord = 0;
                          
                          // First pass: each row whose column B contains the dispatch label sets
                          // date, and the last match wins.
                          if (objDR.HasRows)
                          {
                              check = "";
                              while (objDR.Read())
                              {
                                  check = objDR.GetValue(1).ToString();
                                  if (check.Contains("Expected Dispatch Date"))
                                  {
                                      date = check.Substring(check.LastIndexOf(" ") + 1);
                                    }
                              }

                              GenClass genClass = new GenClass();
                              // Looks for an existing header for this distributor and indent date
                              // before deciding whether to create one.
                              strCmd = "select * from Orderreceivedmaster where DistributorId = ? and IndentDate = ?";
                              cmd = new OdbcCommand(strCmd, con);
                              cmd.Parameters.AddWithValue("?", name);
                              cmd.Parameters.AddWithValue("?", date);
                              rdr = cmd.ExecuteReader();

                              if (!rdr.Read())
                              {
                                  // New ids come from GenClass.GetNextID on the named table,
                                  // passed through FillZero with 15.
                                  id = genClass.FillZero(genClass.GetNextID(strConn, "OrderReceivedMaster", "Id"), 15);

                              strQuery = "insert into Orderreceivedmaster(id,distributorid,indentdate,dispatchdate,remarks, contact) values(?,?,?,?,'trailImport','')";
                              cmd = new OdbcCommand(strQuery, con);
                              cmd.Parameters.AddWithValue("?", id);
                              cmd.Parameters.AddWithValue("?", name);
                              cmd.Parameters.AddWithValue("?", date);
                              // The dispatch date comes from the page's date box, while the indent
                              // date comes from the sheet.
                              cmd.Parameters.AddWithValue("?", txtToDate.Text);
                              cmd.ExecuteNonQuery();

                              secondaryId = genClass.FillZero(genClass.GetNextID(strConn, "OrderPlacedMaster", "Id"), 15);
                              // Positional insert of the new placed id, the received id, the
                              // distillery id, the date and a fixed remark.
                              strQuery = "insert into orderplacedmaster values(?,?,?,?,'testImportPlace')";
                              cmd = new OdbcCommand(strQuery, con);
                              cmd.Parameters.AddWithValue("?", secondaryId);
                              cmd.Parameters.AddWithValue("?", id);
                              cmd.Parameters.AddWithValue("?", distilleryId);
                              cmd.Parameters.AddWithValue("?", date);
                              cmd.ExecuteNonQuery();
                              }
                              else
                              {
                                  id = rdr["Id"].ToString();

                              strCmd = "Select Id FROM orderplacedmaster WHERE OrderReceivedId = ?";
                            // This lookup runs on conn while rdr is still open on con.
                            cmd = new OdbcCommand(strCmd, conn);
                            cmd.Parameters.AddWithValue("?", id);
                            secondaryId = cmd.ExecuteScalar().ToString();
                              
                              }
                          }

                               // A fresh reader starts the second pass from the first sheet row.
                               objCmdSelectALL = new OleDbCommand("SELECT * FROM [Order Received$A:F]", objConn);

                        objDR = objCmdSelectALL.ExecuteReader();


                        while (objDR.Read())
                        {
                            

                            proCode = objDR.GetValue(0).ToString();
                            // Skips rows with an empty column A (the date and distributor rows)
                            // and the header row containing "Product Code".
                            if (proCode != "" && !proCode.Contains("Product"))
                            {
                                qty = objDR.GetValue(3).ToString();
                                // Column D drives the filter; text that is not an integer makes
                                // int.Parse throw. That ends the loop in the inner catch, and rows
                                // already written stay in the tables.
                                if (qty != "" && int.Parse(qty) != 0)
                                {
                                    strCmd = "";
                                    strCmd="SELECT count(*) FROM  OrderReceivedDetails WHERE itemID = ? AND orderid = ? and Date = ?";
                                    cmd = new OdbcCommand(strCmd, conn);
                                    // The hidden column F id is left-padded with zeros to 15
                                    // characters, so "42" becomes "000000000000042".
                                    cmd.Parameters.AddWithValue("?", objDR.GetValue(5).ToString().PadLeft(15, '0'));
                                    cmd.Parameters.AddWithValue("?", id);
                                    cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                    int cnt = int.Parse(cmd.ExecuteScalar().ToString());
                                    // With no detail row for this item, order and date, it inserts
                                    // a received row from column C and a placed row from column D.
                                    // Otherwise it adds both quantities to the rows already there.
                                    if(cnt == 0)
                                    {
                                    strQuery = "insert into OrderReceivedDetails(orderid,itemid,Qty,Date) values(?,?,?,?)";
                                    cmd = new OdbcCommand(strQuery, conn);
                                    cmd.Parameters.AddWithValue("?", id);
                                    cmd.Parameters.AddWithValue("?", objDR.GetValue(5).ToString().PadLeft(15, '0'));
                                    cmd.Parameters.AddWithValue("?", objDR.GetValue(2).ToString());
                                    cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                    cmd.ExecuteNonQuery();

                                    strQuery = "insert into OrderPlacedDetails values(?,?,?)";
                                    cmd = new OdbcCommand(strQuery, conn);
                                    cmd.Parameters.AddWithValue("?", secondaryId);
                                    cmd.Parameters.AddWithValue("?", objDR.GetValue(5).ToString().PadLeft(15, '0'));
                                    cmd.Parameters.AddWithValue("?", objDR.GetValue(3).ToString());
                                    cmd.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        
                                        // isnull treats a missing quantity as 0; an existing 5
                                        // plus a sheet value of 3 gives 8, so importing the same
                                        // sheet again adds its quantities again.
                                        strQuery = "Update OrderReceivedDetails set Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ? and Date = ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("?", objDR.GetValue(2).ToString());
                                        cmd.Parameters.AddWithValue("?", id);
                                        cmd.Parameters.AddWithValue("?", objDR.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.Parameters.AddWithValue("?", txtToDate.Text);
                                        cmd.ExecuteNonQuery();

                                        strQuery = "Update OrderPlacedDetails set Qty = isnull(Qty,0) + ? where orderid = ? and itemid = ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.AddWithValue("?", objDR.GetValue(3).ToString());
                                        cmd.Parameters.AddWithValue("?", secondaryId);
                                        cmd.Parameters.AddWithValue("?", objDR.GetValue(5).ToString().PadLeft(15, '0'));
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                  
                            }
                        }
                    }
                      catch (Exception loopException)
                      {
                          // Any failure inside the inner try shows this same message whatever the
                          // cause, and the finally block still closes the OLE DB connection.
                          lblMsg.Text = "Excel Sheet Does Not Contain Data";
                          string err = loopException.Message.ToString();
                      }
                      finally
                      {
                        
                          objConn.Close();
                          
                      }

                  }
              }
          }
          catch (Exception ee)
          {
              // The outer catch covers failures outside the inner try, such as saving the upload,
              // and logs the message through Export.
              exp.WriteToLog("CXls Class, ImportExcel Function", ee.Message);
              lblMsg.Text = "Import Failed";
          }
      }
    
}
