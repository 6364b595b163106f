using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Threading.Tasks;
using System.Web.Services;
using System.Linq;
using AjaxControlToolkit;


public partial class DashBoardGraph : System.Web.UI.Page
{
    /// <summary>
    /// Login-mode flag from app settings; when the rights check in Page_Load throws, it picks which
    /// of two login pages the user is sent to. Convert.ToBoolean returns false for a missing key,
    /// so without the setting the DynamicLogin.html page is used.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Read when the page object is constructed; calling ToString() on a missing ConnectionString
    /// key throws before any event handler runs, so that key must exist for the page to load at
    /// all.
    /// </summary>
    string strConnectionStringForChart = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();  //Existing Database
    /// <summary>
    /// Helper whose ReturnScaler runs the single-value settings lookups and whose FillCombo runs
    /// the filter and unit-of-measure queries used further down.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Date-stamped log file name in yyyyMMdd form. As a static initializer it is computed once,
    /// when the class is first used, so every WriteToLog call in the same application domain
    /// appends to that one file until the domain restarts.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";
    public static string strJson = string.Empty;
    string strIsGraphOnLoad = "";
    public static string strLoginUserID = string.Empty;
    string strTabName = string.Empty;
    string strGraphName = string.Empty;
    string strGraphType = string.Empty;
    string strGraphExecStmt = string.Empty;
    string strJsonReturn = string.Empty;
    string strIsDefault = string.Empty;
    string strIsDisplay = string.Empty;
    string strDisplayType = string.Empty;
    string strFilter = string.Empty;
    string strURL = string.Empty;
    string strUserAreaId = string.Empty;
    string strUserId = string.Empty;
    /// <summary>
    /// Set only on the first GET from the IsGenerateGraphOnLoad setting; on postbacks it stays
    /// false because fields are re-created with each page instance.
    /// </summary>
    bool isGraphOnLoad = false;
    /// <summary>
    /// Id of the tab currently being built in CreateDynamicTabs, taken from the first column of the
    /// tab query row.
    /// </summary>
    int intTabId = 0;
    /// <summary>
    /// Cells per layout row. The builders emit &lt;tr&gt; when intGraphsCount is 0 and &lt;/tr&gt;
    /// when it reaches intOneRowGraphCount - 1, so with 3 the counter runs 0, 1, 2, the row closes,
    /// and the fourth graph starts a new row.
    /// </summary>
    int intOneRowGraphCount = 3;
    /// <summary>
    /// Cells already placed in the open layout row; reset to 0 at the start of each tab in
    /// CreateDynamicTabs and after each closed row, and shared by every cell kind (graph, table,
    /// message).
    /// </summary>
    int intGraphsCount = 0;
    /// <summary>
    /// Set by bindMonthDdl to the label of its second row, the month before the newest entry; being
    /// static, it holds whatever the most recent call computed.
    /// </summary>
    public static string strPreviousMonth = string.Empty;
    OdbcConnection con;
    /// <summary>
    /// True when a default tab with IsDisplay set was added earlier in this pass; while true,
    /// CreateDynamicTabs does not render graphs into the following non-default tabs.
    /// </summary>
    bool isDefaultGraphDisplay = false;
    /// <summary>
    /// Copy of Session[isFirstGraphLoaded]. Once true, CreateDynamicTabs builds later tab panels
    /// empty, both in this request and in every later request of the session; their graphs then
    /// come only from getSelectedTabPanelGraphs.
    /// </summary>
    bool isFirstGraphLoaded = false;
    /// <summary>
    /// Odometer inputs: Total and AssetCount come from the first data row, and the average is the
    /// integer Total / 3 (Total 100 gives 33); all three are written as quoted strings into the
    /// loadOdometerGraph call.
    /// </summary>
    int intTotal = 0;
    int intAssetCount = 0;
    int intAverage = 0;
    /// <summary>
    /// Chooses the level-table mode in ConvertDatatableToHtmlTable: true, set by
    /// GetSelectedFilters, adds a Back button row and plain cells; false, the default and after
    /// btnBack_click, makes each cell call PersonViewModel on click.
    /// </summary>
    bool IsDisplayBackButton = false;
    /// <summary>
    /// Read from the first graph row of the tab being rendered; when true, a unit-of-measure
    /// dropdown row is added above the graphs.
    /// </summary>
    bool IsUOMApplicable = false;
    /// <summary>
    /// Per-tab lookup built in CreateDynamicTabs and kept in Session, so postback handlers can find
    /// the active tab's graph query and filter definition without re-reading the tab list.
    /// </summary>
    DataTable dtTabDetails = new DataTable();
    string sqlQuery = string.Empty;
    string strColumn = string.Empty;
    string strTable = string.Empty;
    /// <summary>
    /// Set by LineGraphJSON; false only when every distinct series name of the last line graph it
    /// built was empty.
    /// </summary>
    bool isNamePresent = true;
    System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.DateTimeFormatInfo();
    OdbcCommand cm;
    OdbcConnection conUrl;
    OdbcCommand cmdUrl;

    /// <summary>
    /// Init handler of the ucId control. Child controls raise Init before the page does, so this
    /// Redirect call runs ahead of Page_Init and the tab building.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Set by Page_Load when the rights check fails. Postback event handlers run after Page_Load,
    /// so each of them tests this flag first and returns without rendering.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Checks the user's right to this page, then copies session ids, registers the optional
    /// on-load graph script and the dashboard redirection script. Page_Init has already run by now,
    /// so the tab panels exist before this check.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // Separate connection for the rights check; it is closed on both the granted and the
            // denied path before the graph work continues.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Request path used as the CONTROLMASTER Url key after every slash is removed:
            // /DashBoardGraph.aspx becomes DashBoardGraph.aspx, and a page under a folder such as
            // /app/DashBoardGraph.aspx becomes appDashBoardGraph.aspx.
            string str = System.Web.HttpContext.Current.Request.FilePath;
            if (conUrl.State == (int)System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }
           
            // Yields a row only when the user has a CONTROLACCESSRIGHTS entry for the first
            // CONTROLMASTER control whose Url matches. ODBC binds ? markers by position, not by
            // name, so the parameters must be added in the order UserId, then Url.
            string strRights1Query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strRights1Query, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = str.Replace("/", "");
            // Tells only whether this URL is registered as a control at all; its result decides
            // the open-page case below.
            string strCmurl1 = "select Id from CONTROLMASTER where Url = ?";
            cmdUrl = new OdbcCommand(strCmurl1, conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = str.Replace("/", "");

            // Access is granted when the user holds the right, or when no control is registered
            // for this URL; ExecuteScalar returns null when a query yields no rows. A registered
            // page with no rights row for the user is denied.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {
                WriteToLog("DashBoardGraph.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
            }
            else
            {
                WriteToLog("DashBoardGraph.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                // Redirect with false does not end the response on the spot, and CompleteRequest
                // skips the later pipeline stages but not the rest of this page's lifecycle; the
                // isAccessDenied flag is what stops the postback handlers from rendering.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
        }
        catch (Exception Ex)
        {
            // Any exception in the check, such as a failed connection or query, sends the user to
            // a login page chosen by the login-mode flag.
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            WriteToLog("CustomerDetails.aspx.cs :Page Load ", Ex.ToString());
        }

        // Session values copied for later use; UserAreaID replaces the @UserAreaId placeholder in
        // the filter queries.
        strLoginUserID = (string)Session["UserId"];
        strUserAreaId = (string)Session["UserAreaID"];
        strUserId = (string)Session["UserID"];

        try
        {
            // Page-level connection for the data adapters that run configured queries; an adapter
            // opens a closed connection for Fill and closes it again afterwards.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            if (!IsPostBack)
            {
                // Read only on the first GET. Only the words true or false, in any letter case,
                // are parsed; any other text leaves isGraphOnLoad false.
                strIsGraphOnLoad = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='IsGenerateGraphOnLoad'");
                if (!string.IsNullOrEmpty(strIsGraphOnLoad))
                {
                    if (strIsGraphOnLoad.ToUpper().Equals("TRUE") || strIsGraphOnLoad.ToUpper().Equals("FALSE"))
                    {
                        isGraphOnLoad = Boolean.Parse(strIsGraphOnLoad);

                    }
                }
            }
            if (isGraphOnLoad == true)
            {
                // Assigns window.onload so the client function GenerateGraphOnLoad runs once the
                // page has loaded; the GenerateGraphOnLoad key keeps the script from being
                // registered twice.
                string sScript = "window.onload = function() { GenerateGraphOnLoad(); };";
                ClientScript.RegisterStartupScript(this.GetType(), "GenerateGraphOnLoad", sScript, true);
            }

            // Runs on every request, postbacks included, so the redirection script and
            // Session[DashboardDirection] are refreshed each time; an exception in it lands in the
            // catch below and is only logged.
            GetDashboardDirection();
        }
        catch (Exception ex)
        {
            WriteToLog(" if (!IsPostBack)", ex.ToString());
        }
    }

    /// <summary>
    /// Reads the IsDashboardRedirection setting; when true, registers a script that makes the first
    /// graph cell clickable and navigates to AssetReports.aspx. The flag is saved to Session either
    /// way. Boolean.Parse throws FormatException on text other than true or false, which
    /// Page_Load's catch logs, and the session value is then not updated for that request.
    /// </summary>
    private void GetDashboardDirection()
    {
        bool Dashboarddirection = false;
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string Strdirection = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id ='IsDashboardRedirection'");
        if (!string.IsNullOrEmpty(Strdirection))
        {
            Dashboarddirection = Boolean.Parse(Strdirection);
        }
        if (Dashboarddirection == true)
        {
            // divGraph0 is the id the layout code gives the cell of graph row 0 (divGraph plus the
            // row index), so the click target is whichever graph comes first in the rendered tab.
            string script = "<script language='javascript'> $(document).ready(function () {$('#divGraph0').css('cursor', 'pointer');$('#divGraph0').click(function (e) {var url = 'AssetReports.aspx'; window.location.href = url;}); });</script>";
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "MethodCall", script, false);
        }
        Session["DashboardDirection"] = Dashboarddirection;
    }

    /// <summary>
    /// Binds the four positional ? markers of the graph query: tab and user for the graph branch of
    /// the UNION ALL, then tab and user again for the URL-only branch. Null arguments are bound as
    /// empty strings. Adding them in any other order would cross the values between markers.
    /// </summary>
    private void AddGraphQueryParameters(OdbcCommand command, string tabId, string userId)
    {
        command.Parameters.Add(new OdbcParameter("TabId1", OdbcType.VarChar)).Value = tabId ?? string.Empty;
        command.Parameters.Add(new OdbcParameter("UserId1", OdbcType.VarChar)).Value = userId ?? string.Empty;
        command.Parameters.Add(new OdbcParameter("TabId2", OdbcType.VarChar)).Value = tabId ?? string.Empty;
        command.Parameters.Add(new OdbcParameter("UserId2", OdbcType.VarChar)).Value = userId ?? string.Empty;
    }

