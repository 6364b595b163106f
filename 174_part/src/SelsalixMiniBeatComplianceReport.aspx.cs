/*
 * Builds a monthly beat compliance report for the logged-in user's subordinate users and areas,
 * shows it as an HTML table and exports it. Page_Load fills the user list from the login's child
 * users. btnGo_Click turns the selected users, areas and month into quoted arguments for
 * prSelsalixMiniBeatComplianceReport and runs it over ODBC. It keeps the result DataSet, a caption
 * and a timestamp in session. The Excel, CSV and text export handlers and the favourites link read
 * only these session values, so they do nothing useful until Go has run in the same session. Every
 * value placed into SQL text has its single quotes doubled by EscapeSql.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using CLYZFOCM1;
using System.Configuration;
using SelsalixEnterpriseReports.v17;
using SolsaVan;
using System.Globalization;
using System.Data.Odbc;
using System.Web.Security;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Net.Mail;

public partial class SelsalixMiniBeatComplianceReport : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime systemCurrentDate = DateTime.Today;

        Report report = new Report();
        try
        {
            // Page fields are rebuilt on every request, so the login id is read from session each
            // time; a missing value becomes an empty quoted argument in the queries.
            strLoginId = (string)Session["LoginId"];

            // Disabled on every request; btnGo_Click enables it again only when the report returns
            // rows.
            lnkBtnFavoutrite.Enabled = false;

            if (!this.Page.IsPostBack)
            {
                // The default is the current month written as month text, then '-', then the year,
                // which is the shape btnGo_Click later splits on '-'.
                DateTime dtFrom = new DateTime(systemCurrentDate.Year, systemCurrentDate.Month, 1);
                txtFromDate.Text = report.getMonthInWords(dtFrom.Month).ToString() + "-" + dtFrom.Year.ToString();

                // The temp table's columns must match the result set of prGetUserChildren for
                // INSERT ... EXEC to work. It is dropped both before creation and after the
                // select, so repeated batches on the same connection do not collide.
                string str1 = "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR\r\n                          \r\n                            CREATE TABLE #UserIdOfBCR\r\n                            (\r\n                               Usercode varchar(15),\r\n                               UserName Nvarchar(500),\r\n                               ShortName Nvarchar(255),\r\n                               ParentCode Varchar(15),\r\n                               ParentName Nvarchar(500),\r\n                               ParentShortName Nvarchar(255),\r\n                               Branch Nvarchar(255),\r\n\t                           UserType Nvarchar(10)\r\n                            ) ";
                str1 = str1 + " Insert into #UserIdOfBCR exec prGetUserChildren '" + EscapeSql(strLoginId) + "' ";
                str1 = str1 + "select USERCODE as Id ,USERNAME as Name from #UserIdOfBCR ";
                str1 = str1 + "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR ";
                getUser(str1);
            }
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, Page_Load() function", exRpt.Message);
        }
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // The timestamp comes from session because it was created by btnGo_Click on an earlier
        // postback; it is empty if Go never ran.
        dtTimeStamp = Convert.ToString(Session["BeatDtTimeStamp"]);
        String fHead = string.Empty;
        string controlId = "594";
        string reportName = "Beat Compliance Report";
        DateTime dt = DateTime.Now;
        DateTime dtcurTime = DateTime.Parse(dt.ToString());
        fHead = reportName + "_" + Convert.ToString(dtcurTime.ToString("yyyyMMMddhhmmss"));        

        // selection and ReportHead are passed as two literal single-quote characters, and ID
        // carries the timestamp that keys this report's session entries.
        string str = "AddFavouriteReport.aspx?ControlId=" + controlId + "&RptTitle=" + fHead + "&selection=" + "''" + "&ReportHead=" + "''" + "&ID=" + dtTimeStamp;
        // Response.Write puts the script ahead of the page markup; it opens an empty popup, then
        // navigates it to the favourites page.
        string sScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + str + "\";mywin.focus();</script>";
        Response.Write(sScript);
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Only queues a call to the client function getAreaTree, which runs when the page
            // loads in the browser.
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
            
        }
        catch (OdbcException Odbcexcp)
        {
            export.WriteToLog( "SelsalixMiniBeatComplianceReport.aspx.cs btnGetAreaTree_Click()", Odbcexcp.ToString());
        }
    }

    /// <summary>
    /// Binds lstUser to any query whose result has Id and Name columns; on error the list keeps its
    /// previous items and the message is logged.
    /// </summary>
    protected void getUser(string strQuery)
    {
        try
        {
            DataSet dSet = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstUser.DataSource = dSet;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, getUser() function", exRpt.Message);
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string userIdCollection = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        string strYear = string.Empty;
        string strMonth = string.Empty;
        DataSet ds = new DataSet();
        string strSelCaption = string.Empty;
        string captiontmp = string.Empty;
        string excquery = string.Empty;
        lblReport.Text = "";
        string beatCodeCollection = string.Empty;
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {

            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            bool validate = true;

            //Validation for MONTH
            if (String.IsNullOrEmpty(strFromDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                validate = false;
            }

            if (validate == true)
            {
                strSelCaption = strSelCaption + "<b>From Date:</b> " + strFromDate;
                // A date text without '-' makes the index [1] throw; the outer catch logs it and
                // no report is shown.
                strMonth = strFromDate.Split('-')[0].ToString();
                strYear = strFromDate.Split('-')[1].ToString();

                lblErrorMsg.Text = String.Empty;
                captiontmp = string.Empty;
                string caption = strSelCaption;

                captiontmp = string.Empty;

                strSelCaption = strSelCaption + " <b>User Name:</b>";
                foreach (ListItem li in lstUser.Items)
                {
                    if (li.Selected)
                    {
                        // Escaped twice because each id sits inside a quoted string that is itself
                        // inside the quoted procedure argument. For example, O'Neil becomes
                        // O''''Neil, so the argument text holds ''O''''Neil'' and reads as
                        // 'O''Neil' once the outer literal is parsed.
                        userIdCollection += "''" + EscapeSql(EscapeSql(li.Value)) + "'',";
                        captiontmp = captiontmp + li.Text + ",";
                    }
                }
                if (userIdCollection.Length > 0)
                {
                    // Drops the trailing comma, so ''A'',''B'', becomes ''A'',''B''. With no
                    // selection the argument stays empty and the caption shows "All".
                    userIdCollection = userIdCollection.Substring(0, userIdCollection.Length - 1);
                    captiontmp = captiontmp.Substring(0, captiontmp.Length - 1);
                    strSelCaption = strSelCaption + "[" + captiontmp + "],";
                }
                else
                {
                    strSelCaption = strSelCaption + "All,";
                }

                captiontmp = string.Empty;
                if (!String.IsNullOrEmpty(txtAreaName.Text))
                {
                    string areaCode = this.txtAreaID.Text;
                    // txtAreaID holds comma-separated area codes. Each code adds one AreaParentId
                    // LIKE test with its quotes doubled for the outer literal, and Substring
                    // removes the final "or". For example, A1,B2 gives " AreaParentId like
                    // (''%A1%'') or AreaParentId like (''%B2%'') ".
                    string[] myDistArray = areaCode.Split(',');
                    foreach (string strDist in myDistArray)
                    {
                        beatCodeCollection = beatCodeCollection + " AreaParentId like (''%" + EscapeSql(EscapeSql(strDist)) + "%'') or";
                    }
                    if (beatCodeCollection.Length > 0)
                    {
                        beatCodeCollection = beatCodeCollection.Substring(0, beatCodeCollection.Length - 2);
                    }
                }
                strSelCaption = "<b>Beat Compliance Report</b><br>" + strSelCaption;
                caption = "<b>Beat Compliance Report</b><br>" + caption;
                string sDateSubStr;
                DateTime forDateFormat;
                // Prefixing "01-" makes the month text a full day-month-year string for
                // Convert.ToDateTime, which uses the current culture.
                forDateFormat = Convert.ToDateTime("01-" + strFromDate);
                sDateSubStr = forDateFormat.ToString("MMM yyyy");
                DateTime reqDate = DateTime.ParseExact(sDateSubStr, "MMM yyyy", System.Globalization.CultureInfo.CurrentCulture);
                int monthnum = reqDate.Month;

                // Plain-text summary of the criteria, stored in session under the timestamp key
                // further down.
                string selection = "LoginUserID:" + strLoginId;
                selection = selection + " UserId:" + userIdCollection;
                selection = selection + " FromDate:" + strFromDate;
                selection = selection + " ToDate:" + strToDate;
                selection = selection + " AreaCode:" + beatCodeCollection;
                // QUOTED_IDENTIFIER OFF lets double-quoted text act as string literals in the
                // procedure call. userIdCollection and beatCodeCollection were already escaped
                // above, so they are inserted as they stand.
                excquery = "set quoted_identifier off exec prSelsalixMiniBeatComplianceReport '" + EscapeSql(strLoginId) + "','" + userIdCollection + "','" + EscapeSql(strFromDate) + "','" + EscapeSql(strToDate) + "','" + beatCodeCollection + "'";
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs :btnGo_Click() Exicuting SP : ", excquery);
                OdbcCommand cmd = new OdbcCommand(excquery, con);
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                // Fill opens the closed connection itself and closes it again afterwards; the
                // first result set becomes the table "Data", read below as Tables[0].
                da.Fill(ds, "Data");

                // The DataSet is stored even when empty, so the exports still find it.
                Session["dsBeatReport"] = ds;

                if (ds.Tables[0].Rows.Count > 0)
                {
                    // On a non-integer Uncovered value the conversion throws, the catch below logs
                    // it, and the page shows no report.
                    string strHtml = ConvertDataTableToHTMLReport(ds.Tables[0]);
                    lblReport.Text = strHtml;
                    lnkBtnFavoutrite.Enabled = true;
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Font.Size = 10;
                }
                Session["BeatReportCriteria"] = strSelCaption;
                DateTime dt = DateTime.Now;
                DateTime dtcurTime = DateTime.Parse(dt.ToString());
                // Reparsing DateTime.Now drops fractions of a second before formatting. Prefixing
                // the user id keeps one user's session keys apart from another's.
                dtTimeStamp = Convert.ToString(dtcurTime.ToString("yyyyMMMddhhmmss"));
                dtTimeStamp = (String)Session["UserId"] + dtTimeStamp;
                Session["BeatDtTimeStamp"] = dtTimeStamp;
                // These entries are keyed by the timestamp that lnkBtnFavoutrite_Click passes on
                // as ID.
                Session["fvrowGrp" + dtTimeStamp] = "";
                Session["selection" + dtTimeStamp] = selection;
            }
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnGo_Click() function", exRpt.Message);
        }
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Clears the criteria and the stored report, so the export handlers do nothing until Go
        // runs again.
        this.lstUser.ClearSelection();
        this.chkIncludeAll.Checked = false;
        txtAreaID.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        txtFromDate.Text = string.Empty;
        Session["dsBeatReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        Session["BeatReportCriteria"] = null;
    }
    /// <summary>
    /// Writes the stored report as an HTML table into an .xls file beside the page, then opens that
    /// file in a browser window through a startup script.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["dsBeatReport"];
        string LoginName = string.Empty;
        try
        {
            if (ds != null)
            {
                LoginName = "Beat Compliance Report";
                string reportId = this.BeatReportId.Value.ToString();                
                string strHtml = ConvertDataTableToHTML(ds.Tables[0],reportId);
                string FilePath = string.Empty;
                string PhysicalPath = string.Empty;
                string script = string.Empty;
                // The name is made of the user name, the report name and the current time, so each
                // export usually gets a new file.
                FilePath = (String)Session["UserName"] + "_" + LoginName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                PhysicalPath = Server.MapPath(FilePath);
                // The old file is deleted because File.AppendText would otherwise add to it.
                if (File.Exists(PhysicalPath))
                {
                    File.Delete(PhysicalPath);
                }
                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                StreamWriter myFile = File.AppendText(PhysicalPath);

                myFile.WriteLine(strHtml);
                myFile.Close();

                // A missing IsExcel session value makes ToString throw; the catch logs it and no
                // window opens.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    genClass.SaveAsExcel(PhysicalPath);
                }
                script = "<script language=JavaScript>window.open('" + FilePath +
                        "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Registered only once per page under the key "clientScript".
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                }
            }
        }
        catch (Exception exRpt)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExport_Click function", (exRpt.InnerException ?? exRpt).Message);
        }
    }
    /// <summary>
    /// Export layout: the criteria caption goes in the first row, and every column, including
    /// column 0, becomes a table column.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {

        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string strValue = string.Empty;
        string strHead = string.Empty;
        string criteria = string.Empty;
        int columnVal = 0;
        if (Session["BeatReportCriteria"] != null)
        {
            criteria = (string)Session["BeatReportCriteria"];
        }

        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //add header row
        html.Append("<tr>" + criteria + "</tr>");
        html.Append("<tr>");
        for (int i = columnVal; i < dt.Columns.Count; i++)
        {
            strHead = dt.Columns[i].ColumnName;
            if (strHead.Contains("{") && strHead.Contains("}"))
            {
                // Removes a leading {…} tag from a column name. For example, "{2}Total" has '{' at
                // 0 and '}' at 2, so Remove(0, 3) leaves "Total".
                strHead = strHead.Remove(strHead.IndexOf('{'), strHead.IndexOf('}') + 1);
            }
            html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strHead + "</td>");
        }
        html.Append("</tr>");        
        //add rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            DateTime dt1;
            html.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {                
                strValue = dt.Rows[i][j].ToString();
                if (DateTime.TryParse(strValue.Trim(), out dt1))
                {
                    html.Append("<td>" + strValue + " </td>");
                }
                else
                {
                    html.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }

    /// <summary>
    /// Screen layout: column 0 is left out of the table and serves only as the ID in the Uncovered
    /// links. Cell values are HTML-encoded, but header names are not.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string strValue = string.Empty;
        string strHead = string.Empty;

        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //add header row
        html.Append("<tr class=\"TableHeader\">");
        for (int i = 1; i < dt.Columns.Count; i++)
        {
            strHead = dt.Columns[i].ColumnName;
            if (strHead.Contains("{") && strHead.Contains("}"))
            {
                strHead = strHead.Remove(strHead.IndexOf('{'), strHead.IndexOf('}') + 1);
            }
            html.Append("<td>" + strHead + "</td>");
        }
        html.Append("</tr>");
        //add rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html.Append("<tr  class=\"TableCell\">");
            for (int j = 1; j < dt.Columns.Count; j++)
            {
                strValue = dt.Rows[i][j].ToString();
                // The column name is matched without regard to case.
                if (dt.Columns[j].ColumnName.ToString().ToUpper() == "UNCOVERED")
                {
                    
                    // A positive count becomes a link that calls the page's myFunction with the
                    // URL-encoded value of column 0. For example, "3" gives a link, while "0" or
                    // an empty value gives a plain cell; a non-integer value throws.
                    if (!String.IsNullOrEmpty(strValue) && (Convert.ToInt32(strValue) > 0))
                    {
                        html.Append("<td><b><a href= \"javascript: myFunction('UncoveredRouteDetails.aspx?ID=" + HttpUtility.UrlEncode(dt.Rows[i][0].ToString()) + "')\" > " + HttpUtility.HtmlEncode(strValue) + "</a></b></td>");
                    }
                    else
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(strValue) + "</td>");
                    }
                    
                }
                else
                {
                    html.Append("<td>" + HttpUtility.HtmlEncode(strValue) + "</td>");
                }
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }
    /// <summary>
    /// Checked lists every active user of type 2 or 6; unchecked lists only the active type 2 or 6
    /// users among the login's children from fnGetUserChildren. Rebinding replaces the items, so
    /// earlier selections are lost.
    /// </summary>
    protected void chkIncludeAll_CheckedChanged(object sender, EventArgs e)
    {
        string strQuery = string.Empty;
        try
        {
            if (chkIncludeAll.Checked)
            {
                strQuery = "select UserId as Id,Name from PUSER where Puser.Type in (2,6) and IsActive = 1 order by Name";
            }
            else
            {
                strQuery = "select UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + EscapeSql(strLoginId) + "')) as au on PUSER.UserId = au.USERCODE where Puser.Type in (2,6) and IsActive = 1 order by Name";
            }
            getUser(strQuery);
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, chkIncludeAll_CheckedChanged() function", exRpt.Message);
        }
    }
    
    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["dsBeatReport"] ;
        string criteria = string.Empty;
        string companyName = string.Empty;
        string datacontent = string.Empty;
        try
        {

            if (ds != null)
            {


                // The file name carries the user name and the current time, and the extension is
                // added in the header below.
                string fileName = ((String)Session["UserName"]) + "_BeatComplianceReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

                if (Session["BeatReportCriteria"] != null)
                {
                    criteria = (string)Session["BeatReportCriteria"];
                }

                companyName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");

                // Clears any buffered page output so the response holds only the CSV text.
                Response.Clear();
                        Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".csv");
                        Response.Charset = "";
                        Response.ContentType = "application/vnd.csv";
                        
                        
                        DataTable dt = ds.Tables[0];
                        // Builds the CSV text from the company name, the report title and the
                        // stored table.
                        datacontent = export.Export_to_CSV(companyName, "Beat Compliance Report", "", "","", dt, true, true);
                        Response.Write(datacontent);
                        // Response.End stops the request after the file text, so no page markup
                        // follows it.
                        Response.End();
            }
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnExportCSV_Click() function", exRpt.Message);
        }

    }



    /// <summary>
    /// Same flow as the CSV export, but it passes the stored caption and the whole DataSet to
    /// Export_To_Text and sends a .txt attachment.
    /// </summary>
    protected void btnExportTxt_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["dsBeatReport"];
        
        string criteria = string.Empty;
        string companyName = string.Empty;
        string datacontent = string.Empty;
        try
        {
            if (ds != null)
            {
                string fileName = ((String)Session["UserName"]) + "_BeatComplianceReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                if (Session["BeatReportCriteria"] != null)
                {
                    criteria = (string)Session["BeatReportCriteria"];
                }
                companyName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");


                Response.Clear();
                
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".txt");
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                datacontent = "";
                DataTable dt = ds.Tables[0];
                datacontent = export.Export_To_Text(companyName, "Beat Compliance Report", "", "",  criteria, ds, true, true);
                Response.Write(datacontent);
                Response.End();
                
            }
        }
        catch (Exception exRpt)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExportTxt_Click() function", exRpt.Message);
        }

    }

    /// <summary>
    /// Doubles each single quote for use inside a SQL string literal, so O'Neil becomes O''Neil;
    /// null is returned as null.
    /// </summary>
    private string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    #region Private Members
    /// <summary>
    /// These fields are created again on every request; strLoginId is reassigned in Page_Load, and
    /// dtTimeStamp is reloaded from session where it is needed.
    /// </summary>
    Export export = new Export();
    private GenClass genClass = new GenClass();
    private string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    private string strQuery = string.Empty;
    private string strLoginId = string.Empty;
    private String ControlId = "";
    private String reportTitle = "";
    private string dtTimeStamp = string.Empty;
    #endregion
}
