/*
 * Backs a web page that builds a protected Excel customer-link template for one distributor or one
 * salesman, streams it to the browser, and later reads the edited template back to update links in
 * the database. Page_Load fills two filter lists, and each list's change handler disables the
 * other, so a template is built for one filter. btnCreateExcel_click uses Excel automation to
 * write the rows, a hidden pick list and hidden marker cells into column J. btnImportExcel_click
 * reads the upload through ReadExcelToTable, uses the J2 marker to choose the same filter again,
 * keeps only rows that differ from the database via CompareDataTables, and updates each changed
 * link.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using System.Web;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;
using AjaxControlToolkit;

public partial class CustomerLinkExcel : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects and fields live only for one request, because ASP.NET builds a new page
    /// object on every postback; values set in Page_Load are gone by the time a click handler runs.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Reader filled by SearchRecord in the create handler and read forward once to fill the hidden
    /// pick-list columns.
    /// </summary>
    OdbcDataReader rdr;
    /// <summary>
    /// One SQL text buffer reused by every handler; each use assigns it in full before the query
    /// runs.
    /// </summary>
    string Query;
    /// <summary>
    /// Folder name relative to the application; the download path joins it with the generated file
    /// name.
    /// </summary>
    String subPath = "ManualExcelSheet";
    /// <summary>
    /// Label texts from getLabelName; the placeholder text in each list is built from them, so the
    /// change handlers must rebuild the same text to compare against.
    /// </summary>
    String DistName;
    String SalesName;

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
    /// becomes O''Brien; null comes back as null, and string concatenation then adds nothing.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Fills both filter lists only on the first request; on postbacks the lists keep their items
    /// through view state, so rebinding would reset the user's choice.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            //..............For Screen Language Change....Start.........
            DistName = genObj.getLabelName("DISTRIBUTOR");
            // Screen labels come from getLabelName, so the captions follow the configured label
            // text rather than fixed words.
            SalesName = genObj.getLabelName("SALESMAN");

            lblDistributor.Text = DistName.ToString();
            lblSalesman.Text = SalesName.ToString();
            //..............For Screen Language Change....End.........


            Query = "select DistributorId, Distributor from Pdistributor where AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape((string)Session["LoginId"]) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            // Distributors are limited to areas whose AreaParentId contains one of the logged-in
            // user's mapped area ids, matched with a LIKE substring test.
            ddlDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDistributor.DataTextField = "Distributor"; // here use column name which u want to show in your list.
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();
            // Index 0 is a placeholder built from the label minus its last two characters, e.g. a
            // 13-character label gives "Select " plus its first 11; the click handler treats
            // SelectedIndex greater than 0 as a real choice.
            ddlDistributor.Items.Insert(0, "Select " + DistName.Substring(0, DistName.Length - 2));

            // Salesmen are those whose ParentIdList contains the session's UserAreaID as a
            // substring; distinct removes repeats across divisions.
            Query = "select distinct UserId, Salesman  from CUSTOMERDIVISIONSALESMAN where ParentIdList like '%" + SqlEscape((string)Session["UserAreaID"]) + "%' order by Salesman";
            ddlSalesman.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlSalesman.DataTextField = "Salesman"; // here use column name which u want to show in your list.
            ddlSalesman.DataValueField = "UserId";
            ddlSalesman.DataBind();
            // Same placeholder rule as the distributor list, so index 0 never names a real
            // salesman.
            ddlSalesman.Items.Insert(0, "Select " + SalesName.Substring(0, SalesName.Length - 2));
        }
    }

    /// <summary>
    /// Builds the template for whichever filter is chosen, testing the distributor first, so a
    /// distributor choice wins if both lists have one; with neither chosen nothing happens.
    /// </summary>
    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        // Column counters are ASCII codes: 65 is 'A', so 66 starts at 'B'. Each branch resets them
        // before use.
        int COLUMN = 66;
        int COUNTER = 1;
        string CELLNO = "";
        string distributor = "";
        string salesman = "";
        int printRow = 0;
        int partyRow = 1;
        int idRow = 1;
        string cellno1 = "";
        string cellno2 = "";
        // Distributor branch: rows come from CUSTOMERLINK for this distributor, and marker J2 is
        // set to "1".
        if (ddlDistributor.SelectedIndex > 0)
        {
            lblerrCreate.Visible = false;
            lblMessageCreate.Visible = false;

            COLUMN = 66;
            COUNTER = 1;
            CELLNO = "";
            distributor = ddlDistributor.SelectedItem.Text;

            DataSet ds = new DataSet();
            DataSet dsLinkParty = new DataSet();
            DataSet dsLinkPartyBatch = new DataSet();
            DataSet dsExcel = new DataSet();

            // File name is the distributor text with dots and spaces removed, the fixed
            // _CustomerLinkExcelTemplate_ tag, and a timestamp in the pattern yyyyMMMddhhmmss,
            // e.g. "A.B Traders" begins "ABTraders_CustomerLinkExcelTemplate_".
            string xlFileName = distributor.ToString().Replace(".", "").
                  Replace(" ", "").Trim() + "_CustomerLinkExcelTemplate_" +
                  Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".xls");

            // Absolute path used only when the workbook is saved; the download later uses the
            // relative subPath form of the same name.
            String savePath = Server.MapPath(@"ManualExcelSheet\" + xlFileName);

            Excel.Application xlApp;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;
            Excel.Range range;

            // Starts an Excel instance with one new workbook; the finally block below closes the
            // workbook and quits the instance even if filling fails.
            xlApp = new Excel.Application();
            xlWorkBook = xlApp.Workbooks.Add(System.Type.Missing);
            xlWorkSheet = null;
            range = null;

            try
            {
                String path = "";

                // Creates the folder on first use so the later save has somewhere to write.
                bool exists = System.IO.Directory.Exists(Server.MapPath(@"ManualExcelSheet\"));
                if (!exists)
                {
                    System.IO.Directory.CreateDirectory(Server.MapPath(@"ManualExcelSheet\"));
                }
                System.IO.DirectoryInfo di = new DirectoryInfo(Server.MapPath(@"ManualExcelSheet\"));
                // Deletes every file already in the folder, including earlier templates and
                // uploads, before this template is written.
                foreach (System.IO.FileInfo file in di.GetFiles("*.*"))
                {
                    path = @di + file.Name;
                    System.IO.File.Delete(path);
                }

                //Get the current worksheet  
                if (xlWorkSheet != null)
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                }
                //change the name of the sheet/tab  
                xlWorkSheet.Name = "CustomerLink";

                //Write the ColumnName in Excel's First Row  
                range = xlWorkSheet.get_Range("A1", "A1");
                range.Font.Bold = true;
                range.Value2 = "DistibutorId";
                range.Columns.Hidden = true;

                range = xlWorkSheet.get_Range("B1", "B1");
                range.Font.Bold = true;
                range.Value2 = "Distibutor";
                range.EntireColumn.ColumnWidth = 30;

                range = xlWorkSheet.get_Range("C1", "C1");
                range.Font.Bold = true;
                range.Value2 = "Code";
                range.EntireColumn.ColumnWidth = 8;

                range = xlWorkSheet.get_Range("D1", "D1");
                range.Font.Bold = true;
                range.Value2 = "Party Name";
                range.EntireColumn.ColumnWidth = 70;

                range = xlWorkSheet.get_Range("E1", "E1");
                range.Font.Bold = true;
                range.Value2 = "Licence Type";
                range.EntireColumn.ColumnWidth = 12;

                range = xlWorkSheet.get_Range("F1", "F1");
                range.Font.Bold = true;
                range.Value2 = "Licence No";
                range.EntireColumn.ColumnWidth = 11;

                range = xlWorkSheet.get_Range("G1", "G1");
                range.Font.Bold = true;
                range.Value2 = "Link Party";
                range.EntireColumn.ColumnWidth = 50;

                //To retrieve data
                Query = "";
                // Joins each CUSTOMERLINK row with its distributor and its current target
                // customer, so rows whose TargetId has no PCustomer match are left out.
                Query = "select CUSTOMERLINK.DistributorId, PDistributor.Distributor, CUSTOMERLINK.Code, CUSTOMERLINK.Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, PCustomer.Party from dbo.CUSTOMERLINK, PDistributor, PCustomer where CUSTOMERLINK.DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "' and PCustomer.CustomerId = CUSTOMERLINK.TargetId and PDistributor.DistributorId = CUSTOMERLINK.DistributorId order by CUSTOMERLINK.Name";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                //Start import the CustomerLink
                printRow = 2;
                // Data starts on row 2 under the headers, one sheet row per result row, with the
                // seven result columns written to A through G in order.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ///...........DistributorId   
                    COLUMN = 65;
                    // Convert.ToChar(65) is 'A', so with printRow 2 the cell is "A2"; the next
                    // columns use 66 to 71 for B to G.
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.EntireColumn.Hidden = true;
                    range.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ///...........Distributor
                    COLUMN = 66;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.Value2 = ds.Tables[0].Rows[i][1].ToString();

                    ///...........Code
                    COLUMN = 67;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][2].ToString();

                    ///...........Party Name
                    COLUMN = 68;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    // One pass of Replace turns each pair of spaces into one, so four spaces
                    // become two, not one; Trim then removes spaces at both ends.
                    range.Value2 = ds.Tables[0].Rows[i][3].ToString().Replace("  ", " ").Trim();

                    ///...........Licence Type
                    COLUMN = 69;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][4].ToString();

                    ///...........Licence No
                    COLUMN = 70;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][5].ToString();

                    ///...........Party
                    COLUMN = 71;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.Value2 = ds.Tables[0].Rows[i][6].ToString();

                    printRow++;
                }

                partyRow = 1;
                idRow = 1;
                cellno1 = "";
                cellno2 = "";

                // The pick list and its validation are added only when at least one link row was
                // written.
                if(ds.Tables[0].Rows.Count > 0)
                {
                    //To retrieve DropDownData
                    Query = "";
                    // Each pick-list entry is Party, AREA, LicenceNo and LICENCETYPE joined by
                    // underscores; the import later keeps only the text before the first
                    // underscore.
                    Query = "select distinct CustomerId, PCustomer.Party +'_'+ PCustomer.AREA +'_'+ PCustomer.LicenceNo +'_'+ PCustomer.LICENCETYPE as Party from dbo.PCustomer left join dbo.CUSTOMERLINK on CUSTOMERLINK.TargetId = PCustomer.CustomerId ";
                    rdr = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    //Start import the Customer
                    cellno2 = "";
                    CELLNO = "";
                    cellno1 = "";
                    COUNTER = 0;
                    partyRow = idRow = 1;

                    while (rdr.Read())
                    {
                        COUNTER++;
                        CELLNO = "H" + partyRow++;
                        range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                        range.Value2 = rdr["Party"].ToString();

                        cellno1 = "I" + idRow++;
                        range = xlWorkSheet.get_Range(cellno1, cellno1);
                        range.Value2 = rdr["CustomerId"].ToString();
                    }

                    // Validation source for the H entries, e.g. 250 customers give "=$H$1:$H$250".
                    cellno2 = "=$H$1:$H$" + COUNTER;

                    range = xlWorkSheet.get_Range("H1", "H" + xlWorkSheet.Rows.Count);
                    range.Columns.Hidden = true;

                    // Unlocks G from row 2 down, the only cells left editable once the sheet is
                    // protected; all other cells stay locked by Excel's default.
                    range = xlWorkSheet.get_Range("G2", "G" + xlWorkSheet.Rows.Count);
                    range.Locked = false;

                    // Stop-style list validation on column G, so a typed value not in the H list
                    // is rejected.
                    range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, cellno2, "");

                    range = xlWorkSheet.get_Range("I1", "I" + xlWorkSheet.Rows.Count);
                    range.Columns.Hidden = true;
                }


                //Excel Sheet Validation apply for excel sheet
                ///Validation for read data
                range = xlWorkSheet.get_Range("J1", "J1");
                range.Locked = true;
                range.Value2 = ddlDistributor.SelectedValue.ToString();
                range.Columns.Hidden = true;

                ///Validation for upload file
                range = xlWorkSheet.get_Range("J2", "J2");
                range.Locked = true;
                range.Value2 = "1";
                range.Columns.Hidden = true;

                // Protects the sheet with the password from the XlsPassword setting; it runs after
                // the G cells are unlocked so they stay editable.
                xlWorkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true,
             System.Type.Missing, false, false, false, false, false,
             false, false, false, false, false, false);

                lblMessageCreate.Visible = true;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerLinkExcel page, import excel function", ex.Message);
                lblerrCreate.Visible = true;
            }
            finally
            {
                // Saves to savePath and quits Excel whether or not the try block failed, so a file
                // exists on disk for the download below.
                xlWorkBook.Close(true, savePath, System.Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();
            }

            // Streams the saved file as an attachment with caching off; Response.End ends the
            // request, so no page markup follows the file.
            string path1 = subPath + "\\" + xlFileName;
            string fileName = System.IO.Path.GetFileName(path1);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Buffer = true;
            Response.AppendHeader("content-disposition", "attachment; filename=" + fileName);
            Response.ContentType = "application/msexcel";
            Response.WriteFile(path1);
            Response.End();
        }
        else if (ddlSalesman.SelectedIndex > 0)
        {
            lblerrCreate.Visible = false;
            lblMessageCreate.Visible = false;

            COLUMN = 66;
            COUNTER = 1;
            CELLNO = "";
            // The salesman's display text, not its id, forms the start of the file name.
            salesman = ddlSalesman.SelectedItem.Text;

            DataSet ds = new DataSet();
            DataSet dsLinkParty = new DataSet();
            DataSet dsLinkPartyBatch = new DataSet();
            DataSet dsExcel = new DataSet();

            string xlFileName = salesman.ToString().Replace(".", "").
                  Replace(" ", "").Trim() + "_CustomerLinkExcelTemplate_" +
                  Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".xls");

            String savePath = Server.MapPath(@"ManualExcelSheet\" + xlFileName);

            Excel.Application xlApp;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;
            Excel.Range range;

            xlApp = new Excel.Application();
            xlWorkBook = xlApp.Workbooks.Add(System.Type.Missing);
            xlWorkSheet = null;
            range = null;

            try
            {
                String path = "";

                bool exists = System.IO.Directory.Exists(Server.MapPath(@"ManualExcelSheet\"));
                if (!exists)
                {
                    System.IO.Directory.CreateDirectory(Server.MapPath(@"ManualExcelSheet\"));
                }
                System.IO.DirectoryInfo di = new DirectoryInfo(Server.MapPath(@"ManualExcelSheet\"));
                foreach (System.IO.FileInfo file in di.GetFiles("*.*"))
                {
                    path = @di + file.Name;
                    System.IO.File.Delete(path);
                }

                //Get the current worksheet  
                if (xlWorkSheet != null)
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                }
                //change the name of the sheet/tab  
                xlWorkSheet.Name = "CustomerLink";

                //Write the ColumnName in Excel's First Row  
                range = xlWorkSheet.get_Range("A1", "A1");
                range.Font.Bold = true;
                range.Value2 = "DistibutorId";
                range.Columns.Hidden = true;

                range = xlWorkSheet.get_Range("B1", "B1");
                range.Font.Bold = true;
                range.Value2 = "Distibutor";
                range.EntireColumn.ColumnWidth = 30;

                range = xlWorkSheet.get_Range("C1", "C1");
                range.Font.Bold = true;
                range.Value2 = "Code";
                range.EntireColumn.ColumnWidth = 8;

                range = xlWorkSheet.get_Range("D1", "D1");
                range.Font.Bold = true;
                range.Value2 = "Party Name";
                range.EntireColumn.ColumnWidth = 70;

                range = xlWorkSheet.get_Range("E1", "E1");
                range.Font.Bold = true;
                range.Value2 = "Licence Type";
                range.EntireColumn.ColumnWidth = 12;

                range = xlWorkSheet.get_Range("F1", "F1");
                range.Font.Bold = true;
                range.Value2 = "Licence No";
                range.EntireColumn.ColumnWidth = 11;

                range = xlWorkSheet.get_Range("G1", "G1");
                range.Font.Bold = true;
                range.Value2 = "Link Party";
                range.EntireColumn.ColumnWidth = 50;

                //To retrieve data
                Query = "";
                // Picks links whose target customer's parentidlist contains the selected salesman
                // id as a substring.
                Query = "select CUSTOMERLINK.DistributorId, PDistributor.Distributor, CUSTOMERLINK.Code, CUSTOMERLINK.Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, PCustomer.Party from dbo.CUSTOMERLINK, PDistributor, PCustomer where CUSTOMERLINK.TargetId in (select customerid from dbo.CUSTOMERDIVISIONSALESMAN where parentidlist like '%" + SqlEscape(ddlSalesman.SelectedValue) + "%') and PCustomer.CustomerId = CUSTOMERLINK.TargetId and PDistributor.DistributorId = CUSTOMERLINK.DistributorId order by CUSTOMERLINK.Name";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                //Start import the CustomerLink
                printRow = 2;
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ///...........DistributorId   
                    COLUMN = 65;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.EntireColumn.Hidden = true;
                    range.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ///...........Distributor
                    COLUMN = 66;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.Value2 = ds.Tables[0].Rows[i][1].ToString();

                    ///...........Code
                    COLUMN = 67;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][2].ToString();

                    ///...........Party Name
                    COLUMN = 68;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][3].ToString().Replace("  ", " ").Trim();

                    ///...........Licence Type
                    COLUMN = 69;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][4].ToString();

                    ///...........Licence No
                    COLUMN = 70;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.Value2 = ds.Tables[0].Rows[i][5].ToString();

                    ///...........Party
                    COLUMN = 71;
                    CELLNO = Convert.ToChar(COLUMN) + printRow.ToString();
                    range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                    range.Value2 = ds.Tables[0].Rows[i][6].ToString();

                    printRow++;
                }

                partyRow = 1;
                idRow = 1;
                cellno1 = "";
                cellno2 = "";

                if (ds.Tables[0].Rows.Count > 0)
                {
                    //To retrieve DropDownData
                    Query = "";
                    Query = "select distinct CustomerId, PCustomer.Party +'_'+ PCustomer.AREA +'_'+ PCustomer.LicenceNo +'_'+ PCustomer.LICENCETYPE as Party from dbo.PCustomer left join dbo.CUSTOMERLINK on CUSTOMERLINK.TargetId = PCustomer.CustomerId ";
                    rdr = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    //Start import the Customer
                    cellno2 = "";
                    CELLNO = "";
                    cellno1 = "";
                    COUNTER = 0;
                    partyRow = idRow = 1;

                    while (rdr.Read())
                    {
                        COUNTER++;
                        CELLNO = "H" + partyRow++;
                        range = xlWorkSheet.get_Range(CELLNO, CELLNO);
                        range.Value2 = rdr["Party"].ToString();

                        cellno1 = "I" + idRow++;
                        range = xlWorkSheet.get_Range(cellno1, cellno1);
                        range.Value2 = rdr["CustomerId"].ToString();
                    }

                    cellno2 = "=$H$1:$H$" + COUNTER;

                    range = xlWorkSheet.get_Range("H1", "H" + xlWorkSheet.Rows.Count);
                    range.Columns.Hidden = true;

                    range = xlWorkSheet.get_Range("G2", "G" + xlWorkSheet.Rows.Count);
                    range.Locked = false;

                    range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, cellno2, "");

                    range = xlWorkSheet.get_Range("I1", "I" + xlWorkSheet.Rows.Count);
                    range.Columns.Hidden = true;
                }

                //Excel Sheet Validation apply for excel sheet
                ///Validation for read data
                range = xlWorkSheet.get_Range("J1", "J1");
                range.Locked = true;
                // J1 holds the salesman id; the import pads it to 15 digits and uses it in its own
                // parentidlist match.
                range.Value2 = ddlSalesman.SelectedValue.ToString();
                range.Columns.Hidden = true;

                ///Validation for upload file
                range = xlWorkSheet.get_Range("J2", "J2");
                range.Locked = true;
                // Marker "2" sends the import down its salesman branch.
                range.Value2 = "2";
                range.Columns.Hidden = true;

                xlWorkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true,
             System.Type.Missing, false, false, false, false, false,
             false, false, false, false, false, false);

                lblMessageCreate.Visible = true;
                // Unlike the distributor branch, the success and error labels get explicit text
                // here.
                lblMessageCreate.Text = "Excel Sheet created Succesfully.";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerLinkExcel page, import excel function", ex.Message);
                lblerrCreate.Visible = true;
                lblerrCreate.Text = "Error while creating Excel Sheet.";
            }
            finally
            {
                xlWorkBook.Close(true, savePath, System.Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();
            }

            string path1 = subPath + "\\" + xlFileName;
            string fileName = System.IO.Path.GetFileName(path1);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Buffer = true;
            Response.AppendHeader("content-disposition", "attachment; filename=" + fileName);
            Response.ContentType = "application/msexcel";
            Response.WriteFile(path1);
            Response.End();
        }

    }

    /// <summary>
    /// Saves the upload, reads it into tables, keeps the rows whose link differs from the database
    /// and points each one's CUSTOMERLINK row at the chosen customer.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        string path = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string uploadExt = Path.GetExtension(path).ToLowerInvariant();
        // Only .xls and .xlsx are accepted, compared in lower case, so "Links.XLS" passes.
        if (uploadExt != ".xls" && uploadExt != ".xlsx")
        {
            errLbl.Text = "Please upload an Excel file (.xls or .xlsx).";
            return;
        }

        // A GUID file name keeps the client's name out of the server path and avoids clashes
        // between uploads.
        string targetPath = Server.MapPath("ManualExcelSheet") + "\\" + Guid.NewGuid().ToString("N") + uploadExt;

        FileUpload1.PostedFile.SaveAs(targetPath);

        DataSet ds = new DataSet();
        DataSet dsCustomerLink = new DataSet();
        DataSet dsCustomerLink1 = new DataSet();

        String formno = "";
        String DistId = "";
        String SelectName = "";
        DateTime systemDateTime = System.DateTime.Now;
        bool Execution;
        string[] repName;
        string w = "F1 <> ''";
        string sort = null;

        // ReadExcelToTable returns null when reading failed, so the null check stops the import
        // early.
        ds = ReadExcelToTable(targetPath);
        if (ds == null)
        {
            errLbl.Text = "Error While Imporing Excel Sheet.";
            return;
        }

        // With HDR=NO, Rows[0] is sheet row 1, so Rows[1][9] is cell J2 and Rows[0][9] is J1.
        // Marker "2" gives DistId, the J1 salesman id; otherwise formno comes from A2. Both are
        // padded to 15 characters with leading zeros.
        if (ds.Tables[0].Rows[1][9].ToString() == "2")
        {
            DistId = ds.Tables[0].Rows[0][9].ToString().PadLeft(15, '0');
        }
        else
        {
            formno = ds.Tables[0].Rows[1][0].ToString().PadLeft(15, '0');
        }

        DataTable XlsFRM = ds.Tables[0];
        // Keeps rows whose column A (F1) is not empty, which drops the rows that hold only the
        // hidden pick list or markers; the header row stays because A1 holds text.
        DataView XlsRepo = new DataView(XlsFRM, w, sort, DataViewRowState.CurrentRows);
        DataTable XlsFinal = XlsRepo.ToTable("Final");

        if (DistId.ToString() != "")
        {
            // Leaves F1, F3 and F7 (distributor id, Code, link party) so the sheet rows line up
            // with the three columns of the query below.
            XlsFinal.Columns.Remove("F2");
            XlsFinal.Columns.Remove("F4");
            XlsFinal.Columns.Remove("F5");
            XlsFinal.Columns.Remove("F6");
            XlsFinal.Columns.Remove("F8");
            XlsFinal.Columns.Remove("F9");
            XlsFinal.Columns.Remove("F10");

            Query = "";
            // DistributorId is cast to int and back to text so leading zeros go, matching the
            // unpadded ids written into column A.
            Query = "select cast(cast(PDistributor.DistributorId as int) as varchar) DistributorId, CUSTOMERLINK.Code, PCustomer.Party from dbo.CUSTOMERLINK, PDistributor, PCustomer where CUSTOMERLINK.TargetId in (select customerid from dbo.CUSTOMERDIVISIONSALESMAN where parentidlist like '%" + SqlEscape(DistId.ToString()) + "%') and PCustomer.CustomerId = CUSTOMERLINK.TargetId and PDistributor.DistributorId = CUSTOMERLINK.DistributorId order by CUSTOMERLINK.Name";
            dsCustomerLink = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

            dsCustomerLink1 = dsCustomerLink;
        }
        else
        {
            // Leaves F2, F3 and F7 (distributor name, Code, link party), matching the three
            // columns of the query below.
            XlsFinal.Columns.Remove("F1");
            XlsFinal.Columns.Remove("F4");
            XlsFinal.Columns.Remove("F5");
            XlsFinal.Columns.Remove("F6");
            XlsFinal.Columns.Remove("F8");
            XlsFinal.Columns.Remove("F9");
            XlsFinal.Columns.Remove("F10");

            Query = "";
            Query = "select PDistributor.Distributor , CUSTOMERLINK.Code, PCustomer.Party from dbo.CUSTOMERLINK, PDistributor, PCustomer where CUSTOMERLINK.DistributorId = '" + SqlEscape(formno.ToString()) + "' and PCustomer.CustomerId = CUSTOMERLINK.TargetId and PDistributor.DistributorId = CUSTOMERLINK.DistributorId order by CUSTOMERLINK.Name";
            dsCustomerLink = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

            dsCustomerLink1 = dsCustomerLink;
        }

        // Gives the sheet rows with no equal database row, i.e. rows whose link was changed or
        // that no longer match.
        DataTable myDataTable = CompareDataTables(XlsFinal, dsCustomerLink1.Tables[0]);

        try
        {
            // Starts at j = 1 because row 0 is the sheet's header row, which passes the F1 filter
            // and never matches a database row.
            for (int i = myDataTable.Rows.Count, j = 1; j < i; j++)
            {
                if (DistId.ToString() != "")
                {
                    // In the salesman case each row carries its own distributor id, padded to 15
                    // characters like the stored ids.
                    formno = myDataTable.Rows[j][0].ToString().PadLeft(15, '0');
                }
                // Column 1 is the row's Code, the key used with the distributor id in the update
                // below.
                var Distributor = myDataTable.Rows[j][1].ToString();
                SelectName = myDataTable.Rows[j][2].ToString();
                // Keeps the party name before the first underscore, e.g. "ABC Stores_North_123_R"
                // gives "ABC Stores".
                repName = SelectName.Split('_');
                var customerName = repName[0];

                if (customerName.ToString() != "")
                {
                    // Takes the first CustomerId whose Party equals the name, so duplicate party
                    // names resolve to one arbitrary match.
                    var customerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 CustomerId from dbo.PCustomer where Party = '" + SqlEscape(customerName.ToString()) + "'");

                    if (customerId.ToString() != "")
                    {
                        if (DistId.ToString() != "")
                        {
                            // Both branches send the same update, keyed by distributor id and
                            // Code.
                            Query = "update dbo.CUSTOMERLINK set TargetId = '" + SqlEscape(customerId.ToString()) + "' where DistributorId = '" + SqlEscape(formno.ToString()) + "' and Code = '" + SqlEscape(Distributor.ToString()) + "'";
                        }
                        else
                        {
                            Query = "update dbo.CUSTOMERLINK set TargetId = '" + SqlEscape(customerId.ToString()) + "' where DistributorId = '" + SqlEscape(formno.ToString()) + "' and Code = '" + SqlEscape(Distributor.ToString()) + "'";
                        }

                        // On success the change goes to the audit log; on failure only a log line
                        // is written and the loop continues.
                        Execution = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                        if (Execution)
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                 "CustomerLink ExcelSheet Entry : update dbo.CUSTOMERLINK set TargetId = " + repName[0].ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        else
                        {
                            exp.WriteToLog("CustomerLink ExcelSheet page, SaveData function", "Error while Inserting dbo.CUSTOMERLINK");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
        }

        // This text is set after the loop even when the catch above ran.
        lblMessage.Text = "File Upload Successfully.";
    }


    /// <summary>
    /// Returns the rows of first that have no equal row in second, compared on all columns by
    /// position. Both tables need the same column count and matching column types, or the
    /// DataRelation throws.
    /// </summary>
    public DataTable CompareDataTables(DataTable first, DataTable second)
    {
        // The two tables must have different names to sit in one DataSet; the names are set on the
        // caller's tables and carried into the copies.
        first.TableName = "FirstTable";
        second.TableName = "SecondTable";

        // Create Empty Table
        DataTable table = new DataTable("Difference");

        // Copies are used because a DataTable can belong to only one DataSet, and the inputs may
        // already be in one.
        try
        {
            // Must use a Dataset to make use of a DataRelation object
            using (DataSet ds = new DataSet())
            {
                // Add tables
                ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                // Get Columns for DataRelation
                DataColumn[] firstcolumns = new DataColumn[ds.Tables[0].Columns.Count];
                for (int i = 0; i < firstcolumns.Length; ++i)
                {
                    firstcolumns[i] = ds.Tables[0].Columns[i];
                }

                DataColumn[] secondcolumns = new DataColumn[ds.Tables[1].Columns.Count];
                for (int i = 0; i < secondcolumns.Length; ++i)
                {
                    secondcolumns[i] = ds.Tables[1].Columns[i];
                }

                // Create DataRelation
                DataRelation r1 = new DataRelation(string.Empty, firstcolumns, secondcolumns, false);
                // Passing false as createConstraints means duplicate rows in first need not be
                // unique.
                ds.Relations.Add(r1);

                // Create columns for return table
                for (int i = 0; i < first.Columns.Count; i++)
                {
                    // The result takes the column names and types of first, so its rows keep
                    // first's layout.
                    table.Columns.Add(first.Columns[i].ColumnName, first.Columns[i].DataType);
                }

                // If First Row not in Second, Add to return table.
                table.BeginLoadData();

                foreach (DataRow parentrow in ds.Tables[0].Rows)
                {
                    // No child rows means no row in second equals this row in every column, so the
                    // row goes into the result.
                    DataRow[] childrows = parentrow.GetChildRows(r1);
                    if (childrows == null || childrows.Length == 0)
                        table.LoadDataRow(parentrow.ItemArray, true);
                }

                table.EndLoadData();
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }

        return table;
    }

    /// <summary>
    /// Returns rows found in only one of the two tables: first's unmatched rows, then second's,
    /// both loaded into columns shaped like first.
    /// </summary>
    public DataTable getDifferentRecords(DataTable FirstDataTable, DataTable SecondDataTable)
    {
        //Create Empty Table
        DataTable ResultDataTable = new DataTable("ResultDataTable");

        //Must use a Dataset to make use of a DataRelation object
        using (DataSet ds = new DataSet())
        {
            //Add tables
            ds.Tables.AddRange(new DataTable[] { FirstDataTable.Copy(), SecondDataTable.Copy() });

            //Get Columns for DataRelation
            DataColumn[] firstColumns = new DataColumn[ds.Tables[0].Columns.Count];
            for (int i = 0; i < firstColumns.Length; ++i)
            {
                firstColumns[i] = ds.Tables[0].Columns[i];
            }

            DataColumn[] secondColumns = new DataColumn[ds.Tables[1].Columns.Count];
            for (int i = 0; i < secondColumns.Length; ++i)
            {
                secondColumns[i] = ds.Tables[1].Columns[i];
            }

            //Create DataRelation
            DataRelation r1 = new DataRelation(string.Empty, firstColumns, secondColumns, false);
            ds.Relations.Add(r1);

            // Second relation runs the other way, so each of second's rows can be checked against
            // first.
            DataRelation r2 = new DataRelation(string.Empty, secondColumns, firstColumns, false);
            ds.Relations.Add(r2);

            //Create columns for return table
            for (int i = 0; i < FirstDataTable.Columns.Count; i++)
            {
                ResultDataTable.Columns.Add(FirstDataTable.Columns[i].ColumnName, FirstDataTable.Columns[i].DataType);
            }

            //If FirstDataTable Row not in SecondDataTable, Add to ResultDataTable.
            ResultDataTable.BeginLoadData();

            foreach (DataRow parentrow in ds.Tables[0].Rows)
            {
                DataRow[] childrows = parentrow.GetChildRows(r1);
                if (childrows == null || childrows.Length == 0)
                    ResultDataTable.LoadDataRow(parentrow.ItemArray, true);
            }

            //If SecondDataTable Row not in FirstDataTable, Add to ResultDataTable.
            foreach (DataRow parentrow in ds.Tables[1].Rows)
            {
                // Second's rows are loaded by position into first's columns, so the column orders
                // must line up.
                DataRow[] childrows = parentrow.GetChildRows(r2);
                if (childrows == null || childrows.Length == 0)
                    ResultDataTable.LoadDataRow(parentrow.ItemArray, true);
            }

            ResultDataTable.EndLoadData();
        }
        return ResultDataTable;
    }
    /// <summary>
    /// Loads every sheet of the workbook at path into its own table; on any error it logs and
    /// returns null.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        string file_extension = string.Empty;
        var ds = (DataSet)null;
        string strSheetName;
        string sqlstring;
        OleDbDataAdapter dscmd;
        DataSet myDataSet = new DataSet();

        //To save as Excel Format
        genObj.SaveAsExcel(path);

        try
        {
            file_extension = System.IO.Path.GetExtension(path);

            string excelConnectionString = string.Empty;
            if (file_extension == ".xlsx")
            {
                // HDR=NO makes row 1 a data row with columns named F1, F2 and so on; IMEX=1 reads
                // mixed columns as text.
                excelConnectionString = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", path, "Excel 8.0;HDR=NO;IMEX=1");
            }
            else if (file_extension == ".xls")
            {
                excelConnectionString = Export.ExcelConnectionString("Microsoft.JET.OLEDB.4.0", path, "Excel 8.0;HDR=NO;IMEX=1");
            }

            //connection
            OleDbConnection excelConnection = new OleDbConnection(excelConnectionString);

            try
            {
                if (excelConnection.State == ConnectionState.Open)
                {
                    excelConnection.Close();
                }

                excelConnection.Open();
                // The fourth restriction is the table type, so only sheet and named-range tables
                // are listed; column 2 holds the name, e.g. CustomerLink$.
                DataTable dt = excelConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The name sits in square brackets so names with a dollar sign or spaces can
                    // be queried.
                    strSheetName = dt.Rows[i][2].ToString();
                    sqlstring = string.Format("SELECT * FROM [{0}]", strSheetName);
                    dscmd = new OleDbDataAdapter(sqlstring, excelConnectionString);
                    // Fill writes into a table named "Table"; renaming it right after makes the
                    // next sheet's Fill create a new table, giving Offline0, Offline1 and so on.
                    dscmd.Fill(myDataSet);
                    myDataSet.Tables[i].TableName = "Offline" + i.ToString();
                }

                ds = myDataSet;
            }
            finally
            {
                if (excelConnection != null)
                    ((IDisposable)excelConnection).Dispose();
            }
        }
        catch (Exception ex)
        {
            // ds stays null here, which the caller reads as a failed import.
            exp.WriteToLog("OfflineEntry page, ReadExcelToTable function", ex.Message);
        }

        return ds;
    }

    /// <summary>
    /// Choosing a real distributor disables the salesman list and its label; the label text is
    /// loaded again because fields do not persist between requests.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        DistName = genObj.getLabelName("DISTRIBUTOR");

        // The placeholder text is rebuilt the same way as in Page_Load, so only a real entry
        // triggers the disable.
        if (ddlDistributor.SelectedItem.ToString() != "Select " + DistName.Substring(0, DistName.Length - 2))
        {
            ddlSalesman.Enabled = false;
            lblSalesman.Enabled = false;
        }
    }

    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
        SalesName = genObj.getLabelName("SALESMAN");

        // Mirror of the distributor handler: choosing a real salesman disables the distributor
        // list and its label.
        if (ddlSalesman.SelectedItem.ToString() != "Select " + SalesName.Substring(0, SalesName.Length - 2))
        {
            ddlDistributor.Enabled = false;
            lblDistributor.Enabled = false;
        }
    }
}
