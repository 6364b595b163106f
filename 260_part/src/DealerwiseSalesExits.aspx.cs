/*
 * Builds a dealer-wise data status report from one stored procedure. It shows the report in the
 * page and can export it as an Excel-readable HTML file. On first load the page fills the month
 * and year dropdowns and sets default month-range text from today's date. Generate resolves a
 * division id from the typed franchise name and chooses day or month mode from the posted radio
 * value. It loads the user's distributor/division table, passes it with dates and flags to the
 * report procedure, and renders the result as HTML into a label. The Export button rebuilds that
 * HTML from Session values that Generate stores, so it needs a Generate earlier in the same
 * session.
 */
using System;
using System.Globalization;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CLImport;

public partial class DealerwiseSalesExits : System.Web.UI.Page
{
    /// <summary>
    /// The page object is created again for each request, so these fields start empty every time;
    /// only Session and control state carry values across postbacks.
    /// </summary>
    string strOptionSelected = "";
    string strReportTitle = "";
    string FromDate = "";
    string ToDate = "";
    string strDivisionName = "";
    string RadioSelected = "";
    string uid = "";
    string DivsionId = "";
    string DayOrMonth = "";
    /// <summary>
    /// Read from the same app setting key as both connections below; Page_Load assigns it to
    /// ConnectionDealerSales1 again.
    /// </summary>
    private string ConString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
    private string sessionRadio = "";    
    string strCurrentMonth = "";
    string strCurrentYear = "";
    /// <summary>
    /// ConnectionDealerSales1 serves the year list, the division lookup and the
    /// distributor/division fetch; ConnectionDealerSales2 runs only the main report procedure.
    /// </summary>
    private SqlConnection ConnectionDealerSales1 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    private SqlConnection ConnectionDealerSales2 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

    /// <summary>
    /// YearBind passes this to its adapter but then replaces the select command; btnGenerate_Click
    /// assigns a new command to this field for the report procedure.
    /// </summary>
    private SqlCommand cmdAutoComp = new SqlCommand();

    Export Exp = new Export();
    GenClass objGenClass = new GenClass();
    AreaTree areaObj = new AreaTree();

    string strSPCall = "";
    string strAreaId = "";
    string strUserId = "";

    /// <summary>
    /// Both times start at page construction; btnGenerate_Click sets them around the procedure
    /// calls and rendering, and their difference goes into the report log.
    /// </summary>
    DateTime dtSpExecutionStartTime = DateTime.Now;
    DateTime dtSpExecutionEndTime = DateTime.Now;
    TimeSpan TStimeDiff = new TimeSpan();

    /// <summary>
    /// Read by the header loop to decide whether a column name is cut after its first '~'; while it
    /// stays empty that check never matches.
    /// </summary>
    public string colGroup = "";

    /// <summary>
    /// Set by getFromDate and getToDate from the dropdowns; getToDate turns the zero-based index
    /// into a month number.
    /// </summary>
    private int MonthSelected;
    private int YearSelected;

    /// <summary>
    /// Reads the area and user ids from Session on every request. Only on the first request does it
    /// fill the dropdowns and the default month-range text boxes.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        strAreaId = (string)Session["UserAreaID"];
        strUserId = (string)Session["UserID"];
        ConnectionDealerSales1.ConnectionString = ConString;
        
        if (!(IsPostBack))
        {
          lblDistributor.Text = objGenClass.getLabelName("DISTRIBUTOR");

          // Order matters: DD_Monthbind leaves strCurrentMonth as the three-letter month
          // abbreviation, and the From/To strings below use it.
          DD_Monthbind();
          YearBind();
           
          DateTime todayDate = System.DateTime.Today; // set date to date: example todays date: 6 of october 2014
          DateTime firstDayofMonth = new DateTime(todayDate.Year, todayDate.Month, 1); // example: {6/1/2014 12:00:00 AM}
          // With today as 6 October 2014 and English month names this gives "1-Oct-2014"; the day
          // has no leading zero.
          Session["FromMonth"] = firstDayofMonth.Day + "-" + strCurrentMonth + "-" + firstDayofMonth.Year;
          txtFromMonth.Text = Session["FromMonth"].ToString();
          // Going forward one month and back one day lands on the last day of the current month,
          // e.g. 31 Oct 2014, whose DaysInMonth of 31 gives "31-Oct-2014".
          firstDayofMonth = firstDayofMonth.AddMonths(1);
          firstDayofMonth = firstDayofMonth.AddDays(-1);
          Session["ToMonth"] = DateTime.DaysInMonth(firstDayofMonth.Year, firstDayofMonth.Month) + "-" + strCurrentMonth + "-" + firstDayofMonth.Year;
          txtToMonth.Text = Session["ToMonth"].ToString();


        }
      
