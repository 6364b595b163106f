/*
 * Builds an Excel workbook through Excel COM automation for one distributor and date range, and
 * sends it to the browser as a download; it can also read such a workbook back into the database.
 * Page_Load fills the distributor list and default dates on first load. On every request it also
 * reads the visible column headings and their design ids into strHeading, strDynIds and
 * finalCount, which btnCreateExcel_Click needs. The click handler writes item names down column A
 * and adds one column per design id found. It moves the shared columnNo cursor and records some
 * positions in the Col* fields so that later formula columns can refer to them, then protects,
 * saves and streams the sheet. ImportExcel walks every worksheet of a file and passes order
 * headers and non-zero cell values to stored procedures, logging failed cells to importorderlog.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Web.SessionState;
using System.Diagnostics;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

public partial class ManualStockSalesExcel : System.Web.UI.Page
{
    Order order = new Order();
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Visible design descriptions in read order, used as the row-3 headings; a nineteenth visible
    /// row would overflow this array and end Page_Load through its catch.
    /// </summary>
    public string[] strHeading = new string[18];
    /// <summary>
    /// Item ids from the item query, written from index 1 so that strIds[loop] with loop starting
    /// at 1 lines up with sheet row loop + 3.
    /// </summary>
    public string[] strIds = new string[150];
    /// <summary>
    /// Design Id of each visible heading, at the same index as strHeading; the click handler
    /// matches these against "2" to "18" to decide which columns to add.
    /// </summary>
    public string[] strDynIds = new string[150];
    /// <summary>
    /// Visible flag of every design row with id &gt; 1, hidden ones included, so its indexes do not
    /// match strHeading once a row is hidden.
    /// </summary>
    public string[] strDynVisible = new string[150];
    string strConn, strLoginId;
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataReader rdr1;
    OdbcConnection con;
    string sConnectionString;
    private string strCmd = "";
    /// <summary>
    /// Character code of the current sheet column; 65 is 'A', the item-name column. Each added
    /// column increments it. Addresses are built with (Char)columnNo, so they are single letters
    /// and cover only A to Z.
    /// </summary>
    int columnNo = 65;
    /// <summary>
    /// Cell references built for each formula row; a column that was never added is written as "0"
    /// so the formula still parses.
    /// </summary>
    string firstCell = "";
    string secondCell = "";
    string thirdCell = "";

    /// <summary>
    /// Runs before any click handler in the same request. It opens the connection it uses, and the
    /// finally block closes it again. On every request it loads the heading arrays, because they
    /// are instance fields and start empty on each postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A submit button that is disabled in script is no longer posted. So the handler first
            // disables the button and then calls the postback reference itself, which still raises
            // the server Click event and keeps the button from posting twice.
            btnCreateExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnCreateExcel, "").ToString());
            btnImport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnImport, "").ToString());
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            lblMsg.Text = "";
            // The login id may be null; the query below turns null into an empty string and
            // doubles single quotes, so the value stays inside its string literal.
            strLoginId = (string)Session["LoginId"];
            con = new OdbcConnection(strConn.Trim());
            con.Open();
            string strAreaID = (string)Session["UserAreaID"];
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = "Select " + cmGen.getLabelName("DISTRIBUTOR");
                // Lists distributors whose AREAID belongs to an area whose AreaParentId contains,
                // as a substring, any area id mapped to this user. The LIKE '%' + id + '%' test
                // matches anywhere in the parent list.
                ddlStockSales.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as "
                                                             + "usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid  ORDER BY NAME");
                ddlStockSales.DataTextField = "Name";
                ddlStockSales.DataValueField = "Id";
                ddlStockSales.DataBind();
                // The placeholder sits at index 0, and btnCreateExcel_Click treats SelectedIndex 0
                // as "no distributor chosen".
                ddlStockSales.Items.Insert(0, "--Select--");

                // The default from-date is the first day of the previous month; when run in March,
                // for example, it becomes the first of February.
                DateTime strtDte;
                if (DateTime.Now.Month == 1)
                {
                    strtDte = new DateTime(DateTime.Now.Year, 12, 1);
                }
                else
                {
                    strtDte = new DateTime(DateTime.Now.Year, DateTime.Now.Month - 1, 1);
                }
                strtDte=strtDte.AddDays(-(strtDte.Day-1));
                // Written as dd-MMM-yyyy, so the default text is 11 characters long and takes the
                // two-digit-day branch of the check in btnCreateExcel_Click.
                txtFromDate.Text = strtDte.ToString("dd-MMM-yyyy");

                DateTime endDte;
                if (DateTime.Now.Month == 1)
                {
                    endDte = new DateTime(DateTime.Now.Year, 12, 1);
                }
                else
                {
                    endDte = new DateTime(DateTime.Now.Year, DateTime.Now.Month - 1, 1);
                }
                // Adding a month and then subtracting the new day number lands on the last day of
                // the starting month. For example, the first of February plus one month is the
                // first of March, and minus one day that gives 28 or 29 February, with no
                // month-length table.
                endDte = endDte.AddMonths(1);
                endDte = endDte.AddDays(-endDte.Day);
                txtToDate.Text = endDte.ToString("dd-MMM-yyyy");
            }

            // Runs on postbacks too: btnCreateExcel_Click reads strHeading, strDynIds and
            // finalCount, and nothing else fills them. Only rows whose Visible parses as true are
            // kept, and both i and finalCount count them.
            strQuery = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";
            cmd = new OdbcCommand(strQuery, con);
            rdr = cmd.ExecuteReader();
            int i = 0;
            finalCount = 0;
            while (rdr.Read())
            {
                // bool.Parse accepts only "True" or "False" in any letter case. Any other Visible
                // text throws, the catch below logs it, and the arrays stay filled only up to that
                // row.
                bool loc = bool.Parse(rdr["Visible"].ToString());
                if (loc == true)
                {
                    strHeading[i] = rdr["Description"].ToString();
                    strDynIds[i] = rdr["Id"].ToString();
                    i++;
                    finalCount++;
                }
            }
            cmd.Dispose();
            rdr.Close();

            strQuery = "";
            // A second pass over the same rows that keeps every Visible value, hidden rows
            // included, in the order the database returns them.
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
            // Failures are only logged; the page still renders, with whatever the arrays held at
            // the moment of failure.
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open) { con.Close(); }
        }
    }

    /// <summary>
    /// Builds the workbook, in order: validate input, start Excel, write the header rows, write the
    /// items, then add the design columns in fixed id order 2 to 18. Each block advances columnNo,
    /// so column letters depend on which ids are visible. The inner finally always saves the
    /// workbook. The file is streamed only when the build completes.
    /// </summary>
    protected void btnCreateExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // Reopens the connection that Page_Load closed in its finally block earlier in this
            // request.
            con.Open();
            if (ddlStockSales.SelectedIndex != 0)
            {
                bool loc=true;
                bool loc1=true;
                // The text length picks the format passed to ValidateDate: 11 characters means a
                // two-digit day, as in "05-Feb-" plus a four-digit year, and any other length is
                // tried with a one-digit day, as in "5-Feb-" plus a year.
                if (txtFromDate.Text.Length == 11)
                {
                    loc = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    loc = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                }
                if (txtToDate.Text.Length == 11)
                {
                    loc1 = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    loc1 = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                }
                if (loc == true && loc1 != false)
                {
                    // Each click starts a separate Excel instance on the server. With
                    // SheetsInNewWorkbook set to 1, the new workbook holds one sheet.
                    Excel.Application xlApp = new Excel.ApplicationClass();
                    xlApp.SheetsInNewWorkbook = 1;
                    Excel.Workbook xlWB = xlApp.Workbooks.Add(Missing.Value);
                    Excel.Worksheet xlSheet = null;
                    Excel.Range rng = null;
                    string strOrderNo = ddlStockSales.SelectedItem.Text.ToString();
                    // The name is the distributor text, a space, the from-date text and ".xls",
                    // with every space then turned into an underscore, so a two-word distributor
                    // name becomes Word_Word_ followed by the date text.
                    string _fileName = ddlStockSales.SelectedItem.Text.ToString() + " " + txtFromDate.Text + ".xls";
                    _fileName = _fileName.Replace(' ', '_');
                    string path = Server.MapPath("ManualExcelSheet\\" + _fileName);
                    try
                    {
                        string strDirectory = "";
                        // Deletes every file already in ManualExcelSheet before this workbook is
                        // saved there by the finally block below.
                        DirectoryInfo dinfo = new DirectoryInfo(Server.MapPath("ManualExcelSheet\\"));
                        foreach (FileInfo file in dinfo.GetFiles("*.*"))
                        {
                            strDirectory = dinfo.ToString() + file.Name;
                            File.Delete(strDirectory);
                        }
                        // xlSheet was set to null just above, so the else branch runs and takes
                        // the workbook's one active sheet.
                        if (xlSheet != null)
                        {
                            xlSheet = (Excel.Worksheet)xlWB.Worksheets.Add(Missing.Value, xlSheet, Missing.Value, Missing.Value);
                        }
                        else
                        {
                            xlSheet = (Excel.Worksheet)xlWB.ActiveSheet;                            
                        }

                        // Row 1 carries the distributor text in A1 and the from and to dates in B1
                        // and C1; row 3 carries the headings. Locked has no effect until
                        // xlSheet.Protect runs at the end.
                        xlSheet.Name = "Manual Stock And Sales";
                        rng = xlSheet.get_Range("A1", "A1");
                        rng.Merge(true);
                        rng.Font.Bold = true;
                        rng.Value2 = strOrderNo+" -- For The Month: ";
                        rng.WrapText = true;
                        // The end address is column A with a row number equal to the sheet's
                        // column count, so this locks column A from row 1 down to that row.
                        rng = xlSheet.get_Range("A1", "A" + xlSheet.Columns.Count);
                        rng.Locked = true;

                        rng = xlSheet.get_Range("B1", "B1");
                        rng.EntireColumn.Locked = true;
                        rng.Font.Bold = true;
                        rng.Value2 = txtFromDate.Text;

                        rng = xlSheet.get_Range("C1", "C1");
                        rng.Font.Bold = true;
                        rng.Locked = true;
                        rng.Value2 = txtToDate.Text;

                        rng = xlSheet.get_Range("A3", "A3");
                        rng.Locked = true;
                        rng.Font.Bold = true;
                        rng.Value2 = "Items";

                        // Headings start at B3, because colNo 66 is 'B', and run one column per
                        // visible design row; with finalCount 5 they fill B3 to F3.
                        int j = 3;
                        string strHorz = ""; 
                        int colNo = 66;
                        int i;
                        for (i = 0; i < finalCount; i++)
                        {
                            strHorz = ((Char)colNo).ToString() + j.ToString();                            
                            rng = xlSheet.get_Range(strHorz, strHorz);
                            rng.Locked = true;
                            rng.Font.Bold = true;
                            rng.WrapText = true;
                            rng.Value2 = strHeading[i].ToString();
                            colNo++;
                        }                        
                        // Builds the item query from the design row with id 1. For Source S,
                        // BoundData X and DisplayData Y, the query is "select Distinct S.X As
                        // Id,S.Y from S where S.DistributorId = ? And S.InsertDate between ? AND ?
                        // order by S.Name". The reader below reads the column "Name", so Y has to
                        // come back under that name.
                        strCmd = "select Distinct ";
                         
                        strQuery = "select DisplayData,BoundData,Source from ManualStockAndSalesDesign where id = 1";
                        cmd = new OdbcCommand(strQuery, con);
                        rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            strCmd += rdr["Source"].ToString() + "." + rdr["BoundData"].ToString() + " As Id,";
                            strCmd += rdr["Source"].ToString() + "." + rdr["DisplayData"].ToString();
                            strCmd += " from " + rdr["Source"].ToString() + " where ";
                            strCmd += rdr["Source"].ToString() + ".DistributorId = ? And ";
                            strCmd += rdr["Source"].ToString() + ".InsertDate between ? AND ? order by ";
                            strCmd += rdr["Source"].ToString() + ".Name";
                        }
                        rdr.Close();

                        
                        j = 4;
                        cmd = new OdbcCommand(strCmd, con);
                        // ODBC binds ? markers by position, not by name, so these three calls must
                        // stay in the same order as the markers in strCmd; the dates go in as the
                        // raw text-box strings.
                        cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                        cmd.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                        rdr = cmd.ExecuteReader();
                        int count = 1;
                        while (rdr.Read())
                        {
                            // columnNo is still 65 here, so item names go into A4 downward, and
                            // width 40 widens column A.
                            strHorz = ((Char)columnNo).ToString() + j.ToString();
                            rng = xlSheet.get_Range(strHorz, strHorz);
                            rng.Locked = true;
                            rng.ColumnWidth = 40;
                            rng.Value2 = rdr["Name"].ToString();
                            // strIds is filled from index 1, so count ends one above the number of
                            // items. Later loops use "loop < count" or "k < count - 1" to visit
                            // each item once. With more than 149 items, index 150 throws. The
                            // inner catch then ends the build; the workbook is still saved from the
                            // finally block, but not sent.
                            strIds[count] = rdr["Id"].ToString();                            
                            count++;
                            j++;
                        }
                        rdr.Close();
                        
                        // Design id "2" adds the next column after the current cursor. At this
                        // point rng still refers to the last item-name cell written above.
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("2"))
                            {
                                rng.Locked = false;
                                rng.Locked = strDynVisible[2].ToString();
                                insert = true;
                                columnNo++;                             
                            }
                        }
                        // One opening-stock cell per item, in the same row as the item. The lookup
                        // filters by item and distributor only, with no date, and an item with no
                        // row gets 0.
                        if (insert == true)
                        {
                            j = 4;
                            loop = 1;
                            while (loop < count)
                            {
                                strQuery = "select OpeningStock from ManualStockAndSales where ItemId=? AND DistributorId=?";


                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@ItemId", strIds[loop].ToString());
                                cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                                rdr = cmd.ExecuteReader();

                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                rng.Locked = false;
                                if (rdr.Read())
                                {
                                    rng.Value2 = rdr["OpeningStock"].ToString();  
                                }
                                else
                                {
                                    rng.Value2 = 0;
                                }
                                // Whole-number validation between int.MinValue and int.MaxValue
                                // rejects decimals and text in the cell with a stop alert, while
                                // any integer is accepted.
                                rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                    Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                rng.Validation.ErrorTitle = "Numeric Validation";
                                rng.Validation.ErrorMessage = "Enter Numeric Values";
                                rng.Validation.ShowError = true;
                                rdr.Close();
                                j++;
                                loop++;
                            }
                        }


                        // insert is cleared before each group, so it tells only whether this
                        // group's id was found.
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("3"))
                            {
                                rng.Locked = true;
                                insert = true;
                                columnNo++;
                            }
                        }
                        if (insert == true)
                        {
                            j = 4;
                            loop = 1;
                            while (loop < count)
                            {
                                // SUM always returns exactly one row, even with no matching
                                // purchases. That is why j can advance inside the read loop and
                                // stay in step with the items. With no purchases the value is
                                // NULL, and the cell gets an empty string.
                                strQuery = "select SUM(PurchaseQuantity) as sum from PURCHASES where ItemId=? AND VoucherDate BETWEEN ? AND ? And DistributorId=?";
                                cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("@ItemId", strIds[loop].ToString());
                                cmd.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                                cmd.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                                cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                                rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = true;
                                    rng.Value2 = rdr["sum"].ToString();
                                    j++;
                                }
                                rdr.Close();
                                loop++;
                            }
                        }

                            
                        // Ids 4, 5 and 6 each add an unlocked whole-number entry column, with one
                        // cell per item: count - 1 cells from row 4. With three items count is 4,
                        // so rows 4 to 6 are filled.
                        j = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("4"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                            }
                        }
                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("5"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                 }
                            }
                        }


                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("6"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;

                                }
                            }
                        }
                        i = xlSheet.Rows.Count;

                        // Id 7 adds a locked column and records its letter code in ColTR for the
                        // id 10 formula; chr 66 is column B, where the summed range starts.
                        j = 4;
                        int chr = 66;
                        for (i = 0; i < finalCount; i++)
                        {                            
                            if (strDynIds[i].Equals("7"))
                            {
                                insert = true;
                                columnNo++;
                                ColTR = columnNo;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = true;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                            }
                        }

                        // Fills the column at the cursor, which is the id 7 column when no later
                        // group has run, with =SUM(B:cursor-2) minus cursor-1 on each row. With
                        // the cursor at 'G' (71), row 4 gets =SUM(B4:E4)-F4.
                        j = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < count - 1; k++)
                            {
                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                rng.EntireColumn.Locked = true;
                                rng.Value2 = "=SUM(" + ((Char)chr) + j.ToString() + ":" + ((Char)(columnNo - 2)) + j.ToString() + ")" + "-" + ((Char)(columnNo - 1)) + j.ToString();
                                rng.Locked = true;
                                j++;
                            }
                        }


                        // Ids 8 and 9 add entry columns and record their letters in ColOI and
                        // ColSR, which feed the id 10 formula.
                        j = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("8"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                ColOI = columnNo;
                            }
                        }

                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("9"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                ColSR = columnNo;
                            }
                        }

                        // Id 10 adds a column, records it in ColTSTK and sets insert, so the
                        // formula pass below fills that same column.
                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("10"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColTSTK = columnNo;
                            }
                        }

                        // Each row gets =(TR-OI+SR), using whichever of those columns exist and
                        // "0" for any missing one. With ColTR 'G', ColOI 'H' and ColSR 'I', row 4
                        // gets =(G4-H4+I4); without id 9 it gets =(G4-H4+0). The Col* fields start
                        // at 0 on each request, so 0 means the column was never added.
                        j = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < count - 1; k++)
                            {
                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                rng.EntireColumn.Locked = true;

                                firstCell = ColTR == 0 ? "0" : ((Char)ColTR) + j.ToString();
                                secondCell = ColOI == 0 ? "0" : ((Char)ColOI) + j.ToString();
                                string srCell = ColSR == 0 ? "0" : ((Char)ColSR) + j.ToString();
                                rng.Value2 = "=(" + firstCell + "-" + secondCell  + "+" + srCell + ")";
                                j++;
                            }
                        }

                        // Id 11 records ColOPG, and id 12 records ColSLS and sets insert, so the
                        // id 12 column receives =(TSTK-OPG); with ColTSTK 'J' and ColOPG 'K', row
                        // 4 gets =(J4-K4).
                        j = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("11"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                ColOPG = columnNo;
                            }
                        }

                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("12"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColSLS = columnNo;
                            }
                        }

                        j = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < count - 1; k++)
                            {
                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                firstCell = ColTSTK == 0 ? "0" : ((Char)ColTSTK) + j.ToString();
                                secondCell = ColOPG == 0 ? "0" : ((Char)ColOPG) + j.ToString();
                                rng.Value2 = "=(" + firstCell + "-" + secondCell + ")";
                                j++;
                            }
                        }

                        // Id 13 records ColSOS, and id 14 records ColTSLS and sets insert, so the
                        // id 14 column receives =(SLS+SOS) on each row.
                        j = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("13"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                ColSOS = columnNo;
                            }
                        }

                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("14"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        j = 4;
                        if (insert == true)
                        {
                            for (int k = 0; k < count - 1; k++)
                            {
                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                firstCell = ColSLS == 0 ? "0" : ((Char)ColSLS) + j.ToString();
                                secondCell = ColSOS == 0 ? "0" : ((Char)ColSOS) + j.ToString();
                                rng.Value2 = "=(" + firstCell + "+" + secondCell + ")";
                                j++;
                            }
                        }

                        // Id 15 adds a locked column whose formula is written just below.
                        j = 4;
                        insert = false;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("15"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = true;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    
                                    j++;
                                }
                                insert = true;
                            }

                        }

                        
                        // When both the id 10 and id 14 columns exist, the id 15 cell is
                        // =(TSTK-TSLS). Otherwise it uses fixed columns, =(B+C-E), whatever design
                        // columns happen to sit in B, C and E.
                        j = 4;                        
                        if (insert == true)
                        {
                            for (int k = 0; k < count - 1; k++)
                            {
                                strHorz = ((Char)columnNo).ToString() + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                if (ColTSTK != 0 && ColTSLS != 0)
                                {
                                    firstCell = ColTSTK == 0 ? "0" : ((Char)ColTSTK) + j.ToString();
                                    secondCell = ColTSLS == 0 ? "0" : ((Char)ColTSLS) + j.ToString();
                                    rng.Value2 = "=" + "(" + firstCell + "-" + secondCell + "" + ")" + ""; 
                                }
                                else
                                {
                                    firstCell = "B" + j.ToString();
                                    secondCell = "C" + j.ToString();
                                    thirdCell = "E" + j.ToString();
                                    rng.Value2 = "=" + "(" + firstCell + "+" + secondCell + "-" + thirdCell + ")";
                                }
                                j++;
                            }
                        }

                        // Ids 16, 17 and 18 each add an unlocked whole-number entry column with no
                        // formula.
                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("16"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("17"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        j = 4;
                        for (i = 0; i < finalCount; i++)
                        {
                            if (strDynIds[i].Equals("18"))
                            {
                                columnNo++;
                                for (int k = 0; k < count - 1; k++)
                                {
                                    strHorz = ((Char)columnNo).ToString() + j.ToString();
                                    rng = xlSheet.get_Range(strHorz, strHorz);
                                    rng.Locked = false;
                                    rng.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop,
                                        Excel.XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue);
                                    rng.Validation.ErrorTitle = "Numeric Validation";
                                    rng.Validation.ErrorMessage = "Enter Numeric Values";
                                    rng.Validation.ShowError = true;
                                    j++;
                                }
                                insert = true;
                                ColTSLS = columnNo;
                            }
                        }

                        // Columns X, Y and Z are fixed, hidden helper columns. X repeats the
                        // distributor id on every item row.
                        insert = false;
                        j = 4;
                        for (i = 0; i < count - 1; i++)
                        {
                            strHorz = "X" + j.ToString();
                            rng = xlSheet.get_Range(strHorz, strHorz);
                            rng.EntireColumn.Hidden = true;
                            rng.Value2 = ddlStockSales.SelectedValue.ToString();
                            j++;
                        }

                        
                        // Writes BottlePerCase into hidden column Y. j moves once per returned
                        // row, not once per item, so Y lines up with the item rows only when each
                        // item has exactly one ItemLink row for this distributor.
                        j = 4;
                        loop = 1;
                        while (loop < count)
                        {
                            strQuery = "select BottlePerCase from ItemLink where DistributorId=? AND TargetId = ?";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.AddWithValue("@DistributorId", ddlStockSales.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@TargetId", strIds[loop]);
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                strHorz = "Y" + j.ToString();
                                rng = xlSheet.get_Range(strHorz, strHorz);
                                rng.EntireColumn.Hidden = true;
                                rng.Value2 = rdr["BottlePerCase"].ToString();
                                j++;
                            }
                            rdr.Close();
                            loop = loop + 1;
                        }
                        j = 4;
                        // Hidden column Z holds the item id for each row; strIds[i + 1] makes up
                        // for the array starting at index 1.
                        for (i = 0; i < count - 1; i++)
                        {
                            strHorz = "Z" + j.ToString();
                            rng = xlSheet.get_Range(strHorz, strHorz);                            
                            rng.EntireColumn.Hidden = true;
                            rng.Value2 = strIds[i + 1];
                            j++;
                        }
                        // Protection with the configured password is what makes the Locked flags
                        // set above take effect: only unlocked cells can be edited. Every Allow*
                        // argument is false, so users cannot format, insert, delete, sort or
                        // filter.
                        xlSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Missing.Value, false, false, false, false, false, false, false, false, false, false, false);

                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown after the message is set. The finally below
                        // still saves the workbook and quits Excel, and the outer catch logs the
                        // error, so the page renders with this message and the file is not
                        // streamed.
                        lblMsg.Text = "Unable to create the Excel sheet";
                        throw;
                    }
                    finally
                    {
                        // Passing true with a path saves the workbook there. This runs in finally,
                        // so a workbook whose build stopped part-way is still saved, but not sent.
                        xlWB.Close(true, Server.MapPath("ManualExcelSheet\\" + _fileName), Missing.Value);
                        // Closes the remaining workbooks and quits this request's Excel instance;
                        // quitting runs even when the build failed.
                        xlApp.Workbooks.Close();
                        xlApp.Quit();
                    }

                    string filePath = "ManualExcelSheet\\" + _fileName;
                    string fileName = Path.GetFileName(filePath);
                    // Sends the saved file as a no-cache attachment with the built file name.
                    // Response.End stops the page so that no page markup follows the file bytes.
                    Response.Cache.SetCacheability(HttpCacheability.NoCache);
                    Response.Buffer = true;
                    Response.AppendHeader("content-disposition", "attachment; filename=" + fileName);
                    Response.ContentType = "application/msexcel";
                    Response.WriteFile(filePath);                                        
                    // Response.End raises ThreadAbortException. The outer catch (Exception) also
                    // sees it, so it is written to the log before the runtime raises it again.
                    Response.End();
                    

                }
                else
                {
                    // Reached when either date fails ValidateDate under the format picked from its
                    // length.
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
            // Any failure in the build, including the rethrow from the inner catch, ends up here
            // and is only logged.
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :btnCreateExcel ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open) { con.Close(); }
        }
    }

    protected void btnImport_Click(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Reads every worksheet of filename. B1, B2 and B3 give the invoice number, order and
    /// category. pr_ImportOrder returns the order id, and then each data cell from row 6 with a
    /// value above zero goes to pr_ImportDetails. Session ErrorPosition is updated before each
    /// step, so after a failure it names the last step reached.
    /// </summary>
    public void ImportExcel(string filename, string userid)
    {
        OdbcConnection con = null;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CXls Class, ImportExcel Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Current Excel Process";
            // Excel process list taken before starting a new instance; it is compared below with
            // the list taken after, to pick the process killed at the end.
            Process[] oldExcel = Process.GetProcessesByName("Excel");
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Excel Application Object";
            Excel.ApplicationClass xlApp = new Excel.ApplicationClass();
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening WorkBook";
            // Opens the file read-only, with the configured XlsPassword as both the open and the
            // write password, matching the password used by xlSheet.Protect when the sheet was
            // created.
            Excel.Workbook xlWorkbook = xlApp.Workbooks.Open(filename, 0, true, 5, ConfigurationSettings.AppSettings["XlsPassword"], ConfigurationSettings.AppSettings["XlsPassword"], true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, false, false);
            Excel.Sheets xlSheets = xlWorkbook.Worksheets;
            HttpContext.Current.Session["ErrorPosition"] = "Before Getting Excel Process After Creating New Excel Object";
            Process[] newExcel = Process.GetProcessesByName("Excel");
            bool flag = false;
            Process excelProcess = null;
            // excelProcess becomes the first entry of newExcel for which Equals finds no match in
            // oldExcel, and stays null when every entry matches.
            foreach (Process proc in newExcel)
            {
                flag = false;
                foreach (Process oldProc in oldExcel)
                {
                    if (proc.Equals(oldProc))
                    {
                        flag = true;
                    }
                }
                if (flag == false)
                {
                    excelProcess = proc;
                    break;
                }
            }
            // Excel sheet collections are 1-based, so i runs from 1 to Count inclusive.
            for (int i = 1; i <= xlSheets.Count; i++)
            {
                string sheetName = ((Excel.Worksheet)xlSheets[i]).Name;

                String Dlrname = "";
                String items = "";
                String bonus = "";
                String orderId = "";
                String invoiceno = "";
                String category = "";
                String order = "";

                Excel.Worksheet htdata = (Excel.Worksheet)xlSheets[i];
                Excel.Range rangdata = htdata.UsedRange;
                if (rangdata.EntireColumn.Value2 != null)
                {
                    // Cells[row, column] is 1-based: B1 gives invoiceno, B2 gives order and B3
                    // gives the sheet-level category. Empty cells leave the empty string.
                    if (((Excel.Range)htdata.Cells[1, 2]).Value2 != null) { invoiceno = ((Excel.Range)htdata.Cells[1, 2]).Value2.ToString(); }
                    if (((Excel.Range)htdata.Cells[2, 2]).Value2 != null) { order = ((Excel.Range)htdata.Cells[2, 2]).Value2.ToString(); }
                    if (((Excel.Range)htdata.Cells[3, 2]).Value2 != null) { category = ((Excel.Range)htdata.Cells[3, 2]).Value2.ToString(); }

                    // Without a sheet name, order and category, no order is created and orderId
                    // stays empty, so the check in the detail loop skips every cell on this sheet.
                    if (sheetName != "" && order != "" && category != "")
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                        con = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                        HttpContext.Current.Session["ErrorPosition"] = "Before Executing pr_ImportOrder Store Procedure";
                        // The adapter opens and closes the connection itself during Fill.
                        // CommandTimeout 0 removes the time limit, and the first column of the
                        // first returned row becomes orderId.
                        OdbcDataAdapter orderAdp = new OdbcDataAdapter("pr_ImportOrder ?,?,?,?", con);
                        orderAdp.SelectCommand.Parameters.AddWithValue("@SheetName", sheetName);
                        orderAdp.SelectCommand.Parameters.AddWithValue("@InvoiceNo", invoiceno);
                        orderAdp.SelectCommand.Parameters.AddWithValue("@Order", order);
                        orderAdp.SelectCommand.Parameters.AddWithValue("@Category", category);
                        DataSet orderDs = new DataSet();
                        orderAdp.SelectCommand.CommandTimeout = 0;
                        orderAdp.Fill(orderDs, "order");
                        HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Order";
                        if (orderDs.Tables["order"].Rows.Count > 0)
                        {
                            orderId = orderDs.Tables["order"].Rows[0].ItemArray[0].ToString();
                        }
                    }
                    // Rows run from 6 up to, but not including, the used range's row count; with
                    // 10 used rows that is rows 6 to 9.
                    for (int j = 6; j < rangdata.Rows.Count; j++)
                    {
                        // Column A holds the item. An empty cell here throws outside the inner
                        // try, so the outer catch ends the whole import.
                        items = (((Excel.Range)htdata.Cells[j, 1]).Value2.ToString());
                        // The last used column holds a per-row category that replaces the B3 value
                        // from then on, for this row and later ones.
                        if (((Excel.Range)htdata.Cells[j, rangdata.Columns.Count]).Value2 != null) { category = (((Excel.Range)htdata.Cells[j, rangdata.Columns.Count]).Value2.ToString()); }
                        // Data columns run from B to the one before the category column. Row 5
                        // gives the name for each column, and an empty row-5 cell keeps the
                        // previous column's name.
                        for (int k = 2; k < rangdata.Columns.Count; k++)
                        {
                            
                            bonus = "0";
                            if (((Excel.Range)htdata.Cells[5, k]).Value2 != null) { Dlrname = (((Excel.Range)htdata.Cells[5, k]).Value2.ToString()); }
                            if (((Excel.Range)htdata.Cells[j, k]).Value2 != null) { bonus = (((Excel.Range)htdata.Cells[j, k]).Value2.ToString()); }
                            try
                            {
                                // & binds tighter than &&, so Convert.ToInt32(bonus) runs whenever
                                // orderId is set, even for an empty item. A cell such as 2.5 or
                                // text throws and goes to the catch below, while 0 or a negative
                                // value is silently skipped.
                                if (orderId != "" && items != "" & Convert.ToInt32(bonus) > 0 && category != "")
                                {
                                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                                    con = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]);
                                    con.Open();
                                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                                    // Each qualifying cell opens its own connection, runs
                                    // pr_ImportDetails with five positional values in this order,
                                    // and closes the connection.
                                    OdbcCommand ordercmd = new OdbcCommand("pr_ImportDetails ?,?,?,?,?", con);
                                    ordercmd.Parameters.AddWithValue("@OrderId", orderId);
                                    ordercmd.Parameters.AddWithValue("@Items", items);
                                    ordercmd.Parameters.AddWithValue("@Dlrname", Dlrname);
                                    ordercmd.Parameters.AddWithValue("@Bonus", bonus);
                                    ordercmd.Parameters.AddWithValue("@Category", category);
                                    ordercmd.ExecuteNonQuery();
                                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                    con.Close();
                                }
                            }
                            catch (Exception dtlex)
                            {
                                // A failed cell is logged and recorded in importorderlog with the
                                // user, the file, the day as dd/MMM/yyyy text, and
                                // "sheet:message". The loop then goes on to the next cell. If this
                                // insert fails too, the error escapes to the outer catch.
                                exp.WriteToLog("ImportExcel Function", dtlex.Message); HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Inside Catch";
                                con = new OdbcConnection(ConfigurationSettings.AppSettings["connectionString"]); con.Open();
                                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Inside Catch";
                                OdbcCommand ordercmd = new OdbcCommand("insert into importorderlog (userid,filename,datetime,remarks) values(?,?,?,?)", con);
                                ordercmd.Parameters.AddWithValue("@UserId", userid);
                                ordercmd.Parameters.AddWithValue("@FileName", filename);
                                ordercmd.Parameters.AddWithValue("@DateTime", System.DateTime.Now.ToString("dd/MMM/yyyy"));
                                ordercmd.Parameters.AddWithValue("@Remarks", sheetName + ":" + dtlex.Message);
                                ordercmd.ExecuteNonQuery(); 
                                con.Close();
                                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Inside Catch";
                            }
                        }
                    }
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "Before WorkBook Close";
            // The workbook was opened read-only, so this closes it without writing back to
            // filename.
            xlWorkbook.Close(System.Reflection.Missing.Value, filename, System.Reflection.Missing.Value);
            HttpContext.Current.Session["ErrorPosition"] = "Before Application WorkBook Close";
            xlApp.Workbooks.Close();
            HttpContext.Current.Session["ErrorPosition"] = "Before Application Quit";
            xlApp.Quit();
            HttpContext.Current.Session["ErrorPosition"] = "Before Killing Current Process";
            // Kills the process picked near the start; if none was picked, excelProcess is null,
            // and the outer catch logs the failure.
            excelProcess.Kill();
            HttpContext.Current.Session["ErrorPosition"] = "Before Releasing Com Object";
            HttpContext.Current.Session["ErrorPosition"] = "After Releasing Com Object";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ManualStockSalesEntry.aspx.cs :ImportExcel ", ex.ToString());
        }
        finally
        {
            // con is reassigned for every order and cell, so only the last connection created is
            // checked here.
            if (con != null && con.State == System.Data.ConnectionState.Open) { con.Close(); }
        }
    }


    /// <summary>
    /// Number of visible design rows loaded by Page_Load, which bounds every loop over strHeading
    /// and strDynIds.
    /// </summary>
    int finalCount;
    private string strQuery = "";
    /// <summary>
    /// Character codes of the columns added for certain design ids, with 0 meaning not added. The
    /// formula passes in btnCreateExcel_Click turn them into cell references.
    /// </summary>
    int ColTSTK;
    int ColTR;
    int ColOI;
    int ColSR;
    int ColOPG;
    int ColSLS;
    int ColSOS;
    int ColTSLS;
    /// <summary>
    /// Item counter shared by the per-item query loops; it starts at 1 to match strIds.
    /// </summary>
    int loop;
    /// <summary>
    /// Provides ValidateDate for the date-format check in btnCreateExcel_Click.
    /// </summary>
    private Report rpt = new Report();
    /// <summary>
    /// Shared flag that each column group clears or sets to decide whether its formula or data pass
    /// runs.
    /// </summary>
    private bool insert = false;

   
}
