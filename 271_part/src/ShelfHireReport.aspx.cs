/*
 * Builds the shelf hire report page. Page_Load reads from Settings which AreaLevelMaster column
 * names act as the region and state levels. It keeps them in ViewState and fills the region, state
 * and user lists. getState narrows the state list to the selected regions. The Go button runs
 * prShelfHireDetails with the date range and the selections as quoted comma-separated strings, and
 * shows the result as an HTML table. It saves the DataSet and an HTML criteria line in session.
 * Export reads both back, writes them as an HTML table into an .xls file under the application
 * path, and opens that file in a new window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Collections.Generic;
using System.Data.SqlClient;

public partial class ShelfHireReport : System.Web.UI.Page
{

    #region Private Varable Declaration

    private Export export = new Export();
    private GenClass genClass = new GenClass();
    /// <summary>
    /// strConnetionString and strCon read the same ConnectionString setting, and the queries here
    /// use strCon.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

    private string strQuery = String.Empty;
    private string strLoginId = String.Empty;
    private string strRegion = String.Empty;
    private string strState = String.Empty;
    private string strSRName = String.Empty;
    /// <summary>
    /// regionToGet and districtToGet hold column names, not ids. They are set only on the first
    /// request, so on postbacks these fields are empty and getState reads the names back from
    /// ViewState.
    /// </summary>
    String regionToGet = string.Empty;
    String districtToGet = string.Empty;
    OdbcConnection connOdbc;
    OdbcCommand cmdOdbc;
    string strCon = ConfigurationManager.AppSettings["ConnectionString"];

    #endregion

    #region Protected Events

    /// <summary>
    /// On the first request the steps must run in order. The level names are read first, because
    /// getRegion builds SQL from regionToGet and getState reads both names from ViewState. Any
    /// failure here is logged, and the page goes on with whatever lists were already filled.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime dtmCur = DateTime.Today;
        DateTime dtmFirst;

        Report objReport = new Report();
        try
        {
            strLoginId = (String)Session["LoginId"];
            connOdbc = new OdbcConnection(strCon);
            if (!this.Page.IsPostBack)
            {
                strRegion = genClass.getLabelName("Region");
                strState = genClass.getLabelName("State");
                
                // Settings gives a sequence number, and AreaLevelSequence maps that number to the
                // level name that is used as a column name below.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
                regionToGet = genClass.ReturnScaler(strCon, strQuery);
                this.ViewState["regionToGet"] = regionToGet;

                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
                districtToGet = genClass.ReturnScaler(strCon, strQuery);
                this.ViewState["districtToGet"] = districtToGet;
                
                dtmFirst = new DateTime(dtmCur.Year, dtmCur.Month, 1);
                // The from date is the first day of the current month. getMonthInWords turns the
                // month number into text, and the to date is today as dd-MMM-yyyy.
                txtFromDate.Text = dtmFirst.Day + "-" + objReport.getMonthInWords(dtmFirst.Month) + "-" + dtmFirst.Year;
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                getRegion();
                getState();
                getUser();

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHirereport.aspx page, Page_Load function", ex.Message);
        }
    }

    #endregion

    #region Methods
  
    /// <summary>
    /// This function is used to get Region.
    /// </summary>
    protected void getRegion()
    {
            // The level name is used to build both columns. For a level named Zone this selects
            // ZoneID as ID and Zone as Name from rows where Zone is not blank. getRegion has no
            // catch, so errors go to Page_Load's handler.
            strQuery = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name  from AreaLevelMaster where " + regionToGet + " <> '' order by " + regionToGet;
            DataSet Set = genClass.FillDictionary(strCon, strQuery);
            lstRegion.DataSource = Set;
            lstRegion.DataValueField = "ID";
            lstRegion.DataTextField = "Name";
            lstRegion.DataBind();
     
    }

    /// <summary>
    /// This function is used to get State.
    /// </summary>
    protected void getState()
    {
        string SelectedRegions = string.Empty;

        try
        {

            // This throws if the ViewState entries are missing. That is why Page_Load stores them
            // before calling getState, and the catch below logs the error.
            String districtToGets = this.ViewState["districtToGet"].ToString();

            String regionToGets = this.ViewState["regionToGet"].ToString();
            

            foreach (ListItem item in lstRegion.Items)
            {
                if (item.Selected)
                {
                    // Selected values are quoted and embedded quotes are doubled. Selecting North
                    // and O'Hara builds 'North','O''Hara', and the next step drops the trailing
                    // comma.
                    SelectedRegions += "'" + item.Value.Replace("'", "''") + "',";
                }
            }
            if (!String.IsNullOrEmpty(SelectedRegions))
            {
                SelectedRegions = SelectedRegions.Substring(0, SelectedRegions.Length - 1);
            }

            DataSet Set;
            // With no region selected, as on the first load, every state is listed. Otherwise only
            // states whose region column is in the selected list are shown.
            if (String.IsNullOrEmpty(SelectedRegions))
            {
                strQuery = "select distinct " + districtToGets + "ID as ID," + districtToGets + " as Name from AreaLevelMaster where " + districtToGets + " <> '' order by " + districtToGets;
            }
            else
            {
                strQuery = "select distinct " + districtToGets + "ID as ID," + districtToGets + " as Name from AreaLevelMaster where " + districtToGets + " <> '' and " + regionToGets + " in (" + SelectedRegions + ") " + "order by " + districtToGets;
            }
            Set = genClass.FillDictionary(strCon, strQuery);
            lstState.DataSource = Set;
            lstState.DataValueField = "ID";
            lstState.DataTextField = "Name";
            lstState.DataBind();

        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, getState function", ex.Message);
        }
    }

    /// <summary>
    /// This function is used to get User.
    /// </summary>
    protected void getUser()
    {
        try
        {
            DataSet set;
            strQuery = "select distinct SRName as ID,SRName as Name from ShelfHire where SRName <> '' order by SRName";
            set = genClass.FillDictionary(strCon, strQuery);
            lstUser.DataSource =  set;
            lstUser.DataValueField = "ID";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, getUser function", ex.Message);
        }
    }

    #endregion

    #region Events

    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Refreshes the state list to match the current region selection. This clears any states
        // that were selected before.
        getState();
    }

    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        String region = string.Empty;
        String state = string.Empty;
        String RCPIName = string.Empty;
        String strFromDate = string.Empty;
        String strToDate = string.Empty;
        DataSet ds = new DataSet();
        string strCriteria = string.Empty;
        string line = string.Empty;

        lblReport.Text = "";
        OdbcConnection cnnDpr = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            // If either date box is empty, an error is shown and nothing is queried, so the
            // previous session data stays as it was.
            bool Flag = true;
            if ( String.IsNullOrEmpty(strFromDate) || String.IsNullOrEmpty(strToDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                Flag = false;
            }

            if (Flag)
            {
                // Every user-visible piece of the criteria line is HTML-encoded, because the line
                // is later put into the export as raw HTML.
                strCriteria += "<b>From Date:</b> " + HttpUtility.HtmlEncode(strFromDate);
                strCriteria += ", <b>To Date:</b> " + HttpUtility.HtmlEncode(strToDate);

                lblErrorMsg.Text = string.Empty;
                line = string.Empty;

                strCriteria += ", <b>Region:</b>";
                foreach (ListItem item in lstRegion.Items)
                {
                    if (item.Selected)
                    {
                        region += "'" + item.Value.Replace("'", "''") + "',";
                        line += HttpUtility.HtmlEncode(item.Text) + ",";
                    }
                }
                // An empty region list is sent to the procedure as "" and shown as All in the
                // criteria. Otherwise the quoted list loses its trailing comma, and the names are
                // shown in brackets.
                if (region.Length > 0)
                {
                    region = region.Substring(0, region.Length - 1);
                    line = line.Substring(0, line.Length - 1);
                    strCriteria += "[" + line + "],";
                }
                else
                {
                    strCriteria += "All,";
                }

                line = string.Empty;
                strCriteria += ", <b>State:</b>";
                foreach (ListItem item in lstState.Items)
                {
                    if (item.Selected)
                    {
                        state += "'" + item.Value.Replace("'", "''") + "',";
                        line += HttpUtility.HtmlEncode(item.Text) + ",";
                    }
                }
                if (state.Length > 0)
                {
                    state = state.Substring(0, state.Length - 1);
                    line = line.Substring(0, line.Length - 1);
                    strCriteria += "[" + line + "],";
                }
                else
                {
                    strCriteria += "All,";
                }

                line = string.Empty;
                // Selected users are passed to the procedure but are not added to the criteria
                // text, since line is reset straight after.
                foreach (ListItem item in lstUser.Items)
                {
                    if (item.Selected)
                    {
                        RCPIName += "'" + item.Value.Replace("'", "''") + "',";
                        line += item.Text + ",";
                    }
                }
                if (RCPIName.Length > 0)
                {
                    RCPIName = RCPIName.Substring(0, RCPIName.Length - 1);
             
                    line = line.Substring(0, line.Length - 1);
                }
                line = string.Empty;


                strCriteria = "<b>Shelf Hire Report</b><br>" + strCriteria;

                // ODBC binds parameters by position through the ? marks, so the six AddWithValue
                // calls must stay in the procedure's order. The @ names are not used for matching.
                string strExec = @"set quoted_identifier off exec prShelfHireDetails ?,?,?,?,?,?";
                OdbcDataAdapter AdpShelfHire = new OdbcDataAdapter(strExec, cnnDpr);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@Region", region);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@State", state);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@SRName", RCPIName);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                AdpShelfHire.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                AdpShelfHire.SelectCommand.CommandTimeout = 0;
                // A CommandTimeout of 0 means no time limit. The rows fill a table named "Data",
                // which is Tables[0] because ds starts empty.
                AdpShelfHire.Fill(ds, "Data");

                // The DataSet and the criteria are saved for btnExport_Click, and that export
                // rebuilds its file only from these session values.
                Session["dsShelfHireReport"] = ds;

                var strgetTabletoHTMLReport = ConvertDataTableToHTMLReport(ds.Tables[0]);
                lblReport.Text = strgetTabletoHTMLReport;
                Session["ShelfHireReportCriteria"] = strCriteria;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, btnGo_Click function", ex.Message);
        }

    }

    protected void btnClear_Click(object sender, EventArgs e)
    {

        // Clearing the two session values makes a later export do nothing until Go is clicked
        // again.
        lstRegion.ClearSelection();
        lstUser.ClearSelection();
        lstState.ClearSelection();
      
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        Session["dsShelfHireReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        Session["ShelfHireReportCriteria"] = null;

    }
    /// <summary>
    /// Renders the grid shown on the page: a header row of column names, then one HTML-encoded cell
    /// per value.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {

        StringBuilder strHTMLBuilder = new StringBuilder();
        string strItemName = string.Empty;
        string strColumnName = string.Empty;

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        strHTMLBuilder.Append("<tr class=\"TableHeader\">");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strItemName = dt.Columns[j].ColumnName;
            if (strItemName.Contains("{") && strItemName.Contains("}"))
            {
                // Remove takes a start index and a count. For a name that starts with a brace
                // prefix, such as "{1}Qty", it runs Remove(0, 3) and leaves "Qty".
                strItemName = strItemName.Remove(strItemName.IndexOf('{'), strItemName.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strItemName) + "</td>");
        }
        strHTMLBuilder.Append("</tr>");


        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strItemName = dt.Rows[i][j].ToString();
                strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strItemName) + "</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");


        var strHTML = strHTMLBuilder.ToString();

        return strHTML;
    }

    /// <summary>
    /// Nothing happens unless Go has stored a DataSet in session. Errors are logged with the inner
    /// exception's message when there is one.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {

        DataSet dataset = (DataSet)Session["dsShelfHireReport"];
        string strReportType = string.Empty;
        try
        {
            if (dataset != null)
            {
                string ReportID = ShelfHireReportId.Value.ToString();

                string strdatatableToHTML = ConvertDataTableToHTML(dataset.Tables[0], ReportID);

                string folderPath = "ShelfHireReport";

                string path = string.Empty;
                string scpriptLocation = string.Empty;

                // The file name is the session user name, an underscore, strReportType (empty
                // here), another underscore and a yyyyMMMddhhmmss timestamp, with .xls added.
                string excelFileName = (string)Session["UserName"] + "_" + strReportType + "_" + System.Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";
                folderPath = excelFileName;
                // Because folderPath is replaced with the bare file name, MapPath resolves it next
                // to the current page, and the same relative name is later opened by window.open.
                path = Server.MapPath(folderPath);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // Any earlier file with the same name is deleted first, so AppendText creates a
                // new file holding only this report.
                StreamWriter writer = File.AppendText(path);
                writer.WriteLine(strdatatableToHTML);
                writer.Close();

                // Session IsExcel must hold a boolean string. If it is missing, ToString throws,
                // the catch logs the error, and no window is opened.
                bool blnExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (blnExcel)
                {
                    genClass.SaveAsExcel(path);
                }

                scpriptLocation = "<script language=JavaScript>window.open('" + folderPath + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key "clientScript" registers the open-window script only once per request.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", scpriptLocation);
                }

            }
         
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds the exported table. The saved criteria line is inserted first without encoding,
    /// because btnGo_Click already encoded its parts; then come a styled header row and the data
    /// rows.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {

        StringBuilder strHTMLBuilder = new StringBuilder();
        string strItemName = string.Empty;
        string strColumnName = string.Empty;
        
        string strCriteria = string.Empty;
        int colspan = 0;

        if (Session["ShelfHireReportCriteria"] != null)
        {
            strCriteria = (string)Session["ShelfHireReportCriteria"];
        }
   

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>" + strCriteria + "</tr>");
        strHTMLBuilder.Append("<tr>");


        // colspan is 0, so every column is written.
        for (int j = colspan; j < dt.Columns.Count; j++)
        {
            strItemName = dt.Columns[j].ColumnName;
            if (strItemName.Contains("{") && strItemName.Contains("}"))
            {
                strItemName = strItemName.Remove(strItemName.IndexOf('{'), strItemName.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strItemName) + "</td>");

        }
        strHTMLBuilder.Append("</tr>");

        DateTime date;

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strItemName = dt.Rows[i][j].ToString();
                // Cells that parse as dates get a trailing space before the closing tag, while
                // other cells are written as they are. Both branches HTML-encode the same text.
                if (DateTime.TryParse(strItemName.Trim(), out date))
                {

                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strItemName) + " </td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                }
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");


        var strHTML = strHTMLBuilder.ToString();
        return strHTML;
    }
    #endregion
}
