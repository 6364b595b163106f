/*
 * Runs an audit-log report page. Page_Load first checks the session login and a per-user access
 * right for this page's URL, then on first load fills the user list and default dates. Two search
 * buttons run prSelsalixAuditLogReport for a date range of at most 30 days. One binds the result
 * DataSet to a paged grid; the other renders HTML tables grouped by page and operation. Both keep
 * their output in ViewState so the navigators and the export button can reuse it without querying
 * again. The export writes an xls, csv or txt file under ManualExcelsheet, or builds the workbook
 * through Excel COM interop when a settings row enables it, and opens the file in a popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.IO;
using System.Web.Configuration;
using Smile.net;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data.Odbc;
using Microsoft.Office.Interop.Excel;
using DataTable = System.Data.DataTable;
/// <summary>
/// Implements IRequiresSessionState so the page gets read/write Session access, which it needs to
/// read LoginId, UserId, UserAreaID, UserName and CompName and to write ErrorPosition and ColNo.
/// </summary>
public class SelsalixAuditLog : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.Label lblOperation;
    protected System.Web.UI.WebControls.DropDownList ddlActivity;
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected System.Web.UI.WebControls.Label lblActivityVia;
    protected System.Web.UI.WebControls.DropDownList ddlActivityVia;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btNewSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    /// <summary>
    /// Bound to the whole result DataSet with no DataMember, so it shows the first table. That is
    /// the same table the navigator handlers count columns of.
    /// </summary>
    protected System.Web.UI.WebControls.DataGrid dgReport;
    /// <summary>
    /// The three navigators are shown and hidden together through navigatorSetting, and each one's
    /// Command event sets the grid page from its CommandArgument.
    /// </summary>
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Div_dgReport;
    protected System.Web.UI.WebControls.Label lbl_newFormat;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Div_NewFormat;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    /// <summary>
    /// Export writes every log line here and builds the HTML-style xls text; GenClass supplies
    /// label text, query execution, scalar reads and the optional SaveAsExcel step.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    /// <summary>
    /// A new page object is created for each request, so these filters start empty on every
    /// postback and an unselected dropdown reaches the procedure as an empty string.
    /// </summary>
    string strActivity = string.Empty;
    string strActivityVia = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    string path = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// Scratch reference that the export and the navigator handlers set to the DataSet read back
    /// from ViewState["SelsalixAuditLog"].
    /// </summary>
    private DataSet ds = new DataSet();
    DataSet dsResult = new DataSet();
    /// <summary>
    /// Convert.ToBoolean on a missing setting (null) returns false, so an absent IsOktaLogin key
    /// means DynamicLogin.html is the redirect target for requests without a login.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);    
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile) this.Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax) this.Context.ApplicationInstance; }
    }
	/// <summary>
	/// Handles the user control's Init event, which runs before Page_Load, so ucId.Redirect() is
	/// called ahead of the access check on every request.
	/// </summary>
	protected void ucId_Init(object sender, EventArgs e)
	{
		ucId.Redirect();
	}

    /// <summary>
    /// False on every new request and set only in Page_Load's denial branch. Each button, dropdown
    /// and navigator handler tests it first, because postback events still fire after Page_Load has
    /// queued a redirect.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Works in two stages. The first try authenticates and authorises the request and returns
    /// early on denial. The second creates the report connection and, on the first GET only, fills
    /// the user dropdown and default dates.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (Session["LoginId"] != null && !string.IsNullOrEmpty(Session["LoginId"].ToString()))
                strLoginId = (string)Session["LoginId"];
            else
            {
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx", false);
                else
                    Response.Redirect("DynamicLogin.html", false);
                // Redirect with endResponse false does not stop execution, so this return is what
                // keeps an unauthenticated request out of the rest of Page_Load.
                return;
            }
            // This connection serves only the access check here and the settings read in
            // btnExcel_Click; report queries use the separate odbcConn.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            path = HttpContext.Current.Request.FilePath;
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }

            // Returns the CONTROLMASTER row only when the user has a CONTROLACCESSRIGHTS row for
            // the control whose Url matches; "top 1" picks a single Id if several rows share that
            // Url. ODBC binds the ? markers by position, so UserId must be added before Url.
            query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(query, con);
            cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The path is matched with every slash removed, so "/app/SelsalixAuditLog.aspx" is
            // looked up as "appSelsalixAuditLog.aspx". CONTROLMASTER.Url must be stored in that same
            // form.
            cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = path.Replace("/", "");
            // A separate lookup that answers only whether the page is registered in CONTROLMASTER
            // at all.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = path.Replace("/", "");


            // ExecuteScalar returns null when there are no rows. A registered page with a rights
            // row is allowed; a registered page without one is denied; an unregistered page is
            // allowed whatever the rights. The || short-circuits, so cmdUrl runs only when cm
            // found nothing.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
            else
            {
                // CompleteRequest skips the remaining pipeline events, but not this method: the
                // log line below is still written, then the return skips the rest of Page_Load,
                // and the page's handlers return at once.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                isAccessDenied = true;
                con.Close();
                return;
            }
            // Closed after the check; btnExcel_Click reopens this same object when it needs the
            // settings table.
            con.Close();
        }
        catch (Exception ex)
        {
            // Any failure during the session or rights check, such as the connection failing to
            // open, sends the request to the login page for the current login mode.
            if (IsOktaLogin)
                Response.Redirect("DefaultOkta.aspx");
            else
                Response.Redirect("DynamicLogin.html");
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", ex.ToString());
               
        }      

        try
        {
            // odbcConn is only constructed here; btSearch_Click and btNewSearch_Click open it
            // themselves when they run the report.
            string sAdoConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(sAdoConnectionString);            
            // The report uses Session["UserId"] for @LoginUserId, while the rights check above
            // uses Session["LoginId"].
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];
            // Runs only on the first GET; on postbacks the dropdown items, dates and button state
            // come back through ViewState instead.
            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                //ddlSalesman
                lblSalesman.Text = genObj.getLabelName("USER");
                // Dropping any leftover #UserIdsOfZAL before CREATE lets the batch run even if the
                // same connection session still holds the table. The batch then fills it, selects
                // from it and drops it again, all in one ExecuteSQL call.
                string query1 = "IF OBJECT_ID('tempdb..#UserIdsOfZAL') IS NOT NULL \r\n                             Drop TABLE #UserIdsOfZAL\r\n                          \r\n                            CREATE TABLE #UserIdsOfZAL\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
                // Fills the temp table with the user codes prGetUserChildrenOnly returns for the
                // login. Doubling single quotes keeps the value a single string literal.
                query1 = query1 + " Insert into #UserIdsOfZAL exec prGetUserChildrenOnly '" + strLoginId.Replace("'", "''") + "' ";

                query1 += "select USERMASTER.NAME, USERMASTER.ID from usermaster,#UserIdsOfZAL where usermaster.id = #UserIdsOfZAL.UserCode ";
                // Convert.ToInt32 needs a numeric login ID. The user with ID 1 is left out of the
                // list unless the logged-in user is ID 1.
                if (Convert.ToInt32(strLoginId) != 1)
                {
                    query1 += " and usermaster.id <> 1 ";
                }
                query1 += " order by USERMASTER.NAME ";
                query1 += "IF OBJECT_ID('tempdb..#UserIdsOfZAL') IS NOT NULL \r\n                             Drop TABLE #UserIdsOfZAL ";
                ddlSalesman.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query1);
                ddlSalesman.DataTextField = "NAME";
                ddlSalesman.DataValueField = "ID";
                ddlSalesman.DataBind();
                // Adds an "All" item at index 0 from the label text minus its last two characters,
                // so a label of "Salesman :" gives "All Salesman". Index 0 is what the search
                // handlers treat as no user filter.
                ddlSalesman.Items.Insert(0, "All " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "Info - Fill value in user combobox - " + query1);

                dgCenterNav.Visible = false;
                // Both dates default to today in dd-MMM-yyyy form, the same text DateTime.Parse
                // reads back in the search handlers.
                txtFromDate.Text=System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                Session["ErrorPosition"] = "After binding ddlUOM";
                // The navigators stay hidden until a search returns rows.
                navigatorSetting(false);
            }
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In Page_Load() Function", odbcEx.ToString());
        }
    }
    /// <summary>
    /// Grid search: validates the dates, builds the criteria text, runs prSelsalixAuditLogReport,
    /// keeps the DataSet in ViewState and binds it to the grid from page 0.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string ReportCriteria = string.Empty;
        string query = string.Empty;
        // Clearing NewFormat makes btnExcel_Click export the DataSet rather than the saved HTML
        // from btNewSearch_Click, and the grid div replaces the HTML div.
        ViewState["NewFormat"] = null;
        Div_NewFormat.Visible = false;
        Div_dgReport.Visible = true;
        lblErrorMsg.Text = "";
        try
        {
            // The grid and navigators are cleared before validation, so a rejected search shows no
            // rows from an earlier result.
            dgReport.DataSource = null;
            dgReport.DataBind();
            dgCenterNav.Visible = false;
            dgLeftNav.Visible = false;
            dgRightNav.Visible = false;
            // Only the case where both boxes are blank gets this message; other unreadable input
            // raises in DateTime.Parse below and goes to the catch.
            if ((txtFromDate.Text.Trim() == "") && (txtToDate.Text.Trim() == ""))
            {
                lblErrorMsg.Text = "Please select From and ToDate.";
                return;
            }
            DateTime date1 = DateTime.Parse(txtFromDate.Text.Trim());
            DateTime date2 = DateTime.Parse(txtToDate.Text.Trim());
            // TimeSpan.Days is whole days. A 30-day span passes and 31 days is rejected. A
            // reversed range gives a negative count, passes here, and is caught by the From <= To
            // test below.
            double days1 = (date2 - date1).Days;
            if (days1 > 30)        //  Restrited to 30 days  on 22-Aug-15
            {
                lblErrorMsg.Text = "The difference between the From and ToDate is not more than 30 days";
                return;
            }            
            // Equal dates pass, so a single-day report is allowed.
            if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
            {
                // Collects a readable summary of the filters, for example "From Date:… To Date:… "
                // followed by the user label and the chosen item text. It is kept in ViewState and
                // printed as a heading line by every export format.
                ReportCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                strFromDate = txtFromDate.Text;
                strToDate = txtToDate.Text;
                // Index 0 is the "All" item inserted in Page_Load, so only a real user sets
                // @UserId.
                if (ddlSalesman.SelectedIndex > 0)
                {
                    ReportCriteria = ReportCriteria +" "+lblSalesman.Text +" "+ ddlSalesman.SelectedItem.Text;
                    UserId = ddlSalesman.SelectedItem.Value;
                }
                else
                {
                    ReportCriteria = ReportCriteria +" "+lblSalesman.Text +" "+ ddlSalesman.SelectedItem.Text;
                    UserId = string.Empty;
                }
                if (ddlActivity.SelectedIndex > 0)
                {
                    // Activity sends the item's Text, while ActivityVia below sends the item's
                    // Value.
                    strActivity = ddlActivity.SelectedItem.Text;
                    ReportCriteria = ReportCriteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                }
                if (ddlActivityVia.SelectedIndex > 0)
                {
                    strActivityVia = ddlActivityVia.SelectedItem.Value;
                    ReportCriteria = ReportCriteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                }
                ViewState["ReportCriteria"] = ReportCriteria;
                OdbcDataAdapter odbcDataAdap = new OdbcDataAdapter();
                odbcConn.Open();
                dsResult = new DataSet();
                // Each @Name=? pair is T-SQL named-argument syntax around an ODBC marker.
                // OdbcCommand binds markers by position and ignores parameter names, so the
                // Parameters.Add order below must follow this string exactly.
                string PrmNames = "@LoginUserId=?,@FromDate=?,@ToDate=?,@UserId=?,@Activity=?,@ActivityVia=?,@PageName= ?,@IncludeChildren= ?";
                string cmdText = "EXEC prSelsalixAuditLogReport  " + PrmNames;
                OdbcCommand cmdExec = new OdbcCommand();
                cmdExec.CommandText = cmdText;
                // @LoginUserId comes from the session's UserId, not from the user chosen in the
                // dropdown.
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@LoginUserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@FromDate", System.Data.Odbc.OdbcType.VarChar)).Value = txtFromDate.Text;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@ToDate", System.Data.Odbc.OdbcType.VarChar)).Value = txtToDate.Text;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@UserId", System.Data.Odbc.OdbcType.VarChar)).Value = UserId;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@Activity", System.Data.Odbc.OdbcType.VarChar)).Value = strActivity;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@ActivityVia", System.Data.Odbc.OdbcType.VarChar)).Value = strActivityVia;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@PageName", System.Data.Odbc.OdbcType.VarChar)).Value = "";
                // @PageName is always empty and @IncludeChildren always 0 from this page.
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@IncludeChildren", System.Data.Odbc.OdbcType.VarChar)).Value = 0;

                odbcDataAdap = new OdbcDataAdapter(cmdExec);
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                odbcDataAdap.SelectCommand.CommandTimeout = 0;
                odbcDataAdap.SelectCommand.Connection = odbcConn;
                // The connection is already open, so Fill leaves it open; it is closed explicitly
                // below.
                odbcDataAdap.Fill(dsResult);

                // The whole DataSet is serialised into ViewState. The navigators rebind from it
                // and btnExcel_Click exports from it, so paging and export need no new query.
                ViewState["SelsalixAuditLog"] = dsResult;
                btnExcel.Enabled = true;
                // Resetting to page 0 keeps a new, shorter result from opening on a page index
                // left over from the previous search.
                dgReport.CurrentPageIndex = 0;
                dgReport.DataSource = dsResult;
                dgReport.DataBind();

                // Reads Tables[0], so the procedure must return at least one result set.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                if (dsResult.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No Data found";
                }
                else
                {
                    lblErrorMsg.Text = "";
                }
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
            else
            {
                lblErrorMsg.Text = "From Date Must be less than To Date.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btSearch_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Restores the default filters and today's dates and drops the stored result. The grid and
    /// navigators are cleared so no old rows remain.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            lbl_newFormat.Text = "";
            lblErrorMsg.Text = "";
            ViewState["SelsalixAuditLog"] = null;
            ddlSalesman.SelectedIndex = 0;
            ddlActivity.SelectedIndex = 0;
            ddlActivityVia.SelectedIndex = 0;
            txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            dgReport.DataSource = null;
            dgReport.DataBind();
            dgCenterNav.Visible = false;
            dgLeftNav.Visible = false;
            dgRightNav.Visible = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btReset_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Only the access guard runs here; a new selection has no effect until one of the search
    /// buttons is pressed.
    /// </summary>
    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

    }
    /// <summary>
    /// Same as the user handler: the selection is read only when a search runs.
    /// </summary>
    protected void ddlActivity_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

    }
    /// <summary>
    /// Same as the other dropdown handlers: the value is read only at search time.
    /// </summary>
    protected void ddlActivityVia_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

    }
    /// <summary>
    /// Writes the last result to a file under ManualExcelsheet and opens it in a popup. The route
    /// depends on three things: the NewFormat flag, the format list position, and the
    /// USEEXCELOBJECT setting.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string masterAccess = string.Empty;
        string ExcelObject = "false";
        string ReportCriteria = string.Empty;
        // Criteria text saved by the last search; it becomes a heading line in the export.
        ReportCriteria = (string)ViewState["ReportCriteria"];
        string strFileName = string.Empty;
        string fileExtension = string.Empty;
        string sPath = string.Empty;
        string strSalesmanName = string.Empty;
        string selectQuery = string.Empty;
        string FilePath = string.Empty;
        string strDocFilePath = string.Empty;
        string sPrintText = string.Empty;
        path = string.Empty;
        string filePath = string.Empty;
        try
        {
            // con is the object Page_Load created and closed on this request, so it is reopened
            // here for the settings read.
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            OdbcCommand cmdExcelObject = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con);
            // Only the text "true", in any case, selects the Excel-object paths below. If the
            // settings row is missing, ToString throws and the catch shows the export error
            // message.
            ExcelObject = cmdExcelObject.ExecuteScalar().ToString();
            con.Close();
            // NewFormat is set only by btNewSearch_Click and cleared by btSearch_Click. With it
            // set and an xls format chosen, the saved HTML markup is written as the file. The csv
            // and txt choices fall through to the DataSet export.
            if (ViewState["NewFormat"] != null)
            {
                if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
                {
                    // The name joins the session user name, a fixed report tag and a
                    // yyyyMMMddhhmmss timestamp. hh is the 12-hour clock.
                    strFileName = (string)HttpContext.Current.Session["UserName"] + "_SelsalixAuditLogReport_"
                    + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    // MapPath gives the disk folder, and the popup later opens the same file
                    // through the relative URL "ManualExcelsheet/".
                    path = Server.MapPath("~/ManualExcelsheet");
                    filePath = Path.Combine(path, strFileName);
                    StringWriter strwritertax = new StringWriter();
                    HtmlTextWriter htmltextwritertax = new HtmlTextWriter(strwritertax);
                    string sText = (string)ViewState["NewFormateData"];
                    // AppendText creates the file when it is missing and appends to it otherwise.
                    StreamWriter swEx = System.IO.File.AppendText(filePath);
                    swEx.WriteLine(sText);
                    swEx.Close();
                    if (ExcelObject.ToLower() == "true")
                    {
                        genObj.SaveAsExcel(filePath);
                    }
                    FilePath = "ManualExcelsheet/" + strFileName;
                    // The startup script opens the file in a new window once the postback page
                    // renders. The "clientScript" key means it is registered only once per page.
                    strDocFilePath = "<script language=JavaScript>window.open('" + FilePath + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", strDocFilePath);
                    }
                    // Returning here keeps the DataSet export below from also running for the HTML
                    // layout.
                    return;
                }
            }
            // Format list positions: 0 and 1 both map to xls, 2 to csv and 3 to txt.
            if (cmbFormat.SelectedIndex == 0)
            {
                fileExtension = "xls";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                fileExtension = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                fileExtension = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                fileExtension = "txt";
            }
                                    
            strFileName = (string)Session["UserName"] + "_SelsalixAuditLogReport_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;
            masterAccess = "Selsalix Audit Log";
            // With the Excel object enabled, the extension comes from the Settings row
            // FileExtension instead, and the file name is rebuilt with it.
            if (ExcelObject.ToLower() == "true")
            {
                fileExtension = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                strFileName = (string)Session["UserName"] + "_SelsalixAuditLogReport_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;
            }
            filePath = string.Empty;
            path = Server.MapPath("~/ManualExcelsheet");
            filePath = Path.Combine(path, strFileName);
            // An existing file of the same name is removed first because the xls branch below
            // appends to its target.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // The interop route builds the workbook from the stored DataSet and saves it to
            // filePath, then opens it and returns. None of the format branches below run, whatever
            // format was chosen.
            if (ExcelObject.ToLower() == "true")
            {
                strFileName = "ManualExcelsheet/" + strFileName;
                // Passes empty Control and WC, so heading rows 5 and 6 stay blank, and an empty
                // date format, so date text is written as it came from the DataSet.
                this.GenerateExcelUsingExcelObject((DataSet)ViewState["SelsalixAuditLog"], filePath, (string)Session["CompName"], masterAccess, "", "", ReportCriteria, true, true, string.Empty);
                strDocFilePath = "<script language=JavaScript>window.open('" + strFileName + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strDocFilePath);
                }
                return;
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter strwritertax = new StringWriter();
                HtmlTextWriter htmltextwritertax = new HtmlTextWriter(strwritertax);
                // Export_Master_Excel returns text that is saved under the .xls name. Its
                // arguments mirror those passed to the interop route.
                string sText = exp.Export_Master_Excel((string)Session["CompName"], masterAccess, "", "", ReportCriteria, (DataSet)ViewState["SelsalixAuditLog"], true, true);
                StreamWriter swEx = System.IO.File.AppendText(filePath);
                swEx.WriteLine(sText);
                swEx.Close();
                if (ExcelObject.ToLower() == "true")
                {
                    genObj.SaveAsExcel(filePath);
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // CSV layout: a title line, the criteria line, then for each table a blank line, a
                // header line and one line per row.
                ds = (DataSet)ViewState["SelsalixAuditLog"];
                StreamWriter csvExport = new StreamWriter(filePath, false);
                selectQuery = "";
                selectQuery = masterAccess;
                csvExport.Write(selectQuery);
                csvExport.Write(csvExport.NewLine);
                selectQuery = (string)ViewState["ReportCriteria"];
                csvExport.Write(selectQuery);
                csvExport.Write(csvExport.NewLine);
                // Every table in the DataSet is written in turn, not just the first.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    #region Export each table with header and data

                    csvExport.Write(csvExport.NewLine);
                    selectQuery = "";

                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        // Column names are joined with commas and the trailing comma is cut off;
                        // the length test is false only for a table with no columns.
                        selectQuery = selectQuery + ds.Tables[i].Columns[j].ColumnName + ",";
                    }
                    if (selectQuery.Length > 0)
                    {
                        selectQuery = selectQuery.Substring(0, selectQuery.Length - 1);
                        csvExport.Write(selectQuery);
                        csvExport.Write(csvExport.NewLine);
                    }
                    foreach (DataRow dr in ds.Tables[i].Rows)
                    {
                        selectQuery = "";

                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            // Each value is wrapped in double quotes, so a row with 5 and Edit
                            // becomes "5","Edit".
                            selectQuery = selectQuery + "\"" + dr[j].ToString() + "\",";
                        }
                        if (selectQuery.Length > 0)
                        {
                            selectQuery = selectQuery.Substring(0, selectQuery.Length - 1);
                            csvExport.Write(selectQuery);
                            csvExport.Write(csvExport.NewLine);
                        }
                    }
                    #endregion Export each table with header and data
                }
                csvExport.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // TXT layout: title, criteria and a blank line, then each table as fixed-width
                // columns.
                ds = (DataSet)ViewState["SelsalixAuditLog"];
                #region Export Into Txt
                StreamWriter txtExport = new StreamWriter(filePath, false);
                sPrintText = "";
                sPrintText = masterAccess;
                txtExport.Write(sPrintText);
                txtExport.Write(txtExport.NewLine);
                sPrintText = (string)ViewState["ReportCriteria"];
                txtExport.Write(sPrintText);
                txtExport.Write(txtExport.NewLine);
                txtExport.Write(txtExport.NewLine);
                for (int a = 0; a < ds.Tables.Count; a++)
                {
                    DataTable dt = ds.Tables[a];
                    // Each column's width is the longest of its header and its non-null values.
                    // For example, a header "Date" with values 11 characters long gives 11, and
                    // padding adds two spaces, giving 13.
                    int[] max = new int[dt.Columns.Count];
                    #region Count Individual colum Width

                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        max[i] = dt.Columns[i].ColumnName.Length;
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (!dr.IsNull(i))
                            {
                                int length = dr[i].ToString().Length;

                                if (length > max[i])
                                    max[i] = length;
                            }
                        }
                    }
                    #endregion Count Individual colum Width

                    #region Export HeaderName

                    for (int i = 0; i < dt.Columns.Count; i++)
                        txtExport.Write(dt.Columns[i].ColumnName.PadRight(max[i] + 2));
                    txtExport.WriteLine();

                    #endregion Export HeaderName

                    #region Export Data

                    foreach (DataRow dr in dt.Rows)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (!dr.IsNull(i))
                                txtExport.Write(dr[i].ToString().PadRight(max[i] + 2));
                            else
                                txtExport.Write(new string(' ', max[i] + 2));
                        }
                        txtExport.WriteLine();
                    }
                    #endregion Export Data
                }
                txtExport.Close();
                #endregion Export Into Txt
            }
            {
                // Reached after the HTML-style xls, csv or txt file has been written; opens that
                // file from ManualExcelsheet in a popup.
                strFileName = "<script language=JavaScript>window.open('ManualExcelsheet/" + strFileName + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strFileName);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure along the way is logged and shown only as a generic export error.
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }
    /// <summary>
    /// Shows or hides all three grid navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// CommandArgument must be a boxed int page index. The grid keeps no data across postbacks, so
    /// it is rebound from the DataSet in ViewState, and the first table's column count is copied to
    /// Session["ColNo"].
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["SelsalixAuditLog"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Same paging steps as the left navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["SelsalixAuditLog"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Same paging steps as the left navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["SelsalixAuditLog"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Written only to Session["ColNo"] by the navigator handlers.
    /// </summary>
    int Colno;
    /// <summary>
    /// Report connection: constructed in Page_Load and opened by the search handlers.
    /// </summary>
    OdbcConnection odbcConn;
    /// <summary>
    /// Connection for the rights check and the settings read in the export.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cm;
    OdbcCommand cmdUrl;
    /// <summary>
    /// Runs the same validation and procedure call as btSearch_Click but, instead of the grid,
    /// renders HTML tables grouped by page name and operation. The markup is kept in
    /// ViewState["NewFormateData"] and NewFormat is set, so the export saves that markup.
    /// </summary>
    protected void btNewSearch_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string ReportCriteria = string.Empty;
        string query = string.Empty;
        lblErrorMsg.Text = "";
        lbl_newFormat.Text = "";
        try
        {
            ViewState["NewFormat"] = null;
            if ((txtFromDate.Text.Trim() == "") && (txtToDate.Text.Trim() == ""))
            {
                lblErrorMsg.Text = "Please select From and ToDate.";
                return;
            }
            DateTime date1 = DateTime.Parse(txtFromDate.Text.Trim());
            DateTime date2 = DateTime.Parse(txtToDate.Text.Trim());
            double days1 = (date2 - date1).Days;
            if (days1 > 30)        //  Restrited to 30 days  on 22-Aug-15
            {
                lblErrorMsg.Text = "The difference between the From and ToDate is not more than 30 days";
                return;
            }
            if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
            {
                ReportCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                strFromDate = txtFromDate.Text;
                strToDate = txtToDate.Text;
                if (ddlSalesman.SelectedIndex > 0)
                {
                    ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text; ;
                    UserId = ddlSalesman.SelectedItem.Value;
                }
                else
                {
                    ReportCriteria = ReportCriteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text; ;
                    UserId = string.Empty;
                }
                if (ddlActivity.SelectedIndex > 0)
                {
                    strActivity = ddlActivity.SelectedItem.Text;
                    ReportCriteria = ReportCriteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                }
                if (ddlActivityVia.SelectedIndex > 0)
                {
                    strActivityVia = ddlActivityVia.SelectedItem.Value;
                    ReportCriteria = ReportCriteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                }

                ViewState["ReportCriteria"] = ReportCriteria;
                OdbcDataAdapter odbcDataAdap = new OdbcDataAdapter();
                odbcConn.Open();
                dsResult = new DataSet();

                // This quoted argument list is built only for the log line; the procedure receives
                // the bound parameters added below.
                string strprcnAuditLag = "'" + (string)Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "','" + UserId + "','" + strActivity + "','" + strActivityVia + "','','0'";
                exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Procedure call prSelsalixAuditLogReport " + strprcnAuditLag);

                string PrmNames = "@LoginUserId=?,@FromDate=?,@ToDate=?,@UserId=?,@Activity=?,@ActivityVia=?,@PageName= ?,@IncludeChildren= ?";
                string cmdText = "EXEC prSelsalixAuditLogReport  " + PrmNames;
                OdbcCommand cmdExec = new OdbcCommand();
                cmdExec.CommandText = cmdText;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@LoginUserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@FromDate", System.Data.Odbc.OdbcType.VarChar)).Value = txtFromDate.Text;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@ToDate", System.Data.Odbc.OdbcType.VarChar)).Value = txtToDate.Text;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@UserId", System.Data.Odbc.OdbcType.VarChar)).Value = UserId;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@Activity", System.Data.Odbc.OdbcType.VarChar)).Value = strActivity;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@ActivityVia", System.Data.Odbc.OdbcType.VarChar)).Value = strActivityVia;
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@PageName", System.Data.Odbc.OdbcType.VarChar)).Value = "";
                cmdExec.Parameters.Add(new System.Data.Odbc.OdbcParameter("@IncludeChildren", System.Data.Odbc.OdbcType.VarChar)).Value = 0;

                odbcDataAdap = new OdbcDataAdapter(cmdExec);
                odbcDataAdap.SelectCommand.Connection = odbcConn;
                odbcDataAdap.SelectCommand.CommandTimeout = 0;
                odbcDataAdap.Fill(dsResult);
                ViewState["SelsalixAuditLog"] = dsResult;
                btnExcel.Enabled = true;

                #region Code For NewFormat
                // A "Message" column in the first table is taken as the procedure's no-data reply
                // and shown as "No Record Found".
                if (dsResult.Tables.Count > 0)
                {
                    if (!dsResult.Tables[0].Columns.Contains("Message"))
                    {

                        // ToTable(true, …) gives the distinct Operation and PageName values, which
                        // drive one table for each page and operation pair that has rows.
                        DataView viewOp = new DataView(dsResult.Tables[0]);
                        DataTable tblOperation = viewOp.ToTable(true, new string[] { "Operation" });
                        DataTable tblPageName = viewOp.ToTable(true, new string[] { "PageName" });
                        StringWriter strwritertax = new StringWriter();
                        HtmlTextWriter htmltextwritertax = new HtmlTextWriter(strwritertax);

                        #region Table Creation
                        System.Text.StringBuilder strBld = null;
                        strBld = new System.Text.StringBuilder();


                        if (tblPageName.Rows.Count > 0)
                        {
                            for (int j = 0; j < tblPageName.Rows.Count; j++)
                            {
                                // Reset for each page, so only the first table under a page name
                                // carries the visible page header.
                                bool isPageHeader = true;
                                for (int i = 0; i <= tblOperation.Rows.Count - 1; i++)
                                {
                                    // Single quotes are doubled so values with apostrophes still
                                    // parse in the filter expression; Don't becomes 'Don''t'.
                                    viewOp.RowFilter = "Operation='" + tblOperation.Rows[i]["Operation"].ToString().Replace("'", "''") + "' And PageName ='" + tblPageName.Rows[j]["PageName"].ToString().Replace("'", "''") + "'";
                                    DataTable dt = viewOp.ToTable();
                                    if (dt.Rows.Count > 0)
                                    {
                                        strBld.Append("<table id='tblNewAudit_" + j + "" + i + "' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                                        // The first table for a page gets a page-name row; later
                                        // tables for the same page get a hidden spacer row
                                        // instead.
                                        if (isPageHeader)
                                        {
                                            strBld.Append("<tr style='background-color: #F7F9FB;'>" + "<td width='50%'>" + HttpUtility.HtmlEncode(tblPageName.Rows[j]["PageName"].ToString()) + " " + "</td></tr>");
                                        }
                                        else
                                        {
                                            strBld.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>" + "<td Style='visibility:hidden'>" + " " + "</td></tr>");
                                        }
                                        strBld.Append("<tr>" + "<td></td >" + "<td> " + HttpUtility.HtmlEncode(tblOperation.Rows[i]["Operation"].ToString()) + " " + "</td >" + "</tr>");
                                        // The fixed header labels line up with the columns read
                                        // below: Executive, Date, Time, IPAddress, MasterId,
                                        // MasterName, OldValue, NewValue and OperationVia. Each of
                                        // these must exist in the result.
                                        strBld.Append("<th>" + " Name " + "</th>" + "<th>" + " Date " + "</th>" + "<th>" + " Time " + "</th>"
                                        + "<th>" + " IP Address " + "</th>" + "<th>" + " Master Id " + "</th>"
                                        + "<th>" + " Master Name " + "</th>" + "<th>" + " Old Value " + "</th>"
                                        + "<th>" + " New Value " + "</th>" + "<th>" + " Operation Via " + "</th>");
                                        for (int k = 0; k <= dt.Rows.Count - 1; k++)
                                        {
                                            // Values are HTML-encoded so characters such as < and
                                            // & in logged data show as text and do not break the
                                            // table markup. Convert.ToString turns DBNull into an
                                            // empty string.
                                            strBld.Append("<tr>" + "<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["Executive"])) + " " + "</td >");
                                            strBld.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["Date"])) + " " + "</td>");
                                            strBld.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["Time"])) + " " + "</td>");
                                            strBld.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["IPAddress"])) + " " + "</td>");
                                            strBld.Append("<td width='20%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["MasterId"])) + " " + "</td>");
                                            strBld.Append("<td width='20%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["MasterName"])) + " " + "</td>");
                                            strBld.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["OldValue"])) + " " + "</td>");
                                            strBld.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["NewValue"])) + " " + "</td>");
                                            strBld.Append("<td width='20%'> " + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[k]["OperationVia"])) + " " + "</td>" + "</tr>");
                                        }
                                        strBld.Append("</table>");
                                        // The whole builder is stored after every table, so once
                                        // the loops end the label and ViewState hold all the
                                        // tables.
                                        lbl_newFormat.Text = strBld.ToString();
                                        ViewState["NewFormateData"] = strBld.ToString();
                                        isPageHeader = false;
                                    }
                                }

                            }
                        }
                        #endregion
                    }
                    else
                    {
                        lblErrorMsg.Text = "No Record Found";
                        lbl_newFormat.Text = "";

                    }

                }
                // Set even when no record was found, so the HTML div replaces the grid and an xls
                // export saves whatever markup is stored.
                ViewState["NewFormat"] = true;
                Div_NewFormat.Visible = true;
                Div_dgReport.Visible = false;
                exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Data Bind Completed.");
                #endregion Code For NewFormat
            }
            else
            {
                lblErrorMsg.Text = "From Date Must be less than To Date.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Lays out one sheet from the first table only. Rows 1–6 hold the heading lines, merged across
    /// the data width; row 7 holds the column names; data starts at row 8. Values are collected
    /// into arrays and written with one range assignment. The finally block saves the workbook to
    /// strFilePath and shuts Excel down.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC,
string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double number;
        int rowNumber = 0;
        int colNumber = 0;
        int headerColNumber = 0;
        int dataRow = 0;
        bool dotExists = false;
        string cellValue = string.Empty;
        //Table[0] is always Table
        DataTable dt = ds.Tables[0];
        Application exApp = null;
        Microsoft.Office.Interop.Excel.Workbook exBook = null;
        Microsoft.Office.Interop.Excel.Worksheet sheet = null;
        Object oMissing = System.Reflection.Missing.Value;
        // Starts an Excel instance through COM for each call; the finally block quits it and
        // releases the objects.
        exApp = new ApplicationClass();
        exApp.SheetsInNewWorkbook = 1;
        exBook = exApp.Workbooks.Add(oMissing);
        sheet = (Worksheet)exBook.Worksheets[1];
        try
        {
            // Six heading lines in order: company name, report title, criteria, generation time,
            // Control and WC. Their count matches rows 1–6 coloured below.
            string[] strHeading = new string[] { CName, ReportTitle, Criteria, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC };
            #region Write Heading
            string[,] paramValues = new string[strHeading.Length + 1, 1];
            // One row longer than the data. With 3 data rows the array has 4 rows, which fits the
            // 4-row target range 8–11 written at the end; the extra row stays empty.
            object[,] cellValues = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] columnValues = new string[1, dt.Columns.Count];
            int Row = 0;
            int Col = 0;
            for (int Head = 0; Head < strHeading.Length; Head++)
            {
                string HeadContent = strHeading[Head];
                paramValues[Row, Col] = HeadContent;
                Row++;
                // Row is incremented before use because sheet rows start at 1, and each heading is
                // merged across columns 1 to the table's column count.
                sheet.get_Range("A" + Row, sheet.get_Range(sheet.Cells[Row, 1],
                                        sheet.Cells[Row, dt.Columns.Count])).Merge(true);
                sheet.get_Range("A" + Row, sheet.get_Range(sheet.Cells[Row, 1],
                                        sheet.Cells[Row, dt.Columns.Count])).Value2 = HeadContent;
            }
            //Excel row and column index starts from 1
            sheet.get_Range("A1", sheet.get_Range(sheet.Cells[1, 1], sheet.Cells[6, dt.Columns.Count])).Font.Color =
                                                System.Drawing.ColorTranslator.ToOle(Color.Chocolate);

            #endregion
            #region Write Values
            DateTime dtValue;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dRow in dt.Rows)
                {
                    headerColNumber = 0;
                    colNumber = 0;
                    dataRow++;
                    string DateValue = string.Empty;
                    foreach (DataColumn dtColumn in dt.Columns)
                    {
                        DateValue = string.Empty;
                        // Column names are captured only while the first data row is processed, so
                        // a table with no rows leaves the header array empty.
                        if (dataRow == 1)
                        {
                            columnValues[0, headerColNumber] = dt.Columns[headerColNumber].ColumnName;
                            headerColNumber++;
                        }
                        if (!string.IsNullOrEmpty(dRow[dtColumn].ToString()))
                        {
                            cellValue = dRow[dtColumn].ToString();
                        }
                        else
                        {
                            cellValue = string.Empty;
                        }
                        // Numeric text is stored as numbers. "3.14159" becomes the decimal 3.142.
                        // "-2.5" or "1e3" fail the digits-and-dot test and are stored as doubles,
                        // giving -2.5 and 1000. "007" has no dot and becomes 7.
                        if (!string.IsNullOrEmpty(cellValue) && double.TryParse(cellValue, out number))
                        {
                            dotExists = cellValue.ToCharArray().All(ch => Char.IsDigit(ch) || ch == '.');
                            if (dotExists && cellValue.Contains("."))
                            {
                                //Export Condition for - 0017961:8102 - Initial Products Reports not Exporting in Excel** started
                                cellValues[rowNumber, colNumber] = Math.Round(Convert.ToDecimal(cellValue), 3);
                                //Export Condition for - 0017961:8102 - Initial Products Reports not Exporting in Excel** ended
                            }
                            else
                            {
                                cellValues[rowNumber, colNumber] = Convert.ToDouble(cellValue);
                            }
                        }
                        else if (!string.IsNullOrEmpty(cellValue) && DateTime.TryParse(cellValue, out dtValue) && !string.IsNullOrEmpty(strDateFormatType))
                        {
                            DateValue = dtValue.ToString(strDateFormatType);
                            cellValues[rowNumber, colNumber] = DateValue.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(cellValue))
                        {
                            cellValues[rowNumber, colNumber] = cellValue.ToString().Trim();
                        }
                        else
                        {
                            cellValues[rowNumber, colNumber] = "";
                        }

                        colNumber++;
                    }//foreach (DataColumn dtColumn in dt.Columns)
                    rowNumber++;
                }//foreach (DataRow dRow in dt.Rows)          

            }
            if (isColumnHeader)
            {
                sheet.get_Range(sheet.Cells[7, 1], sheet.Cells[7, dt.Columns.Count]).Value2 = columnValues;
                sheet.get_Range(sheet.Cells[7, 1], sheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                sheet.get_Range(sheet.Cells[7, 1], sheet.Cells[7, dt.Columns.Count]).Interior.Color =
                                                System.Drawing.ColorTranslator.ToOle(Color.LightCyan);
            }
            // The text format "@" is applied from row 1 to the last data row before the values are
            // written.
            sheet.get_Range(sheet.Cells[1, 1], sheet.Cells[dt.Rows.Count + 8,
                                        dt.Columns.Count]).NumberFormat = "@";
            //write the array to the end of cells of data previously written
            sheet.get_Range(sheet.Cells[8, 1], sheet.Cells[dt.Rows.Count + 8,
                                    dt.Columns.Count]).Value2 = cellValues;
            #endregion
            exp.WriteToLog("SelsalixAuditLog.aspx:GenerateExcelUsingExcelObject()", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            // rowNumber and colNumber are zero-based array positions, logged with the value being
            // converted when the failure happened.
            exp.WriteToLog("SelsalixAuditLog.aspx:GenerateExcelUsingExcelObject()", "Error at row number=" + rowNumber + " and column Number=" + colNumber + " and value =" + cellValue);
            exp.WriteToLog("SelsalixAuditLog.aspx:GenerateExcelUsingExcelObject() - Error Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // SaveChanges is true with strFilePath, so the workbook is saved to that path even
            // when the try block failed partway.
            exBook.Close(true, strFilePath, Type.Missing);
            exApp.Workbooks.Close();
            exApp.Quit();
            // Each COM object is released through releaseObject, which also forces a garbage
            // collection after every release.
            releaseObject(exApp);
            releaseObject(exBook);
            releaseObject(sheet);
        }
    }
    /// <summary>
    /// Marshal.ReleaseComObject decrements the runtime wrapper's reference count on the Excel
    /// object; a failure is only logged, and GC.Collect runs either way.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx:releaseObject() - Excel object not released", ex.ToString());
        }
        finally
        {
            GC.Collect();
        }
    }
}
