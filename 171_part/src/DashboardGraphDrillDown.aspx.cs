/*
 * Builds a drill-down pie chart for the signed-in user from the stored procedure
 * prGetDashboardGraphDrillDown. On the first request Page_Load reads settings rows to work out the
 * ordered drill-down level names and stores them in session, together with the pie colour list and
 * the default unit of measure. It then fills the month, year and unit selectors. The button
 * handler and the GraphClick page method both go through GetJSONData: the first result table
 * becomes coloured pie JSON and the second becomes an HTML table kept in session for export. The
 * session values written in Page_Load must exist before either chart path runs.
 */
using AjaxControlToolkit;
using prjGridNavigator;
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
public partial class DashboardGraphDrillDown : System.Web.UI.Page
{
    string strConnectionStringForChart = ConfigurationManager.AppSettings["ConnectionString"].ToString();
    GenClass objGen = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Static, so the date in the log name is fixed when the type is first initialised, not on each
    /// request.
    /// </summary>
    public static string strlogFile = @"DashboardNewUILog_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";
    string strUserId = string.Empty;
    string strColorCode = string.Empty;
    private DataTable dtExcel = new DataTable();
    private DataSet dsExcel = new DataSet();
    private bool isExport = false;

    protected void Page_Load(object sender, EventArgs e)
    {
        string strQry = string.Empty;
        // This runs outside the try, so a missing UserId session value throws out of Page_Load
        // instead of being logged.
        strUserId = Session["UserId"].ToString();
        try
        {



            // Only the first request computes levels and binds the lists; postbacks reuse the
            // session values written here.
            if (!IsPostBack)
            {
                Session["ExelData"] = null;
                strQry = "select Name from settings where Id='PieGraphColorCode'";
                strColorCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                Session["PieGraphColorCode"] = strColorCode;

                // The setting is a comma-separated list of report control ids, and the literal
                // token [AREALEVEL] marks where the user's own area levels are inserted.
                strQry = "select Name from settings where Id='DrilDownLevels'";
                string userLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                string[] LevelName = userLevel.Split(',');
                if (userLevel.ToUpper().Contains("[AREALEVEL]"))
                {
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load()", "userLevel.ToUpper().Contains('AREALEVEL')");
                    // The token is kept as the first entry so it can be replaced later, and every
                    // other id is translated to its ControlName with a trailing comma, e.g.
                    // "[AREALEVEL],C1" becomes "[AREALEVEL],Name1,".
                    userLevel = "[AREALEVEL],";
                    foreach (var strItem in LevelName)
                    {
                        if (strItem != "[AREALEVEL]")
                        {
                            strQry = "select stuff((select ',' + ControlName from reportcontrolmaster where controlid in('" + strItem + "') for xml path('')),1,1,'')";
                            userLevel += objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry) + ",";
                        }
                        export.WriteToLog("DashboardGraphDrillDown: Page_Load():1.AREALEVEL", strQry);
                    }
                    if (userLevel.Length > 0)
                    {
                        userLevel = userLevel.Substring(0, userLevel.Length - 1);
                    }
                    Session["StartWithFirstLevel"] = false;
                    //Sequence and Level Name
                    strQry = "select reportcontrolmaster.ControlId from AreaLevelSequence,reportcontrolmaster where SeqNo=(select cast(LevelId as int)+1 from AreaTree where AreaId=(select areaId from UserMaster where Id='" + strUserId + "')) and AreaLevelSequence.LevelName=reportcontrolmaster.controlid";
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load():2.StartWithFirstLevel", strQry);
                    string LevelFinalName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                    if (!String.IsNullOrEmpty(LevelFinalName))
                    {
                        Session["UserLeval"] = LevelFinalName;
                    }
                    //Prepare Level name based on User Logged in
                    strQry = @"select STUFF((select ',' + reportcontrolmaster.ControlName from AreaLevelSequence,reportcontrolmaster where levelid>=(select cast(LevelId as int) from AreaTree where AreaId=(select areaId from UserMaster where Id='" + strUserId + "')) and AreaLevelSequence.levelname=reportcontrolmaster.controlid  for xml path('')), 1, 1, '') as LevelName";
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load():3.UserLeval", strQry);
                    string LevelShowingName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                    string[] LevelNotToBeShown = LevelShowingName.Split(',');
                    string strfinalUserlevel = userLevel.Replace("[AREALEVEL]", LevelShowingName);

                    // Drops names already present in LevelShowingName so area levels appear once,
                    // at the front. Example: area "Region,Zone" and configured
                    // "[AREALEVEL],Zone,Product" give "Region,Zone,Zone,Product", which keeps only
                    // "Product", so finalArea is "Region,Zone,Product".
                    string[] splitItem = strfinalUserlevel.Split(',');
                    string[] finalitems = new string[splitItem.Length];
                    for (int i = 0; i < splitItem.Length; i++)
                    {
                        if (!LevelNotToBeShown.Contains(splitItem[i]))
                        {
                            finalitems[i] = splitItem[i];
                        }
                    }

                    // finalitems was allocated at full length, so the slots left for filtered
                    // names are null and are removed here.
                    finalitems = finalitems.Where(x => x != null).ToArray();
                    string finalArea = LevelShowingName + "," + string.Join(",", finalitems);
                    Session["LevelName"] = finalArea;
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load()-LevelName", Session["LevelName"].ToString());
                    string[] arFinalLevel = finalArea.Split(',');
                    // AreaLevel omits the first name, so in the example above it is
                    // "Zone,Product".
                    arFinalLevel = arFinalLevel.Where((val, idx) => idx != 0).ToArray();
                    Session["AreaLevel"] = String.Join(",", arFinalLevel);
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load()-AreaLevel", Session["AreaLevel"].ToString());
                }
                else
                {
                    // Without the token, the configured levels are used in order, starting from
                    // the first.
                    Session["StartWithFirstLevel"] = true;
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load()-AreaLevel:", "userLevel.ToUpper().Contains('StartWithFirstLevel')");
                    // Each id is mapped to its ControlName with a trailing comma, e.g. "C1,C2"
                    // becomes "Name1,Name2,".
                    var strArray = userLevel.Split(',');
                    userLevel = "";
                    foreach (var strItem in strArray)
                    {
                        strQry = "select stuff((select ',' + reportcontrolmaster.ControlName from reportcontrolmaster where controlid in('" + strItem + "') for xml path('')),1,1,'')";
                        userLevel += objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry) + ",";
                    }
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load():userLevel:", userLevel);
                    export.WriteToLog("DashboardGraphDrillDown: Page_Load():StartWithFirstLevel", strQry);
                    if (userLevel.Length > 0)
                    {
                        export.WriteToLog("DashboardGraphDrillDown: Page_Load():StartWithFirstLevel-userLevel Length", userLevel.Length.ToString());
                    }
                    // Split always yields at least one item, so userLevel ends with at least one
                    // comma and this trim cannot go negative.
                    userLevel = userLevel.Substring(0, userLevel.Length - 1);
                    Session["LevelName"] = userLevel;
                    strArray = userLevel.Split(',');
                    // In this branch the first configured name is the starting level, and
                    // AreaLevel keeps every name, unlike the token branch.
                    Session["UserLeval"] = strArray[0].ToString();
                    Session["AreaLevel"] = String.Join(",", strArray);

                }
                // The default unit id is stored before BindUOMMaster runs, because that method
                // selects it from session.
                string sSQLCurveType = "select Name from SETTINGS where Id='DrilDownDefaultUOM'";

                export.WriteToLog("DashboardGraphDrillDown: Page_Load()-Settings:", sSQLCurveType);
                string cvType = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sSQLCurveType);
                
