/*
 * Serves a sales dashboard page. On first load it fills a month list, a brand drop-down from PITEM
 * narrowed by the session's item classification criteria, and a list of other brands from
 * PITEMCOMPETITION. Static web methods take the month, region, state or SKU chosen on the client
 * and pass it to DashboardChartService. Each logs the call and the JSON it returns, and returns an
 * empty string if an exception is caught. The add and remove buttons move brands between two list
 * boxes and keep the chosen ids in a hidden field as a comma-separated string. All logging goes
 * through WriteToLog into the directory held in the static logfile field.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Web.Services;
using System.Configuration;
using System.Web.Configuration;
using System.Web;


public partial class DashboardGraphReport : System.Web.UI.Page 
{

    

    /// <summary>
    /// Set once when the class is first used, so the date in the file name is the date of that
    /// moment and stays fixed for as long as the application domain lives.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    /// <summary>
    /// Default log directory. Page_Load replaces it with the REPORTPATH setting, and because the
    /// field is static the web methods log to whatever value was set last.
    /// </summary>
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";

    /// <summary>
    /// Read when each page instance is constructed. ToString throws if the ConnectionString key is
    /// missing from AppSettings.
    /// </summary>
    private string strConnectionStringForChart = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
    public static string strJson = string.Empty;

    GenClass objGen = new GenClass();
    GenClass ItemList = new GenClass();

    private string strLoginId;
    private SqlConnection SqlConn;
    private SqlCommand sqlCmd;

    /// <summary>
    /// Static, so every instance sees the id from the most recent Page_Load, not the current
    /// request's own session.
    /// </summary>
    public static string strLoginUserID = string.Empty;
    private string strSelDivision = "";
    private string Criteria = "";
    private string query = string.Empty;
    /// <summary>
    /// Filled by bindMonthDdl with the second month row, in mixed case such as "Feb-2024", unlike
    /// the upper-case list values.
    /// </summary>
    public static string strPreviousMonth = string.Empty;

    /// <summary>
    /// Page Load.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, before the first-load block.
        strLoginUserID = (string)Session["UserId"];
        if (!IsPostBack)
        {
            try
            {
                // JsonforFourReagion also clears this entry before it asks the service for fresh
                // region data.
                Session["FinalData"] = null;
                lblMessage.Text = "";


                // Done first so that later failures in this block are logged under the configured
                // report path. If this call throws, the catch logs to the previous directory.
                logfile = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='REPORTPATH'");
                DataTable MonthTable = bindMonthDdl();
                ddlMonth.DataSource = MonthTable.DefaultView;
                ddlMonth.DataTextField = "Month";
                ddlMonth.DataValueField = "MonthNumber";
                ddlMonth.DataBind();
                // The placeholder sits at index 0 with the value "Select Month".
                // JsonforFourReagion treats that value as no month chosen.
                ddlMonth.Items.Insert(0, "Select Month");
                ddlMonth.SelectedIndex = 0;

                // If the session has no such entry, ToString throws, the catch below logs it, and
                // neither brand list is bound.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    // Double quotes become single quotes so the criteria can be joined into the
                    // SQL text. The trailing space separates it from the ORDER BY that follows.
                    strSelDivision = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
                }



                query = "select distinct brandid as Id,brand as Name from PITEM  ";
                if (strSelDivision != "")
                {
                    // The base query has no where clause, so a non-empty criteria always takes the
                    // " where " branch.
                    if (query.Contains("where"))
                    {
                        query = query + " and ";
                    }
                    else
                    {
                        query = query + " where ";
                    }
                }
                // Example: criteria division="A" gives "select distinct brandid as Id,brand as
                // Name from PITEM   where division='A'  ORDER BY Name".
                query = query + strSelDivision + " ORDER BY Name";

                ddlBrand.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlBrand.DataTextField = "Name";
                ddlBrand.DataValueField = "id";
                ddlBrand.DataBind();
                Session["ErrorPosition"] = "After binding ddlBrand";

                // The placeholder text is the label without its last two characters, so "Brand :"
                // gives "Select Brand". Its value is the empty string. A label shorter than two
                // characters throws here.
                ddlBrand.Items.Insert(0, new ListItem("Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2), ""));


                query = "select distinct brandid as Id,brand as Name from PITEMCOMPETITION ";
                // The table name "Brand" is passed so that ds.Tables["Brand"] below finds the
                // result.
                DataSet ds = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", query);
                Session.Remove("GroupID");
                DataView dv = new DataView();
                dv = ds.Tables["Brand"].DefaultView;
                dv.Sort = "Name";
                // The sorted view is kept in session after any earlier one is removed, and the
                // same view is bound to lstOtherBrands.
                Session["GroupID"] = dv;
                lstOtherBrands.DataSource = dv;
                lstOtherBrands.DataTextField = "Name";
                lstOtherBrands.DataValueField = "Id";
                lstOtherBrands.DataBind();
            }
            catch (Exception ex)
            {
                WriteToLog(" if (!IsPostBack)", ex.Message, logfile);
            }
        }
    }

    /// <summary>
    /// Create Log File And write errors into log file.
    /// </summary>
    /// <param name="FunctionName"></param>
    /// <param name="ErrorMessage"></param>
    public static void WriteToLog(string FunctionName, string ErrorMessage, string LogFilePath)
    {
        // Creates the file if it is missing, then appends the timestamp, a blank line,
        // "FunctionName ### ErrorMessage" and another blank line. Every exception is caught here,
        // so logging never throws to the caller.
        try
        {
            if (!File.Exists(LogFilePath + strlogFile))
            {
                FileStream MyFileStreamNew = File.Create(LogFilePath + strlogFile);
                MyFileStreamNew.Close();
            }
            //Create writer to append log file
            TextWriter mywriter = new StreamWriter(LogFilePath + strlogFile, true);

            //Write line into it
            mywriter.WriteLine(DateTime.Now);
            mywriter.WriteLine();
            mywriter.WriteLine(FunctionName + " ### " + ErrorMessage);
            mywriter.WriteLine();
            mywriter.Close();

        }
        catch (Exception ex1)
        {
            // The message is only kept in a local and is dropped, so a failed write leaves no
            // trace.
            string str = ex1.Message;
        }
    }

    /// <summary>
    /// Returns twelve rows, starting with the month of yesterday and going back one month per row.
    /// Text and value are the same upper-case "MMM-yyyy" string.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        DateTime startDate = DateTime.Now.Date;
        Int16 month = (Int16)startDate.Month;
        Int16 year = (Int16)startDate.Year;
        Int16 count = 1;
        string monthName = "";
        DataTable objDatatable = new DataTable("Month");
        DataColumn objDataColumn = new DataColumn("Month", typeof(System.String));
        objDatatable.Columns.Add(objDataColumn);
        objDataColumn = new DataColumn("MonthNumber", typeof(System.String));
        objDatatable.Columns.Add(objDataColumn);

        while (count <= 12)
        {
            DataRow dr = objDatatable.NewRow();
            DateTime objdate;

            // Example for 15 Mar 2024: this gives 14 Mar, so the row is "MAR-2024". On the 1st of
            // a month the first row is the previous month.
            objdate = startDate.AddDays(-1);
            monthName = objdate.ToString("MMM") + "-" + objdate.Year;

            if (count == 2)
                strPreviousMonth = monthName;
            month = (Int16)objdate.Month;
            // Moves to the first day of objdate's month, here 1 Mar. The next pass then lands on
            // 29 Feb and yields "FEB-2024". The twelfth row is "APR-2023".
            startDate = objdate.AddDays(-(Int32)(objdate.Day - 1));
            dr["Month"] = monthName.ToUpper();
            dr["MonthNumber"] = monthName.ToUpper();

            objDatatable.Rows.Add(dr);
            count++;
        }
        objDatatable.AcceptChanges();
        return objDatatable;
    }

    /// <summary>
    /// Return regionwise sales in json format for the selected month and brands.
    /// </summary>
    [WebMethod]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        try
        {
            string strOutput = "";
            // Works only when BrandList has at least 15 characters and a month has been picked.
            // Otherwise it returns "0" for a list that is too short, or "1" for a long enough list
            // with no month.
            if (BrandList.Length >= 15 && pmonth != "Select Month")
            {
                // Strips one leading and one trailing comma, so ",12,34," becomes "12,34".
                // btnAdd_Click builds the hidden field with a leading comma.
                if (BrandList.StartsWith(","))
                    BrandList = BrandList.Substring(1);
                if (BrandList.EndsWith(","))
                    BrandList = BrandList.Substring(0, BrandList.Length - 1);
                HttpContext.Current.Session["FinalData"] = null;
                DashboardChartService _DashboardChartService = new DashboardChartService();
                // The user id comes from the current session, not from the static strLoginUserID.
                string strSessionUserID = (string)HttpContext.Current.Session["UserId"];
                strOutput = _DashboardChartService.getRegionwiseSales(pmonth, strSessionUserID, BrandList);
                WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + "," + BrandList + ") ", logfile);
                WriteToLog("JsonforFourreagion", strOutput, logfile);
                return strOutput;
            }
            else
            {

                if (BrandList.Length < 15)
                    strOutput = "0";
                else
                    strOutput = "1";

            }
            return strOutput;
        }
        catch (Exception ex)
        {
            WriteToLog("JsonforFourreagion", ex.Message, logfile);
            // An empty string tells the caller that an exception was logged.
            return "";
        }
    }

    /// <summary>
    /// Return statewise sales in json format for the region.
    /// </summary>
    [WebMethod]
    public static string StatewiseGraph(string pmonth, String pRegion)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            // This local shadows the static strJson field, which keeps its value.
            string strJson = _DashboardChartService.getStatewiseSale(pmonth, pRegion);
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

    /// <summary>
    /// Return line chart data in json format for the region.
    /// </summary>
    [WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        // Starts empty, so if the service throws, the same empty string is logged and returned
        // after the catch.
        string strJson = "";
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();


            strJson = _DashboardChartService.GetRegionLineChartJSON(strRegion, strMonth);
        }

        catch (Exception Ex)
        {
            WriteToLog("readJsonDataForRegion(string Region)", Ex.Message, logfile);
        }
        // Runs whether or not the call succeeded.
        WriteToLog("readJsonDataForRegion(string Region)", strJson, logfile);
        return strJson;
    }

    /// <summary>
    /// Return data in json format to display SKUwise graph in drilldown.
    /// </summary>
    [WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, String pState)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getSKUwiseSale(pMonth, pRegion, pState);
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

    /// <summary>
    /// Return region name under criteria
    /// </summary>
    [WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")", logfile);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", strJson, logfile);
            return strJson;
        }
        catch (Exception ex)
        {
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", ex.Message, logfile);
            return "";
        }

    }

    /// <summary>
    /// Return State Name on Particualr Region
    /// </summary>
    [WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getStateNamesUnderPerticularRegion(pMonth, pRegion);
            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")", logfile);
            WriteToLog("getStateNameRegionwise(string pRegion)", strJson, logfile);
            return strJson;
        }
        catch (Exception ex)
        {
            WriteToLog("getStateNameRegionwise", ex.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Return SKU Name on Particualr State
    /// </summary>
    [WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getSKUNamesUnderPerticularState(Month, Region, State);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")", logfile);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", strJson, logfile);
            return strJson;
        }
        catch (Exception ex)
        {
            WriteToLog("getSKUNameStatewise", ex.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Return statewise line chart data in json format for the region.
    /// </summary>
    [WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getStatesinRegionforLinegraph(State, pRegion);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")", logfile);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", strJson, logfile);
            return strJson;
        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseLineChart", ex.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Return SKUwise line chart data in json format for the state.
    /// </summary>
    [WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        try
        {
            DashboardChartService _DashboardChartService = new DashboardChartService();
            string strJson = _DashboardChartService.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")", logfile);
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", strJson, logfile);
            return strJson;
        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseLineChart", ex.Message, logfile);
            return "";
        }
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        if (lstOtherBrands.SelectedIndex != -1)
        {
            // Each add appends ",id", so the field reads like ",12,34".
            hfOtherBrands.Value = hfOtherBrands.Value + "," + lstOtherBrands.SelectedItem.Value;
            ListItem litem = new ListItem(lstOtherBrands.SelectedItem.Text, lstOtherBrands.SelectedItem.Value);
            lstBrand.Items.Add(litem);
            // ListItem equality compares Text and Value, so the new item removes the matching
            // entry.
            lstOtherBrands.Items.Remove(litem);
        }
    }

    protected void btnRemove_Click(object sender, EventArgs e)
    {
        if (lstBrand.SelectedIndex != -1)
        {
            string strTemp = hfOtherBrands.Value;
            // Example: ",12,34" with 12 selected becomes ",12,34,", then ",34,", and the next line
            // trims it to ",34". The appended comma lets the last id match too.
            strTemp = (strTemp + ",").Replace("," + lstBrand.SelectedItem.Value + ",", ",");
            strTemp = strTemp.Substring(0, strTemp.Length - 1);
            ListItem litem = new ListItem(lstBrand.SelectedItem.Text, lstBrand.SelectedItem.Value);

            lstBrand.Items.Remove(litem);
            lstOtherBrands.Items.Add(litem);

            // Rebuilds the remaining items into a table so the list is shown sorted by Name.
            // Binding a DataTable uses its DefaultView, which carries the sort.
            DataTable dt = new DataTable();
            dt.Columns.Add("Name", typeof(String));
            dt.Columns.Add("Id", typeof(String));

            foreach (ListItem item in lstOtherBrands.Items)
            {
                dt.Rows.Add(item.Text.ToString(), item.Value.ToString());
            }
            dt.DefaultView.Sort = "Name";
            // Clears the old binding before the sorted table is bound.
            lstOtherBrands.DataSource = null;
            lstOtherBrands.DataBind();
            lstOtherBrands.DataSource = dt;
            lstOtherBrands.DataBind();
            hfOtherBrands.Value = strTemp;

        }
    }
}
