/*
 * Builds a per-user dashboard page: each request checks the login in session, reads several rows
 * from the settings table, adds one accordion pane per dashboard favourite of the user, and
 * records each pane's file and control in a session dictionary. On the first (non-postback)
 * request it fills the first pane and may run a recent or favourite report named in the query
 * string through TestMailImport, turning the result into markup with Export. CreateDynamicButton
 * then adds coloured tile buttons whose click runs a report, opens a menu URL or redirects.
 * Handlers pass data through session keys such as "ds", "rptTitle" and "dashboardReport", and
 * through the shared tables dt1 and dt2, which they clear after use.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using AjaxControlToolkit;
using CLImport;
using System.Collections.Generic;
using Image = System.Web.UI.WebControls.Image;

/// <summary>
/// ASP.NET creates a new instance for each request, so every instance field below starts from its
/// initializer on every request and postback; only static fields and session values carry data
/// between requests.
/// </summary>
public class DashBoard_NewDesign : System.Web.UI.Page
{
    /// <summary>
    /// Rows of company-dashboard tiles; CreateDynamicButton clears it before filling, so calling
    /// that method twice in one request does not duplicate tiles.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Shared by the recent-report, favourite-report and tile-click lookups; SqlDataAdapter.Fill
    /// appends rows, and the readers take Rows[0], so the click handlers clear it after use.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Child menu rows found by the tile click handlers; its row count decides between running a
    /// report, opening a URL and redirecting.
    /// </summary>
    DataTable dt2 = new DataTable();
    DataSet ds = new DataSet();
    /// <summary>
    /// Report id copied from Session["dashboardReport"] when btnGenerate_Click reruns a report.
    /// </summary>
    string dashboard = "";
    string UserId="";
    GenClass objGen = new GenClass();
    Report Move = new Report();
    Export exp = new Export();
    /// <summary>
    /// Comma-separated tile size from the DefaultTileSize setting; strSize[0] is used as the height
    /// and strSize[1] as the width, so "80,150" gives tiles 80 px high and 150 px wide.
    /// </summary>
    string defaultTileSize = "";
    /// <summary>
    /// Static, so one value is shared by every request and user in the application domain.
    /// </summary>
    private static string prevPage = String.Empty;
    TestMailImport clImport = new TestMailImport();
    private string strRecentId = "";
    private string strFavoriteId = "";
    private string strAreaId="";
    private string strLoginId = "";
    /// <summary>
    /// Holds the text of a count query, "1" when the ApplyPasswordPolicy row has the name 'true';
    /// any other count leaves the master page's edit button disabled.
    /// </summary>
    string isApplyPasswordPolicyOn = "0";
    private string[] strSize;
    /// <summary>
    /// Day count cut out of the report criteria for selections 4 and 7 and passed to processData;
    /// it stays "" for every other selection.
    /// </summary>
    string nDays = "";
    /// <summary>
    /// Code 0 to 8 chosen from the first token found in the criteria text; passed to processData or
    /// processDataRecent to pick the date handling.
    /// </summary>
    private int selection = 0;
    /// <summary>
    /// SendMailAs value of the favourite: "2" skips processing, "0" shows the report inline, and
    /// any other value goes through btnExportToExcel_Click.
    /// </summary>
    string strShowDashbordAs = string.Empty;
    /// <summary>
    /// Label texts from getLabelName; each use drops the last two characters, so both must be at
    /// least two characters long or Substring throws.
    /// </summary>
    private string lblParty;
    private string lblItem;
    /// <summary>
    /// Parsed from the CRITERIAENGINE setting; when true a favourite report is sent to
    /// AdvancedOptions.aspx instead of being processed here.
    /// </summary>
    private bool IsCriteriaEngine = false;
    /// <summary>
    /// Two connections because Page_Load keeps a data reader open on con1 while it runs more
    /// settings queries on conn inside the reading loop; without MARS a SqlConnection cannot run a
    /// second command while a reader is open on it.
    /// </summary>
    private SqlConnection conn, con1;

    /// <summary>
    /// Bound by ID to the controls declared in the page markup; the names must match the markup
    /// IDs.
    /// </summary>
    protected Label Label3;
    protected Panel panelButton;
    protected HtmlGenericControl inner1;
    protected Panel UserReg;
    protected AccordionPane AccordionPane1;
    protected Accordion UserAccordion;
    protected Label lblPanelHeader;
    protected Label lblFromDate;
    protected TextBox txtFromDate;
    protected CalendarExtender CalendarExtender3;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected CalendarExtender CalendarExtender4;
    protected Button btnGenerate;
    protected Button btnExportToExcel;
    protected Label lblDashBoard2;
    protected Panel panelDashboard2;
    protected HtmlGenericControl ifurl2;  // HtmlIframe in ASP.NET 4.5; Mono's System.Web has no such type and parses <iframe runat="server"> as this
    protected HtmlGenericControl divPanelDashboard2;
    protected AccordionPane AccordionPane3;
    protected Accordion UserAccordion1;
    protected Button hiddenTargetControlForModalPopup;
    protected ModalPopupExtender programmaticModalPopup;
    protected Label Label5;
    protected Panel programmaticPopup;
    protected LinkButton lnkBtnUnknownParty;
    protected LinkButton lnkBtnUnknownItem;

    /// <summary>
    /// Runs on postbacks too, because the accordion panes and tile buttons are created in code and
    /// must exist again before ASP.NET raises their events or FindControl can locate them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Clears the cached menu state and marks the dashboard as the current page for the rest of
        // the session.
        Session["MasterMenu"]  =null;
        Session["MenuHierarchy"] = null;
        Session["CurrentPage"] = "dashboard";

        // With no LoginId the user goes to the login page; the return keeps the rest of the method
        // from running on that request.
        if (Session["LoginId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        else
        {
            UserId = Session["LoginId"].ToString();            
            strAreaId = (string)Session["UserAreaID"];
            strLoginId = (string)Session["LoginId"];
            // Unboxing cast: Session["LoginType"] must hold a boxed int, otherwise the cast
            // throws.
            int LoginType = (int)Session["LoginType"];
            con1 = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            conn.Open();
            // ExecuteScalar returns null when no settings row matches, so every settings lookup
            // here needs its row to exist or ToString throws.
            SqlCommand cmd = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            defaultTileSize = cmd.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');

             lblParty = objGen.getLabelName("PARTY");
            lblItem= objGen.getLabelName("ITEM");
            // Link texts drop the last two characters of each label; for an eight-character label
            // the first six are kept.
            lnkBtnUnknownParty.Text = "Unknown " + lblParty.Substring(0, lblParty.Length - 2) + " Exists";
            lnkBtnUnknownItem.Text = "Unknown " + lblItem.Substring(0, lblItem.Length - 2) + " Exists";
            
            cmd = new SqlCommand("select name from settings where id='CRITERIAENGINE'", conn);
            // bool.Parse accepts only "True" or "False" in any letter case; any other setting text
            // throws FormatException.
            IsCriteriaEngine = bool.Parse(cmd.ExecuteScalar().ToString());
            
            SqlCommand SqlCmdRP = new SqlCommand("select name from settings where id='REPORTPATH'", conn);
            // Prefix for the dashboard HTML file names built for table panes below.
            string reportPath = SqlCmdRP.ExecuteScalar().ToString();

            // Only login types 0 and 1 see the unknown-party and unknown-item bar; every other
            // type gets the closebar script.
            if (LoginType == 1 || LoginType == 0)
            {
                SqlCommand SqlCmdunkparty = new SqlCommand("select name from settings where id='UNKPARTYEXISTS'", conn);
                // A timeout of 0 makes the command wait without limit.
                SqlCmdunkparty.CommandTimeout = 0;
                string unkPartyExists = SqlCmdunkparty.ExecuteScalar().ToString();
                // A setting of "0" hides the matching link; any other value leaves it visible.
                if (unkPartyExists == "0")
                {
                    lnkBtnUnknownParty.Visible = false;
                }

                SqlCmdunkparty = new SqlCommand("select name from settings where id='UNKITEMEXISTS'", conn);
                SqlCmdunkparty.CommandTimeout = 0;
                string unkItemlExists = SqlCmdunkparty.ExecuteScalar().ToString();
                if (unkItemlExists == "0")
                {
                    lnkBtnUnknownItem.Visible = false;
                }

                // Both calls use the key "ScriptReg", and exactly one of them runs, so the page
                // gets either closebar or showUnknownbar.
                if (unkPartyExists == "0" && unkItemlExists == "0")
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptReg", "closebar();", true); 
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptReg", "showUnknownbar();", true); 
                }
            }
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptReg", "closebar();", true); 
            }
            // Query-string ids stay "" when absent; the later branches run only when they are
            // non-empty.
            if (Request.QueryString["RecentId"] != null)
            {
                strRecentId = Request.QueryString["RecentId"].ToString();
            }

            if (Request.QueryString["FavoriteId"] != null)
            {
                strFavoriteId = Request.QueryString["FavoriteId"].ToString();
            }

            string CustID = "";
            if (Request.QueryString["CustID"] != null)
            {
                CustID = Request.QueryString["CustID"].ToString();
            }

            string pageToLoad="";
            // A customer id other than "0" or "" loads the customer history page on the client
            // through go(); UrlEncode keeps the id inside the URL and JavaScriptStringEncode keeps
            // it inside the quoted script string.
            if (CustID != "0" && CustID != "")
            {
                pageToLoad = "CustomerHistory.aspx?CustID=" + HttpUtility.UrlEncode(CustID);
                panelDashboard2.Visible = false;
                UserAccordion1.SelectedIndex = 0;
                // ScriptManager keeps only the first script registered under a given type and key
                // in a request, and the tile handlers use the same "ScriptRegistration" key.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(pageToLoad) + "');", true);
            }

            string strNotificationString = lblDashBoard2.Text;

            // Resets the report panel so it stays hidden unless a branch below renders a report
            // into it.
            lblDashBoard2.Text = "";
            panelDashboard2.Visible = false;
            lblPanelHeader.Text = "";
            // Counts the favourites from 1; the pane ids, control ids and dictionary keys all use
            // this number, and UserAccordion1_ItemCommand looks entries up by the accordion's
            // SelectedIndex, skipping index 0.
            int i = 0;
            con1.Open();
            // Dashboard favourites of the user in display order; the query at the SqlCmdDefaultF
            // step picks its top 1 with the same order, so it names the same report as pane 1.
            string strSql = "select ID, controlid, reporttitle, criteria, favouritereportusers.userid as userid,favouritereportusers.graphtype from favouritereport, favouritereportusers where favouritereport.id=favouritereportusers.favouriteid and favouritereportusers.isdashboard = 1 and favouritereportusers.userid=@UserId order by displayorder";
            SqlCommand cmdFav = new SqlCommand(strSql, con1);
            cmdFav.Parameters.AddWithValue("@UserId", UserId);
            SqlDataReader dtrFavReport = cmdFav.ExecuteReader();
            Dictionary<string, string> dicDashboardFile = new Dictionary<string, string>();
            while (dtrFavReport.Read())
            {
                i = i + 1;
                // A graph type of "TABLE" (any case) gets a label for HTML content; every other
                // type gets an image.
                if (String.Equals(dtrFavReport["graphtype"].ToString().ToUpper(), "TABLE") == true)
                {
                    AccordionPane MyPane = new AccordionPane();

                    LinkButton lnkbtnPane = new LinkButton();
                    lnkbtnPane.Text = dtrFavReport["reporttitle"].ToString();
                    MyPane.HeaderContainer.Controls.Add(lnkbtnPane);
                    lnkbtnPane.Attributes.Add("runat", "server");
                    lnkbtnPane.Attributes.Add("OnClick", "LinkButton1_Click");

                    Label lbl = new Label();
                    lbl.Attributes.Add("runat", "server");
                    // Label ids run reporttitle1, reporttitle2, ...; the first-load code looks up
                    // reporttitle1, so the first favourite must keep i = 1.
                    lbl.ID = "reporttitle" + i.ToString() + "";

                    string Filename = "";
                    // Path is reportPath followed by user id, favourite id and a fixed suffix;
                    // user "u1" with favourite 7 gives reportPath + "u1_7_DASHBOARDHTML.html".
                    Filename = reportPath + UserId + "_" + dtrFavReport["ID"].ToString() + "_DASHBOARDHTML.html";
                    Session["FilePath"] = reportPath;
                    // Entry format is "title|path|controlId|TABLE"; UserAccordion1_ItemCommand
                    // splits on '|' and reads fields 1 to 3 by position, so a title containing '|'
                    // would shift them.
                    dicDashboardFile.Add(i.ToString(), dtrFavReport["reporttitle"].ToString() + "|" + Filename + "|reporttitle"+i.ToString() + "|TABLE");

                    Panel pan = new Panel();
                    // Every pane body has a fixed 380 by 500 pixel panel.
                    pan.Height = Unit.Pixel(380);
                    pan.Width = Unit.Pixel(500);

                    pan.Controls.Add(lbl);

                    // Pane ids acc1, acc2, ... are rebuilt the same way on each request, which
                    // keeps view state and events matched to the same panes.
                    MyPane.ID = "acc" + i.ToString() + "";

                    MyPane.ContentContainer.Controls.Add(pan);
                    UserAccordion1.Panes.Add(MyPane);
                }
                else
                {
                    AccordionPane MyPane = new AccordionPane();

                    LinkButton lnkbtnPane = new LinkButton();
                    lnkbtnPane.Text = dtrFavReport["reporttitle"].ToString();
                    MyPane.HeaderContainer.Controls.Add(lnkbtnPane);
                    lnkbtnPane.Attributes.Add("runat", "server");
                    lnkbtnPane.Attributes.Add("OnClick", "LinkButton1_Click");

                    Image img = new Image();
                    img.Attributes.Add("runat", "server");
                    img.ID = "imgTitle" + i.ToString() + "";

                    // Runs on conn because con1 is still busy with the open favourites reader.
                    cmd = new SqlCommand("select name from settings where id='DASHBOARDPATH'", conn);
                    string graphPath = cmd.ExecuteScalar().ToString();
                    // Graph panes use an image file named user id, underscore, favourite id and
                    // ".gif", shown from the ~/DashBoard folder.
                    string strNewPhoto = UserId + "_" + dtrFavReport["ID"].ToString() + ".gif";

                    // GRAPH entries store only the file name; UserAccordion1_ItemCommand adds the
                    // ~/DashBoard/ prefix when it shows the image.
                    dicDashboardFile.Add(i.ToString(), dtrFavReport["reporttitle"].ToString() + "|" + strNewPhoto + "|imgTitle" + i.ToString() + "|GRAPH");

                    Panel pan = new Panel();
                    pan.Height = Unit.Pixel(380);
                    pan.Width = Unit.Pixel(500);

                    pan.Controls.Add(img);

                    MyPane.ID = "acc" + i.ToString() + "";

                    MyPane.ContentContainer.Controls.Add(pan);
                    UserAccordion1.Panes.Add(MyPane);
                }
            }
            
            // Only the first request sets the edit button, fills the first pane and runs the
            // report named in the query string; postbacks rely on view state and the handlers.
            if (!(IsPostBack))
            {
                object result;
                // The count is 1 only when one matching row exists; a count of 0 or of 2 or more
                // takes the branch that disables editing.
                result = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "select count(1) from settings where id='ApplyPasswordPolicy' and name='true'");
                isApplyPasswordPolicyOn = result.ToString();
                if (isApplyPasswordPolicyOn == "1")
                {
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "ApplyPasswordPolicy is true");
                    // The master page must contain a Button with id btnEdit; otherwise FindControl
                    // returns null and setting Enabled throws.
                    Button hbtnEdit = (Button)Master.FindControl("btnEdit") as Button;
                    hbtnEdit.Enabled = true;
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "btnEdit.Enabled = true;");
                }
                else
                {
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "ApplyPasswordPolicy is false");
                    Button hbtnEdit = (Button)Master.FindControl("btnEdit") as Button;
                    hbtnEdit.Enabled = false;
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "btnEdit.Enabled = false;");
                }
                
                int panelHeight = 1;


                // Shrinks the panel by 2 px per favourite: five favourites give 392 - 10 = 382 px;
                // this height is applied only when a first favourite file is found, otherwise the
                // 392px below stays.
                panelHeight = 392-(i*2);
                divPanelDashboard2.Style.Add("height", "392px");

                // Returns "fileName|graphType" for the user's first dashboard favourite, the same
                // file name pattern the loop built for pane 1.
                SqlCommand SqlCmdDefaultF = new SqlCommand("select case when a.GraphType='Table' then userid+'_'+id+'_DASHBOARDHTML.html|'+graphtype else userid+'_'+id+'.gif|'+GraphType end from (select top 1 ID, controlid, reporttitle, criteria, favouritereportusers.userid as userid,favouritereportusers.graphtype from favouritereport, favouritereportusers where favouritereport.id=favouritereportusers.favouriteid and favouritereportusers.isdashboard = 1 and favouritereportusers.userid=@UserId order by displayorder) as a", conn);
                SqlCmdDefaultF.Parameters.AddWithValue("@UserId", UserId);

                object result1;
                result1 = SqlCmdDefaultF.ExecuteScalar();
                string result2 = "";
                // With no dashboard favourite the scalar is null and result2 stays ""; splitting
                // "" gives a one-element array, so the length check below skips the pane fill.
                if (result1 != null)
                {
                    result2 = SqlCmdDefaultF.ExecuteScalar().ToString();
                }
                string[] strFile = result2.Split('|');
                if (strFile.Length > 1)
                {
                    // Table favourites read the stored HTML file as bytes and decode it as UTF-8
                    // into the label reporttitle1 of pane 1; a missing file leaves the label
                    // empty.
                    if (String.Equals(strFile[1].ToString().ToUpper(), "TABLE") == true)
                    {
                        WebClient req = new WebClient();
                        string filePath = reportPath + "\\" + strFile[0];
                        Session["FilePath"] = filePath;
                        if (File.Exists(filePath))
                        {
                            Byte[] b = req.DownloadData(filePath);
                            UTF8Encoding objUTF8Enc = new UTF8Encoding();

                            Label l = new Label();
                            l = (Label)UserAccordion1.FindControl("reporttitle1");
                            l.Text = objUTF8Enc.GetString(b);
                        }
                    }
                    else
                    {
                        // Graph favourites point image imgTitle1 at the gif under ~/DashBoard and
                        // make it visible.
                        string strNewPhototemp = strFile[0];
                        Session["FilePath"] = strNewPhototemp;
                        Image img = new Image();
                        img = (Image)UserAccordion1.FindControl("imgTitle1");
                        img.ImageUrl = "~//DashBoard//" + strNewPhototemp + "";
                        img.Visible = true;
                    }
                    divPanelDashboard2.Style.Add("height", panelHeight.ToString() + "px");
                }

                // Opens the first favourite pane by default; any branch below that renders a
                // report switches to pane 0 instead.
                UserAccordion1.SelectedIndex = 1;

                // Recent report named by the RecentId query value, limited to rows the logged-in
                // user owns.
                if (strRecentId != "")
                {
                    // ProcedureNameFinal adds "_" and the id to the procedure name only when
                    // ControlId is '0.000'; that value is what the redirect below passes on.
                    SqlCommand cmdrecent = new SqlCommand("select id, Criteria, ControlId, ProcedureName," +
                     " Parameter, ReportTitle,case when ControlId='0.000' then ProcedureName+'_'+cast(id as varchar) else ProcedureName end as ProcedureNameFinal from RecentReport where UserId=@UserId and Id = @RecentId", conn);
                    cmdrecent.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    cmdrecent.Parameters.AddWithValue("@RecentId", strRecentId);
                    cmdrecent.CommandTimeout = 30;
                    SqlDataAdapter da1 = new SqlDataAdapter();
                    da1.SelectCommand = cmdrecent;
                    // Closes and reopens conn so the fill starts on a freshly opened connection
                    // whatever state earlier steps left.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    da1.Fill(dt1);
                    // An unknown or foreign RecentId returns no rows, and nothing further is done
                    // for it.
                    if (dt1.Rows.Count > 0)
                    {
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    // Reports with a real control id run here; ControlId "0.000" sends the user to
                    // AdvancedOptions.aspx with the procedure name instead.
                    if (dt1.Rows[0]["ControlId"].ToString() != "0.000")
                    {
                        string strCriteria = dt1.Rows[0]["Criteria"].ToString();
                        // Tokens are tested in this order and the first match wins, so criteria
                        // containing "{fryr}" and no "{frmn}" get selection 1; unlike the
                        // favourite branch, no day count is extracted here and nDays stays "".
                        if (strCriteria.Contains("{frmn}"))
                        {
                            // Monthly Format
                            selection = 0;
                        }
                        else if (strCriteria.Contains("{fryr}"))
                        {
                            // Yearly Format
                            selection = 1;
                        }
                        else if (strCriteria.Contains("{frpmn}"))
                        {
                            // Period Monthly Format
                            selection = 2;
                        }
                        else if (strCriteria.Contains("{frpyr}"))
                        {
                            // Period Yearly Format
                            selection = 3;
                        }
                        else if (strCriteria.Contains("{frndt}"))
                        {
                            // Ndays Format
                            selection = 4;
                        }
                        else if (strCriteria.Contains("{frwk}"))
                        {
                            // Weekly Format
                            selection = 5;
                        }
                        else if (strCriteria.Contains("{frpwk}"))
                        {
                            // Period Weekly Format
                            selection = 6;
                        }
                        else if (strCriteria.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                        }
                        else
                        {
                            // Normal
                            selection = 8;
                        }

                        // Runs the recent report with the date boxes as they stand on this first
                        // request.
                        clImport.processDataRecent("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, "", txtFromDate.Text, txtToDate.Text);
                        clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                        Session["ErrorPosition"] = "After ProcessData Call";
                        DataSet dsn = new DataSet();
                        // DataGrid2 is preferred; when it is null the single table DataGrid1 is
                        // wrapped in a DataSet so the export code always receives a DataSet.
                        if (clImport.DataGrid2 != null)
                        {
                            dsn =  clImport.DataGrid2;
                        }
                        else
                        {
                            DataTable dtn = clImport.DataGrid1;
                            dsn = objGen.DataTableToDataSet(dtn);
                        }
                        // Stored so btnExportToExcel_Click can export the same data and title on a
                        // later postback.
                        Session["ds"] = dsn;
                        Session["rptTitle"] = clImport.rptTitle;

                        lblPanelHeader.Text = clImport.rptTitle;
                        string strCompanyName = "", strLoginName = (string)Session["UserName"], strPeriod = "", strUserCriteria = "";

                        // Assign Column dictionary to my class property
                        exp.colGroup = clImport.colGrpTemp;

                        if (dsn != null)
                        {
                            string strFileName = "";
                            string filePath;
                            // File name is the user name, "_Dashboard_" and a timestamp in
                            // yyyyMMMddhhmmss form, which uses a 12-hour hour; an existing file of
                            // that name is deleted.
                            strFileName = strLoginName + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                            filePath = string.Empty;
                            filePath = Server.MapPath(strFileName);
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                            // The period text is added only when both date boxes have text.
                            if (txtFromDate.Text != "" && txtToDate.Text != "")
                                strPeriod = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;

                            // The markup returned by Export_Master_Excel is shown in
                            // lblDashBoard2, and pane 0 is opened to show it.
                            strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strCompanyName + " " + strPeriod, strUserCriteria, "", dsn, true,true);
                            lblDashBoard2.Text = strNotificationString;
                            panelDashboard2.Visible = true;
                            UserAccordion1.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // Redirect if Recent ControlId not exists
                        string strQuery = dt1.Rows[0]["ProcedureNameFinal"].ToString();
                        // Redirect with false does not end the response, so the rest of Page_Load,
                        // including CreateDynamicButton and the connection closing, still runs.
                        Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=" + strQuery + "", false);
                    }
                    }
                }

                // Favourite named by FavoriteId; MenuId is built as '05.' + id + '.00', with ids
                // under three digits padded to two, so id 7 matches '05.07.00' and id 123 matches
                // '05.123.00'.
                if (strFavoriteId != "")
                {
                    SqlCommand SqlCmd1 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and " +
                   " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                  " and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00'" +
                  " and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and " +
                  " CONTROLMASTER.Id = @FavoriteId and isnull(selected,0)!=1 ", conn);
                    SqlCmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    // Control ids carry a ".000" suffix, so FavoriteId "12" is looked up as
                    // "12.000".
                    SqlCmd1.Parameters.AddWithValue("@FavoriteId", strFavoriteId + ".000");
                    SqlCmd1.CommandTimeout = 30;
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = SqlCmd1;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    da.Fill(dt1);
                    // Rows[0] needs the favourite to exist and be visible to the user; an empty
                    // result throws here.
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();
                    strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();
                    // Saved in session because btnExportToExcel_Click reads this value back, both
                    // when called below and on later postbacks.
                    Session["strShowDashbordAs"] = strShowDashbordAs;
                    if (IsCriteriaEngine == false)
                    {
                        string strCriteria = dt1.Rows[0]["Url"].ToString();
                        if (strCriteria.Contains("{frmn}"))
                        {
                            // Monthly Format
                            selection = 0;
                        }
                        else if (strCriteria.Contains("{fryr}"))
                        {
                            // Yearly Format
                            selection = 1;
                        }
                        else if (strCriteria.Contains("{frpmn}"))
                        {
                            // Period Monthly Format
                            selection = 2;
                        }
                        else if (strCriteria.Contains("{frpyr}"))
                        {
                            // Period Yearly Format
                            selection = 3;
                        }
                        else if (strCriteria.Contains("{frndt"))
                        {
                            // Ndays Format
                            selection = 4;

                            // Reads the day count from 10 characters past the start of the first
                            // ">={" up to the first "}" in the text: with ">={" at index 20 and
                            // "}" at 33, characters 30 to 32 are taken; the first "}" must lie at
                            // least 10 characters past ">={" or Substring throws.
                            int FirstIndex = strCriteria.IndexOf(">={", 0, strCriteria.Length);
                            int SecondIndex = strCriteria.IndexOf("}", 0, strCriteria.Length);
                            nDays = strCriteria.Substring(FirstIndex + 10, SecondIndex - (FirstIndex + 10));
                        }
                        else if (strCriteria.Contains("{frwk}"))
                        {
                            // Weekly Format
                            selection = 5;
                        }
                        else if (strCriteria.Contains("{frpwk}"))
                        {
                            // Period Weekly Format
                            selection = 6;
                        }
                        else if (strCriteria.Contains("day(voucherdate)"))
                        {
                            selection = 7;

                            // Reads from just after the first ")<=" up to the first "ORDER"
                            // (case-sensitive); for "...)<=15 ORDER BY..." the result is "15 ",
                            // keeping the trailing space.
                            int FirstIndex = strCriteria.IndexOf(")<=", 0, strCriteria.Length);
                            int SecondIndex = strCriteria.IndexOf("ORDER", 0, strCriteria.Length);
                            nDays = strCriteria.Substring(FirstIndex + 3, SecondIndex - (FirstIndex + 3));
                        }
                        else
                        {
                            // Normal
                            selection = 8;
                        }

                        // A SendMailAs of "2" skips processing and only shows the report panel.
                        if (strShowDashbordAs != "2")
                        {
                            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
                            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                            Session["ErrorPosition"] = "After ProcessData Call";
                            DataSet dsn = new DataSet();
                            if (clImport.DataGrid2 != null)
                            {
                                dsn = clImport.DataGrid2;
                            }
                            else
                            {
                                DataTable dtn = clImport.DataGrid1;
                                dsn = objGen.DataTableToDataSet(dtn);
                            }
                            Session["ds"] = dsn;
                            Session["rptTitle"] = clImport.rptTitle;

                            lblPanelHeader.Text = clImport.rptTitle;
                            string strCompanyName = "", strLoginName = (string)Session["UserName"], strPeriod = "", strUserCriteria = "";

                            // Assign Column dictionary to my class property
                            exp.colGroup = clImport.colGrpTemp;

                            if (dsn != null)
                            {
                                // "0" shows the report inline; any other value writes the export
                                // file and opens it through btnExportToExcel_Click, which reads
                                // Session["ds"] and Session["strShowDashbordAs"], both set just
                                // above.
                                if (strShowDashbordAs == "0")
                                {
                                    string strFileName = "";
                                    string filePath;
                                    strFileName = strLoginName + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                                    filePath = string.Empty;
                                    filePath = Server.MapPath(strFileName);
                                    if (File.Exists(filePath))
                                    {
                                        File.Delete(filePath);
                                    }
                                    System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                                    System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                                    if (txtFromDate.Text != "" && txtToDate.Text != "")
                                        strPeriod = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;

                                    strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strCompanyName + " " + strPeriod, strUserCriteria, "", dsn, true,true);
                                    lblDashBoard2.Text = strNotificationString;
                                    panelDashboard2.Visible = true;
                                    UserAccordion1.SelectedIndex = 0;
                                }
                                else
                                {
                                    // btnExportToExcel_Click does not use its sender or event
                                    // arguments, so null is passed for both.
                                    btnExportToExcel_Click(null,null);
                                }
                            }
                        }
                        else
                        {
                            panelDashboard2.Visible = true;
                            UserAccordion1.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // With the criteria engine on, the favourite is not processed here and the
                        // user is sent to AdvancedOptions.aspx.
                        Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_", false);
                    }
                }
            }
            // Saved on every request, postbacks included, so UserAccordion1_ItemCommand, which
            // runs after Page_Load, always sees the entries of the panes just built.
            Session["DicDashboardFile"] = dicDashboardFile;
        }
        // Tiles are rebuilt on every request so their Click handlers exist before postback events
        // are raised.
        CreateDynamicButton();
        // Closing here frees the connections early; OnUnload closes them again for paths that skip
        // this code.
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        if (con1.State == ConnectionState.Open)
        {
            con1.Close();
        }

    }

    /// <summary>
    /// Runs after rendering, also when a redirect or handler skipped the closing in Page_Load; the
    /// null checks cover the login redirect, which returns before either connection is created, and
    /// SqlConnection.Close does nothing on a closed connection.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        if (conn != null)
        {
            conn.Close();
        }
        if (con1 != null)
        {
            con1.Close();
        }
    }
    
    /// <summary>
    /// Reads the company-dashboard tiles the user may access and adds one coloured button per row
    /// to panelButton, sizing the scroll area inner1 to fit; callers clear panelButton or rely on
    /// the clear below before calling it again.
    /// </summary>
    private void CreateDynamicButton()
    {
        dt.Rows.Clear();
        panelButton.Visible = false;
        string strSql = "";
        strSql = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and ";
        strSql += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
        // right(replicate('0',2)+id, 2) keeps the last two digits, so id 7 matches '05.07.00' and
        // id 123 matches '05.23.00'.
        strSql += "  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'  ";
        strSql += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and isnull(selected,0)!=1";

        // UNION drops duplicate rows, so a tile appears once however many times its row matches.
        strSql = strSql + " union select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and ";
        strSql += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
        strSql += "  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'  ";
        strSql += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and isnull(selected,0)!=1";

        SqlCommand SqlCmd1 = new SqlCommand(strSql, conn);
        SqlCmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        SqlCmd1.CommandTimeout = 30;
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = SqlCmd1;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        da.Fill(dt);
        // The method runs up to twice per request, so old tiles are removed before new ones are
        // added.
        panelButton.Controls.Clear();
        // Running width of the tile strip: each tile adds its width plus 20 px, so three tiles 150
        // px wide give 510 px.
        int numberInSecondList = 0;

        inner1.Style["width"] = numberInSecondList.ToString() + "px";
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string btnId = dt.Rows[i]["Id"].ToString();
            string strColor = dt.Rows[i]["TILE_COLOR"].ToString();
            string strMainMenuId = dt.Rows[i]["Main_Menu_Id"].ToString();
            // TILE_COLOR must hold three comma-separated integers from 0 to 255; fewer parts or
            // values out of range make the parse or Color.FromArgb throw.
            string[] color = strColor.Split(',');
            Button btnTemp = new Button();
            // The int converts to a pixel Unit; strSize must have at least two numeric parts.
            btnTemp.Height = int.Parse(strSize[0]);
            btnTemp.Width = int.Parse(strSize[1]);
            // Ids starting "MenuBtn-" mark tiles with a main menu id; DynamicButton_Click checks
            // for "Menu" in the id to pick its lookup.
            if (strMainMenuId == "0" || strMainMenuId == "")
            {
                btnTemp.ID = "Btn-" + btnId.ToString();
            }
            else
            {
                btnTemp.ID = "MenuBtn-" + btnId.ToString();
            }

            btnTemp.Text = dt.Rows[i]["Alias"].ToString();
            btnTemp.CssClass = "TileButton";
            btnTemp.BackColor = System.Drawing.Color.FromArgb(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));
            btnTemp.ToolTip = dt.Rows[i]["Name"].ToString();


            btnTemp.Attributes.Add("onMouseOver", "this.className='hooverTileButton'");
            btnTemp.Attributes.Add("onMouseOut", "this.className='staticTileButton'");
            btnTemp.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");
            // The Click handler is attached again on every rebuild because the buttons are new
            // objects on each request.
            btnTemp.Click += new EventHandler(DynamicButton_Click);
            btnTemp.Attributes.Add("onclick", "showPopup()");
            // Each tile is wrapped in a div with class panelRecent for layout.
            panelButton.Controls.Add(new LiteralControl("<div class=\" panelRecent\" >"));
            panelButton.Controls.Add(btnTemp);
            panelButton.Controls.Add(new LiteralControl("</div>"));
            numberInSecondList = numberInSecondList + int.Parse(strSize[1]) + 20;
        }
        
        // Width covers all tiles plus gaps and height matches one tile, giving a single row.
        inner1.Style["width"] = numberInSecondList + "px";
        inner1.Style["height"] = int.Parse(strSize[0]) + "px";
        panelButton.Visible = true;
    }
        
    /// <summary>
    /// Turns the sending button pink; sender must be a Button or the cast yields null and the
    /// assignment throws.
    /// </summary>
    void DynamicButton_MouseHover(object sender, EventArgs e)
    {       
        Button curr_btn = (sender as Button);
        curr_btn.BackColor = Color.Pink; 
    }

    /// <summary>
    /// Handles a tile click: it takes the control id from the button id, then either runs the
    /// favourite report inline, opens the menu URL through go(), or redirects to
    /// AdvancedOptions.aspx with the child menus.
    /// </summary>
    void DynamicButton_Click(object sender, System.EventArgs e)
    {
        panelButton.Controls.Clear();
        Button btnMenu = (sender as Button);
        string ID = btnMenu.ID.ToString();
        // Takes the text after the first '-' and drops everything from the first '.': "Btn-12.000"
        // gives "12"; an id with no '.' makes Remove(-1) throw.
        ID = btnMenu.ID.ToString().Substring(btnMenu.ID.ToString().IndexOf('-') + 1);
        ID = ID.Remove(ID.IndexOf("."));
        Session["btnId"] = ID;

        string strSql = "";
        string strIdValue = "";
        // "MenuBtn-" tiles look up the control itself by id + ".000"; "Btn-" tiles look up child
        // controls whose Main_Menu_Id is the id and whose Url is empty.
        if (btnMenu.ID.ToString().Contains("Menu"))
        {
            strSql = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @Id" +
                " and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1 order by MenuId ";
            strIdValue = ID + ".000";
        }
        else
        {
            strSql = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @Id" +
                " and CONTROLACCESSRIGHTS.UserId=@UserId  and (Url is NULL or Url = '') and isnull(selected,0)!=1  order by MenuId ";
            strIdValue = ID;
        }

        SqlCommand SqlCmd1 = new SqlCommand(strSql, conn);
        SqlCmd1.Parameters.AddWithValue("@Id", strIdValue);
        SqlCmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        SqlCmd1.CommandTimeout = 30;
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = SqlCmd1;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        da.Fill(dt2);

        SqlCommand SqlCmd2 = null;
        // No matching control or child means the tile is a company-dashboard favourite, so its
        // report is run here.
        if (dt2.Rows.Count == 0)
        {
            SqlCmd2 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and " +
                " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                " and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'" +
                " and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and " +
                " CONTROLMASTER.Id = @Id  and isnull(selected,0)!=1 ", conn);
            SqlCmd2.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            // Control ids carry the ".000" suffix, so id "12" is matched as "12.000".
            SqlCmd2.Parameters.AddWithValue("@Id", ID + ".000");
            SqlCmd2.CommandTimeout = 30;
            SqlDataAdapter da2 = new SqlDataAdapter();
            da2.SelectCommand = SqlCmd2;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da2.Fill(dt1);
            // Rows[0] requires the favourite to be visible to the user; an empty result throws.
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();

            string strCriteria = dt1.Rows[0]["Url"].ToString();
            // Same token order and day-count rules as the favourite branch of Page_Load; the first
            // matching token picks the selection.
            if (strCriteria.Contains("{frmn}"))
            {
                // Monthly Format
                selection = 0;
            }
            else if (strCriteria.Contains("{fryr}"))
            {
                // Yearly Format
                selection = 1;
            }
            else if (strCriteria.Contains("{frpmn}"))
            {
                // Period Monthly Format
                selection = 2;
            }
            else if (strCriteria.Contains("{frpyr}"))
            {
                // Period Yearly Format
                selection = 3;
            }
            else if (strCriteria.Contains("{frndt"))
            {
                // Ndays Format
                selection = 4;

                // Takes the day count from 10 characters past ">={" to the first "}", the same
                // offsets Page_Load uses, so the first "}" must come at least 10 characters after
                // ">={".
                int FirstIndex = strCriteria.IndexOf(">={", 0, strCriteria.Length);
                int SecondIndex = strCriteria.IndexOf("}", 0, strCriteria.Length);
                nDays = strCriteria.Substring(FirstIndex + 10, SecondIndex - (FirstIndex + 10));
            }
            else if (strCriteria.Contains("{frwk}"))
            {
                // Weekly Format
                selection = 5;
            }
            else if (strCriteria.Contains("{frpwk}"))
            {
                // Period Weekly Format
                selection = 6;
            }
            else if (strCriteria.Contains("day(voucherdate)"))
            {
                selection = 7;

                int FirstIndex = strCriteria.IndexOf(")<=", 0, strCriteria.Length);
                int SecondIndex = strCriteria.IndexOf("ORDER", 0, strCriteria.Length);
                // This branch skips three characters past ")<=" as the favourite branch in
                // Page_Load does, so the two yield the same count from the same
                // criteria.
                nDays = strCriteria.Substring(FirstIndex + 3, SecondIndex - (FirstIndex + 3));
            }
            else
            {
                // Normal
                selection = 8;
            }

            // An 11-character date text has a two-digit day and is checked as dd-MMM-yyyy; shorter
            // text is checked as d-MMM-yyyy.
            if (txtFromDate.Text.Length == 11)
            {
                Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }

            if (txtToDate.Text.Length == 11)
            {
                Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }

            // nDays is "" unless the day(voucherdate) or {frndt branch above set it.
            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet dsn = new DataSet();
            // As in Page_Load, DataGrid2 is preferred and DataGrid1 is wrapped in a DataSet
            // otherwise.
            if (clImport.DataGrid2 != null)
            {
                dsn = clImport.DataGrid2;
            }
            else
            {
                DataTable dtn = clImport.DataGrid1;
                dsn = objGen.DataTableToDataSet(dtn);
            }
            Session["ds"] = dsn;

            lblPanelHeader.Text = clImport.rptTitle;
            string strNotificationString = "";
            string strCompanyName = "", strPeriod = "", strUserCriteria = "";

            // Assign Column dictionary to my class property
            exp.colGroup = clImport.colGrpTemp;

            if (dsn != null)
            {
                string strFileName = "";
                string filePath;
                // Same file naming as the other report paths: user name, "_Dashboard_" and a
                // timestamp.
                strFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                filePath = string.Empty;
                filePath = Server.MapPath(strFileName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                if (txtFromDate.Text != "" && txtToDate.Text != "")
                    strPeriod = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;

                strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strCompanyName + " " + strPeriod, strUserCriteria, "", dsn, true, true);
                lblDashBoard2.Text = strNotificationString;
                panelDashboard2.Visible = true;
                UserAccordion1.SelectedIndex = 0;
            }
            // The tables are cleared so the next Fill starts empty, and the tiles are rebuilt
            // because panelButton was emptied at the start of this handler.
            dt1.Rows.Clear();
            dt2.Rows.Clear();
            CreateDynamicButton();
        }
        else if (btnMenu.ID.ToString().Contains("Menu"))
        {
            // Menu tiles open the control's Url on the client through go() and keep the id in
            // Session["SubMenu"].
            string redirectURL = "";
            redirectURL = dt2.Rows[0]["Url"].ToString();
            panelDashboard2.Visible = false;
            lblPanelHeader.Text = dt2.Rows[0]["Name"].ToString();
            UserAccordion1.SelectedIndex = 0;
            Session["SubMenu"] = ID;
            // The URL is placed in the script as it stands, so it must not contain a single quote.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + redirectURL + "');", true);
            CreateDynamicButton();
        }
        else
        {
            // Tiles with child menus redirect to AdvancedOptions.aspx with the tile text as the
            // menu name and the first child's Main_Menu_Id.
            Response.Redirect("AdvancedOptions.aspx?MenuId=" + ID + "&Menu=" + btnMenu.Text + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString() + "", false);
        }
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }
        
    /// <summary>
    /// Looks up MENU_MASTER by the whole text after the first '-' of the button id, decimals
    /// included, and redirects to its FORM_URL; Rows[0] requires an active menu the user has rights
    /// to.
    /// </summary>
    private void DynamicButton_Click123(object sender, System.EventArgs e)
    {
        panelButton.Controls.Clear();
        Button btnMenu = (sender as Button);
        SqlCommand SqlCmd1 = null;
        if (dt2.Rows.Count == 0)
        {
            SqlCmd1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL FROM " +
                     "MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 " +
                     "AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId " +
                     "AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND " +
                     "MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        else
        {
            SqlCmd1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL FROM " +
                     "MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 " +
                     "AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId " +
                     "AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND " +
                     "MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        SqlCmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        SqlCmd1.Parameters.AddWithValue("@MenuId", btnMenu.ID.ToString().Substring(btnMenu.ID.ToString().IndexOf('-') + 1));

        SqlCmd1.CommandTimeout = 30;
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = SqlCmd1;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        dt1.Rows.Clear();
        da.Fill(dt1);
        string strFormURL = dt1.Rows[0]["FORM_URL"].ToString();

        // Redirect with false lets the lines after it run, so the table is cleared and the
        // connection closed on the same request.
        Response.Redirect(strFormURL, false);
        dt1.Rows.Clear();
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }
        
    /// <summary>
    /// Reruns the report kept in Session["dashboardReport"] for the entered date range, always with
    /// selection 8 and no day count; the session value must have been set by an earlier report load
    /// or tile click, otherwise ToString throws.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        dashboard = Session["dashboardReport"].ToString();

        // A new TestMailImport instance is used here instead of the clImport field.
        TestMailImport clImport = new TestMailImport();

        bool valid1=true;
        bool valid2=true;
        if (txtFromDate.Text.Length == 11)
        {
            valid1 = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            valid1 = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }

        if (txtToDate.Text.Length == 11)
        {
            valid2 = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            valid2 = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }
        
        // Both dates must pass validation; otherwise no report is produced and only the tiles are
        // rebuilt below.
        if (valid1)
        {
            if (valid2)
            {
                // RecentId is read from the query string again on each postback, so a page opened
                // from a recent report keeps using processDataRecent.
                if (strRecentId != "")
                {
                    clImport.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                else
                {
                    clImport.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                clImport.pubReportId = dashboard;
                Session["ErrorPosition"] = "After ProcessData Call";
                DataSet dsn = new DataSet();
                if (clImport.DataGrid2 != null)
                {
                    dsn = clImport.DataGrid2;
                }
                else
                {
                    DataTable dtn = clImport.DataGrid1;
                    dsn = objGen.DataTableToDataSet(dtn);
                }
                Session["ds"] = dsn;

                lblPanelHeader.Text = clImport.rptTitle;
                string strNotificationString = "";
                string strCompanyName = "", strLoginName = (string)Session["UserName"], strPeriod = "", strUserCriteria = "";

                // Assign Column dictionary to my class property
                exp.colGroup = clImport.colGrpTemp;

                if (dsn != null)
                {
                    // A DataSet with no tables shows "No Data Exist" instead of an export.
                    if (dsn.Tables.Count > 0)
                    {
                        string strFileName = "";
                        string filePath;
                        strFileName = strLoginName + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        filePath = string.Empty;
                        filePath = Server.MapPath(strFileName);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                        if (txtFromDate.Text != "" && txtToDate.Text != "")
                            strPeriod = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;

                        strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strCompanyName + " " + strPeriod, strUserCriteria, "", dsn, true,true);
                        lblDashBoard2.Text = strNotificationString;
                        panelDashboard2.Visible = true;
                        UserAccordion1.SelectedIndex = 0;
                    }
                    else
                    {
                        lblDashBoard2.Text = "No Data Exist";
                        lblDashBoard2.CssClass = "lblReportTitle";
                        panelDashboard2.Visible = true;
                        UserAccordion1.SelectedIndex = 0;
                    }
                }
                else
                {
                    // A null DataSet shows the error message in the same panel.
                    lblDashBoard2.Text = "Error while processing report.Please contact Admin.";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;
                    UserAccordion1.SelectedIndex = 0;
                }
            }
        }
        // Clears the shared tables and rebuilds the tiles, so the tiles are rebuilt whether or not
        // the dates were valid.
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();
    }

    /// <summary>
    /// Exports unknown-party rows for the logged-in user to an .xls file in the application folder
    /// and opens it in a new window; only ODBC errors are caught and logged, so file errors reach
    /// the caller.
    /// </summary>
    protected void lnkBtnUnknownParty_Click(object sender, EventArgs e)
    {

        // This local conn hides the SqlConnection field of the same name for the whole method.
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            conn.Open();
            ds = new DataSet();
            
            // ODBC uses positional '?' markers, so the single parameter added below fills the
            // function argument whatever its name.
            OdbcDataAdapter da = new OdbcDataAdapter("select Distributor, NAME,LICENCETYPE,LICENCENO, ' ' AS FIRMNAME, ' ' AS CUSTOMERCLASS, "
                                                  + " ' ' AS EXECUTIVE from CUSTOMERLINK,PDistributor, "
                                                  + " (select distinct CustomerId as CustomerId from fnGetCustomersOnly(?)) as ValidCustID "
                                                  + " where CUSTOMERLINK.DistributorId = PDistributor.DistributorId and customerlink.hassales = 1 and targetid = unkcustomerid"
                                                  + " and ValidCustID.CustomerId = unkcustomerid" 
                                                  + " ORDER BY Distributor, NAME", conn);
            // A null login id is sent as "".
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            // A timeout of 0 lets the query run without limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            conn.Close();
            // Export title is "Unknown " plus the party label without its last two characters,
            // plus " List".
            string strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblParty.Substring(0, lblParty.Length - 2) + " List", "", "", "", ds, true,true);
            string strFileName = string.Empty;
            string filePath = string.Empty;
            System.IO.StreamWriter outfile;
                    strFileName = (string)Session["UserName"] + "_Unknown" + lblParty.Substring(0, lblParty.Length - 2) + "Exists_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    filePath = Server.MapPath(strFileName);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    // The old file was deleted just above, so AppendText creates a fresh file
                    // holding only this export.
                    outfile = File.AppendText(filePath);
                    outfile.WriteLine(strNotificationString);
                    outfile.Close();
                    string strScripts = "<script language=JavaScript>window.open('" + strFileName + "');</script>";
                    // The "clientScript" key lets only one window.open script into the page per
                    // request.
                    if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        (this as Page).ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScripts);
                    }    
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, lnkBtnUnknownParty_Click", oe.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }        
    }

    /// <summary>
    /// Same flow as the unknown-party export, listing unknown items from distributors in areas
    /// linked to the user's mapped areas.
    /// </summary>
    protected void lnkBtnUnknownItem_Click(object sender, EventArgs e)
    {

        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            conn.Open();
            ds = new DataSet();
            // An area matches when its AreaParentId contains one of the user's UserAreaId values
            // anywhere in its text, through LIKE with '%' on both sides.
            OdbcDataAdapter da = new OdbcDataAdapter("select Distributor, NAME, BottlePerCase as BPC, OpeningStock from ITEMLINK,PDistributor where ITEMLINK.DistributorId = PDistributor.DistributorId "
                                                  + " and ITEMLINK.hassales = 1 and targetid = unkitemid and PDistributor.AREAID in "
                                                  + " (select AREAID from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a "
                                                  + "    where AreaParentId like ('%' + a.UserAreaId + '%')) "
                                                    + " ORDER BY Distributor, NAME", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            conn.Close();
            string strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblItem.Substring(0, lblItem.Length - 2) + " List", "", "", "", ds, true,true);
            string strFileName = string.Empty;
            string filePath = string.Empty;
            System.IO.StreamWriter outfile;
                    strFileName = (string)Session["UserName"] + "_Unknown" + lblItem.Substring(0, lblItem.Length - 2) + "Exists_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    filePath = Server.MapPath(strFileName);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    outfile = File.AppendText(filePath);
                    outfile.WriteLine(strNotificationString);
                    outfile.Close();
                    string strScripts = "<script language=JavaScript>window.open('" + strFileName + "');</script>";
                    if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        (this as Page).ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScripts);
                    }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, lnkBtnUnknownItem_Click", oe.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    /// <summary>
    /// Resolves a menu tile in up to three lookups: children with an empty Url, then any children,
    /// then the control itself by id + ".000"; a match in the first or second lookup redirects to
    /// AdvancedOptions.aspx, and a match only in the third opens its url through go().
    /// </summary>
    void DynamicButtonFavMenu_Click(object sender, System.EventArgs e)
    {

        try
        {
            string FavMenu = "";
            panelButton.Controls.Clear();
            string ID = "";
            Button btnMenu = (sender as Button);
            if (btnMenu != null)
            {
                btnMenu = (sender as Button);
                ID = btnMenu.ID.ToString();
                // Same id parsing as DynamicButton_Click: the text after the first '-' up to the
                // first '.'.
                ID = btnMenu.ID.ToString().Substring(btnMenu.ID.ToString().IndexOf('-') + 1);
                ID = ID.Remove(ID.IndexOf("."));
            }
            else if (FavMenu != "")
            {
                string[] strURL = FavMenu.Split('_');
                ID = strURL[strURL.Length - 2];
            }

            Session["btnId"] = ID;
            string strSql = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                " and (Url is NULL or Url = '') and Main_Menu_Id=@Id";
            strSql = strSql + "  and CONTROLACCESSRIGHTS.UserId=@UserId"+
                "  and isnull(selected,0)!=1 "+
                " order by menuid ";

            SqlCommand SqlCmd1 = new SqlCommand(strSql, conn);
            SqlCmd1.Parameters.AddWithValue("@Id", ID);
            SqlCmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            SqlCmd1.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = SqlCmd1;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt2);
            
            SqlCommand SqlCmd2=null;
            if (dt2.Rows.Count == 0)
            {
                strSql = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId "+
                    " and Main_Menu_Id=@Id";
                strSql = strSql + "  and CONTROLACCESSRIGHTS.UserId=@UserId" +
                    "  and isnull(selected,0)!=1 "+
                " order by menuid ";

               
               SqlCmd2 = new SqlCommand(strSql, conn);
                SqlCmd2.Parameters.AddWithValue("@Id", ID);
                SqlCmd2.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                SqlCmd2.CommandTimeout = 30;
                SqlDataAdapter da2 = new SqlDataAdapter();
                da2.SelectCommand = SqlCmd2;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                // dt1 is filled here and, if still empty, again by the third lookup, so Rows[0]
                // below reads the row of whichever query returned data.
                da2.Fill(dt1);

               if(dt1.Rows.Count == 0)
                {
                    strSql = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                                        " and Id=@Id";
                    strSql = strSql + "  and CONTROLACCESSRIGHTS.UserId=@UserId" +
                        "  and isnull(selected,0)!=1 "+
                        " order by menuid ";

                     SqlCmd2 = new SqlCommand(strSql, conn);
                    SqlCmd2.Parameters.AddWithValue("@Id", ID + ".000");
                    SqlCmd2.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    SqlCmd2.CommandTimeout = 30;
                    da2 = new SqlDataAdapter();
                    da2.SelectCommand = SqlCmd2;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    da2.Fill(dt1);
                    string redirectURL = "";
                    // With FavMenu empty the control's url is used as it stands and also kept in
                    // Session["URL"].
                    if (FavMenu != "")
                    {
                        redirectURL = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {

                        redirectURL = dt1.Rows[0]["url"].ToString();
                        Session["URL"] = redirectURL;
                    }
                    Session["SubMenu"] = ID;
                    // Tiles are rebuilt before dt1 is cleared and the go() script is registered.
                    CreateDynamicButton();
 
                    dt1.Rows.Clear();

                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + redirectURL + "');", true);

                }
                else
                {
                     // Redirect with false does not throw, so the catch below only logs errors
                     // from the lookups and parsing, and the finally always closes conn.
                     Response.Redirect("AdvancedOptions.aspx?MenuId=" + ID + "&Menu=" + btnMenu.Text + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString() + "", false);

                }
            }
            else
            {
                Response.Redirect("AdvancedOptions.aspx?MenuId=" + ID + "&Menu=" + btnMenu.Text + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString() + "", false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :DynamicButton_Click ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Writes the report kept in Session["ds"] with the title from Session["rptTitle"] to a
    /// timestamped .xls file in the application folder and opens it in a named window; Page_Load
    /// also calls it directly for favourites whose SendMailAs is neither "0" nor "2".
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        DataSet dsn = (DataSet)Session["ds"];
        strShowDashbordAs = (string)Session["strShowDashbordAs"];
        // A new Export instance is used here instead of the exp field.
        Export exp = new Export();
        string strNotificationString = "";
        string rptTitle = "";
        string strPeriod = "";
        rptTitle = (string)Session["rptTitle"];
        string strFileName = "";
        string filePath;
        strFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        filePath = string.Empty;
        filePath = Server.MapPath(strFileName);
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        if (txtFromDate.Text != "" && txtToDate.Text != "")
            strPeriod = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
        // This call passes the report title and the period text in the third and fourth argument
        // positions, and no column grouping is set on this new instance.
        strNotificationString = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", rptTitle, strPeriod, "", dsn, true,true);
        
        // The file was deleted above if present, so AppendText creates it fresh with only this
        // export.
        StreamWriter w = File.AppendText(filePath);
        w.WriteLine(strNotificationString);
        w.Close();
        // Session["IsExcel"] must be set, or ToString throws; "true" (any case) makes SaveAsExcel
        // process the written file.
        bool val = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (val == true)
            objGen.SaveAsExcel(filePath);
        // The script opens the file by its relative name in a window named DashBordReport with
        // fixed size and toolbars.
        string strScripts = "<script language=JavaScript>window.open('" + strFileName + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScripts);
        }
        // Only a SendMailAs of "0" also shows the markup inline; a null session value, as on a
        // plain button postback without a favourite, skips this.
        if (strShowDashbordAs == "0")
        {
            lblDashBoard2.Text = strNotificationString;
            panelDashboard2.Visible = true;
            UserAccordion1.SelectedIndex = 0;
        }
    } 

    /// <summary>
    /// Fills the content of the accordion pane the user selected from the dictionary Page_Load
    /// saved in session; it works because Page_Load rebuilt the panes, with the same control ids,
    /// earlier in the same request.
    /// </summary>
    protected void UserAccordion1_ItemCommand(object sender, CommandEventArgs e)
    {
        string selectedIndex = UserAccordion1.SelectedIndex.ToString();

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic = (Dictionary<string, string>)Session["DicDashboardFile"];
        

        // Index -1 means no pane is selected and 0 is not a favourite pane; SelectedIndex 2 reads
        // key "2", the second favourite, whose control is reporttitle2 or imgTitle2.
        if (selectedIndex != "-1" && selectedIndex != "0")
        {
            // The dictionary must be in session and hold the key; otherwise this throws
            // NullReferenceException or KeyNotFoundException.
            string dicValue = dic[selectedIndex];
            // Split fields: [0] title, [1] full HTML path for tables or gif file name for graphs,
            // [2] control id, [3] TABLE or GRAPH.
            string[] dicSplit = dicValue.Split('|');
            if (dicSplit[3].ToString() == "TABLE")
            {
                WebClient req = new WebClient();
                string filePath = dicSplit[1];
                Session["FilePath"] = filePath;
                // A missing HTML file leaves the label unchanged.
                if (File.Exists(filePath))
                {
                    Byte[] b = req.DownloadData(filePath);
                    UTF8Encoding objUTF8Enc = new UTF8Encoding();

                    Label l = new Label();
                    l = (Label)UserAccordion1.FindControl(dicSplit[2].ToString());
                    l.Text = objUTF8Enc.GetString(b);
                }
            }
            else
            {
                string filePath = dicSplit[1];
                Session["FilePath"] = filePath;
                Image img = new Image();
                img = (Image)UserAccordion1.FindControl(dicSplit[2].ToString());
                // Graph entries hold only the file name, so the ~/DashBoard/ folder is added here.
                img.ImageUrl = "~//DashBoard//" + filePath + "";
                img.Visible = true;
            }
        }
    }
}