                Session["DrilDownDefaultUOM"] = cvType;
                export.WriteToLog("DashboardGraphDrillDown: Page_Load()-Session['DrilDownDefaultUOM']:", cvType);
                //Bind Month
                BindMonth();
                //Bind Year
                BindYear();
                //Bind UOM Master
                BindUOMMaster();
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged, and the page renders with whatever was bound before the
            // error.
            export.WriteToLog("DashboardGraphDrillDown: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Items are added with text only, so each item's Value equals its MonthName; those values are
    /// what the button handler sends. Order follows the month number.
    /// </summary>
    private void BindMonth()
    {
        try
        {
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", "Start BindMonth()");
            string strQry = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            strQry = "select distinct Month,MonthName from pdate order by Month";
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
            dt = ds.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                lstMonth.Items.Add(dr["MonthName"].ToString());
            }
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", "End BindMonth()");
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", (ex.InnerException ?? ex).Message);
        }

    }

    /// <summary>
    /// Years are sorted newest first, so the list initially shows the latest invoice year.
    /// </summary>
    private void BindYear()
    {
        try
        {
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", "Start BindYear()");
            string strQry = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            strQry = "select distinct invoiceyear from postedTransaction order by invoiceyear desc";
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
            dt = ds.Tables[0];
            ddlYear.DataSource = dt;
            ddlYear.DataTextField = "invoiceyear";
            ddlYear.DataValueField = "invoiceyear";
            ddlYear.DataBind();
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", "End BindYear()");
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Shows UOMDescription with the Id as value, then preselects the default unit stored in
    /// session by Page_Load.
    /// </summary>
    private void BindUOMMaster()
    {
        try
        {
            export.WriteToLog("DashboardGraphDrillDown: BindUOMMaster()", "Start BindUOMMaster()");
            string strQry = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            strQry = "select Id, UOMDescription from UOMMaster";
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
            dt = ds.Tables[0];
            ddlUOM.DataSource = dt;
            ddlUOM.DataTextField = "UOMDescription";
            ddlUOM.DataValueField = "Id";
            ddlUOM.DataBind();
            // If the stored id is not in the list, the SelectedValue setter throws, and the catch
            // below only logs it.
            ddlUOM.SelectedValue = Session["DrilDownDefaultUOM"].ToString();
            export.WriteToLog("DashboardGraphDrillDown: BindUOMMaster()", "End BindUOMMaster()");
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindUOMMaster()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Draws the top-level chart: the control id, previous id and value are passed empty.
    /// </summary>
    protected void btnCreatePieChart_Click(object sender, EventArgs e)
    {
        Session["dtExcel"] = null;
        string strControlId = string.Empty;
        string ControlValue = string.Empty;
        string PreviousControlId = string.Empty;

        string months = string.Empty;
        string year = string.Empty;
        string uom = string.Empty;
        try
        {
            foreach (ListItem li in lstMonth.Items)
            {
                if (li.Selected)
                {
                    // Each selected month is wrapped in doubled quotes with a trailing comma, e.g.
                    // Jan and Feb give "''Jan'',''Feb'',". QuoteMonths later strips and re-adds
                    // the same quotes.
                    months += "''" + li.Value + "'',";
                }
            }
            year = ddlYear.SelectedValue;
            // The unit is sent by its description text, not its Id.
            uom = ddlUOM.SelectedItem.Text;
            export.WriteToLog("DashboardGraphDrillDown: GraphClick()", year + uom);
            string jsonResult = GetJSONData(strControlId, PreviousControlId, ControlValue, months.TrimEnd(','), year, uom, false, false);
            export.WriteToLog("DashboardGraphDrillDown: btnCreatePieChart_Click : jsonResult", jsonResult);

            CallPieGraphMethod(jsonResult);
            export.WriteToLog("DashboardGraphDrillDown: btnCreatePieChart_Click : CallPieGraphMethod", jsonResult);
            // Shows the starting level name stored by Page_Load above the chart.
            string Userleval = Session["UserLeval"].ToString();
            divAreaLevel.InnerText = Userleval;
            divAreaLevel.Style.Add("display", "block");
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: btnCreatePieChart_Click", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Emits a startup call loadPieGraph(json, 0, 'html') with the HTML table GetJSONData just
    /// stored in session, so it must run after GetJSONData. Empty JSON is sent as [] so the script
    /// stays valid.
    /// </summary>
    private void CallPieGraphMethod(string jsonResult)
    {
        try
        {
            string strExcelData = (string)HttpContext.Current.Session["DashboardGraphExelData"];
            ScriptManager.RegisterStartupScript(this.Page, GetType(), "ScriptRegistration", "loadPieGraph(" + (string.IsNullOrEmpty(jsonResult) ? "[]" : jsonResult) + ",0,'"+ HttpUtility.JavaScriptStringEncode(strExcelData) + "');", true);
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: CallPieGraphMethod()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Page method called from the browser for drill and back clicks; it returns the pie JSON and
    /// the export HTML as a two-element array.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string[] GraphClick(string ControlId, string PreviousControlId, string ControlValue, string Months, string Year, string UOM, bool BackClick, bool RightClick)
    {
        // A new page instance is created only to reach the instance method GetJSONData; its field
        // initialisers run as well.
        DashboardGraphDrillDown obj = new DashboardGraphDrillDown();
        Export export = new Export();
        try
        {
            if (Months.Contains(","))
            {
                Months = Months.TrimEnd(',');
            }


            string jsonResult = obj.GetJSONData(ControlId, PreviousControlId, ControlValue, Months, Year, UOM, BackClick, RightClick);
            // Read after GetJSONData, so this is the table for the data just returned.
            string strExcelData = (string)HttpContext.Current.Session["DashboardGraphExelData"];


            string[] rtnElements = { jsonResult, strExcelData };
            return rtnElements;
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: GraphClick()", (ex.InnerException ?? ex).Message);
            // Rethrown so the browser call receives the error instead of an empty result.
            throw;
        }
    }

    private string GetJSONData(string ControlId, string PreviousControlId, string ControlValue, string Months, string Year, string UOM, bool BackClick, bool RightClick)
    {
        string strQry = string.Empty;
        string strdtExcel = string.Empty;
        try
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dt1 = new DataTable();
            DataTable dt2 = new DataTable();
            // With no month selected, the current month's abbreviated name in the server culture
            // is used, e.g. "''Mar''".
            if (String.IsNullOrEmpty(Months))
            {
                DateTime dt3 = DateTime.Now;
                Months = "''" + dt3.ToString("MMM") + "''";
            }
            // Single quotes in free-text arguments are doubled by SqlText. The months are
            // re-quoted so the procedure receives 'Jan','Feb' from "''Jan'',''Feb''" inside the
            // outer literal.
            strQry = "execute [prGetDashboardGraphDrillDown] '" + Session["UserId"] + "','" + SqlText(ControlId) + "','" + SqlText(PreviousControlId) + "','" + SqlText(ControlValue) + "','" + QuoteMonths(Months) + "','" + SqlText(Year) + "','" + SqlText(UOM) + "'";
            export.WriteToLog("DashboardGraphDrillDown: GraphClick()",strQry);
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
            dt = ds.Tables[0];
            Session["dt"] = dt;
            export.WriteToLog("DashboardGraphDrillDown: GraphClick(): Executed", "");
            // A copy is renamed to name/y for CreatePieChartJSON, so Session["dt"] keeps the
            // procedure's original column names. Only the first two columns are renamed.
            DataTable dtPieData = dt.Copy();
            dtPieData.Columns[0].ColumnName = "name";
            dtPieData.Columns[1].ColumnName = "y";
            string strJSON = CreatePieChartJSON(dtPieData);
            // The second result table feeds the export grid; if the procedure returns only one
            // table this throws and the error is rethrown.
            DataTable dtExcel = ds.Tables[1];
            export.WriteToLog("DashboardGraphDrillDown: GetJSONData(): JSON RETURN", "");
            strdtExcel = ConvertDataTableToHTML(dtExcel);
            export.WriteToLog("DashboardGraphDrillDown: GetJSONData(): strExcelData", strdtExcel);
            Session["DashboardGraphExelData"] = null;
            Session["DashboardGraphExelData"] = strdtExcel;
            return strJSON;

        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: GetJSONData()", (ex.InnerException ?? ex).Message);
            throw;
        }
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside one SQL literal; null stays null and
    /// concatenates as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Strips every existing quote from each entry and wraps it in doubled quotes, so "Jan,''Feb''"
    /// becomes "''Jan'',''Feb''".
    /// </summary>
    private static string QuoteMonths(string months)
    {
        string[] items = months.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = "''" + items[i].Replace("'", "") + "''";
        }
        return string.Join(",", items);
    }

    public void UseControlsOnPage(Control parent) //Control ID coding
    {
        foreach (var e in parent.Controls)
        {
            var ctrl = (Control)e;

        }
    }

    /// <summary>
    /// Builds a JSON array of {name, y, color}, cycling through the configured colours: with 3
    /// colours and 5 rows, the rows get colours 0,1,2,0,1.
    /// </summary>
    protected string CreatePieChartJSON(DataTable dtPieData)
    {
        string[] arrPieData = null;
        int arrPieDataLength = 0;
        int intCountJSON = 0;
        string strJSON = string.Empty;

        try
        {
            string strColorCode = Session["PieGraphColorCode"].ToString();
            export.WriteToLog("DashboardGraphDrillDown: GraphClick(): strColorCode", strColorCode);
            // If the colour setting is empty, arrPieData stays null and the first row throws; the
            // catch then returns an empty string, which CallPieGraphMethod turns into [].
            if (!string.IsNullOrEmpty(strColorCode))
            {
                arrPieData = strColorCode.Split(',');
                arrPieDataLength = arrPieData.Length;
            }
            for (int i = 0; i < dtPieData.Rows.Count; i++)
            {
                if (arrPieDataLength == intCountJSON)
                {
                    intCountJSON = 0;
                }
                // y is emitted as a quoted string, and every value is JavaScript-escaped.
                strJSON = strJSON + " {\"name\": \"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(dtPieData.Rows[i]["name"])) + "\",\"y\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(dtPieData.Rows[i]["y"])) + "\",\"color\":\"" + HttpUtility.JavaScriptStringEncode(arrPieData[intCountJSON]) + "\"},";
                intCountJSON = intCountJSON + 1;
            }
            // Drops the trailing comma and wraps the result in brackets; with no rows the result
            // is an empty string, not "[]".
            if (!string.IsNullOrEmpty(strJSON))
            {
                strJSON = strJSON.Substring(0, strJSON.Length - 1);
                strJSON = "[" + strJSON + "]";
            }
            export.WriteToLog("DashboardGraphDrillDown: GraphClick(): strJSON", strJSON);
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: GraphClick(): strJSON", (ex.InnerException ?? ex).Message);
        }
        return strJSON;
    }
    /// <summary>
    /// Every header and cell is HTML-encoded; header cells use td like the data rows, and null
    /// cells become empty text.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        string html = "<table >";

        //add header row
        html += "<tr>";
        for (int i = 0; i < dt.Columns.Count; i++)
            html += "<td>" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</td>";
        html += "</tr>";

        //add rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html += "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
                html += "<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>";
            html += "</tr>";
        }
        html += "</table>";
        return html;
    }
}
