/*
 * Serves a report page that compares a chosen salesman's targets with achievements over a
 * financial year and period, and exports the result as a spreadsheet file. On first load Page_Load
 * fills the area, salesman, customer-class, year and period lists from the database and keeps
 * level names and the first fiscal month in ViewState; the selection handlers then narrow the
 * dependent lists. btnGo_Click turns the year and period into a date range, runs a stored
 * procedure, renders its two result tables as HTML and keeps the DataSet in Session.
 * btnExport_Click reads that Session DataSet back, so Go must run first, and writes it either as
 * HTML markup saved with an .xls name or, on one path, through Excel interop. Fields such as
 * stateLevelName are reused by several fill methods, so the order of those calls decides which
 * label ends up in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Data;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Drawing;

public partial class SelsalixMiniSalesmanTargetVsAchievementReport : System.Web.UI.Page
{
    #region Declaration

    /// <summary>
    /// Helper objects used for queries (genClass) and for logging (export); most catch blocks on
    /// this page log through export.WriteToLog instead of rethrowing.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();

    /// <summary>
    /// Shared buffer for SQL text; each fill method overwrites it, so it holds only the last query
    /// built.
    /// </summary>
    String strQuery = String.Empty;
    string strLoginId = string.Empty;
    string strCriteria = String.Empty;
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    string strHdnMarketShareReportId = String.Empty;
    string strWhereClause = String.Empty;
    string strControlName = string.Empty;
    /// <summary>
    /// stateLevelName is reused as scratch: it holds the state level name in Page_Load, the city
    /// level name in FillCityControl and the salesman label in FillSalesManControl, so each value
    /// must be copied into ViewState before the next fill call overwrites it.
    /// </summary>
    string stateLevelName = String.Empty;
    string strStateName = string.Empty;
    string connectionString = string.Empty;

    string UserId = string.Empty;
    //Export For Excel
    bool IsHeader;

    /// <summary>
    /// Quoted inline style strings for the HTML export, filled by fetchExcelCss from Session just
    /// before markup is built.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    /// <summary>
    /// First month of the financial year, read from settings on the first load; page fields do not
    /// survive postbacks, so it is also kept in ViewState["FirstMonth"] and btnGo_Click reads it
    /// from there.
    /// </summary>
    int FirstMonth;
    DateTime currentDateTime;
    #endregion

    /// <summary>
    /// Opened only on the first request, to read FIRSTMONTH; the other queries go through genClass
    /// with the connection string.
    /// </summary>
    OdbcConnection conn;

    #region Page_Events

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The client script disables the button to stop double clicks; a disabled button is
            // not posted with the form, so the explicit postback reference is what still raises
            // the server click event.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());

            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());
                        
            currentDateTime = DateTime.Today;
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            // Session values are read on every request; LoginId later feeds prGetUserChildrenOnly
            // when the salesman list is filled.
            UserId = (string)Session["UserId"];
            strLoginId = (string)Session["LoginId"];

            // Clears any message from the previous postback before handlers run, so an error shows
            // only for the current action.
            lblErrorMsg.Text = string.Empty;
            lblErrorMsg.Visible = false;
            // Lists are filled only on the first request; on postbacks ViewState restores them and
            // the change handlers refill the dependent ones.
            if (!this.Page.IsPostBack)
            {
                conn.Open();
                OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                // int.Parse throws if the setting is missing or not a whole number; the exception
                // ends the first-load setup and is logged by the catch below, leaving the later
                // lists unfilled.
                FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
                ViewState["FirstMonth"] = FirstMonth;
                conn.Close();
                // The level name at sequence 2 doubles as a column prefix in AreaLevelMaster: a
                // level named X is read as columns XID (value) and X (text).
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2";
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;
                DataSet ds = genClass.FillCombo(connectionString, "State", strQuery);
                ddlState.DataSource = ds;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";

                ddlState.DataBind();
                // The raw level name is stored before stateLevelName is replaced by its display
                // label; FillCityControl and the state change handler need the raw form to build
                // the XID column filter.
                ViewState["ControlNameState"] = stateLevelName;
                stateLevelName = genClass.getLabelName(stateLevelName);
                // Drops the final character of the display label, e.g. a label "Regions" becomes
                // "Region", which then reads "Select Region".
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                ViewState["ZoneName"] = stateLevelName;
                ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName));

                // Unfiltered initial fills; FillCityControl overwrites stateLevelName, which is
                // why ZoneName was saved just above.
                FillCityControl("");
                FillSalesManControl("","");
                FillCustomerClass("");                
                
                //------to show fYear 2 year back from Current year-----

                DataTable dtGrp = new DataTable();
                DataColumn indCol = new DataColumn("Year", typeof(int));
                dtGrp.Columns.Add(indCol);
                indCol = new DataColumn("FYear", typeof(String));
                dtGrp.Columns.Add(indCol);
                dtGrp.AcceptChanges();
                DataRow drGrp = dtGrp.NewRow(); 
                
                // Offers two financial years ending with the one containing today. With Y as the
                // current year and FirstMonth 4, a current month of 3 is still in the year that
                // started in Y-1, so the rows are Y-2-Y-1 and Y-1-Y; a month of 4 or later gives
                // Y-1-Y and Y-Y+1. The Year value is the starting year and the FYear text is what
                // btnGo_Click matches against PDate.FYear.
                if(currentDateTime.Month < FirstMonth)
                {
                    drGrp[0] = currentDateTime.Year - 2;
                    drGrp[1] = (currentDateTime.Year-2).ToString() + "-" + (currentDateTime.Year-1).ToString();
                    dtGrp.Rows.Add(drGrp);
                    drGrp = dtGrp.NewRow();                    
                    drGrp[0] = currentDateTime.Year - 1;
                    drGrp[1] = (currentDateTime.Year - 1).ToString() + "-" + (currentDateTime.Year).ToString();
                    dtGrp.Rows.Add(drGrp);
                }
                else
                {
                    drGrp[0] = currentDateTime.Year - 1;
                    drGrp[1] = (currentDateTime.Year - 1).ToString() + "-" + (currentDateTime.Year).ToString();
                    dtGrp.Rows.Add(drGrp);
                    drGrp = dtGrp.NewRow();  
                    drGrp[0] = currentDateTime.Year;
                    drGrp[1] = (currentDateTime.Year).ToString() + "-" + (currentDateTime.Year+1).ToString();
                    dtGrp.Rows.Add(drGrp);
                }
                dtGrp.AcceptChanges();
                DataSet dsGrp = new DataSet();
                dsGrp.Tables.Add(dtGrp);
                dsGrp.AcceptChanges();               
                ddlFyear.DataSource = dsGrp;
                ddlFyear.DataTextField = "FYear";
                ddlFyear.DataValueField = "Year";
                ddlFyear.DataBind();
                ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                // Index 0 is the "Select FYear" prompt, so index 2 is the second row, the
                // financial year containing today.
                ddlFyear.SelectedIndex = 2;

                // Month numbers come from PDate; the rows added below extend the same table with
                // codes 13 to 19 that btnGo_Click maps to quarters, semesters and year to date.
                strQuery = "select distinct Month,MonthName,MonthNameOrder from PDate order by Month";
                DataSet dsMD = genClass.FillCombo(connectionString, "Periods", strQuery);

                // Only Month and MonthName are set on the added rows; their text (Q1, Sem1 and so
                // on) is matched against PDate's Quarter and Semister columns, so it must equal
                // the values stored there.
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 13;
                drGrp[1] = "Q1";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 14;
                drGrp[1] = "Q2";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 15;
                drGrp[1] = "Q3";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 16;
                drGrp[1] = "Q4";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 17;
                drGrp[1] = "Sem1";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 18;
                drGrp[1] = "Sem2";
                dsMD.Tables[0].Rows.Add(drGrp);
                drGrp = dsMD.Tables[0].NewRow();
                drGrp[0] = 19;
                drGrp[1] = "YTD";
                dsMD.Tables[0].Rows.Add(drGrp);
                dsMD.Tables[0].AcceptChanges();
                                  
                ddlPeriod.DataSource = dsMD;
                ddlPeriod.DataTextField = "MonthName";
                ddlPeriod.DataValueField = "Month";
                ddlPeriod.DataBind();
                ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                // With the prompt at index 0 and PDate supplying months 1 to 12 in order, index n
                // is month n, so this preselects the current calendar month.
                ddlPeriod.SelectedIndex = currentDateTime.Month;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, Page_Load() event", ex.Message);
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a '...' literal in the built SQL; it's
    /// becomes it''s. Null is returned unchanged and concatenates as nothing.
    /// </summary>
    private string EscapeSql(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Fills the customer class list: every class in pcustomer when no user is given, otherwise
    /// only the classes of the customers fnGetCustomersOnly returns for that salesman, ordered by
    /// name.
    /// </summary>
    private void FillCustomerClass(string strUserId)
    {
        strQuery = string.Empty;
        try
        {
            String CLevelName = genClass.getLabelName("CUSTOMERCLASS");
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
            // The prompt uses the class label minus its last two characters and an empty value,
            // which btnGo_Click treats as no filter; a label shorter than two characters throws
            // here after binding, so the list stays without the prompt.
            ddlCustomerClass.Items.Insert(0, new ListItem("All " + CLevelName.Substring(0, CLevelName.Length - 2), ""));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", ex.Message);
        }
    }

    /// <summary>
    /// Fills the salesman list from one SQL batch: a temp table is created, loaded with the users
    /// prGetUserChildrenOnly returns for the login, joined to usermaster rows of type '2', and
    /// dropped again. columnName is a raw area level name and value an ID of that level; with a
    /// value, salesmen are kept only if CUSTOMERDIVISIONSALESMAN links them to a customer whose
    /// area lies under that level ID.
    /// </summary>
    private void FillSalesManControl(string columnName,string value)
    {
        strQuery = string.Empty;
        try
        {
            // Dropping before creating lets the batch run even if #ZMPSalesman already exists in
            // the session.
            strQuery = "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman\r\n                          \r\n                            CREATE TABLE #ZMPSalesman\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
            strQuery = strQuery + " Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + EscapeSql(strLoginId) + "' "; 

            if (string.IsNullOrEmpty(value))
            {
                strQuery = strQuery + "select NAME,ID from usermaster,#ZMPSalesman where type='2'  ";
                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode  order by Name "; 
            }
            else
            {
                strQuery = strQuery + "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' ";
                strQuery = strQuery + " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                // columnName + "ID" forms the filter column, e.g. a level named X filters on
                // AreaLevelMaster.XID.
                strQuery = strQuery + " and AreaLevelMaster." + columnName + "ID = '" + EscapeSql(value) + "' and usermaster.id = CDS.UserId ";
                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode ";
            }

            // The trailing drop removes the temp table within the same batch, after the select has
            // produced the rows FillCombo reads.
            strQuery = strQuery + "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman "; 

            DataSet ds = genClass.FillCombo(connectionString, "Salesman", strQuery);
            ddlSalesman.DataSource = ds;
            ddlSalesman.DataTextField = "NAME";
            ddlSalesman.DataValueField = "ID";

            ddlSalesman.DataBind();
            // stateLevelName now holds the salesman label; ViewState["SALESMAN"] keeps it for the
            // btnGo_Click validation message and the export criteria.
            stateLevelName = genClass.getLabelName("SALESMAN");
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            ViewState["SALESMAN"] = stateLevelName; 
            ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", ex.Message);
        }
    }

    /// <summary>
    /// Fills the city list from the level at sequence 4, optionally limited to one ID of the state
    /// level; an empty stateId lists all cities.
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
                // The state filter column comes from the raw state level name saved in Page_Load,
                // since only the ID value arrives as a parameter.
                strStateName = (string)ViewState["ControlNameState"];
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and " + " " + strStateName + "ID = '" + EscapeSql(stateId) + "' order by " + stateLevelName;
            }
            DataSet ds = genClass.FillCombo(connectionString, "City", strQuery);
            ddlCity.DataSource = ds;
            ddlCity.DataTextField = "NAME";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();
            // The raw city level name is kept for ddlCity_SelectedIndexChanged, the display label
            // for the export criteria.
            ViewState["ControlNameCity"] = stateLevelName;

            stateLevelName = genClass.getLabelName(stateLevelName);
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            ViewState["City"] = stateLevelName;
            ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", ex.Message);
        }
    }

    /// <summary>
    /// Narrows salesmen to those serving the chosen city; choosing the prompt (index 0) leaves the
    /// list as it was.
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
    /// Refreshes cities under the chosen state, then rebuilds salesmen filtered by the state level
    /// column rather than any city; the prompt at index 0 changes nothing.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
                if (ddlState.SelectedIndex > 0)
                {
                    FillCityControl(ddlState.SelectedValue.ToString());
                    strStateName = (string)ViewState["ControlNameState"];
                    FillSalesManControl(strStateName,ddlState.SelectedValue.ToString());
                }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlState_SelectedIndexChanged() Event", ex.Message);
        }
    }

    /// <summary>
    /// Limits customer classes to those of the chosen salesman's customers; going back to the
    /// prompt keeps the current list.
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
    /// Validates the selections, turns the financial year and period into a from/to date range
    /// through PDate, runs prTargetVsAchivementSelsalixMiniSalesmanWise and renders its two result
    /// tables. Salesman, year and period are required; state, city and customer class are passed as
    /// empty strings when not chosen.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string state= string.Empty;
        string city = string.Empty;
        string customerclass = string.Empty;
        string fromDate = string.Empty;
        string toDate = string.Empty; 
        string period = string.Empty;
        string strDate = string.Empty;
        string salesman = string.Empty;

        DataSet ds = new DataSet(); 
        // Local copy read from ViewState, because the FirstMonth field is only set on the first
        // request.
        int FirstMonth = Convert.ToInt32(ViewState["FirstMonth"]);
               
        try
        {
            lblItemCategoryReport.Text = "";
            lblReport.Text = "";

            // Checks run in this order and stop at the first failure, so only one message is shown
            // at a time.
            if (ddlSalesman.SelectedIndex <= 0)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Select " + ViewState["SALESMAN"].ToString();
                return;
            }
            salesman = ddlSalesman.SelectedValue.ToString();

            if (ddlState.SelectedIndex > 0)
            {
                state = ddlState.SelectedValue.ToString();
            }
            if (ddlCity.SelectedIndex > 0)
            {
                city = ddlCity.SelectedValue.ToString(); 
            }

            if (ddlCustomerClass.SelectedIndex > 0)
            {
                customerclass = ddlCustomerClass.SelectedValue.ToString();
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

            // Period codes: 1 to 12 are months and match PDate.month by number; 13 to 16 match the
            // Quarter column by item text (Q1 to Q4); 17 and 18 match Semister by text (Sem1,
            // Sem2); 19 is year to date. The year is matched by the displayed FYear text in each
            // branch, not by the numeric value.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
            {
                strDate = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and month = '" + EscapeSql(ddlPeriod.SelectedValue.ToString()) + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
            {
                strDate = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and Quarter = '" + EscapeSql(ddlPeriod.SelectedItem.ToString()) + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
            {
                strDate = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and Semister = '" + EscapeSql(ddlPeriod.SelectedItem.ToString()) + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
            {
                // Year to date only needs its start, so the query takes the first month of the
                // financial year; its Min(Date) becomes fromDate below.
                strDate = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSql(ddlFyear.SelectedItem.ToString()) + "' and month = '" + FirstMonth + "'  ";
            }

            DataSet dsD = new DataSet();
            dsD = genClass.ExecuteSQL(connectionString, strDate);

            // For code 19 the end date is today rather than a Max(Date) from PDate. E.g. with
            // FirstMonth 4, fromDate is the first PDate date in month 4 of the chosen year and
            // toDate is the current date.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
            {
                // A range with no PDate rows gives DBNull here and Convert.ToDateTime throws; the
                // catch logs it and no report is shown.
                DateTime dFrom = Convert.ToDateTime(dsD.Tables[0].Rows[0][0]);
                // yyyy-MM-dd is passed as a string literal to the procedure, which keeps the date
                // text independent of the server culture.
                fromDate = dFrom.ToString("yyyy-MM-dd");
                DateTime dTo = Convert.ToDateTime(dsD.Tables[0].Rows[0][1]);
                toDate = dTo.ToString("yyyy-MM-dd");
            }
            else
            {
                DateTime dFrom = Convert.ToDateTime(dsD.Tables[0].Rows[0][0]);
                fromDate = dFrom.ToString("yyyy-MM-dd");
                DateTime dTo = System.DateTime.Now; 
                toDate = dTo.ToString("yyyy-MM-dd");
            }

            // Argument order is salesman, state, city, customer class, from date, to date.
            strDate = "Exec prTargetVsAchivementSelsalixMiniSalesmanWise '" + EscapeSql(salesman) + "','" + EscapeSql(state) + "','" + EscapeSql(city) + "','" + EscapeSql(customerclass) + "','" + fromDate + "','" + toDate + "' ";
            ds = genClass.FillCombo(connectionString, "", strDate);
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnGo_Click() Exicuting SP : ", strDate);
            // The DataSet is kept in Session even when empty, since btnExport_Click exports from
            // here instead of rerunning the query.
            Session["dsZMPTrVsAch"] = ds;
            // The procedure is expected to return at least two tables: the first is shown in
            // lblItemCategoryReport and the second in lblReport, and only the second decides
            // whether data was found.
            if (ds.Tables[1].Rows.Count > 0)
            {
                string strRep;
                strRep = ConvertDataTableToHTMLReport(ds.Tables[0]);
                lblItemCategoryReport.Text = strRep;
                strRep = string.Empty;
                strRep = ConvertDataTableToHTMLReport(ds.Tables[1]);
                lblReport.Text = strRep;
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
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, btnGo_Click() Event", ex.Message);
        }
    }

    /// <summary>
    /// Renders a DataTable as a plain HTML table, header row first; each header and cell is
    /// HTML-encoded before it is appended.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();
        string strColumn = string.Empty;
        string strValue = string.Empty;
                
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sb.Append("<tr class=\"TableHeader\">");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strColumn = dt.Columns[j].ColumnName;
            // Removes a brace tag from a column name. With the tag at the start, "{01}Target"
            // gives Remove(0, 4), leaving "Target".
            if (strColumn.Contains("{") && strColumn.Contains("}"))
            {
                strColumn = strColumn.Remove(strColumn.IndexOf('{'), strColumn.IndexOf('}') + 1);
            }
            sb.Append("<td>" + HttpUtility.HtmlEncode(strColumn) + "</td>");
        }
        sb.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr  class=\"TableCell\">");

            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strValue = dt.Rows[i][j].ToString();
                // The "ZZZZZ:" marker is stripped from any cell that contains it before encoding.
                if (strValue.Contains("ZZZZZ:"))
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(strValue.Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(strValue) + "</td>");
                }
            }
            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();        
    }

    /// <summary>
    /// Resets the filters to their first-load state: the dependent lists are refilled unfiltered,
    /// the report labels are cleared and year and period go back to the same defaults Page_Load
    /// picks. The Session DataSet is left in place, so Export still writes the last result.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        FillCityControl("");
        FillSalesManControl("","");
        FillCustomerClass("");        
        lblErrorMsg.Text = "";
        lblErrorMsg.Visible = false;
        lblReport.Text = "";
        lblItemCategoryReport.Text = "";
        ddlState.SelectedIndex = 0;
        ddlCity.SelectedIndex = 0;
        ddlSalesman.SelectedIndex = 0;
        ddlFyear.SelectedIndex = 2;
        currentDateTime = DateTime.Today;
        ddlPeriod.SelectedIndex = currentDateTime.Month;
    }

    /// <summary>
    /// Builds an HTML table like ConvertDataTableToHTMLReport but with inline header styles and a
    /// leading row taken from Session["VisitFrequencyReportCriteria"]; that Session text is
    /// inserted as-is inside a tr, so it must already be markup, while headers and cells are
    /// encoded.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder sb = new StringBuilder();
        int count = 0;
        string data = string.Empty;
        string strColumn = string.Empty;
        string titleToAppend = string.Empty;
        int offSet = 0;
        if (Session["VisitFrequencyReportCriteria"] != null)
        {
            titleToAppend = (string)Session["VisitFrequencyReportCriteria"];
        }

        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sb.Append("<tr>" + titleToAppend + "</tr>");
        sb.Append("<tr>");

        for (int j = offSet; j < dt.Columns.Count; j++)
        {
            strColumn = dt.Columns[j].ColumnName;
            if (strColumn.Contains("{") && strColumn.Contains("}"))
            {
                strColumn = strColumn.Remove(strColumn.IndexOf('{'), strColumn.IndexOf('}') + 1);
            }
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strColumn) + "</td>");
        }

        sb.Append("</tr>");
        DateTime outVar;



        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                data = dt.Rows[i][j].ToString();
                // Values that parse as dates get a trailing space after the encoded text; other
                // values are encoded unchanged.
                if (DateTime.TryParse(data.Trim(), out outVar))
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(data) + " </td>");
                }
                else
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                }
            }

            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();
    }

    #endregion
    #region Export File

    /// <summary>
    /// Wraps each Session style string in double quotes so it can follow style= directly as an
    /// attribute value; a missing entry gives an empty quoted string.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// True when the text parses as an int, or failing that as a double under the current culture;
    /// e.g. "12" and "12.5" are numeric, "12a" is not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isnum;
        int Arr;
        isnum = int.TryParse(NDays, out Arr);
        if (isnum == false)
        {
            double d;
            isnum = double.TryParse(NDays, out d);
        }
        return isnum;
    }

    /// <summary>
    /// Writes the DataSet as HTML markup for a spreadsheet: a title block, then for each table a
    /// bordered table with a header row and one row per DataRow. The isSrno and isColumnHeader pair
    /// selects which cell branch below runs, deciding whether an SL column is kept and whether
    /// total styling applies. Only OdbcException is caught, and a DataSet with no tables gives an
    /// empty string.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;
        // Session ErrorLocation and ErrorPosition track progress through the export and are
        // updated at each stage.
        Session["ErrorLocation"] = "Export Class, Export To Text Function";
        Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {

            System.IO.StringWriter tw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
            sb = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {

                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The company row spans as many columns as the first table has.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);

                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int Col = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader)
                    {
                        // Title rows are written once, before the first table; the second table
                        // gets an empty spacer table in front of it.
                        if (k == 0)
                        {
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelMainHeader.ToString() + ">" + Control);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelTitle.ToString() + ">" + WC);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelTitle.ToString() + ">" + Criteria);
                            sb.Append("</TD></tr></table>");
                        }

                        if (k == 1)
                        {
                            sb.Append("<table style=" + excelTable.ToString() + ">");
                            sb.Append("<tr><TD colspan=" + Col + " style=" + excelTitle.ToString() + ">" + String.Empty);
                            sb.Append("</TD></tr></table>");
                        }
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        // With isSrno every column name is written; without it a column named SL
                        // is left out, and the same rule is applied to cells below so headers and
                        // data stay aligned.
                        for (int o = 0; o <= oDS.Tables[k].Columns.Count - 1; o++)
                        {
                            string s = oDS.Tables[k].Columns[o].ColumnName.ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    String strName = oDS.Tables[k].Columns[o].ColumnName.ToString();
                                    sb.Append("<td> " + strName.ToString() + " </td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[o].ColumnName != "SL")
                                    {
                                        sb.Append("<td> " + oDS.Tables[k].Columns[o].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                    for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                    {
                        // Once set, BRErrorCheck stops the rest of this row's cells from being
                        // written; it is reset for each row.
                        bool BRErrorCheck = false;

                        sb.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            if (BRErrorCheck == false)
                            {
                                bool IsInteger = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                                string TestStr = "";
                                // For a title containing "SALES SUMMARY", Session["SalesSubTotal"]
                                // names a column whose value marks subtotal rows.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string subtotal;
                                    subtotal = (string)Session["SalesSubTotal"];
                                    if (subtotal == null || subtotal == "")
                                    {
                                        TestStr = "";
                                    }
                                    else
                                    {
                                        TestStr = (oDS.Tables[k].Rows[i][subtotal]).ToString();
                                    }
                                }
                                String columnvalue = (oDS.Tables[k].Rows[i][j]).ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows use excelTotal. Numeric cells without a
                                        // decimal point have the mso-number-format:0\.00; rule
                                        // removed so whole numbers are not shown with two
                                        // decimals; text cells have right replaced by left in the
                                        // style so labels are left aligned.
                                        if (TestStr == "SUBTOTAL" || columnvalue == "SUBTOTAL" || columnvalue == "GRANDTOTAL")
                                        {
                                            if (IsInteger)
                                            {
                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j] + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[i][j] + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[i][j] + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            if (IsInteger)
                                            {
                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td >" + oDS.Tables[k].Rows[i][j] + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[k].Rows[i][j] + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // A text cell with a colon has everything up to and
                                                // including the first colon dropped, e.g. "A:North"
                                                // shows "North"; when the first colon sits at index
                                                // 14 or 15 the full value is kept. A value starting
                                                // with "}" loses the part up to the first brace.
                                                if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 15)
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                    }
                                                }
                                                else if (oDS.Tables[k].Rows[i][j].ToString().StartsWith("}"))
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                // Without headers, the GRANDTOTAL column is skipped and a cell
                                // reading GRANDTOTAL or AVAILABILITY ends the row.
                                if (isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        String strValue = (oDS.Tables[k].Rows[i][j]).ToString();
                                        if (strValue == "GRANDTOTAL" || strValue == "AVAILABILITY")
                                        {
                                            BRErrorCheck = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[k].Rows[i][j] + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                        {
                                            sb.Append("<td >" + oDS.Tables[k].Rows[i][j] + "</td>");
                                        }
                                    }
                                }
                                // Same rule as above, with the SL column also skipped.
                                if (!isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                        {
                                            String strValue = (oDS.Tables[k].Rows[i][j]).ToString();
                                            if (strValue == "GRANDTOTAL" || strValue == "AVAILABILITY")
                                            {
                                                BRErrorCheck = true;
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[k].Rows[i][j] + "</td>");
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
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException Ex)
        {
            export.WriteToLog("Export_Master_Excel Function", Ex.ToString());
        }
        return sb.ToString();
    }



    /// <summary>
    /// Exports the DataSet btnGo_Click stored in Session, so Go must have run in this session
    /// first. Builds a criteria line from the current selections, names the file after the user and
    /// the current time, and writes it under ~/ManualExcelsheet before opening it in a new browser
    /// window.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet ds= (DataSet)Session["dsZMPTrVsAch"];

        Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";

        bool isExcel = false;
        string strPath; string strFilePath;
        string Html = String.Empty;
        string strTxtOutputFilePath; string strTxtOutputFileLink;
        string strTxtFilename; string strFileExtension;
        string strCompanyName = String.Empty; 
        string ReportTitle = String.Empty;
        string strCriteria = string.Empty;

        try
        {

            if (ds == null)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                return;
            }

            // Criteria reflect the lists as they are now, which may differ from the selections
            // used when the data was fetched.
            if (ddlSalesman.SelectedIndex > 0)
            {
                strCriteria = strCriteria + " " + ViewState["SALESMAN"].ToString() + " : " + ddlSalesman.SelectedItem.ToString();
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

            // The timestamp uses yyyyMMMddhhmmss: year, abbreviated month name, day, then a
            // 12-hour hour, minutes and seconds.
            strTxtFilename = (String)(Session["UserName"]) + "_SalesmanMarketTargetVSAchievement_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strTxtOutputFileLink = strTxtFilename + ".xls";
            // Throws if IsExcel is not in Session; only OdbcException is caught below, so that
            // error reaches the page.
            isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            ReportTitle = "Salesman Market Target V/S Achievement";


            strFileExtension = ".xls";
            strPath = Server.MapPath("~/ManualExcelsheet");
            strTxtOutputFilePath = Path.Combine(strPath, strTxtOutputFileLink);

            // The HTML path appends to the file, so an existing file of the same name is deleted
            // first to keep old content out.
            if (System.IO.File.Exists(strTxtOutputFilePath))
            {
                System.IO.File.Delete(strTxtOutputFilePath);
            }
            strFilePath = "ManualExcelsheet/" + strTxtOutputFileLink;

            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            export.WriteToLog("Info - SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExcel);
            strCompanyName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");

            // Interop output is used only when the extension equals "xlsx" and IsExcel is true;
            // otherwise the HTML markup path below runs.
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && isExcel != false)
            {
                GenerateExcelUsingExcelObject((DataSet)Session["dsZMPTrVsAch"], strTxtOutputFilePath, strFilePath, strCompanyName, ReportTitle, "", "", strCriteria, true, true, string.Empty);

            }
            else
            {

                System.IO.StringWriter tw = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
                // strCriteria is passed in the Control slot, so it appears in a main-header-styled
                // row, while the WC and Criteria rows are empty.
                Html = Export_Master_Excel(strCompanyName, ReportTitle, strCriteria, "", "", (DataSet)Session["dsZMPTrVsAch"], true, true);
                System.IO.StreamWriter sw = System.IO.File.AppendText(strTxtOutputFilePath);
                sw.WriteLine(Html);
                sw.Close();
                // When IsExcel is set, the HTML file is reopened in Excel and resaved at the same
                // path in the binary workbook format.
                if (isExcel)
                {
                    SaveAsExcel(strTxtOutputFilePath);
                    export.WriteToLog("Info - SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExcel_Click()", "After Save as excel -" + strTxtOutputFilePath);
                }
                String strScriptClose = "<" + "script language=JavaScript" + ">" + "window.open('" + strFilePath + "','SalesmanMarketTargetVSAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "<" + "/" + "script" + ">";

                // The key "clientScript" is registered once per response, so only one popup script
                // is emitted.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScriptClose);
                }
            }
        }
        catch (OdbcException ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Writes the first table of the DataSet into a new Excel worksheet: header strings into column
    /// A, column names into row 4 and values from row 5, then saves to filePath while closing in
    /// the finally block. Numeric text is written as numbers so the sheet can calculate with it.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double doubleValue;

        System.Data.DataTable dt = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");
        // Start Excel and get Application object.
        Excel.Application oXL = null;
        Excel.Workbook oWB = null;
        Excel.Worksheet oSheet = null;
        Object oMissing = System.Reflection.Missing.Value;
        // Excel starts before the try, so a failure to start it or to delete the old file happens
        // outside the finally block and its cleanup.
        oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        oWB = (Excel.Workbook)(oXL.Workbooks.Add(oMissing));
        oSheet = (Excel.Worksheet)oWB.Worksheets[1];
        string pathToDelete = filePath;
        if (System.IO.File.Exists(pathToDelete))
        {
            System.IO.File.Delete(pathToDelete);
        }

        string pathToSave = fileName;
        try
        {
            try
            {
                fetchExcelCss();
                int iRow = 0;
                int iCell;
                int iSlNoRow = 0;
                int iData = 0;
                string strCellData = "";
                string[] strHeader = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };


                // Each header string fills one row of rData's single column, in the order of
                // strHeader.
                string[,] rData = new string[strHeader.Length + 1, 1];
                // O has one row more than the table, matching the data range below, which runs
                // from row 5 to Rows.Count + 5.
                object[,] O = new object[dt.Rows.Count + 1, dt.Columns.Count];
                string[,] header = new string[1, dt.Columns.Count];


                // prepare Header Array 
                int iiRow = 0;
                int iiCell = 0;

                for (int j = 0; j < strHeader.Length; j++)
                {
                    string s = strHeader[j];
                    rData[iiRow, iiCell] = s;
                    iiRow++;
                }

                foreach (System.Data.DataRow oRow in dt.Rows)
                {
                    iCell = 0;
                    iSlNoRow = 0;
                    iData++;
                    foreach (System.Data.DataColumn dc in dt.Columns)
                    {
                        // Column names are copied into header while the second data row is
                        // processed, so a table with fewer than two rows leaves header empty.
                        if (iData == 2)
                        {
                            header[0, iCell] = dt.Columns[iCell].ColumnName;
                            iCell++;
                        }

                        strCellData = oRow[dc].ToString();

                        // Numeric text becomes a double: with a decimal point it is rounded to
                        // three places (e.g. "12.34567" gives 12.346), otherwise converted
                        // directly; everything else is written as trimmed text.
                        if (!string.IsNullOrEmpty(strCellData) && double.TryParse(strCellData, out doubleValue))
                        {
                            if (strCellData.Contains("."))
                            {
                                O[iRow, iSlNoRow] = Math.Round(Convert.ToDouble(strCellData, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                O[iRow, iSlNoRow] = Convert.ToDouble(strCellData);
                            }
                        }

                        else
                        {
                            O[iRow, iSlNoRow] = strCellData.Trim();
                        }

                        iSlNoRow++;

                    }
                    iRow++;
                }
                // Company name and title (rows 1 and 2) are bold; all six header rows are black.
                oSheet.Range["A1"].Resize[6, 1].Value2 = rData;
                oSheet.Range["A1"].Resize[6, 1].Font.Color = ColorTranslator.ToOle(Color.Black);
                oSheet.Range["A1"].Resize[2, 1].Font.Bold = true;

                oSheet.Range[oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]].Value2 = header;
                oSheet.Range[oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]].Font.Bold = true;
                oSheet.Range[oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]].Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
                // Example: 10 data rows fill rows 5 to 15, eleven rows for O's eleven, the last of
                // them empty.
                oSheet.Range[oSheet.Cells[5, 1], oSheet.Cells[(dt.Rows.Count + 5), dt.Columns.Count]].Value2 = O;
                String strScriptClose = "<" + "script language=JavaScript" + ">" + "window.open('" + pathToSave + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "<" + "/" + "script" + ">";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScriptClose);
                }

                export.WriteToLog("", "Excel downloaded successfully");


            }
            catch (Exception ex)
            {
                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
        }
        finally
        {

            // Closing with SaveChanges true writes the workbook to filePath; quitting and
            // releasing the COM objects ends the Excel instance this method started.
            oWB.Close(true, pathToDelete, Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            releaseObject(oXL);
            releaseObject(oWB);
            releaseObject(oSheet);

        }
    }

    /// <summary>
    /// Releases a COM reference and forces a garbage collection; release errors are ignored so
    /// cleanup of the other objects continues.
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
    /// Opens the file at strFilePath in Excel and saves it back to the same path as
    /// xlWorkbookNormal, turning the HTML markup written by btnExport_Click into a native workbook.
    /// DisplayAlerts is off during the save so the overwrite prompt does not block the server
    /// process; failures are logged with the path, stack trace and message.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application oXL = new Excel.ApplicationClass();
            oXL.SheetsInNewWorkbook = 1;

            Excel.Workbook oWB = null;
            oWB = (Excel.Workbook)(oXL.Workbooks.Open(strFilePath));
            oXL.DisplayAlerts = false;
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            oWB.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
            Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", " After Excel Saving");
            oXL.DisplayAlerts = true;
            oWB.Close(true, strFilePath, Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(oWB);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(oXL);
            oXL = null;
        }
        catch (Exception ex)
        {
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }

    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
    }
    protected void btnExportTxt_Click(object sender, EventArgs e)
    {
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
    }
    #endregion
}
