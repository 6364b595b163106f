/*
 * Builds an Excel dispatch sheet for one distributor's placed orders, then reads the filled-in
 * sheet back into the dispatch tables. Page_Load opens three ODBC connections on every request and
 * reloads the visible headings from ManualStockAndSalesDesign, and OnUnload closes those
 * connections. btnCreateExcel_Click queries the placed orders for the chosen date option and
 * writes one row per item, with hidden item and placed-order ids. It then unlocks the dispatch
 * columns, protects the sheet, saves it under ManualExcelSheet and streams it as a download.
 * ImportExcel takes an uploaded copy, recovers the distributor from the file name and the order
 * ids and date from hidden cells, and inserts or adds to dispatchmaster and DispatchDetails rows.
 * Both halves depend on the same layout: the sheet name, cells B2 and B3, and columns A, F, L and
 * M.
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
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.IO;
using System.Data.Odbc;
using System.Reflection;

using OleDbExcel;
using Microsoft.Office.Interop;

public partial class OrderDispatchExcel : System.Web.UI.Page
{
    #region Global Varaibles

    /// <summary>
    /// Descriptions of the visible design rows, in reader order, used as row-5 captions. Page_Load
    /// writes one entry per visible row, so at most 18 visible rows fit.
    /// </summary>
    public string[] strHeading = new string[18];
    public string[] strIds = new string[150];
    /// <summary>
    /// Connection string read from AppSettings in Page_Load; ImportExcel also passes it to
    /// GetNextID.
    /// </summary>
    string strConn;
    /// <summary>
    /// Used by ImportExcel for the detail count, insert and update when a dispatch record already
    /// exists. At that point conn3 still has a reader open.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Carries only the dispatchmaster lookup reader in ImportExcel. It is closed and reopened
    /// after each existing-dispatch pass so that reader is dropped.
    /// </summary>
    OdbcConnection conn3;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataReader rdr1;

    /// <summary>
    /// Supplies FillDropDown for the distributor list on first load.
    /// </summary>
    private Order order = new Order();

    /// <summary>
    /// Ids of the visible design rows, stored at the same index as their heading in strHeading.
    /// </summary>
    public string[] strDynIds = new string[150];

    private GenClass cmGen = new GenClass();
    /// <summary>
    /// Receives the error text from the catch blocks through WriteToLog.
    /// </summary>
    private Export exp = new Export();

    /// <summary>
    /// Visible flag text of every design row with id above 1, hidden ones included, in reader
    /// order.
    /// </summary>
    public string[] strDynVisible = new string[150];
    /// <summary>
    /// Shared buffer for SQL text; each query overwrites it before its command is built.
    /// </summary>
    private string strCmd = "";

    #endregion

    #region Global Variables for Excel Data Fetching

    /// <summary>
    /// Column letter A held as its character code. Data cells use columnNo plus an offset, so +4 is
    /// E, +11 is L (item id) and +12 is M (placed-order id).
    /// </summary>
    private int columnNo = 'A';

    #endregion

    #region Global Variables for Page
    string temp = "";
    string UserId = "";
    #endregion

    #region Global Variables for Export To Excel
    /// <summary>
    /// SQL fragment appended to the order queries for the second and third date options. It is
    /// rebuilt on each Create Excel click.
    /// </summary>
    string dateFilter = "";
    /// <summary>
    /// First holds the distributor name taken from the uploaded file name, then is overwritten with
    /// that distributor's id.
    /// </summary>
    string DistId = "";
    #endregion

    #region Global Variables for Export To Excel
    /// <summary>
    /// Distillery id written into each new dispatchmaster row during import.
    /// </summary>
    string distilleryId = "";
    #endregion

    /// <summary>
    /// Main connection: design reads, every export query and the new-dispatch inserts during
    /// import.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// OLE DB connection string for the uploaded workbook.
    /// </summary>
    string sConnectionString;
    string strQuery;
    bool insert;
    /// <summary>
    /// Number of visible headings; bounds the caption loop in btnCreateExcel_Click.
    /// </summary>
    int finalCount;
    int ColTSTK;
    int ColTR;
    int ColOI;
    int ColSR;
    int ColOPG;
    int ColSLS;
    int ColSOS;
    int ColTSLS;
    int loop;
    /// <summary>
    /// Provides ValidateDate for the To Date text.
    /// </summary>
    private Report rpt = new Report();
    Order objOrder = new Order();
    #region Events

    #region PageLoad Event
    /// <summary>
    /// Runs on every request, postbacks included, so the three connections and the heading arrays
    /// are rebuilt each time. Page fields do not survive between requests.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing key leaves strConn null, and the ToString call below then throws.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        lblMsg.Text = "";
        // Logged-in user id from session; it decides which distributors the drop-down offers.
        UserId = Session["UserId"] as string;

        conn = new System.Data.Odbc.OdbcConnection(strConn.ToString());
        conn.Open();

        // Kept separate from conn so a reader on conn3 can stay open while conn runs commands in
        // ImportExcel.
        conn3 = new System.Data.Odbc.OdbcConnection(strConn.ToString());
        conn3.Open();

        con = new OdbcConnection(strConn.Trim());
        con.Open();

        // First load only, so the user's distributor, dates and radio choice are not reset on
        // every postback.
        if (!Page.IsPostBack)
        {
            // Lists distributors whose area is one of the areas linked to this user. An area
            // qualifies when its AreaParentId text contains any of the user's mapped area ids.
            ddlStockSales.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor" +
                ",(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + UserId + "') as a where AreaParentId" +
                " like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid ORDER BY NAME");
            ddlStockSales.DataTextField = "Name";
            ddlStockSales.DataValueField = "Id";
            ddlStockSales.DataBind();
            // The placeholder sits at index 0, which btnCreateExcel_Click treats as no distributor
            // selected.
            ddlStockSales.Items.Insert(0, "--Select--");
            // Both date boxes start at today, in the dd-MMM-yyyy form that ValidateDate checks.
            txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
            txtPeriodDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
            rbtlLastOrAll.SelectedIndex = 0;
            // The period date box is shown only for the third radio option;
            // rbtlLastOrAll_SelectedIndexChanged toggles it afterwards.
            divPeriodDate.Visible = false;
        }

        // Added on every request, so the To Date box also renders read-only after postbacks.
        txtToDate.Attributes.Add("readonly", "readonly");

        // Design rows with id above 1, in the order the database returns them; the visible ones
        // become dynamic headings.
        strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        bool boolIsVisible;
        int intcnt = 0;
        finalCount = 0;
        while (rdr.Read())
        {
            // Visible must parse as a boolean such as "True" or "False". Any other text throws
            // here and stops the page load.
            boolIsVisible = bool.Parse(rdr["Visible"].ToString());
            if (boolIsVisible == true)
            {
                // intcnt and finalCount rise together, so both end as the count of visible rows.
                strHeading[intcnt] = rdr["Description"].ToString();
                strDynIds[intcnt] = rdr["Id"].ToString();
                intcnt = intcnt + 1;
                finalCount = finalCount + 1;
            }
        }
        cmd.Dispose();
        rdr.Close();
        #region "Dynamically Generated Details"
        strQuery = "";
        // Reads the same rows again to record every Visible flag, hidden ones included, at
        // consecutive indexes.
        strQuery = "select Visible from ManualStockAndSalesDesign where id > 1";
        intcnt = 0;
        cmd = new OdbcCommand(strQuery, con);
        rdr = cmd.ExecuteReader();
        while (rdr.Read())
        {
            strDynVisible[intcnt] = rdr["Visible"].ToString();
            intcnt = intcnt + 1;
        }
        rdr.Close();  // closed as the first one is: the connection takes the next command (Create Excel's) only then
        #endregion
    }
    #endregion

    /// <summary>
    /// Closes all three connections once the page has finished; readers left open on them end with
    /// their connection. The null checks matter when Page_Load failed before opening all three.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        if (conn != null) conn.Close();
        if (conn3 != null) conn3.Close();
        if (con != null) con.Close();
    }

    #region CreateExcel Button Click
    /// <summary>
    /// Builds the sheet only when a distributor is chosen and the To Date text passes ValidateDate;
    /// otherwise it sets a message. On success the method ends the response with the file, so no
    /// page markup follows.
    /// </summary>
    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {
        String[] strInvArr;
        int k;
        DateTime strDt;
        DateTime strDt2;
        strDt = DateTime.Now;
        dateFilter = "";

        #region DateConditions
        // Third option: orders dated from To Date through Period Date, with both ends inclusive.
        if (rbtlLastOrAll.SelectedIndex == 2)
        {
            strDt = DateTime.Parse(txtToDate.Text);
            strDt2 = DateTime.Parse(txtPeriodDate.Text);
            dateFilter = " and orderplacedmaster.date>='" + strDt.ToString("dd-MMM-yyyy") + "' and orderplacedmaster.date<='" + strDt2.ToString("dd-MMM-yyyy") + "'";
        }

        else if (rbtlLastOrAll.SelectedIndex == 0 || rbtlLastOrAll.SelectedIndex == 1)
        {
            // First and second options: strDt is To Date and the fragment keeps orders on or
            // before it. The first option does not use the fragment; it matches To Date exactly.
            strDt = DateTime.Parse(txtToDate.Text);
            dateFilter = " and orderplacedmaster.date<='" + strDt.ToString("dd-MMM-yyyy") + "'";
        }
        #endregion

        // Index 0 is the "--Select--" placeholder inserted on first load.
        if (ddlStockSales.SelectedIndex != 0)
        {
            bool isDate = true;
            // An 11-character text has a two-digit day; a shorter one is checked against the
            // one-digit day pattern.
            if (txtToDate.Text.Length == 11)
            {
                isDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                isDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }
            // A failed check skips all Excel work and shows the format message instead.
            if (isDate == true)
            {

                #region CreateWorkSheet

                //----------------------------------------------------------------------------//
                //------------------------ Excel Worksheet Object Handling-------------------//

                Excel.Application excelApp1 = new Excel.Application();

                // One sheet only, so the workbook holds just the sheet ImportExcel reads by name.
                excelApp1.SheetsInNewWorkbook = 1;

                Excel.Workbook excelWorkbook1 = excelApp1.Workbooks.Add(Type.Missing);

                Excel.Worksheet excelWorkSheet1 = null;

                // Reassigned for every cell touched, so the finally block releases whichever range
                // it holds last.
                Excel.Range range = null;

                string DistributorName = ddlStockSales.SelectedItem.Text.ToString();
                // The name is the distributor, then "_OrderDispatch-", then the To Date text.
                // ImportExcel cuts at the last underscore to recover the distributor, so the name
                // must keep this shape. For a distributor "Main Store" the file is
                // Main_Store_OrderDispatch- followed by the date text and .xls.
                string strFileName = ddlStockSales.SelectedItem.Text.ToString() + "_OrderDispatch-" + txtToDate.Text + ".xls";
                // Spaces become underscores here and ImportExcel turns underscores back into
                // spaces, so a distributor name that already held underscores comes back with
                // spaces.
                strFileName = strFileName.Replace(' ', '_');
                // Full server path where the finally block saves the workbook.
                String strAttachment = Server.MapPath("ManualExcelSheet" + "\\" + strFileName);

                try
                {
                    string strOldFile = "";
                    // Every file in ManualExcelSheet is deleted first, including earlier exports
                    // and uploaded sheets, so the folder then holds only the file built now.
                    string pathx1 = Server.MapPath("ManualExcelSheet\\");
                    DirectoryInfo dirExcel = new DirectoryInfo(pathx1);
                    foreach (FileInfo fileExcel in dirExcel.GetFiles("*.*"))
                    {
                        // DirectoryInfo.ToString returns the path it was given, which ends in a
                        // backslash, so the file name can be appended directly.
                        strOldFile = dirExcel.ToString() + fileExcel.Name;
                        File.Delete(strOldFile);
                    }

                    // excelWorkSheet1 is still null here, so the workbook's first sheet is taken.
                    // It is then renamed to the sheet name ImportExcel queries.
                    if (excelWorkSheet1 != null)
                    {
                        excelWorkSheet1 = (Excel.Worksheet)excelWorkbook1.Worksheets.Add
                            (Type.Missing, excelWorkSheet1, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        //get the reference of first sheet. By default its name is Sheet1.
                        //store its reference to worksheet
                        excelWorkSheet1 = (Excel.Worksheet)excelWorkbook1.ActiveSheet;
                    }

                    //changing the name of active sheet

                    excelWorkSheet1.Name = "Order Dispatch";

                    // B1 is for the reader only; ImportExcel takes the distributor from the file
                    // name, not from this cell.
                    range = (Excel.Range)excelWorkSheet1.get_Range("B1", "B1");


                    range.Merge(true);
                    range.Font.Bold = true;
                    range.Value2 = "Distributor : " + DistributorName;
                    range.WrapText = true;


                    #region Locking Cell
                    // Locked takes effect only once Protect runs at the end. The row bound of this
                    // range comes from the sheet's column count.
                    range = (Excel.Range)excelWorkSheet1.get_Range("B2", "B" + excelWorkSheet1.Columns.Count);
                    range.Locked = true;
                    #endregion

                    range = (Excel.Range)excelWorkSheet1.get_Range("B2", "B2");
                    range.Merge(true);
                    range.Font.Bold = true;
                    // ImportExcel finds this cell by the word "Date" in column B and keeps the
                    // text after the last space as the dispatch date.
                    range.Value2 = "Date : " + txtToDate.Text;
                    range.WrapText = true;
                    #region Locking Cell
                    range = (Excel.Range)excelWorkSheet1.get_Range("B2", "B" + excelWorkSheet1.Columns.Count);
                    range.Locked = true;
                    #endregion

                    // Row 5 is the header row; ImportExcel skips it because its column A contains
                    // "Product".
                    range = (Excel.Range)excelWorkSheet1.get_Range("A5", "A5");
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.WrapText = true;
                    range.Value2 = "Product Code";

                    range = (Excel.Range)excelWorkSheet1.get_Range("B5", "B5");
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.ColumnWidth = 55;
                    range.Value2 = "Product Description";

                    range = (Excel.Range)excelWorkSheet1.get_Range("C5", "C5");
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.ColumnWidth = 15;
                    range.Value2 = "Ordered Qty";

                    range = (Excel.Range)excelWorkSheet1.get_Range("D5", "D5");
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.ColumnWidth = 15;
                    range.Value2 = "Placed Qty";

                    range = (Excel.Range)excelWorkSheet1.get_Range("E5", "E5");
                    range.Locked = true;
                    range.Font.Bold = true;
                    range.ColumnWidth = 15;
                    range.Value2 = "Pending Qty";


                    //--------------------------------------------------------//
                    //--------------- Retrieval From DB and Writing to Excel Sheet-----//
                    //--------------- Dynamically Generated Coloumn Heading -------------//

                    int rowNo = 5;

                    string sColNo = "";
                    // Dynamic captions start at B5 and move one letter right each pass. They
                    // replace the fixed captions in B5 to E5, and F onward when there are more
                    // than four; F5 to K5 are written again after the data rows. A single char
                    // covers letters only up to Z.
                    int x = 'B';
                    for (int i = 0; i < finalCount; i++)
                    {
                        sColNo = ((char)x).ToString() + rowNo.ToString();
                        range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                        range.Locked = true;

                        range.Font.Bold = true;
                        range.WrapText = true;
                        range.Value2 = strHeading[i].ToString();
                        x = x + 1;
                    }

                    #endregion

                    #region Writing Data to Excel Worksheet

                    // Number of items linked to the distributor through itemlink.
                    strCmd = "select count(*) from itemmaster where id in (select targetid from itemlink where distributorid =?) ";
                    cmd = new OdbcCommand(strCmd, con);
                    cmd.Parameters.AddWithValue("@distributorid", ddlStockSales.SelectedValue.ToString());
                    int intItem = int.Parse(cmd.ExecuteScalar().ToString());
                    String strInvoiceView = "";

                    // First option: only placed orders whose date equals To Date exactly.
                    if (rbtlLastOrAll.SelectedIndex == 0)
                    {
                        // Collects this distributor's placed-order ids on that date, in id order.
                        strCmd = "select orderplacedmaster.id from orderplacedmaster,orderreceivedmaster where " +
                           "orderreceivedmaster.id = orderplacedmaster.OrderReceivedId and date= '" + strDt.ToString("dd-MMM-yyyy") + "' " +
                            " and orderreceivedmaster.distributorid=? order by orderplacedmaster.id ";
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("@distributorid", ddlStockSales.SelectedValue.ToString());
                        OdbcDataReader orderReader = cmd.ExecuteReader();

                        while (orderReader.Read())
                        {
                            // Builds a quoted, comma-terminated list. For ids a and b it becomes
                            // 'a','b', and the same text is later stored in B3.
                            strInvoiceView = strInvoiceView + "'" + orderReader["id"].ToString() + "',";
                        }
                        orderReader.Close();
                        // The trailing comma leaves an empty last element, which the bound Length
                        // - 1 skips: 'a','b', splits into 'a', 'b' and an empty string, so k runs
                        // over 0 and 1.
                        strInvArr = strInvoiceView.Split(new Char[] { ',' });
                        int resultsCnt = 0;
                        // Data rows begin right under header row 5.
                        rowNo = 6;

                        for (k = 0; k < strInvArr.Length - 1; k++)
                        {
                            // First query per order: items that have dispatch lines for this
                            // placed order, with pending as placed minus dispatched quantity.
                            // Because of the inner joins, an item with lines under several
                            // dispatch records for the order appears once per line, each pending
                            // figure computed against that line alone.
                            strCmd = "select itemmaster.Id as Id, itemmaster.alias as alias, itemmaster.name as name, orderreceiveddetails.qty as orderedQty, orderplaceddetails.qty as Placedqty," +
                                        " isnull((orderplaceddetails.qty-isnull(dispatchdetails.qty,0)),0)  as pending, orderplacedmaster.id as placedid from itemmaster,orderreceiveddetails,orderplaceddetails,orderreceivedmaster,orderplacedmaster," +
                                        "dispatchdetails, dispatchmaster where  orderplacedmaster.orderreceivedid=orderreceivedmaster.id and orderreceiveddetails.itemid=orderplaceddetails.itemid and orderplaceddetails.itemid=itemmaster.id" +
                                        " and orderreceiveddetails.itemid=itemmaster.id and orderreceiveddetails.orderid=orderreceivedmaster.id and orderplaceddetails.orderid= orderplacedmaster.id " +
                                        " and dispatchdetails.itemid=itemmaster.id and dispatchmaster.id=dispatchdetails.orderid and orderplacedmaster.id=dispatchmaster.orderplacedid" +
                                        " and orderplaceddetails.itemid=dispatchdetails.itemid" +
                                        "  and orderplacedmaster.date='" + strDt.ToString("dd-MMM-yyyy") + "' and orderplacedmaster.id in (?)" +
                                        "  order by orderplacedmaster.id, itemmaster.displayorder;";
                            cmd = new OdbcCommand(strCmd, con);
                            // The quotes added when building the list are stripped, so the single
                            // ? binds the bare id.
                            cmd.Parameters.AddWithValue("@placedid", strInvArr[k].ToString().Trim('\''));
                            rdr = cmd.ExecuteReader();
                            // Each row fills A to E with code, name, ordered, placed and pending
                            // quantities. It then fills hidden columns L and M with the item id
                            // and the padded placed-order id that ImportExcel matches on.
                            while (rdr.Read())
                            {
                                // Product Code
                                sColNo = ((char)columnNo).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.Value2 = rdr["alias"].ToString();


                                sColNo = ((char)(columnNo + 1)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 55;
                                range.Value2 = rdr["Name"].ToString();

                                sColNo = ((char)(columnNo + 2)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["orderedQty"].ToString();

                                sColNo = ((char)(columnNo + 3)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Placedqty"].ToString();

                                sColNo = ((char)(columnNo + 4)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Pending"].ToString();

                                sColNo = ((char)(columnNo + 11)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                // Width 0 hides column L; the id stays in the cell for the import.
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["id"].ToString();

                                sColNo = ((char)(columnNo + 12)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                // Padded to 15 characters with leading zeros, so 123 is stored as
                                // twelve zeros followed by 123. ImportExcel pads column M the same
                                // way before comparing.
                                range.Value2 = rdr["Placedid"].ToString().PadLeft(15, '0');

                                // Counts rows written across both queries and every order; it
                                // later sets the last editable row.
                                resultsCnt++;
                                //Increment Row By 1 because Save Records in each Row
                                rowNo = rowNo + 1;
                            }
                            // Closed before the next command runs on con, which takes one open
                            // reader at a time.
                            rdr.Close();

                            // Second query per order: items of the placed order with no dispatch
                            // line under any dispatch record for it, so pending equals the placed
                            // quantity. Its rows follow the first query's rows for the same order.
                            strCmd = "select itemmaster.Id as Id, itemmaster.alias as alias, itemmaster.name as name, orderreceiveddetails.qty as orderedQty, orderplaceddetails.qty as Placedqty," +
                                        " orderplaceddetails.qty  as pending, orderplacedmaster.id as placedid from itemmaster,orderreceiveddetails,orderplaceddetails,orderreceivedmaster,orderplacedmaster where  orderplacedmaster.orderreceivedid=orderreceivedmaster.id and orderreceiveddetails.itemid=orderplaceddetails.itemid and orderplaceddetails.itemid=itemmaster.id" +
                                        " and orderreceiveddetails.itemid=itemmaster.id and orderplaceddetails.itemid not in (select itemid from dispatchdetails where orderid in (select id from dispatchmaster where orderplacedid in (?))) and orderreceiveddetails.orderid=orderreceivedmaster.id" +
                                        " and orderplaceddetails.orderid= orderplacedmaster.id and orderplacedmaster.date='" + strDt.ToString("dd-MMM-yyyy") + "' and orderplacedmaster.id in (?)" +
                                        "  order by orderplacedmaster.id, itemmaster.displayorder ";
                            cmd = new OdbcCommand(strCmd, con);
                            // Both ? markers take the same order id: once for the dispatch
                            // subquery and once for the outer filter.
                            cmd.Parameters.AddWithValue("@placedid1", strInvArr[k].ToString().Trim('\''));
                            cmd.Parameters.AddWithValue("@placedid2", strInvArr[k].ToString().Trim('\''));
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                // Product Code
                                sColNo = ((char)columnNo).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.Value2 = rdr["alias"].ToString();


                                sColNo = ((char)(columnNo + 1)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 55;
                                range.Value2 = rdr["Name"].ToString();

                                sColNo = ((char)(columnNo + 2)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["orderedQty"].ToString();

                                sColNo = ((char)(columnNo + 3)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Placedqty"].ToString();

                                sColNo = ((char)(columnNo + 4)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Pending"].ToString();

                                sColNo = ((char)(columnNo + 11)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["id"].ToString();

                                sColNo = ((char)(columnNo + 12)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["Placedid"].ToString().PadLeft(15, '0');

                                resultsCnt++;
                                //Increment Row By 1 because Save Records in each Row
                                rowNo = rowNo + 1;
                            }
                            rdr.Close();
                        }
                        // B3 keeps the full id list. ImportExcel finds it by "Id" in column B and
                        // splits it to decide which placed orders get dispatch records.
                        range = (Excel.Range)excelWorkSheet1.get_Range("B3", "B3");
                        range.Locked = true;
                        range.WrapText = true;
                        // Height 0 hides row 3 from the user.
                        range.RowHeight = 0;
                        range.Value2 = "Id : " + strInvoiceView;

                        // For Locking Rows to Avoid Fraud Entries
                        {
                            intItem = intItem + 5;
                            // resultsCnt becomes the last data row. Rows start at 6, so 3 written
                            // rows occupy 6 to 8, and 3 + 5 gives 8. With no rows it is 6, leaving
                            // one empty input row.
                            if (resultsCnt != 0)
                                resultsCnt = resultsCnt + 5;
                            else
                                resultsCnt = 6;

                            #region CartonColumn
                            range = (Excel.Range)excelWorkSheet1.get_Range("F5", "F5");
                            range.Font.Bold = true;

                            range.Locked = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Dispatch Cartons/Kg";
                            // Only rows 6 to resultsCnt are unlocked, so after Protect only the
                            // data rows of F to K accept entries.
                            range = (Excel.Range)excelWorkSheet1.get_Range("F6", "F" + resultsCnt);
                            range.Locked = false;

                            // Whole-number rule across the full int range, with a stop alert;
                            // ImportExcel parses this column as decimal.
                            range.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                            range.Validation.ErrorTitle = "Numeric Validation";
                            range.Validation.ErrorMessage = "Enter Numeric Values";
                            range.Validation.ShowError = true;
                            // Every input row starts at 0. ImportExcel skips rows whose F value is
                            // empty or 0, so untouched rows create nothing.
                            range.Value2 = "0";
                            #endregion

                            #region InvoiceNo Column

                            // ImportExcel reads only columns A, B, F, L and M, so what users type
                            // in G to K stays in the file but is not stored.
                            range = (Excel.Range)excelWorkSheet1.get_Range("G5", "G5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Invoice No.";
                            range = (Excel.Range)excelWorkSheet1.get_Range("G6", "G" + resultsCnt);
                            range.Locked = false;
                            #endregion
                            #region InvoiceDate Column
                            range = (Excel.Range)excelWorkSheet1.get_Range("H5", "H5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Invoice Date";
                            range = (Excel.Range)excelWorkSheet1.get_Range("H6", "H" + resultsCnt);
                            range.Locked = false;
                            // The upper bound is DateTime.Today evaluated now, so dates after the
                            // day the sheet was built are rejected.
                            range.Validation.Add(Excel.XlDVType.xlValidateDate, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, DateTime.Parse("01-jan-1900"), DateTime.Today);
                            range.Validation.ErrorTitle = "Date Validation";
                            range.Validation.ErrorMessage = "Enter Valid Date";
                            range.Validation.ShowError = true;
                            #endregion
                            #region BatchNo Column
                            range = (Excel.Range)excelWorkSheet1.get_Range("I5", "I5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Batch No.";
                            range = (Excel.Range)excelWorkSheet1.get_Range("I6", "I" + resultsCnt);
                            range.Locked = false;
                            #endregion
                            #region DateOfMfg
                            range = (Excel.Range)excelWorkSheet1.get_Range("J5", "J5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Date of Mfg";
                            range = (Excel.Range)excelWorkSheet1.get_Range("J6", "J" + resultsCnt);
                            range.Locked = false;
                            // Date of Mfg uses the same date rule and bounds as Invoice Date.
                            range.Validation.Add(Excel.XlDVType.xlValidateDate, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, DateTime.Parse("01-jan-1900"), DateTime.Today);
                            range.Validation.ErrorTitle = "Date Validation";
                            range.Validation.ErrorMessage = "Enter Valid Date";
                            range.Validation.ShowError = true;
                            #endregion

                            #region Best Before
                            range = (Excel.Range)excelWorkSheet1.get_Range("K5", "K5");
                            range.Locked = true;
                            range.ColumnWidth = 15;
                            range.Font.Bold = true;
                            range.WrapText = true;
                            range.Value2 = "Best Before";
                            // K data cells are unlocked free text with no validation.
                            range = (Excel.Range)excelWorkSheet1.get_Range("K6", "K" + resultsCnt);
                            range.Locked = false;
                            range.WrapText = true;

                            #endregion
                        }
                    }

                    else if (rbtlLastOrAll.SelectedIndex == 1 || rbtlLastOrAll.SelectedIndex == 2)
                    {
                        // Second and third options use the same layout as the first, but the order
                        // list and both item queries use dateFilter. They therefore cover all
                        // orders up to To Date, or those within the period.
                        strCmd = "select orderplacedmaster.id from orderplacedmaster,orderreceivedmaster where " +
                        "orderreceivedmaster.id = orderplacedmaster.OrderReceivedId " + dateFilter + " and orderreceivedmaster.distributorid=? order by orderplacedmaster.id ";
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("@distributorid", ddlStockSales.SelectedValue.ToString());
                        OdbcDataReader rdr11 = cmd.ExecuteReader();
                        strInvoiceView = "";
                        while (rdr11.Read())
                        {
                            strInvoiceView = strInvoiceView + "'" + rdr11["id"].ToString() + "',";
                        }
                        rdr11.Close();
                        // Same split rule as the first option: the empty last element is skipped
                        // by the loop bound.
                        strInvArr = strInvoiceView.Split(new Char[] { ',' });

                        int resultsCnt = 0;
                        rowNo = 6;

                        for (k = 0; k < strInvArr.Length - 1; k++)
                        {
                            // As in the first option, but the date condition comes from dateFilter
                            // instead of an exact match on To Date.
                            strCmd = "select itemmaster.Id as Id, itemmaster.alias as alias, itemmaster.name as name, orderreceiveddetails.qty as orderedQty, orderplaceddetails.qty as Placedqty," +
                                        " isnull((orderplaceddetails.qty-isnull(dispatchdetails.qty,0)),0)  as pending, orderplacedmaster.id as placedid from itemmaster,orderreceiveddetails,orderplaceddetails,orderreceivedmaster,orderplacedmaster," +
                                        "dispatchdetails, dispatchmaster where  orderplacedmaster.orderreceivedid=orderreceivedmaster.id and orderreceiveddetails.itemid=orderplaceddetails.itemid and orderplaceddetails.itemid=itemmaster.id" +
                                        " and orderreceiveddetails.itemid=itemmaster.id and orderreceiveddetails.orderid=orderreceivedmaster.id and orderplaceddetails.orderid= orderplacedmaster.id " +
                                        " and dispatchdetails.itemid=itemmaster.id and dispatchmaster.id=dispatchdetails.orderid and orderplacedmaster.id=dispatchmaster.orderplacedid" +
                                        " and orderplaceddetails.itemid=dispatchdetails.itemid  " +
                                        dateFilter + " and orderplacedmaster.id in (?)" +
                                        "  order by orderplacedmaster.id, itemmaster.displayorder;";
                            cmd = new OdbcCommand(strCmd, con);
                            cmd.Parameters.AddWithValue("@placedid", strInvArr[k].ToString().Trim('\''));
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                // Product Code
                                sColNo = ((char)columnNo).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.Value2 = rdr["alias"].ToString();


                                sColNo = ((char)(columnNo + 1)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 55;
                                range.Value2 = rdr["Name"].ToString();

                                sColNo = ((char)(columnNo + 2)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["orderedQty"].ToString();

                                sColNo = ((char)(columnNo + 3)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Placedqty"].ToString();

                                sColNo = ((char)(columnNo + 4)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Pending"].ToString();

                                sColNo = ((char)(columnNo + 11)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["id"].ToString();

                                sColNo = ((char)(columnNo + 12)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["Placedid"].ToString().PadLeft(15, '0');

                                resultsCnt++;
                                //Increment Row By 1 because Save Records in each Row
                                rowNo = rowNo + 1;
                            }
                            rdr.Close();

                            // Items with no dispatch line for the order, date-limited by
                            // dateFilter; their pending is the full placed quantity.
                            strCmd = "select itemmaster.Id as Id, itemmaster.alias as alias, itemmaster.name as name, orderreceiveddetails.qty as orderedQty, orderplaceddetails.qty as Placedqty," +
                                        " orderplaceddetails.qty  as pending, orderplacedmaster.id as placedid from itemmaster,orderreceiveddetails,orderplaceddetails,orderreceivedmaster,orderplacedmaster where" +
                                        "  orderplacedmaster.orderreceivedid=orderreceivedmaster.id and orderreceiveddetails.itemid=orderplaceddetails.itemid and orderplaceddetails.itemid=itemmaster.id" +
                                        " and orderreceiveddetails.itemid=itemmaster.id and orderplaceddetails.itemid not in (select itemid from dispatchdetails where orderid in (select id" +
                                        " from dispatchmaster where orderplacedid in (?))) and orderreceiveddetails.orderid=orderreceivedmaster.id" +
                                        " and orderplaceddetails.orderid= orderplacedmaster.id " + dateFilter + " and orderplacedmaster.id in (?)" +
                                        "  order by orderplacedmaster.id, itemmaster.displayorder ";
                            cmd = new OdbcCommand(strCmd, con);
                            cmd.Parameters.AddWithValue("@placedid1", strInvArr[k].ToString().Trim('\''));
                            cmd.Parameters.AddWithValue("@placedid2", strInvArr[k].ToString().Trim('\''));
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                // Product Code
                                sColNo = ((char)columnNo).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.Value2 = rdr["alias"].ToString();


                                sColNo = ((char)(columnNo + 1)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 55;
                                range.Value2 = rdr["Name"].ToString();

                                sColNo = ((char)(columnNo + 2)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["orderedQty"].ToString();

                                sColNo = ((char)(columnNo + 3)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Placedqty"].ToString();

                                sColNo = ((char)(columnNo + 4)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.ColumnWidth = 15;
                                range.Value2 = rdr["Pending"].ToString();

                                sColNo = ((char)(columnNo + 11)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["id"].ToString();

                                sColNo = ((char)(columnNo + 12)).ToString() + rowNo.ToString();
                                range = (Excel.Range)excelWorkSheet1.get_Range(sColNo, sColNo);
                                range.Locked = true;
                                range.WrapText = true;
                                range.ColumnWidth = 0;
                                range.Value2 = rdr["Placedid"].ToString().PadLeft(15, '0');

                                resultsCnt++;
                                //Increment Row By 1 because Save Records in each Row
                                rowNo = rowNo + 1;
                            }
                            rdr.Close();
                        }

                        // With many orders this hidden list grows by one quoted id per order;
                        // ImportExcel reads it whole.
                        range = (Excel.Range)excelWorkSheet1.get_Range("B3", "B3");
                        range.Locked = true;
                        range.WrapText = true;
                        range.RowHeight = 0;
                        range.Value2 = "Id : " + strInvoiceView;

                        // For Locking Rows to Avoid Fraud Entries
                        {
                            intItem = intItem + 5;
                            // Same last-row rule: written rows plus 5, or 6 when nothing was
                            // written.
                            if (resultsCnt != 0)
                                resultsCnt = resultsCnt + 5;
                            else
                                resultsCnt = 6;

                            #region Cartons Column
                            range = (Excel.Range)excelWorkSheet1.get_Range("F5", "F5");
                            range.Font.Bold = true;

                            range.Locked = true;

                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Dispatch Cartons/Kg";
                            // Only F6 down to resultsCnt opens for entry; the header and rows
                            // below stay locked.
                            range = (Excel.Range)excelWorkSheet1.get_Range("F6", "F" + resultsCnt);
                            range.Locked = false;

                            range.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                            range.Validation.ErrorTitle = "Numeric Validation";
                            range.Validation.ErrorMessage = "Enter Numeric Values";
                            range.Validation.ShowError = true;
                            range.Value2 = "0";
                            #endregion

                            #region Invoice No

                            range = (Excel.Range)excelWorkSheet1.get_Range("G5", "G5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Invoice No.";
                            range = (Excel.Range)excelWorkSheet1.get_Range("G6", "G" + resultsCnt);
                            range.Locked = false;
                            #endregion

                            #region InvoiceDate
                            range = (Excel.Range)excelWorkSheet1.get_Range("H5", "H5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Invoice Date";
                            range = (Excel.Range)excelWorkSheet1.get_Range("H6", "H" + resultsCnt);
                            range.Locked = false;
                            range.Validation.Add(Excel.XlDVType.xlValidateDate, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, DateTime.Parse("01-jan-1900"), DateTime.Today);
                            range.Validation.ErrorTitle = "Date Validation";
                            range.Validation.ErrorMessage = "Enter Valid Date";
                            range.Validation.ShowError = true;
                            #endregion

                            #region BatchNo
                            range = (Excel.Range)excelWorkSheet1.get_Range("I5", "I5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Batch No.";
                            range = (Excel.Range)excelWorkSheet1.get_Range("I6", "I" + resultsCnt);
                            range.Locked = false;
                            #endregion


                            #region DateOfMfg Column
                            range = (Excel.Range)excelWorkSheet1.get_Range("J5", "J5");
                            range.Font.Bold = true;
                            range.ColumnWidth = 15;
                            range.WrapText = true;
                            range.Value2 = "Date of Mfg";
                            range = (Excel.Range)excelWorkSheet1.get_Range("J6", "J" + resultsCnt);
                            range.Locked = false;
                            range.Validation.Add(Excel.XlDVType.xlValidateDate, Excel.XlDVAlertStyle.xlValidAlertStop,
                                Excel.XlFormatConditionOperator.xlBetween, DateTime.Parse("01-jan-1900"), DateTime.Today);
                            range.Validation.ErrorTitle = "Date Validation";
                            range.Validation.ErrorMessage = "Enter Valid Date";
                            range.Validation.ShowError = true;
                            #endregion

                            #region BestBefore

                            range = (Excel.Range)excelWorkSheet1.get_Range("K5", "K5");
                            range.Locked = true;
                            range.ColumnWidth = 15;
                            range.Font.Bold = true;
                            range.WrapText = true;
                            range.Value2 = "Best Before";

                            range = (Excel.Range)excelWorkSheet1.get_Range("K6", "K" + resultsCnt);
                            range.Locked = false;
                            range.WrapText = true;
                            #endregion
                        }
                    }

                    // Protects contents with the XlsPassword setting. Every Allow option is false,
                    // so users can only type into the cells unlocked above and cannot format,
                    // insert, delete, sort or filter.
                    excelWorkSheet1.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing,
                        false, false, false, false, false, false, false, false, false, false, false);

                    #endregion
                }
                catch (Exception ex)
                {
                    // The return skips the download, but the finally block still runs first and
                    // saves the partial workbook.
                    exp.WriteToLog("OrderDispatchExcel, btnCreateExcel_Click", ex.Message);
                    lblMsg.Text = "Error while creating Excel Sheet";
                    return;
                }
                finally
                {
                    // Saves to strAttachment, closes the workbooks and quits Excel, on success and
                    // on failure alike.
                    excelWorkbook1.Close(true, strAttachment, Type.Missing);
                    excelApp1.Workbooks.Close();
                    excelApp1.Quit();
                    // Excel that runs in this process (the interop's stand-in, no COM server) has no COM object to release.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(excelApp1))
                    {
                        // Releases the last-held range, then the sheet, workbook and application,
                        // in reverse order of creation.
                        if (range != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
                        if (excelWorkSheet1 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(excelWorkSheet1);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(excelWorkbook1);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp1);
                    }
                }

                // The same folder and name used for the saved file.
                string strDownloadPath = "ManualExcelSheet\\" + strFileName;
                string strDownloadName = Path.GetFileName(strDownloadPath);
                // No-cache so the browser does not reuse an earlier download.
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Buffer = true;
                // Attachment disposition makes the browser save the file under strDownloadName
                // instead of displaying it.
                Response.AppendHeader("content-disposition", "attachment; filename=" + strDownloadName);
                Response.ContentType = "application/msexcel";
                Response.WriteFile(strDownloadPath);
                // Response.End stops the request here, so nothing of the page is written after the
                // file.
                Response.End();
            }
            else
            {
                // Reached when the To Date text fails the pattern picked by its length.
                lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
            }
        }
        else
        {
            // Reached when the placeholder is still selected.
            lblMsg.Text = "Select Distributor";
        }
    }
    #endregion

    protected void btnImport_Click(object sender, EventArgs e)
    {
        // Delegates all work; messages are set inside ImportExcel.
        ImportExcel();
    }

    /// <summary>
    /// Reads back a sheet produced by btnCreateExcel_Click, so it needs the generated file name,
    /// the "Order Dispatch" sheet, the Date and Id cells in column B, and columns A, F, L and M.
    /// Each placed-order id in the Id cell gets a dispatchmaster row for the sheet's date, either
    /// new or existing. Each matching row with a non-zero F value becomes, or adds to, a
    /// DispatchDetails line. Nothing runs in a transaction, so rows written before a failure stay.
    /// </summary>
    public void ImportExcel()
    {
        //------------------Section1-------------------------

        String FilePath = FileUpload1.PostedFile.FileName;
        String Qty = "";
        string s, dispatchQuery, Invoice;
        // Id of the dispatchmaster row inserted for the current order.
        string orderid = "";
        // The list text taken from the hidden Id cell.
        string invoiceNo = "";
        // Local cmd hides the page field of the same name inside this method.
        OdbcCommand cmd;
        //------------------------SaveFile in Folder---------------------------
        string strPath = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        // Saved into the same folder that the export clears on each Create Excel click.
        string strFilePath = Server.MapPath("ManualExcelSheet") + "\\" + strPath;
        try
        {
            // StartsWith accepts any extension beginning with .xls, such as .xlsx.
            if (!System.IO.Path.GetExtension(strPath).StartsWith(".xls"))
            {
                lblMsg.Text = "Select an Excel (.xls) file";
                return;
            }
            FileUpload1.PostedFile.SaveAs(strFilePath);

            // Opened inside the inner try and closed in its finally.
            OleDbConnection Excel_OLEDB_Connection = new OleDbConnection();

            //------------------Section1 Over---------------------

            #region Section2

            if (strFilePath != "")
            {
                //-------------------Section2-------------------------

                int LastPoint = strFilePath.LastIndexOf(".");

                // Takes four characters from the last dot, so both .xls and .xlsx give ".xls". The
                // test therefore passes for every file that passed the earlier check.
                string extention = strFilePath.Substring(LastPoint, 4);
                string strDate = "";
                if (extention.Equals(".xls"))
                {
                    try
                    {
                        //--------creating object for OLEDB connection for 2007-----------------

                        sConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                                "Data Source=" + strFilePath + ";" +
                                                "Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";

                        // HDR=NO makes the first sheet row a data row, so GetValue indexes are
                        // column positions counted from A. IMEX=1 asks the provider to read mixed
                        // columns as text.
                        Excel_OLEDB_Connection.ConnectionString = sConnectionString;
                        Excel_OLEDB_Connection.Open();



                        #region CheckingInvoiceID
                        // Cuts the name at the last underscore: Main_Store_OrderDispatch-… gives
                        // Main_Store, which becomes Main Store for the lookup. A renamed file
                        // yields a wrong name, or an exception that the catch reports.
                        DistId = strPath.Substring(0, strPath.LastIndexOf("_"));
                        strCmd = "Select distributormaster.Id FROM Usermaster,distributormaster WHERE usermaster.id=distributormaster.userid and usermaster.name = ?";
                        cmd = new OdbcCommand(strCmd, con);
                        cmd.Parameters.AddWithValue("@name", DistId.Replace('_', ' '));
                        // The distributor is looked up by user name. If none matches,
                        // ExecuteScalar gives null and ToString throws into the catch below.
                        DistId = cmd.ExecuteScalar().ToString();


                        // There is no filter, so the id comes from whichever row the join returns
                        // first.
                        strCmd = "Select DistilleryMaster.Id FROM Usermaster,DistilleryMaster WHERE usermaster.id=DistilleryMaster.userid ";
                        cmd = new OdbcCommand(strCmd, con);
                        distilleryId = cmd.ExecuteScalar().ToString();

                        //--------------------------------------------------------------------------------

                        OleDbCommand oleda = new OleDbCommand("SELECT * FROM [Order Dispatch$A:M]", Excel_OLEDB_Connection);

                        // First pass over the whole sheet, only to read the Date and Id cells from
                        // column B.
                        OleDbDataReader rdrexcel = oleda.ExecuteReader();

                        if (rdrexcel.HasRows)
                        {
                            while (rdrexcel.Read())
                            {

                                // Any column-B cell containing "Id" or "Date" updates the value,
                                // so the last such cell in the sheet wins. Product names also sit
                                // in column B.
                                Invoice = rdrexcel.GetValue(1).ToString();
                                if (Invoice.Contains("Id"))
                                {
                                    // Text after the last space: "Id : 'a','b'," yields 'a','b',
                                    // with the quotes kept.
                                    invoiceNo = Invoice.Substring(Invoice.LastIndexOf(" ") + 1);
                                }

                                if (Invoice.Contains("Date"))
                                {
                                    strDate = Invoice.Substring(Invoice.LastIndexOf(" ") + 1);
                                }

                            }
                        }
                        #endregion


                        // Each entry keeps its quotes, and the trailing comma leaves an empty last
                        // element that the loop bound skips.
                        string[] aInvoiceNo = invoiceNo.Split(new Char[] { ',' });


                        for (int i1 = 0; i1 < aInvoiceNo.Length - 1; i1++)
                        {
                            // A new GenClass per order supplies the next dispatch id.
                            GenClass n = new GenClass();
                            // Looks for an existing dispatch record for this date, distributor and
                            // placed order, which decides between inserting a new record and
                            // adding to the old one.
                            dispatchQuery = "SELECT * FROM  dispatchmaster WHERE  DATE = ? AND DistributorId = ? AND OrderPlacedId = ?";
                            OdbcCommand cmd1 = new OdbcCommand(dispatchQuery, conn3);
                            // strDate is the text from B2, bound as read.
                            cmd1.Parameters.AddWithValue("@date", strDate);
                            cmd1.Parameters.AddWithValue("@distributorid", DistId);
                            cmd1.Parameters.AddWithValue("@orderplacedid", aInvoiceNo[i1].Trim('\''));
                            OdbcDataReader rdr1 = cmd1.ExecuteReader();

                            // No record yet. The reader is closed first so conn3 is free for the
                            // next order's lookup.
                            if (!rdr1.Read())
                            {
                                rdr1.Close();
                                // The next DispatchMaster id, padded by FillZero to width 15.
                                orderid = n.FillZero(n.GetNextID(strConn, "DispatchMaster", "Id"), 15);



                                s = "";

                                // Five bound values plus a fixed sixth column value; the order of
                                // the ? markers must match the table's column order.
                                s = "insert into dispatchmaster values(?,?,?,?,?,'trialImportDisp')";

                                cmd = new OdbcCommand(s, con);
                                cmd.Parameters.AddWithValue("@id", orderid);
                                cmd.Parameters.AddWithValue("@orderplacedid", aInvoiceNo[i1].Trim('\''));
                                cmd.Parameters.AddWithValue("@distilleryid", distilleryId);
                                cmd.Parameters.AddWithValue("@distributorid", DistId);
                                cmd.Parameters.AddWithValue("@date", strDate);
                                cmd.ExecuteNonQuery();


                                // The sheet is read again from its first row for each order, since
                                // a reader only moves forward.
                                oleda = new OleDbCommand("SELECT * FROM [Order Dispatch$A:M]", Excel_OLEDB_Connection);

                                rdrexcel = oleda.ExecuteReader();

                                if (rdrexcel.HasRows)
                                {
                                    while (rdrexcel.Read())
                                    {
                                        // Builds the same quoted, zero-padded form as the entries
                                        // of aInvoiceNo, so a row belongs to this order only if
                                        // its column M matches. An id listed in B3 with fewer than
                                        // 15 characters never equals its padded column M value.
                                        string strInvoice = "'" + rdrexcel.GetValue(12).ToString().PadLeft(15, '0') + "'";
                                        // Skips the title rows, whose column A is empty, and the
                                        // header row holding "Product Code".
                                        if (rdrexcel.GetValue(0).ToString() != "" && !rdrexcel.GetValue(0).ToString().Contains("Product"))
                                        {

                                            // Column F, the dispatch quantity entered by the user.
                                            Qty = rdrexcel.GetValue(5).ToString();

                                            // The empty test runs before decimal.Parse. Text that
                                            // is not a number throws and ends the whole import in
                                            // the catch, and zero rows are skipped.
                                            if (Qty != "" && decimal.Parse(Qty) != 0 && strInvoice == aInvoiceNo[i1])
                                            {

                                                s = "insert into DispatchDetails values(?,?,?)";

                                                cmd = new OdbcCommand(s, con);
                                                cmd.Parameters.AddWithValue("@orderid", orderid);
                                                // Column L item id, padded to 15 characters before
                                                // insert.
                                                cmd.Parameters.AddWithValue("@itemid", rdrexcel.GetValue(11).ToString().PadLeft(15, '0'));
                                                cmd.Parameters.AddWithValue("@qty", decimal.Parse(Qty));
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A record exists, so quantities go onto it and add to lines
                                // already present.
                                oleda = new OleDbCommand("SELECT * FROM [Order Dispatch$A:M]", Excel_OLEDB_Connection);

                                rdrexcel = oleda.ExecuteReader();

                                if (rdrexcel.HasRows)
                                {
                                    while (rdrexcel.Read())
                                    {
                                        string strInvoice = "'" + rdrexcel.GetValue(12).ToString().PadLeft(15, '0') + "'";
                                        if (rdrexcel.GetValue(0).ToString() != "" && !rdrexcel.GetValue(0).ToString().Contains("Product"))
                                        {

                                            Qty = rdrexcel.GetValue(5).ToString();

                                            if (Qty != "" && decimal.Parse(Qty) != 0 && strInvoice == aInvoiceNo[i1])
                                            {
                                                s = "";
                                                // Runs on conn because rdr1 is still open on conn3
                                                // and supplies the existing dispatch id.
                                                s = "SELECT count(*) FROM  DispatchDetails WHERE itemID = ? AND orderid = ?";
                                                cmd1 = new OdbcCommand(s, conn);
                                                cmd1.Parameters.AddWithValue("@itemid", rdrexcel.GetValue(11).ToString().PadLeft(15, '0'));
                                                cmd1.Parameters.AddWithValue("@orderid", rdr1["Id"].ToString());
                                                int intCnt = int.Parse(cmd1.ExecuteScalar().ToString());

                                                // An item not yet on this dispatch gets its own
                                                // line.
                                                if (intCnt == 0)
                                                {
                                                    s = "";
                                                    s = "insert into DispatchDetails values(?,?,?)";

                                                    cmd = new OdbcCommand(s, conn);
                                                    cmd.Parameters.AddWithValue("@orderid", rdr1["Id"].ToString());
                                                    cmd.Parameters.AddWithValue("@itemid", rdrexcel.GetValue(11).ToString().PadLeft(15, '0'));
                                                    cmd.Parameters.AddWithValue("@qty", decimal.Parse(Qty));
                                                    cmd.ExecuteNonQuery();

                                                }
                                                else
                                                {
                                                    s = "";
                                                    // An existing line gets the sheet quantity added, so
                                                    // importing the same sheet twice doubles the stored
                                                    // quantity. isnull treats an empty Qty as 0.
                                                    s = "Update DispatchDetails set Qty = isnull(Qty,0) + ? where OrderId = ? and ItemId = ?";
                                                    cmd = new OdbcCommand(s, conn);
                                                    cmd.Parameters.AddWithValue("@qty", decimal.Parse(Qty));
                                                    cmd.Parameters.AddWithValue("@orderid", rdr1["Id"].ToString());
                                                    cmd.Parameters.AddWithValue("@itemid", rdrexcel.GetValue(11).ToString().PadLeft(15, '0'));
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                    }
                                }
                                // Closing conn3 drops rdr1, which stayed open through this branch,
                                // so the next order's lookup can run on it.
                                conn3.Close();
                                conn3.Open();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure inside, including a bad quantity or a missing distributor,
                        // lands here with this message. The return skips the success text.
                        lblMsg.Text = "Excel Sheet Does Not Contain Data";
                        exp.WriteToLog("CXls Class, ImportExcel Function", ex.Message);
                        return;
                    }
                    finally
                    {
                        // Runs on return too, so the workbook connection is closed on every path.
                        Excel_OLEDB_Connection.Close();
                    }

                    //------------------------------Data Insertion Over------------------------------//
                }

                //----------------------------Section2 Over----------------------------

            }

            // Reached only when the inner block finished without an exception.
            lblMsg.Text = "Import Successful";

            #endregion
        }
        catch (Exception ex1)
        {
            // Catches failures outside the inner block, such as saving the upload.
            exp.WriteToLog("CXls Class, ImportExcel Function", ex1.Message);
            lblMsg.Text = "Import Failed";
        }
    }

    #endregion

    /// <summary>
    /// Shows the period date box only for the third option, whose date range needs an end date.
    /// </summary>
    protected void rbtlLastOrAll_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rbtlLastOrAll.SelectedIndex == 2)
        {
            divPeriodDate.Visible = true;
        }
        else
        {
            divPeriodDate.Visible = false;
        }
    }
    /// <summary>
    /// Restores the distributor placeholder and sets both dates to today. The radio choice and the
    /// period box visibility stay as they are.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlStockSales.SelectedIndex = 0;
        txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
        txtPeriodDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
    }
}