    /// <summary>
    /// Builds every tab panel for the session user from DashboardGraphTabs, records each
    /// non-default tab's graph query in dtTabDetails, and renders the graphs, layout rows and
    /// filter accordion for at most one tab per request. Called from Page_Init so the dynamic
    /// panels exist before view state and postback events are processed. Any exception stops the
    /// loop: panels added before it remain, and dtTabDetails is not saved to Session.
    /// </summary>
    protected void CreateDynamicTabs(Object sender, EventArgs e)
    {
        try
        {
            //Current month from and to date filter settings
            string strMnth = string.Empty;
            // The default period is the whole current month as day/Mmm/year text: pDate is the
            // 1st, then one month forward and one day back gives the last day, so a 30-day April
            // yields 1/Apr/YYYY and 30/Apr/YYYY.
            DateTime currentDate = DateTime.Today;
            DateTime pDate = new DateTime(currentDate.Year, currentDate.Month, 1);
            string fromDate = pDate.Day + "/" + getMonthInWords(pDate.Month) + "/" + pDate.Year;
            pDate = pDate.AddMonths(1);
            pDate = pDate.AddDays(-1);
            string toDate = DateTime.DaysInMonth(pDate.Year, pDate.Month) + "/" + getMonthInWords(pDate.Month) + "/" + pDate.Year;
            //End

            OdbcDataAdapter adp;

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            DataSet Dset = new DataSet();
            // Distinct tabs assigned to the user in Tabsequence order; IsDefault and IsDisplay are
            // forced to 0 when null, and Filter holds the tab's filter definitions separated by
            // <!>.
            adp = new OdbcDataAdapter("select distinct tabid,TabName,Tabsequence,isnull(DashboardGraphTabs.IsDefault,0) as IsDefault,isnull(DashboardGraphTabs.IsDisplay,0) as IsDisplay,Filter,URL  from DashboardGraphTabs,UserWiseDashboardGraph where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id   and   userid=? order by Tabsequence", con);
            adp.SelectCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"] ?? string.Empty;
            // A CommandTimeout of 0 makes the command wait without a time limit.
            adp.SelectCommand.CommandTimeout = 0;
            adp.Fill(Dset);

            // Column order is relied on by position in getSelectedTabPanelGraphs: 0 TabIndex, 1
            // TabId, 2 Filter, 3 ExecuteStmt; all four are string columns.
            dtTabDetails.Columns.Add("TabIndex");
            dtTabDetails.Columns.Add("TabId");
            dtTabDetails.Columns.Add("Filter");
            dtTabDetails.Columns.Add("ExecuteStmt");

            // Placeholder panel; each loop pass replaces it, so a default tab whose IsDisplay is
            // false produces no panel at all.
            TabPanel TP = new TabPanel();
            for (int i = 0; i < Dset.Tables[0].Rows.Count; i++)
            {

                // Each tab starts its layout at the first cell of a row.
                intGraphsCount = 0;
                strTabName = Dset.Tables[0].Rows[i]["TabName"].ToString();
                strIsDefault = Dset.Tables[0].Rows[i]["IsDefault"].ToString();
                strIsDisplay = Dset.Tables[0].Rows[i]["IsDisplay"].ToString();
                strFilter = Dset.Tables[0].Rows[i]["Filter"].ToString();
                strURL = Dset.Tables[0].Rows[i]["Filter"].ToString();
                // A boolean IsDefault renders as True or False, so this matches in any letter
                // case. The default tab is either skipped (IsDisplay false) or built by
                // CreateDefaultTab, which adds the panel to TabContainer1 itself, so this branch
                // does not add it again.
                if (strIsDefault.ToLower() == "true")
                {
                    TP = new TabPanel();
                    if (strIsDisplay.ToLower() == "false")
                    {
                        isDefaultGraphDisplay = false;
                    }
                    else
                    {
                        isDefaultGraphDisplay = true;
                        // Passes the tab row index so the default panel gets the same TabPanel
                        // plus index ID scheme as the other tabs.
                        CreateDefaultTab(TP, i);
                        TabContainer1.ActiveTabIndex = 0;
                    }
                }
                else
                {
                    TP = new TabPanel();
                    TP.HeaderText = strTabName;
                    // ID is TabPanel plus the tab's row index, for example TabPanel2 for the third
                    // tab row; getSelectedTabPanelGraphs later uses this ID as the setHeight
                    // target.
                    TP.ID = "TabPanel" + i.ToString();
                    int TabIndex = TP.TabIndex;
                    intTabId = Convert.ToInt32(Dset.Tables[0].Rows[i][0]);
                    // TabIndex is recorded as the tab count before this panel is added, which is
                    // the position the panel will take: with a displayed default tab at position
                    // 0, the first non-default tab gets 1. The stored query text matches the one
                    // run below, since getSelectedTabPanelGraphs reruns it for this tab.
                    dtTabDetails.Rows.Add(TabContainer1.Tabs.Count, intTabId, strFilter, "select Graphid,GraphName,GraphExeStmt,GraphType,GraphSequence,TabName,TabSequence,DashboardGraphs.Filter,DisplayType,IsMonthInclude,URL,ApplicableUOM,isnull(IsUOMApplicable,'false') as IsUOMApplicable from UserWiseDashboardGraph,DashboardGraphs,DashboardGraphTabs where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id and UserWiseDashboardGraph.graphid=DashboardGraphs.id and isnull(isdefault,0)=0  and tabid=? and userid=? union all   select '','','','','',TabName,TabSequence,'','','',URL,'','' from UserWiseDashboardGraph,DashboardGraphTabs where   UserWiseDashboardGraph.TabId=DashboardGraphTabs.id  and isnull(isdefault,0)=0    and tabid=? and userid=? and url is not null and url <>'' order by GraphSequence");
                    // The flag survives in Session, so once a request has rendered graphs, every
                    // later rebuild in the session leaves the panels empty.
                    if (Session["isFirstGraphLoaded"] != null)
                        isFirstGraphLoaded = (bool)Session["isFirstGraphLoaded"];


                    // Graphs are rendered only for the first non-default tab and only when no
                    // displayed default tab came before it; the flag is set and saved first, so no
                    // other tab in this pass qualifies.
                    if (isDefaultGraphDisplay == false && isFirstGraphLoaded == false)
                    {
                        isFirstGraphLoaded = true;
                        Session["isFirstGraphLoaded"] = isFirstGraphLoaded;
                        DataSet DsGraph = new DataSet();
                        adp = new OdbcDataAdapter("select Graphid,GraphName,GraphExeStmt,GraphType,GraphSequence,TabName,TabSequence,DashboardGraphs.Filter,DisplayType,IsMonthInclude,URL,ApplicableUOM,isnull(IsUOMApplicable,'false') as IsUOMApplicable from UserWiseDashboardGraph,DashboardGraphs,DashboardGraphTabs where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id and UserWiseDashboardGraph.graphid=DashboardGraphs.id and isnull(isdefault,0)=0  and tabid=? and userid=? union all   select '','','','','',TabName,TabSequence,'','','',URL,'','' from UserWiseDashboardGraph,DashboardGraphTabs where   UserWiseDashboardGraph.TabId=DashboardGraphTabs.id  and isnull(isdefault,0)=0    and tabid=? and userid=? and url is not null and url <>'' order by GraphSequence", con);
                        AddGraphQueryParameters(adp.SelectCommand, intTabId.ToString(), (string)Session["UserId"]);
                        adp.SelectCommand.CommandTimeout = 0;
                        // Each graph row carries its statement (a URL fetched as JSON), chart
                        // type, display mode, Filter names, month flag, applicable units and unit
                        // flag; the UNION ALL branch adds one row per tab URL with empty graph
                        // fields.
                        adp.Fill(DsGraph);

                        //Background table
                        TP.Controls.Add(new LiteralControl("<table cellspacing=\"10\" style=\"background-color:#F5F5F5;width:100%;\">"));
                        //Load graph loop
                        DataTable dt = new DataTable();
                        // The unit setting comes from the first row only, so the query must return
                        // at least one row; an empty result throws here and the outer catch ends
                        // tab building. The cast expects the column to arrive as a boolean.
                        IsUOMApplicable = (bool)DsGraph.Tables[0].Rows[0]["IsUOMApplicable"];
                        if (IsUOMApplicable)
                        {
                            HtmlTableRow UOMttab = new HtmlTableRow();
                            UOMttab = CreateUOMDropdownlist("");
                            TP.Controls.Add(UOMttab);
                        }
                        // Each pass adds one cell to the layout, or an embedded page, file or
                        // report when the row carries a URL.
                        for (int l = 0; l < DsGraph.Tables[0].Rows.Count; l++)
                        {
                            strGraphType = DsGraph.Tables[0].Rows[l]["GraphType"].ToString().ToUpper();
                            strGraphName = DsGraph.Tables[0].Rows[l]["GraphName"].ToString();
                            strDisplayType = DsGraph.Tables[0].Rows[l]["DisplayType"].ToString();
                            string GraphFilter = DsGraph.Tables[0].Rows[l]["Filter"].ToString();
                            strGraphExecStmt = DsGraph.Tables[0].Rows[l]["GraphExeStmt"].ToString();
                            string strIsMonthInclude = DsGraph.Tables[0].Rows[l]["IsMonthInclude"].ToString();
                            strURL = DsGraph.Tables[0].Rows[l]["URL"].ToString();
                            string strUOM = DsGraph.Tables[0].Rows[l]["ApplicableUOM"].ToString();
                            if (!string.IsNullOrEmpty(strURL))
                            {
                                // URLs containing aspx are shown in an iframe through the client
                                // function go. Every such script uses the key ScriptRegistration,
                                // and ASP.NET keeps only the first registration per key and type,
                                // so at most one such page is loaded per request.
                                if (strURL.ToLower().Contains("aspx"))
                                {
                                    TP.Controls.Add(new LiteralControl("<tr>"));
                                    Content Content5 = new Content();
                                    Content5.Controls.Add(new LiteralControl(" <iframe id=\"ifurlDynamicDashboard\" runat=\"server\" class=\"ifurl\" allowtransparency=\"true\" style=\"width: 100%\"></iframe>"));
                                    TP.Controls.Add(Content5);
                                    try
                                    {
                                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strURL + "');", true);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        TP.Controls.Add(new LiteralControl("<td><label>Requested page not found</label></td>"));
                                    }
                                }
                                else
                                {
                                    // Other URLs get @UserId replaced with the session user id.
                                    // Text containing :\ is read as a local file path and its
                                    // contents placed in a label; anything else is run as a query
                                    // on con and the result table is rendered by
                                    // ConvertDataTableToHTML. Failures become a short message
                                    // cell.
                                    strURL = strURL.Replace("@UserId", (string)Session["UserID"]);
                                    string ReadURLDetails = string.Empty;
                                    if (strURL.Contains(@":\"))
                                    {
                                        try
                                        {
                                            ReadURLDetails = File.ReadAllText(strURL);

                                            TP.Controls.Add(new LiteralControl("<td><label>" + ReadURLDetails + "</label></td>"));
                                        }
                                        catch (System.Exception ex)
                                        {
                                            TP.Controls.Add(new LiteralControl("<td><label>Requested file " + strURL + " not found</label></td>"));
                                        }

                                    }
                                    else
                                    {
                                        try
                                        {
                                            DataSet dsURL = new DataSet();
                                            adp = new OdbcDataAdapter(strURL, con);
                                            adp.SelectCommand.CommandTimeout = 0;
                                            adp.Fill(dsURL);
                                            if (dsURL != null || dsURL.Tables[0].Rows.Count != 0)
                                            {
                                                ReadURLDetails = ConvertDataTableToHTML(dsURL.Tables[0]);
                                                TP.Controls.Add(new LiteralControl("<td><label>" + ReadURLDetails + "</label></td>"));
                                            }
                                        }
                                        catch (System.Exception ex)
                                        {
                                            TP.Controls.Add(new LiteralControl("<td><label>Failed to generate requested report</label></td>"));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // setHeight is registered for this tab's panel; the key includes
                                // the tab row index, so each tab registers its own script block.
                                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "setHeight" + i.ToString(), "<script language='javascript'>$(document).ready(function() {setHeight('TabPanel" + i.ToString() + "');});</script>");

                                // Fills the statement's placeholders: @UserId with the session
                                // user, @Filters and @Region with nothing because no filter is
                                // chosen while tabs are built, and @FromDate and @ToDate with the
                                // current month bounds.
                                strGraphExecStmt = strGraphExecStmt.Replace("@UserId", (string)Session["UserId"]);
                                strGraphExecStmt = strGraphExecStmt.Replace("@Filters", "");
                                strGraphExecStmt = strGraphExecStmt.Replace("@Region", "");
                                strGraphExecStmt = strGraphExecStmt.Replace("@FromDate", fromDate);
                                strGraphExecStmt = strGraphExecStmt.Replace("@ToDate", toDate);

                                // Blocks on the async fetch; getJsonData awaits with
                                // ConfigureAwait(false), so its continuation does not need the
                                // request context this thread holds. getJsonData also catches its
                                // own errors and returns an empty string, in which case no cell at
                                // all is added for this graph.
                                try
                                {
                                    //--Get Json of requested graph
                                    strJsonReturn = getJsonData(strGraphExecStmt).GetAwaiter().GetResult();
                                }
                                catch (System.Exception)
                                {
                                    // The shared row pattern: open <tr> at count 0, add the cell,
                                    // close the row and reset at count 2, otherwise count up.
                                    strJsonReturn = string.Empty;
                                    if (intGraphsCount == 0)
                                    {
                                        TP.Controls.Add(new LiteralControl("<tr>"));
                                    }
                                    TP.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Requested graph failed to generate</label></td>"));
                                    if (intGraphsCount == intOneRowGraphCount - 1)
                                    {
                                        TP.Controls.Add(new LiteralControl("</tr>"));
                                        intGraphsCount = 0;
                                    }
                                    else
                                    {
                                        intGraphsCount = intGraphsCount + 1;
                                    }
                                }

                                if (!string.IsNullOrEmpty(strJsonReturn))
                                {
                                    // The parsed table keeps the source column names, which the
                                    // pie total below relies on after the JSON text itself has
                                    // been renamed.
                                    dt = JsonStringToDataTable(strJsonReturn);
                                    if (strDisplayType.ToLower() == "graph")
                                    {
                                        // A first cell reading data not found, in any case, is the
                                        // source's empty marker and gets a message cell instead of
                                        // a chart.
                                        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString().ToLower() != "data not found")
                                        {
                                            int grandTotal = 0;
                                            if (strGraphType.ToLower() != "odometer")
                                            {
                                                // The first three column names become x, y and name
                                                // by plain text replacement across the whole JSON
                                                // string, so the chart script sees fixed keys
                                                // whatever the source calls them; Month, Sales,
                                                // Region become x, y, name. Any other occurrence of
                                                // the same text in the string is replaced as well.
                                                string strColName = string.Empty;

                                                strColName = dt.Columns[0].ColumnName.ToString();
                                                strJsonReturn = strJsonReturn.Replace(strColName, "x");
                                                strColName = dt.Columns[1].ColumnName.ToString();
                                                strJsonReturn = strJsonReturn.Replace(strColName, "y");

                                                if (strGraphType.ToLower() == "pie")
                                                {
                                                    for (int p = 0; p < dt.Rows.Count; p++)
                                                    {
                                                        // strColName is the second column here, so this sums
                                                        // the y values, each truncated toward zero by the
                                                        // int cast: 10.6 and 5.5 give 15. A non-numeric
                                                        // value throws FormatException and the outer catch
                                                        // ends tab building.
                                                        grandTotal = grandTotal + (int)Convert.ToDecimal(dt.Rows[p][strColName]);
                                                    }
                                                }

                                                // Needs at least three columns; the name column is
                                                // what the line, stacked and clustered builders
                                                // group series by.
                                                strColName = dt.Columns[2].ColumnName.ToString();
                                                strJsonReturn = strJsonReturn.Replace(strColName, "name");

                                                // Line, stacked and clustered types are rebuilt into
                                                // series arrays; other types such as pie are passed
                                                // on as the renamed JSON.
                                                if (strGraphType.ToLower() == "line")
                                                {
                                                    strJsonReturn = LineGraphJSON(strJsonReturn);
                                                }

                                                if (strGraphType.ToLower() == "stackedcolumn")
                                                {
                                                    strJsonReturn = ReturnStackedColumnGraphJSON(strJsonReturn);
                                                }
                                                if (strGraphType.ToLower() == "stackedcolumns")
                                                {
                                                    strJsonReturn = ReturnStackedColumnsGraphJSON(strJsonReturn);
                                                }

                                                if (strGraphType.ToLower() == "clusteredcolumn")
                                                {
                                                    strJsonReturn = ReturnClusteredColumnGraphJSON(strJsonReturn);
                                                }
                                            }
                                            else
                                            {
                                                // Odometer data must carry Total and AssetCount
                                                // columns in its first row; odometer JSON is not
                                                // renamed.
                                                intTotal = Convert.ToInt32(dt.Rows[0]["Total"]);
                                                intAverage = intTotal / 3;
                                                intAssetCount = Convert.ToInt32(dt.Rows[0]["AssetCount"]);
                                            }

                                            if (intGraphsCount == 0)
                                            {
                                                TP.Controls.Add(new LiteralControl("<tr>"));
                                            }

                                            if (strGraphType.ToLower() == "pie")
                                            {
                                                // The cell id divGraph plus the row index is the
                                                // element the registered script draws into; the pie
                                                // variant also shows the computed total.
                                                TP.Controls.Add(new LiteralControl(@"<td class=""auto-style2""  style=""padding-bottom: 12px;width:33%;""> <div id=""divGraph" + l + @""" style=""height: 200px; width: 80%;""></div><label style=""font-weight: bold;"">Total : " + grandTotal + @"</label></td>"));
                                            }
                                            else
                                            {
                                                TP.Controls.Add(new LiteralControl(@"<td class=""auto-style2"" style=""width:33%;""> <div id=""divGraph" + l + @""" style=""height: 200px; width: 80%;""></div></td>"));
                                            }

                                            if (intGraphsCount == intOneRowGraphCount - 1)
                                            {
                                                TP.Controls.Add(new LiteralControl("</tr>"));
                                                intGraphsCount = 0;
                                            }
                                            else
                                            {
                                                intGraphsCount = intGraphsCount + 1;
                                            }

                                            if (strGraphType.ToLower() == "odometer")
                                            {
                                                // Script keys include the row index, so each graph
                                                // keeps its own registration; the JSON, name and
                                                // month flag are embedded in single quotes inside
                                                // the script text.
                                                ClientScript.RegisterClientScriptBlock(this.GetType(), "loadOdometerGraph" + l.ToString(), "<script language='javascript'>$(document).ready(function() {loadOdometerGraph('divGraph" + l + "','" + intTotal + "','" + intAssetCount + "','" + intAverage + "');});</script>");
                                            }
                                            else
                                            {
                                                ClientScript.RegisterClientScriptBlock(this.GetType(), "loadDynamicGraph" + l.ToString(), "<script language='javascript'>$(document).ready(function() {loadDynamicGraph('" + strJsonReturn + "','divGraph" + l + "','" + strGraphType + "','" + strGraphName + "','" + strIsMonthInclude.ToUpper() + "');});</script>");
                                            }

                                        }
                                        else if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString().ToLower() == "data not found")
                                        {
                                            if (intGraphsCount == 0)
                                            {
                                                TP.Controls.Add(new LiteralControl("<tr>"));
                                            }
                                            TP.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Data not found</label></td>"));

                                            if (intGraphsCount == intOneRowGraphCount - 1)
                                            {
                                                TP.Controls.Add(new LiteralControl("</tr>"));
                                                intGraphsCount = 0;
                                            }
                                            else
                                            {
                                                intGraphsCount = intGraphsCount + 1;
                                            }
                                        }
                                    }
                                    else if (strDisplayType.ToLower() == "other")
                                    {
                                        // Non-chart output: tabular and leveltabular become HTML
                                        // tables and content becomes raw text, all placed through
                                        // the same row layout.
                                        if (intGraphsCount == 0)
                                        {
                                            TP.Controls.Add(new LiteralControl("<tr>"));
                                        }
                                        if (strGraphType.ToLower() == "tabular")
                                        {
                                            strJsonReturn = strJsonReturn.Replace(@"\", string.Empty);
                                            DataTable tblJSON = JsonStringToDataTable(strJsonReturn);
                                            // Columns that are empty in every row are dropped
                                            // before the table is rendered.
                                            tblJSON = RemoveBlankColumns(tblJSON);
                                            string strTableHtml = ConvertDatatableToHtmlTable(tblJSON, strGraphName, false);
                                            TP.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;\">" + strTableHtml + "</div></td>"));
                                        }
                                        else if (strGraphType.ToLower() == "content")
                                        {
                                            // Content extraction expects a single object whose
                                            // second field holds the text:
                                            // {"Id":"1","Text":"Hello"} splits on "," into two
                                            // chunks, the second splits on ":" into Text and
                                            // Hello"}, and dropping the last two characters leaves
                                            // Hello. Fewer than two fields throws and ends tab
                                            // building.
                                            string strContent = string.Empty;
                                            string[] jsonJunks;
                                            if (!string.IsNullOrEmpty(strJsonReturn))
                                            {
                                                DataTable tblJSON = JsonStringToDataTable(strJsonReturn);
                                                string val = "\"";
                                                jsonJunks = strJsonReturn.Split(new string[] { val + "," + val }, StringSplitOptions.None);
                                                string[] keyval = jsonJunks[1].Split(new string[] { val + ":" + val }, StringSplitOptions.None);
                                                strContent = keyval[1].Substring(0, keyval[1].Length - 2);
                                            }
                                            TP.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;overflow-y: scroll;\">" + strContent + "</div></td>"));
                                        }
                                        else if (strGraphType.ToLower() == "leveltabular")
                                        {
                                            strJsonReturn = strJsonReturn.Replace(@"\", string.Empty);
                                            DataSet tbljsonSet = new DataSet();
                                            DataTable tblJSON = JsonStringToDataTable(strJsonReturn);

                                            // Level tables skip blank-column removal;
                                            // ConvertDatatableToHtmlTable adds the Back row or the
                                            // per-cell click handlers according to
                                            // IsDisplayBackButton.
                                            string strTableHtml = ConvertDatatableToHtmlTable(tblJSON, strGraphName, true);
                                            TP.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;\">" + strTableHtml + "</div></td>"));
                                        }
                                        if (intGraphsCount == intOneRowGraphCount - 1)
                                        {
                                            TP.Controls.Add(new LiteralControl("</tr>"));
                                            intGraphsCount = 0;
                                        }
                                        else
                                        {
                                            intGraphsCount = intGraphsCount + 1;
                                        }
                                    }

                                }

                            }
                        }

                        // Closes the last row and the background table opened before the loop.
                        if (strIsDefault != "1")
                        {
                            if (intGraphsCount < intOneRowGraphCount)
                            {
                                TP.Controls.Add(new LiteralControl("</tr>"));
                                TP.Controls.Add(new LiteralControl("</table>"));
                            }
                        }


                        // strFilter still holds the tab's Filter column here; a non-empty value
                        // shows the filter icon, buttons and panel and builds one accordion pane
                        // per <!>-separated entry.
                        if (!string.IsNullOrEmpty(strFilter))
                        {
                            save_value.Style.Add("display", "initial");
                            DataSet stateds = new DataSet();

                            string DynamicFillerKeys = string.Empty;

                            if (!string.IsNullOrEmpty(strFilter))
                            {
                                AccordionPane accordionpane = new AjaxControlToolkit.AccordionPane();
                                DynamicFillerKeys = strFilter;
                                // The tab's raw filter definition is kept in ViewState under
                                // DashboardFilterKeys.
                                ViewState["DashboardFilterKeys"] = DynamicFillerKeys;
                                if (!string.IsNullOrEmpty(DynamicFillerKeys))
                                {
                                    divFilterIcon.Visible = true;
                                    btnDiv.Visible = true;
                                    panelFilter.Visible=true; 


                                    // Example: PERIOD<!>select Id, Name from T yields a date-range
                                    // pane followed by one checkbox pane filled from that query.
                                    List<string> lstDynamicFillerKeys = DynamicFillerKeys.Split(new[] { "<!>" }, StringSplitOptions.None).ToList();
                                    for (int filterIndex = 0; filterIndex < lstDynamicFillerKeys.Count; filterIndex++)
                                    {
                                        strFilter = lstDynamicFillerKeys[filterIndex];

                                        // @UserAreaId in a filter query is replaced with the
                                        // session UserAreaID before the query runs.
                                        strFilter = strFilter.Replace("@UserAreaId", strUserAreaId);

                                        if (strFilter.ToUpper() == "PERIOD")
                                        {
                                            string strFromDate = string.Empty;
                                            string strToDate = string.Empty;

                                            // During Page_Init view state has not been restored
                                            // yet, so on this path these reads find nothing and
                                            // the date boxes start empty; the same code in
                                            // getSelectedTabPanelGraphs runs after the restore and
                                            // does see saved dates.
                                            if (ViewState["DashboardFromDate"] != null)
                                            {
                                                strFromDate = (string)ViewState["DashboardFromDate"];
                                            }
                                            if (ViewState["DashboardToDate"] != null)
                                            {
                                                strToDate = (string)ViewState["DashboardToDate"];
                                            }

                                            accordionpane = new AjaxControlToolkit.AccordionPane();
                                            accordionpane.ID = "AccordionPane" + DynamicFillerKeys;
                                            accordionpane.HeaderContainer.Controls.Add(new LiteralControl("<label style=\"font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px\">From Date - To Date</label>"));
                                            // Saved dates are attribute-encoded so a quote in them
                                            // cannot end the value attribute early.
                                            accordionpane.ContentContainer.Controls.Add(new LiteralControl(@"From Date:<br><input type=""text"" class=""txtbox"" style=""width: 130px""  name=""FromDate"" id=""FromDate"" value=""" + System.Web.HttpUtility.HtmlAttributeEncode(strFromDate) + @"""><br>To Date:<br><input type=""text"" class=""txtbox"" name=""ToDate"" id=""ToDate"" style=""width: 130px"" value=""" + System.Web.HttpUtility.HtmlAttributeEncode(strToDate) + @""">"));
                                            accordion.Panes.Add(accordionpane);
                                        }
                                        else
                                        {
                                            accordionpane = new AjaxControlToolkit.AccordionPane();
                                            // Checkbox panes are named by their position in the
                                            // filter list.
                                            accordionpane.ID = "AccordionPane" + filterIndex.ToString();

                                            OdbcConnection OdbcCon1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                            sqlQuery = string.Empty;

                                            sqlQuery = strFilter;
                                            // The entry is run as a query: column 0 becomes the
                                            // checkbox key, column 1 the label, and column 1's
                                            // name the pane header. With no result table both
                                            // names stay empty and the pane gets no items.
                                            stateds = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQuery);

                                            string KeyId = string.Empty;
                                            string KeyValue = string.Empty;
                                            if (stateds.Tables.Count != 0)
                                            {
                                                KeyId = stateds.Tables[0].Columns[0].ColumnName;
                                                KeyValue = stateds.Tables[0].Columns[1].ColumnName;
                                            }

                                            accordionpane.HeaderContainer.Controls.Add(new LiteralControl("<label style=\"font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px\">" + KeyValue + "</label>"));
                                            accordionpane.ContentContainer.Controls.Add(new LiteralControl("<div style=\"height: 360px;\"><ul>"));

                                            int iCount = 1;
                                            string CheckedFilterCriteria = string.Empty;

                                            // CheckedFilterCriteria has the form
                                            // Key:v1,v2_Key2:v3, as written by btnFilter_Click;
                                            // the loop stops at the pair whose key matches this
                                            // pane's key column, ignoring case, and keeps its
                                            // comma list of values in KeyValues.
                                            if (ViewState["CheckedFilterCriteria"] != null)
                                            {
                                                CheckedFilterCriteria = (string)ViewState["CheckedFilterCriteria"];
                                            }

                                            string[] filterCriteria = null;
                                            string[] filtercriterianames = null;
                                            string KeyName = string.Empty;
                                            string KeyValues = string.Empty;
                                            if (!string.IsNullOrEmpty(CheckedFilterCriteria))
                                            {
                                                filterCriteria = CheckedFilterCriteria.Split('_');

                                                foreach (string filter in filterCriteria)
                                                {
                                                    filtercriterianames = filter.Split(':');
                                                    if (filtercriterianames.Count() > 0)
                                                    {
                                                        KeyName = filtercriterianames[0];
                                                        KeyValues = filtercriterianames[1];

                                                        if (KeyName.ToLower() == KeyId.ToLower())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (stateds.Tables.Count != 0)
                                            {

                                                foreach (DataRow dr in stateds.Tables[0].Rows)
                                                {

                                                    // Each checkbox value is the key column name, an
                                                    // underscore and the row key, for example StateId_7;
                                                    // btnFilter_Click splits posted values at the
                                                    // underscore. A box starts checked when its key is
                                                    // in the saved comma list.
                                                    if (KeyValues.Split(',').Contains(dr[KeyId].ToString()))
                                                    {
                                                        accordionpane.ContentContainer.Controls.Add(new System.Web.UI.LiteralControl("<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" + KeyValue + @"' id=""" + KeyValue + iCount + @"""  class='dCheckBoxClasss'  value=""" + KeyId + "_" + dr[KeyId] + @""" checked>" + dr[KeyValue] + "</li>"));
                                                    }
                                                    else
                                                    {
                                                        accordionpane.ContentContainer.Controls.Add(new System.Web.UI.LiteralControl("<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" + KeyValue + @"' id=""" + KeyValue + iCount + @"""  class='dCheckBoxClasss'  value=""" + KeyId + "_" + dr[KeyId] + @""">" + dr[KeyValue] + "</li>"));
                                                    }
                                                    iCount++;
                                                }
                                            }

                                            accordionpane.ContentContainer.Controls.Add(new LiteralControl("</ul></div>"));

                                            accordion.Panes.Add(accordionpane);
                                        }
                                    }
                                }
                                else
                                {
                                    divFilterIcon.Visible = false;
                                    btnDiv.Visible = false;
                                    panelFilter.Visible = false; 

                                }
                            }
                        }
                        else
                        {
                            divFilterIcon.Visible = false;
                            btnDiv.Visible = false;
                            panelFilter.Visible = false; 
                        }
                    }


                    TabContainer1.Tabs.Add(TP);
                    TabContainer1.ActiveTabIndex = 0;
                }
            }
            // Saved for the postback handlers, which look up the active tab's query and filter
            // definition here.
            Session["dtTabDetails"] = dtTabDetails;
        }
        catch (Exception ex)
        {
            // Logs and stops; tabs after the failing one are not added in this request.
            WriteToLog("CreateDynamicTabs():Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Turns the renamed x/y/name JSON into a client script array of line series, one per distinct
    /// name, each with its data points and a line color. The output is script text rather than
    /// strict JSON: strings use backticks, keys are unquoted and month values become new Date(...)
    /// calls. Errors are logged and the method still returns.
    /// </summary>
    protected string LineGraphJSON(string json)
    {
        isNamePresent = true;
        string returnJSON = string.Empty;
        // Palette indexed by series position; i wraps back to 0 when it reaches the array length,
        // so colors repeat after the last entry.
        string[] colors = new string[] {"Black", "Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple",
            "Black", "Red", "Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple"};
        int i = 0;
        int JsonColorCount = colors.Length;

        try
        {
            DataTable dtJSON = JsonStringToDataTable(json);

            DataView view = new DataView(dtJSON);
            DataTable DistinctColumns = new DataTable();
            // Distinct names in first-seen order; each becomes one series.
            DistinctColumns = view.ToTable(true, new string[] { "name" });
            int emptyNameCount = 0;
            string distinctName = string.Empty;

            for (int k = 0; k < DistinctColumns.Rows.Count; k++)
            {
                distinctName = DistinctColumns.Rows[k][0].ToString();
                if (string.IsNullOrEmpty(distinctName))
                {
                    // Counts empty names; when every name is empty, isNamePresent is cleared after
                    // the loop.
                    emptyNameCount++;
                }

                if (i == JsonColorCount)
                {
                    i = 0;
                }

                returnJSON += ",{type:`line`,name:`" + DistinctColumns.Rows[k][0] + "`,dataPoints:[";

                string AllDataPoint = string.Empty;
                // Rows of this series, selected with a DataTable filter expression that puts the
                // name inside single quotes.
                DataRow[] arrRecords = dtJSON.Select("name='" + DistinctColumns.Rows[k][0] + "'");

                if (arrRecords != null)
                {
                    foreach (DataRow newRow in arrRecords)
                    {
                        string date = string.Empty;
                        // x values with a hyphen are treated as Mmm-YYYY and turned into a Date
                        // call by ReturnDate, so MAR-YYYY becomes new Date(YYYY, 02, 1); other x
                        // values are written unchanged.
                        if (newRow["x"].ToString().Contains("-"))
                        {
                            date = ReturnDate(newRow["x"].ToString());
                        }
                        else
                        {
                            date = newRow["x"].ToString() ?? "";
                        }

                        AllDataPoint += "," + @"{ x:" + date + ", y:" + newRow["y"] + " }";
                    }
                }

                if (!string.IsNullOrEmpty(AllDataPoint))
                {
                    // Drops the leading comma left by the prefix-comma pattern; the series list
                    // below is trimmed the same way.
                    AllDataPoint = AllDataPoint.Substring(1);
                }

                returnJSON += AllDataPoint + "]" + ",lineColor:`" + colors[i] + "`}";
                i++;

            }

            if (emptyNameCount == DistinctColumns.Rows.Count)
            {
                isNamePresent = false;
            }

            if (!string.IsNullOrEmpty(returnJSON))
            {
                // No series yields an empty string rather than an empty array.
                returnJSON = @"[" + returnJSON.Substring(1) + "]";
            }
        }
        catch (Exception ex)
        {
            WriteToLog("LineGraphJSON():Exception ----  ", ex.ToString());
        }

        return returnJSON;
    }

    /// <summary>
    /// Builds a two-series stacked column chart from the name column: for each row after the first,
    /// the upper series shows that row's value and the lower series the running sum of all earlier
    /// rows, labelled with the row's y text. Values 10, 5, 3 labelled A, B, C give bars B (base 10,
    /// top 5) and C (base 15, top 3); the first row only feeds the base. The base series comes
    /// first, and the top series is Indigo.
    /// </summary>
    protected string ReturnStackedColumnGraphJSON(string json)
    {
        string returnJSON = string.Empty;
        string PlusStackJSON = string.Empty;
        string MinusStackJSON = string.Empty;
        int runningTotal = 0;

        DataTable dtJSON = JsonStringToDataTable(json);

        try
        {
            // Columns empty in every row are removed first; the y and name columns must remain for
            // the lookups below.
            dtJSON = RemoveBlankColumns(dtJSON);

            PlusStackJSON = "{\ttype: \"stackedColumn\"," +
                            "dataPoints: [";

            MinusStackJSON = "{\ttype: \"stackedColumn\"," +
                             "dataPoints: [";
            for (int k = 0; k < dtJSON.Rows.Count; k++)
            {
                if (k != 0)
                {
                    // Convert.ToInt32 needs whole numbers in the name column; text such as 2.5
                    // throws, the error is logged and the method returns an empty string because
                    // returnJSON is only assigned after the loop.
                    runningTotal = runningTotal + Convert.ToInt32(dtJSON.Rows[k - 1]["name"]);
                    PlusStackJSON += "{y:" + dtJSON.Rows[k]["name"].ToString() + ", label:\"" + dtJSON.Rows[k]["y"].ToString() + "\"},";
                    MinusStackJSON += "{y:" + runningTotal + ", label:\"" + dtJSON.Rows[k]["y"].ToString() + "\"},";
                }
            }
            PlusStackJSON = PlusStackJSON + "],color:\"Indigo\"},";
            MinusStackJSON = MinusStackJSON + "]},";

            returnJSON = "[" + MinusStackJSON + PlusStackJSON + "]";
        }
        catch (Exception ex)
        {
            WriteToLog("ReturnStackedColumnGraphJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("ReturnStackedColumnGraphJSON():Details Exception ----  ", ex.ToString());
        }

        return returnJSON;
    }

    /// <summary>
    /// Builds one stacked column series per run of equal y values: rows are read in order and a new
    /// series starts whenever y differs from the previous row, so the source must be sorted by y
    /// for each series to be whole. Each point takes its height from name and its position from x.
    /// Rows (1,A,10),(2,A,12),(1,B,4) give series A with two points and series B with one.
    /// </summary>
    protected string ReturnStackedColumnsGraphJSON(string json)
    {
        string returnJSON = string.Empty;
        string Color = string.Empty;
        string xValue = string.Empty;
        string yValue = string.Empty;
        string nameValue = string.Empty;
        string OldName = string.Empty;

        string[] colors = new string[] {"Black", "Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple",
            "Black", "Red", "Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple",
            "Aqua","Yellow","Tomato","RebeccaPurple","Lime","Crimson","DodgerBlue","HotPink","RoyalBlue","SpringGreen","Red"};


        int i = 0;
        int JsonColorCount = colors.Length;

        try
        {
            DataTable dtJSON = JsonStringToDataTable(json);

            // The color index advances on every row, not every series, so a series takes the color
            // of its first row: in the example, series B starts at row 2 and gets Blue.
            for (int k = 0; k < dtJSON.Rows.Count; k++)
            {
                if (i == JsonColorCount)
                {
                    i = 0;
                }
                Color = colors[i].ToString();
                xValue = dtJSON.Rows[k]["x"].ToString();
                nameValue = dtJSON.Rows[k]["name"].ToString();
                yValue = dtJSON.Rows[k]["y"].ToString();

                string newJSON = string.Empty;

                newJSON = xValue;

                // A changed y closes the open series, when there is one, and opens a new series
                // named by that y value.
                if (yValue != OldName)
                {
                    OldName = string.Empty;
                    if (string.IsNullOrEmpty(OldName) && !string.IsNullOrEmpty(returnJSON))
                    {
                        returnJSON = returnJSON + "]},";
                    }

                    returnJSON = returnJSON + "{	type: \"stackedColumn\",showInLegend: true,color:  \" " + Color + "\", name: \"" + yValue + "\"," +
                                                "dataPoints: [";
                }


                returnJSON = returnJSON + " { y: " + nameValue + ", x: " + newJSON + " },";
                OldName = yValue;
                i++;
            }

            // Closes the last series and wraps everything in brackets; no rows leaves an empty
            // string.
            if (!string.IsNullOrEmpty(returnJSON))
            {
                returnJSON = returnJSON + "]}";
                returnJSON = @"[" + returnJSON + "]";
            }
        }
        catch (Exception ex)
        {
            WriteToLog("ReturnStackedColumnsGraphJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("ReturnStackedColumnGraphJSON():Details Exception ----  ", ex.ToString());
        }

        return returnJSON;

    }

    /// <summary>
    /// Builds one column series per distinct name, shown in brackets as the series name (A becomes
    /// [A]), with points whose height is y and whose label is x. The k-th distinct name takes
    /// colors[k].
    /// </summary>
    protected string ReturnClusteredColumnGraphJSON(string json)
    {
        string returnJSON = string.Empty;
        string Color = string.Empty;
        string xValue = string.Empty;
        string yValue = string.Empty;
        string nameValue = string.Empty;
        string OldName = string.Empty;

        string[] colors = new string[] {"Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple",
            "Black", "Red", "Green", "Blue", "Chocolate","BlueViolet",
            "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue",
            "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink",
            "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue",
            "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple"};

        try
        {
            DataTable dtJSON = JsonStringToDataTable(json);

            DataView view = new DataView(dtJSON);
            DataTable DistinctColumns = view.ToTable(true, new string[] { "name" });

            for (int k = 0; k < DistinctColumns.Rows.Count; k++)
            {
                returnJSON = returnJSON + ",{type: \"column\",name:\"[" + DistinctColumns.Rows[k][0] + "]\"," + "dataPoints: [";
                string AllDataPoint = string.Empty;
                // Same single-quoted filter expression as in LineGraphJSON to gather this name's
                // rows.
                DataRow[] arrRecords = dtJSON.Select("name='" + DistinctColumns.Rows[k][0] + "'");
                if (arrRecords != null)
                {
                    foreach (DataRow newRow in arrRecords)
                    {
                        AllDataPoint = AllDataPoint + ",{ y:" + newRow["y"] + ", label:\"" + newRow["x"].ToString() + "\"}";
                    }
                }

                if (!string.IsNullOrEmpty(AllDataPoint))
                {
                    AllDataPoint = AllDataPoint.Substring(1);
                }

                returnJSON = returnJSON + AllDataPoint + "]" + ",color:\"" + colors[k] + "\"}";
            }

            if (!string.IsNullOrEmpty(returnJSON))
            {
                returnJSON = "[" + returnJSON.Substring(1) + "]";
            }
        }
        catch (Exception ex)
        {
            WriteToLog("ReturnClusteredColumnGraphJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("ReturnClusteredColumnGraphJSON():Details Exception ----  ", ex.ToString());
        }
        return returnJSON;
    }

    /// <summary>
    /// Removes each column whose cells are all null or empty text, changing and returning the same
    /// table. Columns are visited from last to first so removing one never shifts a column not yet
    /// checked. The count of blank cells from Compute is compared with the row count to decide.
    /// </summary>
    protected DataTable RemoveBlankColumns(DataTable dtJSON)
    {
        try
        {
            for (int i = dtJSON.Columns.Count - 1; i >= 0; i--)
            {
                int EmptyCount = Convert.ToInt32(dtJSON.Compute("COUNT(" + "[" + dtJSON.Columns[i].ColumnName + "])", "[" + dtJSON.Columns[i].ColumnName + "] = NULL or [" + dtJSON.Columns[i].ColumnName + "] = ''"));
                if (EmptyCount == dtJSON.Rows.Count)
                {
                    dtJSON.Columns.Remove(dtJSON.Columns[i].ColumnName ?? "");
                }
                dtJSON.AcceptChanges();
            }
        }
        catch (Exception ex)
        {
            WriteToLog("RemoveBlankColumns():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("RemoveBlankColumns():Details Exception ----  ", ex.ToString());
        }
        return dtJSON;
    }

    /// <summary>
    /// Converts Mmm-YYYY text, with the month abbreviation in any case, into a script Date
    /// constructor with a zero-based month: Aug-YYYY becomes new Date(YYYY, 07, 1). An unknown
    /// month leaves an empty string; text without a hyphen throws inside the try and also returns
    /// an empty string.
    /// </summary>
    protected string ReturnDate(string month)
    {
        string returnDate = string.Empty;
        try
        {
            string[] stringJunks;
            string year;
            string monthInWords;

            stringJunks = month.Split('-');
            year = "new Date(" + stringJunks[1];
            monthInWords = stringJunks[0].ToUpper();

            switch (monthInWords)
            {
                case "JAN":
                    returnDate = year + ", 00, 1)";
                    break;
                case "FEB":
                    returnDate = year + ", 01, 1)";
                    break;
                case "MAR":
                    returnDate = year + ", 02, 1)";
                    break;
                case "APR":
                    returnDate = year + ", 03, 1)";
                    break;
                case "MAY":
                    returnDate = year + ", 04, 1)";
                    break;
                case "JUN":
                    returnDate = year + ",05, 1)";
                    break;
                case "JUL":
                    returnDate = year + ", 06, 1)";
                    break;
                case "AUG":
                    returnDate = year + ", 07, 1)";
                    break;
                case "SEP":
                    returnDate = year + ", 08, 1)";
                    break;
                case "OCT":
                    returnDate = year + ", 09, 1)";
                    break;
                case "NOV":
                    returnDate = year + ", 10, 1)";
                    break;
                case "DEC":
                    returnDate = year + ", 11, 1)";
                    break;
            }
        }
        catch (Exception ex)
        {
            WriteToLog("ReturnDate():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("ReturnDate():Details Exception ----  ", ex.ToString());
        }
        return returnDate;
    }

    /// <summary>
    /// Parser for a flat JSON array of objects with quoted keys, returning every value as a string.
    /// The text loses every [ and ], is split into objects at },{, and each object is split into
    /// pairs at a comma followed by a quote; the key is the text before the first colon minus its
    /// closing quote, the value is everything after it with quotes removed.
    /// [{"a":"1","b":"2"},{"a":"3","b":"4"}] gives columns a and b and rows (1,2) and (3,4). Null
    /// input throws before the try.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        // The literal (rps) is replaced with a currency symbol before parsing, so the symbol
        // appears in the resulting column names and values.
        jsonString = jsonString.Replace("(rps)", "(₹)");
        string val = "\"";
        DataTable dt = new DataTable();
        try
        {
            // Splitting works on raw text, so values are expected to be free of brackets, braces
            // and the sequence comma-quote.
            string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            List<string> ColumnsName = new List<string>();

            foreach (string jp in jsonParts)
            {
                string propData;
                propData = jp;
                propData = jp.Replace("{", "").Replace("}", "");
                string[] keyVals = propData.Split(new string[] { @"," + val }, StringSplitOptions.None);
                foreach (string keyVal in keyVals)
                {
                    try
                    {
                        int idx = keyVal.IndexOf(":");
                        // idx - 1 drops the key's closing quote: in "a":"1" the colon is at 3,
                        // Substring(0, 2) gives "a, and removing quotes leaves a. Empty input has
                        // no colon, so Substring throws, the rethrown error reaches the outer
                        // catch, and an empty table is returned.
                        string key = keyVal.Substring(0, idx - 1).Replace(val, "");
                        if (!ColumnsName.Contains(key))
                        {
                            ColumnsName.Add(key);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", keyVal));
                    }
                }
                // Columns come from the first object only; a key that appears only in later
                // objects is dropped, because setting it on the row throws and the empty catch
                // below ignores it.
                break; // comment if you want to process all rows
            }

            foreach (string columnName in ColumnsName)
            {
                dt.Columns.Add(columnName);
            }

            foreach (string jp in jsonParts)
            {
                string propData;
                propData = jp;
                propData = jp.Replace("{", "").Replace("}", "");
                string[] keyVals = propData.Split(new string[] { @"," + val }, StringSplitOptions.None);
                DataRow dr = dt.NewRow();
                foreach (string keyVal in keyVals)
                {
                    try
                    {
                        int idx = keyVal.IndexOf(":");
                        string key = keyVal.Substring(0, idx - 1).Replace(val, "");
                        // Everything after the first colon is the value, so a value such as 10:30
                        // keeps its colon; unquoted numbers are taken as they are.
                        string value = keyVal.Substring(idx + 1).Replace(val, "");

                        // dr[key] throws for a key that is not a column; the empty catch skips
                        // that pair and keeps the rest of the row.
                        dr[key] = value;
                    }
                    catch (Exception)
                    {
                    }
                }
                dt.Rows.Add(dr);
            }
        }
        catch (Exception ex)
        {
            WriteToLog("JsonStringToDataTable():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("JsonStringToDataTable():Details Exception ----  ", ex.ToString());
        }
        return dt;
    }

    /// <summary>
    /// Returns an HTML string: an optional bold centered title, then a table whose tbody scrolls
    /// inside a fixed size. Header cells show column names with underscores as spaces, so
    /// Asset_Name becomes Asset Name. For level tables, the Back row or the per-cell
    /// PersonViewModel handler depends on IsDisplayBackButton; plain tables get neither. Errors are
    /// logged and the HTML built so far is returned.
    /// </summary>
    protected string ConvertDatatableToHtmlTable(DataTable dt, string tableHeader, bool IsLevelTabular)
    {
        string val = "\"";

        string strReportHeader = @"" + val + @"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + @"" + val + @"";
        string strTable = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(tableHeader))
            {
                strTable = "<label style=\" font-size:13px;" +
                   "font-family:arial,helvetica,sans-serif;" +
                   "font-weight:bold;" +
                   "display: block;text-align: center;\" >" + tableHeader + "</label>";
            }
            strTable = strTable + "<table style=\"border-collapse: collapse;width:80%;overflow-x:auto\">" + "<tbody style=\"height: 168px;" +
                "overflow-y: auto;" +
                "display: inline-block;" +
                "width: 385px;" +
                " overflow-x: auto;\">";

            // The Back row appears only in drill-down mode, set by GetSelectedFilters.
            if (IsLevelTabular && IsDisplayBackButton)
            {
                strTable = strTable + "<tr>" + "<td> <input type=\"button\"  value=\"Back\"  OnClick=\"btnBack_click()\" />" + "</td></tr>";
            }

            strTable = strTable + "<tr>";
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                strTable = strTable + "<th style=\"border: 1px solid #dddddd;" +
                    "color:#464444;" +
                    "\tfont-weight:bold;" +
                    "\ttext-align:center;" +
                    "\tfont-size:10px;" +
                    "\tfont-family:Verdana,Arial,Helvetica,sans-serif;" +
                    "\tbackground-color:#F7F9FB; padding: 7px;\">" + (dt.Columns[i].ColumnName).Replace("_", " ") + "</th>";
            }
            strTable = strTable + "</tr>";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strTable = strTable + "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Clickable cells appear only for level tables outside drill-down mode.
                    if (IsLevelTabular && !IsDisplayBackButton)
                    {
                        strTable = strTable + "<td onclick=PersonViewModel(this); style=\" font-size:10px;" +
                            "\t\tfont-family:Verdana,Arial,Helvetica,sans-serif;" +
                            "border: 1px solid #dddddd; padding: 7px;\">" + dt.Rows[i][j].ToString() + " </td>";
                    }
                    else
                    {
                        strTable = strTable + "<td style=\" font-size:10px;" +
                            "\tfont-family:Verdana,Arial,Helvetica,sans-serif;" +
                            "border: 1px solid #dddddd; padding: 7px;\">" + dt.Rows[i][j].ToString() + " </td>";
                    }

                }
                strTable = strTable + "</tr>";
            }
            strTable = strTable + "</tbody></table>";
        }
        catch (Exception Ex)
        {
            WriteToLog("ConvertDatatableToHtmlTable():Exception ----  ", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
            WriteToLog("ConvertDatatableToHtmlTable():Exception ----  ", Ex.ToString());
        }
        return strTable;
    }

    /// <summary>
    /// Rebuilds the dynamic tabs on every request, postbacks included, when the IsGraphDisplay
    /// setting reads TRUE in any case. Dynamic panels must exist by Init so ASP.NET can restore
    /// their view state and raise events such as the tab change against them.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strDashboardFilterOptions = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where id='IsGraphDisplay'");
        if (!string.IsNullOrEmpty(strDashboardFilterOptions))
        {
            if (strDashboardFilterOptions.ToUpper().Equals("TRUE"))
            {
                CreateDynamicTabs(sender, e);
            }
        }
    }

    /// <summary>
    /// Fetches the text at strGraphUrl with an Accept header of application/json and returns it, or
    /// an empty string on any failure, including a non-success status, which GetStringAsync raises
    /// as an exception. The full response is logged. The GraphExeStmt column therefore holds a URL.
    /// </summary>
    public async Task<string> getJsonData(string strGraphUrl)
    {
        string strGraphData = string.Empty;
        try
        {
            // This sets the protocols for every outgoing connection in the application domain, not
            // just this request, and it is set again on every call.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            // A new client per call, disposed when the using block ends.
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var stringTask = client.GetStringAsync(strGraphUrl);
                // ConfigureAwait(false) lets the continuation run without the request context, so
                // the callers' blocking GetAwaiter().GetResult() is not left waiting on the
                // context it holds.
                string msg = await stringTask.ConfigureAwait(false);
                strGraphData = msg;
                WriteToLog("getJsonData():Get Data ----  ", strGraphData);
            }
        }
        catch (Exception ex)
        {
            String errorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.ToString();
            WriteToLog("getJsonData():Exception ----  ", errorMessage + " URL: " + strGraphUrl);
            WriteToLog("getJsonData():Details Exception ----  ", ex.ToString());
        }
        return strGraphData;
    }

    /// <summary>
    /// Returns the last twelve months, newest first, with both columns set to the upper-case
    /// MMM-YYYY label. Each pass steps to the day before monthDate and then to the 1st of that
    /// month: on day 15 the first row is the current month and the next the month before; on day 1
    /// the first row is already the previous month. Abbreviations follow the server's current
    /// culture.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        DateTime monthDate = DateTime.Now.Date;
        string strMonth = "";
        DataTable dtMonth = new DataTable("Month");
        dtMonth.Columns.Add(new DataColumn("Month", typeof(string)));
        dtMonth.Columns.Add(new DataColumn("MonthNumber", typeof(string)));

        for (int monthCount = 1; monthCount <= 12; monthCount++)
        {
            DataRow drMonth = dtMonth.NewRow();
            DateTime previousDay = monthDate.AddDays(-1);
            strMonth = previousDay.ToString("MMM") + "-" + previousDay.Year;
            if (monthCount == 2)
            {
                strPreviousMonth = strMonth;
            }
            monthDate = previousDay.AddDays(-(previousDay.Day - 1));
            drMonth["Month"] = strMonth.ToUpper();
            drMonth["MonthNumber"] = strMonth.ToUpper();
            dtMonth.Rows.Add(drMonth);
        }
        dtMonth.AcceptChanges();
        return dtMonth;
    }

    /// <summary>
    /// Page method for client script; EnableSession lets it read Session[UserId], which is passed
    /// with pmonth to DashboardChartService.getRegionwiseSales. The call and the result are logged,
    /// and any exception is logged and turned into an empty string.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();

            string Json = ObjDSC.getRegionwiseSales(pmonth, (string)System.Web.HttpContext.Current.Session["UserId"], "");
            WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + ",'') ");
            WriteToLog("JsonforFourreagion", Json);
            return Json;
        }
        catch (Exception ex)
        {
            WriteToLog("JsonforFourreagion", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Page method without session access; forwards both arguments to getStatewiseSale, logs the
    /// call and the result, and returns an empty string on any exception.
    /// </summary>
    [WebMethod]
    public static string StatewiseGraph(string pmonth, string pRegion)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string myJson = ObjDSC.getStatewiseSale(pmonth, pRegion);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", "StatewiseGraph(" + pmonth + "," + pRegion + ")");
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", myJson);
            return myJson;
        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseGraph", ex.ToString());
            return "";

        }
    }

    /// <summary>
    /// Forwards region and month to GetRegionLineChartJSON; unlike the other page methods it logs
    /// the result even after an exception, returning the initial empty string in that case.
    /// </summary>
    [WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        string myjson = "";
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            myjson = ObjDSC.GetRegionLineChartJSON(strRegion, strMonth);
        }
        catch (Exception ex)
        {
            WriteToLog("readJsonDataForRegion(string Region)", ex.ToString());
        }
        WriteToLog("readJsonDataForRegion(string Region)", myjson);
        return myjson;
    }

    /// <summary>
    /// Forwards month, region and state to getSKUwiseSale with the same logging and
    /// empty-string-on-error pattern.
    /// </summary>
    [WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, string pState)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string myJson = ObjDSC.getSKUwiseSale(pMonth, pRegion, pState);

            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", "SKUwiseGraph(" + pMonth + ", " + pRegion + "," + pState + ")");
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", myJson);
            return myJson;
        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseGraph", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Forwards the month to the service method of the same name and returns its text, or an empty
    /// string after logging any exception.
    /// </summary>
    [WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string myJson = ObjDSC.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")");
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", myJson);
            return myJson;
        }
        catch (Exception ex)
        {
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Forwards month and region to getStateNamesUnderPerticularRegion; only the region appears in
    /// the log line.
    /// </summary>
    [WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string Json = ObjDSC.getStateNamesUnderPerticularRegion(pMonth, pRegion);
            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")");
            WriteToLog("getStateNameRegionwise(string pRegion)", Json);
            return Json;
        }
        catch (Exception ex)
        {
            WriteToLog("getStateNameRegionwise", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Forwards month, region and state to getSKUNamesUnderPerticularState and returns its text, or
    /// an empty string on error.
    /// </summary>
    [WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string Json = ObjDSC.getSKUNamesUnderPerticularState(Month, Region, State);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")");
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", Json);
            return Json;
        }
        catch (Exception ex)
        {
            WriteToLog("getSKUNameStatewise", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Forwards state and region to getStatesinRegionforLinegraph, logs both arguments and the
    /// result, and returns an empty string on error.
    /// </summary>
    [WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string json = ObjDSC.getStatesinRegionforLinegraph(State, pRegion);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")");
            WriteToLog("StatewiseLineChart(string State, string pRegion)", json);
            return json;
        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseLineChart", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Forwards region, state and item to getSKUinStatesperRegionforLinegraph with the same logging
    /// and empty-string-on-error pattern.
    /// </summary>
    [WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        try
        {
            DashboardChartService ObjDSC = new DashboardChartService();
            string json = ObjDSC.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")");
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", json);
            return json;
        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseLineChart", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Appends a timestamp, a blank line, FunctionName ### ErrorMessage and another blank line to
    /// strlogFile in the Log folder under the IMPORTPATH setting, opening a database connection on
    /// every call to read that path. Every exception is swallowed: a missing IMPORTPATH row gives a
    /// null scalar and a missing Log folder makes File.Create throw, so nothing is written. Static
    /// so the page methods can call it.
    /// </summary>
    public static void WriteToLog(string FunctionName, string ErrorMessage)
    {
        try
        {

            OdbcConnection cn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            cn.Open();
            OdbcCommand cmd1 = new OdbcCommand("select name from settings where id='IMPORTPATH'", cn);
            string FilePath = cmd1.ExecuteScalar().ToString();
            cn.Close();
            FilePath = FilePath + "\\Log\\";
            FileStream fs;
            if (!File.Exists(FilePath + strlogFile))
            {
                fs = File.Create(FilePath + strlogFile);
                fs.Close();

            }
            TextWriter tw = new StreamWriter(FilePath + strlogFile, true);
            tw.WriteLine(DateTime.Now);
            tw.WriteLine();
            tw.WriteLine(FunctionName + " ### " + ErrorMessage);
            tw.WriteLine();
            tw.Close();
        }
        catch (Exception ex)
        {
            string Err = ex.Message;

        }
    }

    public void btnCreatePieChart_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Tab switch postback: hides the filter UI, records the new index in Session[SelectTabIndex]
    /// for the filter and back handlers, clears the saved checkbox and date state, and renders the
    /// tab with no region, filter or unit, which falls back to the current month.
    /// </summary>
    protected void TabContainerContent_OnActiveTabChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            divFilterIcon.Visible = false;
            btnDiv.Visible = false;
            panelFilter.Visible = false;
            TabContainer tabcont = (TabContainer)sender;
            TabPanel tab = tabcont.ActiveTab;
            int tabIndex = tabcont.ActiveTabIndex;
            Session["SelectTabIndex"] = tabIndex;

            ViewState["CheckedFilterCriteria"] = string.Empty;
            ViewState["DashboardFromDate"] = string.Empty;
            ViewState["DashboardToDate"] = string.Empty;
            getSelectedTabPanelGraphs(tab, tabIndex, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
        catch (Exception ex)
        {
            WriteToLog("TabContainerContent_OnActiveTabChanged():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("TabContainerContent_OnActiveTabChanged():Details Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Image-button handler that re-renders the active tab with the region from hdnRegionId, the
    /// filter string in Session[DashboardFilter] and the saved dates, with the Back row on for
    /// level tables. Session[SelectTabIndex] must have been set by a tab change; otherwise unboxing
    /// null throws and the handler only logs.
    /// </summary>
    public void GetSelectedFilters(object sender, ImageClickEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        try
        {
            IsDisplayBackButton = true;
            TabPanel tab;

            tab = TabContainer1.ActiveTab;
            int tabIndex = (int)Session["SelectTabIndex"];
            string strRegion = hdnRegionId.Value.ToString();
            string strFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];
            string strFromDate = string.Empty;
            if (ViewState["DashboardFromDate"] != null)
            {
                strFromDate = (string)ViewState["DashboardFromDate"];
            }
            string strToDate = string.Empty;
            if (ViewState["DashboardToDate"] != null)
            {
                strToDate = (string)ViewState["DashboardToDate"];
            }
            getSelectedTabPanelGraphs(tab, tabIndex, strRegion, strFilter, strFromDate, strToDate, string.Empty);
        }
        catch (Exception ex)
        {
            WriteToLog("GetSelectedFilters():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("GetSelectedFilters():Deatils Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Clears the region and turns the Back row off, so level tables return to clickable cells,
    /// while keeping the current filter and dates. Like GetSelectedFilters it needs
    /// Session[SelectTabIndex].
    /// </summary>
    protected void btnBack_click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {

            IsDisplayBackButton = false;
            TabPanel tab;

            tab = TabContainer1.ActiveTab;
            int tabIndex = (int)Session["SelectTabIndex"];

            string strFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];
            string strFromDate = (string)ViewState["DashboardFromDate"];
            string strToDate = (string)ViewState["DashboardToDate"];
            getSelectedTabPanelGraphs(tab, tabIndex, string.Empty, strFilter, strFromDate, strToDate, string.Empty);
        }
        catch (Exception ex)
        {
            WriteToLog("btnBack_click():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("btnBack_click():Details Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Re-renders the given tab from the query saved in Session[dtTabDetails]: fetches each graph's
    /// JSON with filter, region, dates and unit substituted into its URL, lays out cells three per
    /// row as CreateDynamicTabs does, then rebuilds the filter accordion with the saved checkbox
    /// and date state. Any exception is logged and the tab keeps whatever was added before it.
    /// </summary>
    public void getSelectedTabPanelGraphs(TabPanel activeTab, int activeTabIndex, string region, string filter, string fromDate, string toDate, string UOM)
    {
        // strFilter is the shared field: inside the loop it holds each graph's Filter names, later
        // each filter entry of the tab.
        strFilter = string.Empty;

        DataSet stateds = new DataSet();
        DataTable tblgraphs = new DataTable();
        string strUOM = string.Empty;
        try
        {
            //Current month from and to date filter settings
            DateTime currentDate = DateTime.Today;
            // Same current-month bounds as in CreateDynamicTabs; they replace fromDate or toDate
            // only when the caller passed none.
            DateTime pDate = new DateTime(currentDate.Year, currentDate.Month, 1);
            string fromDate1 = pDate.Day + "/" + getMonthInWords(pDate.Month) + "/" + pDate.Year;
            pDate = pDate.AddMonths(1);
            pDate = pDate.AddDays(-1);
            string toDate1 = DateTime.DaysInMonth(pDate.Year, pDate.Month) + "/" + getMonthInWords(pDate.Month) + "/" + pDate.Year;

            if (string.IsNullOrEmpty(fromDate))
            {
                fromDate = fromDate1;
            }
            if (string.IsNullOrEmpty(toDate))
            {
                toDate = toDate1;
            }

            OdbcDataAdapter adp;
            // Written by CreateDynamicTabs; if it is missing, Select throws and nothing is
            // rendered.
            DataTable tabDetails = (DataTable)Session["dtTabDetails"];
            string sGraphExecStmt = string.Empty;
            tblgraphs = new DataTable();
            // Matches the tab by its position in TabContainer1, which is how TabIndex was
            // recorded.
            DataRow[] arrRecords = tabDetails.Select("TabIndex=" + activeTabIndex);

            string TabContainerId = activeTab.ID.ToString();

            if (arrRecords.Count() > 0 && arrRecords != null)
            {
                // Column 3 is the graph query and column 1 the tab id, following the dtTabDetails
                // layout.
                sGraphExecStmt = arrRecords[0][3].ToString();
                adp = new OdbcDataAdapter(sGraphExecStmt, con);
                AddGraphQueryParameters(adp.SelectCommand, arrRecords[0][1].ToString(), (string)Session["UserId"]);
                DataSet DsGraph = new DataSet();
                adp.SelectCommand.CommandTimeout = 0;
                adp.Fill(DsGraph);

                //Background table
                activeTab.Controls.Add(new LiteralControl("<table cellspacing=\"10\" style=\"background-color:#F5F5F5;width:100%;\">"));
                //Load graph loop
                IsUOMApplicable = (bool)DsGraph.Tables[0].Rows[0]["IsUOMApplicable"];
                // Preselects the unit passed in, so the dropdown shows the choice that produced
                // this rendering.
                if (IsUOMApplicable)
                {
                    HtmlTableRow UOMttab = new HtmlTableRow();
                    UOMttab = CreateUOMDropdownlist(UOM);
                    activeTab.Controls.Add(UOMttab);
                }

                for (int l = 0; l < DsGraph.Tables[0].Rows.Count; l++)
                {
                    strGraphType = DsGraph.Tables[0].Rows[l]["GraphType"].ToString().ToUpper();
                    strGraphName = DsGraph.Tables[0].Rows[l]["GraphName"].ToString();
                    strDisplayType = DsGraph.Tables[0].Rows[l]["DisplayType"].ToString();
                    strGraphExecStmt = DsGraph.Tables[0].Rows[l]["GraphExeStmt"].ToString();
                    string strIsMonthInclude = DsGraph.Tables[0].Rows[l]["IsMonthInclude"].ToString();
                    strURL = DsGraph.Tables[0].Rows[l]["URL"].ToString();
                    strFilter = DsGraph.Tables[0].Rows[l]["Filter"].ToString();
                    strUOM = DsGraph.Tables[0].Rows[l]["ApplicableUOM"].ToString();
                    // The selection is narrowed per graph: when the graph lists Filter names, only
                    // criteria whose key is one of those names plus id are kept (see
                    // ReturnGraphFilter); a graph without names receives the whole selection.
                    string strGraphFilterValue = filter;
                    if (!string.IsNullOrEmpty(strFilter) && !string.IsNullOrEmpty(filter))
                    {
                        strGraphFilterValue = ReturnGraphFilter(strFilter, filter);
                    }
                    // URL rows are handled exactly as in CreateDynamicTabs: iframe for aspx pages,
                    // local file contents, or a query rendered as a table.
                    if (!string.IsNullOrEmpty(strURL))
                    {
                        if (strURL.ToLower().Contains("aspx"))
                        {
                            activeTab.Controls.Add(new LiteralControl("<tr>"));
                            Content Content5 = new Content();
                            Content5.Controls.Add(new LiteralControl(" <iframe id=\"ifurlDynamicDashboard\" runat=\"server\" class=\"ifurl\" allowtransparency=\"true\" style=\"width: 100%\"></iframe>"));
                            activeTab.Controls.Add(Content5);
                            try
                            {
                                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strURL + "');", true);
                            }
                            catch (System.Exception ex)
                            {
                                activeTab.Controls.Add(new LiteralControl("<td><label>Requested page not found</label></td>"));
                            }
                        }
                        else
                        {
                            strURL = strURL.Replace("@UserId", (string)Session["UserID"]);
                            string ReadURLDetails = string.Empty;
                            if (strURL.Contains(@":\"))
                            {
                                try
                                {
                                    ReadURLDetails = File.ReadAllText(strURL);

                                    activeTab.Controls.Add(new LiteralControl("<td><label>" + ReadURLDetails + "</label></td>"));
                                }
                                catch (System.Exception ex)
                                {
                                    activeTab.Controls.Add(new LiteralControl("<td><label>Requested file " + strURL + " not found</label></td>"));
                                }
                            }
                            else
                            {
                                try
                                {
                                    DataSet dsURL = new DataSet();
                                    adp = new OdbcDataAdapter(strURL, con);
                                    adp.SelectCommand.CommandTimeout = 0;
                                    adp.Fill(dsURL);
                                    if (dsURL != null || dsURL.Tables[0].Rows.Count != 0)
                                    {
                                        ReadURLDetails = ConvertDataTableToHTML(dsURL.Tables[0]);
                                        activeTab.Controls.Add(new LiteralControl("<td><label>" + ReadURLDetails + "</label></td>"));
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    activeTab.Controls.Add(new LiteralControl("<td><label>Failed to generate requested report</label></td>"));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The fixed key means only the first graph row registers setHeight, using
                        // this panel's ID.
                        this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "setHeight", "<script language='javascript'>$(document).ready(function() {setHeight('" + TabContainerId + "');});</script>");

                        strGraphExecStmt = strGraphExecStmt.Replace("@UserId", (string)Session["UserId"]);
                        // Values are percent-encoded before they go into the URL: StateId:7,9
                        // becomes StateId%3A7%2C9 and 1/Apr/YYYY becomes 1%2FApr%2FYYYY.
                        strGraphExecStmt = strGraphExecStmt.Replace("@Filters", Uri.EscapeDataString(strGraphFilterValue ?? string.Empty));
                        strGraphExecStmt = strGraphExecStmt.Replace("@Region", Uri.EscapeDataString(region ?? string.Empty));
                        strGraphExecStmt = strGraphExecStmt.Replace("@FromDate", Uri.EscapeDataString(fromDate ?? string.Empty));
                        strGraphExecStmt = strGraphExecStmt.Replace("@ToDate", Uri.EscapeDataString(toDate ?? string.Empty));

                        // A chosen unit applies only when the graph lists it in ApplicableUOM
                        // (case-insensitive substring) or lists none. The segment from UOM up to
                        // &TransactionType is swapped: in ...&UOM=KG&TransactionType=... &UOM sits
                        // at p, the start becomes p + 4 - 3 = p + 1 (the U), and UOM=KG is
                        // replaced by UOM= plus the escaped unit. The statement is expected to
                        // contain &UOM followed later by &TransactionType.
                        if (!string.IsNullOrEmpty(UOM))
                        {
                            if (strUOM.ToLower().Contains(UOM.ToLower()) || string.IsNullOrEmpty(strUOM))
                            {

                                int UOMStart;
                                int UOMEnd;
                                string strUomFilter;
                                UOMStart = strGraphExecStmt.IndexOf("&UOM") + "&UOM".Length;
                                if (UOMStart > 3)
                                {
                                    UOMStart = UOMStart - 3;
                                }
                                UOMEnd = strGraphExecStmt.IndexOf("&TransactionType");
                                strUomFilter = strGraphExecStmt.Substring(UOMStart, UOMEnd - UOMStart);
                                strGraphExecStmt = strGraphExecStmt.Replace(strUomFilter, "UOM=" + Uri.EscapeDataString(UOM));
                            }
                        }

                        // Same blocking fetch as in CreateDynamicTabs; the returned text is logged
                        // as well.
                        try
                        {
                            //--Get Json of requested graph
                            strJsonReturn = getJsonData(strGraphExecStmt).GetAwaiter().GetResult();
                            WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", strJsonReturn);

                        }
                        catch (System.Exception)
                        {
                            WriteToLog("getSelectedTabPanelGraphs():Returned with error----  ", strJsonReturn);
                            strJsonReturn = string.Empty;
                            if (intGraphsCount == 0)
                            {
                                activeTab.Controls.Add(new LiteralControl("<tr>"));
                            }

                            activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Requested graph failed to generate</label></td>"));

                            if (intGraphsCount == intOneRowGraphCount - 1)
                            {
                                activeTab.Controls.Add(new LiteralControl("</tr>"));
                                intGraphsCount = 0;
                            }
                            else
                            {
                                intGraphsCount = intGraphsCount + 1;
                            }
                        }

                        if (!string.IsNullOrEmpty(strJsonReturn))
                        {
                            // A body of [] (quotes ignored) means no data: tblgraphs becomes null
                            // and the graph branch below adds no cell at all.
                            if (strJsonReturn.Replace("\"", "") != "[]")
                                tblgraphs = JsonStringToDataTable(strJsonReturn);
                            else
                                tblgraphs = null;
                            if (strDisplayType.ToLower() == "graph")
                            {
                                if (tblgraphs != null && tblgraphs.Rows[0][0].ToString().ToLower() != "data not found")
                                {
                                    int legendTotal = 0;
                                    if (strGraphType.ToLower() != "odometer")
                                    {
                                        string strColName = string.Empty;

                                        strColName = tblgraphs.Columns[0].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(strColName, "x");
                                        strColName = tblgraphs.Columns[1].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(strColName, "y");
                                        WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Data table formated");
                                        if (strGraphType.ToLower() == "pie")
                                        {
                                            for (int p = 0; p < tblgraphs.Rows.Count; p++)
                                            {
                                                // Pie total over the y column of the parsed table:
                                                // values that do not parse as decimals are logged
                                                // and skipped, and each value is truncated, so 10.6
                                                // and 5.5 give 15.
                                                string Value = tblgraphs.Rows[p][strColName].ToString();
                                                if (!string.IsNullOrEmpty(Value))
                                                {
                                                    decimal parsedDecimal;

                                                    // Try to parse the string as a decimal value
                                                    if (decimal.TryParse(Value, out parsedDecimal))
                                                    {
                                                        legendTotal = legendTotal + (int)parsedDecimal;
                                                    }
                                                    else
                                                    {
                                                        WriteToLog("Warning: value is not a valid integer.", Value);
                                                    }

                                                }

                                            }
                                        }

                                        strColName = tblgraphs.Columns[2].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(strColName, "name");

                                        if (strGraphType.ToLower() == "line")
                                        {
                                            strJsonReturn = LineGraphJSON(strJsonReturn);
                                            WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Get line graph data");
                                        }

                                        if (strGraphType.ToLower() == "stackedcolumn")
                                        {
                                            strJsonReturn = ReturnStackedColumnGraphJSON(strJsonReturn);
                                        }
                                        if (strGraphType.ToLower() == "stackedcolumns")
                                        {
                                            strJsonReturn = ReturnStackedColumnsGraphJSON(strJsonReturn);
                                        }
                                        if (strGraphType.ToLower() == "clusteredcolumn")
                                        {
                                            strJsonReturn = ReturnClusteredColumnGraphJSON(strJsonReturn);
                                        }
                                    }
                                    else
                                    {
                                        // Odometer rows must carry Total and AssetCount; the
                                        // average is the integer third of Total.
                                        intTotal = Convert.ToInt32(tblgraphs.Rows[0]["Total"]);
                                        intAverage = intTotal / 3;
                                        intAssetCount = Convert.ToInt32(tblgraphs.Rows[0]["AssetCount"]);

                                    }

                                    if (intGraphsCount == 0)
                                    {
                                        activeTab.Controls.Add(new LiteralControl("<tr>"));
                                    }

                                    if (strGraphType.ToLower() == "pie")
                                    {
                                        activeTab.Controls.Add(new LiteralControl(@"<td class=""auto-style2""  style=""padding-bottom: 12px;width: 35%;overflow-x: auto;""> <div id=""divGraph" + l + @""" style=""height: 200px;""></div><label style=""font-weight: bold;"">Total : " + legendTotal + @"</label></td>"));
                                    }
                                    else
                                    {
                                        activeTab.Controls.Add(new LiteralControl(@"<td class=""auto-style2"" style=""width:33%;""> <div id=""divGraph" + l + @""" style=""height: 200px; width: 80%;""></div></td>"));
                                    }

                                    if (intGraphsCount == intOneRowGraphCount - 1)
                                    {
                                        activeTab.Controls.Add(new LiteralControl("</tr>"));
                                        intGraphsCount = 0;
                                    }
                                    else
                                    {
                                        intGraphsCount = intGraphsCount + 1;
                                    }

                                    if (strGraphType.ToLower() == "odometer")
                                    {
                                        ClientScript.RegisterClientScriptBlock(this.GetType(), "loadOdometerGraph" + l.ToString(), "<script language='javascript'>$(document).ready(function() {loadOdometerGraph('divGraph" + l + "','" + intTotal + "','" + intAssetCount + "','" + intAverage + "');});</script>");
                                    }
                                    else
                                    {
                                        ClientScript.RegisterClientScriptBlock(this.GetType(), "loadDynamicGraph" + l.ToString(), "<script language='javascript'>$(document).ready(function() {loadDynamicGraph('" + strJsonReturn + "','divGraph" + l + "','" + strGraphType + "','" + strGraphName + "','" + strIsMonthInclude.ToUpper() + "');});</script>");

                                    }
                                }
                                else if (tblgraphs != null && tblgraphs.Rows[0][0].ToString().ToLower() == "data not found")
                                {
                                    if (intGraphsCount == 0)
                                    {
                                        activeTab.Controls.Add(new LiteralControl("<tr>"));
                                    }
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Data not found</label></td>"));

                                    if (intGraphsCount == intOneRowGraphCount - 1)
                                    {
                                        activeTab.Controls.Add(new LiteralControl("</tr>"));
                                        intGraphsCount = 0;
                                    }
                                    else
                                    {
                                        intGraphsCount = intGraphsCount + 1;
                                    }
                                }
                            }
                            else if (strDisplayType.ToLower() == "other")
                            {
                                if (intGraphsCount == 0)
                                {
                                    activeTab.Controls.Add(new LiteralControl("<tr>"));
                                }
                                if (strGraphType.ToLower() == "tabular")
                                {
                                    strJsonReturn = strJsonReturn.Replace(@"\", string.Empty);
                                    tblgraphs = new DataTable();
                                    // An empty [] result leaves an empty DataTable, so only the
                                    // title and an empty table frame are rendered.
                                    if (strJsonReturn.Replace("\"", "") != "[]")
                                    {
                                        tblgraphs = JsonStringToDataTable(strJsonReturn);
                                        tblgraphs = RemoveBlankColumns(tblgraphs);
                                    }
                                    string strTableHtml = ConvertDatatableToHtmlTable(tblgraphs, strGraphName, false);
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;\">" + strTableHtml + "</div></td>"));
                                }
                                else if (strGraphType.ToLower() == "content")
                                {

                                    string strContent = string.Empty;
                                    if (!string.IsNullOrEmpty(strJsonReturn))
                                    {
                                        // Same single-object text extraction as in
                                        // CreateDynamicTabs: the second field's value with the
                                        // trailing two characters removed.
                                        DataTable tblJSON = JsonStringToDataTable(strJsonReturn);
                                        string val = "\"";
                                        string[] jsonJunks = strJsonReturn.Split(new string[] { val + "," + val }, StringSplitOptions.None);
                                        string[] keyval = jsonJunks[1].Split(new string[] { val + ":" + val }, StringSplitOptions.None);

                                        strContent = keyval[1].Substring(0, keyval[1].Length - 2);
                                    }
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;overflow-y: scroll;\">" + strContent + "</div></td>"));
                                }
                                else if (strGraphType.ToLower() == "leveltabular")
                                {
                                    strJsonReturn = strJsonReturn.Replace(@"\", string.Empty);
                                    DataSet tbljsonSet = new DataSet();
                                    DataTable tblJSON = JsonStringToDataTable(strJsonReturn);

                                    string strTableHtml = ConvertDatatableToHtmlTable(tblJSON, strGraphName, true);
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + l + "\" style=\"height: 200px; width: 80%;\">" + strTableHtml + "</div></td>"));
                                }
                                if (intGraphsCount == intOneRowGraphCount - 1)
                                {
                                    activeTab.Controls.Add(new LiteralControl("</tr>"));
                                    intGraphsCount = 0;
                                }
                                else
                                {
                                    intGraphsCount = intGraphsCount + 1;
                                }
                            }

                        }
                    }
                }
                // Closes the last row and the background table as in CreateDynamicTabs.
                if (strIsDefault != "1")
                {
                    if (intGraphsCount < intOneRowGraphCount)
                    {
                        activeTab.Controls.Add(new LiteralControl("</tr>"));
                        activeTab.Controls.Add(new LiteralControl("</table>"));
                    }
                }
                // From here filter holds the tab's filter definition from dtTabDetails column 2;
                // the selection passed in has already been applied to the graphs above.
                if (arrRecords != null)
                {
                    save_value.Style.Add("display", "initial");

                    AccordionPane accordionpane = new AccordionPane();

                    filter = arrRecords[0][2].ToString();
                    ViewState["DashboardFilterKeys"] = filter;
                    if (!string.IsNullOrEmpty(filter))
                    {
                        WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Filter started");
                        divFilterIcon.Visible = true;
                        btnDiv.Visible = true;
                        panelFilter.Visible = true; 
                        List<string> lstFilter = filter.Split(new[] { "<!>" }, StringSplitOptions.None).ToList();
                        for (int i = 0; i < lstFilter.Count; i++)
                        {
                            strFilter = lstFilter[i];
                            strFilter = strFilter.Replace("@UserAreaId", strUserAreaId);
                            // On this path view state is restored, so the date boxes show the
                            // dates saved by btnFilter_Click, unless a tab change has just cleared
                            // them.
                            if (strFilter.ToUpper() == "PERIOD")
                            {
                                string strFromDate = string.Empty;
                                string strToDate = string.Empty;

                                if (ViewState["DashboardFromDate"] != null)
                                {
                                    strFromDate = (string)ViewState["DashboardFromDate"];
                                }
                                if (ViewState["DashboardToDate"] != null)
                                {
                                    strToDate = (string)ViewState["DashboardToDate"];
                                }

                                accordionpane = new AjaxControlToolkit.AccordionPane();
                                // The date pane's ID is built from the whole filter definition
                                // text.
                                accordionpane.ID = "AccordionPane" + filter;
                                accordionpane.HeaderContainer.Controls.Add(new LiteralControl("<label style=\"font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px\">From Date - To Date</label>"));
                                accordionpane.ContentContainer.Controls.Add(new LiteralControl(@"From Date:<br><input type=""text"" class=""txtbox"" style=""width: 130px""  name=""FromDate"" id=""FromDate"" value=""" + System.Web.HttpUtility.HtmlAttributeEncode(strFromDate) + @"""><br>To Date:<br><input type=""text"" class=""txtbox"" name=""ToDate"" id=""ToDate"" style=""width: 130px"" value=""" + System.Web.HttpUtility.HtmlAttributeEncode(strToDate) + @""">"));
                                accordion.Panes.Add(accordionpane);
                            }
                            else
                            {

                                accordionpane = new AjaxControlToolkit.AccordionPane();
                                accordionpane.ID = "AccordionPane" + i.ToString();
                                OdbcConnection OdbcCon1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                sqlQuery = string.Empty;

                                sqlQuery = strFilter;
                                stateds = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQuery);

                                string KeyId = string.Empty;
                                string KeyValue = string.Empty;
                                if (stateds.Tables.Count != 0)
                                {
                                    KeyId = stateds.Tables[0].Columns[0].ColumnName;
                                    KeyValue = stateds.Tables[0].Columns[1].ColumnName;
                                }

                                accordionpane.HeaderContainer.Controls.Add(new LiteralControl("<label style=\"font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px\">" + KeyValue + "</label>"));
                                accordionpane.ContentContainer.Controls.Add(new LiteralControl("<div style=\"height: 360px;\"><ul>"));
                                int iCount = 1;
                                string CheckedFilterCriteria = string.Empty;

                                // Checkbox states come from CheckedFilterCriteria, which
                                // btnFilter_Click sets and a tab change clears.
                                if (ViewState["CheckedFilterCriteria"] != null)
                                {
                                    CheckedFilterCriteria = (string)ViewState["CheckedFilterCriteria"];
                                }

                                string[] filterCriteria = null;
                                string[] filtercriterianames = null;
                                string KeyName = string.Empty;
                                string KeyValues = string.Empty;
                                if (!string.IsNullOrEmpty(CheckedFilterCriteria))
                                {
                                    filterCriteria = CheckedFilterCriteria.Split('_');

                                    foreach (string filter1 in filterCriteria)
                                    {
                                        filtercriterianames = filter1.Split(':');
                                        if (filtercriterianames.Count() > 0)
                                        {

                                            KeyName = filtercriterianames[0];
                                            KeyValues = filtercriterianames[1];

                                            if (KeyName.ToLower() == KeyId.ToLower())
                                            {
                                                break;
                                            }
                                        }
                                    }

                                }

                                if (stateds.Tables.Count != 0)
                                {
                                    foreach (DataRow dr in stateds.Tables[0].Rows)
                                    {
                                        // A box starts checked when its key is in the saved value
                                        // list for this pane's key column.
                                        if (KeyValues.Split(',').Contains(dr[KeyId].ToString()))
                                        {
                                            accordionpane.ContentContainer.Controls.Add(new System.Web.UI.LiteralControl("<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" + KeyValue + @"' id=""" + KeyValue + iCount + @"""  class='dCheckBoxClasss'  value=""" + KeyId + "_" + dr[KeyId] + @""" checked>" + dr[KeyValue] + "</li>"));
                                        }
                                        else
                                        {
                                            accordionpane.ContentContainer.Controls.Add(new System.Web.UI.LiteralControl("<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" + KeyValue + @"' id=""" + KeyValue + iCount + @"""  class='dCheckBoxClasss'  value=""" + KeyId + "_" + dr[KeyId] + @""">" + dr[KeyValue] + "</li>"));
                                        }
                                        iCount++;
                                    }
                                }

                                accordionpane.ContentContainer.Controls.Add(new LiteralControl("</ul></div>"));

                                accordion.Panes.Add(accordionpane);
                            }
                        }

                    }
                    else
                    {
                        divFilterIcon.Visible = false;
                        btnDiv.Visible = false;
                        panelFilter.Visible = false; 
                    }
                }
                else
                {
                    divFilterIcon.Visible = false;
                    btnDiv.Visible = false;
                    panelFilter.Visible = false; 
                }
                WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Filter ended");
            }
        }
        catch (Exception ex)
        {
            WriteToLog("getSelectedTabPanelGraphs():Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Walks the accordion panes reading the selected items of the STATE1 check box list into a
    /// local string, then returns the control whose ID is stored in Session[ActiveTabContainerId].
    /// Exceptions are rethrown to the caller.
    /// </summary>
    private Control GetControl()
    {
        string s = string.Empty;
        try
        {

            if (TabContainer1.Tabs.Count > 0)
            {
                foreach (AjaxControlToolkit.AccordionPane pane in accordion.Panes)
                {

                    string ctrlname = pane.ID;
                    //check the filter id number
                    string lastchar = ctrlname.Substring(ctrlname.Length - 1);
                    CheckBoxList c = (CheckBoxList)accordion.FindControl("STATE1");

                    string strstatename = string.Empty;
                    foreach (ListItem item in c.Items)
                    {
                        if (item.Selected)
                        {
                            strstatename += "\\n";
                            strstatename = strstatename + item.Text + "    " + item.Value;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {

            throw;
        }



        return this.FindControl(Session["ActiveTabContainerId"].ToString());
    }

    public void btnFilter_Click(object sender, ImageClickEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            List<string> strMoreThanOneLevelFilter = new List<string>();
            List<string> strSingleLevelFilter = new List<string>();
            // A separate page instance is used only for GetFlag, so the connection field GetFlag
            // assigns belongs to that instance, not to this page.
            DashBoardGraph db = new DashBoardGraph();
            string strIds = string.Empty;
            string SingleLevelValue = string.Empty;
            string SingleLevelKey = string.Empty;
            string FilterIds = hdnFilter.Value.ToString();
            string strFromDate = hdnFromDate.Value.ToString();
            string strToDate = hdnToDate.Value.ToString();

            // Client script posts the text undefined for an unset date; it is treated as no date,
            // and the saved dates change only when at least one date was given.
            if (strFromDate == "undefined")
                strFromDate = string.Empty;
            if (strToDate == "undefined")
                strToDate = string.Empty;

            if (!string.IsNullOrEmpty(strFromDate) || !string.IsNullOrEmpty(strToDate))
            {
                ViewState["DashboardFromDate"] = strFromDate;
                ViewState["DashboardToDate"] = strToDate;
            }
            Dictionary<string, string> dct = new Dictionary<string, string>();
            Dictionary<string, string> updateddct = new Dictionary<string, string>();
            string CheckFilterValues = string.Empty;

            string[] FilterIDs = FilterIds.Split(',');

            foreach (var filter in FilterIDs)
            {
                if (!string.IsNullOrEmpty(filter))
                {

                    // The key is the text before the first underscore and the value the text right
                    // after it.
                    SingleLevelKey = filter.Split('_')[0];
                    SingleLevelValue = filter.Split('_')[1];
                    // GetFlag runs once per distinct key: it tells whether the key is a column of
                    // AREALEVELMASTER, and the key is listed as multi-level or single-level
                    // accordingly.
                    if (!strMoreThanOneLevelFilter.Contains(SingleLevelKey) && !strSingleLevelFilter.Contains(SingleLevelKey))
                    {
                        if (db.GetFlag(SingleLevelKey))
                        {
                            strMoreThanOneLevelFilter.Add(SingleLevelKey);
                        }
                        else
                        {
                            strSingleLevelFilter.Add(SingleLevelKey);
                        }
                    }

                    // Both lists group values the same way: a repeated key appends its value to
                    // the comma list, so StateId_7 then StateId_9 give StateId:7,9.
                    if (strMoreThanOneLevelFilter.Contains(SingleLevelKey))
                    {
                        if (dct.ContainsKey(SingleLevelKey))
                        {
                            dct[SingleLevelKey] = dct[SingleLevelKey] + "," + SingleLevelValue;
                            updateddct[SingleLevelKey] = updateddct[SingleLevelKey] + "," + SingleLevelValue;
                        }
                        else
                        {
                            dct.Add(SingleLevelKey, SingleLevelValue);
                            updateddct.Add(SingleLevelKey, SingleLevelValue);
                        }
                    }
                    else
                    {
                        if (dct.ContainsKey(SingleLevelKey))
                        {
                            dct[SingleLevelKey] = dct[SingleLevelKey] + "," + SingleLevelValue;
                            updateddct[SingleLevelKey] = updateddct[SingleLevelKey] + "," + SingleLevelValue;
                        }
                        else
                        {
                            dct.Add(SingleLevelKey, SingleLevelValue);
                            updateddct.Add(SingleLevelKey, SingleLevelValue);
                        }
                    }

                }
            }

            if (dct.Count > 0)
            {
                foreach (var item in dct)
                {
                    // Each entry is prefixed with !, and the leading one is trimmed below:
                    // !StateId:7,9!CityId:3 becomes StateId:7,9!CityId:3.
                    CheckFilterValues = CheckFilterValues + "!" + item.Key + ":" + item.Value;
                }
                foreach (var item in updateddct)
                {
                    if (!strMoreThanOneLevelFilter.Contains(item.Key))
                    {

                        // Each entry is followed by _, and the trailing one is trimmed below,
                        // giving StateId:7,9_CityId:3.
                        strIds = strIds + item.Key + ":" + item.Value + "_";

                    }
                    else
                    {

                        strIds = strIds + item.Key + ":" + item.Value + "_";
                    }
                }
            }

            if (CheckFilterValues.Length > 1)
            {
                CheckFilterValues = CheckFilterValues.Substring(1);
            }

            if (strIds.Length > 1)
            {
                strIds = strIds.Substring(0, strIds.Length - 1);
            }

            // The ! form feeds the graph URLs on this and later postbacks; the _ form only drives
            // which boxes start checked.
            System.Web.HttpContext.Current.Session["DashboardFilter"] = CheckFilterValues;
            ViewState["CheckedFilterCriteria"] = strIds;

            TabPanel tab;
            tab = TabContainer1.ActiveTab;
            // Falls back to the container's active index when no tab change has been recorded in
            // Session.
            int tabIndex = Session["SelectTabIndex"] != null ? (int)Session["SelectTabIndex"] : TabContainer1.ActiveTabIndex;
            getSelectedTabPanelGraphs(tab, tabIndex, string.Empty, CheckFilterValues, strFromDate, strToDate, string.Empty);
        }
        catch (Exception ex)
        {
            WriteToLog("btnFilter_Click():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("btnFilter_Click():Details Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Returns true only when AREALEVELMASTER has a column named strColumn, checked against
    /// SYS.COLUMNS with a bound parameter; no row, a null or blank result, or any error gives
    /// false. It assigns the page's con field and closes it in finally.
    /// </summary>
    public bool GetFlag(string strColumn)
    {
        try
        {
            string strSelect = "SELECT 1 FROM SYS.COLUMNS  WHERE NAME = ?  AND OBJECT_ID = OBJECT_ID(N'AREALEVELMASTER')";

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand myCmd = new OdbcCommand(strSelect, con);
            myCmd.Parameters.Add(new OdbcParameter("Name", OdbcType.NVarChar)).Value = strColumn ?? string.Empty;
            myCmd.CommandTimeout = 0;
            con.Open();
            object obj = myCmd.ExecuteScalar();

            // ExecuteScalar returns null when no row matches, which falls through to false.
            if (obj != DBNull.Value && obj != null && !string.IsNullOrEmpty(obj.ToString().Trim()))
            {
                if (obj.ToString() == "1")
                {
                    return true;
                }
            }

        }
        catch (Exception ex)
        {
            WriteToLog("GetFlag():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("GetFlag():Details Exception ----  ", ex.ToString());
        }
        finally
        {
            con.Close();
        }

        return false;
    }

    /// <summary>
    /// Builds the fixed default tab: a header row with a month dropdown, a hidden loader image, a
    /// Create Chart button, a hidden Back button, hidden fields and level labels, then chart,
    /// legend and line containers and a menu list for client script to fill. It adds the panel to
    /// TabContainer1 itself and hides the filter UI.
    /// </summary>
    protected void CreateDefaultTab(TabPanel defaultTab, int tabSequence)
    {
        try
        {
            divFilterIcon.Visible = false;
            btnDiv.Visible = false;
            panelFilter.Visible = false;
            // Same TabPanel plus index ID scheme as the non-default tabs.
            defaultTab.ID = "TabPanel" + tabSequence.ToString();
            defaultTab.HeaderText = strTabName;

            HtmlTable tblDefaultTable = new HtmlTable();
            HtmlTableRow tblDefaultRow = new HtmlTableRow();
            tblDefaultRow = new HtmlTableRow();
            tblDefaultRow.EnableViewState = true;
            tblDefaultRow.ID = "myRow";
            tblDefaultRow.Attributes.Add("runat", "server");
            HtmlTableCell tblDefaultCell = new HtmlTableCell();
            Label lblDefaultLabel = new Label();
            HiddenField hdnDefaultHidden = new HiddenField();
            tblDefaultCell.Align = "left";
            tblDefaultCell.Controls.Add(lblDefaultLabel);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            //Dropdownlist creation for month

            tblDefaultCell = new HtmlTableCell();
            tblDefaultCell.Align = "left";

            DropDownList ddlMonth = new DropDownList();
            ddlMonth.EnableViewState = true;
            ddlMonth.ID = "ddlMonth";
            // Twelve month labels, newest first, from bindMonthDdl.
            DataTable monthdata = bindMonthDdl();
            ddlMonth.Width = 150;
            ddlMonth.CssClass = "newbtn1 newbtn1-default";
            ddlMonth.Style.Add("border-color", "#ccc");
            ddlMonth.DataSource = monthdata.DefaultView;
            ddlMonth.DataTextField = "Month";
            ddlMonth.DataValueField = "MonthNumber";
            ddlMonth.DataBind();
            ddlMonth.Items.Insert(0, "Select Month");
            // With Select Month inserted at position 0, index 1 selects the newest month.
            ddlMonth.SelectedIndex = 1;
            ddlMonth.Attributes.Add("runat", "server");
            tblDefaultCell.Controls.Add(ddlMonth);
            tblDefaultRow.Cells.Add(tblDefaultCell);
            //End
            tblDefaultCell = new HtmlTableCell();

            System.Web.UI.WebControls.Image imgLoaderMap = new System.Web.UI.WebControls.Image();
            imgLoaderMap.ID = "GraphprocessingIMG";
            imgLoaderMap.ImageUrl = "images/ajax-loader1.gif";
            imgLoaderMap.Style.Add("visibility", "hidden");
            imgLoaderMap.Attributes.Add("runat", "server");
            tblDefaultCell.Controls.Add(imgLoaderMap);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            tblDefaultCell.ID = "Appendbutton";
            tblDefaultCell.Width = "150px";
            Button btnCreatePieChart = new Button();
            btnCreatePieChart.ID = "btnCreatePieChart";
            btnCreatePieChart.CssClass = "btnForGraph";
            btnCreatePieChart.Text = "Create Chart";
            tblDefaultCell.Controls.Add(btnCreatePieChart);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            tblDefaultCell.ID = "backButton";
            tblDefaultCell.Width = "100px";
            Button btnBack = new Button();
            btnBack.ID = "btnBack";
            btnBack.Style.Add("background-image", "url('images/gobackicon11.png')");
            btnBack.Style.Add("display", "none");
            btnBack.Style.Add("width", "32px");
            btnBack.Style.Add("background-color", "white");
            btnBack.CausesValidation = false;
            // The Back button returns false on click, so it never posts back, and it starts hidden
            // with display none.
            btnBack.Attributes["OnClick"] = "return false;";
            tblDefaultCell.Controls.Add(btnBack);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            hdnDefaultHidden = new HiddenField();
            hdnDefaultHidden.ID = "HiddenField1";
            tblDefaultCell.Controls.Add(hdnDefaultHidden);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            lblDefaultLabel = new Label();
            lblDefaultLabel.ID = "lblLevel1";
            lblDefaultLabel.CssClass = "tblLabel";
            lblDefaultLabel.Attributes.Add("runat", "server");
            tblDefaultCell.Controls.Add(lblDefaultLabel);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            hdnDefaultHidden = new HiddenField();
            hdnDefaultHidden.ID = "HiddenField2";
            tblDefaultCell.Controls.Add(hdnDefaultHidden);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            lblDefaultLabel = new Label();
            lblDefaultLabel.ID = "lblLevel2";
            lblDefaultLabel.CssClass = "tblLabel";
            lblDefaultLabel.Attributes.Add("runat", "server");
            tblDefaultCell.Controls.Add(lblDefaultLabel);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultCell = new HtmlTableCell();
            lblDefaultLabel = new Label();
            lblDefaultLabel.ID = "lblMessage";
            lblDefaultLabel.CssClass = "tblLabel";
            lblDefaultLabel.Attributes.Add("runat", "server");
            tblDefaultCell.Controls.Add(lblDefaultLabel);
            tblDefaultRow.Cells.Add(tblDefaultCell);

            tblDefaultTable.Controls.Add(tblDefaultRow);
            defaultTab.Controls.Add(tblDefaultTable);

            // Two floated halves follow: chartContainer with a legend div on the left at 45
            // percent, and LinechartContainer on the right at 50 percent.
            HtmlGenericControl MainGenericControl = new HtmlGenericControl("DIV");
            MainGenericControl.Style.Add("margin-bottom", "400px");

            HtmlGenericControl LeftGenericControl = new HtmlGenericControl("DIV");
            LeftGenericControl.ID = "ChartDiv";
            LeftGenericControl.Style.Add("float", "left");
            LeftGenericControl.Style.Add("width", "45%");
            LeftGenericControl.Style.Add("height", "100%");

            HtmlGenericControl StaticGraphGenericControl = new HtmlGenericControl("DIV");
            StaticGraphGenericControl.ID = "chartContainer";
            StaticGraphGenericControl.Style.Add("width", " 100%");
            StaticGraphGenericControl.Style.Add("height", "70%");

            LeftGenericControl.Controls.Add(StaticGraphGenericControl);

            HtmlGenericControl LegendGenericControl = new HtmlGenericControl("DIV");
            LegendGenericControl.ID = "Div1";
            LegendGenericControl.Style.Add("width", " 10%");
            LegendGenericControl.Style.Add("height", "30%");
            LegendGenericControl.Style.Add("font-size", " 10px");
            LeftGenericControl.Controls.Add(LegendGenericControl);

            HtmlGenericControl RightGenericControl = new HtmlGenericControl("DIV");
            RightGenericControl.ID = "LineDiv";
            RightGenericControl.Style.Add("float", "right");
            RightGenericControl.Style.Add("width", "50%");
            RightGenericControl.Style.Add("height", "100%");

            StaticGraphGenericControl = new HtmlGenericControl("DIV");
            StaticGraphGenericControl.ID = "LinechartContainer";
            StaticGraphGenericControl.Style.Add("width", " 100%");
            StaticGraphGenericControl.Style.Add("height", "70%");

            RightGenericControl.Controls.Add(StaticGraphGenericControl);


            MainGenericControl.Controls.Add(LeftGenericControl);
            MainGenericControl.Controls.Add(RightGenericControl);

            defaultTab.Controls.Add(MainGenericControl);

            MainGenericControl = new HtmlGenericControl("DIV");
            LeftGenericControl = new HtmlGenericControl("DIV");
            StaticGraphGenericControl = new HtmlGenericControl("DIV");
            StaticGraphGenericControl.ID = "lableContainerforState";

            StaticGraphGenericControl.Style.Add("width", " 41%");
            StaticGraphGenericControl.Style.Add("height", "30%");
            StaticGraphGenericControl.Style.Add("font-size", " 12px");
            StaticGraphGenericControl.Style.Add("margin-left", "48%");

            HtmlGenericControl UlGenericControl = new HtmlGenericControl("ul");
            UlGenericControl.ID = "menu";
            UlGenericControl.Style.Add("class", "justList");
            UlGenericControl.Style.Add("width", " 100%");
            UlGenericControl.Style.Add("height", "100%");
            UlGenericControl.Style.Add("font-size", " 12px");
            UlGenericControl.Style.Add("font-weight", "bold");
            StaticGraphGenericControl.Controls.Add(UlGenericControl);
            LeftGenericControl.Controls.Add(StaticGraphGenericControl);
            //End
            MainGenericControl.Controls.Add(LeftGenericControl);
            defaultTab.Controls.Add(MainGenericControl);
            TabContainer1.Tabs.Add(defaultTab);
        }
        catch (Exception ex)
        {
            WriteToLog("CreateDefaultTab():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            WriteToLog("CreateDefaultTab():Details Exception ----  ", ex.ToString());
        }
    }

    /// <summary>
    /// Keeps only the selected criteria that apply to one graph. GraphFilter is a comma list of
    /// names and SelectedFilter a !-separated list of Key:values; for each name, the first
    /// criterion whose key equals the name plus id (ignoring case) is kept. Names State,Zone
    /// against StateId:7,9!CityId:3 give StateId:7,9. Output follows the name order, joined by !;
    /// no match gives an empty string.
    /// </summary>
    protected string ReturnGraphFilter(string GraphFilter, string SelectedFilter)
    {
        string ReturnFilter = string.Empty;
        string[] selectedFilterCriteriaKeyValue = null;

        string[] currentFilters = GraphFilter.Split(',');
        string[] selectedFilter = SelectedFilter.Split('!');

        foreach (var filter in currentFilters)
        {
            foreach (var item in selectedFilter)
            {
                selectedFilterCriteriaKeyValue = item.Split(':');
                if (selectedFilterCriteriaKeyValue.Count() > 0)
                {
                    // Keys are matched as the graph's filter name with id appended, so a name
                    // State matches the key StateId.
                    string keyValue = filter + "id";

                    if (keyValue.ToLower() == selectedFilterCriteriaKeyValue[0].ToString().ToLower())
                    {
                        ReturnFilter += item + "!";
                        break;
                    }
                }
            }

        }

        if (ReturnFilter.Length > 1)
            ReturnFilter = ReturnFilter.Substring(0, ReturnFilter.Length - 1);

        return ReturnFilter;
    }

    /// <summary>
    /// Month number to a fixed English three-letter abbreviation used in the day/Mmm/year period
    /// text; numbers outside 1 to 12 give an empty string.
    /// </summary>
    public string getMonthInWords(int month)
    {
        string retMonth = "";
        switch (month)
        {
            case 1: retMonth = "Jan";
                break;
            case 2: retMonth = "Feb";
                break;
            case 3: retMonth = "Mar";
                break;
            case 4: retMonth = "Apr";
                break;
            case 5: retMonth = "May";
                break;
            case 6: retMonth = "Jun";
                break;
            case 7: retMonth = "Jul";
                break;
            case 8: retMonth = "Aug";
                break;
            case 9: retMonth = "Sep";
                break;
            case 10: retMonth = "Oct";
                break;
            case 11: retMonth = "Nov";
                break;
            case 12: retMonth = "Dec";
                break;
            default: retMonth = "";
                break;
        }
        return retMonth;
    }

    /// <summary>
    /// Unit descriptions from UOMMaster in id order, fetched through FillCombo; the first returned
    /// table is used, so FillCombo must return at least one table.
    /// </summary>
    public DataTable getUOM()
    {
        DataSet StatesCustDS = new DataSet();
        DataTable StatesCustDataTable = new DataTable("UOM");

        StatesCustDS = objGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", "select UOMDescription from UOMMaster order by id");

        return StatesCustDS.Tables[0];
    }

    /// <summary>
    /// Re-renders the active tab with the unit taken from the hidden field hdnUOM; the text Select
    /// UOM means no unit, so the URL is not rewritten. A region of undefined from the client
    /// becomes empty. The tab index comes from TabContainer1.ActiveTabIndex, not from Session.
    /// </summary>
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string UOM = hdnUOM.Value.ToString();
        if (UOM == "Select UOM")
        {
            UOM = string.Empty;
        }
        TabPanel tab = TabContainer1.ActiveTab;
        int tabIndex = TabContainer1.ActiveTabIndex;
        string strFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];
        string strFromDate = (string)ViewState["DashboardFromDate"];
        string strToDate = (string)ViewState["DashboardToDate"];

        string strRegion = hdnRegionId.Value.ToString();
        if (strRegion.ToLower() == "undefined")
        {
            strRegion = "";
        }

        getSelectedTabPanelGraphs(tab, tabIndex, strRegion, strFilter, strFromDate, strToDate, UOM);
    }
    /// <summary>
    /// Returns a row with two empty cells and a right-aligned unit dropdown. Items are
    /// UOMDescription values with text and value equal, since no DataValueField is set, so a passed
    /// unit is matched by its description; Select UOM is inserted at position 0 after binding.
    /// </summary>
    protected HtmlTableRow CreateUOMDropdownlist(string UOM)
    {

        HtmlTableRow UOMttab = new HtmlTableRow();
        UOMttab = new HtmlTableRow();
        UOMttab.EnableViewState = true;
        UOMttab.ID = "myRow";
        UOMttab.Attributes.Add("runat", "server");
        HtmlTableCell UOMCell = new HtmlTableCell();

        UOMttab.Cells.Add(UOMCell);
        UOMCell = new HtmlTableCell();

        UOMttab.Cells.Add(UOMCell);


        UOMCell = new HtmlTableCell();
        UOMCell.Align = "right";


        DropDownList ddlUOM = new DropDownList();
        ddlUOM.ID = "ddlUOM";
        ddlUOM.Width = 150;
        ddlUOM.CssClass = "uomTextbox";
        ddlUOM.Attributes.Add("runat", "server");
        ddlUOM.EnableViewState = true;
        ddlUOM.AppendDataBoundItems = true;
        DataTable UOMdata = getUOM();
        ddlUOM.DataSource = UOMdata.DefaultView;
        ddlUOM.DataTextField = "UOMDescription";
        ddlUOM.DataBind();

        ddlUOM.Items.Insert(0, "Select UOM");

        if (!string.IsNullOrEmpty(UOM))
            ddlUOM.SelectedValue = UOM;

        UOMCell.Controls.Add(ddlUOM);
        UOMttab.Cells.Add(UOMCell);
        return UOMttab;
    }

    /// <summary>
    /// Renders any table as HTML: one bold header row of column names, then one row per record with
    /// each value's ToString(). A table with no rows gives the header only, and the fixed width and
    /// height with auto overflow make large results scroll inside the cell.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;background-color:white;display: inline-block;height: 430px;overflow-y: auto;overflow-x: auto;width: 1330px;border-style: hidden;\">");

        strHTMLBuilder.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strHTMLBuilder.Append("<td  style=\"color:#464444;" +
                    "font-weight:bold;" +
                    "text-align:center;" +
                    "background-color:#C9E9FC;\">");
            strHTMLBuilder.Append(dt.Columns[j].ColumnName);
            strHTMLBuilder.Append("</td>");
        }
        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHTMLBuilder.Append("<td>");
                strHTMLBuilder.Append(dt.Rows[i][j].ToString());
                strHTMLBuilder.Append("</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();
    }
}
