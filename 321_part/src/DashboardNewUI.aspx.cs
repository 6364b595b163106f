/*
 * Serves a sales dashboard: on first load it turns the ERP code in the query string into a user id
 * and keeps it in session. It also reads the log directory and the graph-on-load switch from the
 * settings table, and fills the month list with twelve months ending at yesterday's month. The
 * static page methods below are called from client script with a month, region, state or SKU. Each
 * one builds a DashboardChartService, returns its JSON, logs the arguments and result through
 * WriteToLog, and returns empty text on failure. Every log write uses the static logfile path that
 * Page_Load sets, which all requests share.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class DashboardNewUI : System.Web.UI.Page
{
    private string strConnectionStringForChart = ConfigurationManager.AppSettings["ConnectionString"].ToString();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Raw text of the IsGenerateGraphOnLoad setting; it is parsed into isGraphOnLoad only when it
    /// reads true or false.
    /// </summary>
    private string strIsGraphOnLoad = "";
    string strUserId = string.Empty;
    string strUserErpCode = string.Empty;
    /// <summary>
    /// Stays false unless the setting text is true or false in any letter case, so any other value
    /// registers no startup script.
    /// </summary>
    private bool isGraphOnLoad;


    /// <summary>
    /// Static, so it is built once per application domain when the class is first used; WriteToLog
    /// appends it to the directory path it is given.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    /// <summary>
    /// Static and shared by every request and page method. Page_Load overwrites it from the
    /// REPORTPATH setting on each first load. WriteToLog joins it directly to the file name, so the
    /// stored value needs a trailing separator.
    /// </summary>
    public static string logfile = "C:\\JALTELIO\\SELSALIX\\REPORTS\\";
    public static string strJson = string.Empty;
    /// <summary>
    /// Set by bindMonthDdl to the second row's month text in its original case, for example
    /// Feb-yyyy when the first row is MAR-yyyy.
    /// </summary>
    public static string strPreviousMonth = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        strUserErpCode = Request.QueryString["UserERPCode"].ToString();
        // Doubling single quotes keeps the ERP code inside the SQL string literal; an empty result
        // means the code matched no user.
        strUserId = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select id from usermaster where erpcode='" + strUserErpCode.Replace("'", "''") + "'");
        if (!string.IsNullOrEmpty(strUserId))
        {
            // JsonforFourReagion reads this session key to pass the user id to the region-wise
            // sales query, which is why it enables session state.
            Session["LoginUserID"] = strUserId;
            // This text is cleared only on the first load, so postbacks keep showing it.
            lblMessage.Text = "FG";
            if (!IsPostBack)
            {
                try
                {
                    Session["FinalData"] = null;


                    lblMessage.Text = "";


                    // Replaces the shared static log directory for every later log call, including
                    // page methods from other sessions.
                    logfile = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='REPORTPATH'");
                    strIsGraphOnLoad = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='IsGenerateGraphOnLoad'");
                    if (string.IsNullOrEmpty(strIsGraphOnLoad) != true)
                    {
                        // Checks the text first because Boolean.Parse would throw on other values.
                        if (strIsGraphOnLoad.ToUpper().Equals("TRUE") || strIsGraphOnLoad.ToUpper().Equals("FALSE"))
                        {
                            isGraphOnLoad = Boolean.Parse(strIsGraphOnLoad);
                        }
                    }
                    DataTable dt = bindMonthDdl();
                    ddlMonth.DataSource = dt.DefaultView;
                    ddlMonth.DataTextField = "Month";
                    ddlMonth.DataValueField = "MonthNumber";
                    ddlMonth.DataBind();
                    // The prompt takes index 0, so selecting index 1 picks the first generated
                    // row, the month that contains yesterday.
                    ddlMonth.Items.Insert(0, "Select Month");
                    ddlMonth.SelectedIndex = 1;

                    if (isGraphOnLoad)
                    {
                        // Registered as a startup script so the client function
                        // GenerateGraphOnLoad runs once the window has loaded.
                        String cbReference = "window.onload = function() { GenerateGraphOnLoad(); };";
                        ClientScript.RegisterStartupScript(GetType(), "GenerateGraphOnLoad", cbReference, true);
                    }

                }
                catch (Exception gh)
                {
                    // Any failure in the setup above is only logged, and the month list may be
                    // left unbound.
                    WriteToLog(" if (!IsPostBack)", gh.Message, logfile);

                }
            }
        }
        else
        {
            // HtmlEncode stops the echoed query-string value from being rendered as markup.
            lblMessage.Text = "User with ERPCode=" + Server.HtmlEncode(strUserErpCode) + " Does not Exist";
        }
    }
    /// <summary>
    /// Creates the log file if it is missing, then appends a timestamp, a blank line, a line of the
    /// form FunctionName ### ErrorMessage, and another blank line. Any I/O error is caught here, so
    /// logging never throws into the caller.
    /// </summary>
    public static void WriteToLog(string FunctionName, string ErrorMessage, string LogFilePath)
    {
        try
        {
            if (!File.Exists(LogFilePath + strlogFile))
            {
                FileStream fs = File.Create(LogFilePath + strlogFile);
                fs.Close();
            }


            TextWriter tw = new StreamWriter(LogFilePath + strlogFile, true);
            tw.WriteLine(System.DateTime.Now);
            tw.WriteLine();
            tw.WriteLine(FunctionName + " ### " + ErrorMessage);
            tw.WriteLine();
            tw.Close();
        }
        catch (Exception e)
        {
            string strmsg = e.Message;
        }
    }
    /// <summary>
    /// Builds a two-column table whose text and value are the same upper-cased MMM-yyyy string, for
    /// twelve months counting back from the month that contains yesterday.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        DateTime fromDate = System.DateTime.Now.Date;
        int month = fromDate.Month;
        int year = fromDate.Year;

        int m;
        string monthyrStr = "";
        DataTable dtTable = new DataTable("Month");
        DataColumn dtColumn1 = new DataColumn("Month", typeof(String));
        dtTable.Columns.Add(dtColumn1);
        DataColumn dtColumn2 = new DataColumn("MonthNumber", typeof(String));
        dtTable.Columns.Add(dtColumn2);

        DataRow dtRow;
        // Each pass steps one day back to reach the last day of the previous month, then resets
        // fromDate to the first of that month. On the 15th of March, pass 1 lands on the 14th and
        // gives MAR, and fromDate becomes March 1st. Pass 2 lands on February's last day and gives
        // FEB, and so on until pass 12 gives APR of the year before. On the 1st of a month, pass 1
        // already yields the previous month.
        for (m = 1; m <= 12; m++)
        {
            dtRow = dtTable.NewRow();
            var tomonth = fromDate.AddDays(-1);
            // MMM follows the current thread culture, so the language of the abbreviation depends
            // on culture settings.
            monthyrStr = tomonth.ToString("MMM") + "-" + tomonth.Year;
            if (m == 2)
            {
                strPreviousMonth = monthyrStr;

            }
            month = tomonth.Month;
            fromDate = tomonth.AddDays(-(tomonth.Day - 1));
            dtRow["Month"] = monthyrStr.ToUpper();
            dtRow["MonthNumber"] = monthyrStr.ToUpper();
            dtTable.Rows.Add(dtRow);
        }
        dtTable.AcceptChanges();
        return dtTable;
    }


    #region metods

    /// <summary>
    /// Session access is enabled so that LoginUserID, set by Page_Load, can be read; a missing
    /// session value becomes an empty string through Convert.ToString.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getRegionwiseSales(pmonth, Convert.ToString(System.Web.HttpContext.Current.Session["LoginUserID"]), "");
            WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + ",'') ", logfile);
            WriteToLog("JsonforFourreagion", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("JsonforFourreagion", e.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Declared without session access; it sends the month and region to getStatewiseSale.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string StatewiseGraph(string pmonth, string pRegion)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getStatewiseSale(pmonth, pRegion);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", "StatewiseGraph(" + pmonth + "," + pRegion + ")", logfile);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("StatewiseGraph", e.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Logs the result after the try block, so a failure writes two entries: the error, then the
    /// empty result that is returned.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        string retStr = "";
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            retStr = objdashboard.GetRegionLineChartJSON(strRegion, strMonth);

        }
        catch (Exception e)
        {
            WriteToLog("readJsonDataForRegion(string Region)", e.Message, logfile);
        }
        WriteToLog("readJsonDataForRegion(string Region)", retStr, logfile);
        return retStr;
    }

    /// <summary>
    /// Drills down to SKU level for one month, region and state.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, string pState)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getSKUwiseSale(pMonth, pRegion, pState);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", "SKUwiseGraph(" + pMonth + ", " + pRegion + "," + pState + ")", logfile);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("SKUwiseGraph", e.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Returns the level-1 names for the chosen month as JSON text from the service.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")", logfile);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", e.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Returns the names of the states within a region for the chosen month.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getStateNamesUnderPerticularRegion(pMonth, pRegion);

            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")", logfile);
            WriteToLog("getStateNameRegionwise(string pRegion)", strjson, logfile);
            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("getStateNameRegionwise", e.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Returns the SKU names within a state, using the same three filters as SKUwiseGraph.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getSKUNamesUnderPerticularState(Month, Region, State);

            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")", logfile);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("getSKUNameStatewise", e.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Line-chart data for states within a region; unlike the bar-chart methods, it takes no month.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getStatesinRegionforLinegraph(State, pRegion);

            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")", logfile);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("StatewiseLineChart", e.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Line-chart data for one SKU item within a state and region, again with no month argument.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        try
        {
            DashboardChartService objdashboard = new DashboardChartService();
            string strjson = objdashboard.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")", logfile);
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", strjson, logfile);

            return strjson;
        }
        catch (Exception e)
        {
            WriteToLog("SKUwiseLineChart", e.Message, logfile);
            return "";
        }
    }


    #endregion
    protected void btnCreatePieChart_Click(object sender, EventArgs e)
    {
    }


}
