/*
 * Renders a per-user dashboard of tabs holding graphs, tables or embedded reports, and rebuilds
 * the selected tab on later postbacks. Page_Init calls CreateDynamicTabs when the IsGraphDisplay
 * setting is TRUE; it creates one TabPanel per configured tab, can pre-render the first
 * non-default tab, and saves each tab's graph query in Session["dtTabDetails"]. Tab-change,
 * filter, drill-down, back and UOM events call getSelectedTabPanelGraphs, which reads that table,
 * fetches each graph's JSON over HTTP, reshapes it and registers client calls such as
 * loadDynamicGraph. Instance fields such as intGraphsCount and strJsonReturn carry state between
 * these steps within one request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Web.UI; 
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Net;
using System.Web.Script.Serialization; 
using System.IO;
using AjaxControlToolkit;
using System.Web.Services;
using System.Data.OleDb;

public partial class DashBoardGraph : System.Web.UI.Page
{
    /// <summary>
    /// Read when the page object is constructed, so a missing ConnectionString app setting makes
    /// ToString throw and the page cannot be created. The methods below read the same setting again
    /// rather than using this field.
    /// </summary>
    string strConnectionStringForChart = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();

    /// <summary>
    /// Helper used for its ReturnScaler calls, which read single values from the settings table,
    /// and its FillCombo calls, which fill the filter panes and the UOM list.
    /// </summary>
    GenClass objGen = new GenClass();
    //Below are variables used to generate dynamic graphs
    string strIsGraphOnLoad = "";
    /// <summary>
    /// The per-graph values below are overwritten for every row of a tab's graph query and read by
    /// the markup and script built for that row. ASP.NET creates a new page object per request, so
    /// they start empty on each request.
    /// </summary>
    string strTabName=string.Empty;
    string strGraphName = string.Empty;
    string strGraphType = string.Empty;
    string strGraphExecStmt = string.Empty;
    /// <summary>
    /// Holds the graph response through every stage: raw JSON, then JSON with its first three
    /// column names swapped for x, y and name, then the chart-specific text from LineGraphJSON or a
    /// Return*JSON helper, and finally the string embedded in the loadDynamicGraph call.
    /// </summary>
    string strJsonReturn = string.Empty;
    string strIsDefault = string.Empty;
    string strIsDisplay = string.Empty;
    string strDisplayType = string.Empty;
    /// <summary>
    /// In CreateDynamicTabs this first holds a tab's Filter column and is then reused for each
    /// filter entry split on the &lt;!&gt; marker; getSelectedTabPanelGraphs clears it and sets it
    /// for each graph row.
    /// </summary>
    string strFilter = string.Empty;
    string strURL = string.Empty;

    string strUserAreaId = string.Empty;
    string strUserId = string.Empty;

    bool isGraphOnLoad = false;
    /// <summary>
    /// Id of the tab being processed, taken from the first column of the tab query and embedded in
    /// that tab's graph query text.
    /// </summary>
    int intTabId = 0;
    /// <summary>
    /// Position of the next cell in the current HTML row, from 0 to intOneRowGraphCount - 1. A cell
    /// at position 0 first opens a &lt;tr&gt;, and a cell at the last position closes it and resets
    /// the count to 0, so with the value 3 below, cells 0, 1 and 2 share a row and cell 3 opens the
    /// next one.
    /// </summary>
    int intGraphsCount = 0;
    int intOneRowGraphCount = 3;
    /// <summary>
    /// One row per non-default tab, written in CreateDynamicTabs and saved to
    /// Session["dtTabDetails"]. TabIndex is the tab's position in TabContainer1, so a later
    /// postback can find the stored graph query from the active index alone.
    /// </summary>
    DataTable dtTabDetails = new DataTable();

    /// <summary>
    /// Filter-pane query text. The pane-building code declares locals named strColumn and strTable,
    /// so the two fields below are not the ones written there.
    /// </summary>
    string sqlQuery = string.Empty;
    string strColumn = string.Empty;
    string strTable = string.Empty;

    /// <summary>
    /// Shared ODBC connection handed to data adapters. Fill opens and closes it when it is closed.
    /// Several methods replace it with a new instance built from the same setting.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Set only when a default tab is displayed. While it is false, CreateDynamicTabs may
    /// pre-render the first non-default tab.
    /// </summary>
    bool isDefaultGraphDisplay = false;
    /// <summary>
    /// Mirrored in Session["isFirstGraphLoaded"], so the pre-render in CreateDynamicTabs happens
    /// once per session. On later requests the tab content comes from getSelectedTabPanelGraphs
    /// instead.
    /// </summary>
    bool isFirstGraphLoaded = false;
    /// <summary>
    /// Odometer values: the response's Total and AssetCount columns, with intAverage set to Total /
    /// 3 in integer division. The graph loops declare their own local intTotal, so this field is
    /// not the one those loops write.
    /// </summary>
    int intTotal = 0;
    int intAssetCount = 0;
    int intAverage = 0;
    /// <summary>
    /// Drill-down state for level tables. GetSelectedFilters sets it and btnBack_click clears it
    /// before rebuilding the tab. ConvertDatatableToHtmlTable reads it to choose between a Back
    /// button row and clickable cells.
    /// </summary>
    bool IsDisplayBackButton = false;
    /// <summary>
    /// Taken from the first row of a tab's graph query. When it is true, a UOM dropdown row is
    /// placed above the graphs.
    /// </summary>
    bool IsUOMApplicable = false;
    /// <summary>
    /// LineGraphJSON resets this to true and sets it to false when every series name it sees is
    /// empty.
    /// </summary>
    bool isNamePresent = true;
    /// <summary>
    /// Its WriteToLog is the instance logger used by most methods; the static WriteToLog below
    /// serves Page_Load and the WebMethods.
    /// </summary>
    Export export = new Export();
    System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.DateTimeFormatInfo();

    /// <summary>
    /// Static, so one value is shared by every user and request in the application; bindMonthDdl
    /// sets it to the second month row it builds.
    /// </summary>
    public static string strPreviousMonth = string.Empty;

    #region"Loggers"

    /// <summary>
    /// The static initializer runs once per application domain, so the yyyyMMdd part is the date of
    /// first use, not the date of each write.
    /// </summary>
    public static string strlogFile = "DashboardNewUILog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
    /// <summary>
    /// Directory prefix for the static logger. WriteToLog concatenates it directly with strlogFile,
    /// so it must end with a path separator.
    /// </summary>
    public static string logfile = @"C:\JALTELIO\SELSALIX\REPORTS\";
    public static string strJson = string.Empty;



    #endregion

    #region"page events"
    /// <summary>
    /// Runs after Page_Init, so the tabs already exist by this point. It reads the user ids from
    /// session and, on the first non-postback request, checks the IsGenerateGraphOnLoad setting.
    /// Any exception inside the try block, including one from GetDashboardDirection, is written to
    /// the static log with its message only.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // These casts sit outside the try block. A missing session key just gives null, but a
        // value of another type throws out of Page_Load.
        strUserAreaId = (string)Session["UserAreaID"];
        strUserId = (string)Session["UserID"];
        try
        {
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // isGraphOnLoad belongs to a fresh page object, so on postbacks it stays false and the
            // startup script below is registered only on the initial request.
            if (!IsPostBack)
            {
                //check whether the graphs need to be generated on load
                strIsGraphOnLoad = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name  from settings where id='IsGenerateGraphOnLoad'");
                if (!string.IsNullOrEmpty(strIsGraphOnLoad))
                {
                    // Only the texts true and false, in any letter case, reach bool.Parse. Any
                    // other value, such as 1, leaves graph-on-load off instead of throwing.
                    if (strIsGraphOnLoad.ToUpper().Equals("TRUE") || strIsGraphOnLoad.ToUpper().Equals("FALSE"))
                    {
                        isGraphOnLoad = bool.Parse(strIsGraphOnLoad);
                    }
                }
            }
            if (isGraphOnLoad)
            {
                string strScript = "window.onload = function() { GenerateGraphOnLoad(); };";
                // The key stops the same block from being emitted twice in one response. The
                // script calls the client function GenerateGraphOnLoad once the window has loaded.
                ClientScript.RegisterStartupScript(this.GetType(), "GenerateGraphOnLoad", strScript, true);
            }
            // Runs on every request, postbacks included, so the redirect script and the session
            // flag are refreshed each time.
            GetDashboardDirection();
        }
        catch (Exception ex)
        {
            WriteToLog(" if (!IsPostBack)", ex.Message, logfile);
        }
    }

    /// <summary>
    /// Reads the IsDashboardRedirection setting and, when it is true, makes the first graph
    /// container clickable so that a click navigates to AssetReports.aspx. Unlike the check in
    /// Page_Load, the value goes to bool.Parse unchecked, so any text other than true or false
    /// throws FormatException, which Page_Load's catch logs.
    /// </summary>
    private void GetDashboardDirection()
    {
        bool isDashboardRedirection = false;
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        string strRedirection = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id ='IsDashboardRedirection'");
        if (!string.IsNullOrEmpty(strRedirection))
        {
            isDashboardRedirection = bool.Parse(strRedirection);
        }
        if (isDashboardRedirection)
        {
            //first graph redirects to the asset reports on click
            string strScript = "<script language='javascript'> $(document).ready(function () {$('#divGraph0').css('cursor', 'pointer');$('#divGraph0').click(function (e) {var url = 'AssetReports.aspx'; window.location.href = url;}); });</script>";
            // addScriptTags is false because the string already carries its own script element.
            // The fixed key allows only one such block per response.
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "MethodCall", strScript, false);
        }
        // Written on every request as a boxed bool, and false when the setting is empty.
        Session["DashboardDirection"] = isDashboardRedirection;
    }

    /// <summary>
    /// Builds TabContainer1 from the user's rows in DashboardGraphTabs: a default tab through
    /// CreateDefaultTab when it is displayable, and one panel for every other tab, whose graph
    /// query is recorded in dtTabDetails. Only the first non-default tab gets its graphs, reports
    /// and filter panes built here, and only while no default tab is shown and the session flag is
    /// unset; the other panels stay empty until selected. Any exception ends the loop, so tabs
    /// after the failing one are not added.
    /// </summary>
    protected void CreateDynamicTabs(object sender, EventArgs e)
    {
        try
        {
             string strFilterPeriod = string.Empty;
             //get current month date
            DateTime dtToday = DateTime.Today;
           //set first day of the month date
            DateTime dtStarOfMonth = new DateTime(dtToday.Year, dtToday.Month, 1);

            // Start of the current month in d/Mon/yyyy form, with an unpadded day and a
            // culture-independent abbreviation from getMonthInWords, for example 1/Mar/ followed
            // by the year. It replaces @FromDate in graph URLs.
            string strFromDate = dtStarOfMonth.Day + "/" + getMonthInWords(dtStarOfMonth.Month) + "/" + dtStarOfMonth.Year;      
               
            //add one month to first date of currecnt month
            dtStarOfMonth = dtStarOfMonth.AddMonths(1);
            //subtract it by one day get last day of the month;
            dtStarOfMonth = dtStarOfMonth.AddDays(-1);

            // After adding a month and stepping back one day, the date is the last day of the
            // current month, and DaysInMonth gives that same number. A February in a leap year
            // therefore yields 29/Feb/ plus the year. This value replaces @ToDate.
            string strToDate = System.DateTime.DaysInMonth(dtStarOfMonth.Year, dtStarOfMonth.Month) + "/" + getMonthInWords(dtStarOfMonth.Month) + "/" + dtStarOfMonth.Year;


            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

            // Selects the distinct tabs linked to the session user, in Tabsequence order, reading
            // null IsDefault and IsDisplay as 0. CommandTimeout 0 lets the query run with no time
            // limit.
            DataSet ds = new DataSet();
            //query to fetch the data from db
            OdbcDataAdapter adapter = new OdbcDataAdapter("select distinct tabid,TabName,Tabsequence,isnull(DashboardGraphTabs.IsDefault,0) as IsDefault,isnull(DashboardGraphTabs.IsDisplay,0) as IsDisplay,Filter,URL  from DashboardGraphTabs,UserWiseDashboardGraph where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id   and   userid='" + (string)Session["UserId"] + "' order by Tabsequence", con);
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);

            //create dynamic tabs
            //this datatable will have row wherein row contains informations
            //of the tabpanel who's Tabsequence is not null
            //if the grphexec stmt has been changed then that manually inserted changed as well as if graphs are changed
            //automatically datatable will reload the grapg with new set of data

            dtTabDetails.Columns.Add("TabIndex");
            // The columns are untyped, so every value is stored as text. getSelectedTabPanelGraphs
            // reads Filter by position 2 and ExecuteStmt by position 3, so the column order
            // matters.
            dtTabDetails.Columns.Add("TabId");
            dtTabDetails.Columns.Add("Filter");
            dtTabDetails.Columns.Add("ExecuteStmt");

            //tabPanel is tab panel control
            AjaxControlToolkit.TabPanel tabPanel = new AjaxControlToolkit.TabPanel();

            //recordset looping
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                 //set graph count to zero for every iteration.This will used to add <tr> HTML tag
                intGraphsCount = 0;

                 //get data for each iteration
                strTabName = ds.Tables[0].Rows[i]["TabName"].ToString();
                // IsDefault and IsDisplay are compared as lower-case text with true, so a tab
                // counts as default only when its value converts to the text True.
                strIsDefault = ds.Tables[0].Rows[i]["IsDefault"].ToString();
                strIsDisplay = ds.Tables[0].Rows[i]["IsDisplay"].ToString();
                strFilter = ds.Tables[0].Rows[i]["Filter"].ToString();
                strURL = ds.Tables[0].Rows[i]["Filter"].ToString();
                
                if (strIsDefault.ToLower()=="true")
                {
                    //this block will get execute when the table is default in nature
                    //create new tab panel
                    tabPanel= new AjaxControlToolkit.TabPanel();
                    // A default tab whose IsDisplay is false is skipped entirely: no panel is
                    // added and no dtTabDetails row is written, so the TabIndex values of later
                    // tabs still match their real positions.
                    if (strIsDisplay.ToLower() == "false")
                    {
                        isDefaultGraphDisplay = false;
                    }
                    else
                    {
                        isDefaultGraphDisplay = true;
                        CreateDefaultTab(tabPanel, i);
                      
                        // Selects the default tab. The same assignment after each later tab keeps
                        // index 0 active.
                        TabContainer1.ActiveTabIndex = 0;
                     }

                }
                else
                {
                    // This block will execute for those tabpanel other than default this panel will except
                    //first tabpanel and will add to TabContainer
                  tabPanel = new AjaxControlToolkit.TabPanel();
                  tabPanel.HeaderText = strTabName;
                  // The ID uses the row index i rather than the panel's position, and the
                  // setHeight script refers to the panel by this ID.
                  tabPanel.ID = "TabPanel" + i;
                    //Selected Tabpanels will be stored in datatable query will fetch data as per TabId
                    intTabId = Convert.ToInt32(ds.Tables[0].Rows[i][0]);
                    // Records TabContainer1.Tabs.Count, which is the index this panel receives
                    // when it is added at the end of the iteration, together with the tab id, its
                    // filter text and the full graph query. The query lists the user's graphs for
                    // the tab and, through UNION ALL, one extra row with blank graph columns for
                    // each tab URL, ordered by GraphSequence.
                    dtTabDetails.Rows.Add(TabContainer1.Tabs.Count, intTabId, strFilter, "select Graphid,GraphName,GraphExeStmt,GraphType,GraphSequence,TabName,TabSequence,DashboardGraphs.Filter,DisplayType,IsMonthInclude,URL,ApplicableUOM,isnull(IsUOMApplicable,'false') as IsUOMApplicable from UserWiseDashboardGraph,DashboardGraphs,DashboardGraphTabs where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id and UserWiseDashboardGraph.graphid=DashboardGraphs.id and isnull(isdefault,0)=0  and tabid='" + intTabId + "' and userid='" + (string)Session["UserId"] + "' union all   select '','','','','',TabName,TabSequence,'','','',URL,'','' from UserWiseDashboardGraph,DashboardGraphTabs where   UserWiseDashboardGraph.TabId=DashboardGraphTabs.id  and isnull(isdefault,0)=0    and tabid='" + intTabId + "' and userid='" + (string)Session["UserId"] + "' and url is not null and url <>'' order by GraphSequence");
                  
                  if (Session["isFirstGraphLoaded"] != null)
                  {
                      isFirstGraphLoaded = (bool)Session["isFirstGraphLoaded"];
                  }
                   // Pre-renders only when no default tab is displayed and this session has not
                   // done so yet. Setting the flag first means a later non-default tab in the same
                   // loop is not pre-rendered.
                   if (!isDefaultGraphDisplay && !isFirstGraphLoaded )
                    {
                        //set default tabpanel index
                        isFirstGraphLoaded = true;
                        Session["isFirstGraphLoaded"] = isFirstGraphLoaded;
                       
                         DataSet dsGraph = new DataSet();
                         // Same text as the ExecuteStmt stored above, so this first render and the
                         // later rebuilds read identical rows.
                         adapter = new OdbcDataAdapter("select Graphid,GraphName,GraphExeStmt,GraphType,GraphSequence,TabName,TabSequence,DashboardGraphs.Filter,DisplayType,IsMonthInclude,URL,ApplicableUOM,isnull(IsUOMApplicable,'false') as IsUOMApplicable from UserWiseDashboardGraph,DashboardGraphs,DashboardGraphTabs where  UserWiseDashboardGraph.TabId=DashboardGraphTabs.id and UserWiseDashboardGraph.graphid=DashboardGraphs.id and isnull(isdefault,0)=0  and tabid='" + intTabId + "' and userid='" + (string)Session["UserId"] + "' union all   select '','','','','',TabName,TabSequence,'','','',URL,'','' from UserWiseDashboardGraph,DashboardGraphTabs where   UserWiseDashboardGraph.TabId=DashboardGraphTabs.id  and isnull(isdefault,0)=0    and tabid='" + intTabId + "' and userid='" + (string)Session["UserId"] + "' and url is not null and url <>'' order by GraphSequence", con);

                        adapter.SelectCommand.CommandTimeout = 0;
                        adapter.Fill(dsGraph);

                        // Opens the table that holds the graph cells; the closing tags are
                        // appended after the graph loop.
                        tabPanel.Controls.Add(new LiteralControl("<table cellspacing=\"10\" style=\"background-color:#F5F5F5;width:100%;\""));

                         DataTable dtJson = new DataTable();
                        // Read from the first row only. A tab with no rows makes Rows[0] throw,
                        // and a value that is not a boolean makes the cast throw; either one ends
                        // CreateDynamicTabs through its catch.
                        IsUOMApplicable = (bool)dsGraph.Tables[0].Rows[0]["IsUOMApplicable"];
                        if (IsUOMApplicable)
                        {
                            HtmlTableRow tr = new HtmlTableRow();
                            tr = CreateUOMDropdownlist("");
                            tabPanel.Controls.Add(tr);
                        }
                        //dsGraph is all the Graph available in the selected Tab ordered by Sequence
                        for (int j = 0; j < dsGraph.Tables[0].Rows.Count; j++)
                        {
                             // Upper-cased here, while every later comparison lowers it again, so
                             // matching is case-insensitive. loadDynamicGraph receives the
                             // upper-case form.
                             strGraphType = dsGraph.Tables[0].Rows[j]["GraphType"].ToString().ToUpper();
                            strGraphName = dsGraph.Tables[0].Rows[j]["GraphName"].ToString();
                            strDisplayType = dsGraph.Tables[0].Rows[j]["DisplayType"].ToString();
                            string strGraphFilter = dsGraph.Tables[0].Rows[j]["Filter"].ToString();
                            strGraphExecStmt = dsGraph.Tables[0].Rows[j]["GraphExeStmt"].ToString();
                          string  strIsMonthInclude = dsGraph.Tables[0].Rows[j]["IsMonthInclude"].ToString();

                          strURL = dsGraph.Tables[0].Rows[j]["URL"].ToString();

                          string strApplicableUOM = dsGraph.Tables[0].Rows[j]["ApplicableUOM"].ToString(); 


                          // A row with a URL is a report rather than a graph. Text containing aspx
                          // is shown in an iframe, a path with a drive letter is read from disk,
                          // and any other text is run as an ODBC query.
                          if (!string.IsNullOrEmpty(strURL))
                          {
                              if (strURL.ToLower().Contains("aspx"))
                              {
                                  tabPanel.Controls.Add(new LiteralControl("<tr>"));
                                  //Iframe control
                                  Content content = new Content();
                                  // Added as literal text, so runat is just an attribute in the
                                  // output and the iframe is not a server control. The go call
                                  // registered below receives the URL.
                                  content.Controls.Add(new LiteralControl(@" <iframe id=""ifurlDynamicDashboard"" runat=""server"" class=""ifurl"" allowtransparency=""true"" style=""width: 100%""></iframe>"));
                                  tabPanel.Controls.Add(content);
                                  try
                                  {
                                      // Fixed key ScriptRegistration: ScriptManager emits only the
                                      // first script registered under a given type and key, so a
                                      // second aspx row in the same response adds no second go
                                      // call.
                                      System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strURL + "');", true);
                                  }
                                  catch (Exception ex)
                                  {
                                      // Only an exception from the registration call itself lands
                                      // here; the label is added after the iframe.
                                      tabPanel.Controls.Add(new LiteralControl("<td><label>Requested page not found</label></td>"));
                                  }                              
             
                              }
                              else
                              {
                                  //get report directry path
                                  strURL = strURL.Replace("@UserId", (string)Session["UserID"]);
                                  string htmltable = string.Empty;
                                  // check if the path is physical path or url path
                                  // if physical path then read all the text from url
                                  // else get data from db
                                  if (strURL.Contains(":\\"))
                                  {
                                      // A colon followed by a backslash marks a drive-rooted file
                                      // path. The file's whole text is placed in the cell
                                      // unchanged, and a failed read shows the path with a
                                      // not-found label.
                                      try
                                      {
                                          htmltable = System.IO.File.ReadAllText(strURL);
                                          tabPanel.Controls.Add(new LiteralControl("<td><label>" + htmltable + "</label></td>"));
                                      }
                                      catch (Exception ex)
                                      {
                                          tabPanel.Controls.Add(new LiteralControl("<td><label>Requested file " + strURL + " not found</label></td>"));
                                      }
                                  }
                                  else
                                  {
                                      try
                                      {
                                          DataSet dsPath = new DataSet();
                                          // Any other URL text is executed as a query on the
                                          // shared connection and rendered through
                                          // ConvertDataTableToHTML; a failed query shows the
                                          // generic failure label.
                                          adapter = new OdbcDataAdapter(strURL, con);
                                          adapter.SelectCommand.CommandTimeout = 0;
                                          adapter.Fill(dsPath);
                                          if (dsPath != null || dsPath.Tables[0].Rows.Count != 0)
                                          {
                                              htmltable = ConvertDataTableToHTML(dsPath.Tables[0]);
                                              tabPanel.Controls.Add(new LiteralControl("<td><label>" + htmltable + "</label></td>"));
                                          }
                                      }
                                      catch (Exception ex)
                                      {
                                          tabPanel.Controls.Add(new LiteralControl("<td><label>Failed to generate requested report</label></td>"));
                                      }
                                  }                                                               
                              }
                          }
                          else
                          {                           
                            // The key includes the row index i, so each tab gets one setHeight
                            // call however many graphs it has, because repeated registrations
                            // under the same key are ignored.
                            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "setHeight" + i.ToString(), "<script language='javascript'>$(document).ready(function() {setHeight('TabPanel" + i.ToString() + "');});</script>");
                              //replace the key with original value
                              strGraphExecStmt = strGraphExecStmt.Replace("@UserId", (string)Session["UserId"]);                              
                              // On this first render no filter or region has been selected, so
                              // both placeholders become empty, and the dates cover the current
                              // month.
                              strGraphExecStmt = strGraphExecStmt.Replace("@Filters", "");
                              strGraphExecStmt = strGraphExecStmt.Replace("@Region", "");
                              strGraphExecStmt = strGraphExecStmt.Replace("@FromDate", strFromDate);
                              strGraphExecStmt = strGraphExecStmt.Replace("@ToDate", strToDate);


                              try
                            {
                                  //call webservice get jsonReturn data from url;
                                 strJsonReturn =  getJsonData(strGraphExecStmt);
                                
                              }
                              catch (Exception ex)
                              {
                                  //if any erroe occurs while getting graph
                                  // instead od skipping that which suits the layout then provide label as graph is slow to generate
                                  strJsonReturn = string.Empty;
                                  // A failed fetch still takes one cell and advances the row
                                  // position like a drawn graph, which keeps later graphs in their
                                  // three-per-row layout.
                                  if (intGraphsCount == 0)
                                  {
                                      tabPanel.Controls.Add(new LiteralControl("<tr>"));
                                  }
                                  tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Requested graph failed to generate</label></td>"));
                                  if (intGraphsCount == intOneRowGraphCount - 1)
                                  {
                                      tabPanel.Controls.Add(new LiteralControl("</tr>"));
                                      intGraphsCount = 0;
                                  }
                                  else
                                  {
                                      intGraphsCount = intGraphsCount + 1;
                                   }
                              }
                              
                            //check if the Json returned has some data
                              if (!string.IsNullOrEmpty(strJsonReturn))
                              {
                                //convert the json retured data to datatable so we can easily perform some
                                //formatting with minimal changes
                                 dtJson = JsonStringToDataTable(strJsonReturn);
                               //check if the graph type is tabular or graph
                              if (strDisplayType.ToLower() == "graph")
                              {
                                    //check if datatable is null or data not found(i.e no data found)
                                   if (dtJson != null && dtJson.Rows.Count > 0 && dtJson.Rows[0][0].ToString().ToLower() != "data not found")
                                   {
                                       //stacked column contains sub dataset
                                      int intTotal = 0;
                                      // LINE GRAPH ,STACKED COLUMN and CLUSTERED HAS DIFFRENT LINE it has serires and points
                                      //so it need to be handle separetly
                                      if (strGraphType.ToLower() != "odometer")
                                      {
                                          // Reached for graph display types when dtJson has rows
                                          // and its first cell is not the data not found marker;
                                          // an empty strJsonReturn skips the row without adding
                                          // any cell. The local intTotal declared just above
                                          // shadows the field. For every type except odometer, the
                                          // response's first three column names are then replaced
                                          // by x, y and name across the raw text.
                                          string reGraphType = string.Empty;
                                          //all other graph has one from x,y and name dataset so we will replace the the column
                                          // name based on the db i.e x will con region or state as per the graph 
                                          // y will contain count
                                          // and name is the key for each graph
                                          reGraphType = dtJson.Columns[0].ColumnName.ToString();
                                          // Replace works on the whole JSON text, so for
                                          // [{"Region":"East","Qty":"4","Key":"A"}] the three
                                          // names become x, y and name, and the chart code can
                                          // rely on fixed keys.
                                          strJsonReturn = strJsonReturn.Replace(reGraphType, "x");

                                          reGraphType = dtJson.Columns[1].ColumnName.ToString();
                                          strJsonReturn = strJsonReturn.Replace(reGraphType, "y");

                                          //pie chart will be seperate from all other graph as the columns will differ
                                          //so first loop will get executen when the Graphtype is pie
                                          if (strGraphType.ToLower() == "pie")
                                          {
                                              //totalRpsSold is to get the total over all data
                                              for (int k = 0; k < dtJson.Rows.Count; k++)
                                              {
                                                  // Sums the second column across rows, using its
                                                  // original name, which is still held in reGraphType
                                                  // and in dtJson. Values 10, 20 and 5 give 35, shown
                                                  // as the Total under the pie. A value that is not an
                                                  // integer makes Convert.ToInt32 throw.
                                                  intTotal = intTotal + Convert.ToInt32(dtJson.Rows[k][reGraphType]);
                                              }
                                          }
                                          //next data is converted to name
                                          reGraphType = dtJson.Columns[2].ColumnName.ToString();
                                          // After this renaming, pie and plain types keep the
                                          // renamed JSON, while the chart types below rebuild it
                                          // in their own series layout.
                                          strJsonReturn = strJsonReturn.Replace(reGraphType, "name");

                                          //this is for line graph
                                          //different date conversion for line
                                          if (strGraphType.ToLower() == "line")
                                          {
                                              //converting data to date string and recalculate data as per line graph type requirement
                                              strJsonReturn = LineGraphJSON(strJsonReturn); 
                                          }
                                          //this is especially for Stacked column
                                          //stacked column has other strucutre of dataset so messages are handle
                                          // with little bit different
                                          if (strGraphType.ToLower() == "stackedcolumn")
                                          {
                                              // Floating-column layout built from a running sum;
                                              // see ReturnStackedColumnGraphJSON.
                                              strJsonReturn = ReturnStackedColumnGraphJSON(strJsonReturn); 
                                          }
                                          //this is for stacked columns graph
                                          if (strGraphType.ToLower() == "stackedcolumns")
                                          {
                                              // One series per run of equal y values; see
                                              // ReturnStackedColumnsGraphJSON.
                                              strJsonReturn = ReturnStackedColumnsGraphJSON(strJsonReturn); 
                                          }
                                          //this is for clustered column graph
                                          if (strGraphType.ToLower() == "clusteredcolumn")
                                          {
                                              // One column series per distinct name; see
                                              // ReturnClusteredColumnGraphJSON.
                                              strJsonReturn = ReturnClusteredColumnGraphJSON(strJsonReturn); 
                                          }
                                      }
                                      else
                                      {
                                          // Odometer responses must have Total and AssetCount
                                          // columns. intAverage is a third of Total in integer
                                          // division, so a Total of 100 gives 33.
                                          intTotal = Convert.ToInt32(dtJson.Rows[0]["Total"]);
                                          intAverage = intTotal / 3;
                                          intAssetCount = Convert.ToInt32(dtJson.Rows[0]["AssetCount"]);

                                      }
                                       // based one the Graph count per row will be decided in this case the one row has 3 graphs
                                       if (intGraphsCount == 0)
                                       {
                                           //HTML tag <tr> is added to get the graphs in one row and sets the <td> tag
                                           tabPanel.Controls.Add(new LiteralControl("<tr>"));
                                       }
                                       // Pie cells also show the sum computed above. Each cell
                                       // holds a div named divGraph followed by the row index j,
                                       // which the registered script draws into.
                                       if (strGraphType.ToLower() == "pie")
                                       {
                                         //HTML tag <td> is added to get the graphs in to the <tr> and sets the graphs width of 33%
                                          //provide a label of total that contains some in pie chart
                                           tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width:33%;\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;\"></div><label style=\"font-weight: bold;\">Total : " + intTotal + "</label></td>"));
                                       }
                                       else
                                       {
                                           tabPanel.Controls.Add(new LiteralControl(@"<td class=""auto-style2"" style=""width:33%;""> <div id=""divGraph" + j + @""" style=""height: 200px; width: 80%;""></div></td>"));
                                 
                                       }
                                       // The third cell of a row closes the row and restarts the
                                       // count at 0; any earlier cell moves the position on by
                                       // one.
                                       if (intGraphsCount == intOneRowGraphCount - 1)
                                       {
                                           //if the graph count is reached to maximum count then </tr> is added then it breaks to new row
                                           tabPanel.Controls.Add(new LiteralControl("</tr>"));
                                           intGraphsCount = 0;
                                       }
                                       else
                                       {
                                           //the graph count is incremented by 1 so that html tag <tr> and </tr> is appended properly
                                           intGraphsCount = intGraphsCount + 1;
                                       }
                                      
                                       //whichever graph the chart/Graph came back
                                      //it is associated with the tag <div> and added in to registered on client script
                                       //graph are loaded in the pages
                                       //input values are Json response from WebService,DivId,graphtype,graphname,IsMonthInclude

                                       if (strGraphType.ToLower() == "odometer")
                                       {
                                           // The script keys include j, so each graph row
                                           // registers its own ready handler; a repeated key in
                                           // the same response would be dropped.
                                           this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "loadOdometerGraph" + j.ToString(), "<script language='javascript'>$(document).ready(function() {loadOdometerGraph('divGraph" + j + "','" + intTotal + "','" + intAssetCount +  "','" + intAverage +  "');});</script>");
                                       }
                                       else
                                       {
                                           // The chart text is placed inside a single-quoted
                                           // JavaScript string, so it must contain no unescaped
                                           // single quote. The line reshaper quotes with backticks
                                           // and the other reshapers with double quotes.
                                           // IsMonthInclude is passed upper-cased.
                                           this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "loadDynamicGraph" + j.ToString(), "<script language='javascript'>$(document).ready(function() {loadDynamicGraph('" + strJsonReturn + "','divGraph" + j + "','" + strGraphType + "','" + strGraphName + "','" + strIsMonthInclude.ToUpper() + "');});</script>");
                                       }
                                     
                                   }
                                   else if (dtJson != null && dtJson.Rows.Count > 0 && dtJson.Rows[0][0].ToString().ToLower() == "data not found")
                                   {
                                       //for display type graph need to handle the Data not found case
                                       //so that it does not brings empty column in a row
                                       //if there is no data available then which suits our format filled with empty 
                                       //Response with label Data not Found 
                                       if (intGraphsCount == 0)
                                       {
                                           tabPanel.Controls.Add(new LiteralControl("<tr>"));
                                       }

                                       // The data not found marker still takes a cell, so the row
                                       // layout stays aligned.
                                       tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;text-align: center;\"><label style=\"font-weight: bold;\">Data not found</label></td>"));
                                       if (intGraphsCount == intOneRowGraphCount - 1)
                                       {
                                           tabPanel.Controls.Add(new LiteralControl("</tr>"));
                                           intGraphsCount = 0;
                                       }
                                       else
                                       {
                                           intGraphsCount = intGraphsCount + 1;
                                       }
                                   }

                              }//Handle tabular data here
                              else if (strDisplayType.ToLower() == "other")
                              {
                                   // Display type other covers tabular, content and leveltabular
                                   // rows. Each of these takes one cell position. An unknown
                                   // GraphType still opens or closes rows but adds no cell.
                                   if (intGraphsCount == 0)
                                   {
                                       tabPanel.Controls.Add(new LiteralControl("<tr>"));
                                   }

                                   if (strGraphType.ToLower() == "tabular")
                                   {
                                       //Handling Tabular Data
                                       strJsonReturn = strJsonReturn.Replace("\\", string.Empty);
                                       // Backslashes are removed first, so escape characters do
                                       // not end up in the cell text parsed by
                                       // JsonStringToDataTable.
                                       DataTable dtTabular = JsonStringToDataTable(strJsonReturn);
                                       // Columns that are empty in every row are dropped before
                                       // the table is rendered without drill-down cells.
                                       dtTabular = RemoveBlankColumns(dtTabular);
                                       string strTableForControlOne = ConvertDatatableToHtmlTable(dtTabular, strGraphName, false);

                                       //HTML tag <td> is added to get the graphs in to the <tr>
                                       tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;\">" + strTableForControlOne + "</div></td>"));
                                   }
                                   else if (strGraphType.ToLower() == "content")
                                   {
                                       //Handling Tabular Data
                                       string TableForControlOne = string.Empty;
                                       // Content rows carry ready-made markup. The raw text is
                                       // split on quote-comma-quote, the second part is split on
                                       // quote-colon-quote, and the value after that separator,
                                       // minus its last two characters, is inserted as HTML. A
                                       // response with fewer than two properties makes the
                                       // indexing throw, and the outer catch ends the tab build.
                                       if (!string.IsNullOrEmpty(strJsonReturn))
                                       {
                                           DataTable dt = JsonStringToDataTable(strJsonReturn);
                                           string splitFormatText = "\"";
                                           string[] compontnts = strJsonReturn.Split(new string[] { splitFormatText + "," + splitFormatText }, StringSplitOptions.None);
                                           string[] fontSplitFormatter = compontnts[1].Split(new string[] { splitFormatText + ":" + splitFormatText }, StringSplitOptions.None);
                                           TableForControlOne = fontSplitFormatter[1].Substring(0, fontSplitFormatter[1].Length - 2);
                                       }

                                       //HTML tag <td> is added to get the graphs in to the <tr>
                                       tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;overflow-y: scroll;\">" + TableForControlOne + "</div></td>"));
                                   }//LEVEL TABULAR
                                   else if (strGraphType.ToLower() == "leveltabular")
                                   {
                                       //Handling Tabular Data
                                       strJsonReturn = strJsonReturn.Replace("\\", string.Empty);
                                       DataSet dsLevelTabular = new DataSet();
                                       DataTable dt = JsonStringToDataTable(strJsonReturn);
                                       // Level tables render with clickable cells or with a Back
                                       // button, depending on IsDisplayBackButton. During
                                       // Page_Init that field is still false, so the cells call
                                       // PersonViewModel.
                                       string strTableForControlOne = ConvertDatatableToHtmlTable(dt, strGraphName, true);

                                       //HTML tag <td> is added to get the graphs in to the <tr>
                                       tabPanel.Controls.Add(new LiteralControl("<td class=\"auto-style2\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;\">" + strTableForControlOne + "</div></td>"));
                                   }
                                   //end
                                   // based one the Graph count per row will be decided in this case the one row has 3 graphs
                                   if (intGraphsCount == intOneRowGraphCount - 1)
                                   {
                                       //if the graph count is reached to maximum count then </tr> is added ten it breaks to new row
                                       tabPanel.Controls.Add(new LiteralControl("</tr>"));
                                       intGraphsCount = 0;
                                   }
                                   else
                                   {
                                       //the graph count is incremented by 1 so that html tag <tr> and </tr> is appended properly
                                       intGraphsCount = intGraphsCount + 1;
                                   }
                               }
                              }//json return blank check
                         }
                        }

                        //for tabs those which have graph apart from default
                        //this is used to close the table and tr tag properly
                     
                            if (strIsDefault != "1" && intGraphsCount < intOneRowGraphCount)
                            {
                                // Closes the last row and the table opened before the graph loop.
                                tabPanel.Controls.Add(new LiteralControl("</tr>"));
                                //insure to close the table
                                tabPanel.Controls.Add(new LiteralControl("</table>"));
                            }
                       
                      
                        // When the tab has filter text, the Save filter control is shown and one
                        // accordion pane is built for each filter entry.
                        if (!string.IsNullOrEmpty(strFilter))
                        {
                            //in case filter is present to the tabpanel or graph}
                            //set the save filter button visibility true
                            save_value.Style.Add("display", "initial");

                           
                          
                            DataSet dsFilterDetails = new DataSet();
                         
                            string strFilterKey = string.Empty;

                            if (!string.IsNullOrEmpty(strFilter))
                            {
                                //comma separated will of Query and Name will of sql query and display string
                                //value passed will in the format eg. Region:NIA,West,East,etc

                                //dynamic creation of panes
                                AjaxControlToolkit.AccordionPane Accordion = new AjaxControlToolkit.AccordionPane();
                                strFilterKey = strFilter;
                                // Kept in ViewState across postbacks; getSelectedTabPanelGraphs
                                // writes the same key from the stored tab row.
                                this.ViewState["DashboardFilterKeys"] = strFilterKey;
                                if (!string.IsNullOrEmpty(strFilterKey))
                                {
                                    divFilterIcon.Visible = true;
                                    btnDiv.Visible = true;
                                    panelFilter.Visible = true;

                                    // Entries are separated by the <!> marker. PERIOD produces the
                                    // date pane. Every other entry is a query whose first column
                                    // supplies the checkbox values and whose second column names
                                    // the pane and labels each box.
                                    List<string> myList = strFilterKey.Split(new[] { "<!>" }, StringSplitOptions.None).ToList();
                                    for (int ji = 0; ji < myList.Count; ji++)
                                    {
                                        strFilter = myList[ji];
                                        // @UserAreaId is replaced in each entry before the entry
                                        // is compared or run.
                                        strFilter = strFilter.Replace("@UserAreaId", strUserAreaId);
                                        if (strFilter.ToUpper() == "PERIOD")
                                        {
                                            string strFromDatePeriod = string.Empty;
                                            string strToDatePeriod = string.Empty;

                                            if (this.ViewState["DashboardFromDate"] != null)
                                            {
                                                strFromDatePeriod = (string)this.ViewState["DashboardFromDate"];
                                            }
                                            if (this.ViewState["DashboardToDate"] != null)
                                            {
                                                strToDatePeriod = (string)this.ViewState["DashboardToDate"];
                                            }
                                            Accordion = new AjaxControlToolkit.AccordionPane();
                                            // The PERIOD pane's ID is built from the whole filter
                                            // text, while query panes use their position in the
                                            // list.
                                            Accordion.ID = "AccordionPane" + strFilterKey;
                                            Accordion.HeaderContainer.Controls.Add(new LiteralControl(@"<label style=""font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px"">From Date - To Date</label>"));
                                            // Dates entered earlier are read from ViewState and
                                            // attribute-encoded into the input values;
                                            // btnFilter_Click receives dates through the
                                            // hdnFromDate and hdnToDate hidden fields.
                                            Accordion.ContentContainer.Controls.Add(new LiteralControl("From Date:"
                                                        + "<br><input type=\"text\" class=\"txtbox\" style=\"width: 130px\"  name=\"FromDate\" id=\"FromDate\" value=\""
                                                + System.Web.HttpUtility.HtmlAttributeEncode(strFromDatePeriod) + "\"" + ">"
                                                + "<br>To Date:<br>" + "<input type=\"text\" class=\"txtbox\" name=\"ToDate\" id=\"ToDate\" style=\"width: 130px\" value=\""
                                                + System.Web.HttpUtility.HtmlAttributeEncode(strToDatePeriod) + "\""
                                                + ">"));


                                            accordion.Panes.Add(Accordion);

                                        }
                                        else
                                        {

                                            //filter will contain combination of search and name key whereas search will be query and name will the key or names desired in the filtert panel


                                            Accordion = new AjaxControlToolkit.AccordionPane();
                                            Accordion.ID = "AccordionPane" + ji.ToString();

                                            //query is run to get the data from db to dynamically populate i.e
                                            //query contain key value pair
                                            //value will be of Query string and the key will be the name to be displayed in UI
                                            //value passed will in the format eg. Query:Region

                                            sqlQuery = strFilter;
                                            // Runs the entry as a query. If no result table comes
                                            // back, the column names stay empty and the pane gets
                                            // a header but no boxes.
                                            dsFilterDetails = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQuery);
                                            string strColumn = String.Empty;
                                            string strTable = String.Empty;
                                            if (dsFilterDetails.Tables.Count != 0)
                                            {
                                                strColumn = dsFilterDetails.Tables[0].Columns[0].ColumnName;
                                                strTable = dsFilterDetails.Tables[0].Columns[1].ColumnName;
                                            }

                                            Accordion.HeaderContainer.Controls.Add(new LiteralControl(@"<label style=""font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px"">" + strTable + "</label>"));

                                            Accordion.ContentContainer.Controls.Add(new LiteralControl("<div style=\"height: 360px;\"><ul>"));
                                            int iCheckBoxCounter = 1;

                                            string strFilterCriteria = string.Empty;
                                            // Saved criteria have the form col:v1,v2_col2:v3, as
                                            // written by btnFilter_Click. The loop stops at the
                                            // segment whose key matches this pane's value column,
                                            // ignoring case, and keeps that segment's values; for
                                            // example, RegionId:1,3_StateId:7 with column RegionId
                                            // gives 1,3.
                                            if (this.ViewState["CheckedFilterCriteria"] != null)
                                            {
                                                strFilterCriteria = (string)this.ViewState["CheckedFilterCriteria"];
                                            }
                                            string[] result = null;
                                            string[] segmentResult = null;
                                            string strFilterKey1 = string.Empty;
                                            string getKeyStringVal = string.Empty;
                                            if (!string.IsNullOrEmpty(strFilterCriteria))
                                            {
                                                string[] strColumnSegment = strFilterCriteria.Split('_');
                                                foreach (string CheckVal in strColumnSegment)
                                                {
                                                    segmentResult = CheckVal.Split(':');
                                                    if (segmentResult.Count() > 0)
                                                    {
                                                        strFilterKey1 = segmentResult[0];
                                                        getKeyStringVal = segmentResult[1];
                                                        if (strFilterKey1.ToLower() == strColumn.ToLower())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            if (dsFilterDetails.Tables.Count != 0)
                                            {
                                                foreach (DataRow dr in dsFilterDetails.Tables[0].Rows)
                                                {

                                                    // Exact per-item match against the saved values, so
                                                    // with 1,3 saved, a row with key 13 stays unchecked.
                                                    // Each checkbox value is column_key, such as
                                                    // RegionId_3; btnFilter_Click splits it on the
                                                    // underscore, so neither part may contain one.
                                                    if (getKeyStringVal.Split(',').Contains(dr[strColumn].ToString()))
                                                    {
                                                        //dynamic string is created for checkbox
                                                        //eg.<li style="font-Size: 10px;margin-left:-35px;"><input type='checkbox' name='City' 
                                                        //id="City1"  class='dCheckBoxClasss'  value="City:H" >Hyderabad</li>
                                                        Accordion.ContentContainer.Controls.Add(
                                                            new LiteralControl(
                                                            "<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" +
                                                            strTable + "' id=\"" + strTable +
                                                               iCheckBoxCounter.ToString() + "\"  class='dCheckBoxClasss'  value=\"" +
                                                                strColumn + "_" + dr[strColumn] + "\" checked>" +
                                                            dr[strTable] + "</li>")
                                                            );

                                                    }
                                                    else
                                                    {
                                                        Accordion.ContentContainer.Controls.Add(
                                                        new LiteralControl(
                                                        "<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" +
                                                        strTable + "' id=\"" + strTable +
                                                           iCheckBoxCounter.ToString() + "\"  class='dCheckBoxClasss'  value=\"" +
                                                            strColumn + "_" + dr[strColumn] + "\">" +
                                                        dr[strTable] + "</li>")
                                                        );
                                                    }


                                                    // The counter starts at 1 in each pane, giving ids
                                                    // such as Region1 and Region2 that are unique only
                                                    // under one pane's name.
                                                    iCheckBoxCounter++;
                                                }
                                            }

                                            Accordion.ContentContainer.Controls.Add(new LiteralControl("</ul></div>"));

                                            accordion.Panes.Add(Accordion);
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

                    // Added last, so its index equals the TabIndex saved in dtTabDetails for this
                    // tab.
                    TabContainer1.Tabs.Add(tabPanel);

                    //set default index of the tabcontainer to zero;
                    TabContainer1.ActiveTabIndex = 0;
                }//default tab
               
            }//for loop
            // Saved after all tabs are processed, for getSelectedTabPanelGraphs to read on
            // postbacks. When an exception ends the loop early this line is skipped, and any
            // earlier session value stays in place.
            Session["dtTabDetails"] = dtTabDetails;

        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("CreateDynamicTabs():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Turns x/y/name JSON into line series text: one series per distinct name, each with its
    /// points and a palette colour, all wrapped in brackets. The result is JavaScript
    /// object-literal text with unquoted keys and backtick strings, not strict JSON. For example,
    /// rows (Feb-&lt;year&gt;, 4, A) and (Mar-&lt;year&gt;, 6, A) give
    /// [{type:`line`,name:`A`,dataPoints:[{ x:new Date(&lt;year&gt;, 01, 1), y:4 },{ x:new
    /// Date(&lt;year&gt;, 02, 1), y:6 }],lineColor:`Black`}]. On an exception, the text built so
    /// far is logged and returned.
    /// </summary>
    protected string LineGraphJSON(string json)
    {
        isNamePresent = true;
        string jsonString = string.Empty;
        //line color is used to set color for line
        //if more than 80 LineSeries* differnet color is required then add to below string arrray
        //colour name can be found at https://developer.mozilla.org/en-US/docs/Web/CSS/color_value
        string[] lineColour = { "Black", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple" };
        // Colours are taken in series order and restart from the first entry once the end of the
        // palette is reached; some entries appear more than once in the list.
        int counter = 0;
        int length = lineColour.Length;
        try
        {
            //main data returned from json created datatable
            DataTable dtJson = JsonStringToDataTable(json);
            //to get list of unique name
            //dataview is used to get unique recors
            DataView view = new DataView(dtJson);
            DataTable dtTemp = new DataTable();
            // The distinct values of name, in order of first appearance; each one becomes a
            // series.
            dtTemp = view.ToTable(true, "name");

            //varible to hold empty value count
            //this will sued to count the the name column has empty column
            int strEmptyNameCount = 0;
            string strNameValue = string.Empty;

            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {

                strNameValue = dtTemp.Rows[i][0].ToString();
                // Counts series with an empty name; if all of them are empty, isNamePresent is set
                // to false after the loop.
                if (string.IsNullOrEmpty(strNameValue))
                {
                    strEmptyNameCount = strEmptyNameCount + 1;
                }
                //this will  repeat the color if the name count is greater than the colours available
                if (counter == length)
                {
                    counter = 0;
                }
                //line graph dataset is in the format dataseries has main data and sub data
                //main data will contain type,color,name and sub data will contain x and y values

                jsonString += ",{type:`line`,name:`" + dtTemp.Rows[i][0] + "`,dataPoints:[";
                string strDataPoint = string.Empty;

                //get sub data based on the above loop i.e all individual sub data for each type is hold here
                DataRow[] SubData = dtJson.Select("name='" + dtTemp.Rows[i][0] + "'");

                // The Select filter above puts the name inside single quotes, so a name containing
                // a quote makes the expression invalid and sends the method into its catch.
                if (SubData != null)
                {
                    foreach (DataRow dr in SubData)
                    {
                        //sub data is converted to month form from string if first value i.e x has string value contains -
                         string subData = string.Empty;
                        // An x containing a hyphen is treated as Mon-year and converted into a
                        // Date expression; any other x is written as it is, without quotes.
                        if (dr["x"].ToString().Contains("-"))
                        {
                            //convert method is called to return final format of the date string
                            subData = ReturnDate(dr["x"].ToString());
                        }
                        else
                        {
                            subData = dr["x"].ToString() ?? "";
                        }                       
                                                
                         //combining subdata to main data
                        strDataPoint = strDataPoint + "," + "{ x:" + subData + ", y:"
                            + dr["y"] + " }";
                    }
                }

                //remove the leading comma
                if (!string.IsNullOrEmpty(strDataPoint))
                {
                    // Every point was prefixed with a comma, so the first character is dropped. A
                    // series with no points keeps an empty list.
                    strDataPoint = strDataPoint.Substring(1);
                }
                jsonString = jsonString + strDataPoint + "],"
                    + "lineColor:`" + lineColour[counter] + "`}";
                counter = counter + 1;

            }

            if (strEmptyNameCount == dtTemp.Rows.Count)
            {
                isNamePresent = false;
            }

            if (!string.IsNullOrEmpty(jsonString))
            {
                // Series are also comma-prefixed, so dropping the first comma and adding brackets
                // forms the array. An empty input leaves the result empty.
                jsonString = "[" + jsonString.Substring(1) + "]";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LineGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }

        return jsonString;
    }
    /// <summary>
    /// Builds two stacked column series from renamed JSON, where name holds the value and y holds
    /// the label. Row 0 only seeds the running sum. For each later row, the top series gets that
    /// row's value and the bottom series gets the sum of all earlier values. With values 5, 3, 4
    /// and labels A, B, C, row B gives top 3 over bottom 5, and row C gives top 4 over bottom 8.
    /// </summary>
    protected string ReturnStackedColumnGraphJSON(string json)
    {
        //stacked column contains only one dataseies and sub dataset
        string jsonString = string.Empty;
        string strDataSeriesTopString = string.Empty;
        string strDataSeriesBottomString = string.Empty;
        int intSumStackedColumn = 0;

        // Parsed outside the try block. JsonStringToDataTable logs its own errors and returns a
        // possibly empty table, but a null argument throws from here to the caller.
        DataTable dt = JsonStringToDataTable(json);
        try
        {
            // Blank columns are dropped here, but name and y must survive, because they are read
            // by name below.
            dt = RemoveBlankColumns(dt);
            strDataSeriesTopString = "{\ttype: \"stackedColumn\",";
            strDataSeriesTopString = strDataSeriesTopString + "dataPoints: [";
            //with stacked column the dataset is looped second time to get the bottom values for the graph
            strDataSeriesBottomString = "{\ttype: \"stackedColumn\",";
            strDataSeriesBottomString = strDataSeriesBottomString + "dataPoints: [";

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i != 0)
                {
                    // Adds the previous row's value, so after row i the sum covers rows 0 to i-1.
                    // A value that is not an integer throws into the catch.
                    intSumStackedColumn = intSumStackedColumn + Convert.ToInt32(dt.Rows[i - 1]["name"]);
                    strDataSeriesTopString = strDataSeriesTopString + "{" + "y:" + dt.Rows[i]["name"].ToString() + ", " +
                                  "label:\"" + dt.Rows[i]["y"].ToString() + "\"},";
                   
                    strDataSeriesBottomString = strDataSeriesBottomString + "{" + "y:" + intSumStackedColumn + ", " +
                                 "label:\"" + dt.Rows[i]["y"].ToString() + "\"},";
                }
            }
            // The top series gets a fixed Indigo colour. Both series texts end with a comma, and
            // those commas stay inside the final array text.
            strDataSeriesTopString = strDataSeriesTopString + "]," + "color:\"Indigo\"},";
            strDataSeriesBottomString = strDataSeriesBottomString + "]},";

            // The bottom series is listed first and the top series second.
            jsonString = "[" + strDataSeriesBottomString + strDataSeriesTopString + "]";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnStackedColumnGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return jsonString;
    }

    /// <summary>
    /// Builds one stackedColumn series for each run of consecutive rows that share a y value, using
    /// y as the series name, name as the point's y and x as the point's x. Rows must be ordered by
    /// y, because a value that reappears later starts a separate series. For example, rows (x 1, y
    /// S1, name 10), (x 2, y S1, name 12) and (x 1, y S2, name 7) give series S1 with { y: 10, x: 1
    /// } and { y: 12, x: 2 }, then series S2 with { y: 7, x: 1 }.
    /// </summary>
    protected string ReturnStackedColumnsGraphJSON(string json)
    {
        //stacked column contains two dataseies and sub dataset

        string jsonString = string.Empty;
        string lineColor = string.Empty;
        string runningMonth = string.Empty;
        string state = string.Empty;
        string regionTotal = string.Empty;
        string preLineColor = string.Empty;

        try
        {
            DataTable dtJson = JsonStringToDataTable(json);

            //American Colours format will not work for graph only color name colour format like red,
            //blue etc.. or hexacode is set else will show default color as yello
            string[] lineColour = { "Black", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Aqua", "Yellow", "Tomato", "RebeccaPurple", "Lime", "Crimson", "DodgerBlue", "HotPink", "RoyalBlue", "SpringGreen", "Red" };
            // The counter advances per row, not per series, so a series takes the colour of the
            // row that starts it. In the example above, S2 starts at the third row and gets the
            // third colour.
            int counter = 0;
            int length = lineColour.Length;
            for (int i = 0; i < dtJson.Rows.Count; i++)
            {

                if (counter == length)
                {
                    counter = 0;
                }
                
                lineColor = lineColour[counter].ToString();
                // x is inserted without quotes, so it must already be a valid JavaScript value,
                // such as a number.
                runningMonth = dtJson.Rows[i]["x"].ToString();
                regionTotal = dtJson.Rows[i]["name"].ToString();
                state = dtJson.Rows[i]["y"].ToString();
                string strState = string.Empty;

                strState = runningMonth;
                //all the running month will have 3 region whenever the state gets changed new dataset is started
                if (state != preLineColor)
                {
                    // preLineColor is cleared just before the test, so whenever a series is
                    // already open, it is closed before the new one starts.
                    preLineColor = string.Empty;
                    if (string.IsNullOrEmpty(preLineColor) && !string.IsNullOrEmpty(jsonString))
                    {
                        //insures that </dataseries> is appended to the string
                        jsonString = jsonString + "]},";
                    }

                    jsonString = jsonString + "{\ttype: \"stackedColumn\",showInLegend: true,color:  \" "
                        + lineColor + "\", name: \"" + state + "\",dataPoints: [";
                }

                jsonString = jsonString + " { y: " + regionTotal + ", x: " + strState + " },";
                preLineColor = state;

                counter = counter + 1;

            }

            // Closes the last series and wraps all series in brackets; with no rows the result
            // stays empty.
            if (!string.IsNullOrEmpty(jsonString))
            {
                jsonString = jsonString + "]}";
                jsonString = "[" + jsonString + "]";
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnStackedColumnsGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return jsonString;
    }
    /// <summary>
    /// Builds one column series per distinct name, in order of first appearance, with points of the
    /// form { y, label }, where label is the x text. Series names are wrapped in square brackets.
    /// Rows (Jan, 4, A), (Feb, 6, A) and (Jan, 2, B) give series [A] labelled Jan and Feb, and
    /// series [B] labelled Jan. Colours are indexed by series number without wrapping, so more
    /// distinct names than palette entries throws, and the partial text is logged and returned.
    /// </summary>
    protected string ReturnClusteredColumnGraphJSON(string json)
    {
        //CLUSTERED CONTAINS DIFFRENT DATASERIES i.e multiple legends for a grpah

        //American Colours format will not work for graph only color name colour format like red,
        //blue etc.. is set else will show default color as yello
        string preLineColor = string.Empty;
        string jsonString = string.Empty;
        string lineColor = string.Empty;
        string runningMonth = string.Empty;
        string state = string.Empty;
        string regionTotal = string.Empty;
        string[] lineColour = { "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple" };
        try
        {
            DataTable dtJson = JsonStringToDataTable(json);


            //to get list of unique name
            //dataview is used to get unique recors
            DataView view = new DataView(dtJson);
            DataTable dtTemp = new DataTable();
            dtTemp = view.ToTable(true, "name");
            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {

                jsonString += ",{type: \"column\",name:\"[" + dtTemp.Rows[i][0] + "]\",dataPoints: [";
                string strOrder = string.Empty;

                //get sub data based on the above loop i.e all individual sub data for each type is hold here
                DataRow[] SubData = dtJson.Select("name='" + dtTemp.Rows[i][0] + "'");

                if (SubData != null)
                {
                    foreach (DataRow dr in SubData)
                    {
                        
                        //combining subdata to main data
                        strOrder = strOrder + ",{ y:" + dr["y"] + ", label:\"" + dr["x"].ToString() + "\"}";
                    }
                }

                //remove the leading comma
                if (!string.IsNullOrEmpty(strOrder))
                {
                    strOrder = strOrder.Substring(1);
                }
                // Colour index i is the series position; this palette starts with Green.
                jsonString = jsonString + strOrder + "]," + "color:\""
                        + lineColour[i] + "\"}";

            }

            if (!string.IsNullOrEmpty(jsonString))
            {
                jsonString = "[" + jsonString.Substring(1) + "]";
            }


            //json return is in the  from of data series wherein the length will be no of graph type
            //and subdata will be the point which needs to be joined straight line

        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnClusteredColumnGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return jsonString;
    }
    /// <summary>
    /// Drops every column whose values are all null or empty text, then returns the same table
    /// instance. Columns are visited from last to first, so removing one does not shift the index
    /// of any column not yet checked. For example, with 3 rows whose Note column is empty text, the
    /// count is 3, which equals Rows.Count, so Note is removed.
    /// </summary>
    protected DataTable RemoveBlankColumns(DataTable dtJSON)
    {
        try
        {
            for (int i = dtJSON.Columns.Count - 1; i >= 0; i--)
            {
                // Counts the rows where this column is NULL or empty text. Column names are
                // bracketed so that names containing spaces still parse in the expression.
                int count = Convert.ToInt32(dtJSON.Compute("COUNT([" + dtJSON.Columns[i].ColumnName + "])", "[" + dtJSON.Columns[i].ColumnName + "] = NULL or [" + dtJSON.Columns[i].ColumnName + "] = ''"));
                if (count == dtJSON.Rows.Count)
                {
                    dtJSON.Columns.Remove(dtJSON.Columns[i].ColumnName);
                }

                dtJSON.AcceptChanges();
            }

          
        }
        catch (Exception ex)
        {
            export.WriteToLog("RemoveBlankColumns():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return dtJSON;
    }



    /// <summary>
    /// Converts Mon-year text into a JavaScript Date constructor expression with the day fixed at
    /// 1. JavaScript months count from 0, so AUG-&lt;year&gt; becomes new Date(&lt;year&gt;, 07,
    /// 1). The abbreviation is matched case-insensitively. An unknown abbreviation returns an empty
    /// string, and text without a hyphen throws on runningMonth[1]; that exception is logged and
    /// the empty string is returned.
    /// </summary>
    protected string ReturnDate(string month)
    {
        //convert the sub data month variable to month form
        //changing from Feb-2018 to new Date(2018, 01, 1)
        // if rare format is required then return it as is
        string LINEFormatDate = string.Empty;
        try
        {
            string[] runningMonth = month.Split('-');
            // Only the part after the first hyphen is used as the year; any further hyphenated
            // parts are ignored.
            string newDate = "new Date(" + runningMonth[1];

            string cMonth = runningMonth[0].ToUpper();
            switch (cMonth)
            {
                case "JAN":
                    LINEFormatDate = newDate + ", 00, 1)";
                    break;
                case "FEB":
                    LINEFormatDate = newDate + ", 01, 1)";
                    break;
                case "MAR":
                    LINEFormatDate = newDate + ", 02, 1)";
                    break;
                case "APR":
                    LINEFormatDate = newDate + ", 03, 1)";
                    break;
                case "MAY":
                    LINEFormatDate = newDate + ", 04, 1)";
                    break;
                case "JUN":
                    LINEFormatDate = newDate + ",05, 1)";
                    break;
                case "JUL":
                    LINEFormatDate = newDate + ", 06, 1)";
                    break;
                case "AUG":
                    LINEFormatDate = newDate + ", 07, 1)";
                    break;
                case "SEP":
                    LINEFormatDate = newDate + ", 08, 1)";
                    break;
                case "OCT":
                    LINEFormatDate = newDate + ", 09, 1)";
                    break;
                case "NOV":
                    LINEFormatDate = newDate + ", 10, 1)";
                    break;
                case "DEC":
                    LINEFormatDate = newDate + ", 11, 1)";
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnDate():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return LINEFormatDate;
    }
    /// <summary>
    /// Parses a flat array of flat JSON objects by string splitting, without a JSON library.
    /// Brackets are removed everywhere, records are split on },{, braces are stripped, and fields
    /// are split on a comma followed by a quote. A field's name is the text before its first colon,
    /// minus the character just before the colon, with quotes removed; its value is everything
    /// after that colon, with quotes removed. Values must therefore contain none of these
    /// separators. Every column is text.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        // The (rps) marker is replaced with ₹ throughout the text before parsing, so both column
        // names and values change.
        jsonString = jsonString.Replace("(rps)", "(₹)");
        string format = "\"";
        //converting json to data for easy formatter and the columns are chaged to easy to use name
        DataTable dt = new DataTable();
        try
        {
            // Example: [{"Region":"East","Qty":"4"},{"Region":"West","Qty":"9"}] gives columns
            // Region and Qty, with rows East/4 and West/9.
            string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            // Keeps names in first-seen order and skips duplicates, so the column order follows
            // the field order of the first record.
            List<string> ColumnsName = new List<string>();

            //column names are taken from the first record only
            foreach (string jp in jsonParts)
            {

                string jsonParts1 = jp.Replace("{", "").Replace("}", "");
                string[] ary = jsonParts1.Split(new string[] { "," + format }, StringSplitOptions.None);
                foreach (string st in ary)
                {
                    try
                    {
                        int idx = st.IndexOf(":");
                        // idx - 1 cuts off the character before the colon, which is the name's
                        // closing quote; Replace then removes the opening quote.
                        string ColumnsNameString = st.Substring(0, idx - 1).Replace("\"", "");

                        if (!ColumnsName.Contains(ColumnsNameString))
                        {
                            ColumnsName.Add(ColumnsNameString);
                        }
                    }
                    catch (Exception)
                    {
                        // A field without a colon makes Substring fail. The rethrown exception
                        // reaches the outer catch, and an empty table is returned; an empty input
                        // string produces exactly this result.
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", st));
                    }
                }
                // The break limits column discovery to the first record, so names that appear only
                // in later records get no column.
                break;

            }

            foreach (string AddColumnName in ColumnsName)
            {
                dt.Columns.Add(AddColumnName);
            }
            foreach (string jp in jsonParts)
            {

                string jsonParts1 = jp.Replace("{", "").Replace("}", "");
                string[] ary = jsonParts1.Split(new string[] { "," + format }, StringSplitOptions.None);
                DataRow nr = dt.NewRow();
                foreach (string st in ary)
                {
                    try
                    {
                        int idx = st.IndexOf(":");
                        string col = st.Substring(0, idx - 1).Replace("\"", "");
                        // Quotes are removed from the value, so numbers and strings both end up as
                        // plain text, such as 4 or East.
                        string val = st.Substring(idx + 1).Replace("\"", "");
                        // Assigning to a column that does not exist throws, and the empty catch
                        // swallows it, so that field is simply left out of its row.
                        nr[col] = val;

                    }
                    catch (Exception)
                    {
                        
                    }

                }
                // Every record becomes a row, and fields it lacks stay null.
                dt.Rows.Add(nr);

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("JsonStringToDataTable():Exception ----  ", (ex.InnerException ?? ex).Message);
        }

        return dt;
    }

    /// <summary>
    /// Renders a DataTable as an HTML string: an optional centred title, one header row, and one
    /// row per record with each value's ToString. For level tables, IsDisplayBackButton chooses
    /// between a leading Back row that calls the client function btnBack_click and cells whose
    /// click calls PersonViewModel for drill-down. Errors are logged and the partial string is
    /// returned.
    /// </summary>
    protected string ConvertDatatableToHtmlTable(DataTable dt, string tableHeader, bool IsLevelTabular)
    {
        //dynaic creation of tags for data type as table
        string tableHtmlData = string.Empty;
        try
        {

            if (!string.IsNullOrEmpty(tableHeader))
            {
                tableHtmlData = "<label style=\" font-size:13px;font-family:arial,helvetica,sans-serif;font-weight:bold;display: block;text-align: center;\" >" + tableHeader + "</label>";
            }
           
            // The tbody is displayed as an inline block with a fixed 168px height and 385px width,
            // and it scrolls in both directions.
            tableHtmlData = tableHtmlData + "<table style=\"border-collapse: collapse;width:80%;overflow-x:auto\"><tbody style=\"height: 168px;overflow-y: auto;display: inline-block;width: 385px; overflow-x: auto;\">";
            if (IsLevelTabular && IsDisplayBackButton)
            {
                //if back button needs to be displayed
                tableHtmlData = tableHtmlData + "<tr><td> <input type=\"button\"  value=\"Back\"  OnClick=\"btnBack_click()\" /></td></tr>";
               
            }
            tableHtmlData = tableHtmlData + "<tr>";
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Underscores in column names become spaces, so Total_Qty is shown as Total Qty.
                tableHtmlData = tableHtmlData + "<th style=\"border: 1px solid #dddddd;color:#464444;\tfont-weight:bold;\ttext-align:center;\tfont-size:10px;\tfont-family:Verdana,Arial,Helvetica,sans-serif;\tbackground-color:#F7F9FB; padding: 7px;\">"
                            + dt.Columns[i].ColumnName.Replace("_", " ") + "</th>";
            }
            tableHtmlData = tableHtmlData + "</tr>";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tableHtmlData = tableHtmlData + "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (IsLevelTabular && !IsDisplayBackButton)
                    {

                        tableHtmlData = tableHtmlData + "<td onclick=PersonViewModel(this); style=\" font-size:10px;\t\tfont-family:Verdana,Arial,Helvetica,sans-serif;border: 1px solid #dddddd; padding: 7px;\">" + dt.Rows[i][j].ToString() + " </td>";
                       
                    }
                    else
                    {
                        tableHtmlData = tableHtmlData + "<td style=\" font-size:10px;\tfont-family:Verdana,Arial,Helvetica,sans-serif;border: 1px solid #dddddd; padding: 7px;\">" + dt.Rows[i][j].ToString() + " </td>";
                    }
                }
                tableHtmlData = tableHtmlData + "</tr>";
            }
            tableHtmlData = tableHtmlData + "</tbody></table>";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ConvertDatatableToHtmlTable():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return tableHtmlData;
    }
    /// <summary>
    /// Init runs on every request, postbacks included, and before view state loads and Page_Load
    /// runs, so the dynamic tabs are recreated before TabContainer events and posted values are
    /// processed. Tabs are built only when the IsGraphDisplay setting equals TRUE in any letter
    /// case; otherwise TabContainer1 gets no tabs.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

    
        String str = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where id='IsGraphDisplay'");

        if (!string.IsNullOrEmpty(str))
        {
            //if graph need to be displayed then and then only call the methods 
            if (str.ToUpper().Equals("TRUE"))
            {
                CreateDynamicTabs(sender, e);
            }
        }

    }
    /// <summary>
    /// Performs an HTTP GET of the given absolute URL with WebClient, logs the full response body
    /// and returns it. BaseAddress is set to the same URL, which has no effect on an absolute
    /// address. A failure caught here leaves the result empty, which callers treat as no graph.
    /// </summary>
    protected string getJsonData(string strGraphUrl)
    {  
             string  jsonResult = string.Empty;

             try
            {
               string URLString =  string.Empty;

                using (WebClient webClient = new WebClient())
                {
                    //request header is set 
                     webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                    //base address
                     webClient.BaseAddress = strGraphUrl;   
                     //download the json string from the url
                    string result = webClient.DownloadString(strGraphUrl);
                     jsonResult = result;
                    export.WriteToLog("getJsonData():Get Data ----  ", jsonResult);
                }
            }
             catch (Exception ex)
             {
                 export.WriteToLog("getJsonData():Exception ----  ", ex.InnerException.Message + "URL: " + strGraphUrl);
             }

        return jsonResult;
       }
    /// <summary>
    /// Returns twelve rows of upper-cased MMM-yyyy month names, going back one month per row from
    /// the month of yesterday. Starting in mid-March, the rows run MAR, FEB, JAN and so on back to
    /// APR of the previous year; on the first day of a month the list starts with the previous
    /// month. Month and MonthNumber hold the same text, and MMM follows the current culture.
    /// </summary>
    public static DataTable bindMonthDdl()
    {
        DateTime current_date = System.DateTime.Now.Date;
        int current_month = current_date.Month;
        int current_year = current_date.Year;
        int i = 1;
        string crnt_date;
        crnt_date = "";
        DataTable dt = new DataTable("Month");

        DataColumn Month = new DataColumn("Month", typeof(String));

        dt.Columns.Add(Month);

        DataColumn MonthNumber = new DataColumn("MonthNumber", typeof(String));
        dt.Columns.Add(MonthNumber);
       
        while (i <= 12)
        {
            DataRow dr = dt.NewRow();
            // valuedate is the day before current_date; current_date then becomes the first of
            // valuedate's month, so the next pass lands on the last day of the month before.
            DateTime valuedate = current_date.AddDays(-1);
            crnt_date = valuedate.ToString("MMM") + "-" + valuedate.Year;
            if (i == 2)
            {
                // The second row, one month before the first, is stored in the static
                // strPreviousMonth, which every request shares.
                strPreviousMonth = crnt_date;
            }
            int prev_month = valuedate.Month;
            current_date = valuedate.AddDays(-(valuedate.Day - 1));
            dr["Month"] = crnt_date.ToUpper();
            dr["MonthNumber"] = crnt_date.ToUpper();
            dt.Rows.Add(dr);
            i++;
        }
        dt.AcceptChanges();
        return dt;

    }
    #endregion

    #region "Webmethodsforgraph"
    
    //BELOW ARE THE WEBMETHODS WHICH USED TO GENERATE DASHBOARD GRAPH

    [WebMethod(EnableSession = true)]
    public static string JsonforFourReagion(string pmonth, string BrandList)
    {
        // A static page method that client script can call; EnableSession lets it read the user id
        // from the current session. It forwards the month and user id to getRegionwiseSales with
        // an empty third argument, logs the call and the returned text to the static log, and
        // returns an empty string on any exception.
        string jsonReturn = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            jsonReturn = DashboardCharts.getRegionwiseSales(pmonth, (string)System.Web.HttpContext.Current.Session["UserId"], "");
            WriteToLog("JsonforFourreagion(string pmonth,string BrandList) ", "JsonforFourreagion(" + pmonth + ",'') ", logfile);
            WriteToLog("JsonforFourreagion", jsonReturn, logfile);
            return jsonReturn;

        }
        catch (Exception ex)
        {
            WriteToLog("JsonforFourreagion", ex.Message, logfile);
            return "";
        }

    }



    /// <summary>
    /// Declared without EnableSession and reads no session data. It forwards the month and region
    /// to getStatewiseSale, logs the call and the result, and returns an empty string on failure.
    /// </summary>
    [WebMethod]
    public static string StatewiseGraph(string pmonth, string pRegion)
    {
        string jsonReturn = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            jsonReturn = DashboardCharts.getStatewiseSale(pmonth, pRegion);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", "StatewiseGraph(" + pmonth + "," + pRegion + ")", logfile);
            WriteToLog(" StatewiseGraph(string pmonth, string pRegion)", jsonReturn, logfile);
            return jsonReturn;

        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseGraph", ex.Message, logfile);
            return "";
        }

    }

    /// <summary>
    /// Returns the region line-chart text from GetRegionLineChartJSON. The result is logged after
    /// the try block whether or not the call failed, so a failure logs its message and then an
    /// empty result.
    /// </summary>
    [WebMethod]
    public static string readJsonDataForRegion(string strRegion, string strMonth)
    {
        string jsonText = "";
        try
        {
            DashboardChartService Reading = new DashboardChartService();
            jsonText = Reading.GetRegionLineChartJSON(strRegion, strMonth);
        }
        catch (Exception o)
        {

            WriteToLog("readJsonDataForRegion(string Region)", o.Message, strlogFile);
        }

        WriteToLog("readJsonDataForRegion(string Region)", jsonText, logfile);
        return jsonText;
    }

    /// <summary>
    /// Forwards month, region and state to getSKUwiseSale, with the same logging as the other
    /// WebMethods and an empty string on failure.
    /// </summary>
    [WebMethod]
    public static string SKUwiseGraph(string pMonth, string pRegion, string pState)
    {
        string jsonReturn = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            jsonReturn = DashboardCharts.getSKUwiseSale(pMonth, pRegion, pState);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", "SKUwiseGraph(" + pMonth + ", " + pRegion + "," + pState + ")", logfile);
            WriteToLog("SKUwiseGraph(string pMonth, string pRegion,string pState)", jsonReturn, logfile);
            return jsonReturn;

        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseGraph", ex.Message, logfile);
            return "";
        }
    }

    /// <summary>
    /// Returns the names for a month from getLevel1NamesunderCriteria, logging the argument and the
    /// result.
    /// </summary>
    [WebMethod]
    public static string getLevel1NamesunderCriteria(string strMonth)
    {
        string strResult = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            strResult = DashboardCharts.getLevel1NamesunderCriteria(strMonth);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", "getLevel1NamesunderCriteria(" + strMonth + ")", logfile);
            WriteToLog("getLevel1NamesunderCriteria(string strMonth)", strResult, logfile);
            return strResult;
        }
        catch (Exception ex)
        {
          
           WriteToLog("getLevel1NamesunderCriteria(string strMonth)", ex.Message, logfile); 
           return "";
        }
    }

    /// <summary>
    /// Returns the state names for a region and month; only the region goes into the logged call
    /// text.
    /// </summary>
    [WebMethod]
    public static string getStateNameRegionwise(string pMonth, string pRegion)
    {
        string strResult = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            strResult = DashboardCharts.getStateNamesUnderPerticularRegion(pMonth, pRegion);
            WriteToLog("getStateNameRegionwise(string pRegion)", "getStateNameRegionwise(" + pRegion + ")", logfile);
            WriteToLog("getStateNameRegionwise(string pRegion)", strResult, logfile);
            return strResult;
        }
        catch (Exception ex)
        {

            WriteToLog("getStateNameRegionwise", ex.Message, logfile); 
            return "";
        }
    }

    /// <summary>
    /// Returns the SKU names for a month, region and state, logging all three arguments and the
    /// result.
    /// </summary>
    [WebMethod]
    public static string getSKUNameStatewise(string Month, string Region, string State)
    {
        string strResult = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            strResult = DashboardCharts.getSKUNamesUnderPerticularState(Month, Region, State);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", "getSKUNameStatewise(" + Month + "," + Region + "," + State + ")", logfile);
            WriteToLog("getSKUNameStatewise(string Month, string Region, string State)", strResult, logfile);
            return strResult;

        }
        catch (Exception ex)
        {

            WriteToLog("getSKUNameStatewise", ex.Message, logfile); 
            return "";
        }
    }

    /// <summary>
    /// Returns line-chart text for a state within a region from getStatesinRegionforLinegraph.
    /// </summary>
    [WebMethod]
    public static string StatewiseLineChart(string State, string pRegion)
    {
        string jsonReturn = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            jsonReturn = DashboardCharts.getStatesinRegionforLinegraph(State, pRegion);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", "StatewiseLineChart(" + State + ", " + pRegion + ")", logfile);
            WriteToLog("StatewiseLineChart(string State, string pRegion)", jsonReturn, logfile);
            return jsonReturn;

        }
        catch (Exception ex)
        {
            WriteToLog("StatewiseLineChart", ex.Message, logfile);
            return "";
        }

    }

    /// <summary>
    /// Returns SKU line-chart text for a region, state and item from
    /// getSKUinStatesperRegionforLinegraph.
    /// </summary>
    [WebMethod]
    public static string SKUwiseLineChart(string pRegion, string pState, string pSkuitem)
    {
        string jsonReturn = string.Empty;

        try
        {
            DashboardChartService DashboardCharts = new DashboardChartService();
            jsonReturn = DashboardCharts.getSKUinStatesperRegionforLinegraph(pRegion, pState, pSkuitem);
            WriteToLog("SKUwiseLineChart(string pRegion, string pState, string pSkuitem)", "SKUwiseLineChar(" + pRegion + "," + pState + "," + pSkuitem + ")", logfile);
            WriteToLog("SKUwiseLineChar(string pRegion, string pState, string pSkuitem)", jsonReturn, logfile);
            return jsonReturn;

        }
        catch (Exception ex)
        {
            WriteToLog("SKUwiseLineChart", ex.Message, logfile);
            return "";
        }
    }
    #endregion

    #region "Logger"
    /// <summary>
    /// Appends an entry to LogFilePath + strlogFile: a timestamp line, a blank line, the text
    /// FunctionName ### message, and another blank line. The file is created first if it is absent.
    /// Because the method is static, the WebMethods can use it too. Any exception, such as another
    /// request holding the file open, is caught and dropped, so logging never interrupts the
    /// caller.
    /// </summary>
    public static void WriteToLog(string FunctionName, string ErrorMessage, string LogFilePath)
    {
        try
        {
            if (!File.Exists(LogFilePath + strlogFile))
            {
                FileStream fs = File.Create(LogFilePath + strlogFile);
                // The new FileStream is closed immediately, so the StreamWriter below can open the
                // same file.
                fs.Close();
            }
            TextWriter tw = new StreamWriter(LogFilePath + strlogFile, true);
            tw.WriteLine(DateTime.Now);
            tw.WriteLine();
            tw.WriteLine(FunctionName + " ### " + ErrorMessage);
            tw.WriteLine();
            tw.Close();
        }
        catch (Exception E1)
        {
            string str = E1.Message;
        }
    }
    #endregion
    #region "DashboardGraphEventHandler"
    public void btnCreatePieChart_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Handles a tab switch. It hides the filter controls, stores the new index in
    /// Session["SelectTabIndex"] for later filter, drill-down and back events, clears the saved
    /// checkbox criteria and dates, and rebuilds the selected tab with no region, filter, dates or
    /// UOM, so getSelectedTabPanelGraphs falls back to the current month.
    /// </summary>
    protected void TabContainerContent_OnActiveTabChanged(object sender, EventArgs e)
    {
        try
        {
            divFilterIcon.Visible = false;
            btnDiv.Visible = false;
            panelFilter.Visible = false;
         
         // This local TabContainer1 is the sender and hides the page field of the same name inside
         // this method.
         AjaxControlToolkit.  TabContainer  TabContainer1 = (AjaxControlToolkit.TabContainer)sender;
       AjaxControlToolkit.  TabPanel TabPanelSelected = TabContainer1.ActiveTab;
            //get selected index of the tabcontainer numbering is zero based
            int intActiveTabIndex = TabContainer1.ActiveTabIndex;
            Session["SelectTabIndex"] = intActiveTabIndex;
            this.ViewState["CheckedFilterCriteria"] = string.Empty;
            this.ViewState["DashboardFromDate"] = string.Empty;
            this.ViewState["DashboardToDate"] = string.Empty;
            getSelectedTabPanelGraphs(TabPanelSelected, intActiveTabIndex, "", "", "", "","");    

        }
        catch (Exception ex)
        {
            export.WriteToLog("TabContainerContent_OnActiveTabChanged():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Drill-down postback: switches on Back-button mode and rebuilds the active tab with the
    /// region id posted in hdnRegionId, the filter string saved by btnFilter_Click and the saved
    /// dates, with an empty UOM. It needs Session["SelectTabIndex"] from an earlier tab change,
    /// because unboxing a missing value throws and the exception is only logged.
    /// </summary>
    public void GetSelectedFilters(object sender, ImageClickEventArgs e)
    {
        try
        {
            IsDisplayBackButton = true;
            AjaxControlToolkit.TabPanel TabPanelSelected = TabContainer1.ActiveTab;
            int intActiveTabIndex = (int)Session["SelectTabIndex"];
            string strregionId = hdnRegionId.Value.ToString();

            string SelectedFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];

            string strFromDate = string.Empty;
            if (this.ViewState["DashboardFromDate"] != null)
            {
                strFromDate = (string)this.ViewState["DashboardFromDate"];
            }

            string strToDate = string.Empty;
            if (this.ViewState["DashboardToDate"] != null)
            {
                strToDate = (string)this.ViewState["DashboardToDate"];
            }

            string UOM = string.Empty;
            getSelectedTabPanelGraphs(TabPanelSelected, intActiveTabIndex, strregionId, SelectedFilter, strFromDate, strToDate, UOM);

        }
        catch (Exception ex)
        {
            export.WriteToLog("GetSelectedFilters():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Leaves drill-down mode and rebuilds the active tab with the saved filter and dates but no
    /// region, so level tables show clickable cells again. Dates that read as null from ViewState
    /// are replaced with the current month by getSelectedTabPanelGraphs.
    /// </summary>
    protected void btnBack_click(object sender, EventArgs e)
    {
        try
        {
            IsDisplayBackButton = false;
            AjaxControlToolkit.TabPanel TabPanelSelected = TabContainer1.ActiveTab;
            int intActiveTabIndex = (int)Session["SelectTabIndex"];
            string SelectedFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];
            string strFromDate = (string)this.ViewState["DashboardFromDate"]; 
            string strToDate = (string)this.ViewState["DashboardToDate"];

            getSelectedTabPanelGraphs(TabPanelSelected, intActiveTabIndex, "", SelectedFilter, strFromDate, strToDate, "");   
           
        }
        catch (Exception ex)
        {
            export.WriteToLog("btnBack_click():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Rebuilds one tab's content on a postback. It finds the tab's stored query in
    /// Session["dtTabDetails"] by index, reads the graph rows, and for each row substitutes user,
    /// graph-specific filter, region, dates and, when given, UOM into the URL before fetching and
    /// drawing it with the same layout rules as CreateDynamicTabs. It then rebuilds the tab's
    /// filter panes from the stored filter text, pre-checking boxes from
    /// ViewState["CheckedFilterCriteria"]. Exceptions are logged with their full text.
    /// </summary>
    public  void getSelectedTabPanelGraphs(AjaxControlToolkit.TabPanel activeTab, int activeTabIndex,string region,string filter,string fromDate,string toDate,string UOM)
    {
        strFilter = string.Empty;
        DataSet ds = new DataSet();
        DataSet dsFilter = new DataSet();
        string queyTag = string.Empty;
        string strApplicableUOM = string.Empty;
        try
        {

            //get current month date
            DateTime dtToday = DateTime.Today;
            //set first day of the month date
            DateTime dtStarOfMonth = new DateTime(dtToday.Year, dtToday.Month, 1);

            string strAFromDate = dtStarOfMonth.Day + "/" + getMonthInWords(dtStarOfMonth.Month) + "/" + dtStarOfMonth.Year; 

                //add one month to first date of currecnt month
            dtStarOfMonth = dtStarOfMonth.AddMonths(1);
            //subtract it by one day get last day of the month;
            dtStarOfMonth = dtStarOfMonth.AddDays(-1);

            string strAToDate = System.DateTime.DaysInMonth(dtStarOfMonth.Year, dtStarOfMonth.Month) + "/" + getMonthInWords(dtStarOfMonth.Month) + "/" + dtStarOfMonth.Year;


            // An empty fromDate or toDate falls back to the first or last day of the current
            // month, in the d/Mon/yyyy form used on first render.
            if (string.IsNullOrEmpty(fromDate))
            {
                fromDate = strAFromDate;
            }
            if (string.IsNullOrEmpty(toDate))
            {
                toDate = strAToDate;
            }

            // A missing session table makes the Select below throw; the catch logs it and the tab
            // stays empty.
            DataTable dtTabs = (DataTable)Session["dtTabDetails"];
            string strExecutestmt = string.Empty;

            DataTable dtJson = new DataTable();
            //query to get the datetable
            DataRow[] drSelectDetails = dtTabs.Select("TabIndex=" + activeTabIndex);

            // The tab's own ID is the target of the setHeight call registered below.
            string activeTabId = activeTab.ID.ToString();
            //check if active tab is not null returns with index of the tabcontainer 
            //else set skip the codes
            if (drSelectDetails.Count() > 0 && drSelectDetails != null)
            {
                //get execute stmt from where index
                strExecutestmt = drSelectDetails[0][3].ToString();
                // ExecuteStmt is at position 3 of the dtTabDetails row; it is the same query text
                // the first render used.
                DataSet ds1 = new DataSet();
                OdbcDataAdapter adapter = new OdbcDataAdapter(strExecutestmt, con);
                adapter.SelectCommand.CommandTimeout = 0;
                adapter.Fill(ds1);

                // Controls are appended to the tab, so the new table follows whatever the tab
                // already holds in this request.
                activeTab.Controls.Add(new LiteralControl("<table cellspacing=\"10\" style=\"background-color:#F5F5F5;width:100%;\">"));

                
                IsUOMApplicable = (bool)ds1.Tables[0].Rows[0]["IsUOMApplicable"];
                if (IsUOMApplicable)
                {
                    HtmlTableRow tr = new HtmlTableRow();
                    tr = CreateUOMDropdownlist(UOM);
                    activeTab.Controls.Add(tr);
                }

                for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                {
                    strGraphType = ds1.Tables[0].Rows[j]["GraphType"].ToString().ToUpper();
                    strGraphName = ds1.Tables[0].Rows[j]["GraphName"].ToString();
                    strDisplayType = ds1.Tables[0].Rows[j]["DisplayType"].ToString();
                    strGraphExecStmt = ds1.Tables[0].Rows[j]["GraphExeStmt"].ToString();
                    string strIsMonthInclude = ds1.Tables[0].Rows[j]["IsMonthInclude"].ToString();
                    strURL = ds1.Tables[0].Rows[j]["URL"].ToString();
                    strFilter = ds1.Tables[0].Rows[j]["Filter"].ToString();
                     strApplicableUOM = ds1.Tables[0].Rows[j]["ApplicableUOM"].ToString();
                    // A graph without its own Filter column uses the whole selected filter string.
                    // A graph with one gets only the segments for the columns it lists, through
                    // ReturnGraphFilter.
                    string strGraphFilterValue = filter;
                    if (!string.IsNullOrEmpty(strFilter))
                    {
                        if (!string.IsNullOrEmpty(filter))
                        {
                            strGraphFilterValue = ReturnGraphFilter(strFilter, filter);
                        }
                    }
                    if (!string.IsNullOrEmpty(strURL))
                   {
                       if (strURL.ToLower().Contains("aspx"))
                       {
                           activeTab.Controls.Add(new LiteralControl("<tr>"));
                           //Iframe control
                           Content content = new Content();
                           // Same iframe and go call as on the first render, under the same shared
                           // script key.
                           content.Controls.Add(new LiteralControl(@" <iframe id=""ifurlDynamicDashboard"" runat=""server"" class=""ifurl"" allowtransparency=""true"" style=""width: 100%""></iframe>"));
                           activeTab.Controls.Add(content);
                           try
                           {
                               System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strURL + "');", true);
                           }
                           catch (Exception ex)
                           {
                               activeTab.Controls.Add(new LiteralControl("<td><label>Requested page not found</label></td>"));
                           }
                       }
                       else
                       {
                           //get report directry path
                           strURL = strURL.Replace("@UserId", (string)Session["UserID"]);
                           string htmltable = string.Empty;
                           // check if the path is physical path or url path
                           // if physical path then read all the text from url
                           // else get data from db
                           if (strURL.Contains(":\\"))
                           {
                               // Drive-rooted paths are read from disk and inserted as they are;
                               // any other text is run as a query and rendered as a table, as on
                               // the first render.
                               try
                               {
                                   htmltable = System.IO.File.ReadAllText(strURL);
                                   activeTab.Controls.Add(new LiteralControl("<td><label>" + htmltable + "</label></td>"));
                               }
                               catch (Exception ex)
                               {
                                   activeTab.Controls.Add(new LiteralControl("<td><label>Requested file " + strURL + " not found</label></td>"));
                               }
                           }
                           else
                           {
                               try
                               {
                                   DataSet dsPath = new DataSet();
                                   adapter = new OdbcDataAdapter(strURL, con);
                                   adapter.SelectCommand.CommandTimeout = 0;
                                   adapter.Fill(dsPath);
                                   if (dsPath != null || dsPath.Tables[0].Rows.Count != 0)
                                   {
                                       htmltable = ConvertDataTableToHTML(dsPath.Tables[0]);
                                       activeTab.Controls.Add(new LiteralControl("<td><label>" + htmltable + "</label></td>"));
                                   }
                               }
                               catch (Exception ex)
                               {
                                   activeTab.Controls.Add(new LiteralControl("<td><label>Failed to generate requested report</label></td>"));
                               }
                           }
                       }
                   }
                   else
                   {                      
                        // Fixed key setHeight: only the first registration in a response is
                        // emitted, which is enough because only one tab is rebuilt.
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "setHeight", "<script language='javascript'>$(document).ready(function() {setHeight('" + activeTabId + "');});</script>");
                        //replace the key with original value
                        strGraphExecStmt = strGraphExecStmt.Replace("@UserId", (string)Session["UserId"]);
                        // Placeholders are replaced in a fixed order: @UserId, @Filters with the
                        // graph's filter segments such as RegionId:1,3, @Region with the
                        // drill-down id, and then the two dates.
                        strGraphExecStmt = strGraphExecStmt.Replace("@Filters", strGraphFilterValue);
                        strGraphExecStmt = strGraphExecStmt.Replace("@Region", region);
                        strGraphExecStmt = strGraphExecStmt.Replace("@FromDate", fromDate);
                        strGraphExecStmt = strGraphExecStmt.Replace("@ToDate", toDate);
                        // The UOM is applied only to graphs whose ApplicableUOM lists it, ignoring
                        // case, or to graphs with no ApplicableUOM.
                        if (!string.IsNullOrEmpty(UOM))
                        {
                            if (strApplicableUOM.ToLower().Contains(UOM.ToLower()) || string.IsNullOrEmpty(strApplicableUOM))
                            {
                                // Locates the existing UOM parameter. The start moves from the end
                                // of &UOM back to the U, and the end is the start of
                                // &TransactionType, so ...&UOM=A&TransactionType=... yields UOM=A,
                                // which is replaced with UOM= plus the chosen unit. When
                                // &TransactionType is missing, Substring throws and the outer
                                // catch ends the whole rebuild.
                                int UOMindexStart = strGraphExecStmt.IndexOf("&UOM") + ("&UOM").Length;
                                if (UOMindexStart > 3)
                                {
                                    UOMindexStart = UOMindexStart - 3;
                                }

                                int UOMEnd = strGraphExecStmt.IndexOf("&TransactionType");
                                string originalUOMString = strGraphExecStmt.Substring(UOMindexStart, UOMEnd - (UOMindexStart));
                                strGraphExecStmt = strGraphExecStmt.Replace(originalUOMString, "UOM=" + UOM);
                            }
                        }
                      

                        try
                        {
                             //call webservice get jsonReturn data from url;
                             strJsonReturn = getJsonData(strGraphExecStmt);
                             // Each fetched response is logged in full.
                             export.WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", strJsonReturn);

                         }
                        catch (Exception ex)
                        {
                            export.WriteToLog("getSelectedTabPanelGraphs():Returned with error----  ", strJsonReturn);
                            //if any erroe occurs while getting graph
                            // instead od skipping that which suits the layout then provide label as graph is slow to generate
                            strJsonReturn = string.Empty;
                            // A failed fetch still takes a cell and advances the row position, as
                            // on the first render.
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
                            // A response of [] (after quotes are removed) means no data. dtJson
                            // becomes null, so a graph row adds no cell at all.
                            if (strJsonReturn.Replace("\"", "") != "[]")
                            {
                                //convert the json retured data to datatable so we can easily perform some
                                //formatting with minimal changes
                                dtJson = JsonStringToDataTable(strJsonReturn);
                            }                               
                            else
                                dtJson = null;
                            //check if the graph type is tabular or graph
                            if (strDisplayType.ToLower() == "graph")
                            {
                                //check if datatable is null or data not found(i.e no data found)
                                if (dtJson != null && dtJson.Rows[0][0].ToString().ToLower() != "data not found")
                                {
                                    //stacked column contains sub dataset
                                    int intTotal = 0;
                                    // LINE GRAPH ,STACKED COLUMN and CLUSTERED HAS DIFFRENT LINE it has serires and points
                                    //so it need to be handle separetly
                                    if (strGraphType.ToLower() != "odometer")
                                    {
                                        // The same x/y/name renaming and chart-specific reshaping
                                        // as in CreateDynamicTabs, applied to the rebuilt tab's
                                        // response.
                                        string reGraphType = string.Empty;
                                        //all other graph has one from x,y and name dataset so we will replace the the column
                                        // name based on the db i.e x will con region or state as per the graph 
                                        // y will contain count
                                        // and name is the key for each graph
                                        reGraphType = dtJson.Columns[0].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(reGraphType, "x");

                                        reGraphType = dtJson.Columns[1].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(reGraphType, "y");
                                        export.WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Data table formated");
                                        //pie chart will be seperate from all other graph as the columns will differ
                                        //so first loop will get executen when the Graphtype is pie
                                        if (strGraphType.ToLower() == "pie")
                                        {
                                            //totalRpsSold is to get the total over all data
                                            for (int k = 0; k < dtJson.Rows.Count; k++)
                                            {
                                                intTotal = intTotal + Convert.ToInt32(dtJson.Rows[k][reGraphType]);
                                            }
                                        }
                                        //next data is converted to name
                                        reGraphType = dtJson.Columns[2].ColumnName.ToString();
                                        strJsonReturn = strJsonReturn.Replace(reGraphType, "name");

                                        //this is for line graph
                                        //different date conversion for line
                                        if (strGraphType.ToLower() == "line")
                                        {
                                            //converting data to date string and recalculate data as per line graph type requirement
                                            strJsonReturn = LineGraphJSON(strJsonReturn);
                                            export.WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Get line graph data");
                                        }
                                        //this is especially for Stacked column
                                        //stacked column has other strucutre of dataset so messages are handle
                                        // with little bit different
                                        if (strGraphType.ToLower() == "stackedcolumn")
                                        {
                                            strJsonReturn = ReturnStackedColumnGraphJSON(strJsonReturn);
                                        }
                                        //this is for stacked columns graph
                                        if (strGraphType.ToLower() == "stackedcolumns")
                                        {
                                            strJsonReturn = ReturnStackedColumnsGraphJSON(strJsonReturn);
                                        }
                                        //this is for clustered column graph
                                        if (strGraphType.ToLower() == "clusteredcolumn")
                                        {
                                            strJsonReturn = ReturnClusteredColumnGraphJSON(strJsonReturn);
                                        }
                                    }
                                    else
                                    {
                                        // Odometer values come from Total and AssetCount, with a
                                        // third of Total as the average, exactly as on the first
                                        // render.
                                        intTotal = Convert.ToInt32(dtJson.Rows[0]["Total"]);
                                        intAverage = intTotal / 3;
                                        intAssetCount = Convert.ToInt32(dtJson.Rows[0]["AssetCount"]);
                                    }
                                    // based one the Graph count per row will be decided in this case the one row has 3 graphs
                                    if (intGraphsCount == 0)
                                    {
                                        //HTML tag <tr> is added to get the graphs in one row and sets the <td> tag
                                        activeTab.Controls.Add(new LiteralControl("<tr>"));

                                    }
                                    // On this path the pie cell is 35% wide with horizontal
                                    // scrolling, unlike the 33% cell of the first render.
                                    if (strGraphType.ToLower() == "pie")
                                    {
                                        //HTML tag <td> is added to get the graphs in to the <tr> and sets the graphs width of 35%
                                        //provide a label of total that contains some in pie chart
                                        activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\"  style=\"padding-bottom: 12px;width: 35%;overflow-x: auto;\"> <div id=\"divGraph" + j + "\" style=\"height: 200px;\"></div><label style=\"font-weight: bold;\">Total : " + intTotal + "</label></td>"));
                                    }
                                    else
                                    {
                                        activeTab.Controls.Add(new LiteralControl(@"<td class=""auto-style2"" style=""width:33%;""> <div id=""divGraph" + j + @""" style=""height: 200px; width: 80%;""></div></td>"));
                                    }
                                    if (intGraphsCount == intOneRowGraphCount - 1)
                                    {
                                        //if the graph count is reached to maximum count then </tr> is added then it breaks to new row
                                        activeTab.Controls.Add(new LiteralControl("</tr>"));
                                        intGraphsCount = 0;

                                    }
                                    else
                                    {
                                        //the graph count is incremented by 1 so that html tag <tr> and </tr> is appended properly
                                        intGraphsCount = intGraphsCount + 1;
                                    }

                                    //whichever graph the chart/Graph came back
                                    //it is associated with the tag <div> and added in to registered on client script
                                    //graph are loaded in the pages
                                    //input values are Json response from WebService,DivId,graphtype,graphname,IsMonthInclude
                                    if (strGraphType.ToLower() == "odometer")
                                    {
                                        // Script keys include j, so each graph row of the rebuilt
                                        // tab registers its own ready handler.
                                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "loadOdometerGraph" + j.ToString(), "<script language='javascript'>$(document).ready(function() {loadOdometerGraph('divGraph" + j + "','" + intTotal + "','" + intAssetCount + "','" + intAverage + "');});</script>");
                                    }
                                    else
                                    {
                                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "loadDynamicGraph" + j.ToString(), "<script language='javascript'>$(document).ready(function() {loadDynamicGraph('" + strJsonReturn + "','divGraph" + j + "','" + strGraphType + "','" + strGraphName + "','" + strIsMonthInclude.ToUpper() + "');});</script>");
                                    }
                                }
                                else if (dtJson != null && dtJson.Rows[0][0].ToString().ToLower() == "data not found")
                                {
                                    //for display type graph need to handle the Data not found case
                                    //so that it does not brings empty column in a row
                                    //if there is no data available then which suits our format filled with empty 
                                    //Response with label Data not Found 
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
                            }//Handle tabular data here
                            else if (strDisplayType.ToLower() == "other")
                            {
                                if (intGraphsCount == 0)
                                {
                                    activeTab.Controls.Add(new LiteralControl("<tr>"));
                                }

                                if (strGraphType.ToLower() == "tabular")
                                {
                                    //Handling Tabular Data
                                    strJsonReturn = strJsonReturn.Replace("\\", string.Empty);
                                    DataTable dtTabular = new DataTable();
                                    // A [] response leaves dtTabular as a new empty table, so only
                                    // the title and an empty header row are rendered.
                                    if (strJsonReturn.Replace("\"", "") != "[]")
                                    {
                                        dtTabular = JsonStringToDataTable(strJsonReturn);
                                        dtTabular = RemoveBlankColumns(dtTabular);
                                    }
                                    string strTableForControlOne = ConvertDatatableToHtmlTable(dtTabular, strGraphName, false);

                                    //HTML tag <td> is added to get the graphs in to the <tr> and sets the graphs width of 33%
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;\">" + strTableForControlOne + "</div></td>"));
                                }
                                else if (strGraphType.ToLower() == "content")
                                {
                                    //Handling Tabular Data
                                    string TableForControlOne = string.Empty;
                                    // Same two-split extraction of the second property's markup as
                                    // on the first render.
                                    if (!string.IsNullOrEmpty(strJsonReturn))
                                    {
                                        DataTable dt = JsonStringToDataTable(strJsonReturn);
                                        string splitFormatText = "\"";
                                        string[] compontnts = strJsonReturn.Split(new string[] { splitFormatText + "," + splitFormatText }, StringSplitOptions.None);
                                        string[] fontSplitFormatter = compontnts[1].Split(new string[] { splitFormatText + ":" + splitFormatText }, StringSplitOptions.None);
                                        TableForControlOne = fontSplitFormatter[1].Substring(0, fontSplitFormatter[1].Length - 2);
                                    }

                                    //HTML tag <td> is added to get the graphs in to the <tr> and sets the graphs width of 33%
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;overflow-y: scroll;\">" + TableForControlOne + "</div></td>"));
                                }//LEVEL TABULAR
                                else if (strGraphType.ToLower() == "leveltabular")
                                {
                                    //Handling Tabular Data
                                    strJsonReturn = strJsonReturn.Replace("\\", string.Empty);
                                    DataSet dsLevelTabular = new DataSet();
                                    DataTable dt = JsonStringToDataTable(strJsonReturn);
                                    // In a drill-down request IsDisplayBackButton is true, so the
                                    // level table gets a Back row and plain cells.
                                    string strTableForControlOne = ConvertDatatableToHtmlTable(dt, strGraphName, true);

                                    //HTML tag <td> is added to get the graphs in to the <tr> and sets the graphs width of 33%
                                    activeTab.Controls.Add(new LiteralControl("<td class=\"auto-style2\" style=\"width:33%;\"> <div id=\"divGraph" + j + "\" style=\"height: 200px; width: 80%;\">" + strTableForControlOne + "</div></td>"));
                                }
                                //end
                                // based one the Graph count per row will be decided in this case the one row has 3 graphs
                                if (intGraphsCount == intOneRowGraphCount - 1)
                                {
                                    //if the graph count is reached to maximum count then </tr> is added ten it breaks to new row
                                    activeTab.Controls.Add(new LiteralControl("</tr>"));
                                    intGraphsCount = 0;
                                }
                                else
                                {
                                    //the graph count is incremented by 1 so that html tag <tr> and </tr> is appended properly
                                    intGraphsCount = intGraphsCount + 1;
                                }
                            }
                        }//json return blank check
                    }
                }
                //for tabs those which have graph apart from default
                //this is used to close the table and tr tag properly
                
                if (strIsDefault != "1" && intGraphsCount < intOneRowGraphCount)
                {
                    // Closes the last row and the table opened before the loop.
                    activeTab.Controls.Add(new LiteralControl("</tr>"));
                    activeTab.Controls.Add(new LiteralControl("</table>"));
                }
                
                // drSelectDetails was already found non-empty above, so this branch runs and
                // builds the panes from the tab's stored Filter text.
                if (drSelectDetails != null)
                {
                    //in case filter is present to the tabpanel or graph}
                    //set the save filter button visibility true
                    save_value.Style.Add("display", "initial");

                    AjaxControlToolkit.AccordionPane Accordion = new AjaxControlToolkit.AccordionPane();
                    filter = drSelectDetails[0][2].ToString();
                    // The filter parameter is overwritten here: from this point it holds the pane
                    // definitions, not the selected criteria.
                    this.ViewState["DashboardFilterKeys"] = filter;

                    if (!string.IsNullOrEmpty(filter))
                    {
                        export.WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Filter started");
                        divFilterIcon.Visible = true;
                        btnDiv.Visible = true;
                        panelFilter.Visible = true;

                        List<string> myList = filter.Split(new[] { "<!>" }, StringSplitOptions.None).ToList();
                        for (int ji = 0; ji < myList.Count; ji++)
                        {
                            strFilter = myList[ji];
                            strFilter = strFilter.Replace("@UserAreaId", strUserAreaId);
                            if (strFilter.ToUpper() == "PERIOD")
                            {
                                string strFromDatePeriod = string.Empty;
                                string strToDatePeriod = string.Empty;

                                if (this.ViewState["DashboardFromDate"] != null)
                                {
                                    strFromDatePeriod = (string)this.ViewState["DashboardFromDate"];
                                }
                                if (this.ViewState["DashboardToDate"] != null)
                                {
                                    strToDatePeriod = (string)this.ViewState["DashboardToDate"];
                                }

                                Accordion = new AjaxControlToolkit.AccordionPane();
                                // The PERIOD pane's ID is built from the whole filter definition
                                // text.
                                Accordion.ID = "AccordionPane" + filter;
                                Accordion.HeaderContainer.Controls.Add(new LiteralControl(@"<label style=""font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px"">From Date - To Date</label>"));

                                Accordion.ContentContainer.Controls.Add(new LiteralControl("From Date:"
                                                 + "<br><input type=\"text\" class=\"txtbox\" style=\"width: 130px\"  name=\"FromDate\" id=\"FromDate\" value=\""
                                                + System.Web.HttpUtility.HtmlAttributeEncode(strFromDatePeriod) + "\"" + ">"
                                                + "<br>To Date:<br>" + "<input type=\"text\" class=\"txtbox\" name=\"ToDate\" id=\"ToDate\" style=\"width: 130px\" value=\""
                                                + System.Web.HttpUtility.HtmlAttributeEncode(strToDatePeriod) + "\""
                                                + ">"));
                                accordion.Panes.Add(Accordion);
                            }
                            else
                            {

                                //filter will contain combination of search and name key whereas search will be query and name will the key or names desired in the filtert panel
                                Accordion = new AjaxControlToolkit.AccordionPane();
                                Accordion.ID = "AccordionPane" + ji.ToString();

                                //query is run to get the data from db to dynamically populate i.e
                                //query contain key value pair
                                //value will be of Query string and the key will be the name to be displayed in UI
                                //value passed will in the format eg. Query:Region
                                sqlQuery = strFilter;
                                // Runs the filter entry as a query. Its first column becomes the
                                // checkbox value and its second column the pane header and the box
                                // labels.
                                dsFilter = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQuery);
                                string strColumn = String.Empty;
                                string strTable = String.Empty;
                                if (dsFilter.Tables.Count != 0)
                                {
                                    strColumn = dsFilter.Tables[0].Columns[0].ColumnName;
                                    strTable = dsFilter.Tables[0].Columns[1].ColumnName;
                                }
                                
                                Accordion.HeaderContainer.Controls.Add(new LiteralControl(@"<label style=""font-family: arial,helvetica,sans-serif;font-Weight:bold;font-Size:12px"">" + strTable + "</label>"));

                                Accordion.ContentContainer.Controls.Add(new LiteralControl("<div style=\"height: 360px;\"><ul>"));
                                int iCheckBoxCounter = 1;

                                string strFilterCriteria = string.Empty;
                                if (this.ViewState["CheckedFilterCriteria"] != null)
                                {
                                    strFilterCriteria = (string)this.ViewState["CheckedFilterCriteria"];
                                }
                                string[] result = null;
                                string[] segmentResult = null;
                                string strFilterKey = string.Empty;
                                string getKeyStringVal = string.Empty;
                                if (!string.IsNullOrEmpty(strFilterCriteria))
                                {
                                    // Same col:values_col:values parsing as in CreateDynamicTabs,
                                    // but here the saved key is lower-cased and compared with
                                    // strColumn exactly as the query returns it.
                                    string[] strColumnSegment = strFilterCriteria.Split('_');
                                    foreach (string CheckVal in strColumnSegment)
                                    {
                                        segmentResult = CheckVal.Split(':');
                                        if (segmentResult.Count() > 0)
                                        {
                                            strFilterKey = segmentResult[0];
                                            getKeyStringVal = segmentResult[1];
                                            if (strFilterKey.ToLower() == strColumn)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (dsFilter.Tables.Count != 0)
                                {
                                    foreach (DataRow dr in dsFilter.Tables[0].Rows)
                                    {

                                        // A substring test on the whole saved list text, not a
                                        // comparison item by item.
                                        if (getKeyStringVal.Contains(dr[strColumn].ToString()))
                                        {
                                            //dynamic string is created for checkbox
                                            //eg.<li style="font-Size: 10px;margin-left:-35px;"><input type='checkbox' name='City' 
                                            //id="City1"  class='dCheckBoxClasss'  value="City:H" >Hyderabad</li>
                                            Accordion.ContentContainer.Controls.Add(
                                                new LiteralControl(
                                                "<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" +
                                                strTable + "' id=\"" + strTable +
                                                iCheckBoxCounter.ToString() + "\"  class='dCheckBoxClasss'  value=\"" +
                                                strColumn + "_" + dr[strColumn] + "\" checked>" +
                                                dr[strTable] + "</li>")
                                                );

                                        }
                                        else
                                        {
                                            Accordion.ContentContainer.Controls.Add(
                                            new LiteralControl(
                                            "<li style=\"font-Size: 10px;margin-left:-35px;\"><input type='checkbox' name='" +
                                            strTable + "' id=\"" + strTable +
                                                iCheckBoxCounter.ToString() + "\"  class='dCheckBoxClasss'  value=\"" +
                                                strColumn + "_" + dr[strColumn] + "\">" +
                                            dr[strTable] + "</li>")
                                            );
                                        }


                                        // Keeps checkbox ids unique within this pane's name.
                                        iCheckBoxCounter++;
                                    }
                                }

                                Accordion.ContentContainer.Controls.Add(new LiteralControl("</ul></div>"));
                                accordion.Panes.Add(Accordion);
                            }
                        }
                    }
                    else
                    {
                        // The tab has no filter text, so the filter icon, buttons and panel are
                        // hidden.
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

                export.WriteToLog("getSelectedTabPanelGraphs():Returned ----  ", "Filter ended");


            }
        }
        catch (Exception ex)
        {
            // Logs the full exception text, including its stack trace.
            export.WriteToLog("getSelectedTabPanelGraphs():Exception ----  ", ex.ToString());
        }
     
    }

    /// <summary>
    /// Applies the checked filter boxes and the dates. hdnFilter holds comma-separated checkbox
    /// values of the form column_key. These are grouped by column into two strings: the graph
    /// filter col:k1,k2!col2:k3, kept in Session["DashboardFilter"], and the same groups joined by
    /// underscores in ViewState["CheckedFilterCriteria"] for re-checking boxes. For example,
    /// RegionId_1,RegionId_3,StateId_7 gives RegionId:1,3!StateId:7 and RegionId:1,3_StateId:7. The
    /// active tab is then rebuilt with these values.
    /// </summary>
    public void btnFilter_Click(object sender, ImageClickEventArgs e)
    {
        //get selected checked gfilter id and columnname
        try
        {
            string strFilterCondition = string.Empty;
            //referred for graph
            List<string> lCorrespondingFilterItem = new List<string>();
            //referred for control
            List<string> lCorrespondingFilterColumn = new List<string>();

             
            // A separate page object, created only to call GetFlag; GetFlag replaces that object's
            // connection, not this page's.
            DashBoardGraph g = new DashBoardGraph();

              
             string strFromDate = string.Empty;
              string strToDate = string.Empty;
            string strColumnName = string.Empty;
            string strCorresFilterItem = string.Empty;

            string strSelectedFilter = hdnFilter.Value.ToString();
            strFromDate = hdnFromDate.Value.ToString();
            strToDate = hdnToDate.Value.ToString();
            // Client script can post the text undefined for an unset date, which is treated as
            // empty.
            if (strFromDate == "undefined")
            {
                strFromDate = string.Empty;
            }
            if (strToDate == "undefined")
            {
                strToDate = string.Empty;
            }

            //check formdate value and todate value needs to store in viewstate
            if (!string.IsNullOrEmpty(strFromDate) || !string.IsNullOrEmpty(strToDate))
            {
                // The dates are saved only when at least one is given. Applying a filter without
                // dates therefore keeps any earlier dates in ViewState for the panes, while the
                // rebuild below receives empty values and falls back to the current month.
                this.ViewState["DashboardFromDate"] = strFromDate;
                this.ViewState["DashboardToDate"] = strToDate;
            }
            

            Dictionary<string, string> dReferedKey = new Dictionary<string, string>();
            Dictionary<string, string> dRemoveKeyValue = new Dictionary<string, string>();

            string finalFilterString = string.Empty;
            string[] splitMainString = strSelectedFilter.Split(new Char[] { ',' });


              

            foreach (string result in splitMainString)
            {
                 if (!string.IsNullOrEmpty(result))
                {
                    
                    // Splits on the underscore and takes the first two parts, so neither column
                    // names nor keys may contain an underscore. A value without one makes index 1
                    // throw, and the catch logs it.
                    strColumnName = result.Split(new Char[] { '_' })[0];
                    strCorresFilterItem = result.Split(new Char[] { '_' })[1];

                    // Each column is classified once, when first seen, by GetFlag: a column of
                    // AREALEVELMASTER goes into lCorrespondingFilterItem and any other column into
                    // lCorrespondingFilterColumn. Both branches below then accumulate the values
                    // the same way.
                    if (!lCorrespondingFilterItem.Contains(strColumnName) && !lCorrespondingFilterColumn.Contains(strColumnName))
                    {
                         if(g.GetFlag(strColumnName))
                        {
                            lCorrespondingFilterItem.Add(strColumnName);
                        }
                        else
                        {
                            lCorrespondingFilterColumn.Add(strColumnName);
                        }
                        
                    }

                    if (lCorrespondingFilterItem.Contains(strColumnName))
                    {
                        if (dReferedKey.ContainsKey(strColumnName))
                        {

                            dReferedKey[strColumnName] = dReferedKey[strColumnName] + "," + strCorresFilterItem;
                            dRemoveKeyValue[strColumnName] = dRemoveKeyValue[strColumnName] + "," + strCorresFilterItem;
                        }
                        else
                        {
                            dReferedKey.Add(strColumnName, strCorresFilterItem);
                            dRemoveKeyValue.Add(strColumnName, strCorresFilterItem);
                        }
                            
                    }
                    else
                    {
                         if (dReferedKey.ContainsKey(strColumnName))
                        {
                            dReferedKey[strColumnName] = dReferedKey[strColumnName] + "," + strCorresFilterItem;
                            dRemoveKeyValue[strColumnName] = dRemoveKeyValue[strColumnName] + "," + strCorresFilterItem;
                        }
                        else
                        {
                            dReferedKey.Add(strColumnName, strCorresFilterItem);
                            dRemoveKeyValue.Add(strColumnName, strCorresFilterItem);
                        }
                    }
                   

                }
            }
            if (dReferedKey.Count > 0 )
            {
                foreach (KeyValuePair<string, string> dictionary in dReferedKey)
                {
                    // Each group is prefixed with !, and the first character is removed after the
                    // loop.
                    finalFilterString += "!" + dictionary.Key + ":" + dictionary.Value;
                }

                foreach (KeyValuePair<string, string> dictionary in dRemoveKeyValue)
                {
                    if (!lCorrespondingFilterItem.Contains(dictionary.Key))
                    {
                        // Both branches append the same text, so every group appears in the
                        // criteria string, each followed by an underscore; the final underscore is
                        // trimmed below.
                        strFilterCondition = strFilterCondition + dictionary.Key + ":" + dictionary.Value + "_";
                    }
                    else
                    {
                        strFilterCondition = strFilterCondition + dictionary.Key + ":" + dictionary.Value + "_";
                    }
                }

               
            }
            if (finalFilterString.Length > 1)
            {
                finalFilterString = finalFilterString.Substring(1);
            }
             if (strFilterCondition.Length > 1)
            {
                strFilterCondition = strFilterCondition.Substring(0, strFilterCondition.Length - 1);
            }
            System.Web.HttpContext.Current.Session["DashboardFilter"] = finalFilterString;
            this.ViewState["CheckedFilterCriteria"] = strFilterCondition;
            //get tabpanel selected tabcontroller
            AjaxControlToolkit.TabPanel TabPanelSelected = TabContainer1.ActiveTab;
            //get the index of the selected Tabcontroller
            int intActiveTabIndex = Session["SelectTabIndex"] != null ? (int)Session["SelectTabIndex"] : TabContainer1.ActiveTabIndex;

            // The tab index falls back to the container's current index when no tab change has
            // been recorded in session.
            getSelectedTabPanelGraphs(TabPanelSelected, intActiveTabIndex, "", finalFilterString, strFromDate,strToDate, "");    
       }
        catch (Exception ex)
        {


            export.WriteToLog("btnFilter_Click():Exception ----  ", (ex.InnerException ?? ex).Message);
           

        }
    }
    /// <summary>
    /// Walks the accordion panes, looks up a CheckBoxList with ID STATE1 and gathers its selected
    /// items into a local string, then returns the control found by the ID stored in
    /// Session["ActiveTabContainerId"]. A missing STATE1 list or a missing session key throws, and
    /// exceptions from the loop are rethrown unchanged.
    /// </summary>
    private Control GetControl()
    {
        string result = string.Empty;
        try
        {
            if (TabContainer1.Tabs.Count > 0)
            {
                //no of accordion pane are present in the page
                foreach (AjaxControlToolkit.AccordionPane pane in accordion.Panes)
                {
                    string ids = pane.ID;

                    ids.Substring(ids.Length - 1);

                    CheckBoxList cBlst = (CheckBoxList)accordion.FindControl("STATE1");

                    result = string.Empty;
                    foreach (ListItem item in cBlst.Items)
                    {
                        if (item.Selected == true)
                        {
                            result += "\\n";
                            result = result + item.Text + "    " + item.Value;

                        }

                    }
                }
            }
        }
        catch (Exception)
        {
           
            throw;
        }

        return FindControl(Session["ActiveTabContainerId"].ToString());
    }

    /// <summary>
    /// Returns true only when a column with the given name exists in the AREALEVELMASTER table,
    /// checked through the SQL Server sys.columns catalog. It replaces this object's con with a new
    /// connection. Any error is logged and gives false.
    /// </summary>
    public  bool GetFlag(string strColumn)
    {
        try
        {


            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // OdbcCommand binds parameters by position to the ? marker, so the @NAME label added
            // below plays no part in matching.
            OdbcCommand cmd = new OdbcCommand("SELECT 1 FROM SYS.COLUMNS  WHERE NAME = ?  AND OBJECT_ID = OBJECT_ID(N'AREALEVELMASTER')", con);
            cmd.Parameters.AddWithValue("@NAME", strColumn);
            cmd.CommandTimeout = 0;
            con.Open();
            object obj = cmd.ExecuteScalar();


            // Only a scalar that reads 1 counts as found; when there is no row the result is null
            // and the method falls through to false.
            if (obj != DBNull.Value && obj != null && !string.IsNullOrEmpty(obj.ToString().Trim()) && obj.ToString() == "1")
                return true;


        }
        catch (Exception ex)
        {
            export.WriteToLog("GetFlag():Exception ----  ", (ex.InnerException ?? ex).Message);

        }
        finally
        {
            // Runs even when Open failed; closing a connection that was never opened does nothing.
            con.Close();
        }
        return false;
    }

    /// <summary>
    /// Builds the default tab's layout and adds the tab to TabContainer1. The first part is a
    /// control row with a date label, a month dropdown, a hidden loading image, a Create Chart
    /// button, a hidden Back button, two hidden fields and three message labels. Below it sit
    /// side-by-side chart containers and a list container for state labels. Apart from the panel's
    /// own ID, every ID is fixed rather than derived from tabSequence.
    /// </summary>
    protected void CreateDefaultTab(AjaxControlToolkit.TabPanel defaultTab,int tabSequence)
    {
        try
        {
            // The default tab has no filter panes, so the filter icon, buttons and panel are
            // hidden.
            divFilterIcon.Visible = false;
            btnDiv.Visible = false;
            panelFilter.Visible = false;

            defaultTab.ID = "TabPanel" + tabSequence.ToString();
            defaultTab.HeaderText = strTabName;

            HtmlTable tableOne = new HtmlTable();
            HtmlTableRow tr = new HtmlTableRow();
            tr = new HtmlTableRow();
            tr.EnableViewState = true;
            //within each runat attribute id is added so we can fetch it in codebehind
            tr.ID = "myRow";
            // Adding runat as an attribute only writes it into the HTML; the row is already a
            // server control because it is created in code.
            tr.Attributes.Add("runat", "server");
            HtmlTableCell td = new HtmlTableCell();
            //added label date which contains date 
            Label lblDate = new Label();

            HiddenField hidden = new HiddenField();


            //applied month for display the SP calculation to dates
            td.Align = "left";
            td.Controls.Add(lblDate);
            tr.Cells.Add(td);

            td = new HtmlTableCell();

            td.Align = "left";


            DropDownList ddlMonth = new DropDownList();

            ddlMonth.EnableViewState = true;
            ddlMonth.ID = "ddlMonth";

            ddlMonth.Width = 150;
            ddlMonth.CssClass = "newbtn1 newbtn1-default";
            ddlMonth.Style.Add("border-color", "#ccc");

            // Twelve month rows from bindMonthDdl, newest first. Select Month is inserted at index
            // 0, so SelectedIndex 1 picks the most recent month.
            DataTable dataTable = bindMonthDdl();

            ddlMonth.DataSource = dataTable.DefaultView;
            ddlMonth.DataTextField = "Month";
            ddlMonth.DataValueField = "MonthNumber";
            ddlMonth.DataBind();
            ddlMonth.Items.Insert(0, "Select Month");
            ddlMonth.SelectedIndex = 1;
            ddlMonth.Attributes.Add("runat", "server");
            td.Controls.Add(ddlMonth);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            Image imgLoad = new Image();
            imgLoad.ID = "GraphprocessingIMG";
            imgLoad.ImageUrl = "images/ajax-loader1.gif";
            // Hidden with visibility rather than display, so the image keeps its space in the row.
            imgLoad.Style.Add("visibility", "hidden");
            imgLoad.Attributes.Add("runat", "server");
            td.Controls.Add(imgLoad);
            tr.Cells.Add(td);



            td = new HtmlTableCell();
            //create new tabcontainer  falg is check means the dynamcic tab will
            //create generate graph button
            td.ID = "Appendbutton";
            td.Width = "150px";
            Button btnCreatePieChart = new Button();
            btnCreatePieChart.ID = "btnCreatePieChart";

            btnCreatePieChart.CssClass = "btnForGraph";

            btnCreatePieChart.Text = "Create Chart";

            td.Controls.Add(btnCreatePieChart);
            tr.Cells.Add(td);


            td = new HtmlTableCell();
            td.ID = "backButton";
            td.Width = "100px";
            Button btnBack = new Button();

            btnBack.ID = "btnBack";

            btnBack.Style.Add("background-image", "url('images/gobackicon11.png')");
            btnBack.Style.Add("display", "none");
            btnBack.Style.Add("width", "32px");
            btnBack.Style.Add("background-color", "white");


            btnBack.CausesValidation = false;

            // Returning false from the client onclick stops the button from submitting the form,
            // and display none keeps it out of view.
            btnBack.Attributes["OnClick"] = "return false;";

            td.Controls.Add(btnBack);
            tr.Cells.Add(td);






             

            td = new HtmlTableCell();
            hidden = new HiddenField();
            hidden.ID = "HiddenField1";
            td.Controls.Add(hidden);
            tr.Cells.Add(td);

           

            td = new HtmlTableCell();
            lblDate = new Label();
            lblDate.ID = "lblLevel1";
            lblDate.CssClass = "tblLabel";
            lblDate.Attributes.Add("runat", "server");
            td.Controls.Add(lblDate);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            hidden = new HiddenField();
            hidden.ID = "HiddenField2";
            td.Controls.Add(hidden);
            tr.Cells.Add(td);

             

            td = new HtmlTableCell();
            lblDate = new Label();
            lblDate.ID = "lblLevel2";
            lblDate.CssClass = "tblLabel";
            lblDate.Attributes.Add("runat", "server");
            td.Controls.Add(lblDate);
            tr.Cells.Add(td);

            td = new HtmlTableCell();
            lblDate = new Label();
            lblDate.ID = "lblMessage";
            lblDate.CssClass = "tblLabel";
            lblDate.Attributes.Add("runat", "server");
            td.Controls.Add(lblDate);
            tr.Cells.Add(td);

            tableOne.Controls.Add(tr);
            defaultTab.Controls.Add(tableOne);
            //second

            HtmlGenericControl divOne = new HtmlGenericControl("DIV");
            // Holds two floating children: ChartDiv, 45% wide on the left, and LineDiv, 50% wide
            // on the right, each containing a chart container 70% high.
            divOne.Style.Add("margin-bottom", "400px");
            HtmlGenericControl divTwo = new HtmlGenericControl("DIV");
            divTwo.ID = "ChartDiv";
            divTwo.Style.Add("float", "left");
            divTwo.Style.Add("width", "45%");
            divTwo.Style.Add("height", "100%");
            HtmlGenericControl divSuperTwo = new HtmlGenericControl("DIV");
            divSuperTwo.ID = "chartContainer";
            divSuperTwo.Style.Add("width", " 100%");
            divSuperTwo.Style.Add("height", "70%");
            divTwo.Controls.Add(divSuperTwo);

            HtmlGenericControl divThree = new HtmlGenericControl("DIV");
            divThree.ID = "Div1";
            divThree.Style.Add("width", " 10%");
            divThree.Style.Add("height", "30%");
            divThree.Style.Add("font-size", " 10px");
            divTwo.Controls.Add(divThree);

            HtmlGenericControl divLine = new HtmlGenericControl("DIV");
            divLine.ID = "LineDiv";
            divLine.Style.Add("float", "right");
            divLine.Style.Add("width", "50%");
            divLine.Style.Add("height", "100%");
            divSuperTwo = new HtmlGenericControl("DIV");
            divSuperTwo.ID = "LinechartContainer";
            divSuperTwo.Style.Add("width", " 100%");
            divSuperTwo.Style.Add("height", "70%");
            divLine.Controls.Add(divSuperTwo);

            divOne.Controls.Add(divTwo);
            divOne.Controls.Add(divLine);

            defaultTab.Controls.Add(divOne);

            //creating label container for each state
            divOne = new HtmlGenericControl("DIV");
            divTwo = new HtmlGenericControl("DIV");
            //inner div
            divThree = new HtmlGenericControl("DIV");
            // Positioned with a 48% left margin so it lines up beneath the right-hand line chart
            // area. Its ul child has the ID menu.
            divThree.ID = "lableContainerforState";
            divThree.Style.Add("width", " 41%");
            divThree.Style.Add("height", "30%");
            divThree.Style.Add("font-size", " 12px");
            divThree.Style.Add("margin-left", "48%");

            HtmlGenericControl divFour = new HtmlGenericControl("ul");
            divFour.ID = "menu";
            divFour.Style.Add("class", "justList");
            divFour.Style.Add("width", " 100%");
            divFour.Style.Add("height", "100%");
            divFour.Style.Add("font-size", " 12px");
            divFour.Style.Add("font-weight", "bold");
            divThree.Controls.Add(divFour);

            //end
            divTwo.Controls.Add(divThree);


            divOne.Controls.Add(divTwo);

            defaultTab.Controls.Add(divOne);
            









            TabContainer1.Tabs.Add(defaultTab);
        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDefaultTab():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Keeps the parts of the selected filter that a graph uses. GraphFilter lists base column
    /// names separated by commas, and SelectedFilter holds col:values segments separated by !. For
    /// each base name, the first segment whose key equals the name plus id, ignoring case, is kept,
    /// and the kept segments are joined with !. For example, GraphFilter Region,Sku with
    /// RegionId:1,3!StateId:7 gives RegionId:1,3. The output order follows GraphFilter.
    /// </summary>
    protected string ReturnGraphFilter(string GraphFilter, string SelectedFilter)
    {
        string returnString = string.Empty;
        string[] strSplitClmName= null;
        string[] GraphFilterColmn = GraphFilter.Split(new Char[] { ',' });
        string[] SelectedFilterColmn = SelectedFilter.Split(new Char[] { '!' });
        foreach (string clm in GraphFilterColmn)
        {
            foreach (string rslt in SelectedFilterColmn)
            {
                strSplitClmName = rslt.Split(new Char[] { ':' });
                if (strSplitClmName.Count() > 0)
                {
                    string colname = clm+"id";
                    if (colname.ToLower() == strSplitClmName[0].ToString().ToLower())
                    {
                        returnString += rslt + "!";
                        break;
                    }
                }

            }
        }
        // Removes the trailing ! left after the last kept segment. When nothing matches, the
        // result stays empty and @Filters is replaced with nothing.
        if (returnString.Length > 1)
        {
            returnString = returnString.Substring(0, returnString.Length - 1);
        }

        return returnString;
    }

    /// <summary>
    /// Maps 1 to 12 to fixed English three-letter abbreviations, independent of culture, and any
    /// other number to an empty string. These abbreviations form the d/Mon/yyyy dates placed in
    /// graph URLs.
    /// </summary>
    public string getMonthInWords(int month)
    {
        string strMonth = "";
        int today = month;
        switch (today)
        {
            case 1: strMonth = "Jan";
                break;
            case 2: strMonth = "Feb";
                break;
            case 3: strMonth = "Mar";
                break;
            case 4: strMonth = "Apr";
                break;
            case 5: strMonth = "May";
                break;
            case 6: strMonth = "Jun";
                break;
            case 7: strMonth = "Jul";
                break;
            case 8: strMonth = "Aug";
                break;
            case 9: strMonth = "Sep";
                break;
            case 10: strMonth = "Oct";
                break;
            case 11: strMonth = "Nov";
                break;
            case 12: strMonth = "Dec";
                break;
           
            default: strMonth = ""; 
                break;
        }
        return strMonth; 
    }
    

    
    #endregion
    #region "UOM Events"
    /// <summary>
    /// Returns the UOMDescription values from UOMMaster in id order. When FillCombo returns no
    /// table, Tables[0] throws to the caller.
    /// </summary>
    public DataTable getUOM()
    {
        DataSet ds = new DataSet();
        DataTable dt = new DataTable("UOM");
        ds = objGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", "select UOMDescription from UOMMaster order by id");
        
        return ds.Tables[0];
    }

    /// <summary>
    /// Rebuilds the active tab with the unit chosen in the UOM dropdown, read from the hdnUOM
    /// hidden field. The Select UOM placeholder means no unit, so URLs keep their own UOM
    /// parameter. A region posted as the text undefined is treated as none. The filter and dates
    /// come from session and ViewState, as saved by btnFilter_Click.
    /// </summary>
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strUOM = hdnUOM.Value.ToString();
        if (strUOM == "Select UOM")
        {
            strUOM = string.Empty;
        }
        AjaxControlToolkit.TabPanel TabPanelSelected = TabContainer1.ActiveTab;
        int intActiveTabIndex = TabContainer1.ActiveTabIndex;
        string SelectedFilter = (string)System.Web.HttpContext.Current.Session["DashboardFilter"];

        string strFromDate = (string)this.ViewState["DashboardFromDate"];
        string strToDate = (string)this.ViewState["DashboardToDate"];
        string strregionId = hdnRegionId.Value.ToString();
        if(strregionId.ToLower() == "undefined")
        {
            strregionId = "";
        }
        getSelectedTabPanelGraphs(TabPanelSelected, intActiveTabIndex, strregionId, SelectedFilter, strFromDate, strToDate,strUOM);
    }

    /// <summary>
    /// Returns a table row with two empty cells and a right-aligned UOM dropdown. Only
    /// DataTextField is set, so each item's value equals its text, and that text is what
    /// SelectedValue is matched against when a previous choice is restored. Select UOM is inserted
    /// at index 0 after binding. The row uses the ID myRow, the same ID as the default tab's
    /// control row.
    /// </summary>
    protected HtmlTableRow CreateUOMDropdownlist(string UOM)
    {
        HtmlTableRow tr = new HtmlTableRow();
        tr = new HtmlTableRow();
        tr.EnableViewState = true;
        //within each runat attribute id is added so we can fetch it in codebehind
        tr.ID = "myRow";
        tr.Attributes.Add("runat", "server");
        HtmlTableCell td = new HtmlTableCell();
        tr.Cells.Add(td);
        
        td = new HtmlTableCell();
        tr.Cells.Add(td);

         td = new HtmlTableCell();
        td.Align = "right";
        DropDownList ddlUOM = new DropDownList();
        ddlUOM.ID = "ddlUOM";
        ddlUOM.Width = 150;
        ddlUOM.CssClass = "uomTextbox";
        ddlUOM.Attributes.Add("runat", "server");
        ddlUOM.EnableViewState = true;
        ddlUOM.AppendDataBoundItems = true;
        DataTable dataTable = getUOM();

        ddlUOM.DataSource = dataTable.DefaultView;
        ddlUOM.DataTextField = "UOMDescription";
        ddlUOM.DataBind();
        ddlUOM.Items.Insert(0, "Select UOM");
         if(!string.IsNullOrEmpty(UOM))
        {
            ddlUOM.SelectedValue = UOM;
        }
        td.Controls.Add(ddlUOM);
        tr.Cells.Add(td);

        return tr;
    }

    /// <summary>
    /// Renders a query result as a bordered HTML table string: a header row of column names in bold
    /// cells on a light blue background, then one row per record with each value's ToString. The
    /// table is an inline block, fixed at 430px high and 1330px wide, that scrolls in both
    /// directions. An empty result gives the header row only.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
         StringBuilder strHTMLBuilder = new StringBuilder();
      strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;background-color:white;display: inline-block;height: 430px;overflow-y: auto;overflow-x: auto;width: 1330px;border-style: hidden;\">");
      
         
          
           
            //add header row
            strHTMLBuilder.Append("<tr>");
           
            for (int i = 0; i < dt.Columns.Count; i++)
                strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>");
           
            strHTMLBuilder.Append("</tr>");
            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHTMLBuilder.Append("<tr>");
              
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }
                
                strHTMLBuilder.Append("</tr>");
            }
           
            //close table
            strHTMLBuilder.Append("</table>");
      

            //return the HTML string
     return strHTMLBuilder.ToString();  
  }
    #endregion
}
