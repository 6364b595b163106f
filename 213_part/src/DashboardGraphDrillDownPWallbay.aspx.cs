/*
 * Renders a drill-down pie chart page. On first load it reads chart settings from the settings
 * table and resolves the configured drill-down levels into control names. It stores those names,
 * the pie colours and the default UOM in session, then fills the month, year and UOM pickers.
 * Every chart request goes through GetJSONData, which records its parameters in session, runs the
 * drill-down stored procedure and turns the result into a JSON array with CreatePieChartJSON;
 * requests come from the chart button, the export button's replay or the GraphClick page method.
 * Server-side paths pass that JSON to the client function loadPieGraph through a startup script.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Xml;
using System.Xml.Linq; // for linq to xml operations 
using Newtonsoft.Json;


public class DashboardGraphDrillDownPWallbay : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager script;
    protected System.Web.UI.WebControls.ListBox lstMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.Button btnCreatePieChart;
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divAreaLevel;
    protected System.Web.UI.WebControls.ImageButton btnBack;
    protected System.Web.UI.WebControls.HiddenField hdnLevelText;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Static, so the date in the log name is fixed once, when the type is initialised, and is
    /// shared by every request afterwards.
    /// </summary>
    public static string strlogFile="DashboardNewUILog_"+DateTime.Now.Date.ToString("yyyyMMdd")+".txt";
    public static string logfile="C:\\JALTELIO\\SELSALIX\\REPORTS\\";    
	/// <summary>
	/// Read whenever a page object is constructed, including the one GraphClick creates; ToString
	/// throws if the ConnectionString key is absent.
	/// </summary>
	string strConnectionStringForChart = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
	string strColorCode = string.Empty;
    GenClass objGen = new GenClass();
    Export export = new Export();
    string strUserId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        string strSqlQuery = string.Empty;
        // Read before the try block, so a missing UserId session value is not caught by the
        // logging handler below.
        strUserId = Session["UserId"].ToString();
        try
        {
            if (!IsPostBack)
            {
                // Comma-separated colour list, kept in session because CreatePieChartJSON reads it
                // on later postbacks and page-method calls.
                strSqlQuery = "select Name from settings where Id='PieGraphColorCode'";
                strColorCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                Session["PieGraphColorCode"] = strColorCode;

                strSqlQuery = "select Name from settings where Id='DrilDownLevelsWallbay'";
                string strDrilDownLevels = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // Split before strDrilDownLevels is rebuilt, so the loops below walk the original
                // setting ids rather than the resolved names.
                string[] arrDrilDownLeves = strDrilDownLevels.Split(',');
                string levelName = "";
                // Two modes: with the [AREALEVEL] placeholder, drilling starts from the user's own
                // place in the area tree; otherwise it starts at the first configured level.
                if (strDrilDownLevels.Contains("[AREALEVEL]"))
                {
                    strDrilDownLevels = "[AREALEVEL]" + ",";
                    foreach (string strlevel in arrDrilDownLeves)
                    {
                        if (strlevel != "[AREALEVEL]")
                        {
                            // Maps one level id to its controlName; STUFF over FOR XML PATH joins
                            // any matching names with commas and strips the leading comma.
                            strSqlQuery = "select stuff((select ',' + controlName from reportcontrolmaster where controlid in('" + EscapeSqlValue(strlevel) + "') for xml path('')),1,1,'')";
                            strDrilDownLevels = strDrilDownLevels + objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery) + ",";
                        }
                    }
                    if (strDrilDownLevels.Length > 0)
                    {
                        // Drops the trailing comma that each loop pass appends.
                        strDrilDownLevels = strDrilDownLevels.Substring(0, strDrilDownLevels.Length - 1);
                    }
                    Session["StartWithFirstLevel"] = false;
                    // Finds the level one step below the user's own level: SeqNo must equal the
                    // user's area LevelId plus one.
                    strSqlQuery = "select reportcontrolmaster.Controlname from AreaLevelSequence,reportcontrolmaster " +
                        "where SeqNo=(select cast(LevelId as int)+1 from AreaTree where AreaId=(select areaId from UserMaster where Id='" + EscapeSqlValue(strUserId) + "')) " +
                        "and AreaLevelSequence.LevelName=reportcontrolmaster.controlid";
                    levelName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                    if (!string.IsNullOrEmpty(levelName))
                    {
                        Session["UserLeval"] = levelName;
                    }
                    // Collects every area level name at or below the user's level as one
                    // comma-joined string.
                    strSqlQuery = "select STUFF((select ',' + reportcontrolmaster.Controlname from AreaLevelSequence,reportcontrolmaster " +
                       "where levelid>=(select cast(LevelId as int) from AreaTree where AreaId=(select areaId from UserMaster where Id='" + EscapeSqlValue(strUserId) + "')) and AreaLevelSequence.levelname=reportcontrolmaster.controlid " +
                       " for xml path('')), 1, 1, '') as LevelName";
                    string strAreaNames = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                    string[] stdAreaNames = strAreaNames.Split(',');
                    // Worked example: setting "[AREALEVEL],P1" where P1 maps to "Product", and
                    // area names "Region,Branch", gives arrLevelText
                    // ["Region","Branch","Product"]; the filter leaves ["Product"], LevelName
                    // becomes "Region,Branch,Product" and AreaLevel "Branch,Product".
                    string[] arrLevelText = strDrilDownLevels.Replace("[AREALEVEL]", strAreaNames).Split(',');
                    string[] output = new string[arrLevelText.Length];
                    //filter out duplicate
                    for (int i = 0; i < arrLevelText.Length; i++)
                    {
                        // Entries already present among the area names are left null and removed
                        // next, so each area level appears once and keeps the database order at
                        // the front.
                        if (!stdAreaNames.Contains(arrLevelText[i]))
                        {
                            output[i] = arrLevelText[i];
                        }
                    }
                    output = output.Where(x => x != null).ToArray();
                    string DrilDownLevels = string.Concat(strAreaNames, ',', string.Join(",", output));
                    Session["LevelName"] = DrilDownLevels;
                    string[] arrLevelTextName = DrilDownLevels.Split(',');
                    // AreaLevel omits the first name, which is the user's own level.
                    arrLevelTextName = arrLevelTextName.Where((val, idx) => idx != 0).ToArray();
                    Session["AreaLevel"] = string.Join(",", arrLevelTextName);

                }
                else
                {
                    // In this mode LevelName holds the looked-up control names, while UserLeval
                    // and AreaLevel hold the raw setting ids.
                    Session["StartWithFirstLevel"] = true;
                    string[] arrDrilDownLeves1 = strDrilDownLevels.Split(',');
                    strDrilDownLevels = "";
                    foreach (string strlevel in arrDrilDownLeves1)
                    {

                        strSqlQuery = "select stuff((select ',' + controlName from reportcontrolmaster where controlid in('" + EscapeSqlValue(strlevel) + "') for xml path('')),1,1,'')";
                        strDrilDownLevels = strDrilDownLevels + objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery) + ",";
                    }
                    if (strDrilDownLevels.Length > 0)
                    {
                        strDrilDownLevels = strDrilDownLevels.Substring(0, strDrilDownLevels.Length - 1);
                    }

                    Session["LevelName"] = strDrilDownLevels;
                    Session["UserLeval"] = arrDrilDownLeves1[0].ToString();
                    Session["AreaLevel"] = string.Join(",", arrDrilDownLeves1);
                }

                strSqlQuery = "select Name from SETTINGS where Id='DrilDownDefaultUOMWallbay'";
                string strdrillDownDefaultUOM = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                Session["DrilDownDefaultUOM"] = strdrillDownDefaultUOM;

                // BindUOMMaster reads DrilDownDefaultUOM from session, so it must run after that
                // value is stored above.
                BindMonth();
                BindYear();
                BindUOMMaster();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the page still renders with whatever was
            // bound before the failure.
            export.WriteToLog("DashboardGraphDrillDown: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal; null passes through
    /// unchanged.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// The month list ends up inside a quoted argument of the EXECUTE string, so each name is
    /// wrapped in doubled quotes and any quote inside it becomes four quotes. An existing ''...''
    /// wrapper is stripped first, so "''Jan'',Feb" and "Jan,Feb" both become "''Jan'',''Feb''", and
    /// "O'X" becomes "''O''''X''".
    /// </summary>
    private static string FormatMonthList(string months)
    {
        string[] parts = months.Split(',');
        for (int i = 0; i < parts.Length; i++)
        {
            string name = parts[i];
            // The length check keeps a bare "''" from being stripped; "''''" unwraps to an empty
            // name.
            if (name.Length >= 4 && name.StartsWith("''") && name.EndsWith("''"))
            {
                name = name.Substring(2, name.Length - 4);
            }
            parts[i] = "''" + name.Replace("'", "''''") + "''";
        }
        return string.Join(",", parts);
    }
    
    private void BindMonth()
    {
        try
        {
            string strSql = string.Empty;
            DataSet dsMonth = new DataSet();
            DataTable dtMonth = new DataTable();

            strSql = @"select distinct Month,MonthName from pdate order by Month";
            dsMonth = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strSql);
            dtMonth = dsMonth.Tables[0];

            foreach (DataRow dr in dtMonth.Rows)
            {
                // Items get only the month name, so each item's value equals its text, which is
                // what btnCreatePieChart_Click sends.
                lstMonth.Items.Add(dr["MonthName"].ToString());
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", (ex.InnerException ?? ex).Message);
        }
    }

    private void BindYear()
    {
        try
        {
            string strSql = string.Empty;
            DataSet dsYear = new DataSet();
            DataTable dtYear = new DataTable();

            // Years come from the distinct invoice years present in posted transactions.
            strSql = @"select distinct invoiceyear from postedTransaction order by invoiceyear";
            dsYear = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strSql);
            dtYear = dsYear.Tables[0];

            ddlYear.DataSource = dtYear;
            ddlYear.DataTextField = "invoiceyear";
            ddlYear.DataValueField = "invoiceyear";
            ddlYear.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", (ex.InnerException ?? ex).Message);
        }
    }

    private void BindUOMMaster()
    {
        try
        {
            string strSql = string.Empty;
            DataSet dsUOM = new DataSet();
            DataTable dtUOM = new DataTable();
            // The three UOM options are literal rows, and their text equals their Id, so sending
            // SelectedItem.Text matches the value list.
            strSql = @"select 'Installation' as UOMDescription, 'Installation' as Id union select 'Asset Value' as UOMDescription, 'Asset Value' as Id union select 'Pay Out' as UOMDescription, 'Pay Out' as Id";
            dsUOM = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strSql);
            dtUOM = dsUOM.Tables[0];

            ddlUOM.DataSource = dtUOM;
            ddlUOM.DataTextField = "UOMDescription";
            ddlUOM.DataValueField = "Id";
            ddlUOM.DataBind();
            // Throws if the session default is missing or is not one of the three options; the
            // catch below only logs it.
            ddlUOM.SelectedValue = Session["DrilDownDefaultUOM"].ToString();
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindUOMMaster()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Returns a JSON array string for the pie chart, or an empty string when the procedure returns
    /// no rows.
    /// </summary>
    private string GetJSONData(string ControlId, string PreviousControlId, string ControlValue, string Months, string Year, string UOM)
    {
        try
        {
            //Set the Session values first
            Session["ControlId"] = ControlId;
            // These session values let the export button replay the last drill-down after its
            // postback.
            Session["PreviousControlId"] = PreviousControlId;
            Session["ControlValue"] = ControlValue;
            Session["Months"] = Months;
            Session["Year"] = Year;
            Session["UOM"] = UOM;

            string strSql = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            // With no months selected it falls back to the current month's short name, in the
            // server culture, for example "''Mar''".
            if (string.IsNullOrEmpty(Months))
            {
                DateTime dateTime = DateTime.Now;
                Months = "''" + dateTime.ToString("MMM") + "''"; 
            }
                // Arguments in order: session user, control, previous control, control value,
                // formatted months, year and UOM.
                strSql = "execute [prGetDashboardGraphDrillDownWallbay] '" + EscapeSqlValue((string)Session["UserId"]) +
                    "','" + EscapeSqlValue(ControlId) + "','" + EscapeSqlValue(PreviousControlId) + "','" + EscapeSqlValue(ControlValue) + "','" + FormatMonthList(Months) + "','" + EscapeSqlValue(Year) + "','" + EscapeSqlValue(UOM) + "'";

                ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strSql);
                dt = ds.Tables[0];
                // The raw result table is kept for btnExportToExcel_Click, which exports it.
                Session["dt"] = dt;
                try
                {
                    // Diagnostic XML copy; a failure here is logged and ignored so the chart is
                    // still produced.
                    dt.WriteXml("D:\\CPA\\dtDrillDown.xml");
                }
                catch (Exception exXml)
                {
                    export.WriteToLog("DashboardGraphDrillDown: GetJSONData() WriteXml", (exXml.InnerException ?? exXml).Message);
                }

                // Renames the columns on a copy, so the session table keeps its original names;
                // the result must have at least two columns.
                DataTable dtPieData = dt.Copy();
                dtPieData.Columns[0].ColumnName = "name";
                dtPieData.Columns[1].ColumnName = "y";

                string jsonResult = CreatePieChartJSON(dtPieData);
                export.WriteToLog("DashboardGraphDrillDown: json ", jsonResult);
                export.WriteToLog("DashboardGraphDrillDown:return json ", jsonResult);
                return jsonResult;
           
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: GetJSONData()", (ex.InnerException ?? ex).Message);
            // Rethrown after logging, so GraphClick and the button handlers see the failure.
            throw;
        }

    }

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        Export exp = new Export();
        GenClass cmGen = new GenClass();
        DataTable dt = new DataTable();
        dt = (DataTable)Session["dt"];
        string strInvNo;
        string strExpRpt = string.Empty;
        string strFileName = string.Empty;
        // File name is the user name plus a "yyyyMMMddhhmmss" timestamp, which uses a 12-hour
        // clock with no AM/PM marker.
        strExpRpt = (string)Session["UserName"] + "_SecondaryAdvanced_" +
                   Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // The file lives under the application path, and any same-named file is deleted first so
        // AppendText writes into an empty file.
        strFileName = Server.MapPath(strExpRpt);
        if (File.Exists(strFileName))
        {
            File.Delete(strFileName);
        }
        StringWriter swBalConf = new StringWriter();
        HtmlTextWriter htmlBalConfOut = new HtmlTextWriter(swBalConf);
        // Builds the export text from the DataSet that owns the last result table stored by
        // GetJSONData.
        strInvNo = exp.Export_Master_Excel(
            ConfigurationSettings.AppSettings["CompName"],
            "Secondary Advanced", "",
            "", "", dt.DataSet, true, true);
        StreamWriter sw = File.AppendText(strFileName);
        sw.WriteLine(strInvNo);
        sw.Close();
        // Requires the IsExcel session value; when it is true, the written file is converted by
        // SaveAsExcel.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel == true)
        {
            cmGen.SaveAsExcel(strFileName);
        }
        // Opens the generated file in a new window through its relative name.
        string js = "<script language=JavaScript>window.open('" + strExpRpt + "','" + "SecondaryAdvanced" + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered(@"clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), @"clientScript", js);
        }
        #region "Back functionality"
        // The postback clears the rendered chart, so the last drill-down is replayed from session
        // parameters and the level caption is restored from the hidden field; this reruns the
        // procedure and replaces Session["dt"].
        string strLevelText = hdnLevelText.Value;
        string strControlId = (string)Session["ControlId"];
        string strPreviousControlId = (string)Session["PreviousControlId"];
        string strControlValue = (string)Session["ControlValue"];
        string strMonths = (string)Session["Months"];
        string strYear = (string)Session["Year"];
        string strUOM = (string)Session["UOM"];
        string strJSONData = GetJSONData(strControlId, strPreviousControlId, strControlValue, strMonths, strYear, strUOM);
        CallPieGraphMethod(strJSONData);
        divAreaLevel.InnerText = strLevelText;
        divAreaLevel.Style.Add("display", "block");
        #endregion
    }
    
    /// <summary>
    /// Starts a top-level chart: control, previous control and value stay empty, and only months,
    /// year and UOM come from the form.
    /// </summary>
    protected void btnCreatePieChart_Click(object sender, EventArgs e)
    {
        try
        {
            string ControlId = string.Empty;
            string PreviousControlId = string.Empty;
            string ControlValue = string.Empty;
            string selectedMonths = string.Empty;
            string Year = string.Empty;
            string UOM = string.Empty;

            foreach (ListItem item in lstMonth.Items)
            {
                if (item.Selected)
                {
                    // Selected months such as Jan and Feb become "''Jan'',''Feb''," and the
                    // trailing comma is trimmed on the call below.
                    selectedMonths = selectedMonths + "''" + item.Value + "'',";
                }
            }

            Year = ddlYear.SelectedValue;
            UOM = ddlUOM.SelectedItem.Text;

            string strJSONData = GetJSONData(ControlId, PreviousControlId, ControlValue, selectedMonths.TrimEnd(','), Year, UOM);
            export.WriteToLog("btnCreatePieChart_Click:return jsonResult ", strJSONData);
            CallPieGraphMethod(strJSONData);
            // The caption shows the starting level that Page_Load stored in session.
            string strFirstLevel = Session["UserLeval"].ToString();
            export.WriteToLog("DashboardGraphDrillDown: strFirstLevel", strFirstLevel);
            divAreaLevel.InnerText = strFirstLevel;
            divAreaLevel.Style.Add("display", "block");
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: btnCreatePieChart_Click()", (ex.InnerException ?? ex).Message);
            throw;
        }

    }

    /// <summary>
    /// Registers under the fixed key "ScriptRegistration"; empty JSON is sent as [], and 0 is
    /// passed as loadPieGraph's second argument.
    /// </summary>
    private void CallPieGraphMethod(string jsonResult)
    {
        try
        {
			ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "loadPieGraph(" + (string.IsNullOrEmpty(jsonResult) ? "[]" : jsonResult) + ",0);", true);
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: CallPieGraphMethod()", (ex.InnerException ?? ex).Message);
        }

    }

    /// <summary>
    /// Page method called from client script on a slice click; EnableSession lets GetJSONData read
    /// and write session.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string GraphClick(string ControlId, string PreviousControlId, string ControlValue, string Months, string Year, string UOM)
    {
        Export export = new Export();
        try
        {
            // Removes trailing commas from a client-built month list, for example
            // "''Jan'',''Feb''," becomes "''Jan'',''Feb''".
            if (Months.Contains(","))
            {
                Months = Months.TrimEnd(',');
            } 
            {
                // GetJSONData is an instance method, so a new page object is created just to call
                // it; none of its controls are used on this path.
                DashboardGraphDrillDownPWallbay objDmt = new DashboardGraphDrillDownPWallbay();
                string jsonResult = objDmt.GetJSONData(ControlId, PreviousControlId, ControlValue, Months, Year, UOM); 
                return jsonResult;
            }
            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardGraphDrillDown: GraphClick()", (ex.InnerException ?? ex).Message);
            throw;
        }
    }

    /// <summary>
    /// Builds one object per row with name, a quoted y value and a colour. Colours cycle through
    /// the session list, so with three colours and five rows the indexes go 0,1,2,0,1.
    /// </summary>
    protected string CreatePieChartJSON(DataTable dtPieData)
    {
        string[] arrColorCode = null;
        int lenghtColorCode = 0;
        int i = 0;
        string jsonResult = string.Empty;
        string colorCode = Session["PieGraphColorCode"].ToString();
        if (!string.IsNullOrEmpty(colorCode))
        {
            arrColorCode = colorCode.Split(',');
            lenghtColorCode = arrColorCode.Length;
        }
        for (int row = 0; row < dtPieData.Rows.Count; row++)
        {
            // Wraps the colour index back to the start once it passes the last colour.
            if (lenghtColorCode == i)
            {
                i = 0;
            }
            jsonResult = jsonResult + " {\"name\": \"" + dtPieData.Rows[row]["name"] + "\",\"y\":\"" + dtPieData.Rows[row]["y"] + "\",\"color\":\"" + arrColorCode[i] + "\"},";
            i++;
        }

        if (!string.IsNullOrEmpty(jsonResult))
        {
            // Drops the trailing comma and adds brackets; an empty table returns an empty string,
            // which CallPieGraphMethod sends as [].
            jsonResult = jsonResult.Substring(0, jsonResult.Length - 1);
            jsonResult = "[" + jsonResult + "]";
        }

        return jsonResult;
    }
}
