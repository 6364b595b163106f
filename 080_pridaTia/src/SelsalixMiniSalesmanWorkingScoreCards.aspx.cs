/*
 * Runs a sales report page that first checks the requested URL against the logged-in user's
 * control rights, then fills cascading filter drop-downs: state, city, salesman, customer class,
 * financial year and period. Go turns the chosen year and period into a date range from PDate,
 * runs a stored procedure, keeps the returned DataSet in Session and renders its first three
 * tables as HTML into three labels. Export reads that Session DataSet back and writes either an
 * Excel workbook through Office interop or an HTML-table file, which can be re-saved through
 * Excel, and opens it in a popup. The isAccessDenied flag, set in Page_Load, stops the filter, Go,
 * Clear and Export handlers. ViewState keys written while filling the lists (column prefixes,
 * labels, FirstMonth) are read back on later postbacks, so Go must run in the session before
 * Export has anything to write.
 */
using System;
using System.IO;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia
{
    /// <summary>
    /// Web Forms code-behind; the control fields below are bound by name to the markup, and the
    /// handlers are wired there too.
    /// </summary>
    public class SelsalixMiniSalesmanWorkingScoreCards : System.Web.UI.Page
    {
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected HiddenField SelsalixMiniSalesmanWorkingScoreCardsId;
        protected DropDownList ddlState;
        protected DropDownList ddlCity;
        protected DropDownList ddlSalesman;
        protected DropDownList ddlCustomerClass;
        protected DropDownList ddlFyear;
        protected DropDownList ddlPeriod;
        protected Button btnGo;
        protected Button btnClear;
        protected ImageButton btnExport;
        protected Button btnExportCSV;
        protected Button btnExportTxt;
        protected Button lnkBtnFavoutrite;
        protected Label lblErrorMsg;
        protected Label lblTotalWeightage;
        protected Label lblTotalUniverse;
        protected Label lblAttendance;
        protected Label lblBeatDetails;
        protected Label lblReport;
        protected HtmlGenericControl idSelsalixMiniSalesmanWorkingScoreCards;
        protected TextBox txtAreaID;
        protected HtmlForm frmSelsalixMiniSalesmanWorkingScoreCards;

        /// <summary>
        /// Role of this page : 
        /// 1. Main Page
        /// 2. Search Criteria :
        ///     a. State
        ///     b. City
        ///     c. Salesman
        ///     d. CustomerClass
        ///     e. Fyear
        ///     f. Period
        /// 3. Display attendance, beat details and score card below Search Criteria
        /// 4. Export to Excel
        /// Report name : Selsalix Mini Salesman > Working Score Cards
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Used in this class only for its WriteToLog calls, which record both progress and caught
        /// exceptions.
        /// </summary>
        Export export = new Export();
        /// <summary>
        /// strQuery is shared scratch text: each fill method and btnGo_Click overwrite it before
        /// running it, so its value never carries over between methods.
        /// </summary>
        string strQuery = string.Empty, strLoginId = string.Empty;
        protected string strWhereClause = string.Empty, cname = string.Empty, connectionString = string.Empty;
        /// <summary>
        /// dsExportData is loaded from Session in btnExport_Click; dsDate holds the one-row Min/Max
        /// date result in btnGo_Click.
        /// </summary>
        protected DataSet dsExportData = new DataSet(), dsDate = new DataSet();
        /// <summary>
        /// Replaced on every Go click and also stored in Session, which is where the export reads
        /// it from.
        /// </summary>
        protected DataSet dsZMPWorkingScoreCards = new DataSet();
        protected bool IsHeader = false;
        protected string strCriteria, dtTimeStamp;
        protected String strMinVoucherDate, strMaxVoucherDate, strVoucherDateLabel;
        protected string strHdnMarketShareReportId, strControlName, stateLevelName, strStateName; protected string UserId;
        protected string path1, query; protected string strReport, excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable; protected Int32 FirstMonth;

        protected Int32 ind;
        /// <summary>
        /// Read once per page instance; Convert.ToBoolean of a missing (null) setting yields false,
        /// which picks the non-Okta login page on failure.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        private DateTime currentDateTime;
        /// <summary>
        /// conn reads the FIRSTMONTH setting on first load; con, cm and cmdUrl serve only the
        /// access-rights check in Page_Load.
        /// </summary>
        private OdbcConnection conn;
        private OdbcConnection con;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal, e.g.
        /// O'Neil becomes O''Neil; null is returned unchanged. It does not touch column names
        /// spliced into queries.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs during Init, before Page_Load, and hands control to the user control's Redirect
        /// method.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the rights check denies access; Page_Load returns early but the page
        /// lifecycle goes on, so each postback handler that tests this flag returns before doing
        /// any work.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Two phases: a rights check, whose exceptions send the user to a login page, then control
        /// setup, whose exceptions are only logged. The drop-downs are filled on the first request
        /// only.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);// Creating connection with Database  
                path1 = System.Web.HttpContext.Current.Request.FilePath;//Getting Url Address and storing in path variable.
                // The connection is new here, so it is always Closed and gets opened.
                if (con.State == ConnectionState.Closed)
                {// If connection closed will Open
                    con.Open();// Opening connection
                }//If connection closed will Open Ends Here
                //Use Below query For User level rights access check  
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
                "(select top 1 Id from CONTROLMASTER where Url = ?)";// Taking Values from "CONTROLMASTER and CONTROLACCESSRIGHTS table"
                // ODBC uses positional '?' markers, so the parameters must be added in query
                // order, UserId then Url. The query returns a CONTROLMASTER row only when the user
                // has an access-rights row for the control whose Url matches this page.
                cm = new OdbcCommand(query, con);// Creating object for odbccommand class
                //use below line For User level rights access check
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];//Assigning value from LoginId to cm Object   
                // Every slash is removed, not just the leading one: "/Page.aspx" becomes
                // "Page.aspx", and "/app/Page.aspx" would become "appPage.aspx", which then has to
                // match CONTROLMASTER.Url exactly.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path1.Replace("/", "");// removing "/" and Assigning to cm Object              
                // A separate lookup tells whether this URL is registered at all; a page with no
                // CONTROLMASTER row is let through whatever the user's rights.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path1.Replace("/", "");// removing "/" and Assigning to cm Object                
                //Check for user Rights.                 
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)// Check for user and admin has Rights.                     
                {// If user and admin don't have rights it will be redirected to Menu.aspx page.
                    // Reached only when the URL is registered and the user has no rights row.
                    // Redirect with false does not end the response, which is why the request is
                    // then completed and the flag set.
                    Response.Redirect("Menu.aspx", false);//redirecting to "Menu.aspx   
                    // CompleteRequest skips the remaining pipeline events, but this page's
                    // lifecycle still runs, including any clicked button's handler; isAccessDenied
                    // below is what stops those handlers.
                    Context.ApplicationInstance.CompleteRequest();//call to handle gracefully with Thread.Abort exception while redirecting
                    export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    con.Close();
                    return;
                }
                else
                // Default page will be displyed. 
                {
                    export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :Page Load ", "User have access rights");
                }//If user and admin don't have rights it will be redirected to Menu.aspx page.Ends Here   
                con.Close();
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :Page Load ", "");
            }
            catch (Exception err)
            {   
                // Any failure in the rights check, such as a missing session or an unreachable
                // database, sends the user to the Okta or the HTML login page, chosen by the
                // IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :Page Load ", err.ToString());
            }

            try
            {
                // The button disables itself on click. A disabled button is not posted back, so
                // the postback reference is called explicitly. This stops double submission while
                // keeping the server event.
                btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
                btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());
                btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());
                // Today's date is the reference point for the default financial year and period
                // below and in btnClear_Click.
                currentDateTime = DateTime.Today;
                connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                UserId = (String)Session["UserId"];
                strLoginId = (String)Session["LoginId"];
                lblErrorMsg.Text = string.Empty;
                lblErrorMsg.Visible = false;

                // Lists are built only on the first request; on postbacks their items and
                // selections come back from ViewState.
                if (!this.Page.IsPostBack)
                {
                    conn.Open();
                    OdbcCommand cm = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                    // Int32.Parse throws if the FIRSTMONTH setting is missing or not numeric; the
                    // outer catch logs it and the remaining lists stay empty.
                    FirstMonth = Int32.Parse((cm.ExecuteScalar()).ToString());
                    // Kept in ViewState because btnGo_Click runs on a postback, where this block
                    // is skipped and the field is not set.
                    ViewState["FirstMonth"] = FirstMonth;
                    conn.Close();
                    // The level name at sequence 2 is used as a column prefix: a level named X
                    // makes the next query select XID as ID and X as NAME from AreaLevelMaster.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2";
                    stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;
                    DataSet ds = genClass.FillCombo(connectionString, "State", strQuery);
                    ddlState.DataSource = ds;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The raw column prefix is kept so FillCityControl and
                    // ddlState_SelectedIndexChanged can build filters on the state column later.
                    ViewState["ControlNameState"] = stateLevelName;
                    stateLevelName = genClass.getLabelName(stateLevelName);
                    // Drops the last character of the label returned by getLabelName before it is
                    // used in "Select ..." and in the export criteria.
                    stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                    ViewState["ZoneName"] = stateLevelName;
                    ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName));
                    // Initial unfiltered fill; the state, city and salesman handlers later refill
                    // these lists with narrower queries.
                    FillCityControl("");
                    FillSalesManControl("", "");
                    FillCustomerClass("");

                    // Builds a two-row table of financial years: Year holds the start year, and
                    // FYear holds the "start-end" text that btnGo_Click compares with PDate.FYear.
                    DataTable dtYear = new DataTable();
                    DataColumn dcId = new DataColumn("Year", typeof(System.Int32));
                    dtYear.Columns.Add(dcId);
                    dcId = new DataColumn("FYear", typeof(System.String));
                    dtYear.Columns.Add(dcId);
                    dtYear.AcceptChanges();

                    DataRow newRow;
                    newRow = dtYear.NewRow();
                    // Example with FirstMonth 4 and year Y: in month 2 (before the year turns) the
                    // rows are Y-2 "(Y-2)-(Y-1)" and Y-1 "(Y-1)-Y"; in month 7 they are Y-1
                    // "(Y-1)-Y" and Y "Y-(Y+1)". The second row is always the year that contains
                    // today.
                    if (currentDateTime.Month < FirstMonth)
                    {
                        newRow[0] = currentDateTime.Year - 2;
                        newRow[1] = (currentDateTime.Year - 2) + "-" + (currentDateTime.Year - 1);
                        dtYear.Rows.Add(newRow);

                        newRow = dtYear.NewRow();
                        newRow[0] = currentDateTime.Year - 1;
                        newRow[1] = (currentDateTime.Year - 1) + "-" + currentDateTime.Year;
                        dtYear.Rows.Add(newRow);
                    }
                    else
                    {
                        newRow[0] = currentDateTime.Year - 1;
                        newRow[1] = (currentDateTime.Year - 1) + "-" + currentDateTime.Year;
                        dtYear.Rows.Add(newRow);

                        newRow = dtYear.NewRow();
                        newRow[0] = currentDateTime.Year;
                        newRow[1] = (currentDateTime.Year) + "-" + (currentDateTime.Year + 1);
                        dtYear.Rows.Add(newRow);
                    }
                    
                    dtYear.AcceptChanges();
                    DataSet dsYear = new DataSet();
                    dsYear.Tables.Add(dtYear);
                    dsYear.AcceptChanges();
                    ddlFyear.DataSource = dsYear;
                    ddlFyear.DataTextField = "FYear";
                    ddlFyear.DataValueField = "Year";
                    ddlFyear.DataBind();

                    ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                    // After the placeholder is inserted at index 0, index 2 is the second data
                    // row, the financial year containing today; btnClear_Click restores the same
                    // index.
                    ddlFyear.SelectedIndex = 2;

                    // Real months come from PDate; seven codes follow them, which btnGo_Click
                    // reads by range: 13 to 16 are quarters, 17 and 18 semesters, and 19 is year
                    // to date.
                    strQuery = "select distinct Month,MonthName,MonthNameOrder from PDate order by Month";
                    DataSet ds1 = genClass.FillCombo(connectionString, "Periods", strQuery);

                    // Column 0 is Month (the list value) and column 1 is MonthName (the text);
                    // MonthNameOrder is left null for these codes.
                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 13;
                    newRow[1] = "Q1";
                    ds1.Tables[0].Rows.Add(newRow);


                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 14;
                    newRow[1] = "Q2";
                    ds1.Tables[0].Rows.Add(newRow);

                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 15;
                    newRow[1] = "Q3";
                    ds1.Tables[0].Rows.Add(newRow);

                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 16;
                    newRow[1] = "Q4";
                    ds1.Tables[0].Rows.Add(newRow);

                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 17;
                    newRow[1] = "Sem1";
                    ds1.Tables[0].Rows.Add(newRow);

                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 18;
                    newRow[1] = "Sem2";
                    ds1.Tables[0].Rows.Add(newRow);

                    newRow = ds1.Tables[0].NewRow();
                    newRow[0] = 19;
                    newRow[1] = "YTD";
                    ds1.Tables[0].Rows.Add(newRow);

                    ds1.Tables[0].AcceptChanges();
                    ddlPeriod.DataSource = ds1;
                    ddlPeriod.DataTextField = "MonthName";
                    ddlPeriod.DataValueField = "Month";
                    ddlPeriod.DataBind();
                    ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                    // With the placeholder at 0 and months sorted by number, index m selects month
                    // m. This holds only if PDate lists all twelve months as 1 to 12.
                    ddlPeriod.SelectedIndex = currentDateTime.Month;
                }
            }
            catch (Exception err)
            {
                // Only the message is logged; a failure part-way leaves the lists filled so far
                // and the rest empty.
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs page, Page_Load() event", err.Message);
            }
        }

        /// <summary>
        /// An empty id lists every customer class in pcustomer; a salesman id limits the list to
        /// classes of customers returned by fnGetCustomersOnly for that id, sorted by name.
        /// </summary>
        private void FillCustomerClass(string strUserId)
        {
            strQuery = string.Empty;
            try
            {
                // This local cname hides the field of the same name; only the label text is used
                // here.
                string cname = genClass.getLabelName("CUSTOMERCLASS");
                if (string.IsNullOrEmpty(strUserId))
                {
                    strQuery = "select distinct customerclassid, customerclass from pcustomer ";
                }
                else
                {
                    strQuery = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSql(strUserId) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
                }
                ddlCustomerClass.DataSource = genClass.SearchRecord(connectionString, strQuery);
                ddlCustomerClass.DataTextField = "customerclass";
                ddlCustomerClass.DataValueField = "customerclassid";
                ddlCustomerClass.DataBind();
                // The placeholder has an empty value, and Substring drops the last two characters
                // of the label. A label shorter than two characters throws, and the exception is
                // logged.
                ddlCustomerClass.Items.Insert(0, new ListItem("All " + cname.Substring(0, cname.Length - 2), ""));

            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", err.Message);
            }
        }

        /// <summary>
        /// Builds one T-SQL batch, sent in a single call so the temp table lives in the same
        /// session. The batch fills #ZMPSalesman from prGetUserChildrenOnly for the logged-in login
        /// id, then selects type '2' users from it. columnName is a level column prefix: "X"
        /// filters on AreaLevelMaster.XID.
        /// </summary>
        private void FillSalesManControl(string columnName, string value)
        {
            strQuery = string.Empty;
            try
            {
                // The temp table is dropped first if it is left over on the connection, so CREATE
                // TABLE does not fail.
                strQuery = @"IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL 
                             Drop TABLE #ZMPSalesman
                          
                            CREATE TABLE #ZMPSalesman
                            (
                               UserCode varchar(15)
                            ) ";

                strQuery = strQuery + " Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + EscapeSql(strLoginId) + "' ";

                // With no value, every salesman under the login is listed by name.
                if (string.IsNullOrEmpty(value))
                {
                    strQuery += "select NAME,ID from usermaster,#ZMPSalesman where type='2'  ";
                    strQuery += " and usermaster.id = #ZMPSalesman.UserCode  order by Name ";
                }
                else
                {
                    // With a value, salesmen are also tied to customers through
                    // CUSTOMERDIVISIONSALESMAN, and those customers must be in areas whose level
                    // column matches the value. This list has no ORDER BY.
                    strQuery += "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' ";
                    strQuery += " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                    strQuery += " and AreaLevelMaster." + columnName + "ID = '" + EscapeSql(value) + "' and usermaster.id = CDS.UserId ";
                    strQuery += " and usermaster.id = #ZMPSalesman.UserCode ";
                }

                // Dropped again at the end of the batch, after the select has produced its result
                // set.
                strQuery = strQuery + @"IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL 
                             Drop TABLE #ZMPSalesman ";

                DataSet ds = genClass.FillCombo(connectionString, "Salesman", strQuery);
                ddlSalesman.DataSource = ds;
                ddlSalesman.DataTextField = "NAME";
                ddlSalesman.DataValueField = "ID";
                ddlSalesman.DataBind();
                // Reuses the stateLevelName field for the salesman label; ViewState["SALESMAN"]
                // feeds the Go validation message and the export criteria.
                stateLevelName = genClass.getLabelName("SALESMAN");
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                ViewState["SALESMAN"] = stateLevelName;
                ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName));
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", err.Message);
            }
        }

        /// <summary>
        /// The level name at sequence 4 is the city column prefix. When a state id is given, the
        /// cities are limited to rows whose state column, the prefix saved in
        /// ViewState["ControlNameState"], equals that id.
        /// </summary>
        private void FillCityControl(string stateId)
        {
            try
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 4";
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                if (string.IsNullOrEmpty(stateId))
                {
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;
                }
                else
                {
                    strStateName = (string)ViewState["ControlNameState"];
                    strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and  " + strStateName + "ID = '" + EscapeSql(stateId) + "' order by " + stateLevelName;
                }
                DataSet ds = genClass.FillCombo(connectionString, "City", strQuery);
                ddlCity.DataSource = ds;
                ddlCity.DataTextField = "NAME";
                ddlCity.DataValueField = "ID";
                ddlCity.DataBind();
                // ControlNameCity is the prefix ddlCity_SelectedIndexChanged passes to
                // FillSalesManControl; ViewState["City"] is the label used in the export criteria.
                ViewState["ControlNameCity"] = stateLevelName;
                stateLevelName = genClass.getLabelName(stateLevelName);
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                ViewState["City"] = stateLevelName;
                ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName));
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", err.Message);
            }

        }

        /// <summary>
        /// Choosing a city refills salesmen filtered by the city column. Choosing the placeholder
        /// (index 0) leaves the salesman list as it was, and customer classes are not touched.
        /// </summary>
        protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (ddlCity.SelectedIndex > 0)
                {
                    strStateName = (string)ViewState["ControlNameCity"];
                    FillSalesManControl(strStateName, ddlCity.SelectedValue.ToString());
                }
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlCity_SelectedIndexChanged() Event", err.Message);
            }
        }
        /// <summary>
        /// Choosing a state refills cities under that state, then salesmen filtered by the state
        /// column. Both use the raw prefix from ViewState, not the display label.
        /// </summary>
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
                    FillCityControl(ddlState.SelectedValue.ToString());
                    strStateName = (string)ViewState["ControlNameState"];
                    FillSalesManControl(strStateName, ddlState.SelectedValue.ToString());
                }
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlState_SelectedIndexChanged() Event", err.Message);
            }
        }

        /// <summary>
        /// Choosing a salesman narrows customer classes to that salesman's customers. Going back to
        /// the placeholder keeps the previous list.
        /// </summary>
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
                    FillCustomerClass(ddlSalesman.SelectedValue.ToString());
                }
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlSalesman_SelectedIndexChanged() Event", err.Message);
            }
        }

        /// <summary>
        /// Salesman, financial year and period are required and are checked in that order. State,
        /// city and customer class are optional and go to the procedure as empty strings when left
        /// on their placeholders.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strState = string.Empty, strCity = string.Empty, strCustomerClass = string.Empty, strMinVoucherDate = string.Empty, strMaxVoucherDate = string.Empty; string strSalesman = string.Empty; dsZMPWorkingScoreCards = new DataSet();
            // This local hides the field, which is set only on the first load; on a postback the
            // first month is available only from ViewState.
            Int32 FirstMonth = Convert.ToInt32(ViewState["FirstMonth"]);
            try
            {
                lblReport.Text = string.Empty;
                lblTotalUniverse.Text = string.Empty;
                lblTotalWeightage.Text = string.Empty;
                if (ddlSalesman.SelectedIndex <= 0)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Select " + ViewState["SALESMAN"].ToString();
                    return;
                }
                else
                {
                    strSalesman = ddlSalesman.SelectedValue.ToString();
                }
                
                if (ddlState.SelectedIndex > 0)
                {

                    strState = ddlState.SelectedValue.ToString();

                }
                if (ddlCity.SelectedIndex > 0)
                {

                    strCity = ddlCity.SelectedValue.ToString();


                }
                if (ddlCustomerClass.SelectedIndex > 0){
                    strCustomerClass = ddlCustomerClass.SelectedValue.ToString();
                }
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

                // Month codes 1 to 12 match PDate.month by number; 13 to 16 match the Quarter
                // column by display text, e.g. code 14 gives Quarter = 'Q2'. FYear always matches
                // the displayed "start-end" text, not the Year value.
                if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and month = '" + ddlPeriod.SelectedValue.ToString() + "'  ";

                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
                {
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and Quarter = '" + EscapeSql(ddlPeriod.SelectedItem.ToString()) + "'  ";
                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
                {
                    // Codes 17 and 18 match the Semister column by their text, Sem1 or Sem2.
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and Semister = '" + EscapeSql(ddlPeriod.SelectedItem.ToString()) + "'  ";
                }
                else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
                {
                    // For YTD only the start matters: the query returns the first month's dates,
                    // and the end date is replaced with today below.
                    strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and month = '" + FirstMonth + "'  ";
                }
                dsDate = new DataSet();
                dsDate = genClass.ExecuteSQL(connectionString, strQuery);
                // The aggregate query returns exactly one row. If no PDate rows match, its values
                // are DBNull, Convert.ToDateTime throws, and the catch only logs.
                if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
                {
                    DateTime fromDate = Convert.ToDateTime(dsDate.Tables[0].Rows[0][0]);
                    // The yyyy-MM-dd form is sent inside quoted literals in the procedure call
                    // below.
                    strMinVoucherDate = fromDate.ToString("yyyy-MM-dd");
                    DateTime toDate = Convert.ToDateTime(dsDate.Tables[0].Rows[0][1]);
                    strMaxVoucherDate = toDate.ToString("yyyy-MM-dd");
                }
                else
                {
                    DateTime fromDate = Convert.ToDateTime(dsDate.Tables[0].Rows[0][0]);
                    strMinVoucherDate = fromDate.ToString("yyyy-MM-dd");
                    DateTime toDate = DateTime.Now;
                    strMaxVoucherDate = toDate.ToString("yyyy-MM-dd");
                }

                 // Arguments are positional: salesman, state, city, customer class, from date, to
                 // date. Every string argument except the dates is quote-escaped.
                 strQuery = "Exec prSelsalixMiniSalesmanWorkingScoreCards '" + EscapeSql(strSalesman) + "'," +
                     "'" + EscapeSql(strState) + "'," +
                  "'" + EscapeSql(strCity) + "'," +
                  "'" + EscapeSql(strCustomerClass) + "'," +
                  "'" + strMinVoucherDate + "'," +
                  "'" + strMaxVoucherDate + "' ";

                dsZMPWorkingScoreCards = genClass.FillCombo(connectionString, "", strQuery);
                export.WriteToLog("prSelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                // Stored before the row check, so an export after an empty result reads the empty
                // set, not an older one.
                Session["dsZMPWorkingScoreCards"] = dsZMPWorkingScoreCards;
                // Only the first table's row count is checked. When it has rows, tables 1 and 2
                // must also exist, since they are rendered into the beat details and report labels
                // without a check.
                if (dsZMPWorkingScoreCards.Tables[0].Rows.Count > 0)
                {
                    strReport = ConvertDataTableToHTMLReport(dsZMPWorkingScoreCards.Tables[0]);
                    lblAttendance.Text = strReport;
                    strReport = string.Empty;
                    strReport = ConvertDataTableToHTMLReport(dsZMPWorkingScoreCards.Tables[1]);
                    lblBeatDetails.Text = strReport;
                    strReport = string.Empty;
                    strReport = ConvertDataTableToHTMLReport(dsZMPWorkingScoreCards.Tables[2]);
                    lblReport.Text = strReport;
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Font.Size = 10;
                }
            }
            catch (Exception err)
            {
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs page, btnGo_Click() Event", err.Message);
            }
        }

        /// <summary>
        /// Renders a table as an HTML grid with header and cell CSS classes. Every header and cell
        /// is HTML-encoded, and the literal marker "ZZZZZ:" is removed from cell text before
        /// encoding.
        /// </summary>
        private static string ConvertDataTableToHTMLReport(DataTable dt)
        {
            StringBuilder html = new StringBuilder();
            string strData = string.Empty;
            string strqty = string.Empty;
            //building headers
            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            html.Append("<tr class=\"TableHeader\">");

            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strData = dt.Columns[j].ColumnName;
                if (strData.Contains("{") && strData.Contains("}"))
                {
                    // Remove takes a start and a count, and the count here is the index of '}'
                    // plus one. For a name beginning with the brace, "{1}Sales" becomes Remove(0,
                    // 3), giving "Sales".
                    strData = strData.Remove(strData.IndexOf('{'), strData.IndexOf('}') + 1);
                }
                html.Append("<td>" + HttpUtility.HtmlEncode(strData) + "</td>");
            }
            html.Append("</tr>");

            //building rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                html.Append("<tr  class=\"TableCell\">");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strqty = dt.Rows[i][j].ToString();

                    if (strqty.Contains("ZZZZZ:"))
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(strqty.Replace("ZZZZZ:", "")) + "</td>");
                    }
                    else
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(strqty) + "</td>");
                    }
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }

        /// <summary>
        /// Refills city, salesman and customer class without filters and restores the first-load
        /// defaults: placeholders, the current financial year at index 2 and today's month as the
        /// period.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            FillCityControl("");
            FillSalesManControl("", "");
            FillCustomerClass("");
            lblErrorMsg.Text = "";
            lblErrorMsg.Visible = false;
            lblReport.Text = "";
            ddlState.SelectedIndex = 0;
            ddlCity.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;
            ddlFyear.SelectedIndex = 2;
            currentDateTime = DateTime.Today;
            ddlPeriod.SelectedIndex = currentDateTime.Month;
        }

        /// <summary>
        /// Puts the criteria text from Session, raw and not encoded, into the first row, then the
        /// headers with inline styles and braces stripped as in ConvertDataTableToHTMLReport. Cells
        /// that parse as dates differ from others only by a trailing space.
        /// </summary>
        public String ConvertDataTableToHTML(DataTable dt, String reportId)
        {
            StringBuilder html = new StringBuilder();
            String strData = String.Empty, strqty = String.Empty; strCriteria = String.Empty;
            Int32 startColumn = 0;
            if (Session["SalesmanWorkingReportCriteria"] != null)
            {
                strCriteria = (string)Session["SalesmanWorkingReportCriteria"];
            }

            //building headers
            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            html.Append("<tr>" + strCriteria + "</tr>");
            html.Append("<tr>");
            for (int j = startColumn; j < dt.Columns.Count; j++)
            {
                strData = dt.Columns[j].ColumnName;
                if (strData.Contains("{") && strData.Contains("}"))
                {
                    strData = strData.Remove(strData.IndexOf('{'), strData.IndexOf('}') + 1);
                }
                html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strData) + "</td>");
            }
            html.Append("</tr>");

            DateTime dt1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                html.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strqty = dt.Rows[i][j].ToString();
                    if (DateTime.TryParse(strqty.Trim(), out dt1))
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(strqty) + " </td>");
                    }
                    else
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                    }
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }

        /// <summary>
        /// Wraps each style string from Session in double quotes so it can follow "style=" in the
        /// markup. A missing key becomes an empty quoted string, because null concatenates as
        /// empty.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (String)(HttpContext.Current.Session["excelHeader"]) + "\"";
            excelTitle = "\"" + (String)(HttpContext.Current.Session["excelTitle"]) + "\"";
            excelTD = "\"" + (String)(HttpContext.Current.Session["excelTD"]) + "\"";
            excelTotal = "\"" + (String)(HttpContext.Current.Session["excelTotal"]) + "\"";
            excelMainHeader = "\"" + (String)(HttpContext.Current.Session["excelMainHeader"]) + "\"";
            excelTable = "\"" + (String)(HttpContext.Current.Session["excelTable"]) + "\"";
        }

        /// <summary>
        /// True for text that parses as Int32 or, failing that, as Double in the current culture:
        /// "12" and "12.5" pass, while "abc" and "" fail.
        /// </summary>
        private static bool IsNumeric(String NDays)
        {
            bool val;
            Int32 ret;
            val = Int32.TryParse(NDays, out ret);
            if (val == false)
            {
                Double dret;
                val = Double.TryParse(NDays, out dret);
                return val;
            }
            return val;
        }

        /// <summary>
        /// Builds HTML table markup for a file Excel can open. The header rows are company, title,
        /// timestamp, Control, WC and Criteria. btnExport_Click passes its criteria text in the
        /// Control position, so it prints in the third header row, and WC and Criteria are empty.
        /// </summary>
        public String Export_Master_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
        {
            fetchExcelCss();
            StringBuilder sb = null;
            // These Session entries record how far the export got; each stage below overwrites
            // ErrorPosition.
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                sb = new StringBuilder();

                if (oDS.Tables.Count > 0)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    // The company-name cell spans the first table's column count, whatever widths
                    // the later tables have.
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);

                    for (Int32 i = 0; i < oDS.Tables.Count; i++)
                    {
                        Int32 colspan = oDS.Tables[i].Columns.Count;
                        if (isColumnHeader)
                        {
                            // The title block is written only before the first table. A spacer
                            // table is added before the second, and tables from the third on
                            // follow straight after the previous one.
                            if (i == 0)
                            {
                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                                sb.Append("</TD></tr>");

                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now);
                                sb.Append("</TD></tr>");

                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelMainHeader.ToString() + ">" + Control);
                                sb.Append("</TD></tr>");

                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + WC);
                                sb.Append("</TD></tr>");

                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + Criteria);
                                sb.Append("</TD></tr>");

                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + "> ");
                                sb.Append("</TD></tr></table>");
                            }
                            if (i == 1)
                            {
                                sb.Append("<table style=" + excelTable.ToString() + ">");
                                sb.Append("<tr><TD colspan=" + colspan + " style=" + excelTitle.ToString() + ">" + string.Empty);
                                sb.Append("</TD></tr></table>");
                            }
                            sb.Append("<table border=" + "\"1\"" + " cellspacing=" + "\"0\"" + " cellpadding=" + "\"3\"" + ">");
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");

                            // With isSrno every column name is printed; without it a column named
                            // "SL" is left out of the header, and its cells are skipped in the
                            // matching data branches.
                            for (Int32 j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                            {

                                cname = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                ind = 0;

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        String val = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                        sb.Append("<td> " + val.ToString() + " </td>");

                                    }

                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[i].Columns[j].ColumnName != "SL")
                                        {
                                            sb.Append("<td> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                        }
                                    }
                                }

                            }
                            sb.Append("</tr>");
                        }



                        // Once boolValue becomes true, when a cell reads GRANDTOTAL or
                        // AVAILABILITY in the !isColumnHeader branches, the rest of that row's
                        // cells are skipped.
                        for (Int32 j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                        {
                            Boolean boolValue = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");
                            for (Int32 k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                            {
                                if (boolValue == false)
                                {
                                    Boolean Val = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());

                                    string SubTitle = "";
                                    // Only a title containing "SALES SUMMARY" looks up a subtotal
                                    // column named in Session; the title this page passes does
                                    // not, so SubTitle stays empty.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {

                                        string strSubTotal = HttpContext.Current.Session["SalesSubTotal"] as string;
                                        if (strSubTotal == null || strSubTotal == "")
                                        {
                                            SubTitle = "";
                                        }
                                        else
                                        {
                                            SubTitle = oDS.Tables[i].Rows[j][strSubTotal].ToString();
                                        }

                                    }
                                    string cellValue = oDS.Tables[i].Rows[j][k].ToString();
                                    if (isSrno)
                                    {
                                        
                                        if (isColumnHeader)
                                        {
                                            // Total rows use the total style. A whole number has
                                            // the 0.00 number-format fragment removed so it does
                                            // not show two decimals, and a non-numeric total cell
                                            // is left-aligned by swapping "right" for "left".
                                            if (SubTitle == "SUBTOTAL" || cellValue == "SUBTOTAL" || cellValue == "GRANDTOTAL")
                                            {

                                                if (Val == true)
                                                {
                                                    if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                if (Val == true)
                                                {
                                                    if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }

                                                }
                                                else
                                                {
                                                    // In a text cell containing ':', only the text after
                                                    // the first colon is kept, so "ZZZZZ:Name" gives
                                                    // "Name". When that colon is at index 14 or 15 the
                                                    // full value is kept.
                                                    if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                                    {
                                                        if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15)
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring((oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1)) + "</td>");
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                        }
                                                    }
                                                    else if (oDS.Tables[i].Rows[j][k].ToString().StartsWith("}"))
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring((oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1)) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }

                                                }


                                            }
                                        }

                                    }
                                    // The four isSrno and isColumnHeader blocks are exclusive;
                                    // btnExport_Click passes true for both, so only the block
                                    // above writes cells for this page.
                                    if (isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                            {
                                                string NAME = oDS.Tables[i].Rows[j][k].ToString();
                                                if (NAME == "GRANDTOTAL" || NAME == "AVAILABILITY")
                                                {
                                                    boolValue = true;
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                    if (!isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            if (oDS.Tables[i].Columns[k].ColumnName != "SL")
                                            {
                                                sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                        }


                                    }
                                    if (!isSrno && !isColumnHeader)
                                    {
                                        if (oDS.Tables[i].Columns[k].ColumnName != "SL")
                                        {
                                            if (oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                            {
                                                string NAME = oDS.Tables[i].Rows[j][k].ToString();
                                                if (NAME == "GRANDTOTAL" || NAME == "AVAILABILITY")
                                                {
                                                    boolValue = true;
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }




                                }

                            }

                            sb.Append("</tr>");

                        }
                    }
                    sb.Append("</table>");
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (OdbcException ex)
            {
                // Only ODBC exceptions are caught here; others go to the caller, and
                // btnExport_Click also catches only OdbcException.
                export.WriteToLog("Export_Master_Excel Function", ex.ToString());
            }
            return sb.ToString();

        }

        /// <summary>
        /// Exports whatever the last Go click stored in Session; without one the DataSet is null
        /// and "Data not found" is shown.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            //Event for export.
            dsExportData = (DataSet)(Session["dsZMPWorkingScoreCards"]);
            Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()";
            Session["ErrorPosition"] = "Before Export()";
            bool IsExcel = false;
            string strTextFile = String.Empty, strFilePath = String.Empty, strFileVirtualPath = String.Empty, strFileName = String.Empty, strCName = string.Empty, strFileExtension = string.Empty, strFullPath = String.Empty, Criteria = string.Empty;
            try
            {
                if (dsExportData == null)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    return;
                }
                // Builds "Label : value" pairs from the chosen filters. The state, city and
                // customer class pairs add ", " before themselves and FYear adds "," alone, so the
                // string starts with the salesman, which Go requires.
                if (ddlSalesman.SelectedIndex > 0)
                {
                    Criteria = Criteria + this.ViewState["SALESMAN"].ToString() + " : " + ddlSalesman.SelectedItem.ToString();
                }
                
                if (ddlState.SelectedIndex > 0)
                {
                    Criteria = Criteria + ", " + this.ViewState["ZoneName"].ToString() + " : " + ddlState.SelectedItem.ToString();
                }
                if (ddlCity.SelectedIndex > 0)
                {
                    Criteria = Criteria + ", " + this.ViewState["City"].ToString() + " : " + ddlCity.SelectedItem.ToString();
                }
                if (ddlCustomerClass.SelectedIndex > 0)
                {
                    Criteria = Criteria + ", CustomerClass : " + ddlCustomerClass.SelectedItem.ToString();
                }
                
                if (ddlFyear.SelectedIndex > 0)
                {
                    Criteria = Criteria + ",FYear : " + ddlFyear.SelectedItem.ToString();
                }
                if (ddlPeriod.SelectedIndex > 0)
                {
                    Criteria = Criteria + ", Period : " + ddlPeriod.SelectedItem.ToString();
                }
                

                // The file name joins the session user name, a fixed report tag and a timestamp in
                // yyyyMMMddhhmmss form; hh is the 12-hour clock.
                strTextFile = (String)(Session["UserName"]) + "_ExecutiveWorkingScoreCard_" + Convert.ToString(DateTime.Now.ToString("yyyyMMMddhhmmss"));
                strFileVirtualPath = strTextFile + ".xls";
                // Session["IsExcel"] must be set; ToString on a missing entry throws a
                // NullReferenceException, which the OdbcException catch does not handle.
                IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                strFileName = "Executive Working Score Card";
                // A FileExtension setting, when present, replaces the default .xls extension.
                strFileExtension = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                if (!String.IsNullOrEmpty(strFileExtension))
                {
                    strFileVirtualPath = strTextFile + "." + strFileExtension;
                }
                String strPath = Server.MapPath("~/ManualExcelsheet");
                strFilePath = System.IO.Path.Combine(strPath, strFileVirtualPath);
                // An existing file of the same name is removed so the AppendText call below starts
                // from an empty file.
                if (File.Exists(strFilePath))
                    File.Delete(strFilePath);
                strFullPath = "ManualExcelsheet/" + strFileVirtualPath;
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
                export.WriteToLog("Info - SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()", "Value of IsExcel = " + IsExcel);
                strCName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
                // The interop workbook is built only when the extension is xlsx and IsExcel is
                // true; every other case writes the HTML markup instead.
                if (!String.IsNullOrEmpty(strFileExtension) && (strFileExtension.ToLower() == "xlsx") && (IsExcel != false))
                {
                    // The physical path is where the workbook is saved; the relative
                    // "ManualExcelsheet/..." path, passed as fileName, is the URL the popup opens.
                    GenerateExcelUsingExcelObject((DataSet)(Session["dsZMPWorkingScoreCards"]), strFilePath, strFullPath, strCName, strFileName, "", "", Criteria, true, true, string.Empty);
                }
                else
                {
                    // Builds the HTML-table text with serial-number and header modes on, then
                    // appends it to the newly emptied file.
                    strTextFile = Export_Master_Excel(strCName, strFileName, Criteria, "", "", (DataSet)(Session["dsZMPWorkingScoreCards"]), true, true);
                    StreamWriter tw;
                    tw = File.AppendText(strFilePath);
                    tw.WriteLine(strTextFile);
                    tw.Close();
                    if (IsExcel == true)
                    {
                        // Re-saves the HTML file through Excel in native workbook format at the
                        // same path.
                        SaveAsExcel(strFilePath);
                        export.WriteToLog("Info - SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExcel_Click()", "After Save as excel -" + strFilePath);
                    }
                    // Registered under the "clientScript" key, so only one popup script is added
                    // per response.
                    String popUpScript = "<script language=JavaScript>window.open('" + strFullPath + "','SelsalixMiniSalesmanWorkingScoreCards','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUpScript);
                    }
                }
            }
            catch (OdbcException ex)
            {
                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Needs at least three tables in ds. Rows 1 to 5 hold the title block, each table then
        /// gets an orange header row and its data, and two rows separate the tables. Example: with
        /// three data rows in the first table, its header is row 6, data rows 7 to 9, and the next
        /// header row 12.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, String CName, String ReportTitle, String Control, String WC, String Criteria, Boolean isColumnHeader, Boolean isSrno, string strDateFormatType)
        {
            DataTable dtDataSource = ds.Tables[0];
            DataTable reportTotal = ds.Tables[1];
            DataTable reportNumberOfOutlets = ds.Tables[2];
            export.WriteToLog("", "Dataset to Datatable");
            Excel.Application oApp = null;
            Excel.Workbook oBook = null;
            Excel.Worksheet oSheet = null;
            object oMissing = System.Reflection.Missing.Value;
            // Excel is started before the try block, so a failure to create it escapes this method
            // and the finally below does not run.
            oApp = new Excel.Application();
            oApp.DisplayAlerts = false;
            oApp.SheetsInNewWorkbook = 1;
            oBook = oApp.Workbooks.Add(oMissing);
            oSheet = (Excel.Worksheet)oBook.Worksheets[1];

            String exlPath = filePath;
            if (File.Exists(exlPath))
                File.Delete(exlPath);

            String exlFullPath = fileName;
            try
            {
                fetchExcelCss();
                // Empty entries are skipped and the rest are packed upward. With this page's call,
                // company, title, timestamp and criteria fill A1 to A4; a sixth non-empty entry
                // would not fit the five-row range written below.
                string[] ColHeaders = { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
                string[,] HeaderArray = new string[ColHeaders.Length + 1, 1];

                // Each values array has one row more than the table; that last row stays null and
                // is written as a blank row under the data.
                object[,] arrValuesOfRow = new object[dtDataSource.Rows.Count + 1, dtDataSource.Columns.Count];
                string[,] arrHeaderNamesOfColumn = new string[1, dtDataSource.Columns.Count];
                object[,] arrValuesOfRow1 = new object[reportTotal.Rows.Count + 1, reportTotal.Columns.Count];
                string[,] arrHeaderNamesOfColumn1 = new string[1, reportTotal.Columns.Count];
                object[,] arrValuesOfRow2 = new object[reportNumberOfOutlets.Rows.Count + 1, reportNumberOfOutlets.Columns.Count];
                string[,] arrHeaderNamesOfColumn2 = new string[1, reportNumberOfOutlets.Columns.Count];

                int currentRecord = 0, maxRecord = 0, rowIndex = 1;

                for (int j = 0; j < ColHeaders.Length; j++)
                {
                    string colValue = ColHeaders[j];
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        HeaderArray[currentRecord, maxRecord] = colValue;
                        currentRecord = currentRecord + 1;
                    }
                }
                arrHeaderNamesOfColumn = GetColumnNameData(arrHeaderNamesOfColumn, dtDataSource);
                arrValuesOfRow = GetRowsData(arrValuesOfRow, dtDataSource);
                arrHeaderNamesOfColumn1 = GetColumnNameData(arrHeaderNamesOfColumn1, reportTotal);
                arrValuesOfRow1 = GetRowsData(arrValuesOfRow1, reportTotal);
                arrHeaderNamesOfColumn2 = GetColumnNameData(arrHeaderNamesOfColumn2, reportNumberOfOutlets);
                arrValuesOfRow2 = GetRowsData(arrValuesOfRow2, reportNumberOfOutlets);
                // The range runs from A1 to A1:A5, that is A1:A5, so only the first five entries
                // of the seven-row HeaderArray are written.
                oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[5, 1])).Value2 = HeaderArray;
                oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[5, 1])).Font.Color = ColorTranslator.ToOle(Color.Black);
                oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[5, 1])).Font.Bold = true;
                // Each title row is merged across the first table's width so long text is not cut
                // off by narrow columns.
                oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[1, dtDataSource.Columns.Count]).Merge(Type.Missing);
                oSheet.get_Range(oSheet.Cells[2, 1], oSheet.Cells[2, dtDataSource.Columns.Count]).Merge(Type.Missing);
                oSheet.get_Range(oSheet.Cells[3, 1], oSheet.Cells[3, dtDataSource.Columns.Count]).Merge(Type.Missing);
                oSheet.get_Range(oSheet.Cells[4, 1], oSheet.Cells[4, dtDataSource.Columns.Count]).Merge(Type.Missing);
                oSheet.get_Range(oSheet.Cells[5, 1], oSheet.Cells[5, dtDataSource.Columns.Count]).Merge(Type.Missing);

                rowIndex = 6;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, dtDataSource.Columns.Count]).Value2 = arrHeaderNamesOfColumn;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, dtDataSource.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, dtDataSource.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, dtDataSource.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
                rowIndex++;
                // The value range spans Rows.Count plus one rows to match the array, while the
                // border range below stops at the last real data row.
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(dtDataSource.Rows.Count + (rowIndex)), dtDataSource.Columns.Count]).Value2 = arrValuesOfRow;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(dtDataSource.Rows.Count + (rowIndex)), dtDataSource.Columns.Count]).EntireColumn.AutoFit();
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(dtDataSource.Rows.Count + (rowIndex - 1)), dtDataSource.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
                // The extra null row plus one more blank row separate this table from the next
                // header row.
                rowIndex = rowIndex + dtDataSource.Rows.Count + 2;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportTotal.Columns.Count]).Value2 = arrHeaderNamesOfColumn1;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportTotal.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportTotal.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportTotal.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
                rowIndex++;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportTotal.Rows.Count + (rowIndex)), reportTotal.Columns.Count]).Value2 = arrValuesOfRow1;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportTotal.Rows.Count + (rowIndex)), reportTotal.Columns.Count]).EntireColumn.AutoFit();
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportTotal.Rows.Count + (rowIndex - 1)), reportTotal.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);

                rowIndex = rowIndex + reportTotal.Rows.Count + 2;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportNumberOfOutlets.Columns.Count]).Value2 = arrHeaderNamesOfColumn2;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportNumberOfOutlets.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportNumberOfOutlets.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[rowIndex, reportNumberOfOutlets.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
                rowIndex++;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportNumberOfOutlets.Rows.Count + (rowIndex)), reportNumberOfOutlets.Columns.Count]).Value2 = arrValuesOfRow2;
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportNumberOfOutlets.Rows.Count + (rowIndex)), reportNumberOfOutlets.Columns.Count]).EntireColumn.AutoFit();
                oSheet.get_Range(oSheet.Cells[rowIndex, 1], oSheet.Cells[(reportNumberOfOutlets.Rows.Count + (rowIndex - 1)), reportNumberOfOutlets.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);


                export.WriteToLog("After Excel Creation", DateTime.Now.ToString());
                String popUpScript = "<script language=JavaScript>window.open('" + exlFullPath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUpScript);
                }
                export.WriteToLog("", "Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
            finally
            {
                // Runs on success and on failure. Closing with true saves the workbook to the
                // physical path, and Excel is then quit and each COM object released.
                oBook.Close(true, exlPath, Type.Missing);
                oApp.Workbooks.Close();
                oApp.DisplayAlerts = true;
                oApp.Quit();
                releaseObject(oApp);
                releaseObject(oBook);
                releaseObject(oSheet);
            }
        }

        /// <summary>
        /// Fills the array from row 0. Numeric text becomes a double, and text containing '.' is
        /// rounded to three places, so "12.34567" gives 12.346 and "7" gives 7.0. The marker
        /// "ZZZZZ:" is removed, other text is trimmed and empty cells become "". Any exception
        /// returns null.
        /// </summary>
        private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
        {
            int countRows = 0;
            double n;
            string cellData = string.Empty;
            try
            {
                foreach (DataRow dr in dtData.Rows)
                {
                    int countCols = 0;
                    foreach (DataColumn column in dtData.Columns)
                    {
                        cellData = dr[column].ToString();

                        if (!String.IsNullOrEmpty(cellData) && (Double.TryParse(cellData, out n) == true))
                        {
                            // TryParse uses the current culture but this test looks only for '.',
                            // so rounding applies to values written with a dot.
                            if (cellData.Contains("."))
                            {
                                arrRowValues[countRows, countCols] = Math.Round(Convert.ToDouble(cellData, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                arrRowValues[countRows, countCols] = Convert.ToDouble(cellData);
                            }
                        }
                        else if (cellData.Contains("ZZZZZ:"))
                        {
                            arrRowValues[countRows, countCols] = cellData.Replace("ZZZZZ:", "").Trim();
                        }
                        else if (!String.IsNullOrEmpty(cellData))
                        {
                            arrRowValues[countRows, countCols] = cellData.Trim();
                        }
                        else
                        {
                            arrRowValues[countRows, countCols] = string.Empty;
                        }
                        countCols++;
                    }
                    countRows++;
                }
                return arrRowValues;
            }
            catch (Exception ex)
            {
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetRowsData()", ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies the column names into row 0 of the array in column order; the array must have at
        /// least as many columns as the table.
        /// </summary>
        private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
        {
            int countCol = 0;
            try
            {
                foreach (DataColumn column in dtData.Columns)
                {
                    arrColumnNames[0, countCol] = dtData.Columns[countCol].ColumnName;
                    countCol++;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetColumnNameData()", ex.Message.ToString());
            }
            return arrColumnNames;
        }

        /// <summary>
        /// Releases one COM wrapper, and the finally forces a garbage collection on every call,
        /// whether or not the release succeeded.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception er)
            {
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :releaseObject()", er.Message.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Opens the file just written, an HTML table, and saves it at the same path in
        /// xlWorkbookNormal format. Alerts are turned off first so the overwrite prompt does not
        /// block the server process.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Excel.Application xlApp;
                xlApp = new Excel.ApplicationClass();
                xlApp.SheetsInNewWorkbook = 1;

                Excel.Workbook xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                xlApp.DisplayAlerts = false;
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", " Before Excel Saving");

                xlWorkBook.SaveAs(strFilePath, Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Microsoft.Office.Interop.Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", " After Excel Saving");

                xlApp.DisplayAlerts = true;
                // After SaveAs the workbook is closed and Excel quit. Any exception skips these
                // steps and is only logged with the file path.
                xlWorkBook.Close(true, strFilePath, Type.Missing);
                xlApp.Workbooks.Close();
                xlApp.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkBook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlApp);
                xlApp = null;

            }
            catch (Exception ex)
            {
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Only writes a log entry; the CSV button does nothing else.
        /// </summary>
        protected void btnExportCSV_Click(object sender, EventArgs e)
        {
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExportCSV_Click()", "");
        }

        /// <summary>
        /// Only writes a log entry; the text export does nothing else.
        /// </summary>
        protected void btnExportTxt_Click(object sender, EventArgs e)
        {
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExportTxt_Click()", "");
        }

        /// <summary>
        /// Only writes a log entry; the favourite button does nothing else.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :lnkBtnFavoutrite_Click()", "");
        }

    }
}
