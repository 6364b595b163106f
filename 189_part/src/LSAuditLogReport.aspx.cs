/*
 * Builds an audit log report page. On first load it fills the date boxes with the start of the
 * current month and today, binds the region list from a stored procedure, and then binds the user
 * list, which is narrowed to the selected regions. The Go button runs prLSAuditLogDetails with the
 * dates and chosen users, renders the first result table into a label, and keeps both the DataSet
 * and an HTML criteria header in Session. The Export button later reads those two Session values
 * to write an .xls file of HTML and open it in a new browser window, so Export does nothing until
 * Go has stored a result.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text;

public partial class LSAuditLogReport : System.Web.UI.Page
{
    Export export = new Export();
    GenClass genClass = new GenClass();
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    /// <summary>
    /// All fields are rebuilt on every request because each request gets a new page instance, so
    /// strLoginId is reloaded from Session in Page_Load before any click handler reads it.
    /// </summary>
    string strLoginId = string.Empty;
    string strRegion = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    { 
        DateTime todaysDate = DateTime.Today;
        DateTime validDate;
        Report report = new Report();
        try
        {
            strLoginId = (string)Session["LoginId"];
            DataTable dt = new DataTable();
            strRegion = genClass.getLabelName("Region");
            if (!Page.IsPostBack)
            {
                // This is the first day of the current month. The from box shows it as day, month
                // word from getMonthInWords and year joined by dashes, while the to box shows
                // today in dd-MMM-yyyy form.
                validDate = new DateTime(todaysDate.Year, todaysDate.Month, 1);
                txtFromDate.Text = (validDate.Day.ToString() + "-" + report.getMonthInWords(validDate.Month) + "-" + validDate.Year.ToString());
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                // Regions are bound before users because getUser reads the region selection; with
                // nothing selected yet, it lists every active user under the login.
                getRegion();
                getUser();
            }
        }
        catch (Exception Ex)
        {
            // Any failure here, including in the list binding, is only logged and the page still
            // renders.
            export.WriteToLog("LSAuditLogReport.aspx page, Page_Load function", Ex.Message);
        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a T-SQL string literal, e.g. ab'c
    /// becomes ab''c; null gives an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    /// <summary>
    /// Rebinding lstUser on every region change replaces its items, so any users picked earlier are
    /// no longer selected.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        getUser();
    }
    protected void getRegion()
    {

        // The result must have Id and Name columns, which become each region item's value and
        // text; the login id is the only per-user argument and the rest are fixed.
        strQuery = "exec pr_JALTELIOPortal_GetFilters '" + SqlEscape(strLoginId) + "','false','true','false','',null";
        DataSet dsGetState = genClass.ExecuteSQL(strConnetionString, strQuery);
        lstRegion.DataSource = dsGetState;
        lstRegion.DataValueField = "Id";
        lstRegion.DataTextField = "Name";
        lstRegion.DataBind();
    }
    /// <summary>
    /// Fills lstUser with the users under the current login, limited to the regions selected in
    /// lstRegion when any are chosen.
    /// </summary>
    protected void getUser()
    {
        string regionName = string.Empty;
        try
        {
            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected)
                {
                    // Builds a quoted IN list: selecting regions with values 3 and 7 gives '3','7'
                    // once the trailing comma is cut below.
                    regionName = regionName + "'" + SqlEscape(li.Value) + "',";
                }
            }
            if (!string.IsNullOrEmpty(regionName))
            {
                regionName = regionName.Substring(0, regionName.Length - 1);
            }
            // With no region selected, the list holds every active user returned by
            // fnGetUserChildren for this login, sorted by name.
            if (string.IsNullOrEmpty(regionName))
            {
                strQuery = "select UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + SqlEscape(strLoginId) + "')) as au on PUSER.UserId = au.USERCODE where IsActive = 1 order by Name";

            }
            else
            {
                // With regions selected, a row is kept when the user's mapped area id appears
                // inside an AreaParentId whose StateId is in the list; distinct collapses the
                // duplicates the joins produce.
                strQuery = "select distinct Id,Name from Arealevelmaster,PUSER,UserAreaMapping,(select USERCODE from fnGetUserChildren('" + SqlEscape(strLoginId) + "')) as au where Arealevelmaster.AreaParentId like '%' + UserAreaMapping.UserAreaId + '%' and UserAreaMapping.userid = PUSER.userid and PUSER.UserId = au.USERCODE and IsActive = 1 and StateId in (" + regionName + ") order by Name  ";
            }

            DataSet dsGetState = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstUser.DataSource = dsGetState;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception Ex)
        {
            // On failure lstUser keeps whatever items it had before.
            export.WriteToLog("LSAuditLogReport.aspx page, getUser function", Ex.Message);
        }
    }
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Runs the report: checks the dates, builds two HTML criteria strings from the selections,
    /// executes the procedure over ODBC, then renders and stores the result.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string selreqState = string.Empty;
        string selreqUsers = string.Empty;
        string fromDate = string.Empty;
        string toDate = string.Empty;
        DataSet ds = new DataSet();
        string criteria = string.Empty;
        string replaceCriteria = string.Empty;
        string replaceCriteria1 = string.Empty;
        // Labels are cleared first so a failed run leaves no earlier report on the page.
        lblReport.Text = "";
        lblCriteria.Text = "";
        OdbcConnection Odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            fromDate = txtFromDate.Text;
            toDate = txtToDate.Text;
            bool isValid = true;
            // Only emptiness is checked; the date text is passed on as typed.
            if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                isValid = false;
            }
            if (isValid)
            {
                criteria = criteria + "<b>From Date:</b> " + fromDate;
                criteria = criteria + ", <b>To Date:</b> " + toDate;
                lblErrorMsg.Text = string.Empty;
                replaceCriteria = String.Empty;

                // Selected region names go into the criteria text in brackets; with none selected
                // it reads All.
                criteria = criteria + ", <b>Region:</b>";
                foreach (ListItem li in lstRegion.Items)
                {
                    if (li.Selected)
                    {
                        selreqState = selreqState + "'" + SqlEscape(li.Value) + "',";
                        replaceCriteria = replaceCriteria + li.Text + ",";
                    }
                }

                if (selreqState.Length > 0)
                {
                    selreqState = selreqState.Substring(0, selreqState.Length - 1);
                    replaceCriteria = replaceCriteria.Substring(0, replaceCriteria.Length - 1);
                    criteria = criteria + "[" + replaceCriteria + "],";
                }
                else
                {
                    criteria = criteria + "All,";
                }
                // This snapshot is taken before the user names are added. The on-page criteria
                // label therefore shows dates and regions only, while the Session copy used by
                // export also lists the users.
                string criteria2 = criteria;
                replaceCriteria = String.Empty;
                criteria = criteria + " <b>User Name:</b>";
                foreach (ListItem li in lstUser.Items)
                {
                    if (li.Selected)
                    {
                        // Each user value is escaped twice and wrapped in doubled quotes because
                        // the list sits inside a quoted literal of the procedure call. For users
                        // ab'c and d, the SQL text holds ''ab''''c'',''d'' and the procedure
                        // receives 'ab''c','d'.
                        selreqUsers = selreqUsers + "''" + SqlEscape(SqlEscape(li.Value)) + "'',";
                        replaceCriteria = replaceCriteria + li.Text + ",";
                    }
                }

                if (selreqUsers.Length > 0)
                {
                    selreqUsers = selreqUsers.Substring(0, selreqUsers.Length - 1);
                    replaceCriteria = replaceCriteria.Substring(0, replaceCriteria.Length - 1);
                    criteria = criteria + "[" + replaceCriteria + "],";
                }
                else
                {
                    criteria = criteria + "All,";
                }

                replaceCriteria = string.Empty;

                SqlConnection sqlcon = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
                criteria = "<b>LS Audit Log Report</b><br>" + criteria;
                criteria2 = "<b>LS Audit Log Report</b><br>" + criteria2;
                // The arguments are the login id, an empty string, the user list, the from date,
                // the to date and another empty string.
                string cmdQuery = "set quoted_identifier off exec prLSAuditLogDetails '" + SqlEscape(strLoginId) + "','','" + selreqUsers + "','" + SqlEscape(fromDate) + "','" + SqlEscape(toDate) + "',''";
                OdbcDataAdapter adp = new OdbcDataAdapter(cmdQuery, Odbccon);
                // A CommandTimeout of 0 lets the ODBC command wait without limit for the procedure
                // to finish.
                adp.SelectCommand.CommandTimeout = 0;
                // The DataSet is new, so its first table is the one named Data, filled from the
                // procedure's first result set.
                adp.Fill(ds, "Data");
                

                // Both Session entries are read by btnExport_Click and cleared by btnClear_Click.
                Session["dsLSAuditLogReport"] = ds;
                string reportHtml = ConvertDataTableToHTMLReport(ds.Tables[0]);
                lblReport.Text = reportHtml;
                Session["LSAuditLogReportCriteria"] = criteria;
                lblCriteria.Text = criteria2;
                
            }
        }
        catch (Exception Ex)
        {
            // Errors are only logged; the cleared labels stay empty and any Session values from an
            // earlier successful run are kept.
            export.WriteToLog("LSAuditLogReport.aspx page, btnGo_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Clearing both Session entries makes a later Export click do nothing until Go runs again.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstRegion.ClearSelection();
        lstUser.ClearSelection();
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        Session["dsLSAuditLogReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        lblCriteria.Text = string.Empty;
        Session["LSAuditLogReportCriteria"] = null;
    }
    protected void btnExport_Click(object sender, EventArgs e)
    {
        // This is null when Go has not stored a result or Clear has run, and in that case the
        // handler does nothing.
        DataSet dsLSAuditLogReport = (DataSet)Session["dsLSAuditLogReport"];
        string idToBeHidden = string.Empty; ;
        try
        {
            if (dsLSAuditLogReport != null)
            {
                string reportId = LSAuditLogReportId.Value.ToString();
                string appendData = ConvertDataTableToHTML(dsLSAuditLogReport.Tables[0], reportId);
                string urlReport = string.Empty;
                string filePathExcel = string.Empty;
                string week = string.Empty;
                // The name is the Session UserName, two underscores around the always-empty
                // idToBeHidden, the current time as yyyyMMMddhhmmss with a 12-hour hour, and .xls;
                // MapPath resolves it relative to this page's folder.
                urlReport = (string)Session["UserName"] + "_" + idToBeHidden + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                filePathExcel = Server.MapPath(urlReport);

                // Any file with the same name is removed first so AppendText starts a new file
                // instead of adding to the old one.
                if (File.Exists(filePathExcel))
                {
                    File.Delete(filePathExcel);
                }
                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                StreamWriter StreamWriter = File.AppendText(filePathExcel);
                StreamWriter.WriteLine(appendData);
                StreamWriter.Close();
                // Session IsExcel must hold text that Convert.ToBoolean accepts, such as True or
                // False; a missing value throws and is logged by the catch.
                bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isexcel)
                {
                    genClass.SaveAsExcel(filePathExcel);
                }
                // The browser opens the file by the same relative name; the key check stops a
                // second registration under clientScript in the same request.
                week = "<script language=JavaScript>window.open('" + urlReport + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", week);
                }
            }
        }
        catch (Exception Ex)
        {
            // The inner exception's message is logged in place of the outer one when present.
            export.WriteToLog("LSAuditLogReport.aspx page, btnExport_Click function", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }
    }
    /// <summary>
    /// Builds the export HTML: the Session criteria as the first row, then a header row of column
    /// names, then one row per data row with each cell taken from the value's ToString.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string appendText = string.Empty;
        string columnText = string.Empty;
        string criteria = string.Empty;
        int withoutZeroColumnCount = 0;
        if (Session["LSAuditLogReportCriteria"] != null)
        {
            criteria = (string)Session["LSAuditLogReportCriteria"];
        }
        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");


        html.Append("<tr>" + criteria + "</tr>");

        html.Append("<tr>");
        for (int j = withoutZeroColumnCount; j < dt.Columns.Count; j++)
        {
            columnText = dt.Columns[j].ColumnName;
            // Column names containing both braces lose text starting at the first '{'; for
            // {1}Amount, Remove(0, 3) leaves Amount.
            if (columnText.Contains("{") && columnText.Contains("}"))
            {
                columnText = columnText.Remove(columnText.IndexOf('{'), columnText.IndexOf('}') + 1);
            }

            html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + columnText + "</td>");
        }
        html.Append("</tr>");

        for (int j = 0; j < dt.Rows.Count; j++)
        {
            html.Append("<tr>");

            for (int k = 0; k < dt.Columns.Count; k++)
            {

                appendText = dt.Rows[j][k].ToString();
                DateTime result = DateTime.MinValue;
                if (DateTime.TryParse(appendText.Trim(), out result))
                {
                    html.Append("<td>" + appendText + " </td>");
                }
                else
                {
                    html.Append("<td>" + dt.Rows[j][k].ToString() + "</td>");
                }
            }
            html.Append("</tr>");
        }
        
       
        html.Append("</table>");
        
        return html.ToString();
    }
    /// <summary>
    /// Uses the same table layout for the on-page label, but styles it through the TableHeader and
    /// TableCell classes and leaves out the criteria row.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string appendText = string.Empty;
        string columnText = string.Empty;
        
        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        html.Append("<tr class=\"TableHeader\">");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            columnText = dt.Columns[j].ColumnName;
            if (columnText.Contains("{") && columnText.Contains("}"))
            {
                columnText = columnText.Remove(columnText.IndexOf('{'), columnText.IndexOf('}') + 1);
            }

            html.Append("<td>" + columnText + "</td>");
        }
        html.Append("</tr>");

        for (int j = 0; j < dt.Rows.Count; j++)
        {
            html.Append("<tr  class=\"TableCell\">");

            for (int k = 0; k < dt.Columns.Count; k++)
            {

                appendText = dt.Rows[j][k].ToString();
                html.Append("<td>" + appendText + "</td>");

            }
            html.Append("</tr>");
        }


        html.Append("</table>");

        return html.ToString();


    }
}
