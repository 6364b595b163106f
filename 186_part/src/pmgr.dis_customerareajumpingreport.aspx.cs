/*
 * Builds a monthly customer area-jumping report. On first load it fills the year, month,
 * distributor and user drop-downs from database queries. The generate handler then runs the stored
 * procedure prCustomerAreaJumpingReport over ODBC for the chosen month and binds the rows to a
 * paged grid. The resulting DataSet is cached in Session["dsReport"]. The three navigator handlers
 * rebind the grid from that cache, and the Excel export writes it to a file. A readable criteria
 * string travels in ViewState for the export header, and a pipe-delimited selection string goes to
 * Session["fvClause"] for the add-to-favourites popup. Generate must succeed first, since export,
 * paging and favourites read the values it stores.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using System.Data.OleDb;
using System.Web.Mail;
using System.Data.SqlClient;

public partial class CustomerAreaJumpingReport : System.Web.UI.Page
{
    string strLoginId = string.Empty;
    string strConn = string.Empty;
    GenClass genObj = new GenClass();
    DataSet dsResult = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();
    private string UserId = string.Empty;
    private string AreaId = string.Empty;
    string strQuery = string.Empty;
    DataSet ds = new DataSet();
    string execStmtCriteria = string.Empty;
    /// <summary>
    /// Created fresh on every request in Page_Load; only btnGenrate_Click opens and closes it.
    /// </summary>
    OdbcConnection odbcConn;
    /// <summary>
    /// Column count of the cached report table, copied into Session["ColNo"] by each navigator
    /// handler.
    /// </summary>
    int Colno;
    string fvControl = string.Empty;
    string ControlId = string.Empty;
    /// <summary>
    /// Pipe-delimited selection string built after a successful generate and read back from Session
    /// by btnAddToFavt_Click.
    /// </summary>
    string fvClause = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so odbcConn exists before any click handler
        // needs it.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (string)Session["LoginId"];
        try
        {
            // Set on every request because later code derives the distributor caption from it by
            // dropping its last two characters; Substring throws if the label is shorter than two
            // characters.
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];
            // Drop-downs are bound only on the first request; on postbacks their items and
            // selections come back from view state.
            if (!Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                System.DateTime MyDateTime;
                MyDateTime = System.DateTime.Today;
                int intDaysInMonth = DateTime.DaysInMonth(MyDateTime.Year, MyDateTime.Month);
                strQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // Setting SelectedValue to a value absent from the bound list throws, which lands
                // in the catch below, so pdate needs a row for the current year.
                ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // The match is by string, so a current month of March selects only an item whose
                // value renders as "3".
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

                // Keeps distributors whose area's AreaParentId text contains, by a LIKE substring
                // match, any area mapped to the login user in UserAreaMapping; the login id has
                // its quotes doubled by EscapeSql.
                strQuery = @"select distributorid as id,distributor as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%'  and pdistributor.AREAID = AreaParentList.Areaid ";
                strQuery = strQuery + " order by distributor";
                DataSet odsDist = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", strQuery);
                ddlDistributor.DataSource = odsDist.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding ddlDistributor";
                // Index 0 is a placeholder that btnGenrate_Click reads as "no distributor filter";
                // a label of "Dealer :" gives "All Dealer".
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                odsDist.Dispose();
                // Lists the session user's children from fnGetUserChildren, restricted to
                // USERMASTER types 1, 2, 6 and 0; a missing Session["UserId"] makes ToString throw
                // into the catch.
                strQuery = "SELECT USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + EscapeSql(Session["UserId"].ToString()) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet odsUser;
                odsUser = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlUsers.DataSource = odsUser;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                // Leaving index 0 selected makes the report run for the session user instead.
                ddlUsers.Items.Insert(0, "Select User");
                navigatorSetting(false);
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and shown as a generic message, and the drop-downs bound
            // before the failure stay as they are.
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs :Page_Load()", ex.ToString());
            lblErrorMsg.Text = "Error while generating report.";
        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, and turns
    /// null into an empty string; O'Neil becomes O''Neil.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    /// <summary>
    /// Validates the month, builds the procedure call from the drop-downs and session, fills
    /// dsResult, and on rows caches it, enables export and favourites, and records the criteria
    /// strings.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        string StrUserId = string.Empty;
        string StrDistributor = string.Empty;
        string StrClassification = string.Empty;
        lblErrorMsg.Text = "";
        string strUOMValue = string.Empty;
        execStmtCriteria = "";
        try
        {
            // The default unit of measure from SETTINGS is passed as the last procedure argument;
            // an empty result is replaced by "0".
            strUOMValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            if (strUOMValue == "")
            {
                strUOMValue = "0";
            }
            {
                // Built from the displayed month name, giving "01-<monthname>-<year>";
                // DateTime.Parse relies on the server culture recognising that month name.
                String strFromDate = "01" + '-' + ddlMonth.SelectedItem.ToString() + '-' + ddlYear.SelectedItem.ToString();
                // The end date is the last day of the same month, formatted dd-MMM-yyyy.
                string strToDate = LastDayOfMonthFromDateTime(DateTime.Parse(strFromDate.ToString())).ToString("dd-MMM-yyyy");
                // Accepts only months whose first day is before today: every future month is
                // rejected, and so is the current month when today is its first day.
                if (DateTime.Parse(strFromDate.ToString()) < System.DateTime.Today)
                {
                    System.Data.Odbc.OdbcDataAdapter da;
                    // A missing or empty classification criterion both become an empty string.
                    if (Session["ItemClassificationCriteria"] != null)
                    {
                        if (Session["ItemClassificationCriteria"].ToString() != "")
                        {
                            StrClassification = Session["ItemClassificationCriteria"].ToString();
                        }
                        else
                        {
                            StrClassification = "";
                        }
                    }
                    else
                    {
                        StrClassification = "";
                    }
                    // Index 0 is the "Select User" placeholder, so any real choice overrides the
                    // session user.
                    if (ddlUsers.SelectedIndex > 0)
                    {
                        StrUserId = ddlUsers.SelectedValue;
                        execStmtCriteria = "User : " + ddlUsers.SelectedItem.Text;
                    }
                    else
                    {
                        StrUserId = (string)Session["UserId"];
                        execStmtCriteria = "User : " + (string)Session["UserName"];
                    }
                    // The criteria text drops the label's last two characters, as the "All"
                    // placeholder does.
                    if (ddlDistributor.SelectedIndex > 0)
                    {
                        StrDistributor = ddlDistributor.SelectedValue;
                        execStmtCriteria = execStmtCriteria + "," + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text + " ";
                    }
                    else
                    {
                        StrDistributor = "";
                        execStmtCriteria = execStmtCriteria + "," + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ": ALL ";
                    }
                    execStmtCriteria = execStmtCriteria + ", Month: " + ddlMonth.SelectedItem.Text + ",Year: " + ddlYear.SelectedItem.Text;
                    // Kept in ViewState so btnExcel_Click can print it above the exported data on
                    // a later postback.
                    ViewState["AreaJumpingReportCriteria"] = execStmtCriteria;

                    // Argument order is user, session area, distributor ("" for all),
                    // classification, from date, to date and UOM. QUOTED_IDENTIFIER OFF lets
                    // double-quoted text in the classification criterion be read as string
                    // literals.
                    strQuery = "SET QUOTED_IDENTIFIER OFF exec prCustomerAreaJumpingReport '" + EscapeSql(StrUserId) + "','" + EscapeSql((string)Session["UserAreaID"]) + "','" + EscapeSql(StrDistributor) + "','" + EscapeSql(StrClassification) + "','" + strFromDate + "','" + strToDate + "','" + EscapeSql(strUOMValue) + "'";

                    odbcConn.Open();
                    dsResult = new DataSet();
                    da = new System.Data.Odbc.OdbcDataAdapter();
                    da = new OdbcDataAdapter(strQuery, odbcConn);
                    // Zero removes the command time limit, so the request waits for the procedure
                    // however long it runs.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(dsResult);
                    // Only the first result table is checked; if the procedure returns no result
                    // set, Tables[0] throws into the catch.
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        Session["dsReport"] = dsResult;
                        btnExcel.Enabled = true;
                        btnAddToFavt.Enabled = true;
                        // Resetting to page 0 keeps a page index from an earlier result from
                        // pointing beyond the new result's pages.
                        dgReportGrid.CurrentPageIndex = 0;
                        dgReportGrid.DataSource = dsResult;
                        dgReportGrid.DataBind();

                        // Format is KEY:value pairs joined by "|", with double quotes in the
                        // classification turned into single quotes; UOM is always recorded as 0
                        // here.
                        fvClause = "USERID:" + StrUserId + "|AREAID:" + (string)Session["UserAreaID"] + "|DISTRIBUTOR:" + StrDistributor + "|ITEMCLASSIFICATION:" + StrClassification.Replace("\"", "'") + "|FROMDATE:" + strFromDate + "|TODATE:" + strToDate + "|UOM:0";
                        Session["fvClause"] = fvClause;
                        
                        // Navigators are shown only when the bound page has rows.
                        if (dgReportGrid.Items.Count > 0)
                        {
                            navigatorSetting(true);
                        }
                    }
                    else
                    {
                        // Clearing the grid keeps rows from an earlier search from showing under
                        // the "no data" message.
                        dgReportGrid.DataSource = null;
                        dgReportGrid.DataBind();
                        lblErrorMsg.Text = "No data available for above selection.";
                        btnExcel.Enabled = false;
                        btnAddToFavt.Enabled = false;
                    }
                    // Closes the connection opened above once the results are bound.
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select valid Month/Year";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs :btnGenrate_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while generating report.";
        }
    }    
    /// <summary>
    /// Restores the placeholders and current month and year and disables both buttons, but leaves
    /// the grid and the session cache untouched.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        ddlUsers.SelectedIndex = 0;
        ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();
        ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();
        lblErrorMsg.Text = "";
        btnExcel.Enabled = false;
        btnAddToFavt.Enabled = false;
    }
    /// <summary>
    /// Writes the cached report as an .xls file in the page's folder, optionally converts it with
    /// SaveAsExcel, and opens it in a popup by relative name.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            String strFilterCriteria = String.Empty;
            strFilterCriteria = (string)ViewState["AreaJumpingReportCriteria"];

            string fileName = string.Empty;
            string strTitle = string.Empty;
            string linkScript = string.Empty;
            string strExportType = string.Empty;
            string strFormHeaderkRes = string.Empty;
            string strExport1 = string.Empty;
            bool blnExcelExport;
            strExportType = "xls";
            // Name is "<UserName>_CustomerAreaJumpingReport_<stamp>.xls", with the stamp in
            // yyyyMMMddhhmmss form.
            fileName = (string)Session["UserName"] + "_CustomerAreaJumpingReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExportType;
            strTitle = "Area Jumping Report";
            String filePath = String.Empty;
            filePath = Server.MapPath(fileName);
            // Deleting first makes AppendText below start a fresh file rather than extend an old
            // one.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            strExport1 = exp.Export_Master_Excel((string)Session["CompName"], strTitle, "", "", strFilterCriteria, (DataSet)Session["dsReport"], true, true);
            StreamWriter sw;
            sw = File.AppendText(filePath);
            sw.WriteLine(strExport1);
            sw.Close();
            // A "true" Session["IsExcel"] triggers the conversion; a missing value makes ToString
            // throw into the catch.
            blnExcelExport = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (blnExcelExport == true)
            {
                genObj.SaveAsExcel(filePath);
            }
            linkScript = "<script language=JavaScript>window.open('" + fileName + "','CustomerAreaJumpingReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered at most once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", linkScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    } 
    /// <summary>
    /// Goes to the first of the month, adds one month, and steps back one day; February of a leap
    /// year yields day 29.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Moves to the page in CommandArgument and rebinds from Session["dsReport"] without rerunning
    /// the procedure; this handler and the centre and right navigators behave identically.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Same rebind as dgLeftNav_Command, from the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {

        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }
    /// <summary>
    /// Same rebind as dgLeftNav_Command, from the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }
    /// <summary>
    /// Opens AddFavouriteReport.aspx in a popup, passing ControlId, a month-year title and the
    /// fvClause saved by the last successful generate.
    /// </summary>
    protected void btnAddToFavt_Click(object sender, EventArgs e)
    {
        ControlId = "546.000";
        fvClause = (string)Session["fvClause"];
        string strB;
        string href;
        string StrRptTitle;
        StrRptTitle = "Area Jumping Report For " + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;
        href = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + StrRptTitle + "&selection=" + fvClause + "&ReportHead=&ID=";
        strB = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + href + "\";mywin.focus();</script>";
        // Response.Write emits the script ahead of the rendered page output.
        Response.Write(strB);
    }
}
