/*
 * Serves a page that takes a required salesman, optional state, city and customer-class filters,
 * and a financial year and period, then runs a stored procedure that returns the salesman's score
 * card and shows it as an HTML table with weightage and universe totals. On the first load,
 * Page_Load reads the first month of the financial year and fills every dropdown. Later selection
 * changes cascade: a state narrows cities and salesmen, a city narrows salesmen, and a salesman
 * narrows customer classes. btnGo_Click turns the year and period into a date range through PDate,
 * calls the procedure, and keeps the DataSet in Session. btnExport_Click reads that DataSet and
 * writes it under ManualExcelsheet, either as HTML text (optionally re-saved by Excel) or as a
 * workbook built through Excel Interop, then opens it in a popup. Instance fields are rebuilt on
 * every request, so values that must survive postbacks go through ViewState or Session.
 */
using System;
using System.Configuration;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;
using System.Net.Mail;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;


public partial class SelsalixMiniSalesmanScoreCards : System.Web.UI.Page
{
    #region " Data Member "

    /// <summary>
    /// Runs every query and label lookup on this page through ReturnScaler, FillCombo,
    /// SearchRecord, ExecuteSQL and getLabelName, each given the connection string read in
    /// Page_Load.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used for WriteToLog; the catch blocks here record failures in the log instead of showing
    /// them, so a failed step usually leaves the page silent apart from missing data.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Scratch SQL text shared by all fill methods and btnGo_Click; each one overwrites it before
    /// use, so after a call it holds only the last query that method built.
    /// </summary>
    String strQuery = String.Empty;
    String strLoginId = String.Empty;
    String strCriteria = String.Empty;
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    string strHdnMarketShareReportId = string.Empty;
    string strWhereClause = string.Empty;
    string strControlName = string.Empty;
    /// <summary>
    /// Reused scratch slot: it holds a raw area-level column name from AreaLevelSequence, then the
    /// display label derived from it, and in FillSalesManControl the salesman label, so later code
    /// reads the saved ViewState values rather than this field.
    /// </summary>
    string stateLevelName = string.Empty;
    string strStateName = string.Empty;
    /// <summary>
    /// These style fields are filled by fetchExcelCss from Session, each wrapped in double quotes
    /// so it can be appended directly after style= in the HTML export.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    bool IsHeader;
    private string connectionString = String.Empty;
    private string UserId = String.Empty;
    /// <summary>
    /// Set only during the first load from the FIRSTMONTH setting; on postbacks it stays zero,
    /// which is why btnGo_Click reads ViewState["FirstMonth"] instead.
    /// </summary>
    int FirstMonth;
    private DateTime currentDateTime;
    /// <summary>
    /// Opened only on the first load to read FIRSTMONTH; every other query goes through genClass
    /// with the connection string.
    /// </summary>
    private OdbcConnection conn;

    #endregion

