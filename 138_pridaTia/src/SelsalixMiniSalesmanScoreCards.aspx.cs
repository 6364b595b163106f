/*
 * Serves a sales score card report page. On each request it first checks the user's right to the
 * page against CONTROLMASTER and CONTROLACCESSRIGHTS. On the first load it fills the state, city,
 * salesman, customer class, financial year and period lists. The list handlers narrow the city,
 * salesman and customer class choices through shared fields (conn, cmd, da, strQuery) and level
 * names kept in ViewState. Go turns the chosen year and period into a date range from PDate, runs
 * the score card procedure, renders the first result table as HTML and keeps the whole DataSet in
 * Session. Export reads that DataSet back and writes an HTML-table file or an Excel workbook into
 * ManualExcelsheet, then opens it through startup script.
 */
#region "Using"
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Data.Odbc;
using System.Text;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Runtime.InteropServices.ComTypes;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;
#endregion "Using"

namespace pridaTia
{
    public partial class SelsalixMiniSalesmanScoreCards : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region "Declarations
        /// <summary>
        /// Helper used for scalar lookups, combo fills and display label names; each call here
        /// passes the connection string explicitly.
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Used in this page only for its WriteToLog calls.
        /// </summary>
        Export export = new Export();
        /// <summary>
        /// SQL text shared by every method. Each method overwrites it before use, so after a call
        /// it holds the last query built; btnGo_Click logs it after running the procedure.
        /// </summary>
        String strQuery = String.Empty;
        String strLoginId = String.Empty;
        String strCriteria = String.Empty;
        /// <summary>
        /// Scratch value reused by Page_Load, FillCityControl and FillSalesManControl for both raw
        /// level column names and display labels. Its content depends on which fill ran last, so
        /// read it only right after setting it.
        /// </summary>
        String stateLevelName = String.Empty;
        String strStateName = String.Empty;
        /// <summary>
        /// Set in Page_Load from the ConnectionString app setting and passed to the genClass
        /// helpers, which take a connection string rather than conn.
        /// </summary>
        string connectionString = String.Empty;
        /// <summary>
        /// These starting instances are replaced by a new command and adapter in each fill and
        /// query method before use.
        /// </summary>
        private OdbcCommand cmd = new OdbcCommand();
        private OdbcDataAdapter da = new OdbcDataAdapter();
        /// <summary>
        /// Created fresh in Page_Load on every request. The fill methods open it when closed, and
        /// btnGo_Click closes it in its finally block.
        /// </summary>
        private OdbcConnection conn;
        /// <summary>
        /// Used only by the page right check at the top of Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;


        //--- Excel Export Global Variables ---//
        string excelHeader;
        /// <summary>
        /// These style strings are filled by fetchExcelCss from Session values, each wrapped in
        /// double quotes so it can follow style= directly in generated HTML.
        /// </summary>
        string excelTitle;
        string excelTD;
        string excelTotal;
        string excelMainHeader;
        string excelTable;
        /// <summary>
        /// Read from the settings table on the first load only. Because fields reset on every
        /// request, it travels across postbacks in ViewState["FirstMonth"].
        /// </summary>
        private int FirstMonth;
        /// <summary>
        /// Today's date at midnight. It sets the default year and period selections and the year
        /// list rows.
        /// </summary>
        DateTime currentDateTime;

        // SSO Login config flag
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion "Declarations

        /// <summary>
        /// Runs when the ucId control initialises, which comes before this page's Load event, and
        /// calls its Redirect.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        #region "Event Handlers"

        /// <summary>
        /// Set when the right check redirects away. Redirect with false does not stop the page, so
        /// postback event handlers still run after Page_Load. Each of those handlers therefore
        /// returns at once when this is true.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Page_Load has two independent try blocks. The right check runs on every request, and
        /// list filling runs on the first request only.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            #region Page Control Level Rights
            try
            {
                //Page rights validation done by Destop directly which will not be there in Tablet. If user not geven access to page and trying to access saved tabid.aspx page into adddress bar, page rights wont work that time, so page level rights checking forcefully, by seting conn and cmd obj here in Page_Load.    
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of the request. Replacing every "/" turns
                // "/Page.aspx" into "Page.aspx" and "/app/Page.aspx" into "appPage.aspx", and that
                // text must match CONTROLMASTER.Url.
                string CurrentPageUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user holds a right on the control whose Url matches.
                // The top 1 subquery picks a single Id when several CONTROLMASTER rows share the
                // Url.
                string sql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentPageUrl.Replace("/", "");

                // Separate lookup that tells whether the page is registered in CONTROLMASTER at
                // all, whatever the user.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentPageUrl.Replace("/", "");

                // ExecuteScalar gives null when no row comes back. A registered page without a
                // right for this user redirects. A page with no CONTROLMASTER row is let through
                // even without a right row.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null) // If rights not given to page, redirect to menu page.
                {
                    // Redirect with false plus CompleteRequest skips the rest of the request
                    // pipeline without throwing. The page's own events still run, which is why
                    // isAccessDenied is set next.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Leaving Page_Load here also skips the list-filling block below, but the
                    // finishing block still runs.
                    return;
                }
                conUrl.Close();
                 export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // SSO Login
                if (_IsOktaLogin)
                {
                    // Any exception in the right check, such as a failed open or a missing
                    // LoginId, sends the user to a login page. The SSO config flag decides which
                    // one.
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                 export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :Page Load ", ex.ToString());
            }
            #endregion Page Control Level Rights

            #region Page_Load()

            try
            {
                // Disable gettting collection many time.
                btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
                // The onclick script disables the button to stop repeat clicks. It then calls the
                // postback reference itself, because a disabled button would not submit the form
                // on its own.
                btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());
                btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());

                currentDateTime = DateTime.Today;
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                // A new connection object per request; it stays closed until a fill or query
                // method opens it.
                conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // strId is only written to the log.
                string strId = (string)Session["UserId"];

                export.WriteToLog("Page_Load() : ", strId);
                strLoginId = (string)Session["LoginId"];

                // The label's text persists through ViewState, so clearing it on every request
                // stops an earlier error from showing again.
                lblErrorMsg.Text = string.Empty;
                lblErrorMsg.Visible = false;