        // uid is the value sent as @UserId to the report procedure, while strUserId goes to the
        // distributor/division procedure.
        uid = (string)Session["UserId"];       

    }

     /// <summary>
     /// Adds twelve items with month names from the current culture as text and "1" to "12" as
     /// values. It selects the current month by its name and stores that index in Session. It then
     /// cuts strCurrentMonth to its first three characters for the date strings.
     /// </summary>
     private void DD_Monthbind()
     {
         System.Globalization.DateTimeFormatInfo df = System.Globalization.DateTimeFormatInfo.GetInstance(null);

         for (int i = 1; i < 13; i++)
         {
             ddlMonth.Items.Add(new ListItem(df.GetMonthName(i), i.ToString()));

         }
         strCurrentMonth = DateTime.Now.Month.ToString();
         strCurrentMonth = df.GetMonthName(Convert.ToInt32(strCurrentMonth));
         ddlMonth.SelectedIndex = ddlMonth.Items.IndexOf(ddlMonth.Items.FindByText(strCurrentMonth));
         Session["SelectedMonthIndex"] = ddlMonth.Items.IndexOf(ddlMonth.Items.FindByText(strCurrentMonth));
         // The first three characters of the localized name, e.g. "October" becomes "Oct".
         strCurrentMonth = strCurrentMonth.Substring(0, 3);
         Session["CurrentMonth"] = strCurrentMonth;
     }
     /// <summary>
     /// Binds the distinct years of PDate in ascending order as both text and value. It then
     /// selects the current year and stores that index in Session; IndexOf gives -1 when PDate has
     /// no row for the current year.
     /// </summary>
     private void YearBind()
     {

         ConnectionDealerSales1.Open();
         // The using block disposes ConnectionDealerSales1 when it ends.
         using (ConnectionDealerSales1)
         {
             using (SqlCommand cmd = new SqlCommand("Select Distinct YEAR  from PDate order by year"))
             {
                 cmd.CommandType = CommandType.Text;
                 cmd.Connection = ConnectionDealerSales1;

                 // The adapter is built around cmdAutoComp, but the next line makes cmd its select
                 // command, so the year query is what runs.
                 using (SqlDataAdapter sda = new SqlDataAdapter(cmdAutoComp))
                 {
                     sda.SelectCommand = cmd;
                     DataTable dt = new DataTable();
                     DataSet ds1 = new DataSet();
                     // The result goes into a table named "result_name" and is read back by that
                     // same name.
                     sda.Fill(ds1, "result_name");
                     dt = ds1.Tables["result_name"];

                     ddlYear.DataSource = dt;
                     ddlYear.DataValueField = "Year";
                     ddlYear.DataTextField = "Year";
                     ddlYear.DataBind();
                 }
             }
         }
         strCurrentYear = DateTime.Now.Year.ToString();
         Session["CurrentYear"] = strCurrentYear;
         ddlYear.SelectedIndex = ddlYear.Items.IndexOf(ddlYear.Items.FindByText(strCurrentYear));
         Session["SelectedYearIndex"] = ddlYear.Items.IndexOf(ddlYear.Items.FindByText(strCurrentYear));
         ConnectionDealerSales1.Close();

     }
     /// <summary>
     /// Takes the franchise name from the day-view text box first, else from the month-view one,
     /// and looks up its DIVISIONID in Pitem. ExecuteScalar keeps only the first value. The method
     /// returns "" when no name is given, nothing matches or a SqlException occurs;
     /// btnGenerate_Click stores the result in the DivsionId field.
     /// </summary>
     private string GetDivisionId()
     {
         if (txtFranchiseName.Text != "")
         {
             strDivisionName = txtFranchiseName.Text;
         }
         else if (txtFranchiseNameMonth.Text != "")
         {
             strDivisionName = txtFranchiseNameMonth.Text;
         }

         try
         {
             // This local shadows the DivsionId field; only the return value reaches the field.
             string DivsionId = "";

             if (strDivisionName.Length > 0)
             {
                 ConnectionDealerSales1.Open();
                 using (SqlCommand cmd = new SqlCommand("select Distinct DIVISIONID  from Pitem where DIVISION=@Division", ConnectionDealerSales1))
                 {
                     cmd.Parameters.AddWithValue("@Division", strDivisionName);
                     // ExecuteScalar returns only the first column of the first row, so one id is
                     // used even when several match; none gives "".
                     DivsionId = Convert.ToString(cmd.ExecuteScalar());
                 }
                 ConnectionDealerSales1.Close();
             }
             return DivsionId;
         }
         catch (SqlException)
         {
             return "";
         }
     }

     /// <summary>
     /// Builds the first day of the chosen month as "01-Mmm-yyyy", e.g. October and 2014 give
     /// "01-Oct-2014". The day is always the fixed "01-".
     /// </summary>
     private string getFromDate()
     {
         string FromDate = "01-";
         string Month = "";
         try
         {
             MonthSelected = ddlMonth.SelectedIndex;
             Month = ddlMonth.SelectedItem.Text.Substring(0, 3);
             YearSelected = Int32.Parse(ddlYear.SelectedValue);
             FromDate = FromDate + Month + "-" + YearSelected.ToString();
             return FromDate;

         }
         catch (SqlException)
         {
             return "";
         }

     }
     /// <summary>
     /// Builds the last day of the chosen month as "dd-Mmm-yyyy". The zero-based SelectedIndex plus
     /// one is the month number, because the items are added in calendar order. DaysInMonth handles
     /// leap years: February 2016 gives index 1, month 2, 29 days, "29-Feb-2016".
     /// </summary>
     private string getToDate()
     {
         string Todate = "";
         string Month = "";

         try
         {
             MonthSelected = ddlMonth.SelectedIndex;
             Month = ddlMonth.SelectedItem.Text.Substring(0, 3);
             MonthSelected = MonthSelected + 1;
             YearSelected = Int32.Parse(ddlYear.SelectedValue);
             int noOfDaysMonth = System.DateTime.DaysInMonth(YearSelected, MonthSelected);
             Todate = noOfDaysMonth + "-" + Month + "-" + YearSelected;
             return Todate;
         }
         catch (SqlException)
         {
             return "";
         }
     }

     /// <summary>
     /// Runs the report. It resolves the division and date range, fetches the user's
     /// distributor/division table, and calls prDistributorwiseDaywiseSalesExists with that table
     /// as a structured parameter. It stores the DataSet and title in Session for export, renders
     /// the HTML into lblDisplay, then writes an audit entry and a report-log line.
     /// </summary>
     protected void btnGenerate_Click(object sender, System.EventArgs e)
     {
         string strSpExec = string.Empty;
         string strDistributorID = "";

         DivsionId = GetDivisionId();

         // The posted value of the FranchiseReport radio group chooses the mode. Only "Day" and
         // "Month" set dates; any other value leaves DayOrMonth, FromDate and ToDate empty.
         RadioSelected = Request.Form["FranchiseReport"].ToString();

         Session["SelectedRedio"] = RadioSelected;
         // Day mode sends "1" and covers the whole month picked in the dropdowns; month mode sends
         // "2" and uses the two text boxes as typed.
         if (RadioSelected == "Day")
         {
             Session["SelectedRedio"] = RadioSelected;
             DayOrMonth = "1";
             FromDate = getFromDate();
             ToDate = getToDate();
         }
         else if (RadioSelected == "Month")
         {
             DayOrMonth = "2";
             FromDate = txtFromMonth.Text;
             ToDate = txtToMonth.Text;
             Session["SelectedRedio"] = RadioSelected;
         }

         // The hidden field holds the picked distributor id; when it is empty, "" is sent as
         // @DistributorId.
         if (hdfDistributorid.Value.ToString() != "")
         {
             strDistributorID = hdfDistributorid.Value.ToString();

         }
         DataSet ds = new DataSet();
         DataTable dt = new DataTable();
         try
         {
             // The start time is taken before the first procedure, so the logged duration covers
             // both calls and the HTML rendering.
             dtSpExecutionStartTime = DateTime.Now;
             ConnectionDealerSales1.Open();
             using (SqlCommand cmd = new SqlCommand("prGetUserWiseDistributorDivision", ConnectionDealerSales1))
             {
                 cmd.Parameters.AddWithValue("@UserId", strUserId);
                 cmd.CommandType = CommandType.StoredProcedure;
                 using (SqlDataAdapter sda = new SqlDataAdapter())
                 {
                     sda.SelectCommand = cmd;
                     sda.Fill(ds);
                 }
             }
             ConnectionDealerSales1.Close();

             // The first result set of prGetUserWiseDistributorDivision becomes the table-valued
             // parameter @SaleDistDiv below.
             dt = ds.Tables[0];
         }
         catch (Exception ex)
         {
             throw ex;
         }

         // The using block disposes ConnectionDealerSales2 when the block ends.
         using (ConnectionDealerSales2)
         {
             using (cmdAutoComp = new SqlCommand("prDistributorwiseDaywiseSalesExists", ConnectionDealerSales2))
             {
                 cmdAutoComp.Parameters.AddWithValue("@UserId", uid);
                 cmdAutoComp.Parameters.AddWithValue("@FromDate", FromDate);
                 cmdAutoComp.Parameters.AddWithValue("@ToDate", ToDate);
                 cmdAutoComp.Parameters.AddWithValue("@DayMonth", DayOrMonth);
                 cmdAutoComp.Parameters.AddWithValue("@DivisionId", DivsionId);
                 cmdAutoComp.Parameters.AddWithValue("@FlagValidDealers", ChkValidatedDealers.Checked);
                 cmdAutoComp.Parameters.AddWithValue("@DistributorId", strDistributorID);

                 // A C# null, unlike DBNull.Value, makes ADO.NET send @RegionId with no value, so
                 // the procedure's default for it applies.
                 cmdAutoComp.Parameters.AddWithValue("@RegionId", null);
                 cmdAutoComp.Parameters.AddWithValue("@IsSelsalixCall", true);
                 cmdAutoComp.Parameters.AddWithValue("@NoBusiness", chkNoBusiness.Checked);

                 // A Structured parameter sends the DataTable's rows as a table-valued parameter;
                 // its columns have to fit the procedure's table type.
                 SqlParameter p = new SqlParameter();
                 p.ParameterName = "@SaleDistDiv";
                 p.SqlDbType = SqlDbType.Structured;
                 p.Value = dt;
                 cmdAutoComp.Parameters.Add(p);

                 cmdAutoComp.CommandType = CommandType.StoredProcedure;
                 // A timeout of 0 lets the procedure run with no time limit.
                 cmdAutoComp.CommandTimeout = 0;

                 // Text of the call, kept only for the report log and never executed.
                 // dt.ToString() gives the table's name, not its rows.
                 strSpExec = "Exec [prDistributorwiseDaywiseSalesExists] '" + uid + "','" + FromDate + "','" + ToDate + "','" + DayOrMonth + "','" + DivsionId + "','" + ChkValidatedDealers.Checked + "','" + strDistributorID + "',null,true,'" + chkNoBusiness.Checked +"',"+ dt.ToString() + "";
                 using (SqlDataAdapter sda = new SqlDataAdapter(cmdAutoComp))
                 {
                     ConnectionDealerSales2.Open();
                     DataSet ds1 = new DataSet();
                     sda.Fill(ds1, "result_name");
                     // Kept so that btnExoprtToExcel_Click can render the same data again without
                     // calling the procedure.
                     Session["ds"] = ds1;
                     DataTable dtData = ds1.Tables["result_name"];
                     strOptionSelected = Session["SelectedRedio"].ToString();
                     if (strOptionSelected == "Day")
                     {
                         // Substring(3) drops "dd-" and the dashes become spaces, so "01-Oct-2014"
                         // gives "DEALERWISE DATA STATUS FOR Oct 2014 AS OF DATE " followed by
                         // today's date as dd-MMM-yyyy.
                         strReportTitle = "DEALERWISE DATA STATUS FOR " + FromDate.Substring(3).Replace('-', ' ') + " AS OF DATE " + DateTime.Today.ToString("dd-MMM-yyyy");

                         if (hdfDistributorid.Value.ToString() != "")
                         {
                             strReportTitle = strReportTitle + " FOR " + txt_Distributor.Text;
                         }
                         Session["ReportTitle"] = strReportTitle;
                         // Both flags are true, so the renderer uses its cleaned headings and the
                         // colour rules for 0/1 cells.
                         lblDisplay.Text = Export_DataUploadStatus_Franchise(strReportTitle, ds1, true, true);
                     }
                     else if (strOptionSelected == "Month")
                     {
                         // With "01-Jan-2014" and "31-Mar-2014" in the text boxes the title reads
                         // "DEALERWISE DATA STATUS Jan 2014 TO Mar 2014 AS OF DATE …".
                         strReportTitle = "DEALERWISE DATA STATUS " + FromDate.Substring(3).Replace('-', ' ') + " TO " + ToDate.Substring(3).Replace('-', ' ') + " AS OF DATE " + DateTime.Today.ToString("dd-MMM-yyyy");

                         if (hdfDistributorid.Value.ToString() != "")
                         {
                             strReportTitle = strReportTitle + " FOR " + txt_Distributor.Text;
                         }
                         Session["ReportTitle"] = strReportTitle;
                         lblDisplay.Text = Export_DataUploadStatus_Franchise(strReportTitle, ds1, true, true);
                     }
                 }

                 // The end time is taken after the HTML is built, so rendering counts toward the
                 // logged duration.
                 dtSpExecutionEndTime = DateTime.Now;
                 TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;

                 // The audit entry reads the app setting "ConnectionString", a different key from
                 // "SqlConnectionString" used for the report queries.
                 areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], strReportTitle, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                 // One comma-separated line of quoted fields: report name, user name, time, three
                 // empty fields, title, start, end and current times, the duration as unpadded
                 // H:M:S (e.g. "0:2:5"), and the exec text.
                 string strSPCall = "\"DEALERWISE DATA STATUS\"" + "," + "\"" + (string)Session["UserName"] + "\"" + "," + "\"" + String.Format("{0}", DateTime.Now) + "\"" + "," +
                       "\"" + String.Empty + "\"" + "," + "\"" + String.Empty + "\"" + "," + "\"" + String.Empty + "\"" + "," + "\"" + strReportTitle + "\"" + "," +
                       "\"" + dtSpExecutionStartTime.ToString("T") + "\"" + "," + "\"" + dtSpExecutionEndTime.ToString("T") + "\"" + "," + "\"" + DateTime.Now.ToString("T") + "\"" + "," +
                       "\"" + TStimeDiff.Hours + ":" + TStimeDiff.Minutes + ":" + TStimeDiff.Seconds + "\"" + "," + "\"" + strSpExec + "\" ";
                 Exp.WriteToReportLog(strSPCall);

             }
         }
         ConnectionDealerSales1.Close();

     }
     /// <summary>
     /// Writes the report, rebuilt from Session["ReportTitle"] and Session["ds"], to an .xls file
     /// beside the page. The file is named from user name, report kind and time, and a startup
     /// script opens it in a new browser window. The mode also comes from Session, as saved by
     /// btnGenerate_Click.
     /// </summary>
     protected void btnExoprtToExcel_Click(object sender, System.EventArgs e)
     {
         string strPageName = "";
         Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button2_Click";
         Session["ErrorPosition"] = "Before calling Export()";

         try
         {
             string pth = string.Empty;
             // When the session holds no choice, neither branch runs; fileName stays " " and
             // MapPath is called on that.
             string fileName = " ";
             // If the session holds no choice, neither branch runs. fileName stays " " and MapPath is
             // called on that.
             if (Session["SelectedRedio"] != null)
             {
                 strOptionSelected = Session["SelectedRedio"].ToString();
             }
             if (strOptionSelected == "Day")
             {

                 strPageName = "DealerwiseDaywiseSales";
                 fileName = (string)Session["UserName"];
                 // The name has the form "<UserName>_DealerwiseDaywiseSales_2014Oct06031502.xls";
                 // hh is the 12-hour clock with no AM/PM marker.
                 fileName = fileName + "_" + strPageName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

             }
             else if (strOptionSelected == "Month")
             {
                 strPageName = "DealerwiseMonthwiseSales";
                 fileName = (string)Session["UserName"];
                 fileName = fileName + "_" + strPageName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
             }
             // MapPath resolves the bare file name against the folder of the current page, which
             // is also the folder the browser URL below points to.
             pth = Server.MapPath(fileName);
             // The file is deleted first because AppendText would otherwise add the new report
             // after an older one of the same name.
             if (System.IO.File.Exists(pth))
             {
                 System.IO.File.Delete(pth);
             }

             System.IO.StringWriter sw = new System.IO.StringWriter();
             HtmlTextWriter hw = new HtmlTextWriter(sw);

             // The HTML comes from the same renderer and flags as the on-screen report, so the
             // file matches what lblDisplay showed.
             string excelContent = Export_DataUploadStatus_Franchise(Session["ReportTitle"].ToString(), (DataSet)Session["ds"], true, true);

             StreamWriter objStreamWriter = System.IO.File.AppendText(pth);

             objStreamWriter.WriteLine(excelContent);
             objStreamWriter.Close();

             // The file name serves as a URL relative to the page, and the title as the window
             // name; both are JavaScript-encoded for the single-quoted literals.
             string chartScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(fileName) + "','" + HttpUtility.JavaScriptStringEncode(Session["ReportTitle"].ToString()) + "' " +
                      ",'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";


             // The fixed key "clientScript" means the script is added at most once per response.
             if (!ClientScript.IsStartupScriptRegistered("clientScript"))
             {
                 ClientScript.RegisterStartupScript(this.GetType(), "clientScript", chartScript);
             }
         }
         catch (System.Data.Odbc.OdbcException ex)
         {
             Exp.WriteToLog("btnDisplay_Click()", ex.ToString());
         }
     }
     /// <summary>
     /// Style strings for the HTML export, filled by fetchExcelCss from Session; each is wrapped in
     /// double quotes so it can follow "style=" directly.
     /// </summary>
     string excelHeader;
     string excelTitle;
     string excelTD;
     string excelTotal;
     string excelMainHeader;
     string excelTable;

     private void fetchExcelCss()
     {
         excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
         excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
         excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
         excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
         excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
         excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
     }

     /// <summary>
     /// True when the text parses as Int32 or, failing that, as Double under the current culture,
     /// e.g. "12" and "3.5" pass while "" and "abc" do not.
     /// </summary>
     private bool IsNumeric(string NDays)
     {
         bool _isnumeric;
         Int32 _NumDays;
         _isnumeric = Int32.TryParse(NDays, out _NumDays);
         if (!_isnumeric)
         {
             Double _NumDays1;
             _isnumeric = Double.TryParse(NDays, out _NumDays1);
         }
         return _isnumeric;
     }

     /// <summary>
     /// Returns the DataSet as HTML tables. A title cell spans the column count of the first table,
     /// then each table gets a bordered table with an optional header row and one row per data row.
     /// Headings and cell texts are cleaned of brace/colon markers. Numeric 0/1 cells become red or
     /// blank except in the lag-day columns, and total rows get the total style.
     /// </summary>
     public string Export_DataUploadStatus_Franchise(String ReportTitle, DataSet oDS, bool isColumnHeader, bool isSrno)
     {
         fetchExcelCss();
         StringBuilder sb = null;
         HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
         HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
         try
         {
             System.IO.StringWriter sw = new System.IO.StringWriter();
             HtmlTextWriter hw = new HtmlTextWriter(sw);

             sb = new StringBuilder();
             // With no tables the method returns an empty string.
             if (oDS.Tables.Count > 0)
             {
                 HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                 // The title cell opened here is closed only inside the isColumnHeader branch
                 // below.
                 sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));
                 for (int tbCount = 0; tbCount < oDS.Tables.Count; tbCount++)
                 {
                     if (isColumnHeader)
                     {
                         sb.Append("</TD></tr></table>");
                         sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                         sb.Append("<tr style=" + excelHeader.ToString() + ">");
                         for (int headCount = 0; headCount <= oDS.Tables[tbCount].Columns.Count - 1; headCount++)
                         {
                             string strColumnName = oDS.Tables[tbCount].Columns[headCount].ColumnName.ToString();
                             int HeadStart = 0;

                             TestMailImport objMailImport = new TestMailImport();
                             string strGroup = colGroup;

                             if ((strColumnName.Contains("-") == false) || (strColumnName.Contains("-") == false))
                             {
                                 if (strGroup != null)
                                 {
                                     if ((strGroup.Contains("BRAND") == true) || (strGroup.Contains("BRANDALIAS") == true) || (strGroup.Contains("ITEMALIAS") == true) || (strGroup.Contains("ITEM") == true))
                                     {
                                         if (strColumnName.Contains("~") == true)
                                         {
                                             HeadStart = strColumnName.IndexOf("~");
                                             String strNewColumn = strColumnName.Substring(HeadStart + 1);
                                             strColumnName = strNewColumn;
                                         }
                                     }
                                 }
                             }

                             if (isSrno)
                             {
                                 if (isColumnHeader)
                                 {
                                     string strNewHeading = oDS.Tables[tbCount].Columns[headCount].ColumnName.ToString();
                                     int HeadStart1 = 0;
                                     // Each ":{…}" segment, from ":{" to the first "}", is
                                     // replaced by "-", and a "-" left at the start is dropped.
                                     // Then every ":" is removed. "Sales:{1}Jan:{2}Feb" becomes
                                     // "Sales-Jan:{2}Feb", then "Sales-Jan-Feb"; ":{1}Jan" becomes
                                     // "-Jan", then "Jan".
                                     if (strNewHeading.IndexOf(":{") >= 0)
                                     {
                                         string s1 = "";
                                         while (strNewHeading.IndexOf(":{") >= 0)
                                         {
                                             HeadStart = strNewHeading.IndexOf("}");
                                             HeadStart1 = strNewHeading.IndexOf(":{");
                                             s1 = strNewHeading.Substring(HeadStart1, HeadStart + 1 - HeadStart1);
                                             strNewHeading = strNewHeading.Replace(s1, "-");
                                             if (strNewHeading.IndexOf("-") == 0)
                                             {
                                                 HeadStart = strNewHeading.IndexOf("-");
                                                 s1 = strNewHeading.Substring(HeadStart + 1);
                                                 strNewHeading = s1;
                                             }
                                         }

                                         // Replace removes every ":" at once, so this loop runs at
                                         // most one time.
                                         while (strNewHeading.IndexOf(":") >= 0)
                                         {
                                             s1 = strNewHeading.Substring(strNewHeading.IndexOf(":"), 1);
                                             s1 = strNewHeading.Replace(s1, "");
                                             strNewHeading = s1;
                                         }
                                         sb.Append("<td> " + HttpUtility.HtmlEncode(strNewHeading) + " </td>");
                                     }
                                     else if (strNewHeading.ToString().Contains("}"))
                                     {
                                         // A heading with "}" but no ":{" keeps the text from its
                                         // first "}" on and strips the braces: "{3}Total" gives
                                         // "}Total", then "Total".
                                         string strRequiredFormat = strNewHeading.Substring(strNewHeading.IndexOf('}'), strNewHeading.Length - strNewHeading.IndexOf('}'));
                                         sb.Append("<td> " + HttpUtility.HtmlEncode(strRequiredFormat.ToString().Replace("}", "").Replace("{", "")) + " </td>");
                                     }
                                     else
                                     {
                                         sb.Append("<td> " + HttpUtility.HtmlEncode(strNewHeading.ToString()) + " </td>");
                                     }
                                 }
                             }

                             if (!isSrno)
                             {
                                 // Without the serial-number flag the headings are written
                                 // unchanged and the SL column is left out.
                                 if (isColumnHeader && oDS.Tables[tbCount].Columns[headCount].ColumnName != "SL")
                                 {
                                     sb.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Columns[headCount].ColumnName.ToString()) + " </td>");
                                 }
                             }
                         }
                         sb.Append("</tr>");
                     }
                     for (int dataCount = 0; dataCount <= oDS.Tables[tbCount].Rows.Count - 1; dataCount++)
                     {
                         // When a cell reading GRANDTOTAL or AVAILABILITY sets this in the
                         // branches without column headers, the remaining cells of that row are
                         // skipped.
                         Boolean FlagSubtotal = false;
                         sb.Append("<tr style = " + excelTD.ToString() + ">");
                         for (int colCount = 0; colCount <= oDS.Tables[tbCount].Columns.Count - 1; colCount++)
                         {
                             if (FlagSubtotal == false)
                             {
                                 Boolean _isnumeric = IsNumeric(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString());
                                 string strCell = oDS.Tables[tbCount].Rows[dataCount][colCount].ToString();
                                 string NextCol = "";
                                 // Only for titles containing "SALES SUMMARY": NextCol reads this
                                 // row's value in the column named by Session["SalesSubTotal"].
                                 // For this page's "DEALERWISE DATA STATUS" titles it stays "".
                                 if (ReportTitle.Contains("SALES SUMMARY"))
                                 {
                                     string strSalesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                     if ((strSalesSubTotal == null) || (strSalesSubTotal == ""))
                                     {
                                         NextCol = "";
                                     }
                                     else
                                     {
                                         NextCol = oDS.Tables[tbCount].Rows[dataCount][strSalesSubTotal].ToString();
                                     }
                                 }
                                 string s = oDS.Tables[tbCount].Rows[dataCount][colCount].ToString();
                                 if (isSrno)
                                 {
                                     if (isColumnHeader)
                                     {
                                         // A row counts as a total row when NextCol reads SUBTOTAL
                                         // or this cell reads SUBTOTAL or GRANDTOTAL; its cells
                                         // get the excelTotal style.
                                         if (NextCol == "SUBTOTAL" || s == "SUBTOTAL" || s == "GRANDTOTAL")
                                         {
                                             if (_isnumeric)
                                             {
                                                 if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().Contains("."))
                                                 {
                                                     sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                                 }

                                                 else
                                                 {
                                                     // Whole numbers have the "mso-number-format:0\.00;"
                                                     // part removed from the style, so Excel does not
                                                     // show them with two decimals.
                                                     sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                                 }

                                             }
                                             else
                                             {
                                                 // Text in a total row is left-aligned by turning
                                                 // "right" into "left" in the total style.
                                                 sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                             }
                                         }
                                         else if (_isnumeric == true)
                                         {
                                             // Numbers with a "." are shown as they are. A cell of
                                             // exactly "1" is left blank and "0" becomes a red
                                             // cell, except in the "Lag Invoice Days" and "Lag
                                             // Upload Days" columns, where the number is shown.
                                             if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().Contains("."))
                                             {
                                                 sb.Append("<td >" + oDS.Tables[tbCount].Rows[dataCount][colCount].ToString() + "</td>");

                                             }
                                             else if (strCell == "1")
                                             {
                                                 if ((oDS.Tables[tbCount].Columns[colCount].ColumnName != "Lag Invoice Days") && (oDS.Tables[tbCount].Columns[colCount].ColumnName != "Lag Upload Days"))
                                                 {
                                                     sb.Append("<td > </td>");
                                                 }
                                                 else
                                                 {
                                                     sb.Append("<td >" + oDS.Tables[tbCount].Rows[dataCount][colCount].ToString() + "</td>");
                                                 }
                                             }
                                             else if (strCell == "0")
                                             {
                                                 if ((oDS.Tables[tbCount].Columns[colCount].ColumnName != "Lag Invoice Days") && (oDS.Tables[tbCount].Columns[colCount].ColumnName != "Lag Upload Days"))
                                                 {
                                                     sb.Append("<td  style=background-color:red;></td>");
                                                 }
                                                 else
                                                 {
                                                     sb.Append("<td >" + oDS.Tables[tbCount].Rows[dataCount][colCount].ToString() + "</td>");
                                                 }
                                             }

                                             else
                                             {
                                                 sb.Append("<td >" + oDS.Tables[tbCount].Rows[dataCount][colCount].ToString() + "</td>");
                                             }
                                         }
                                         else if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf(":") >= 0)
                                         {
                                             if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf(":") != 14 && oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf(":") != 15)
                                             {
                                                 if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().Contains(":{") == false)
                                                 {
                                                     sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");

                                                 }
                                                 else
                                                 {
                                                     sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().Substring(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf(":") + 1)) + "</td>");
                                                 }
                                             }
                                             else
                                             {
                                                 sb.Append("<td align=left>[" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "]</td>");
                                             }
                                         }
                                         else if (oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf("}") >= 0)
                                         {
                                             sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().Substring(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString().IndexOf("}") + 1)) + "</td>");
                                         }
                                         else
                                         {
                                             sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                         }
                                     }
                                 }
                                 if (isSrno && isColumnHeader == false)
                                 {
                                     if (oDS.Tables[tbCount].Columns[colCount].ColumnName != "GRANDTOTAL")
                                     {
                                         string FirstCell = oDS.Tables[tbCount].Rows[dataCount][colCount].ToString();

                                         if (FirstCell == "GRANDTOTAL" || FirstCell == "AVAILABILITY")
                                         {
                                             FlagSubtotal = true;
                                         }
                                         else
                                         {
                                             sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                         }
                                     }
                                 }
                                 if (!isSrno)
                                 {
                                     if (isColumnHeader && oDS.Tables[tbCount].Columns[colCount].ColumnName != "SL")
                                     {
                                         sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                     }
                                 }

                                 if (!isSrno && isColumnHeader == false)
                                 {
                                     if (oDS.Tables[tbCount].Columns[colCount].ColumnName != "SL" && oDS.Tables[tbCount].Columns[colCount].ColumnName != "GRANDTOTAL")
                                     {
                                         string FirstCell = oDS.Tables[tbCount].Rows[dataCount][colCount].ToString();

                                         if (FirstCell == "GRANDTOTAL" || FirstCell == "AVAILABILITY")
                                         {
                                             FlagSubtotal = true;
                                         }
                                         else
                                         {
                                             sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[tbCount].Rows[dataCount][colCount].ToString()) + "</td>");
                                         }
                                     }

                                 }
                             }
                         }
                         sb.Append("</tr>");
                     }
                 }
                 sb.Append("</table>");

                 HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
             }
         }
         catch (System.Data.Odbc.OdbcException ex)
         {
             Exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
         }
         // After an OdbcException the HTML built up to that point is returned.
         return (sb.ToString());
     }

}
