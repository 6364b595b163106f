/*
 * Builds a shelf hire report page: the first load fills the region, state and user list boxes and
 * sets a default date range, and Go runs a stored procedure with the chosen filters and shows the
 * result as an HTML table. The filter values are sent as comma-separated, single-quoted lists,
 * with doubled single quotes inside each value. Go stores the result set and a criteria header in
 * Session. Export reads both back from Session to write an HTML table into an .xls file, then
 * opens that file in a pop-up window. Clear removes both Session entries, so Export has nothing to
 * write until Go runs again.
 */
using System;
using System.Data;
using System.Web.UI;
using System.IO;
using GenLib;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using AjaxControlToolkit;
using System.Text;
using System.Data.Odbc;

public partial class ShelfHireReport : System.Web.UI.Page
{
    #region Variables
    /// <summary>
    /// Helpers shared by all handlers; export is used here only to log caught exception messages.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];

    OdbcConnection connOdbc;
    OdbcCommand cmdOdbc;
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strRegion = string.Empty;
    string strState = string.Empty;

    string strSRName = string.Empty;
    /// <summary>
    /// Column-name prefixes read from the database. They are kept in ViewState because these fields
    /// start empty on every new page instance, and only the first load fills them.
    /// </summary>
    string regionToGet = string.Empty;
    string districtToGet = string.Empty;
    #endregion
    protected DefaultProfile Profile
    {

        get { return this.Context.Profile as DefaultProfile; }

    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return this.Context.ApplicationInstance as ASP.global_asax; }
    }

    #region PageLoad

    /// <summary>
    /// Runs on every request, but the lists and default dates are only set on the first load.
    /// Postbacks keep the user's selections through the controls' own state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            DateTime currentDate;
            DateTime firstDayOfMonth;

            Report rpt = new Report();

            // Null when the session has no login; btnGo_Click sends an empty string in that case.
            strLoginId = (string)Session["LoginId"];
            DataTable dtCurrenctDate = new DataTable();

            // strCon is declared further down, but field initializers run before Page_Load, so it
            // already holds the connection string here.
            connOdbc = new OdbcConnection(strCon);
            if (!Page.IsPostBack)
            {
                strRegion = genClass.getLabelName("Region");
                strState = genClass.getLabelName("State");

                // Both scalar queries map a setting id to a level name such as a column prefix.
                // getRegion and getState then build the column names "<name>ID" and "<name>" from
                // it.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
                regionToGet = genClass.ReturnScaler(strCon, strQuery);
                ViewState["regionToGet"] = regionToGet;
                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
                districtToGet = genClass.ReturnScaler(strCon, strQuery);
                ViewState["districtToGet"] = districtToGet;

                //Start Changes for setting FromDate and ToDate 
                currentDate = System.DateTime.Today;
                // The default range runs from the first day of the current month to today. For
                // example, on the 17th of a month the From box gets "1-<month in words>-<year>"
                // and the To box gets today in dd-MMM-yyyy.
                firstDayOfMonth = new DateTime(currentDate.Year, currentDate.Month, 1);
                txtFromDate.Text = firstDayOfMonth.Day.ToString() + "-" + rpt.getMonthInWords(firstDayOfMonth.Month) + "-"
                                + firstDayOfMonth.Year.ToString();
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                //End Changes for setting FromDate and ToDate 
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

    #region Get Functions

    /// <summary>
    /// Reads the regionToGet field, which only holds a value during the first load. The method is
    /// only called from there.
    /// </summary>
    protected void getRegion()
    {
        strQuery = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name  from AreaLevelMaster where " + regionToGet + " <> '' order by " + regionToGet;
        DataSet ds = genClass.FillDictionary(strCon, strQuery);
        lstRegion.DataSource = ds;
        lstRegion.DataValueField = "ID";
        lstRegion.DataTextField = "Name";
        lstRegion.DataBind();
    }

    /// <summary>
    /// Refills the state list and limits it to the selected regions when any are chosen. For
    /// example, selected values A and O'B become the list 'A','O''B' for the IN clause. With no
    /// region selected, every non-blank state is listed.
    /// </summary>
    protected void getState()
    {
        string strRegion = string.Empty;
        try
        {
            string districtToGet = ViewState["districtToGet"].ToString();
            string regionToGet = ViewState["regionToGet"].ToString();

            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected)
                {
                    strRegion += "'" + li.Value.Replace("'", "''") + "',";
                }
            }
            // Removes the trailing comma left by the loop; an empty string means no region was
            // selected.
            if (!string.IsNullOrEmpty(strRegion))
            {
                strRegion = strRegion.Substring(0, strRegion.Length - 1);
            }

            if (string.IsNullOrEmpty(strRegion))
            {
                strQuery = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster where " + districtToGet + " <> '' order by " + districtToGet;

            }
            else
            {
                strQuery = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster where " + districtToGet + " <> '' and " + regionToGet + " in (" + strRegion + ") order by " + districtToGet;
            }

            DataSet ds = genClass.FillDictionary(strCon, strQuery);
            lstState.DataSource = ds;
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
    /// Fills the user list with each distinct non-blank SRName from ShelfHire; the name serves as
    /// both value and text.
    /// </summary>
    protected void getUser()
    {
        try
        {
            
            strQuery = "select distinct SRName as ID,SRName as Name from ShelfHire where SRName <> '' order by SRName";
            
            DataSet ds = genClass.FillDictionary(strCon, strQuery);
            lstUser.DataSource = ds;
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

    #endregion

    #region SelectedIndexedChanged Events
    /// <summary>
    /// Rebinds the state list against the newly selected regions, so its items are rebuilt from the
    /// query.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(Object sender, EventArgs e)
    {
        getState();
    }

    protected void ddlState_SelectedIndexChanged(Object sender, EventArgs e)
    {

    }


    #endregion

    string strCon = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Checks that both dates are filled in, turns each list's selections into a quoted,
    /// comma-separated filter, and runs prShelfHireDetails. It then shows the first result table
    /// and saves the data and criteria text in Session for export. Failures are only logged, so the
    /// report label stays empty.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strRegion = string.Empty;
        string strState = string.Empty;
        string strUser = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        DataSet dsShelfHireReport = new DataSet();
        string strReportCriteria = string.Empty;
        string strValues = string.Empty;
        string strDesignation = string.Empty;
        lblReport.Text = "";

        OdbcConnection cxnOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            bool boolShow = true;
            // Either date box being empty stops the run, and the error label says so; the dates
            // are passed to the procedure as typed text.
            if (string.IsNullOrEmpty(strFromDate) || string.IsNullOrEmpty(strToDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                boolShow = false;
            }
            if (boolShow)
            {
                strReportCriteria = strReportCriteria + "<b>From Date:</b> " + strFromDate;
                strReportCriteria = strReportCriteria + ", <b>To Date:</b> " + strToDate;

               
                lblErrorMsg.Text = string.Empty;
                strValues = string.Empty;

                strReportCriteria += ", <b>Region:</b>";

                foreach (ListItem li in lstRegion.Items)
                {
                    if (li.Selected)
                    {
                        strRegion = strRegion + "'" + li.Value.Replace("'", "''") + "',";
                        strValues = strValues + li.Text + ",";
                    }
                }
                // Without selections the filter stays empty and the criteria read "All". The
                // procedure receives an empty string for that filter.
                if (strRegion.Length > 0)
                {
                    strRegion = strRegion.Substring(0, strRegion.Length - 1);
                    strValues = strValues.Substring(0, strValues.Length - 1);
                    strReportCriteria = strReportCriteria + "[" + strValues + "],";
                }
                else
                {
                    strReportCriteria += "All,";
                }
                strValues = string.Empty;
                strReportCriteria += ", <b>State:</b>";

                foreach (ListItem li in lstState.Items)
                {
                    if (li.Selected)
                    {
                        strState = strState + "'" + li.Value.Replace("'", "''") + "',";
                        strValues = strValues + li.Text + ",";
                    }
                }
                if (strState.Length > 0)
                {
                    strState = strState.Substring(0, strState.Length - 1);
                    strValues = strValues.Substring(0, strValues.Length - 1);
                    strReportCriteria = strReportCriteria + "[" + strValues + "],";
                }
                else
                {
                    strReportCriteria += "All,";
                }
                strValues = string.Empty;
                // Selected users go into the procedure filter only; they are not added to the
                // criteria text.
                foreach (ListItem li in lstUser.Items)
                {
                    if (li.Selected)
                    {
                        // strSRName is a field, but each request gets a new page instance, so it
                        // starts empty here.
                        strSRName = strSRName + "'" + li.Value.Replace("'", "''") + "',";
                        strValues = strValues + li.Text + ",";
                    }
                }
                if (strSRName.Length > 0)
                {
                    strSRName = strSRName.Substring(0, strSRName.Length - 1);
                    strValues = strValues.Substring(0, strValues.Length - 1);
                    
                }
               

                strValues = string.Empty;
                SqlConnection Con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
                strReportCriteria = "<b>Shelf Hire Report</b><br>" + strReportCriteria;


                // ODBC binds "?" placeholders by position, not by name, so the parameters must be
                // added in the procedure's argument order.
                OdbcDataAdapter dw_ = new OdbcDataAdapter("set quoted_identifier off exec prShelfHireDetails ?,?,?,?,?,?", cxnOdbc);
                dw_.SelectCommand.Parameters.AddWithValue("@LoginID", strLoginId ?? string.Empty);
                dw_.SelectCommand.Parameters.AddWithValue("@Region", strRegion);
                dw_.SelectCommand.Parameters.AddWithValue("@State", strState);
                dw_.SelectCommand.Parameters.AddWithValue("@Users", strSRName);
                dw_.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                dw_.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                // A timeout of zero lets the command wait without limit, however long the
                // procedure runs.
                dw_.SelectCommand.CommandTimeout = 0;
                // Fill opens the closed connection itself and closes it again afterwards.
                dw_.Fill(dsShelfHireReport, "Data");

                Session["dsShelfHireReport"] = dsShelfHireReport;


                // Only the first table the procedure returns is shown and later exported.
                string strResult = lblReport.Text = ConvertDataTableToHTMLReport(dsShelfHireReport.Tables[0]);
                Session["ShelfHireReportCriteria"] = strReportCriteria;
                 
 
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, btnGo_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Clears the inputs, the shown report and both Session entries, so a later Export writes
    /// nothing until Go runs again.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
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
    /// Renders the table for the page. Each column name loses its first {...} part, for example
    /// "Qty{1}" becomes "Qty" and "A{x}B" becomes "AB". Names whose '}' comes before the first '{'
    /// are left unchanged. Cell values are HTML-encoded.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        String HTMLText = string.Empty;
        String strColumnName = string.Empty;
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sb.Append("<tr class=\"TableHeader\">");
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            strColumnName = dt.Columns[i].ColumnName;
            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                int intStart = strColumnName.IndexOf('{');
                int intEnd = strColumnName.IndexOf('}');
                if (intEnd > intStart)
                {
                    strColumnName = strColumnName.Remove(intStart, intEnd - intStart + 1);
                }
            }
            sb.Append("<td>" + strColumnName + "</td>");
        }
        sb.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                HTMLText = Server.HtmlEncode(dt.Rows[i][j].ToString());
                sb.Append("<td>" + HTMLText + "</td>");
            }
            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();
    }

    /// <summary>
    /// Only writes a file when Go has stored a result set in this session.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet dsShelfHireReport = (DataSet)Session["dsShelfHireReport"];
        String strNamePart = string.Empty;
        try
        {
            if (dsShelfHireReport != null)
            {
                string strOrder = ShelfHireReportId.Value.ToString();
                string ExcelContent = ConvertDataTableToHTML(dsShelfHireReport.Tables[0],strOrder);
                string strFileName = "ShelfHireReport";
                string sFilePath = string.Empty;
                string sJavaScript = string.Empty;

                // The name part is empty, so the file is named "<UserName>__<timestamp>.xls". The
                // timestamp uses yyyyMMMddhhmmss, where hh is a 12-hour hour.
                strFileName = (String)Session["UserName"] + "_" + strNamePart + "_" +
                      Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // The path is resolved relative to the page, so the file lands in the page's
                // folder and the pop-up can open it by its bare name.
                sFilePath = Server.MapPath(strFileName);
                // AppendText would add to an existing file, so any file with the same name is
                // deleted first.
                if (File.Exists(sFilePath))
                {
                    File.Delete(sFilePath);
                }
                System.IO.StringWriter tw = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
                StreamWriter sw = File.AppendText(sFilePath);
                sw.WriteLine(ExcelContent);
                sw.Close();
                // Throws if the session has no IsExcel value; the catch below then logs the error
                // and no pop-up is opened.
                Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (IsExcel)
                {
                   genClass.SaveAsExcel(sFilePath);
                }
                sJavaScript = "<script language=JavaScript>window.open('" + strFileName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key means only one pop-up script is registered for each response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sJavaScript);
                }

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Builds the export table: the criteria text from Session forms the first row, then a styled
    /// header with the same {...} stripping as the page view, then the rows. Unlike the page view,
    /// cell values are written without HTML encoding.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt,string reportId)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        String HTMLText = string.Empty;
        String strColumnName = string.Empty;
        String strReportCriteria = string.Empty;
        int index = 0;

        if (Session["ShelfHireReportCriteria"] != null)
        {
            strReportCriteria = (String)Session["ShelfHireReportCriteria"];
        }

        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        sb.Append("<tr>" + strReportCriteria + "</tr>");
        sb.Append("<tr>");
        for (int i = index; i < dt.Columns.Count; i++)
        {
            strColumnName = dt.Columns[i].ColumnName;
            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                int intStart = strColumnName.IndexOf('{');
                int intEnd = strColumnName.IndexOf('}');
                if (intEnd > intStart)
                {
                    strColumnName = strColumnName.Remove(intStart, intEnd - intStart + 1);
                }
            }
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strColumnName + "</td>");
        }
        DateTime dtRes;
        sb.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
                sb.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    HTMLText = dt.Rows[i][j].ToString();

                    // Values that parse as a DateTime get a trailing space inside the cell; all
                    // other values are written as they are.
                    if (DateTime.TryParse(HTMLText.Trim(), out dtRes))
                    {
                        sb.Append("<td>" + HTMLText + " </td>");
                    }
                    else
                    {
                        sb.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                    }
                }
                sb.Append("</tr>"); 
        }

        sb.Append("</table>");
        return sb.ToString();
    }
}