                // The lists are filled only on the first request. On postbacks their items and
                // selections come back from ViewState, so the cascading handlers can refill lists
                // without Page_Load undoing the change.
                if (!this.Page.IsPostBack)
                {
                    conn.Open();
                    string strSql = "select name from settings where id='FIRSTMONTH'";
                    OdbcCommand firstMonthCmd = new OdbcCommand(strSql, conn);
                    // If the FIRSTMONTH row is missing, ExecuteScalar returns null and ToString
                    // throws. The outer catch then logs it and the remaining lists stay empty.
                    FirstMonth = int.Parse(firstMonthCmd.ExecuteScalar().ToString());
                    // Stored for btnGo_Click, which needs FirstMonth for the year-to-date range on
                    // a later postback.
                    ViewState["FirstMonth"] = FirstMonth;
                    conn.Close();
                    // The level name at sequence 2 becomes the column prefix for the first list.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2";

                    stateLevelName = genClass.ReturnScaler(connectionString, strQuery);

                    // The level name is built into the column names. For example, a level name of
                    // "Region" selects RegionID as ID and Region as NAME, skipping rows whose
                    // RegionID is null.
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;

                    DataSet dsState = new DataSet();
                    cmd = new OdbcCommand(strQuery, conn);
                    da = new OdbcDataAdapter(cmd);
                    da.Fill(dsState);

                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();

                    // The raw level name is kept because FillCityControl uses it on later
                    // postbacks as the filter column prefix.
                    ViewState["ControlNameState"] = stateLevelName;

                    // The last character of the label is removed. For example, a label "States"
                    // becomes "State". A label that comes back empty makes Remove throw, which
                    // lands in the catch.
                    stateLevelName = genClass.getLabelName(stateLevelName);
                    stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                    // Kept for btnExport_Click, which puts it in the criteria line of the export.
                    ViewState["ZoneName"] = stateLevelName;

                    // The placeholder sits at index 0. Every handler treats SelectedIndex 0 as
                    // "nothing chosen".
                    ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName));

                    // Empty arguments fill city, salesman and customer class without any filter.
                    FillCityControl("");
                    FillSalesManControl("", "");


                    FillCustomerClass("");

                    //Fill Years Starts

                    DataSet dsYear = new DataSet();
                    DataTable dtYear;
                    DataColumn dcYear;
                    DataRow drYear;
                    // Two-row table of financial years: the integer start year as value and a
                    // "start-end" label as text.
                    dtYear = new DataTable();
                    dcYear = new DataColumn("Year",typeof(int));
                    dtYear.Columns.Add(dcYear);
                    dcYear = new DataColumn("FYear", typeof(string));
                    dtYear.Columns.Add(dcYear);
                    dtYear.AcceptChanges();

                    drYear = dtYear.NewRow();

                    // FirstMonth is the month a financial year starts. Say FirstMonth is 4 and
                    // today is in month 3 of year Y. The current financial year then began in Y-1,
                    // so the rows are Y-2 ("Y-2-Y-1") and Y-1 ("Y-1-Y").
                    if (currentDateTime.Month < FirstMonth)
                    {
                        drYear[0] = currentDateTime.Year - 2;
                        drYear[1] = (currentDateTime.Year - 2) + "-" + (currentDateTime.Year - 1);
                        dtYear.Rows.Add(drYear);

                        drYear = dtYear.NewRow();
                        drYear[0] = currentDateTime.Year - 1;
                        drYear[1] = (currentDateTime.Year - 1) + "-" + (currentDateTime.Year);
                        dtYear.Rows.Add(drYear);

                    }
                    else
                    {
                        // Once the start month has been reached, the current financial year began
                        // this year, so the rows are Y-1 ("Y-1-Y") and Y ("Y-Y+1").
                        drYear[0] = currentDateTime.Year - 1;
                        drYear[1] = (currentDateTime.Year - 1) + "-" + (currentDateTime.Year);
                        dtYear.Rows.Add(drYear);

                        drYear = dtYear.NewRow();
                        drYear[0] = currentDateTime.Year;
                        drYear[1] = (currentDateTime.Year) + "-" + (currentDateTime.Year + 1);
                        dtYear.Rows.Add(drYear);
                    }

                    dtYear.AcceptChanges();
                    dsYear.Tables.Add(dtYear);
                    dsYear.AcceptChanges();
                    ddlFyear.DataSource = dsYear;
                    ddlFyear.DataTextField = "FYear";
                    ddlFyear.DataValueField = "Year";
                    ddlFyear.DataBind();
                    ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                    // After the placeholder is inserted the two years sit at indexes 1 and 2. In
                    // both branches index 2 is the financial year that contains today, so that
                    // becomes the default.
                    ddlFyear.SelectedIndex = 2;
                    // Fill Years Ends.


                    // Fill Periods Starts 

                    strQuery = "select distinct Month,MonthName, MonthNameOrder from PDate order by Month";

                    // Month rows come from PDate, and codes 13 to 19 are appended as
                    // pseudo-periods. btnGo_Click decodes them: 13–16 are quarters, 17–18
                    // semesters and 19 year to date. Only the first two columns are set on the
                    // added rows.
                    DataSet dsPeriods = genClass.FillCombo(connectionString, "Periods", strQuery);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "13";
                    drYear[1] = "Q1";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "14";
                    drYear[1] = "Q2";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "15";
                    drYear[1] = "Q3";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "16";
                    drYear[1] = "Q4";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "17";
                    drYear[1] = "Sem1";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "18";
                    drYear[1] = "Sem2";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    drYear = dsPeriods.Tables[0].NewRow();
                    drYear[0] = "19";
                    drYear[1] = "YTD";
                    dsPeriods.Tables[0].Rows.Add(drYear);
                    // The appended rows come after the PDate months, so their codes keep the list
                    // order after the months.
                    dsPeriods.Tables[0].AcceptChanges();

                    ddlPeriod.DataSource = dsPeriods;
                    ddlPeriod.DataTextField = "MonthName";
                    ddlPeriod.DataValueField = "Month";
                    ddlPeriod.DataBind();
                    ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                    // The placeholder is at index 0, so index m selects the m-th PDate row. That
                    // is month m only when PDate holds all twelve months in order 1 to 12.
                    ddlPeriod.SelectedIndex = currentDateTime.Month;
                    // Fill Periods Ends 
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The page still renders with whatever lists were
                // filled before the failure.
                export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs page, Page_Load() event", ex.Message);
            }
            #endregion  Page_Load()
        }

        /* Separate Function to Fill Customer Class Drop Down List */
        private void FillCustomerClass(string strUserId)
        {
            // With an empty strUserId it lists every customer class in pcustomer. Otherwise it
            // lists only the classes of customers returned by fnGetCustomersOnly for that user id.
            // It opens conn if closed and fills through the shared cmd and da.
            strQuery = string.Empty;
            DataSet dsCustomerClass = new DataSet();
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            try
            {
                String CustomerClass = genClass.getLabelName("CUSTOMERCLASS");
                if (string.IsNullOrEmpty(strUserId))
                {
                    strQuery = "select distinct customerclassid, customerclass from pcustomer ";
                    cmd = new OdbcCommand(strQuery, conn);
                }
                else
                {
                    strQuery = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly(?)) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
                    cmd = new OdbcCommand(strQuery, conn);
                    // The user id is bound to the single ? placeholder, so it is never part of the
                    // SQL text.
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strUserId;
                }
                da = new OdbcDataAdapter(cmd);
                da.Fill(dsCustomerClass);
                ddlCustomerClass.DataSource = dsCustomerClass;
                ddlCustomerClass.DataTextField = "customerclass";
                ddlCustomerClass.DataValueField = "customerclassid";
                ddlCustomerClass.DataBind();
                // The "All" item has an empty value, and btnGo_Click sends an empty class id when
                // index 0 is selected. The label loses two characters; for example, "Classes"
                // becomes "Class".
                ddlCustomerClass.Items.Insert(0, new ListItem("All " + CustomerClass.Substring(0, CustomerClass.Length - 2), ""));

            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", ex.Message);
            }
        }

        /* Function to Fill Salesman Drop Down List */
        private void FillSalesManControl(String columnName, String value)
        {
            // columnName is a level column prefix and value is the chosen id in that level. With
            // an empty value it lists every salesman under the logged-in user; otherwise it lists
            // only those serving customers in that area.
            strQuery = string.Empty;
            try
            {
                // Shows only the children of the logged in manager
                strQuery = @"IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL 
                             Drop TABLE #ZMPSalesman
                          
                            CREATE TABLE #ZMPSalesman
                            (
                               UserCode varchar(15)
                            ) ";
                // The batch drops any leftover temp table, recreates it and fills it from
                // prGetUserChildrenOnly for the logged-in user. Doubling single quotes keeps the
                // login id inside one string literal, and a null login becomes an empty string.
                strQuery = strQuery + " Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + (strLoginId ?? string.Empty).Replace("'", "''") + "' ";
                if (string.IsNullOrEmpty(value))
                {
                    // Rows of usermaster with type '2' that also appear in the temp table make up
                    // the unfiltered list.
                    strQuery = strQuery + "select NAME,ID from usermaster,#ZMPSalesman where type='2'  ";
                    strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode  order by Name ";
                }
                else
                {
                    // The filtered form reaches a salesman through customer links: AreaLevelMaster
                    // to PCustomer by AREAID, then to CUSTOMERDIVISIONSALESMAN by CustomerId, then
                    // to usermaster by UserId.
                    strQuery = strQuery + "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' ";
                    strQuery = strQuery +  " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                    // The prefix builds the area column. For example, columnName "Region" with
                    // value "R1" adds AreaLevelMaster.RegionID = 'R1', with quotes in the value
                    // doubled.
                    strQuery = strQuery +  " and AreaLevelMaster." + columnName + "ID = '" + value.Replace("'", "''") + "' and usermaster.id = CDS.UserId ";
                    strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode ";
                }
                // The temp table is dropped at the end of the same batch, after the select has
                // produced its rows.
                strQuery = strQuery + @"IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL 
                             Drop TABLE #ZMPSalesman ";
                // genClass.FillCombo runs the whole batch and returns the DataSet that is bound
                // below.
                DataSet dsSales = genClass.FillCombo(connectionString, "Salesman", strQuery);
                ddlSalesman.DataSource = dsSales;
                ddlSalesman.DataTextField = "NAME";
                ddlSalesman.DataValueField = "ID";
                ddlSalesman.DataBind();
                stateLevelName = genClass.getLabelName("SALESMAN");
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                // The salesman label without its last character is kept for the "Select …" error
                // in btnGo_Click and for the export criteria.
                ViewState["SALESMAN"] = stateLevelName;
                ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName));

            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", ex.Message);
            }
        }

        /* Function to Fill City Drop Down List */
        private void FillCityControl(string stateId)
        {
            // It fills cities from the level at sequence 4. Given a stateId, it keeps only cities
            // whose state-level column, named by ViewState["ControlNameState"], equals that id.
            DataSet dsCity = new DataSet();
            try
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 4";
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                if (string.IsNullOrEmpty(stateId))
                {
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;
                    cmd = new OdbcCommand(strQuery, conn);
                }
                else
                {
                    // On postbacks the state level name exists only in ViewState, where Page_Load
                    // put it on the first request.
                    strStateName = (string)ViewState["ControlNameState"];
                    // For example, with state level "Region" and city level "Town", this selects
                    // TownID and Town where RegionID equals the bound parameter.
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and  "
                                + strStateName + "ID = ? order by " + stateLevelName;
                    cmd = new OdbcCommand(strQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("StateId", OdbcType.VarChar)).Value = stateId;
                }
                da = new OdbcDataAdapter(cmd);
                da.Fill(dsCity);
                ddlCity.DataSource = dsCity;
                ddlCity.DataTextField = "NAME";
                ddlCity.DataValueField = "ID";
                ddlCity.DataBind();
                // Saved for ddlCity_SelectedIndexChanged, which passes it to FillSalesManControl
                // as the filter column prefix.
                ViewState["ControlNameCity"] = stateLevelName;

                stateLevelName = genClass.getLabelName(stateLevelName);
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                // The trimmed city label is used in the export criteria line.
                ViewState["City"] = stateLevelName;

                ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName));



            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", ex.Message);
            }
        }

        /* ddlCity_SelectedIndexChanged() event is used to fill Salesman on the basis of city Selection */
        protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Choosing the placeholder changes nothing, so the salesman list keeps its last
                // contents.
                if (ddlCity.SelectedIndex > 0)
                {
                    strStateName = (string)ViewState["ControlNameCity"];
                    // Narrows only the salesman list to the chosen city; the customer class list
                    // is left alone.
                    FillSalesManControl(strStateName, ddlCity.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlCity_SelectedIndexChanged() Event", ex.Message);
            }
        }

        /* ddlState_SelectedIndexChanged() event is used to fill Salesman and City on the basis of State Selection */
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (ddlState.SelectedIndex > 0)
                {
                    // The city list is refilled first, which resets the city choice to its
                    // placeholder. The salesman list is then narrowed by the state column rather
                    // than a city.
                    FillCityControl(ddlState.SelectedValue.ToString());
                    strStateName = (string)ViewState["ControlNameState"];
                    FillSalesManControl(strStateName, ddlState.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlState_SelectedIndexChanged() Event", ex.Message);
            }
        }

        // ddlSalesman_SelectedIndexChanged Event starts.
        protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (ddlSalesman.SelectedIndex > 0)
                {
                    // Limits customer classes to those of the chosen salesman's customers. Picking
                    // the placeholder leaves the previous class list in place.
                    FillCustomerClass(ddlSalesman.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlSalesman_SelectedIndexChanged() Event", ex.Message);
            }
        }

        // ddlSalesman_SelectedIndexChanged Event ends.

        // btnGo_Click Event starts.
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Optional filters start as empty strings and stay empty when not chosen, so the
            // procedure receives "" for state, city and customer class.
            string strStateId = string.Empty;
            string strCityId = string.Empty;
            string strCustomerClass = string.Empty;
            string strFromDate = string.Empty;
            string strToDate = string.Empty;
            string strSalesmanId = string.Empty;
            strQuery = string.Empty;

            DataSet dsScoreCards = new DataSet();
            int FirstMonth;
            // This local copy of FirstMonth hides the field and comes from ViewState, because the
            // field is only set on the first load.
            FirstMonth = Convert.ToInt32(ViewState["FirstMonth"]);
            // The connection is opened before the try, and the finally block closes it on every
            // exit path inside the try, including the validation returns.
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            try
            {
                // Earlier output is cleared so a failed or empty run does not leave an old report
                // on the page.
                lblReport.Text = string.Empty;
                lblTotalUniverse.Text = string.Empty;
                lblTotalWeightage.Text= string.Empty;
                // code to check the inputs are given properly or not
                if (ddlSalesman.SelectedIndex <= 0)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Select " + ViewState["SALESMAN"].ToString();
                    return;
                }
                
                // Salesman is required, while state, city and customer class are optional filters.
                strSalesmanId = ddlSalesman.SelectedValue.ToString();
                if (ddlState.SelectedIndex > 0)
                {
                    strStateId = ddlState.SelectedValue.ToString();
                }
                if (ddlCity.SelectedIndex > 0)
                {
                    strCityId = ddlCity.SelectedValue.ToString();
                }
                if (ddlCustomerClass.SelectedIndex > 0)
                {
                    strCustomerClass = ddlCustomerClass.SelectedValue.ToString();
                }

                // Year and period are required because both feed the PDate date lookup.
                if (ddlFyear.SelectedIndex <= 0)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Please select year";
                    return;
                }
                if (ddlPeriod.SelectedIndex <= 0)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Please select period";
                    return;
                }
                // The period value picks the PDate filter. Values 1–12 match a month number. For
                // example, 14 ("Q2") matches Quarter = 'Q2', 17 ("Sem1") matches Semister =
                // 'Sem1', and 19 uses the first month of the year.
                if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = ? and month = ? ";
                    cmd = new OdbcCommand(strQuery, conn);
                    // ListItem.ToString returns the item text, so FYear is compared with the label
                    // such as "Y-Y+1", not with the start-year value.
                    cmd.Parameters.Add(new OdbcParameter("FYear", OdbcType.VarChar)).Value = ddlFyear.SelectedItem.ToString();
                    // The month is the list value, a number from 1 to 12.
                    cmd.Parameters.Add(new OdbcParameter("month", OdbcType.Int)).Value = ddlPeriod.SelectedValue.ToString();

                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = ? and Quarter = ?  ";
                    cmd = new OdbcCommand(strQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("FYear", OdbcType.VarChar)).Value = ddlFyear.SelectedItem.ToString();
                    // For quarters the item text ("Q1" to "Q4") is what PDate.Quarter must hold.
                    cmd.Parameters.Add(new OdbcParameter("Quarter", OdbcType.VarChar)).Value = ddlPeriod.SelectedItem.ToString();
                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = ? and Semister = ? ";
                    cmd = new OdbcCommand(strQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("FYear", OdbcType.VarChar)).Value = ddlFyear.SelectedItem.ToString();
                    // For semesters the item text ("Sem1" or "Sem2") is compared with
                    // PDate.Semister.
                    cmd.Parameters.Add(new OdbcParameter("Semister", OdbcType.VarChar)).Value = ddlPeriod.SelectedItem.ToString();
                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = ? and month = ? ";
                    cmd = new OdbcCommand(strQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("FYear", OdbcType.VarChar)).Value = ddlFyear.SelectedItem.ToString();
                    // Year to date starts from the financial year's first month, taken from
                    // FirstMonth.
                    cmd.Parameters.Add(new OdbcParameter("month", OdbcType.Int)).Value = FirstMonth;
                }

                DataSet dsDates = new DataSet();
                da = new OdbcDataAdapter(cmd);
                da.Fill(dsDates);
                // Min and Max give the first and last PDate dates that matched. If nothing matched
                // they are NULL, Convert.ToDateTime of DBNull throws, and the catch logs it with
                // no report shown.
                if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
                {
                    strFromDate = Convert.ToDateTime(dsDates.Tables[0].Rows[0][0]).ToString("yyyy-MM-dd");
                    strToDate = Convert.ToDateTime(dsDates.Tables[0].Rows[0][1]).ToString("yyyy-MM-dd");
                }
                else
                {
                    strFromDate =Convert.ToDateTime (dsDates.Tables[0].Rows[0][0]).ToString("yyyy-MM-dd");
                    // For year to date the end is today rather than the last PDate date of the
                    // year.
                    strToDate = DateTime.Now.ToString("yyyy-MM-dd");
                }


                // ODBC binds ? markers by position, so the parameters below must be added in the
                // procedure's argument order; their names are not used for binding. Dates are
                // passed as yyyy-MM-dd strings.
                strQuery = "Exec prSelsalixMiniSalesmanWiseScoreCards @UserId=?,@AreaAtLevel2Id = ? ,@AreaAtLevel4Id = ?,@CustomerClassId = ?,@PassFromDate = ?,@PassToDate = ?";
                cmd = new OdbcCommand(strQuery, conn);
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strSalesmanId;
                cmd.Parameters.Add(new OdbcParameter("AreaAtLevel2Id", OdbcType.VarChar)).Value = strStateId;
                cmd.Parameters.Add(new OdbcParameter("AreaAtLevel4Id", OdbcType.VarChar)).Value = strCityId;
                cmd.Parameters.Add(new OdbcParameter("CustomerClassId", OdbcType.VarChar)).Value = strCustomerClass;
                cmd.Parameters.Add(new OdbcParameter("PassFromDate", OdbcType.VarChar)).Value = strFromDate;
                cmd.Parameters.Add(new OdbcParameter("PassToDate", OdbcType.VarChar)).Value = strToDate;
                da = new OdbcDataAdapter(cmd);
                // A timeout of 0 lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsScoreCards);

                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);

                // The full DataSet, including the totals table, is kept for btnExport_Click. It is
                // stored even when the first table is empty.
                Session["dsZMPScoreCards"] = dsScoreCards;
                string strReport;
                // Table 0 is the score card grid. Row 0 of table 1 holds the total weightage in
                // column 0 and the universe in column 1.
                if (dsScoreCards.Tables[0].Rows.Count > 0)
                {
                    strReport = ConvertDataTableToHTMLReport(dsScoreCards.Tables[0]);
                    lblReport.Text = strReport;
                    lblTotalWeightage.Visible = true;
                    lblTotalWeightage.Text  ="Total Weightage % = " + dsScoreCards.Tables[1].Rows[0][0].ToString();
                    lblTotalWeightage.Font.Bold = true;
                    lblTotalUniverse.Visible = true;
                    lblTotalUniverse.Text = "    Universe = " + dsScoreCards.Tables[1].Rows[0][1].ToString();
                    lblTotalUniverse.Font.Bold = true;
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Font.Size = FontUnit.Point(10);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the user sees the cleared labels with no message.
                export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs page, btnGo_Click() Event", ex.Message);
            }
            finally
            {
                // Closes the connection opened before the try, whether the run succeeded, returned
                // early or failed.
                conn.Close();
            }
        }

        // btnGo_Click Event ends.



        /* FUnction to convert DataTable to HTML Report */
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            // Builds one HTML table: a header row of column names and then one row per data row.
            // Cell text goes in as it is, apart from the marker prefix removed below.
            StringBuilder dataBuilder = new StringBuilder();
            string cellvalue = string.Empty;
            string strCellValue = string.Empty;
            dataBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            dataBuilder.Append("<tr class=\"TableHeader\">");
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                cellvalue = dt.Columns[c].ColumnName;
                if (cellvalue.Contains("{") && cellvalue.Contains("}"))
                {
                    // Remove takes the index of "{" as start and the index of "}" plus one as
                    // count. When the braces lead the name, as in "{2}Sales", three characters go
                    // from index 0, leaving "Sales".
                    cellvalue = cellvalue.Remove(cellvalue.IndexOf('{'), cellvalue.IndexOf('}') + 1);
                }
                dataBuilder.Append("<td>" + cellvalue + "</td>");
            }
            dataBuilder.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dataBuilder.Append("<tr  class=\"TableCell\">");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strCellValue = dt.Rows[i][j].ToString();
                    // Values carrying the "ZZZZZ:" prefix have it removed before display.
                    if (strCellValue.Contains("ZZZZZ:"))
                    {
                        dataBuilder.Append("<td>" + (strCellValue.Replace("ZZZZZ:", "")) + "</td>");
                    }
                    else
                    {
                        dataBuilder.Append("<td>" + strCellValue + "</td>");
                    }
                }
                dataBuilder.Append("</tr>");
            }
            dataBuilder.Append("</table>");
            return dataBuilder.ToString();
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Clearing refills city, salesman and customer class without filters. The state list
            // is not refilled, only reset to its placeholder.
            FillCityControl("");
            FillSalesManControl("", "");
            FillCustomerClass("");
            lblErrorMsg.Text = "";
            lblErrorMsg.Visible = false;
            lblReport.Text = "";
            ddlState.SelectedIndex = 0;
            ddlCity.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;
            // These defaults match the first load: index 2 is the current financial year and the
            // period index equals today's month.
            ddlFyear.SelectedIndex = 2;

            currentDateTime = DateTime.Today;
            ddlPeriod.SelectedIndex =currentDateTime.Month;
        }

        /* Function to Convert DataTable To HTML */
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            // It builds an HTML table with a leading row taken from
            // Session["VisitFrequencyReportCriteria"], when set, and inline-styled header cells.
            StringBuilder dataBuilder = new StringBuilder();
            string cellvalue = string.Empty;
            string strCellValue = string.Empty;
            strCriteria = string.Empty;
            // A start column of 0 means every column, including the first, is written.
            int iGridSrNoColFlag = 0;

            if (Session["VisitFrequencyReportCriteria"] != null)
                strCriteria = (string)Session["VisitFrequencyReportCriteria"];

            dataBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            dataBuilder.Append("<tr>" + strCriteria + "</tr>");
            dataBuilder.Append("<tr>");
            for (int c = iGridSrNoColFlag; c < dt.Columns.Count; c++)
            {
                cellvalue = dt.Columns[c].ColumnName;
                if (cellvalue.Contains("{") && cellvalue.Contains("}"))
                {
                    cellvalue = cellvalue.Remove(cellvalue.IndexOf('{'), cellvalue.IndexOf('}') + 1);
                }
                dataBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + cellvalue + "</td>");
            }
            dataBuilder.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime dtValue;
                dataBuilder.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strCellValue = dt.Rows[i][j].ToString();
                    // Both branches write the cell text; date-like values only get an extra space
                    // before the closing tag.
                    if (DateTime.TryParse(strCellValue.Trim(), out  dtValue))
                    {
                        dataBuilder.Append("<td>" + strCellValue + " </td>");
                    }
                    else
                    {
                        dataBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                    }
                }
                dataBuilder.Append("</tr>");
            }
            dataBuilder.Append("</table>");
            return dataBuilder.ToString();
        }

        //To fetch designed Excel CSS from session

        private void fetchExcelCss()
        {
            // Each style is wrapped in double quotes for use after style=. A missing Session entry
            // concatenates as empty, giving a pair of quotes.
            excelHeader = "\"" + (String)HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (String)HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (String)HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (String)HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (String)HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (String)HttpContext.Current.Session["excelTable"] + "\"";
        }

        /// <summary>
        /// It tries an int parse first and then a double parse. For example, "12" passes as int,
        /// "12.5" passes only as double, and "" or "abc" return false. The double parse follows the
        /// current culture.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool bReturn;
            int nResult;
            bReturn = int.TryParse(NDays, out nResult);
            if (bReturn == false)
            {
                double dResult;
                bReturn = double.TryParse(NDays, out dResult);
            }
            return bReturn;
        }


        #region "ExportToExcel"

        /// <summary>
        /// It returns an HTML-table document that Excel can open. A header block comes first, then
        /// one bordered grid per DataSet table. The flags choose whether headers are written and
        /// whether the SL column is kept.
        /// </summary>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            fetchExcelCss();
            System.Text.StringBuilder sb = null;                    // New string builder object

            // Session breadcrumbs record how far the export got, updated as each stage is reached.
            Session["ErrorLocation"] = "Export Class, Export To Text Function";
            Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                sb = new System.Text.StringBuilder();
                // A DataSet with no tables yields an empty string.
                if (oDS.Tables.Count > 0)
                {
                    Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    // The company row spans as many columns as table 0 has, and the same width is
                    // used for the following header rows.
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "</TD></tr>");
                    // Every table is written, so with this page's data the totals table follows
                    // the score card grid as its own small grid.
                    for (int j = 0; j < oDS.Tables.Count; j++)
                    {
                        int cols = oDS.Tables[j].Columns.Count;
                        if (isColumnHeader)
                        {
                            if (j == 0)
                            {
                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString() + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelMainHeader.ToString() + ">" + Control + "</TD></tr>");

                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">" + WC + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">" + Criteria + "</TD></tr>");
                                // Reads row 0 of table 1, so it expects the two-table DataSet
                                // produced by btnGo_Click, with weightage and universe there.
                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">Total Weightage % = " + oDS.Tables[1].Rows[0][0].ToString()
                                                                     + "               Universe = " + oDS.Tables[1].Rows[0][1].ToString() + "</TD></tr>");

                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + "> </TD></tr></table>");

                            }
                            // Before the second table a spacer row is written in its own styled
                            // table.
                            if (j == 1)
                            {
                                sb.Append("<table style=" + excelTable.ToString() + ">");

                                sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">" + string.Empty + "</TD></tr></table>");
                            }

                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                            {
                                string columnName = oDS.Tables[j].Columns[i].ColumnName.ToString();
                                export.WriteToLog("Export_Master_Excel() ", columnName);

                                // With isSrno every column header is written; without it the
                                // column named "SL" is left out.
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        string headerName = oDS.Tables[j].Columns[i].ColumnName.ToString();
                                        sb.Append("<td> " + ((headerName.ToString())) + " </td>");
                                    }
                                }


                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[j].Columns[i].ColumnName != "SL")
                                        {
                                            sb.Append("<td> " + oDS.Tables[j].Columns[i].ColumnName.ToString() + " </td>");
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");
                        }

                        for (int i = 0; i <= oDS.Tables[j].Rows.Count - 1; i++)
                        {
                            // Once a cell marks the row as a grand total or availability row, the
                            // rest of that row's cells are skipped.
                            bool subtotal = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");
                            for (int k = 0; k <= oDS.Tables[j].Columns.Count - 1; k++)
                            {
                                if (subtotal == false)
                                {
                                    bool isNumber = IsNumeric(oDS.Tables[j].Rows[i][k].ToString());
                                    string value = "";
                                    // Only reports whose title contains "SALES SUMMARY" read a
                                    // subtotal column name from Session. With this page's title
                                    // value stays empty.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string subField = (String)HttpContext.Current.Session["SalesSubTotal"];
                                        if (subField == null || subField == "")
                                        {
                                            value = "";
                                        }
                                        else
                                        {
                                            value = oDS.Tables[j].Rows[i][subField].ToString();
                                        }
                                    }

                                    string checkTotal = oDS.Tables[j].Rows[i][k].ToString();

                                    // This page passes true for both isSrno and isColumnHeader, so
                                    // this branch formats every cell it exports.
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Subtotal and total rows use the total style.
                                            // Decimals keep it as is, integers lose the 0.00
                                            // number format, and text cells swap right for left
                                            // alignment.
                                            if (value == "SUBTOTAL" || checkTotal == "SUBTOTAL" || checkTotal == "GRANDTOTAL")
                                            {
                                                if (isNumber)
                                                    if (oDS.Tables[j].Rows[i][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString()
                                                                                                                    + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td style=" + excelTotal.Replace(@"mso-number-format:0\.00;", "")
                                                                                                                       + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }

                                                else
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                if (isNumber)
                                                {
                                                    if (oDS.Tables[j].Rows[i][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }

                                                }
                                                else
                                                {
                                                    // Text containing a colon is cut after the first
                                                    // colon. For example, "ZZZZZ:North" becomes "North".
                                                    // When that colon is at index 14 or 15, the whole
                                                    // text is written.
                                                    if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") >= 0)
                                                    {
                                                        if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 15)
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString().Substring((oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") + 1)) + "</td>");
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                        }
                                                    }
                                                    else if (oDS.Tables[j].Rows[i][k].ToString().StartsWith("}"))
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString().Substring((oDS.Tables[j].Rows[i][k].ToString().IndexOf("}") + 1)) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // Without headers, the GRANDTOTAL column is skipped, and a
                                    // cell equal to GRANDTOTAL or AVAILABILITY ends the row's
                                    // output.
                                    if (isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL")
                                            {
                                                string subTotal = oDS.Tables[j].Rows[i][k].ToString();
                                                if (subTotal == "GRANDTOTAL" || subTotal == "AVAILABILITY")
                                                { subtotal = true; }
                                                else
                                                    sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                        }
                                    }

                                    if (!isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            if (oDS.Tables[j].Columns[k].ColumnName != "SL")
                                            {
                                                sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    if (!isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            // Without isSrno and without headers, both the SL and
                                            // GRANDTOTAL columns are left out.
                                            if (oDS.Tables[j].Columns[k].ColumnName != "SL" && oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL")
                                            {
                                                string subTotal = oDS.Tables[j].Rows[i][k].ToString();
                                                if (subTotal == "GRANDTOTAL" || subTotal == "AVAILABILITY")
                                                {
                                                    subtotal = true;
                                                }
                                                else
                                                    sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }

                            }
                            sb.Append("</tr>");
                        }
                    }
                    sb.Append("</table>");
                    Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }

            }
            catch (OdbcException e1)
            {
                // Only ODBC errors are caught here; any other exception reaches the caller.
                export.WriteToLog("Export_Master_Excel Function", e1.ToString());
            }
            return sb.ToString();
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Export works only from the DataSet saved by the last Go run in this session.
            if (Session["dsZMPScoreCards"] == null)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                return;
            }
            Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()";
            Session["ErrorPosition"] = "Before Export()";

            bool excelType = false;
            string folderPath = string.Empty;
            string path = string.Empty, fileExtension = string.Empty, fileURL = string.Empty, finalURL = string.Empty;
            string strCriteria = string.Empty;
            try
            {
                if (ddlSalesman.SelectedIndex > 0)
                {
                    // The criteria line is built from the chosen filters using the labels saved in
                    // ViewState. Each later item is joined to it by a comma.
                    strCriteria = strCriteria + ViewState["SALESMAN"].ToString() + " : " + ddlSalesman.SelectedItem.ToString();
                }
                if (ddlState.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + ", " + ViewState["ZoneName"].ToString() + " : " + ddlState.SelectedItem.ToString();
                }
                if (ddlCity.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + ", " + ViewState["City"].ToString() + " : " + ddlCity.SelectedItem.ToString();
                }
                if (ddlCustomerClass.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + ", CustomerClass : " + ddlCustomerClass.SelectedItem.ToString();
                }
                if (ddlFyear.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + ",FYear : " + ddlFyear.SelectedItem.ToString();
                }
                if (ddlPeriod.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + ", Period : " + ddlPeriod.SelectedItem.ToString();
                }
                //check excel have to export or csv
                path = (string)Session["UserName"] + "_ExecutiveWODScoreCard_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture);
                // The file name is the session user name, a fixed tag and a timestamp. Invariant
                // culture keeps the abbreviated month in English. The extension is .xls unless the
                // FileExtension setting gives another.
                fileURL = path + ".xls";
                excelType = Convert.ToBoolean(Session["IsExcel"].ToString());
                String ReportTitle = "Executive WOD Score Card";
                fileExtension = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                if (!string.IsNullOrEmpty(fileExtension))
                    fileURL = path + "." + fileExtension;
                string mapFilePath = Server.MapPath("~/ManualExcelsheet");
                // This physical path under ManualExcelsheet is where the file is written.
                folderPath = System.IO.Path.Combine(mapFilePath, fileURL); // for old excel export

                // An old file is removed first because the HTML path appends to the file rather
                // than overwriting it.
                if (File.Exists(folderPath))
                {
                    File.Delete(folderPath);
                }

                // The relative URL is what the browser window opens.
                finalURL = "ManualExcelsheet/" + fileURL;    // for new excel export

                export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + fileExtension);
                export.WriteToLog("Info - SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()", "Value of IsExcel = " + excelType);

                string strCompanyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");

                // Only an "xlsx" extension together with IsExcel true uses the interop builder.
                // Every other case writes the HTML table, and IsExcel alone decides whether Excel
                // resaves it.
                if (!string.IsNullOrEmpty(fileExtension) && fileExtension.ToLower() == "xlsx" && excelType != false)
                {
                    // The criteria go in the Criteria slot with Control and WC empty. That fixes
                    // which header rows the builder writes.
                    GenerateExcelUsingExcelObject((DataSet)Session["dsZMPScoreCards"], folderPath, finalURL, strCompanyName, ReportTitle, "", "", strCriteria, true, true, string.Empty);
                }
                else
                {
                    //with srno
                    string strOutput = Export_Master_Excel(strCompanyName, ReportTitle, strCriteria, "", "", (DataSet)Session["dsZMPScoreCards"], true, true);

                    // AppendText creates the file because it was deleted above, so the file holds
                    // just this output.
                    StreamWriter Sw = File.AppendText(folderPath);
                    Sw.WriteLine(strOutput);
                    Sw.Close();

                    if (excelType == true) //Save file as excel using Interop component
                    {
                        // Excel opens the HTML file and saves it again at the same path in its
                        // binary workbook format.
                        SaveAsExcel(folderPath);
                        export.WriteToLog("Info - SelsalixMiniSalesmanScoreCards.aspx.cs :btnExcel_Click()", "After Save as excel -" + folderPath);
                    }
                    // The popup opens the exported file. The script is registered once per request
                    // under the "clientScript" key.
                    string strScript = "<script language=JavaScript>" + "window.open('" + finalURL + "','SelsalixMiniSalesmanScoreCards','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
                    if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                    }
                }

            }
            catch (OdbcException e1)
            {
                // Only ODBC errors are caught; other exceptions from the file or Excel steps leave
                // this handler.
                export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :btnExcel_Click()", e1.ToString());
            }
        }

        public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            double dNumber;
            // Only table 0 becomes the grid; row 0 of table 1 supplies the totals line.
            DataTable dtXL = ds.Tables[0];
            export.WriteToLog("", "Dataset to Datatable");
            Excel.Application excelApp = null;
            Excel.Workbook excelWorkbook = null;
            Excel.Worksheet excelWorksheet = null;
            Object missingValue = System.Reflection.Missing.Value;

            // It starts a separate Excel instance with a single sheet. Alerts are off so saving
            // over a path does not prompt.
            excelApp = new Excel.ApplicationClass();
            excelApp.DisplayAlerts = false;
            excelApp.SheetsInNewWorkbook = 1;
            excelWorkbook = excelApp.Workbooks.Add(missingValue);
            excelWorksheet = (Excel.Worksheet)excelWorkbook.Worksheets[1];
            string strFilePath = filePath;
            // An existing file at the target path is deleted so the workbook can be saved there in
            // the finally block.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }
            string strOutputFileName = fileName;

            try
            {
                fetchExcelCss();
                int i = 0;
                int j = 0;
                int iRowCnt = 0;
                int iRwoCntNew = 0;
                string strtext = string.Empty;
                string strCrit = "Total Weightage % = " + ds.Tables[1].Rows[0][0].ToString()
                                 + "               Universe = " + ds.Tables[1].Rows[0][1].ToString();

                // Empty entries are dropped when arrHeader is filled, so later rows move up. With
                // this page's call the rows are company, title, generated time, criteria and the
                // totals line.
                string[] strCriteria = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria, strCrit};

                // arrHeader has 8 rows by 1 column. The target range below runs from A1 to
                // A(Length-1), that is A1 to A7, so at most seven header lines land on the sheet.
                string[,] arrHeader = new string[strCriteria.Length + 1, 1];
                // One object array holds all data cells so the grid can be written to Excel in a
                // single assignment.
                object[,] arr = new object[dtXL.Rows.Count + 1, dtXL.Columns.Count];
                string[,] HeaderText = new string[1, dtXL.Columns.Count];
                //Build Header
                int iCriteriaCnt = 0;
                int iColSpanCnt = 0;
                int iLastUpdRec = 0;

                for (int k = 0; k < strCriteria.Length; k++)
                {
                    string tmpStr = strCriteria[k];
                    if (!string.IsNullOrEmpty(tmpStr))
                    {
                        arrHeader[iCriteriaCnt, iColSpanCnt] = tmpStr;
                        iCriteriaCnt += 1;
                    }
                }

                foreach (DataRow dr in dtXL.Rows)
                {
                    i = 0;
                    j = 0;
                    iRwoCntNew = iRwoCntNew + 1;
                    foreach (DataColumn dc in dtXL.Columns)
                    {
                        // Column names are copied into HeaderText during the pass for the second
                        // data row, with i stepping through the columns.
                        if (iRwoCntNew == 2)
                        {
                            HeaderText[0, i] = dtXL.Columns[i].ColumnName;
                            i++;
                        }
                        strtext = dr[dc].ToString();

                        // Numeric text becomes a number so Excel treats it as numeric. Decimals
                        // are rounded to three places, for example "12.34567" becomes 12.346.
                        // Other text is trimmed after the "ZZZZZ:" prefix is removed.
                        if (!string.IsNullOrEmpty(strtext) && double.TryParse(strtext, out dNumber))
                        {
                            if (strtext.Contains("."))
                            {
                                arr[iRowCnt, j] = Math.Round(Convert.ToDouble(strtext, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                arr[iRowCnt, j] = Convert.ToDouble(strtext);
                            }

                        }
                        else
                        {
                            if (strtext.Contains("ZZZZZ:"))
                            {
                                arr[iRowCnt, j] = (strtext.Replace("ZZZZZ:", "")).Trim();
                            }
                            else
                            {
                                arr[iRowCnt, j] = strtext.Trim();
                            }

                        }
                        j++;
                    }
                    iRowCnt = iRowCnt + 1;
                }
                //Write to Header to file
                excelWorksheet.get_Range(string.Concat("A", 1), excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[arrHeader.Length - 1, 1])).Value2 = arrHeader;

                // The header lines in column A are set to black bold text.
                excelWorksheet.get_Range(string.Concat("A", 1), excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[arrHeader.Length - 1, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelWorksheet.get_Range(string.Concat("A", 1), excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[arrHeader.Length - 1, 1])).Font.Bold = true;
                // Rows 1 to 6 are merged across the grid width. With this page's arguments row 5
                // holds the totals line, which is coloured blue.
                excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[1, dtXL.Columns.Count]).Merge(Type.Missing);
                excelWorksheet.get_Range(excelWorksheet.Cells[2, 1], excelWorksheet.Cells[2, dtXL.Columns.Count]).Merge(Type.Missing);
                excelWorksheet.get_Range(excelWorksheet.Cells[3, 1], excelWorksheet.Cells[3, dtXL.Columns.Count]).Merge(Type.Missing);
                excelWorksheet.get_Range(excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, dtXL.Columns.Count]).Merge(Type.Missing);
                excelWorksheet.get_Range(excelWorksheet.Cells[5, 1], excelWorksheet.Cells[5, dtXL.Columns.Count]).Merge(Type.Missing);
                excelWorksheet.get_Range(excelWorksheet.Cells[5, 1], excelWorksheet.Cells[5, dtXL.Columns.Count]).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                excelWorksheet.get_Range(excelWorksheet.Cells[6, 1], excelWorksheet.Cells[6, dtXL.Columns.Count]).Merge(Type.Missing);

                // Column names go on row 7, shaded orange, and data starts on row 8.
                iRowCnt = 7;

                //Write Columns
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[iRowCnt, dtXL.Columns.Count]).Value2 = HeaderText;
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[iRowCnt, dtXL.Columns.Count]).Font.Bold = true;
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[iRowCnt, dtXL.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                iRowCnt = iRowCnt + 1;
                //Write datatable values
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[dtXL.Rows.Count + iRowCnt, dtXL.Columns.Count]).Value2 = arr;
                //AutoFit columns
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[dtXL.Rows.Count + iRowCnt, dtXL.Columns.Count]).EntireColumn.AutoFit();
                // The last data row is at row count plus 7; for 10 rows that is row 17. It is
                // shaded orange, and rows 8 to 17 get black borders.
                excelWorksheet.get_Range(excelWorksheet.Cells[dtXL.Rows.Count + (iRowCnt - 1), 1], excelWorksheet.Cells[dtXL.Rows.Count + (iRowCnt - 1), dtXL.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                excelWorksheet.get_Range(excelWorksheet.Cells[iRowCnt, 1], excelWorksheet.Cells[dtXL.Rows.Count + (iRowCnt - 1), dtXL.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                export.WriteToLog("After Excel Creation", DateTime.Now.ToString());
                // The popup opens fileName, which in this page is the relative ManualExcelsheet
                // URL.
                string strScript = "<script language=JavaScript>" +
                    "window.open('" + strOutputFileName + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                    "</script>";
                if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
                export.WriteToLog("", "Excel downloaded successfully");

            }
            catch (Exception ex)
            {
                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
            finally
            {
                // Closing with true saves the workbook to strFilePath. The instance is then quit
                // and its COM objects released so the Excel process can end.
                excelWorkbook.Close(true, strFilePath, Type.Missing);
                ((Excel.Application)excelApp).Workbooks.Close();
                excelApp.DisplayAlerts = true;
                excelApp.Quit();
                releaseObject(excelApp);
                releaseObject(excelWorkbook);
                releaseObject(excelWorksheet);
            }
        }

        /// <summary>
        /// It releases the runtime wrapper for one COM object and logs any failure instead of
        /// throwing.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            }
            catch (Exception ex)
            {
                export.WriteToLog("releaseObject() ", ex.ToString());
            }

        }

        /// <summary>
        /// Excel reopens the file written by btnExport_Click and saves it in place in its binary
        /// workbook format. Alerts are off so the overwrite is not prompted. Errors are logged with
        /// both stack trace and message.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Excel.Application oExcel = new Excel.ApplicationClass();
                oExcel.SheetsInNewWorkbook = 1;
                Excel.Workbook ExcelWorkbook = oExcel.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                //disable excel alerts
                oExcel.DisplayAlerts = false;
                export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                ExcelWorkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", " After Excel Saving");


                oExcel.DisplayAlerts = true;
                ExcelWorkbook.Close(true, strFilePath, Type.Missing);
                ((Excel.Application)oExcel).Workbooks.Close();
                oExcel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ExcelWorkbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcel);
            }
            catch (Exception ex)
            {
                export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }
        #endregion "ExportToExcel"

        protected void btnExportCSV_Click(object sender, EventArgs e)
        {

        }

        protected void btnExportTxt_Click(object sender, EventArgs e)
        {

        }

        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {

        }

        #endregion "Event Handlers"
    }
}
