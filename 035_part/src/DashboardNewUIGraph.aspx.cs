/*
 * Serves a sales dashboard page and the chart data behind it. On first load it fills a month
 * dropdown with twelve months counting back from today. It fills a brand dropdown from PITEM,
 * filtered by the criteria the session holds, and a list box of other brands from
 * PITEMCOMPETITION. The Add and Remove buttons move brands between two list boxes and keep their
 * ids in the hidden field hfOtherBrands as a comma-prefixed list. Static WebMethods each create a
 * DashboardChartService, pass their arguments to it, write the call and its result to a daily log
 * file, and return "" when an exception is thrown.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using SELSALIX;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Web.UI.HtmlControls;

public partial class DashboardGraphReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblmonth;
    protected DropDownList ddlMonth;
    protected ListBox lstOtherBrands;
    protected Button btnAdd;
    protected Button btnRemove;
    protected ListBox lstBrand;
    /// <summary>
    /// Holds the ids of the brands moved into lstBrand, each preceded by a comma, such as ",7,9";
    /// btnAdd_Click and btnRemove_Click keep it in step with lstBrand.
    /// </summary>
    protected HiddenField hfOtherBrands;
    protected Button btnCreatePieChart;
    protected Label lblBrand;
    protected DropDownList ddlBrand;
    protected HiddenField HiddenField1;
    protected Label lblLevel1;
    protected HiddenField HiddenField2;
    protected Label lblLevel2;
    protected Label lblMessage;
    protected HtmlForm Form1;

    /// <summary>
    /// Static, so the date in the name is fixed when the class is first used, and every later write
    /// goes to that same file name.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

    /// <summary>
    /// Static and shared by all requests; Page_Load replaces it with the REPORTPATH setting, and
    /// each WriteToLog call joins it directly to strlogFile, so it needs a trailing separator.
    /// </summary>
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";
    public static string strJson = string.Empty;

    string strConnectionStringForChart = ConfigurationManager.AppSettings["ConnectionString"].ToString();
    GenClass objGen = new GenClass();
    GenClass ItemList = new GenClass();
    string strLoginId;


    SqlConnection SqlConn;
    SqlCommand sqlCmd;
    /// <summary>
    /// Set by bindMonthDdl to the label of the second month row it builds.
    /// </summary>
    public static string strPreviousMonth = string.Empty;
    string strSelDivision = "";
    string Criteria = "";
    string query = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
       

        if (!IsPostBack)
        {
            try
            {
                Session["FinalData"] = null;
                lblMessage.Text = "";
                // The log folder comes from the Name column of the settings row whose id is
                // REPORTPATH. Because the field is static, the web methods write there too once
                // any page has loaded.
                logfile = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='REPORTPATH'");
                DataTable dtMonth = bindMonthDdl();
                ddlMonth.DataSource = dtMonth.DefaultView;
                ddlMonth.DataTextField = "Month";
                ddlMonth.DataValueField = "MonthNumber";
                ddlMonth.DataBind();
                ddlMonth.Items.Insert(0, "Select Month");
                ddlMonth.SelectedIndex = 0;


                // Fetch the division details selected from login page
                
                    if (Session["ItemClassificationCriteria"].ToString()=="")
                {
                    strSelDivision = "";
                }
                else
                {
                    // The criteria is SQL text placed after the WHERE keyword; double quotes
                    // become single quotes so it can sit in the statement as string literals.
                    strSelDivision = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
                }

                //Display Brand in dropdown based on the Criteria
                query = "select distinct brandid as Id,brand as Name from PITEM  ";
                if (strSelDivision != "")
                {
                    // The base query has no where clause here, so a criteria is always joined with
                    // " where ".
                    if (query.Contains("where"))
                        query = query + " and ";
                    else
                        query = query + " where ";
                }

                query = query + strSelDivision + " ORDER BY Name";
                ddlBrand.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query); ;
                ddlBrand.DataTextField = "Name";
                ddlBrand.DataValueField = "id";
                ddlBrand.DataBind();
                Session["ErrorPosition"] = "After binding ddlBrand";



                // The placeholder text drops the last two characters of the label, so a label of
                // "Brand :" gives "Select Brand". Its empty value marks that no brand is chosen.
                ddlBrand.Items.Insert(0, new ListItem("Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2), ""));
                //This code is used to display other brand list in list box without any criteria
                query = "select distinct brandid as Id,brand as Name from PITEMCOMPETITION ";
                // The result is read through its "Brand" table, which is why that name is passed
                // as the second argument.
                DataSet ds = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", query);
                Session.Remove("GroupID");
                DataView dv = new DataView();
                dv = ds.Tables["Brand"].DefaultView;
                dv.Sort = "Name";
                // A sorted view of the competitor brands is kept in session under GroupID, as well
                // as being bound to lstOtherBrands.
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

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        if (lstOtherBrands.SelectedIndex != -1)
        {
            // Appending a comma and then the id turns an empty field into ",7", and then ",7,9".
            // JsonforFourReagion strips the leading comma before use.
            hfOtherBrands.Value = hfOtherBrands.Value + "," + lstOtherBrands.SelectedItem.Value;
            ListItem lt = new ListItem(lstOtherBrands.SelectedItem.Text, lstOtherBrands.SelectedItem.Value);
            lstBrand.Items.Add(lt);
            // ListItem equality compares Text and Value, so this new item removes the selected
            // entry from the source list.
            lstOtherBrands.Items.Remove(lt);
        }
    }
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        if (lstBrand.SelectedIndex != -1)
        {
            string mystr = hfOtherBrands.Value;
            // Padding with a trailing comma lets every id be matched between two commas, so
            // removing 7 from ",17,7" gives ",17," and leaves 17 alone. Trimming the last
            // character then gives ",17".
            mystr = (mystr + ",").Replace("," + lstBrand.SelectedItem.Value + ",", ",");
            mystr = mystr.Substring(0, mystr.Length - 1);
            ListItem lt = new ListItem(lstBrand.SelectedItem.Text, lstBrand.SelectedItem.Value);
            lstBrand.Items.Remove(lt);
            lstOtherBrands.Items.Add(lt);

            // The source list is rebuilt from a table sorted by Name, so a returned brand appears
            // in name order and not at the end of the list.
            DataTable dtDs = new DataTable();
            dtDs.Columns.Add("Name", typeof(string));
            dtDs.Columns.Add("Id", typeof(string));
            foreach (var brand in lstOtherBrands.Items)
            {
                ListItem custname = (ListItem)brand;
                dtDs.Rows.Add(new object[] { custname.Text.ToString(), custname.Value.ToString() });
            }
            dtDs.DefaultView.Sort = "Name";
            lstOtherBrands.DataSource = null;
            lstOtherBrands.DataBind();
            lstOtherBrands.DataSource = dtDs;
            lstOtherBrands.DataBind();
            hfOtherBrands.Value = mystr;
        }
    }


    /// <summary>
    /// Appends a timestamp line, a blank line, "FunctionName ### message" and another blank line,
    /// creating the file first if needed. Any exception is caught and dropped, so a logging failure
    /// never reaches the caller.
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
            tw.WriteLine(DateTime.Now);
            tw.WriteLine();
            tw.WriteLine(FunctionName + " ### " + ErrorMessage);
            tw.WriteLine();
            tw.Close();
        }
        catch (Exception ex)
        {
            string str = ex.Message;
        }
    }


    /// <summary>
    /// Function Description-Fill the month dropdown based on system date.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        // Each pass steps back one day and labels the month it lands in, then jumps to the 1st of
        // that month. The next pass therefore lands on the last day of the month before. When
        // today is mid-month, the rows are the current month followed by the eleven before it.
        // When today is the 1st, the first step already leaves the current month, so the list
        // starts one month earlier.
        DateTime dateNow = DateTime.Now.Date;

        int counter = 1;
        string strMonth = "";
        DataTable myTable;
        DataColumn myColumn;
        DataRow dr;
        myTable = new DataTable("Month");

        myColumn = new DataColumn("Month", typeof(System.String));
        myTable.Columns.Add(myColumn);

        myColumn = new DataColumn("MonthNumber", typeof(System.String));
        myTable.Columns.Add(myColumn);

        while (counter <= 12)
        {
            dr = myTable.NewRow();
            dateNow = dateNow.AddDays(-1);
            // Labels take the form "MMM-yyyy", using month abbreviations from the current culture,
            // and are uppercased below. The same string serves as both text and value.
            strMonth = dateNow.ToString("MMM") + "-" + dateNow.Year;

            if (counter == 2)
                strPreviousMonth = strMonth;

            dateNow = dateNow.AddDays(-(dateNow.Day - 1));
            dr["Month"] = strMonth.ToUpper();
            dr["MonthNumber"] = strMonth.ToUpper();
            myTable.Rows.Add(dr);
            counter = counter + 1;

        }

        myTable.AcceptChanges();
        return myTable;

    }

    /// <summary>
    /// Function Description-UI for national graph.
    /// Job-The function provides JSON for National graph.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        // Called with session access enabled because it reads the UserId from session and clears
        // FinalData.
        try
        {
            string nationalResult = "";
            // A request goes to the service only when the month is chosen and the brand list has
            // at least 15 characters. Otherwise the caller gets "0" if the list is too short, and
            // "1" if only the month is missing. For example, ",101,102" has 8 characters and
            // returns "0".
            if (BrandList.Length >= 15 && pmonth != "Select Month")
            {
                    // The hidden field value starts with a comma, so the leading and trailing
                    // commas are trimmed to leave a plain id list.
                    if (BrandList.StartsWith(","))
                        BrandList = BrandList.Substring(1);
                    if (BrandList.EndsWith(","))
                        BrandList = BrandList.Substring(0, BrandList.Length - 1);
                    HttpContext.Current.Session["FinalData"] = null;

                    DashboardChartService objDshbrd = new DashboardChartService();
                    nationalResult = objDshbrd.getRegionwiseSales(pmonth, (string)HttpContext.Current.Session["UserId"], BrandList);
                    // Logs the arguments, then the returned JSON, before returning the result.
                    WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + "," + BrandList + ") ", logfile);
                    WriteToLog("JsonforFourreagion", nationalResult, logfile);
                    return nationalResult;
                
            }
            else
            {
                if (BrandList.Length < 15)
                    nationalResult = "0";
                else
                    nationalResult = "1";
                return nationalResult;
            }

        }
        catch (Exception ex)
        {
            WriteToLog("JsonforFourreagion", ex.Message, logfile);
            return "";
        }
    }




    /// <summary>
    /// Function Description-UI for Dynamic region graph.
    /// Job-The function provides JSON for Dynamic(North,East,West,South) graph.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string StatewiseGraph(string pmonth, string pRegion)
    {



        try
        {

           
            // Returns the service JSON for the month and region. Arguments and result are logged,
            // and an exception gives "".
            DashboardChartService objDshbrd = new DashboardChartService();
            string result = objDshbrd.getStatewiseSale(pmonth, pRegion);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", "StatewiseGraph(" + pmonth + "," + pRegion + ")", logfile);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", result, logfile);
            return result;

        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseGraph", ex.Message, logfile);
            return "";
        }

    }
    [System.Web.Services.WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        // Unlike the other web methods, it logs the result even after an exception, and it returns
        // the initial "" in that case.
        string result = "";

        try
        {        
            DashboardChartService objDshbrd = new DashboardChartService();
            result = objDshbrd.GetRegionLineChartJSON(strRegion, strMonth);
        }
        catch (Exception er)
        {
            WriteToLog("readJsonDataForRegion(string Region)", er.Message, logfile);
        }
        WriteToLog("readJsonDataForRegion(string Region)", result, logfile);
        return result;


    }



    /// <summary>
    /// Function Description-UI for States graph.
    /// Job-The function provides JSON for States of quarters graph.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, string pState)
    {
        try
        {
            // Asks the service for SKU-level data for the given month, region and state.
            DashboardChartService objDshbrd = new DashboardChartService();
            string result = objDshbrd.getSKUwiseSale(pMonth, pRegion, pState);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", "SKUwiseGraph(" + pMonth + ", " + pRegion + "," + pState + ")", logfile);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", result, logfile);
            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseGraph", ex.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Function Description-fetch L1 Category under particular criteria.
    /// Job-The function provides Hierarchies names present in Criteria.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        try
        {
            DashboardChartService objDshbrd = new DashboardChartService();
            // Passes only the month; any other criteria the service applies is resolved inside
            // DashboardChartService.
            string result = objDshbrd.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")", logfile);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", result, logfile);

            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", ex.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Function Description-fetch State Name of all month accouring to Region passed in function.
    /// Job-The function provides State Names under that particular Region.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        try
        {
            DashboardChartService objDshbrd = new DashboardChartService();
            // The log entry records only the region, although the month is passed to the service
            // as well.
            string result = objDshbrd.getStateNamesUnderPerticularRegion(pMonth, pRegion);
            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")", logfile);
            WriteToLog("getStateNameRegionwise(string pRegion)", result, logfile);

            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("getStateNameRegionwise", ex.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Function Description-on selecting state user wants to see its associated SKU data.
    /// Job-on selecting state user wants to see its associated SKU data.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {

        try
        {
            DashboardChartService objDshbrd = new DashboardChartService();
            // Returns the service list for the state within its region and month, or "" on an
            // exception.
            string result = objDshbrd.getSKUNamesUnderPerticularState(Month, Region, State);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")", logfile);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", result, logfile);
            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("getSKUNameStatewise", ex.Message, logfile);
            return "";
        }
    }
    /// <summary>
    /// Function Description-on selecting state user wants to see its associated full data.
    /// Job-on selecting state user wants to see its associated full data in line chart.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        try
        {
            DashboardChartService objDshbrd = new DashboardChartService();

            // Takes a state and region but no month, matching the service's line-graph call.
            string result = objDshbrd.getStatesinRegionforLinegraph(State, pRegion);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")", logfile);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", result, logfile);
            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseLineChart", ex.Message, logfile);
            return "";
        }

    }
    /// <summary>
    /// Function Description-on selecting state user wants to see its associated full data.
    /// Job-on selecting state user wants to see its associated full data in line chart.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        try
        {
            DashboardChartService objDshbrd = new DashboardChartService();

            // Takes a region, state and SKU item but no month, and forwards them in that order to
            // the service.
            string result = objDshbrd.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")", logfile);
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", result, logfile);
            return result;


        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseLineChart", ex.Message, logfile);
            return "";
        }
    }

}