    #region " Events "

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A button disabled in the browser is not posted as the clicked control, so the script
            // also calls the postback reference, which still raises the server Click event for
            // that button while blocking a second click during the request.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGo, "").ToString());
            btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnExport, "").ToString());
            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnClear, "").ToString());
            // Today's date at midnight; its year and month decide the financial-year rows and the
            // default period below.
            currentDateTime = DateTime.Today;
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (string)Session["UserId"];
            // strLoginId feeds the prGetUserChildrenOnly call in FillSalesManControl, which limits
            // the salesman list to that login's children.
            strLoginId = (string)Session["LoginId"];
            // Cleared on every request so an error message shows only for the request that set it.
            lblErrorMsg.Text = string.Empty;
            lblErrorMsg.Visible = false;
            // Dropdowns are filled only on the first load; on postbacks their items and selections
            // return from view state, and refilling them here would throw away the user's choices.
            if (!(this.Page.IsPostBack))
            {
                conn.Open();
                OdbcCommand sqlCmd;
                sqlCmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                // ExecuteScalar yields the first column of the first row; when the setting row is
                // missing or not numeric this line throws, the catch below logs it, and the
                // remaining first-load setup is skipped, leaving the dropdowns empty.
                FirstMonth = int.Parse(sqlCmd.ExecuteScalar().ToString());
                // Kept in ViewState because the field is not set on postbacks, and btnGo_Click
                // needs the first month to build the year-to-date range.
                ViewState["FirstMonth"] = FirstMonth;
                conn.Close();

                // The level with SeqNo 2 names the column pair used for the state list; for a
                // level name Zone the query reads ZoneID as ID and Zone as NAME from
                // AreaLevelMaster.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2";
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
                DataSet dsState = this.genClass.FillCombo(connectionString, "State", this.strQuery);
                ddlState.DataSource = dsState;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // The raw level name is saved so later postbacks can build the matching ID filter
                // column in FillCityControl and FillSalesManControl without looking it up again.
                ViewState["ControlNameState"] = stateLevelName;
                stateLevelName = genClass.getLabelName(stateLevelName);
                // The label returned by getLabelName loses its last character before it is used in
                // the "Select ..." prompt and stored as ZoneName for the export criteria text.
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                ViewState["ZoneName"] = stateLevelName;
                ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName + ""));


                // Initial fills are unfiltered: empty arguments take the all-rows branch in each
                // method.
                FillCityControl("");
                FillSalesManControl("", "");
                FillCustomerClass("");

                // Builds a two-row table of financial years in memory; Year holds the starting
                // calendar year and is the item value, and FYear holds the "start-end" text shown
                // and later matched against PDate.FYear.
                DataTable dtFinan = new DataTable();


                DataColumn dcFinanYear = new DataColumn("Year", typeof(System.Int32));
                dtFinan.Columns.Add(dcFinanYear);
                dcFinanYear = new DataColumn("FYear", typeof(System.String));
                dtFinan.Columns.Add(dcFinanYear);
                dtFinan.AcceptChanges();
                DataRow drFinan = dtFinan.NewRow();

                // Before the first month, the current financial year began last calendar year.
                // With FirstMonth 4, on 15 March 2024 the rows are 2022 "2022-2023" and 2023
                // "2023-2024"; on 15 May 2024 they are 2023 "2023-2024" and 2024 "2024-2025".
                // Either way, the second row is the year that contains today.
                if (currentDateTime.Month < FirstMonth)
                {

                    drFinan[0] = ((currentDateTime.Year)) - 2;
                    drFinan[1] = ((currentDateTime.Year) - 2) + "-" + ((currentDateTime.Year) - 1) + "";
                    dtFinan.Rows.Add(drFinan);
                    drFinan = dtFinan.NewRow();
                    drFinan[0] = ((currentDateTime.Year)) - 1;
                    drFinan[1] = ((currentDateTime.Year) - 1) + "-" + (currentDateTime.Year) + "";
                    dtFinan.Rows.Add(drFinan);
                }
                else
                {
                    drFinan[0] = ((currentDateTime.Year)) - 1;
                    drFinan[1] = ((currentDateTime.Year) - 1) + "-" + (currentDateTime.Year) + "";
                    dtFinan.Rows.Add(drFinan);
                    drFinan = dtFinan.NewRow();
                    drFinan[0] = (currentDateTime.Year);
                    drFinan[1] = (currentDateTime.Year) + "-" + ((currentDateTime.Year) + 1) + "";
                    dtFinan.Rows.Add(drFinan);

                }
                dtFinan.AcceptChanges();
                DataSet dsFinan = new DataSet();
                dsFinan.Tables.Add(dtFinan);
                dsFinan.AcceptChanges();
                ddlFyear.DataSource = dsFinan;
                ddlFyear.DataTextField = "FYear";
                ddlFyear.DataValueField = "Year";
                ddlFyear.DataBind();
                ddlFyear.Items.Insert(0, new ListItem("Select FYear"));


                // Index 0 is the placeholder, so index 2 selects the second bound row, the
                // financial year containing today; btnClear_Click restores the same default.
                ddlFyear.SelectedIndex = 2;

                // Values 1 to 12 come from PDate months; the synthetic rows 13 to 16 (Q1-Q4), 17
                // and 18 (Sem1, Sem2) and 19 (YTD) follow, and btnGo_Click picks its date query by
                // these value ranges.
                strQuery = "select distinct Month,MonthName,MonthNameOrder from PDate order by Month";
                DataSet dsPeriod = genClass.FillCombo(connectionString, "Periods", strQuery);
                DataRow drPeriod;
                // The synthetic rows set only Month and MonthName; MonthNameOrder stays null
                // because it is neither bound nor read later.
                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 13;
                drPeriod[1] = "Q1";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 14;
                drPeriod[1] = "Q2";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 15;
                drPeriod[1] = "Q3";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 16;
                drPeriod[1] = "Q4";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 17;
                drPeriod[1] = "Sem1";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 18;
                drPeriod[1] = "Sem2";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                drPeriod = dsPeriod.Tables[0].NewRow();
                drPeriod[0] = 19;
                drPeriod[1] = "YTD";
                dsPeriod.Tables[0].Rows.Add(drPeriod);

                dsPeriod.Tables[0].AcceptChanges();
                ddlPeriod.DataSource = dsPeriod;
                ddlPeriod.DataTextField = "MonthName";
                ddlPeriod.DataValueField = "Month";
                ddlPeriod.DataBind();
                ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                // The placeholder sits at index 0 and the months are bound in Month order, so
                // index N is the Nth month row; in June, index 6 selects month 6 when PDate lists
                // all twelve months.
                ddlPeriod.SelectedIndex = currentDateTime.Month;
            }
        }
        catch (Exception ex)
        {
            // Any setup failure, including a missing FIRSTMONTH setting, is only logged; the page
            // still renders with whatever was filled before the failure.
            export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs page, Page_Load() event", ex.Message);
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL string literal, e.g. a'b
    /// becomes a''b; null comes back as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Refills the customer-class list: with an empty strUserId it takes every distinct class in
    /// pcustomer; otherwise it takes only the classes of customers returned by fnGetCustomersOnly
    /// for that salesman, ordered by class name.
    /// </summary>
    private void FillCustomerClass(string strUserId)
    {
        strQuery = string.Empty;
        try
        {
            string CustomerClass = genClass.getLabelName("CUSTOMERCLASS");

            if (string.IsNullOrEmpty(strUserId))
            {
                strQuery = "select distinct customerclassid, customerclass from pcustomer ";
            }
            else
            {
                strQuery = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from " +
                       "fnGetCustomersOnly('" + SqlText(strUserId) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
            }

            ddlCustomerClass.DataSource = genClass.SearchRecord(connectionString, strQuery);
            ddlCustomerClass.DataTextField = "customerclass";
            ddlCustomerClass.DataValueField = "customerclassid";
            ddlCustomerClass.DataBind();
            // The placeholder carries an empty value so btnGo_Click treats index 0 as "no class
            // filter"; this label loses its last two characters, unlike the one-character trim
            // used for the other labels.
            ddlCustomerClass.Items.Insert(0, new ListItem("All " + CustomerClass.Substring(0, CustomerClass.Length - 2), ""));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", ex.Message);
        }
    }

    /// <summary>
    /// Refills the salesman list with type '2' users returned by prGetUserChildrenOnly for the
    /// logged-in user; when value is given, it keeps only salesmen linked through
    /// CUSTOMERDIVISIONSALESMAN to customers whose area has columnName + "ID" equal to value.
    /// </summary>
    private void FillSalesManControl(String columnName, string value)
    {
        strQuery = string.Empty;
        try
        {
            // The whole batch runs as one command: drop any leftover #ZMPSalesman, create it, fill
            // it from the procedure, select, and drop it again. A local temp table exists only on
            // the connection that created it, so these steps must stay in one string.
            strQuery = "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman\r\n                          \r\n                            CREATE TABLE #ZMPSalesman\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";

            strQuery = strQuery + " Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + SqlText(strLoginId) + "' ";

            if (String.IsNullOrEmpty(value))
            {
            strQuery += "select NAME,ID from usermaster,#ZMPSalesman where type='2'  ";
            strQuery += " and usermaster.id = #ZMPSalesman.UserCode  order by Name ";
            }
            else
            {
                // The filtered branch joins AreaLevelMaster to PCustomer on AREAID and to salesmen
                // through distinct customer/user pairs; columnName "City" with value "C01" adds
                // AreaLevelMaster.CityID = 'C01'.
                strQuery += "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' ";
                strQuery += " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                strQuery += " and AreaLevelMaster." + columnName + "ID = '" + SqlText(value) + "' and usermaster.id = CDS.UserId ";
                strQuery += " and usermaster.id = #ZMPSalesman.UserCode ";
            }
            strQuery += "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman ";

            DataSet dsSalesman = genClass.FillCombo(connectionString, "Salesman", this.strQuery);
            ddlSalesman.DataSource = dsSalesman;
            ddlSalesman.DataTextField = "NAME";
            ddlSalesman.DataValueField = "ID";
            ddlSalesman.DataBind();
            // This label lookup overwrites stateLevelName, so after this call the field no longer
            // holds the state or city level name set by the caller.
            stateLevelName = genClass.getLabelName("SALESMAN");
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            // Saved for the "Select ..." error in btnGo_Click and the salesman part of the export
            // criteria.
            ViewState["SALESMAN"] = stateLevelName;
            ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName + ""));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", ex.Message);
        }
    }

    /// <summary>
    /// Refills the city list from the area level with SeqNo 4; given stateId, it keeps only cities
    /// whose state column, named by the raw state level saved in ViewState on the first load,
    /// equals that id.
    /// </summary>
    private void FillCityControl(String stateId)
    {
        try
        {
            strQuery = "select LevelName from AreaLevelSequence where SeqNo = 4";
            stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
            if (String.IsNullOrEmpty(stateId))
            {
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
            }
            else
            {
                // Read from ViewState because on postbacks the state level name is not looked up
                // again in this request.
                strStateName = (string)ViewState["ControlNameState"];
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and  ";
                strQuery += "" + strStateName + "ID = '" + SqlText(stateId) + "' order by " + stateLevelName + "";
            }
            DataSet dsCity = genClass.FillCombo(connectionString, "City", this.strQuery);
            ddlCity.DataSource = dsCity;
            ddlCity.DataTextField = "NAME";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();

            // The raw city level name is kept so ddlCity_SelectedIndexChanged can filter salesmen
            // by its ID column.
            ViewState["ControlNameCity"] = stateLevelName;
            stateLevelName = genClass.getLabelName(stateLevelName);
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            ViewState["City"] = stateLevelName;
            ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName + ""));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", ex.Message);
        }
    }

    /// <summary>
    /// Only a real city (index above the placeholder) narrows the salesmen; the customer-class list
    /// is not refreshed here.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            if (ddlCity.SelectedIndex > 0)
            {
                strStateName = (string)ViewState["ControlNameCity"];
                FillSalesManControl(strStateName, ddlCity.SelectedValue.ToString());
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlCity_SelectedIndexChanged() Event", ex.Message);
        }
    }

    /// <summary>
    /// A state change refreshes cities first and then salesmen filtered by state; choosing the
    /// placeholder leaves both lists as they were.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlState.SelectedIndex > 0)
            {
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

    /// <summary>
    /// Choosing a salesman limits customer classes to that salesman's customers; going back to the
    /// placeholder leaves the current class list unchanged.
    /// </summary>
    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlSalesman.SelectedIndex > 0)
            {
                FillCustomerClass(ddlSalesman.SelectedValue.ToString());
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlSalesman_SelectedIndexChanged() Event", ex.Message);
        }
    }

    /// <summary>
    /// Checks the selections, resolves year and period into dates through PDate, runs
    /// prSelsalixMiniSalesmanWiseScoreCards, and renders the first result set plus the totals from
    /// the second.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {

        string strStateId = string.Empty;
        string strCityId = string.Empty;
        string strCustClassId = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        string strSalemanId = string.Empty;
        string strResultReport = string.Empty;
        DataSet dsScoreCards = new DataSet();
        // Read from ViewState because the FirstMonth field is set only during the first load.
        int PeriodNoFirstMonth = Convert.ToInt32(ViewState["FirstMonth"]);

        try
        {

            // Earlier output is cleared first so a failed or empty run never leaves the previous
            // report on screen.
            lblReport.Text = string.Empty;
            lblTotalUniverse.Text = string.Empty;
            lblTotalWeightage.Text = string.Empty;


            // Salesman is mandatory; state, city and customer class are optional and are sent to
            // the procedure as empty strings when their placeholders are selected.
            if (ddlSalesman.SelectedIndex <= 0)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Select " + ViewState["SALESMAN"].ToString() + "";
                return;
            }
            else
            {
                // Passed through SqlText because the value is placed inside a quoted literal in
                // the EXEC string below.
                strSalemanId = SqlText(ddlSalesman.SelectedValue.ToString());
            }


            if (ddlState.SelectedIndex > 0)
            {
                strStateId = SqlText(ddlState.SelectedValue.ToString());
            }
            else
            {
                strStateId = "";
            }

            if (ddlCity.SelectedIndex > 0)
            {
                strCityId = SqlText(ddlCity.SelectedValue.ToString());
            }
            else
            {
                strCityId = "";
            }

            if (ddlCustomerClass.SelectedIndex > 0)
            {
                strCustClassId = SqlText(ddlCustomerClass.SelectedValue.ToString());
            }
            else
            {
                strCustClassId = "";
            }

            // Year and period are checked after the optional filters; for both, index 0 is the
            // placeholder.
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

            // Chooses the PDate filter by period code: 1-12 by month number, 13-16 by Quarter
            // using the text Q1-Q4, 17-18 by Semister using Sem1 or Sem2, and 19 by the year's
            // first month. FYear is matched against the dropdown text, e.g. "2023-2024", not
            // against its value.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
            {
                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + SqlText(ddlFyear.SelectedItem.ToString()) + "' and month = '" + ddlPeriod.SelectedValue.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
            {
                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + SqlText(ddlFyear.SelectedItem.ToString()) + "' and Quarter = '" + SqlText(ddlPeriod.SelectedItem.ToString()) + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
            {
                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + SqlText(ddlFyear.SelectedItem.ToString()) + "' and Semister = '" + SqlText(ddlPeriod.SelectedItem.ToString()) + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
            {
                // For YTD only the start of the year matters: the query returns the first month's
                // range, and only its minimum date is kept below.
                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + SqlText(ddlFyear.SelectedItem.ToString()) + "' and month = '" + PeriodNoFirstMonth + "'  ";
            }

            DataSet dsFormdate = new DataSet();
            dsFormdate = genClass.ExecuteSQL(connectionString, strQuery);
            // An aggregate without GROUP BY always returns one row; when nothing matches, MIN and
            // MAX are DBNull, Convert.ToDateTime throws, and the catch logs it with no report
            // shown.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
            {
                var fFormDate = Convert.ToDateTime(dsFormdate.Tables[0].Rows[0][0]);
                strFromDate = fFormDate.ToString("yyyy-MM-dd");

                var fToDate = Convert.ToDateTime(dsFormdate.Tables[0].Rows[0][1]);
                strToDate = fToDate.ToString("yyyy-MM-dd");
            }
            else
            {
                var fFormDate = Convert.ToDateTime(dsFormdate.Tables[0].Rows[0][0]);
                strFromDate = fFormDate.ToString("yyyy-MM-dd");
                // For YTD the end is today; with FirstMonth 4 and FYear "2024-2025" on 10 August
                // 2024, the range runs from the earliest April date in PDate for that year to
                // 2024-08-10.
                var fToDate = DateTime.Now;
                strToDate = fToDate.ToString("yyyy-MM-dd");
            }

            // Arguments are positional: salesman, state, city, customer class, from date, to date;
            // the dates use yyyy-MM-dd so they read in year-month-day order.
            strQuery = "Exec prSelsalixMiniSalesmanWiseScoreCards '" + strSalemanId + "','" + strStateId + "','" + strCityId + "','" + strCustClassId + "','" + strFromDate + "','" + strToDate + "' ";

            dsScoreCards = genClass.FillCombo(connectionString, "", this.strQuery);
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
            // Stored before the row check, so Export uses the last Go result even when it had no
            // rows; btnExport_Click refuses only when nothing has been stored in the session.
            Session["dsZMPScoreCards"] = dsScoreCards;
            if (dsScoreCards.Tables[0].Rows.Count > 0)
            {
                strResultReport = ConvertDataTableToHTMLReport(dsScoreCards.Tables[0]);
                lblReport.Text = strResultReport;
                lblTotalWeightage.Visible = true;
                // Row 0 of the second result set gives total weightage in column 0 and universe in
                // column 1; both are HTML-encoded because Label text is written to the page as
                // markup.
                lblTotalWeightage.Text = "Total Weightage % = " + HttpUtility.HtmlEncode(Convert.ToString(dsScoreCards.Tables[1].Rows[0][0])) + "";
                lblTotalWeightage.Font.Bold = true;
                lblTotalUniverse.Visible = true;
                lblTotalUniverse.Text = "    Universe = " + HttpUtility.HtmlEncode(Convert.ToString(dsScoreCards.Tables[1].Rows[0][1])) + "";
                lblTotalUniverse.Font.Bold = true;
            }
            else
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                lblErrorMsg.Font.Size = 10;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs page, btnGo_Click() Event", ex.Message);
        }
    }
    /// <summary>
    /// Produces table markup with one header row from the column names and one row per data row;
    /// every text is HTML-encoded, and the text "ZZZZZ:" is removed wherever it appears in a value.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder strBld = new StringBuilder();
        string strHeader = string.Empty;
        string strDataValue = string.Empty;

        strBld.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strBld.Append("<tr class=\"TableHeader\">");
        int iLoop;
        for (iLoop = 0; iLoop < dt.Columns.Count; iLoop++)
        {

            strHeader = dt.Columns[iLoop].ColumnName;
            if (strHeader.Contains("{") && strHeader.Contains("}"))
            {
                // Strips a brace prefix: for "{2}Score", IndexOf('{') is 0 and IndexOf('}') is 2,
                // so three characters go and "Score" remains. The count equals the closing index
                // plus one, which spans exactly the braces when '{' is at position 0.
                strHeader = strHeader.Remove(strHeader.IndexOf('{'), strHeader.IndexOf('}') + 1);
            }
            strBld.Append("<td>" + HttpUtility.HtmlEncode(strHeader) + "</td>");
        }
        strBld.Append("</tr>");
        for (int loop = 0; loop < dt.Rows.Count; loop++)
        {
            strBld.Append("<tr  class=\"TableCell\">");
            for (int loopj = 0; loopj < dt.Columns.Count; loopj++)
            {
                strDataValue = dt.Rows[loop][loopj].ToString();
                // Replace removes every occurrence, so "ZZZZZ:North" is shown as "North".
                if (strDataValue.Contains("ZZZZZ:"))
                {
                    strBld.Append("<td>" + HttpUtility.HtmlEncode(strDataValue.Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    strBld.Append("<td>" + HttpUtility.HtmlEncode(strDataValue) + "</td>");
                }
            }
            strBld.Append("</tr>");
        }
        strBld.Append("</table>");
        return strBld.ToString();
    }

    /// <summary>
    /// Restores first-load defaults by refilling the three dependent lists unfiltered; the year and
    /// period lists are not rebuilt, only reselected, and the report label is emptied.
    /// </summary>
    protected void btnClear_Click(Object sender, EventArgs e)
    {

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
    /// Alternative renderer that puts Session["VisitFrequencyReportCriteria"] as-is into a leading
    /// row and styles header cells inline; column-name braces are stripped the same way as in
    /// ConvertDataTableToHTMLReport.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder strBld = new StringBuilder();
        string strHeader = string.Empty;
        string strDataValue = string.Empty;
        DateTime dtValidate;
        int firstLoopCount = 0;
        string strshowFulldata = string.Empty;
        if (Session["VisitFrequencyReportCriteria"] != null)
        {
            strshowFulldata = (string)Session["VisitFrequencyReportCriteria"];
        }
        strBld.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strBld.Append("<tr>" + strshowFulldata + "</tr>");
        strBld.Append("<tr>");
        for (int i = firstLoopCount; i < dt.Columns.Count; i++)
        {
            strHeader = dt.Columns[i].ColumnName;
            if (strHeader.Contains("{") && strHeader.Contains("}"))
            {
                strHeader = strHeader.Remove(strHeader.IndexOf('{'), strHeader.IndexOf('}') + 1);
            }
            strBld.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strHeader) + "</td>");
        }

        strBld.Append("</tr>");
        for (int loop = 0; loop < dt.Rows.Count; loop++)
        {
            strBld.Append("<tr>");
            for (int loopj = 0; loopj < dt.Columns.Count; loopj++)
            {
                strDataValue = dt.Rows[loop][loopj].ToString();
                // A value that parses as a date gets a trailing space inside its cell; apart from
                // that, both branches emit the same encoded text.
                if (DateTime.TryParse(strDataValue.Trim(), out dtValidate))
                {
                    strBld.Append("<td>" + HttpUtility.HtmlEncode(strDataValue) + " </td>");
                }
                else
                {
                    strBld.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[loop][loopj].ToString()) + "</td>");
                }
            }
            strBld.Append("</tr>");
        }
        strBld.Append("</table>");
        return strBld.ToString();
    }

    /// <summary>
    /// Must run before either export builds markup; a Session key that is missing yields an empty
    /// pair of quotes, so that style attribute becomes empty.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Tries int first and then double, both with the current culture; "12" and "12.5" count as
    /// numeric, while "" and "Q1" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool blnNumber;
        int intNumber;
        blnNumber = int.TryParse(NDays, out intNumber);

        if (blnNumber == false)
        {
            double doubleNumber;
            blnNumber = double.TryParse(NDays, out doubleNumber);
        }

        return blnNumber;
    }

    /// <summary>
    /// Returns HTML text for a spreadsheet: a title block, then a header row and data rows for each
    /// table. btnExport passes (company, title, criteria, "", ""), so Control carries the criteria
    /// text and the WC and Criteria rows are empty.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sbHTMLTxt = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            sbHTMLTxt = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                // colspan uses the first table's column count so the company and title cells span
                // the report width.
                sbHTMLTxt.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "");

                for (int loopTable = 0; loopTable < oDS.Tables.Count; loopTable++)
                {
                    int iColumnCount = oDS.Tables[loopTable].Columns.Count;

                    if (isColumnHeader)
                    {
                        if (loopTable == 0)
                        {
                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + ">" + WC + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            // With column headers on, the title block reads row 0 of the second
                            // table for weightage and universe, so the DataSet needs at least two
                            // tables and a row in the second.
                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + ">Total Weightage % = " + oDS.Tables[1].Rows[0][0] + "" +
                                             "               Universe = " + oDS.Tables[1].Rows[0][1] + "");
                            sbHTMLTxt.Append("</TD></tr>");

                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + "> ");
                            sbHTMLTxt.Append("</TD></tr></table>");
                        }

                        // Before the second table, a one-row spacer table separates it from the
                        // first.
                        if (loopTable == 1)
                        {
                            sbHTMLTxt.Append("<table style=" + excelTable.ToString() + ">");
                            sbHTMLTxt.Append("<tr><TD colspan=" + iColumnCount + " style=" + excelTitle.ToString() + ">" + string.Empty + "");
                            sbHTMLTxt.Append("</TD></tr></table>");
                        }

                        sbHTMLTxt.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sbHTMLTxt.Append("<tr style=" + excelHeader.ToString() + ">");

                        for (int iLoop = 0; iLoop <= oDS.Tables[loopTable].Columns.Count - 1; iLoop++)
                        {

                            oDS.Tables[loopTable].Columns[iLoop].ColumnName.ToString();

                            // With isSrno, every column name becomes a header cell; without it, a
                            // column named SL is left out.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string str = oDS.Tables[loopTable].Columns[iLoop].ColumnName.ToString();
                                    sbHTMLTxt.Append("<td> " + str.ToString() + " </td>");
                                }
                            }

                            if (!isSrno)
                            {

                                if (isColumnHeader == true && oDS.Tables[loopTable].Columns[iLoop].ColumnName != "SL")
                                {
                                    sbHTMLTxt.Append("<td> " + oDS.Tables[loopTable].Columns[iLoop].ColumnName.ToString() + " </td>");
                                }
                            }
                        }

                        sbHTMLTxt.Append("</tr>");
                    }

                    // Rows of every table are written, including the weightage/universe table;
                    // once isSkip is set, the rest of that row's cells are dropped.
                    for (int loopRow = 0; loopRow <= oDS.Tables[loopTable].Rows.Count - 1; loopRow++)
                    {
                        bool isSkip = false;
                        sbHTMLTxt.Append("<tr style = " + excelTD.ToString() + ">");

                        for (int loopColumn = 0; loopColumn <= oDS.Tables[loopTable].Columns.Count - 1; loopColumn++)
                        {
                            if (isSkip == false)
                            {
                                bool isNumeric = IsNumeric(oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString());

                                string strSubTotal = "";

                                // Sub-total detection applies only to titles containing "SALES
                                // SUMMARY" and reads the column named in Session["SalesSubTotal"];
                                // for this page's title strSubTotal stays empty.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strSalesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSalesSubTotal == null || strSalesSubTotal == "")
                                    {
                                        strSubTotal = "";
                                    }
                                    else
                                    {
                                        strSubTotal = oDS.Tables[loopTable].Rows[loopRow][strSalesSubTotal].ToString();
                                    }
                                }

                                string strTotal = oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString();

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows, where a cell reads SUBTOTAL or GRANDTOTAL,
                                        // use the total style; numbers without a decimal point
                                        // lose the two-decimal number format, and text cells
                                        // switch alignment from right to left.
                                        if (strSubTotal == "SUBTOTAL" || strTotal == "SUBTOTAL" || strTotal == "GRANDTOTAL")
                                        {
                                            if (isNumeric)
                                            {
                                                if (oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().Contains("."))
                                                {
                                                    sbHTMLTxt.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sbHTMLTxt.Append("<td style=" + excelTotal.Replace(@"mso-number-format:0\.00;", "").ToString() + ">" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                sbHTMLTxt.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                            }
                                        }
                                        else if (isNumeric)
                                        {
                                            if (oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().Contains("."))
                                            {
                                                sbHTMLTxt.Append("<td >" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sbHTMLTxt.Append("<td >" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Text containing a colon shows only what follows the
                                            // first colon, unless that colon is at index 14 or 15,
                                            // in which case the whole value is kept; "ZZZZZ:North"
                                            // has its colon at index 5 and shows "North".
                                            if (oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().IndexOf(":") != 14 && oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().IndexOf(":") != 15)
                                                {
                                                    sbHTMLTxt.Append("<td align=left>" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().Substring(oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sbHTMLTxt.Append("<td align=left>" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().ToString() + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().StartsWith("}"))
                                            {
                                                sbHTMLTxt.Append("<td align=left>" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().Substring(oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                sbHTMLTxt.Append("<td align=left>" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString().ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                                // The branches without column headers stop a row at the first
                                // value reading GRANDTOTAL or AVAILABILITY; the only call on this
                                // page passes isColumnHeader true, so they do not run here.
                                if (isSrno && !isColumnHeader && oDS.Tables[loopTable].Columns[loopColumn].ColumnName != "GRANDTOTAL")
                                {
                                    string strT = oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString();
                                    if (strT == "GRANDTOTAL" || strT == "AVAILABILITY")
                                    {
                                        isSkip = true;
                                    }
                                    else
                                    {
                                        sbHTMLTxt.Append("<td >" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[loopTable].Columns[loopColumn].ColumnName != "SL")
                                    {
                                        sbHTMLTxt.Append("<td >" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno && !isColumnHeader && oDS.Tables[loopTable].Columns[loopColumn].ColumnName != "SL" &&
                                    oDS.Tables[loopTable].Columns[loopColumn].ColumnName != "GRANDTOTAL")
                                {
                                    string strT = oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString();
                                    if (strT == "GRANDTOTAL" || strT == "AVAILABILITY")
                                    {
                                        isSkip = true;
                                    }
                                    else
                                    {
                                        sbHTMLTxt.Append("<td >" + oDS.Tables[loopTable].Rows[loopRow][loopColumn].ToString() + "</td>");
                                    }
                                }
                            }
                        }

                        sbHTMLTxt.Append("</tr>");
                    }
                }
                sbHTMLTxt.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException exSQL)
        {
            export.WriteToLog("Export_Master_Excel Function", exSQL.ToString());
        }

        // sbHTMLTxt is created before any table is read, so a caught failure returns whatever
        // markup was built up to that point.
        return (sbHTMLTxt.ToString());
    }

    /// <summary>
    /// Exports the DataSet saved by btnGo_Click, not a new query, so the file reflects the last Go
    /// even if the dropdowns have changed since; the criteria text, however, comes from the current
    /// dropdowns.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet dsData = (DataSet)Session["dsZMPScoreCards"];
        if (dsData == null)
        {
            lblErrorMsg.Visible = true;
            lblErrorMsg.Text = "Data not found";
            return;
        }
        Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";
        bool isExcelFormat = false;
        string strTxtFilePath = string.Empty;
        string strFileExtension = string.Empty;
        string strFilePath = string.Empty;
        string strTxtOfficeFile = string.Empty;
        string strCriteria = string.Empty;

        try
        {
            // Builds the criteria line from the selected dropdowns; with only salesman A and
            // period Q1 chosen under the label Salesman, it reads "Salesman : A, Period : Q1".
            if (ddlSalesman.SelectedIndex > 0)
            {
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
                strCriteria = strCriteria + ", Period : " + ddlPeriod.SelectedItem.ToString() + "";
            }

            // The name joins the session user name, fixed text and a yyyyMMMddhhmmss timestamp
            // that uses the 12-hour clock, so exports from one user within the same second share a
            // name.
            strFilePath = (string)Session["UserName"] + "_ExecutiveWODScoreCard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strTxtOfficeFile = strFilePath + ".xls";
            // Session["IsExcel"] decides whether the HTML export is re-saved through Excel and,
            // when the extension is xlsx, whether the Interop workbook path is taken.
            isExcelFormat = Convert.ToBoolean(Session["IsExcel"].ToString());

            string strFileFormat = "Executive WOD Score Card";

            // The default .xls is replaced by the FileExtension setting whenever that setting is
            // not empty.
            strFileExtension = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strTxtOfficeFile = strFilePath + "." + strFileExtension;
            }

            string filePath = Server.MapPath("~/ManualExcelsheet");

            strTxtFilePath = Path.Combine(filePath, strTxtOfficeFile);

            // Deleting first matters because the HTML path writes with File.AppendText; otherwise
            // a leftover file with the same name would gain a second copy.
            if (File.Exists(strTxtFilePath))
            {
                File.Delete(strTxtFilePath);
            }

            string strFilename = "ManualExcelsheet/" + strTxtOfficeFile;

            export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            export.WriteToLog("Info - SelsalixMiniSalesmanScoreCards.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExcelFormat);

            string strCompanyName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
            // The Interop path runs only for an xlsx extension in any letter case with IsExcel
            // true; every other combination writes HTML text.
            if (!string.IsNullOrEmpty(strFileExtension) && (strFileExtension.ToLower() == "xlsx" && isExcelFormat != false))
            {
                GenerateExcelUsingExcelObject((DataSet)Session["dsZMPScoreCards"], strTxtFilePath, strFilename, strCompanyName, strFileFormat, "", "", strCriteria, true, true, string.Empty);
            }
            else
            {
                StringWriter swem = new StringWriter();
                HtmlTextWriter htwem = new HtmlTextWriter(swem);
                // strTxtOfficeFile now holds the HTML text rather than a file name; the URL was
                // already captured in strFilename.
                strTxtOfficeFile = Export_Master_Excel(strCompanyName, strFileFormat, strCriteria, "", "", (DataSet)Session["dsZMPScoreCards"], true, true);
                StreamWriter swTxt = File.AppendText(strTxtFilePath);
                swTxt.WriteLine(strTxtOfficeFile);
                swTxt.Close();
                if (isExcelFormat)
                {
                    // SaveAsExcel rewrites the HTML file in place as a workbook under the same
                    // name and extension.
                    SaveAsExcel(strTxtFilePath);
                    export.WriteToLog("Info - SelsalixMiniSalesmanScoreCards.aspx.cs :btnExcel_Click()", "After Save as excel -" + strTxtFilePath);
                }
                // The popup opens the file by its URL relative to the page; the fixed key means at
                // most one such script registers per response.
                string popupScript = "<script language=JavaScript>window.open('" + strFilename + "','SelsalixMiniSalesmanScoreCards','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
                }
            }
        }
        catch (OdbcException exSQLImport)
        {
            export.WriteToLog("SelsalixMiniSalesmanScoreCards.aspx.cs :btnExcel_Click()", exSQLImport.ToString());
        }
    }

    /// <summary>
    /// Builds the workbook through Excel Interop: title lines in column A rows 1-6, headers at row
    /// 7, data from row 8, a save to filePath when the workbook closes in finally, and a popup
    /// script to open it.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double doubleNumber;

        DataTable dtCSV = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");
        Excel.Application excelApp = null;
        Excel.Workbook excelWorkBook = null;
        Excel.Worksheet excelWorkSheet = null;
        object miss = System.Reflection.Missing.Value;
        // Excel objects are created before the try; from the try onward, the finally block closes,
        // quits and releases them whether filling succeeds or fails.
        excelApp = new Excel.ApplicationClass();
        excelApp.DisplayAlerts = false;
        excelApp.SheetsInNewWorkbook = 1;
        excelWorkBook = excelApp.Workbooks.Add(miss);
        excelWorkSheet = (Excel.Worksheet)excelWorkBook.Worksheets[1];

        string pathExcel = filePath;
        // Removes an earlier file so the save in finally writes a new workbook at that path.
        if (System.IO.File.Exists(pathExcel))
        {
            System.IO.File.Delete(pathExcel);
        }

        string url = fileName;
        try
        {

            fetchExcelCss();
            int colIndex = 0;
            int rowIndex = 0, InitialColIndex = 0, RowIndex = 0, intRow = 1;
            string strValue = string.Empty;
            // Same weightage and universe text as the HTML export, taken from row 0 of the second
            // table.
            string strTotalWeightage = "Total Weightage % = " + ds.Tables[1].Rows[0][0] + "" +
                                             "               Universe = " + ds.Tables[1].Rows[0][1] + "";

            string[] arrMainHeader = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria, strTotalWeightage };
            string[,] dataCSVV = new string[arrMainHeader.Length + 1, 1];
            object[,] dataCSV = new object[dtCSV.Rows.Count + 1, dtCSV.Columns.Count];
            string[,] arrHeader = new string[1, dtCSV.Columns.Count];

            int iMain = 0, jHeader = 0;

            // Empty entries are skipped and the rest packed upward; with Control and WC empty, as
            // btnExport passes, and company name and criteria set, rows 1-5 hold company, title,
            // generated-on time, criteria and the weightage line.
            for (int incnt = 0; incnt < arrMainHeader.Length; incnt++)
            {
                string str = arrMainHeader[incnt];

                if (!string.IsNullOrEmpty(str))
                {
                    dataCSVV[iMain, jHeader] = str;
                    iMain++;
                }
            }

            // dataCSV has one spare row beyond the data count, which is written to the sheet as an
            // empty row.
            foreach (System.Data.DataRow dataRow in dtCSV.Rows)
            {
                colIndex = 0;
                InitialColIndex = 0;
                RowIndex++;

                foreach (System.Data.DataColumn dc in dtCSV.Columns)
                {
                    // Header names are copied while the second data row is processed, so arrHeader
                    // is filled only when the table has at least two rows.
                    if (RowIndex == 2)
                    {
                        arrHeader[0, colIndex] = dtCSV.Columns[colIndex].ColumnName;
                        colIndex++;
                    }

                    strValue = dataRow[dc].ToString();

                    // Numbers are stored as doubles so Excel treats them as numbers; values with a
                    // decimal point are rounded to three places, e.g. "12.34567" becomes 12.346
                    // and "12" becomes 12. Text loses the "ZZZZZ:" marker and surrounding
                    // whitespace.
                    if (!string.IsNullOrEmpty(strValue) && (double.TryParse(strValue, out doubleNumber)))
                    {
                        if (strValue.Contains("."))
                        {
                            dataCSV[rowIndex, InitialColIndex] = Math.Round(Convert.ToDouble(strValue, System.Globalization.CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            dataCSV[rowIndex, InitialColIndex] = Convert.ToDouble(strValue);
                        }
                    }
                    else if (strValue.Contains("ZZZZZ:"))
                    {
                        dataCSV[rowIndex, InitialColIndex] = strValue.Replace("ZZZZZ:", "").Trim();
                    }
                    else
                    {
                        dataCSV[rowIndex, InitialColIndex] = strValue.Trim();
                    }
                    InitialColIndex++;
                }
                rowIndex++;
            }

            // Only A1:A6 receives the packed title lines, so at most six reach the sheet; rows 1-6
            // are bold black and merged across the report width, and row 5 is turned blue.
            excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[6, 1])).Value2 = dataCSVV;
            excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[6, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[6, 1])).Font.Bold = true;
            excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[1, dtCSV.Columns.Count]).Merge(System.Type.Missing);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[2, 1], excelWorkSheet.Cells[2, dtCSV.Columns.Count]).Merge(System.Type.Missing);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[3, 1], excelWorkSheet.Cells[3, dtCSV.Columns.Count]).Merge(System.Type.Missing);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[4, 1], excelWorkSheet.Cells[4, dtCSV.Columns.Count]).Merge(System.Type.Missing);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[5, 1], excelWorkSheet.Cells[5, dtCSV.Columns.Count]).Merge(System.Type.Missing);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[5, 1], excelWorkSheet.Cells[5, dtCSV.Columns.Count]).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[6, 1], excelWorkSheet.Cells[6, dtCSV.Columns.Count]).Merge(System.Type.Missing);

            // Row 7 takes the column names, in bold with an orange fill.
            intRow = 7;
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[intRow, dtCSV.Columns.Count]).Value2 = arrHeader;
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[intRow, dtCSV.Columns.Count]).Font.Bold = true;
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[intRow, dtCSV.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
            intRow++;
            // The data range spans Rows.Count + 1 rows to match dataCSV; 10 data rows fill rows
            // 8-17, and row 18 gets the empty spare row.
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[dtCSV.Rows.Count + intRow, dtCSV.Columns.Count]).Value2 = dataCSV;
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[dtCSV.Rows.Count + intRow, dtCSV.Columns.Count]).EntireColumn.AutoFit();
            // Row Rows.Count + 7, the last data row (17 in that example), is shaded orange, and
            // black borders cover rows 8 through 17 only.
            excelWorkSheet.get_Range(excelWorkSheet.Cells[dtCSV.Rows.Count + (intRow - 1), 1], excelWorkSheet.Cells[dtCSV.Rows.Count + (intRow - 1), dtCSV.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
            excelWorkSheet.get_Range(excelWorkSheet.Cells[intRow, 1], excelWorkSheet.Cells[dtCSV.Rows.Count + (intRow - 1), dtCSV.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

            export.WriteToLog("After Excel Creation", DateTime.Now.ToString());
            string popupScript = "<script language=JavaScript>window.open('" + url + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }
            export.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ExForm)
        {
            export.WriteToLog("Excel downloaded failed", ExForm.ToString());
        }
        finally
        {
            // Close(true, pathExcel) saves the workbook to the path; because this runs after a
            // failure too, a partly filled workbook can still be written. Quit and the COM
            // releases follow so the Excel process can exit.
            excelWorkBook.Close(true, pathExcel, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.DisplayAlerts = true;
            excelApp.Quit();

            releaseObject(excelApp);
            releaseObject(excelWorkBook);
            releaseObject(excelWorkSheet);
        }
    }

    /// <summary>
    /// Calls ReleaseComObject on the wrapper and swallows any error, then forces GC.Collect in
    /// either case; setting exbook to null clears only the local parameter, not the caller's
    /// reference.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
        }
        finally
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Opens the HTML text file in Excel and saves it back over the same path in xlWorkbookNormal
    /// format, so the content becomes a real workbook while the name stays the same; alerts are off
    /// during SaveAs so the overwrite does not prompt.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook excelWorkBook = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            excelApp.DisplayAlerts = false;
            export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            excelWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;
            excelWorkBook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelWorkBook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            excelApp = null;
        }
        catch (Exception ex)
        {
            // Failures are logged twice, first the stack trace and then the message, each prefixed
            // with the file path.
            export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }

    /// <summary>
    /// Empty handler; a click only posts back and runs Page_Load.
    /// </summary>
    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Empty handler; a click only posts back and runs Page_Load.
    /// </summary>
    protected void btnExportTxt_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Empty handler; a click only posts back and runs Page_Load.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
    }

    #endregion



}
