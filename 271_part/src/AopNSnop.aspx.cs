/*
 * Builds a protected Excel sheet of monthly target quantities from dbo.CUSTOMERTARGET and reads an
 * edited copy back into that table. SNOP sheets cover the three months after a chosen month for
 * one customer; AOP sheets cover every month of a financial year for each district. Page_Load
 * fills the state and type lists. The state, type and quarter handlers fill the customer list, the
 * year box and the Session values QuarteIntMonth, QuarterMonth and Year, which
 * btnCreateExcel_click reads later. btnCreateExcel_click writes the workbook through Excel interop
 * into the AopNSnopExcel folder. btnImportExcel_click saves an upload there, and
 * insertDistributorTarget reads it through OLE DB and updates, versions or inserts target rows,
 * where IsDelete = '1' marks the current version.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using Excel=Microsoft.Office.Interop.Excel;
using System.Drawing;

public partial class AopNSnop : System.Web.UI.Page
{
    /// <summary>
    /// genObj and objGen are two separate GenClass instances, and the methods below use them
    /// interchangeably for the same kinds of queries.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used for its WriteToLog method when Page_Load or the import fails, and for its static
    /// ExcelConnectionString helper during import.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared scratch buffer for SQL text: each handler clears it and then assigns the statement it
    /// is about to run.
    /// </summary>
    private string Query;
    GenClass objGen = new GenClass();
    private string strQuery = "";
    private string strConn = "";
    private string strLoginId = "";
    /// <summary>
    /// Built from the same ConnectionString app setting that Page_Load reads into strConn; in this
    /// class it is only closed in the export's finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    private string fileName = "";
    /// <summary>
    /// Folder under the application root that holds both generated workbooks and uploaded files;
    /// Server.MapPath resolves it on every use.
    /// </summary>
    private string subPath = "AopNSnopExcel";
    DataTable dt = new DataTable();
    private System.IO.DirectoryInfo dir;
    private DataSet ds;
    /// <summary>
    /// Holds the comma-terminated column letters of the three quarter months for a SNOP export, for
    /// example "F,G,H,". A new page instance starts with it empty on each request, so letters from
    /// earlier clicks do not carry over.
    /// </summary>
    private string strMonth=string.Empty;
    /// <summary>
    /// Matches the characters ; \ / : * ? " &lt; &gt; | &amp; and the single quote; the export
    /// replaces each of them with a space so the state name can be used safely in a file name.
    /// </summary>
    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"[;\/:*?""<>|&']");

    /// <summary>
    /// Doubles every single quote so the value can sit inside a '...' SQL literal, so a'b becomes
    /// a''b. A null input returns null, which string concatenation then treats as empty.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request before the control event handlers, so strLoginId and strConn are set
    /// before any dropdown or button handler that uses them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The LoginId is read from Session on every request and filters both the state list
            // here and the row queries in the export.
            strLoginId = (String)Session["LoginId"];
            strConn = ConfigurationManager.AppSettings["ConnectionString"];
            lblCreateMessage.Text = "";
            if (!Page.IsPostBack)
            {
                Query = "";
                // The AOPNSNOPCOMBO setting decides whether the customer dropdown is shown. When
                // it is "0", ddlState_SelectedIndexChanged still binds the list with one customer,
                // so a value is available even though the control is hidden.
                Query = "select Name from dbo.SETTINGS where Id = 'AOPNSNOPCOMBO'";
                string val = objGen.ReturnScaler(strConn, Query);
                if (val.ToString() == "0")
                {
                    lblCustomer.Visible = false;
                    ddlCustomer.Visible = false;
                }
                else
                {
                    lblCustomer.Visible = true;
                    ddlCustomer.Visible = true;
                }
                Query = "";
                // Lists the districts under any area mapped to the user, using a LIKE match of
                // each UserAreaId inside AreaParentId. DISTINCT removes duplicates when several
                // mapped areas share a district.
                Query = "SELECT DISTINCT DistrictId,District FROM AREALEVELMASTER,AREAPARENTLIST,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID order by District";
                ddlState.DataSource = objGen.ExecuteSQL(strConn, Query);
                ddlState.DataTextField = "District";
                ddlState.DataValueField = "DistrictId";
                ddlState.DataBind();
                // The prompt item's text and value are both "Select State"; btnCreateExcel_click
                // compares the selected text with this string to reject a SNOP export that has no
                // state.
                ddlState.Items.Insert(0, "Select State");
                // The values "2" (SNOP) and "3" (AOP) are the TargetType codes that the export
                // writes to cell C4 and uses to filter CUSTOMERTARGET. Most branches below test
                // them, while the validation in btnCreateExcel_click tests the display text
                // instead.
                ddlType.Items.Insert(0, new ListItem("Select Type", "0"));
                ddlType.Items.Insert(1, new ListItem("SNOP", "2"));
                ddlType.Items.Insert(2, new ListItem("AOP", "3"));
            }
        }
        catch (Exception ex)
        {
            // Any failure while loading is only logged, so the page still renders, possibly with
            // empty lists.
            exp.WriteToLog("AopNSnop.aspx page, In page load", ex.Message);
        }
    }

    /// <summary>
    /// Fills ddlCustomer with customers that have [Transfer] = 0 and whose area has the selected
    /// district id anywhere in its AreaParentId. The AOPNSNOPCOMBO setting is read again here
    /// because it is not kept between requests.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        Query = "";
        Query = "select Name from dbo.SETTINGS where Id = 'AOPNSNOPCOMBO'";
        string val = objGen.ReturnScaler(strConn, Query);
        if (val.ToString() == "0")
        {
            Query = "";
            // With the combo hidden, TOP 1 ordered by Party binds only the alphabetically first
            // customer of the district. That customer becomes ddlCustomer.SelectedValue, which the
            // SNOP export writes to C2 and uses to filter targets.
            Query = "select TOP 1 CustomerId, Party from PCustomer where [Transfer] = 0 and AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + SqlText(ddlState.SelectedValue) + "%') order by Party";
            ddlCustomer.DataSource = objGen.ExecuteSQL(strConn, Query);
            ddlCustomer.DataTextField = "Party";
            ddlCustomer.DataValueField = "CustomerId";
            ddlCustomer.DataBind();
        }
        else
        {
            Query = "";
            Query = "select CustomerId, Party from PCustomer where [Transfer] = 0 and AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + SqlText(ddlState.SelectedValue) + "%') order by Party";
            ddlCustomer.DataSource = objGen.ExecuteSQL(strConn, Query);
            ddlCustomer.DataTextField = "Party";
            ddlCustomer.DataValueField = "CustomerId";
            ddlCustomer.DataBind();
        }
    }

    /// <summary>
    /// Works out the three months after the selected month and stores them in Session for the SNOP
    /// export. If month 3 is chosen, "&lt;current year&gt;-3-01" is parsed and AddMonths(1..3)
    /// gives months 4, 5 and 6, so QuarteIntMonth becomes "'4','5','6'". If month 11 is chosen, the
    /// months are 12, 1 and 2, because only the Month part of each shifted date is used.
    /// </summary>
    protected void ddlQuarter_SelectedIndexChanged(object sender, EventArgs e)
    {
        string Quarter = "" + DateTime.Now.Year + "-" + ddlQuarter.SelectedValue.ToString() + "-01";
        DateTime dateTime = Convert.ToDateTime(Quarter.ToString());
        DateTime dateTime1 = dateTime.AddMonths(1);
        DateTime dateTime2 = dateTime.AddMonths(2);
        DateTime dateTime3 = dateTime.AddMonths(3);
        Query = "";
        // The three month numbers are wrapped as quoted strings. Rows come back in pdate's
        // MonthOrder, so both session strings follow that order rather than calendar order.
        Query = "select distinct MONTH, MonthName, MonthOrder from pdate where MONTH in( '" + dateTime1.Month + "','" + dateTime2.Month + "','" + dateTime3.Month + "') order by MonthOrder";
        ds = objGen.ExecuteSQL(strConn, Query);
        dt = ds.Tables[0];
        string strMt = string.Empty;
        string stritMt = string.Empty;
        for (int count = 0; count < dt.Rows.Count; count++)
        {
            strMt += dt.Rows[count]["MonthName"].ToString();
            // Adds a comma after every entry except the last, so three rows give "a,b,c". If no
            // row matches, both strings stay empty and QuarteIntMonth becomes "''".
            strMt += count < (dt.Rows.Count - 1) ? "," : string.Empty;

            stritMt += dt.Rows[count]["MONTH"].ToString();
            stritMt += count < (dt.Rows.Count - 1) ? "," : string.Empty;
        }

        // Turns "4,5,6" into "'4','5','6'" so it can be placed directly inside an SQL IN (...)
        // list by the export and by the FYear lookups.
        Session["QuarteIntMonth"] = "'" + stritMt.Replace(",", "','") + "'";
        // The comma-joined month names are shown in cell E3 and are searched with Contains to
        // choose the editable SNOP columns.
        Session["QuarterMonth"] = strMt;
        
    }

    /// <summary>
    /// AOP (value "3") takes the financial year of the current month and hides the quarter picker.
    /// Any other value, including the "Select Type" prompt, goes through the SNOP setup, which
    /// defaults the quarter to the current month.
    /// </summary>
    protected void ddlType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlType.SelectedValue.ToString() == "3")
        {
            Query = "";
            // FYear for the current calendar year and month goes into txtYear; the export filters
            // CUSTOMERTARGET.YEAR by this text and writes it to C3.
            Query = "select distinct FYear from pdate where year = '" + DateTime.Now.Year + "' and Month in(" + DateTime.Now.Month + ")";
            string strFM = objGen.ReturnScaler(strConn, Query);
            txtYear.Text = strFM.ToString();

            Query = "";
            // The calendar YEAR from the same PDate row is kept in Session["Year"]; only the SNOP
            // header in E3 reads it.
            Query = "select distinct YEAR from pdate where year = '" + DateTime.Now.Year + "' and Month in(" + DateTime.Now.Month + ")";
            Session["Year"] = objGen.ReturnScaler(strConn, Query);

            lblQuarter.Visible = false;
            ddlQuarter.Visible = false;
        }
        else
        {
            lblQuarter.Visible = true;
            ddlQuarter.Visible = true;
            Query = "";
            // The quarter list holds this calendar year's months by name, with the month number as
            // the value, which the quarter handler turns into a date.
            Query = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";
            ddlQuarter.DataSource = genObj.ExecuteSQL(strConn, Query);
            ddlQuarter.DataTextField = "MonthName";
            ddlQuarter.DataValueField = "MONTH";
            ddlQuarter.DataBind();
            // Assumes PDate has a row for the current month of this year; the month number text
            // must equal one of the bound MONTH values.
            ddlQuarter.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;


            // Repeats ddlQuarter_SelectedIndexChanged for the preselected current month, so the
            // Session quarter values exist even if the user never changes the quarter list.
            string Quarter = "" + DateTime.Now.Year + "-" + ddlQuarter.SelectedValue.ToString() + "-01";
            DateTime dateTime = Convert.ToDateTime(Quarter.ToString());
            DateTime dateTime1 = dateTime.AddMonths(1);
            DateTime dateTime2 = dateTime.AddMonths(2);
            DateTime dateTime3 = dateTime.AddMonths(3);

            Query = "";
            Query = "select distinct MONTH, MonthName, MonthOrder from pdate where MONTH in( '" + dateTime1.Month + "','" + dateTime2.Month + "','" + dateTime3.Month + "') order by MonthOrder";
            ds = objGen.ExecuteSQL(strConn, Query);
            dt = ds.Tables[0];
            string strMt = string.Empty;
            string stritMt = string.Empty;
            for (int count = 0; count < dt.Rows.Count; count++)
            {
                strMt += dt.Rows[count]["MonthName"].ToString();
                strMt += count < (dt.Rows.Count - 1) ? "," : string.Empty;

                stritMt += dt.Rows[count]["MONTH"].ToString();
                stritMt += count < (dt.Rows.Count - 1) ? "," : string.Empty;
            }

            Session["QuarteIntMonth"] = "'" + stritMt.Replace(",", "','") + "'";
            Session["QuarterMonth"] = strMt;
      

            Query = "";
            // Takes the financial year of the three quarter months into txtYear; the months are
            // matched against the current calendar year, including any that fall after a year
            // wrap.
            Query = "select distinct FYear from pdate where year = '" + DateTime.Now.Year + "' and Month in(" + (string)Session["QuarteIntMonth"] + ")";
            txtYear.Text = objGen.ReturnScaler(strConn, Query);

            Query = "";
            Query = "select distinct YEAR from pdate where year = '" + DateTime.Now.Year + "' and Month in(" + (string)Session["QuarteIntMonth"] + ")";
            Session["Year"] = objGen.ReturnScaler(strConn, Query);
        }
    }

    /// <summary>
    /// Needs a type to be chosen, and for SNOP also a state. It starts Excel, lays out headers and
    /// one row per item or brand, copies existing active quantities into the month cells, protects
    /// the sheet and saves it. On success it opens the file in a new browser window.
    /// </summary>
    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        // Only SNOP requires a state; an AOP export goes ahead with "Select State" selected
        // because its rows cover every district the query returns.
        if (ddlType.SelectedItem.ToString() == "SNOP" && ddlState.SelectedItem.ToString() == "Select State")
        {
            lblCreateMessage.ForeColor = Color.Red;
            lblCreateMessage.Text = "Please select State Properly.";
        }
        else if(ddlType.SelectedItem.ToString()!= "Select Type")
        {
            bool success = false;
            // Each click starts its own Excel process; the finally block closes the workbook and
            // quits it whether building succeeds or fails.
            Excel.Application xlApp = new Excel.Application();
            Excel.Range rng1;
            // A new workbook gets one sheet, which becomes the ActiveSheet used below.
            xlApp.SheetsInNewWorkbook = 1;
            Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range oRange = null;
            string currentCell = "";
            string GenPar = "";
            string Loc = "";
            string HQ = "";
            string BrandId = "";
            string ItemId = "";
            string strMonthName = "";
            string Month = "";
            OdbcDataReader dr1;
            OdbcDataReader dr2;
            // All row counters start at 8, the first row below the header rows 6 and 7. Each one
            // advances once per data row, so they always point at the same row.
            int intcurrentCell = 8;
            int intItemId = 8;
            int intDataRow = 8;
            int intDistrictId = 8;
            int intBrand = 8;
            int intItem = 8;
            string strFileName = "";
            bool Isdirectory;
            DataSet ds;
            string LabelItem;
            int intExcelRowAdd;
            string strState = "";
            string strStateId = "";

            try
            {
                if (ddlType.SelectedItem.ToString() == "SNOP")
                {
                    // For example, state "X" with type SNOP gives "AopNSnopExcel_X_SNOP.xls"; AOP
                    // files have no state part, so each AOP export replaces the previous one.
                    strFileName = "AopNSnopExcel_" + ddlState.SelectedItem.Text + "_" + ddlType.SelectedItem.Text + ".xls";
                }
                else
                {
                    strFileName = "AopNSnopExcel_" + ddlType.SelectedItem.Text + ".xls";
                }

                // Any character matched by re becomes a space, so "A/B" in a state name produces
                // "AopNSnopExcel_A B_SNOP.xls".
                strFileName = re.Replace(strFileName, " ");
                Isdirectory = System.IO.Directory.Exists(Server.MapPath(subPath));
                if (!Isdirectory)
                    System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
                // The trailing backslash means that dir + fileName below makes a full path to the
                // file.
                dir = new System.IO.DirectoryInfo(Server.MapPath(subPath + @"\"));
                System.IO.FileInfo[] fiArr = dir.GetFiles("*.*");
                // Deletes an earlier file with the same name so the save in the finally block
                // writes a new file in its place.
                foreach (System.IO.FileInfo fri in fiArr)
                {
                    fileName = fri.Name;
                    if (fileName.ToString() == strFileName.ToString())
                    {
                        System.IO.File.Delete(dir + fileName);
                    }
                }

                if (xlWorkSheet != null)
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Type.Missing, xlWorkSheet, Type.Missing, Type.Missing);
                }
                else
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                }

                // The sheet is named "SNOP" or "AOP". On import, insertDistributorTarget picks AOP
                // parsing only when a sheet name contains "AOP$", so renaming the sheet changes
                // how an upload is read.
                xlWorkSheet.Name = ddlType.SelectedItem.Text;

                Query = "";
                Query = "select Name from dbo.SETTINGS where Id = 'TARGETTYPE'";
                // TARGETTYPE "1" builds one row per item, with ITEMID in C7; any other value
                // builds one row per brand, with BRANDID in C7. The import reads C7 back to tell
                // the two layouts apart.
                string val = objGen.ReturnScaler(strConn, Query);

                ds = new DataSet();
                Query = "";
                if (ddlType.SelectedValue.ToString() == "2")
                {
                    // For the selected customer and the quarter months, the derived table finds
                    // the latest Date per customer, item and month among rows with isDelete = '1',
                    // then joins back to get that row. Column positions used later: 0 CustomerId,
                    // 1 BrandId, 2 YEAR, 3 MONTH, 4 Quantity, 5 ItemId, 6 TargetType, 7 Date.
                    Query = "SELECT distinct CT.CustomerId, BrandId, [YEAR], CT.[MONTH], Quantity, CT.ItemId, TargetType, CUSTOMERTARGET.Date FROM CUSTOMERTARGET, (select customerid,ItemId,MONTH,MAX(date) as date from CUSTOMERTARGET where isDelete = '1' and customerid='" + SqlText(ddlCustomer.SelectedValue) + "'   and month in (" + Session["QuarteIntMonth"] + ") group by customerid,ItemId,MONTH) as CT where TargetType = '" + ddlType.SelectedValue + "'  and ct.CustomerId = CUSTOMERTARGET.CustomerId and ct.ItemId=CUSTOMERTARGET.ItemId and ct.Month = CUSTOMERTARGET.Month  and ct.date = CUSTOMERTARGET.Date and YEAR = '" + SqlText(txtYear.Text) + "'";
                }
                else
                {
                    // AOP does not filter by customer: it takes the latest active row per
                    // customer, item and month across all customers and adds each customer's
                    // district. Positions: 0 DISTRICTID, 1 CustomerId, 2 BrandId, 3 YEAR, 4 MONTH,
                    // 5 Quantity, 6 ItemId, 7 TargetType.
                    Query = "SELECT AreaLevelMaster.DISTRICTID, CUSTOMERTARGET.CustomerId, BrandId, [YEAR], CT.[MONTH], Quantity, CT.ItemId, TargetType FROM dbo.CUSTOMERTARGET, AREALEVELMASTER, PCUSTOMER, (select customerid,ItemId,MONTH,MAX(date) as date from CUSTOMERTARGET where isDelete = '1' group by customerid,ItemId,MONTH) as CT where ct.CustomerId = CUSTOMERTARGET.CustomerId and ct.ItemId=CUSTOMERTARGET.ItemId and ct.Month = CUSTOMERTARGET.Month  and ct.date = CUSTOMERTARGET.Date and PCustomer.AREAID = AreaLevelMaster .AREAID AND CUSTOMERTARGET.CustomerId = PCustomer.CustomerId AND TargetType = '" + ddlType.SelectedValue + "' and YEAR = '" + SqlText(txtYear.Text) + "' and IsDelete = '1'";
                }
                ds = objGen.ExecuteSQL(strConn, Query);
                DataTable dt1 = new DataTable();
                dt1 = ds.Tables[0];

                // The header block puts values in column C and labels in column D. The import
                // finds the PERIOD and TYPE rows by these labels and takes the year and type code
                // from the cell beside them, and takes the SNOP customer id from the row whose
                // neighbouring cells are empty.
                currentCell = "C2";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                oRange.Value2 = ddlCustomer.SelectedValue.ToString();
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "C3";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                oRange.Value2 = txtYear.Text;
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "D3";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                oRange.Value2 = "PERIOD";
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "E3";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                if (ddlType.SelectedValue.ToString() == "2")
                {
                    // For SNOP, E3 shows the quarter month names followed by Session["Year"]; for
                    // AOP it repeats the financial year.
                    oRange.Value2 = Session["QuarterMonth"] + " " + Session["Year"];
                }
                else
                {
                    oRange.Value2 = txtYear.Text;
                }
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "C4";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                // C4 holds the numeric type code ("2" or "3"). This is the value the import stores
                // as TargetType, while E4 shows the readable name.
                oRange.Value2 = ddlType.SelectedValue.ToString();
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "D4";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                oRange.Value2 = "TYPE";
                oRange.Font.Bold = true;
                oRange.Locked = true;

                currentCell = "E4";
                oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                oRange.Value2 = ddlType.SelectedItem.Text;
                oRange.Font.Bold = true;
                oRange.Locked = true;

                // 69 is the character code of 'E', so month columns start at E and move one letter
                // per PDate month. Twelve distinct months fill E through P, which is the range
                // that the row-formatting code colours and validates.
                int AsciCa = 69;
                int index = 6;
                int index1 = 7;
                string montSql = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate order by MonthOrder";
                // Month names go in row 6 and month numbers in row 7, one column per distinct
                // PDate month in MonthOrder. The column letter for a month therefore depends on
                // this ordering, and the data-filling loops rebuild the same mapping.
                dr1 = genObj.SearchRecord(strConn, montSql);
                while (dr1.Read())
                {
                    if (ddlType.SelectedItem.ToString() == "SNOP")
                    {
                        // Records the letter of each column whose name appears in the quarter
                        // names. If columns F, G and H match, strMonth becomes "F,G,H,", so
                        // letters sit at positions 0, 2 and 4.
                        if (Session["QuarterMonth"].ToString().Contains(dr1["MonthName"].ToString()))
                        {
                            strMonth = strMonth + (char)AsciCa + ",";
                            
                        }
                    }

                    currentCell = ((char)AsciCa).ToString() + index.ToString();
                    oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                    oRange.Value2 = dr1["MonthName"].ToString();
                    oRange.Font.Bold = true;
                    if (ddlType.SelectedValue.ToString() == "2")
                    {
                        oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                    }
                    oRange.Locked = true;
                    oRange.ColumnWidth = 15;

                    Month = ((char)AsciCa).ToString() + index1.ToString();
                    oRange = xlWorkSheet.get_Range(Month, Month);
                    oRange.Value2 = dr1["MONTH"].ToString();
                    oRange.Font.Bold = true;
                    oRange.Locked = true;
                    oRange.ColumnWidth = 15;
                    // Row 7 holds the month numbers and is hidden; the import reads it back as the
                    // month for each data column.
                    oRange.EntireRow.Hidden=true;
                    AsciCa = AsciCa + 1;
                }
                dr1.Close();

                // Item layout: id in C (hidden), name in D, and for AOP the district id in A
                // (hidden) and the district name in B.
                if (val.ToString() == "1")
                {
                    currentCell = "C7";
                    oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                    oRange.Value2 = "ITEMID";
                    oRange.Font.Bold = true;
                    oRange.Locked = true;

                    currentCell = "D6";
                    oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                    oRange.Value2 = "ITEM";
                    oRange.Font.Bold = true;
                    if (ddlType.SelectedValue.ToString() == "2")
                    {
                        oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                    }
                    oRange.Locked = true;
                    
                   
                    if (ddlType.SelectedValue.ToString() == "3")
                    {
                        currentCell = "A6";
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = "STATEID";
                        oRange.Font.Bold = true;
                        oRange.Locked = true;

                        currentCell = "B6";
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = "STATE";
                        oRange.Font.Bold = true;
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                        }
                        oRange.Locked = true;
                    }

                    Query = "";
                    if (ddlType.SelectedValue.ToString() == "2")
                    {
                        // SNOP rows are the items of divisions whose ParentIdList contains the
                        // login id. Empty DistrictId and District values are returned so the same
                        // row code can write columns A and B.
                        Query = "select distinct '' DistrictId, '' District, ItemId, Item, ITEMSEQUENCE from PItem where DIVISIONID in (select distinct DivisionId from CUSTOMERDIVISIONSALESMAN where ParentIdList like '%" + SqlText(strLoginId.ToString()) + "%') order by ITEMSEQUENCE";
                    }
                    else
                    {
                        // AOP forms every pair of a user district and a division item, which gives
                        // one row per district per item, ordered by district and then item
                        // sequence.
                        Query = "SELECT DISTINCT DistrictId,District, ItemId, Item, ITEMSEQUENCE FROM AREALEVELMASTER,AREAPARENTLIST, PItem,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID AND DIVISIONID in (select distinct DivisionId from CUSTOMERDIVISIONSALESMAN where ParentIdList like '%" + SqlText(strLoginId.ToString()) + "%')  order by District, ITEMSEQUENCE";
                    }
                    dr1 = genObj.SearchRecord(strConn, Query);
                    while (dr1.Read())
                    {
                        currentCell = "B" + intBrand++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["District"].ToString();
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            // SNOP hides the empty district column; AOP shows it, locked and wide,
                            // so each row's district is readable.
                            oRange.Columns.Hidden = true;
                        }
                        else
                        {
                            oRange.Locked = true;
                            oRange.ColumnWidth = 45;
                        }

                        strState = "A" + intDistrictId++;
                        oRange = xlWorkSheet.get_Range(strState, strState);
                        oRange.Value2 = dr1["DistrictId"].ToString();
                        // strStateId keeps this row's district id so that only targets of the same
                        // district are copied into the row below.
                        strStateId = dr1["DistrictId"].ToString();
                        oRange.Columns.Hidden = true;

                        currentCell = "D" + intItem++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["Item"].ToString();
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                        }
                        oRange.Locked = true;
                        oRange.ColumnWidth = 45;

                        currentCell = "C" + intItemId++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["ItemId"].ToString();
                        oRange.Columns.Hidden = true;

                        // BrandId here holds the row's ItemId; it is matched against the ItemId
                        // position of each target row.
                        BrandId = dr1["ItemId"].ToString();

                        LabelItem = "";
                        LabelItem = "select top 1 BRANDID from PItem where ItemId ='" + BrandId + "'";
                        // valbrand is the first BRANDID that PItem lists for this item and is
                        // matched against the target row's BrandId.
                        string valbrand = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], LabelItem);

                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            // SNOP greys and locks the whole E:P range, then reopens the three
                            // quarter columns, whose letters are at positions 0, 2 and 4 of
                            // strMonth. If fewer than three quarter columns were found, Substring
                            // throws and the catch reports the error.
                            HQ = "E" + intcurrentCell;
                            GenPar = "P" + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(HQ, GenPar);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                            oRange.Locked = true;

                            Month = strMonth.Substring(0, 1) + intcurrentCell;
                            strMonthName = strMonth.Substring(2, 1) + intcurrentCell;
                            Loc = strMonth.Substring(4, 1) + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(Month, Month);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            // Users can enter only decimals from 1 to 10000 in these cells; any
                            // other entry is rejected with a stop alert.
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;

                            oRange = xlWorkSheet.get_Range(strMonthName, strMonthName);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;


                            oRange = xlWorkSheet.get_Range(Loc, Loc);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;
                        }
                        else
                        {
                            // AOP leaves all twelve month columns E to P editable, with the same
                            // validation.
                            HQ = "E" + intcurrentCell;
                            GenPar = "P" + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(HQ, GenPar);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;
                        }
                        // intExcelRowAdd keeps the row being written before intDataRow moves to
                        // the next one, so every quantity for this item lands on its own row.
                        intExcelRowAdd = intDataRow++;
                        for (int count = 0; count < dt1.Rows.Count; count++)
                        {
                            if (ddlType.SelectedValue.ToString() == "2")
                            {
                                // A SNOP target row belongs here when its BrandId (position 1)
                                // equals the item's brand and its ItemId (position 5) equals the
                                // item.
                                if (valbrand.ToString() == dt1.Rows[count][1].ToString() && BrandId.ToString() == dt1.Rows[count][5].ToString())
                                {
                                    // The months are walked in the same MonthOrder as the header
                                    // loop, with asciC starting at 'E', so the letter reached when
                                    // the month matches is that month's column.
                                    int asciC = 69;
                                    string montSql1 = "select distinct MONTH, MonthOrder from dbo.PDate order by MonthOrder";
                                    dr2 = genObj.SearchRecord(strConn, montSql1);
                                    while (dr2.Read())
                                    {
                                        if (dt1.Rows[count][3].ToString() == dr2["MONTH"].ToString())
                                        {
                                            string Sub = "";
                                            // The Quantity is read again using the target row's
                                            // key and IsDelete = '1'. If several active rows
                                            // match, the value written is whatever ReturnScaler
                                            // returns for that query.
                                            Sub = "SELECT Quantity FROM dbo.CUSTOMERTARGET where CustomerId ='" + dt1.Rows[count][0].ToString() + "' and BrandId ='" + dt1.Rows[count][1].ToString() + "' and Month = '" + dt1.Rows[count][3].ToString() + "' and TargetType = '" + dt1.Rows[count][6].ToString() + "' and ItemId = '" + dt1.Rows[count][5].ToString() + "' and YEAR = '" + dt1.Rows[count][2].ToString() + "' and IsDelete = '1' ";
                                            string ItemSub = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Sub);
                                            currentCell = ((char)asciC).ToString() + intExcelRowAdd.ToString();
                                            rng1 = xlWorkSheet.get_Range(currentCell, currentCell);
                                            rng1.Value2 = ItemSub.ToString();
                                        }
                                        asciC = asciC + 1;
                                    }
                                    dr2.Close();
                                }
                            }
                            else
                            {
                                // An AOP target row matches on district (position 0), brand
                                // (position 2) and item (position 6).
                                if (strStateId.ToString() == dt1.Rows[count][0].ToString() && valbrand.ToString() == dt1.Rows[count][2].ToString() && BrandId.ToString() == dt1.Rows[count][6].ToString())
                                {
                                    int asciC = 69;
                                    string montSql1 = "select distinct MONTH, MonthOrder from dbo.PDate order by MonthOrder";
                                    dr2 = genObj.SearchRecord(strConn, montSql1);
                                    while (dr2.Read())
                                    {
                                        if (dt1.Rows[count][4].ToString() == dr2["MONTH"].ToString())
                                        {
                                            string Sub = "";
                                            Sub = "SELECT Quantity FROM dbo.CUSTOMERTARGET where CustomerId ='" + dt1.Rows[count][1].ToString() + "' and BrandId ='" + dt1.Rows[count][2].ToString() + "' and Month = '" + dt1.Rows[count][4].ToString() + "' and TargetType = '" + dt1.Rows[count][7].ToString() + "' and ItemId = '" + dt1.Rows[count][6].ToString() + "' and YEAR = '" + dt1.Rows[count][3].ToString() + "' and IsDelete = '1' ";
                                            string ItemSub = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Sub);
                                            currentCell = ((char)asciC).ToString() + intExcelRowAdd.ToString();
                                            rng1 = xlWorkSheet.get_Range(currentCell, currentCell);
                                            rng1.Value2 = ItemSub.ToString();
                                        }
                                        asciC = asciC + 1;
                                    }
                                    dr2.Close();
                                }
                            }
                        }
                        intcurrentCell++;
                    }
                    dr1.Close();
                }
                else
                {

                    // Brand layout: BRANDID goes in C7 and the brand name in D, and the rest
                    // matches the item layout.
                    currentCell = "C7";
                    oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                    oRange.Value2 = "BRANDID";
                    oRange.Font.Bold = true;
                    oRange.Locked = true;


                    currentCell = "D6";
                    oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                    oRange.Value2 = "BRAND";
                    if (ddlType.SelectedValue.ToString() == "2")
                    {
                        oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                    }
                    oRange.Font.Bold = true;
                    oRange.Locked = true;


                    if (ddlType.SelectedValue.ToString() == "3")
                    {
                        currentCell = "A6";
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = "STATEID";
                        oRange.Font.Bold = true;
                        oRange.Locked = true;

                        currentCell = "B6";
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = "STATE";
                        oRange.Font.Bold = true;
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                        }
                        oRange.Locked = true;
                    }

                    Query = "";
                    if (ddlType.SelectedValue.ToString() == "2")
                    {
                        // SNOP brand rows come from the brands of the user's divisions, again with
                        // empty district columns.
                        Query = "select distinct '' DistrictId, '' District, BRANDID, BRAND, BRANDSEQUENCE from PItem where DIVISIONID in (select distinct DivisionId from CUSTOMERDIVISIONSALESMAN where ParentIdList like '%" + SqlText(strLoginId.ToString()) + "%') order by BRANDSEQUENCE";
                    }
                    else
                    {
                        // Unlike the AOP item query, districts here are not taken from the user's
                        // area mapping but from areas whose AreaParentId contains the fixed
                        // pattern in the LIKE.
                        Query = "SELECT DISTINCT DistrictId,District, BRANDID, BRAND, BRANDSEQUENCE FROM AREALEVELMASTER,AREAPARENTLIST, PItem WHERE AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID AND AreaParentId LIKE '%000000000000001%' AND DIVISIONID in (select distinct DivisionId from CUSTOMERDIVISIONSALESMAN where ParentIdList like '%" + SqlText(strLoginId.ToString()) + "%')  order by District, BRANDSEQUENCE";
                    }
                    dr1 = genObj.SearchRecord(strConn, Query);
                    while (dr1.Read())
                    {
                        currentCell = "B" + intBrand++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["District"].ToString();
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            oRange.Columns.Hidden = true;
                        }
                        else
                        {
                            oRange.Locked = true;
                            oRange.ColumnWidth = 45;
                        }

                        strState = "A" + intDistrictId++;
                        oRange = xlWorkSheet.get_Range(strState, strState);
                        oRange.Value2 = dr1["DistrictId"].ToString();
                        strStateId = dr1["DistrictId"].ToString();
                        oRange.Columns.Hidden = true;

                        currentCell = "D" + intItem++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["BRAND"].ToString();
                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                        }
                        oRange.Locked = true;
                        oRange.ColumnWidth = 45;

                        currentCell = "C" + intItemId++;
                        oRange = xlWorkSheet.get_Range(currentCell, currentCell);
                        oRange.Value2 = dr1["BRANDID"].ToString();
                        oRange.Columns.Hidden = true;

                        // ItemId here holds the row's BRANDID.
                        ItemId = dr1["BRANDID"].ToString();

                        LabelItem = "";
                        LabelItem = "select top 1 ItemId from PItem where BRANDID ='" + ItemId + "'";
                        // valItem is the first ItemId that PItem lists for this brand; AOP
                        // matching compares it with each target row's ItemId.
                        string valItem = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], LabelItem);

                        if (ddlType.SelectedValue.ToString() == "2")
                        {
                            HQ = "E" + intcurrentCell;
                            GenPar = "P" + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(HQ, GenPar);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                            oRange.Borders.Color = ColorTranslator.ToOle(Color.Black);
                            oRange.Locked = true;

                            Month = strMonth.Substring(0, 1) + intcurrentCell;
                            strMonthName = strMonth.Substring(2, 1) + intcurrentCell;
                            Loc = strMonth.Substring(4, 1) + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(Month, Month);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;

                            oRange = xlWorkSheet.get_Range(strMonthName, strMonthName);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;


                            oRange = xlWorkSheet.get_Range(Loc, Loc);
                            oRange.Interior.Color = ColorTranslator.ToOle(Color.White);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;
                        }
                        else
                        {
                            HQ = "E" + intcurrentCell;
                            GenPar = "P" + intcurrentCell;
                            oRange = xlWorkSheet.get_Range(HQ, GenPar);
                            oRange.Validation.Add(Excel.XlDVType.xlValidateDecimal, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 10000);
                            oRange.Locked = false;
                        }
                        intExcelRowAdd = intDataRow++;
                        for (int count = 0; count < dt1.Rows.Count; count++)
                        {
                            if (ddlType.SelectedValue.ToString() == "2")
                            {
                                // In SNOP brand mode a target row matches on BrandId (position 1)
                                // alone, so every item of the brand writes into the same row and
                                // the last match per month is the value that remains.
                                if (ItemId.ToString() == dt1.Rows[count][1].ToString())
                                {
                                    int asciC = 69;
                                    string montSql1 = "select distinct MONTH, MonthOrder from dbo.PDate order by MonthOrder";
                                    dr2 = genObj.SearchRecord(strConn, montSql1);
                                    while (dr2.Read())
                                    {
                                        if (dt1.Rows[count][3].ToString() == dr2["MONTH"].ToString())
                                        {
                                            string Sub = "";
                                            Sub = "SELECT Quantity FROM dbo.CUSTOMERTARGET where CustomerId ='" + dt1.Rows[count][0].ToString() + "' and BrandId ='" + dt1.Rows[count][1].ToString() + "' and Month = '" + dt1.Rows[count][3].ToString() + "' and TargetType = '" + dt1.Rows[count][6].ToString() + "' and ItemId = '" + dt1.Rows[count][5].ToString() + "' and YEAR = '" + dt1.Rows[count][2].ToString() + "' and IsDelete='1' ";
                                            string ItemSub = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Sub);
                                            currentCell = ((char)asciC).ToString() + intExcelRowAdd.ToString();
                                            rng1 = xlWorkSheet.get_Range(currentCell, currentCell);
                                            rng1.Value2 = ItemSub.ToString();
                                        }
                                        asciC = asciC + 1;
                                    }
                                    dr2.Close();
                                }
                            }
                            else
                            {
                                // AOP brand mode matches district (position 0), brand (position 2)
                                // and the brand's first item (position 6).
                                if (strStateId.ToString() == dt1.Rows[count][0].ToString() && ItemId.ToString() == dt1.Rows[count][2].ToString() && valItem.ToString()==dt1.Rows[count][6].ToString())
                                {
                                    int asciC = 69;
                                    string montSql1 = "select distinct MONTH, MonthOrder from dbo.PDate order by MonthOrder";
                                    dr2 = genObj.SearchRecord(strConn, montSql1);
                                    while (dr2.Read())
                                    {
                                        if (dt1.Rows[count][4].ToString() == dr2["MONTH"].ToString())
                                        {
                                            string Sub = "";
                                            Sub = "SELECT Quantity FROM dbo.CUSTOMERTARGET where CustomerId ='" + dt1.Rows[count][1].ToString() + "' and BrandId ='" + dt1.Rows[count][2].ToString() + "' and Month = '" + dt1.Rows[count][4].ToString() + "' and TargetType = '" + dt1.Rows[count][7].ToString() + "' and ItemId = '" + dt1.Rows[count][6].ToString() + "' and YEAR = '" + dt1.Rows[count][3].ToString() + "' and IsDelete = '1' ";
                                            string ItemSub = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Sub);
                                            currentCell = ((char)asciC).ToString() + intExcelRowAdd.ToString();
                                            rng1 = xlWorkSheet.get_Range(currentCell, currentCell);
                                            rng1.Value2 = ItemSub.ToString();
                                        }
                                        asciC = asciC + 1;
                                    }
                                    dr2.Close();
                                }
                            }
                        }
                        intcurrentCell++;
                    }
                    dr1.Close();
                }

                // Locked flags only take effect once the sheet is protected. After this call, only
                // cells set Locked = false can be edited, and the password is the type text
                // ("SNOP" or "AOP").
                xlWorkSheet.Protect(ddlType.SelectedItem.Text, true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                // Reached only when every step above has run, so the success message and the
                // window opening depend on it.
                success = true;
            }
            catch (Exception)
            {
                // Any failure while building, including a Substring or interop error, leaves this
                // message, and no window is opened.
                lblCreateMessage.Text = "Error While Creating Excel File.";
                lblCreateMessage.ForeColor = Color.Red;
                success = false;
            }
            finally
            {
                // Runs on both success and failure: the workbook is saved with whatever was
                // written, under the cleaned name in the AopNSnopExcel folder, and the Excel
                // process is told to quit.
                strFileName = re.Replace(strFileName, " ");
                xlWorkBook.Close(true, (Server.MapPath(subPath + "\\" + strFileName)), Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();

                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
            strFileName = re.Replace(strFileName, " ");
            if (success == true)
            {
                lblCreateMessage.Text = "Excel Sheet created Succesfully.";
                lblCreateMessage.ForeColor = Color.Green;

                string strFilepath = subPath + "/" + strFileName;
                // Opens the saved file by its relative URL in a new browser window after the page
                // loads.
                ClientScript.RegisterStartupScript(this.GetType(), "newWindow", String.Format("<script>window.open('{0}');</script>", strFilepath));

            }

        }
        else
        {
            lblCreateMessage.ForeColor = Color.Red;
            lblCreateMessage.Text = "Please select Type Properly.";
        }
    }

    /// <summary>
    /// Accepts only files ending in .xls or .xlsx, in any letter case. It stores the upload in the
    /// AopNSnopExcel folder under its own name, replacing any file already there, and then runs the
    /// import on that copy.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        if (lstImportMessage.Items.Count > 0)
        {
            lstImportMessage.Items.Clear();
        }
        lstImportMessage.Visible = false;
        // Path.GetFileName drops any client-side folder part. An empty name gives an empty
        // extension, so it falls into the else branch.
        string strFileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string strExt = Path.GetExtension(strFileName).ToLowerInvariant();
        if (strFileName.ToString() != "" && (strExt == ".xls" || strExt == ".xlsx"))
        {
            string path = Server.MapPath(subPath + "\\" + strFileName);
            theFI = new System.IO.FileInfo(path);
            if (theFI.Exists)
            {
                theFI.Delete();
            }
            FileUpload1.PostedFile.SaveAs(path);
            insertDistributorTarget(path);
        }
        else
        {
            lblMessage.Text = "Please Select Excel File.";
            lblMessage.ForeColor = Color.Red;
        }
    }

    System.IO.FileInfo theFI;

    /// <summary>
    /// Reads a sheet built by btnCreateExcel_click and rebuilds it as dt3, with a header row, a
    /// month-number row and data rows. It then writes each non-empty quantity cell into
    /// CUSTOMERTARGET. A changed quantity is updated in place if the active row is dated today;
    /// otherwise the old row is retired (IsDelete = '0') and a new row is inserted.
    /// </summary>
    public void insertDistributorTarget(string filename)
    {
        string strCustomerId = "";
        string strBrandId = "";
        string strYear = "";
        string strMonth = "";
        string strRec = "0";
        string strQuery = "";
        string strItemId = "";
        string strDistrictId = "";
        string strBrands = "";
        string strCalendarYear = "";
        int intMonthLength = 0;
        string strType = "";
        string sheetname = string.Empty;
        DataTable dt = null;
        DataTable dt3 = new DataTable();
        // HDR=NO makes the provider return the header rows as data instead of column names, and
        // IMEX=1 asks it to read mixed-type columns as text, which the string comparisons below
        // depend on.
        string strExcelPath = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", filename, "Excel 8.0;HDR=NO;IMEX=1");

        OleDbConnection cn = new OleDbConnection(strExcelPath);
        try
        {
            cn.Open();
            dt = cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // The loop keeps only the last table name listed: a name containing "AOP$" selects AOP
            // parsing, and any other name selects SNOP.
            foreach (DataRow drSchema in dt.Rows)
    {
        sheetname = drSchema["TABLE_NAME"].ToString();
        if (sheetname.Contains("AOP$"))
        {
            sheetname = "AOP";
        }
        else
        {
            sheetname = "SNOP";
        }
    }
        
        // Reads the whole chosen sheet row by row; fields are addressed by position, since HDR=NO
        // gives no usable column names.
        OleDbCommand ocmd = new OleDbCommand("Select * from [" + sheetname + "$]", cn);
            OleDbDataReader dr = ocmd.ExecuteReader();

                if (dr.HasRows == true)
                {
                    while (dr.Read())
                    {
                        // Field 1 holds the labels ITEM, BRAND, PERIOD and TYPE in the SNOP
                        // layout. strBrands is set from the current row before the branches run,
                        // so the header row itself is recognised as a header.
                        string strPEriod = dr.GetValue(1).ToString();
                        if (strPEriod.ToString() == "ITEM")
                        {
                            strBrands = "ITEM";
                        }
                        if (strPEriod.ToString() == "BRAND")
                        {
                            strBrands = "BRAND";
                        }
                        if (sheetname == "SNOP")
                        {

                            // A row with only field 0 filled is taken as the customer id, which is
                            // padded with leading zeros to 15 characters to match stored ids.
                            if (dr.GetValue(0).ToString() != "" && dr.GetValue(1).ToString() == "" && dr.GetValue(2).ToString() == "")
                            {
                                strCustomerId = SqlText(dr.GetValue(0).ToString());
                                strCustomerId = strCustomerId.PadLeft(15, '0');
                            }
                            else if (strPEriod.ToString() != "" && strPEriod.ToString().Contains("PERIOD"))
                            {
                                strYear = SqlText(dr.GetValue(0).ToString());
                            }
                            else if (strPEriod.ToString() != "" && strPEriod.ToString().Contains("TYPE"))
                            {
                                strType = SqlText(dr.GetValue(0).ToString());
                            }
                            else if (strPEriod.ToString() != "" && strPEriod.ToString().Contains(strBrands))
                            {
                                for (int rows = 0; rows < dr.FieldCount; rows++)
                                {
                                    DataColumn dc = new DataColumn(dr.GetValue(rows).ToString(), typeof(string));
                                    dt3.Columns.Add(dc);
                                }
                            }
                            else if (strPEriod.ToString() == "" && dr.GetValue(0).ToString().Contains(strBrands + "ID"))
                            {
                                DataRow drowm = dt3.NewRow();
                                for (int cols = 0; cols < dr.FieldCount; cols++)
                                {
                                    drowm[cols] = dr.GetValue(cols).ToString();
                                }
                                dt3.Rows.Add(drowm);
                            }
                            else
                                if (dr.GetValue(0).ToString() != "" && !dr.GetValue(1).ToString().Contains(strBrands))
                            {
                                DataRow dr1 = dt3.NewRow();
                                for (int cols = 0; cols < dr.FieldCount; cols++)
                                {
                                    dr1[cols] = dr.GetValue(cols).ToString();
                                }
                                dt3.Rows.Add(dr1);
                            }
                        }
                        else
                        {
                            // The AOP layout is read two fields to the right: the values are in
                            // field 2 and the labels in field 3, matching the generated columns A
                            // (state id), B (state), C (id) and D (name).
                            if (dr.GetValue(2).ToString() != "" && dr.GetValue(3).ToString() == "PERIOD")
                            {
                                strYear = SqlText(dr.GetValue(2).ToString());
                            }

                            else if (dr.GetValue(2).ToString() != "" && dr.GetValue(3).ToString() == "TYPE")
                            {
                                strType = SqlText(dr.GetValue(2).ToString());
                            }

                            else if (dr.GetValue(2).ToString() == "" && dr.GetValue(3).ToString() != "" && dr.GetValue(3).ToString().Contains(strBrands))
                            {
                                for (int rows = 0; rows < dr.FieldCount; rows++)
                                {
                                    DataColumn dc = new DataColumn(dr.GetValue(rows).ToString(), typeof(string));
                                    dt3.Columns.Add(dc);
                                }
                            }
                            else if (dr.GetValue(3).ToString() == "" && dr.GetValue(2).ToString().Contains(strBrands + "ID"))
                            {
                                DataRow drowm = dt3.NewRow();
                                for (int cols = 0; cols < dr.FieldCount; cols++)
                                {
                                    drowm[cols] = dr.GetValue(cols).ToString();
                                }
                                dt3.Rows.Add(drowm);
                            }
                            else
                                if (dr.GetValue(0).ToString() != "" && dr.GetValue(1).ToString() != "" && dr.GetValue(2).ToString() != "" && dr.GetValue(3).ToString() != "")
                                {
                                    DataRow drrRec = dt3.NewRow();
                                    for (int cols = 0; cols < dr.FieldCount; cols++)
                                    {
                                        drrRec[cols] = dr.GetValue(cols).ToString();
                                    }
                                    dt3.Rows.Add(drrRec);
                                }
                        }
                    }
                }
                dr.Close();

                #region tables


                {
                    #region rows
                    // dt3 row 0 is the month-number row and rows from 1 onward are data. In SNOP,
                    // columns 0 and 1 hold the id and name, so quantities start at column 2.
                    if (sheetname == "SNOP")
                    {
                        for (int rows = 1; rows < dt3.Rows.Count; rows++)
                        {
                            for (int cols = 2; cols < dt3.Columns.Count; cols++)
                            {
                                if (dt3.Rows[rows][cols].ToString() != "")
                                {
                                    if (dt3.Rows[0][0].ToString() == "ITEMID")
                                    {
                                        // An ITEMID sheet gives the item, and its brand is found
                                        // through PItem. A BRANDID sheet gives the brand, and the
                                        // first ItemId listed for it is used. Both ids are padded
                                        // to 15 characters first.
                                        strItemId = SqlText(dt3.Rows[rows][0].ToString().PadLeft(15, '0'));

                                        strQuery = "select top 1 BRANDID from PItem where ItemId ='" + strItemId + "'";
                                        strBrandId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }
                                    if (dt3.Rows[0][0].ToString() == "BRANDID")
                                    {
                                        strBrandId = SqlText(dt3.Rows[rows][0].ToString().PadLeft(15, '0'));

                                        strQuery = "select top 1 ItemId from PItem where BRANDID ='" + strBrandId + "'";
                                        strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }
                                    // The month for this cell comes from the same column of the
                                    // month-number row.
                                    strMonth = SqlText(dt3.Rows[0][cols].ToString());

                                    // Maps the financial year from the PERIOD row and the month to
                                    // a calendar year, falling back to the current year when PDate
                                    // has no match.
                                    strQuery = "select distinct Year from PDate where FYear = '" + strYear + "' and Month = '" + strMonth + "'";
                                    strCalendarYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    if (strCalendarYear.ToString() == "")
                                    {
                                        strCalendarYear = DateTime.Now.Year.ToString();
                                    }

                                    // Counts active rows for this customer, item, brand, year,
                                    // month and type; an empty result skips the cell entirely.
                                    strQuery = "select count(*) from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "' ";
                                    strQuery = strQuery + " and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "' ";
                                    strQuery = strQuery + " and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                    strRec = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    if (strRec != "")
                                    {
                                        // Month is padded but day is not, so day 7 of month 3
                                        // gives "<year>-03-7"; this is the Date stored by SNOP
                                        // inserts.
                                        string Date = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day;
                                        if (int.Parse(strRec) > 0)
                                        {
                                            strQuery = "";
                                            strQuery = "select Quantity from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "'  and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "'  and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                            string strQuan = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                            strQuery = "";
                                            strQuery = "select convert(varchar(10),Date,105) from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "'  and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "'  and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                            string strCurDate = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                            // Built as dd-MM-yyyy to compare with SQL style 105
                                            // (dd-mm-yyyy) from the query above. A match means the
                                            // active row was written today.
                                            string Dat = System.DateTime.Now.Day.ToString().PadLeft(2, '0') + "-" + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + System.DateTime.Now.Year;
                                            // An unchanged quantity leaves the table alone, so
                                            // re-importing an unedited sheet writes nothing.
                                            if (strQuan.ToString() != dt3.Rows[rows][cols].ToString())
                                            {
                                                // A row written today is overwritten in place. An
                                                // older row is kept with IsDelete = '0' and a new
                                                // active row is inserted, so the export's MAX(date)
                                                // over active rows picks up the new value.
                                                if (strCurDate.ToString() == Dat.ToString())
                                                {
                                                    strQuery = "update dbo.CUSTOMERTARGET set Quantity = '" + SqlText(dt3.Rows[rows][cols].ToString()) + "' where CustomerId ='" + strCustomerId + "' and BrandId ='" + strBrandId + "' and YEAR='" + strYear + "' and MONTH ='" + strMonth + "' and ItemId ='" + strItemId + "' and TargetType ='" + strType + "' and IsDelete = '1'";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                                else
                                                {
                                                    strQuery = "update dbo.CUSTOMERTARGET set IsDelete = '0' where CustomerId ='" + strCustomerId + "' and BrandId ='" + strBrandId + "' and YEAR='" + strYear + "' and MONTH ='" + strMonth + "' and ItemId ='" + strItemId + "' and TargetType ='" + strType + "' and IsDelete = '1'";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                                    // The VALUES list depends on the table's column
                                                    // order: CustomerId, BrandId, Year, Month, Quantity,
                                                    // Date, ItemId, TargetType, IsDelete.
                                                    strQuery = "insert into dbo.CUSTOMERTARGET values('" + strCustomerId + "','" + strBrandId + "','" + strYear + "','" + strMonth + "','" + SqlText(dt3.Rows[rows][cols].ToString()) + "','" + Date.ToString() + "','" + strItemId + "','" + strType + "','1')";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            strQuery = "insert into dbo.CUSTOMERTARGET values('" + strCustomerId + "','" + strBrandId + "','" + strYear + "','" + strMonth + "','" + SqlText(dt3.Rows[rows][cols].ToString()) + "','" + Date.ToString() + "','" + strItemId + "','" + strType + "','1')";
                                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In AOP, columns 0 to 3 are state id, state, id and name, so quantities
                        // start at column 4 and the id is read from column 2.
                        for (int rows = 1; rows < dt3.Rows.Count; rows++)
                        {
                            for (int cols = 4; cols < dt3.Columns.Count; cols++)
                            {
                                if (dt3.Rows[rows][cols].ToString() != "")
                                {
                                    if (dt3.Rows[0][2].ToString() == "ITEMID")
                                    {
                                        strItemId = SqlText(dt3.Rows[rows][2].ToString().PadLeft(15, '0'));

                                        strQuery = "select top 1 BRANDID from PItem where ItemId ='" + strItemId + "'";
                                        strBrandId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }
                                    if (dt3.Rows[0][2].ToString() == "BRANDID")
                                    {
                                        strBrandId = SqlText(dt3.Rows[rows][2].ToString().PadLeft(15, '0'));

                                        strQuery = "select top 1 ItemId from PItem where BRANDID ='" + strBrandId + "'";
                                        strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }

                                    // The district in column 0 is mapped to the first
                                    // non-transferred customer of that district by Party, which
                                    // mirrors the single customer that
                                    // ddlState_SelectedIndexChanged binds. A blank district keeps
                                    // the customer from the previous row.
                                    if (dt3.Rows[rows][0].ToString() != "")
                                    {
                                        strDistrictId = SqlText(dt3.Rows[rows][0].ToString().PadLeft(15, '0'));
                                        strQuery = "select TOP 1 CustomerId from PCustomer where [Transfer] = 0 and AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + strDistrictId.ToString() + "%') order by Party";
                                        strCustomerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }
                                    strMonth = SqlText(dt3.Rows[0][cols].ToString());

                                    strQuery = "select distinct Year from PDate where FYear = '" + strYear + "' and Month = '" + strMonth + "'";
                                    strCalendarYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    if (strCalendarYear.ToString() == "")
                                    {
                                        strCalendarYear = DateTime.Now.Year.ToString();
                                    }
                                    intMonthLength = System.DateTime.DaysInMonth(Convert.ToInt32(strCalendarYear), Convert.ToInt32(strMonth.ToString()));

                                    strQuery = "select count(*) from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "' ";
                                    strQuery = strQuery + " and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "' ";
                                    strQuery = strQuery + " and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                    strRec = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    if (strRec != "")
                                    {
                                        if (int.Parse(strRec) > 0)
                                        {
                                            strQuery = "";
                                            strQuery = "select Quantity from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "'  and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "'  and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                            string strQuan = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                            strQuery = "";
                                            strQuery = "select convert(varchar(10),Date,105) from dbo.CUSTOMERTARGET where CustomerId='" + strCustomerId + "' and ItemId = '" + strItemId.ToString() + "'  and BrandId='" + strBrandId.ToString() + "' and Year ='" + strYear.ToString() + "' and Month = '" + strMonth.ToString() + "'  and TargetType='" + strType.ToString() + "' and ISDelete = '1'";
                                            string strCurDate = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                            string Dat = System.DateTime.Now.Day.ToString().PadLeft(2, '0') + "-" + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + System.DateTime.Now.Year;
                                            if (strQuan.ToString() != dt3.Rows[rows][cols].ToString())
                                            {
                                                if (strCurDate.ToString() == Dat.ToString())
                                                {
                                                    strQuery = "update dbo.CUSTOMERTARGET set Quantity = '" + SqlText(dt3.Rows[rows][cols].ToString()) + "' where CustomerId ='" + strCustomerId + "' and BrandId ='" + strBrandId + "' and YEAR='" + strYear + "' and MONTH ='" + strMonth + "' and ItemId ='" + strItemId + "' and TargetType ='" + strType + "' and IsDelete = '1'";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                                else
                                                {
                                                    strQuery = "update dbo.CUSTOMERTARGET set IsDelete = '0' where CustomerId ='" + strCustomerId + "' and BrandId ='" + strBrandId + "' and YEAR='" + strYear + "' and MONTH ='" + strMonth + "' and ItemId ='" + strItemId + "' and TargetType ='" + strType + "' and IsDelete = '1'";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                                    // AOP inserts stamp the current time as invariant
                                                    // yyyyMMdd HH:mm:ss, unlike the date-only stamp that
                                                    // SNOP inserts use.
                                                    strQuery = "insert into dbo.CUSTOMERTARGET values('" + strCustomerId + "','" + strBrandId + "','" + strYear + "','" + strMonth + "','" + SqlText(dt3.Rows[rows][cols].ToString()) + "','" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','" + strItemId + "','" + strType + "','1')";
                                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            strQuery = "insert into dbo.CUSTOMERTARGET values('" + strCustomerId + "','" + strBrandId + "','" + strYear + "','" + strMonth + "','" + SqlText(dt3.Rows[rows][cols].ToString()) + "','" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','" + strItemId + "','" + strType + "','1')";
                                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // Set once both passes finish, even if no cell needed a change.
                    lblMessage.Text = "File imported successfully.";
                    lblMessage.ForeColor = Color.Green;
                }
                #endregion
                #endregion
        }
        catch (Exception ex)
        {
            // Any failure stops the rest of the import and is logged. Rows already written stay
            // written, since each statement runs on its own.
            exp.WriteToLog("AopNSnop.aspx page, import excel function", ex.Message);
            lblMessage.Text = "Error while importing file.";
        }
        finally
        {
            // Closes the Excel OLE DB connection on both success and failure, so the uploaded file
            // is not left open by this import.
            cn.Close();
        }        
    }

}
