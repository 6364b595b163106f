/*
 * Runs a sales dashboard page and the static web methods its client script calls for chart data.
 * On first load, Page_Load resolves the user from the UserERPCode query value and stores the id in
 * session. It then reads the report path and the graph-on-load setting and fills a month dropdown
 * with twelve months counted back from today. Each web method creates a DashboardChartService,
 * forwards its arguments, logs the call and the returned JSON through WriteToLog, and returns ""
 * after an exception. The log folder is the static logfile, which Page_Load overwrites from
 * settings, so web methods write wherever the latest first load pointed it.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data;
using System.Web.SessionState;
using System.IO;
using Smile.net;
using System.Web.Configuration;

using System.Web.Services;

public partial class DashboardNewUI : System.Web.UI.Page
{
    /// <summary>
    /// Read each time a page instance is built; ToString throws if the ConnectionString key is
    /// absent.
    /// </summary>
    string strConnectionStringForChart = ConfigurationManager.AppSettings["ConnectionString"].ToString();

    GenClass objGen = new GenClass();
    string strIsGraphOnLoad = "";
    /// <summary>
    /// Static, so the date in the name is fixed when the class is first used and stays the same for
    /// later requests in the same application domain.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    /// <summary>
    /// Shared by all requests and replaced in Page_Load by the REPORTPATH setting; WriteToLog joins
    /// it directly to strlogFile, so it must end with a path separator.
    /// </summary>
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";
    private bool isGraphOnLoad = false;
    string strUserId = string.Empty;
    string strUserErpCode = string.Empty;
    public static string strJson = string.Empty;
    /// <summary>
    /// Filled by bindMonthDdl with the label of its second row.
    /// </summary>
    public static string strPreviousMonth = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included; a missing UserERPCode value makes ToString
        // throw.
        strUserErpCode = Request.QueryString["UserERPCode"].ToString();
        // EscapeSql doubles quotes so the code stays inside the quoted literal; a null or empty
        // result sends control to the not-found branch.
        strUserId = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select id from usermaster where erpcode='" + EscapeSql(strUserErpCode) + "'");
        if (!string.IsNullOrEmpty(strUserId))
        {
            Session["LoginUserID"] = strUserId;
            // Cleared again below on first load, so this text remains only on postbacks.
            lblMessage.Text = "FG";
            if (!IsPostBack)
            {

                try
                {
                    Session["FinalData"] = null;
                    lblMessage.Text = "";

                    // Changes the static log path for every later call, including web methods
                    // running for other sessions.
                    logfile = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='REPORTPATH'");
                    strIsGraphOnLoad = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='IsGenerateGraphOnLoad'");
                    if (!string.IsNullOrEmpty(strIsGraphOnLoad))
                    {
                        // Only TRUE or FALSE in any letter case is parsed; any other value leaves
                        // isGraphOnLoad false instead of letting bool.Parse throw.
                        if (strIsGraphOnLoad.ToUpper().Equals("TRUE") || strIsGraphOnLoad.ToUpper().Equals("FALSE"))
                        {
                            isGraphOnLoad = bool.Parse(strIsGraphOnLoad);
                        }
                    }

                    //***Bind month dropdown
                    DataTable dt = bindMonthDdl();

                    // Text and value both come from the same upper-cased "MMM-yyyy" label, so the
                    // client receives the label, not a month number.
                    ddlMonth.DataSource = dt.DefaultView;
                    ddlMonth.DataTextField = "Month";
                    ddlMonth.DataValueField = "MonthNumber";
                    ddlMonth.DataBind();
                    // The placeholder takes index 0, so index 1 selects the first generated row,
                    // which is the current month unless today is the 1st.
                    ddlMonth.Items.Insert(0, "Select Month");
                    ddlMonth.SelectedIndex = 1;
                    //**** end

                    if (isGraphOnLoad)
                    {
                        string script = "window.onload = function() { GenerateGraphOnLoad(); };";
                        // The key stops a second registration of the same script; assigning
                        // window.onload replaces any handler set the same way earlier.
                        ClientScript.RegisterStartupScript(this.GetType(), "GenerateGraphOnLoad", script, true);
                    }
                }
                catch (Exception Ex)
                {
                    // Errors from first-load setup are only logged, so the page still renders with
                    // whatever was bound before the failure.
                    WriteToLog(" if (!IsPostBack)", Ex.Message, logfile);
                }
            }
        }
        else
        {
            lblMessage.Text = "User with ERPCode=" + Server.HtmlEncode(strUserErpCode) + " Does not Exist";

        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal; null is passed through
    /// unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Method to write error messages to Log File.
    /// </summary>
    /// <param name="ErrorMessage">Error Message</param>
    /// <param name="LogFilePath">Path to Log Files</param>
    public static void WriteToLog(String FunctionName, String ErrorMessage, string LogFilePath)
    {
        // Any exception, such as a missing folder or a locked file, is caught and dropped, so
        // callers never see logging failures.
        try
        {
            FileStream fs;

            //Ceck if No File then create new file
            if (System.IO.File.Exists(LogFilePath + strlogFile) == false)
            {
                // Create returns an open stream; closing it releases the handle before the
                // StreamWriter reopens the same file for appending.
                fs = System.IO.File.Create(LogFilePath + strlogFile);
                fs.Close();
            }

            // Open output stream for logging output
            TextWriter tw = new StreamWriter(LogFilePath + strlogFile, true);

            // Write the log
            tw.WriteLine(System.DateTime.Now);
            tw.WriteLine();
            // Each entry is a timestamp line, a blank line, "FunctionName ### message", and
            // another blank line.
            tw.WriteLine(FunctionName + " ### " + ErrorMessage);
            tw.WriteLine();

            tw.Close();
        }
        catch (Exception ex)
        {
            string strErrorMessage = ex.Message.ToString();
        }
    }

    /// <summary>
    /// Builds twelve month labels, newest first, by repeatedly stepping back one day and then
    /// jumping to the first of that month.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        //Get system date and then create DataTable for month Dropdown & bind it
        DateTime date1 = System.DateTime.Now.Date;
        Int32 intCurrentMonth = date1.Month;
        int currentYear = date1.Year;
        int intCounter = 1;
        string strMonthName = "";
        //create DataTable object

        DataTable dtMonth = new DataTable("Month");

        DataColumn dtcolMonth = new DataColumn("Month", typeof(System.String));
        dtMonth.Columns.Add(dtcolMonth);

        DataColumn dtcolMonthNumber = new DataColumn("MonthNumber", typeof(System.String));
        dtMonth.Columns.Add(dtcolMonthNumber);
        DataRow dRow;

        DateTime PreviuosMonth;
        while (intCounter <= 12)
        {

            dRow = dtMonth.NewRow();
            // Trace for 15 Mar 2024: step 1 gives 14 Mar, "MAR-2024", then date1 becomes 1 Mar.
            // Step 2 gives 29 Feb, "FEB-2024". On the 1st of a month, the first row is already the
            // previous month.
            PreviuosMonth = date1.AddDays(-1);
            // "MMM" uses the current culture's abbreviated month name, so labels depend on the
            // server culture.
            strMonthName = PreviuosMonth.ToString("MMM") + "-" + PreviuosMonth.Year;
            if (intCounter == 2)
            {
                // The static value keeps the label from the latest call to this method, for every
                // user.
                strPreviousMonth = strMonthName;
            }
            var Month = PreviuosMonth.Month;
            // Subtracting Day-1 moves to the 1st of the month, so the next AddDays(-1) lands on
            // the last day of the month before.
            date1 = PreviuosMonth.AddDays(-(PreviuosMonth.Day - 1));
            dRow["Month"] = strMonthName.ToUpper();
            dRow["MonthNumber"] = strMonthName.ToUpper();

            dtMonth.Rows.Add(dRow);
            intCounter++;
        }

        dtMonth.AcceptChanges();

        return dtMonth;
    }

    #region Web Methods

    /// <summary>
    /// EnableSession is required because this method reads LoginUserID, which Page_Load stores in
    /// session.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            // If Page_Load has not run in this session, Convert.ToString turns the missing value
            // into an empty string and the service gets an empty user id.
            string strJson = objDashboardChartService.getRegionwiseSales(pmonth, Convert.ToString(HttpContext.Current.Session["LoginUserID"]), "");
            WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + ",'') ", logfile);
            WriteToLog("JsonforFourreagion", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("JsonforFourreagion", Ex.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// No EnableSession here or below, so these methods depend only on the arguments sent by the
    /// client.
    /// </summary>
    [WebMethod]
    public static string StatewiseGraph(string pmonth, string pRegion)
    {
        try
        {

            DashboardChartService objDashboardChartService = new DashboardChartService();
            string strJson = objDashboardChartService.getStatewiseSale(pmonth, pRegion);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", "StatewiseGraph(" + pmonth + "," + pRegion + ")", logfile);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("StatewiseGraph", Ex.Message, logfile);
            return "";
        }
    }
    [WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        // Starts empty, so a failure still reaches the log line and returns "".
        string strJson = "";

        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            strJson = objDashboardChartService.GetRegionLineChartJSON(strRegion, strMonth);

        }
        catch (Exception Ex)
        {
            WriteToLog("readJsonDataForRegion(string Region)", Ex.Message, logfile);
        }
        // Unlike the other web methods, this logs only the result, and does so after both success
        // and failure.
        WriteToLog("readJsonDataForRegion(string Region)", strJson, logfile);
        return strJson;
    }
    [WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, string pState)
    {
        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            string strJson = objDashboardChartService.getSKUwiseSale(pMonth, pRegion, pState);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", "SKUwiseGraph(" + pMonth + ", " + pRegion + "," + pState + ")", logfile);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("SKUwiseGraph", Ex.Message, logfile);
            return "";
        }
    }

    [WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        try
        {
            DashboardChartService objDashboardCharService = new DashboardChartService();
            string strJson = objDashboardCharService.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")", logfile);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", Ex.Message, logfile);
            return "";
        }
    }
    [WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            string strJson = objDashboardChartService.getStateNamesUnderPerticularRegion(pMonth, pRegion);
            // Both month and region go to the service, but only the region is written to the log.
            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")", logfile);
            WriteToLog("getStateNameRegionwise(string pRegion)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("getStateNameRegionwise", Ex.Message, logfile);
            return "";
        }
    }
    [WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {
        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            string strJson = objDashboardChartService.getSKUNamesUnderPerticularState(Month, Region, State);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")", logfile);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", strJson, logfile);

            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("getSKUNameStatewise", Ex.Message, logfile);
            return "";
        }
    }

    //StatewiseLineChart - Get the data for StateWiseLine Chart
    [WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        // Returns line-chart JSON for a state within a region; failures are logged and give "".
        try
        {

            DashboardChartService objDashboardChartService = new DashboardChartService();
            string strJson = objDashboardChartService.getStatesinRegionforLinegraph(State, pRegion);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")", logfile);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("StatewiseLineChart", Ex.Message, logfile);
            return "";
        }
    }

    //SKUwiseLineChart - Get the data for Skuwise Line Chart
    [WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        try
        {
            DashboardChartService objDashboardChartService = new DashboardChartService();
            // The item argument narrows the line chart to one SKU in the given region and state.
            string strJson = objDashboardChartService.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")", logfile);
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", strJson, logfile);
            return strJson;
        }
        catch (Exception Ex)
        {
            WriteToLog("SKUwiseLineChart", Ex.Message, logfile);
            return "";
        }
    }
    #endregion
    protected void btnCreatePieChart_Click(object sender, EventArgs e)
    {
    }
}
