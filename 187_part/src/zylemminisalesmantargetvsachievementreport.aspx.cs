/*
 * Builds a salesman target-versus-achievement report page. On the first load it reads the
 * financial year's first month and fills state, city, salesman and customer-class lists, plus a
 * financial-year list and a period list of months, quarters, semesters and YTD. Choosing a state
 * narrows the cities and salesmen, choosing a city narrows the salesmen, and choosing a salesman
 * narrows the customer classes. Go turns the year and period into a date range through PDate, runs
 * a stored procedure, renders its two result tables as HTML and keeps the DataSet in Session.
 * Export reads that Session DataSet back and writes it to an .xls file, optionally re-saved
 * through Excel automation, while level and label names pass between postbacks through ViewState.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile; 
using System.Web.SessionState;
using System.Data.Odbc;
using System.Runtime.InteropServices; 
using System.Data.OleDb;
using System.Configuration.Assemblies;
using System.Data.SqlClient;
using System.Diagnostics; 
using CENTRUMDAL;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Reflection.Emit;


public partial class SelsalixMiniSalesmanTargetVsAchievementReport : System.Web.UI.Page
{
    /// <summary>
    /// Every query below goes through genClass with connectionString, and every caught error is
    /// written through export.WriteToLog, so failures are logged rather than shown to the user.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    
    /// <summary>
    /// Shared scratch space for SQL text; Page_Load and the three Fill methods each assign it
    /// before use, so its value never carries meaning from one call to the next.
    /// </summary>
    string strQuery = string.Empty;
    String strLoginId = string.Empty; 
    string strCriteria = string.Empty;
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    string strHdnMarketShareReportId = string.Empty;
    string strWhereClause = string.Empty;
    string strControlName = string.Empty;
    /// <summary>
    /// Holds the state level name in Page_Load and the city level name in FillCityControl, which
    /// overwrites it; that is why Page_Load saves the state level to ViewState["ControlNameState"]
    /// before calling FillCityControl.
    /// </summary>
    string stateLevelName = string.Empty;
    string strStateName = string.Empty;
    string connectionString = string.Empty;
    string UserId = string.Empty;
    private bool IsHeader; 
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable; 
    /// <summary>
    /// Set only during the first, non-postback load; each postback gets a new page instance where
    /// this is 0, so btnGo_Click reads ViewState["FirstMonth"] instead.
    /// </summary>
    private int FirstMonth;
    
    private DateTime currentDateTime;
    /// <summary>
    /// Used only to read the FIRSTMONTH setting; all other queries pass connectionString to
    /// genClass.
    /// </summary>
    private OdbcConnection conn;


    
    #region "Event routines..." 
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
          
            // Disabling the button on click stops a second submit while the request runs; the
            // explicit postback reference is needed because the browser does not submit a disabled
            // button, so the server would otherwise not know which button fired.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, ""));
            btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, ""));
            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, ""));

            // Today's date at midnight drives the default year and period selections below and in
            // btnClear_Click.
            currentDateTime = System.DateTime.Today;
            
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (String)Session["UserId"]; 
            // LoginId is later passed to prGetUserChildrenOnly, which decides which salesmen can
            // appear in the list.
            strLoginId = (String)Session["LoginId"]; 
            // Cleared on every request so that a message from an earlier postback does not linger;
            // handlers set it again only when needed.
            lblErrorMsg.Text = string.Empty;
            lblErrorMsg.Visible = false;


            if (!this.Page.IsPostBack)
            {
                // The connection is opened and closed around the single scalar read.
                conn.Open();
                OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                // ExecuteScalar returns the setting's Name text; if the row is missing or the text
                // is not an integer, the exception jumps to the catch and none of the lists below
                // are filled.
                FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
                this.ViewState["FirstMonth"] = FirstMonth;
                conn.Close();

                
                //Get the State level Name 
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2"; // This is for STATE 
                // AreaLevelSequence row 2 gives the column prefix for the state level; for
                // example, a level name N makes the next query read columns NID and N from
                // AreaLevelMaster.
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);


                
                //Fill State Control
                strQuery ="select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
                DataSet ds = genClass.FillCombo(connectionString, "State", strQuery);
                ddlState.DataSource = ds;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // The raw level name is kept because FillCityControl and
                // ddlState_SelectedIndexChanged need it as a column prefix, while stateLevelName
                // is about to be replaced by its display label.
                this.ViewState["ControlNameState"] = stateLevelName; 
                //get the state flex Filed name
                stateLevelName = genClass.getLabelName(stateLevelName);
                // The label's last character is dropped before display, so a label of six
                // characters shows its first five; an empty label makes Remove throw, which lands
                // in the catch.
                stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
                this.ViewState["ZoneName"] = stateLevelName;
                //Text is chenged as state flex field from database 
                ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName));


                //Fill City Control
                FillCityControl("");


                //Fill Salesman Control
                FillSalesManControl("","");

                //Fill Customer Class
                FillCustomerClass("");

                // Two financial years are offered, each keyed by the calendar year in which it
                // starts; which pair appears depends on whether today falls before FirstMonth.
                DataTable dt = new DataTable();
                DataColumn clmn = new DataColumn("Year", typeof(int));
                dt.Columns.Add(clmn);
                clmn = new DataColumn("FYear", typeof(string));
                dt.Columns.Add(clmn);
                dt.AcceptChanges();

                DataRow rw = dt.NewRow();
                // Worked example with FirstMonth 4: in month 2 of year Y the list is (Y-2 to Y-1)
                // and (Y-1 to Y); in month 5 it is (Y-1 to Y) and (Y to Y+1). In both cases the
                // second row is the financial year that contains today.
                if (currentDateTime.Month < FirstMonth)
                {
                    rw[0] = (currentDateTime.Year - 2).ToString();
                    rw[1] = (currentDateTime.Year - 2).ToString() + "-" + (currentDateTime.Year - 1).ToString();
                    dt.Rows.Add(rw);

                    rw = dt.NewRow();
                    rw[0] = (currentDateTime.Year - 1).ToString();
                    rw[1] = (currentDateTime.Year - 1).ToString() + "-" + currentDateTime.Year.ToString();
                    dt.Rows.Add(rw);
                }

                else
                {
                    rw[0] = (currentDateTime.Year - 1).ToString();
                    rw[1] = (currentDateTime.Year - 1).ToString() + "-" + currentDateTime.Year.ToString();
                    dt.Rows.Add(rw);

                    rw = dt.NewRow();
                    rw[0] = (currentDateTime.Year).ToString();
                    rw[1] = (currentDateTime.Year).ToString() + "-" + (currentDateTime.Year + 1).ToString();
                    dt.Rows.Add(rw);
                }
                dt.AcceptChanges();

                DataSet yrDS = new DataSet();
                yrDS.Tables.Add(dt);
                yrDS.AcceptChanges();

                ddlFyear.DataSource = yrDS;
                ddlFyear.DataTextField = "FYear";
                ddlFyear.DataValueField = "Year";
                ddlFyear.DataBind();
                ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                // Index 0 is the prompt, so index 2 selects the second data row, which is the
                // financial year containing today.
                ddlFyear.SelectedIndex = 2;

                // PDate supplies month values with their names; the extra rows added below extend
                // the same Month and MonthName columns, so btnGo_Click can tell period kinds apart
                // by value range.
                strQuery = "select distinct Month,MonthName,MonthNameOrder from PDate order by Month";
                DataSet dsMonth = genClass.FillCombo(connectionString, "Periods", strQuery);

                // Codes 13 to 16 are quarters, 17 and 18 are semesters and 19 is YTD; the texts Q1
                // to Q4 and Sem1/Sem2 are later matched against PDate's Quarter and Semister
                // columns, so they must equal the values stored there.
                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 13;
                rw[1] = "Q1";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 14;
                rw[1] = "Q2";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 15;
                rw[1] = "Q3";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 16;
                rw[1] = "Q4";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 17;
                rw[1] = "Sem1";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 18;
                rw[1] = "Sem2";
                dsMonth.Tables[0].Rows.Add(rw);

                rw = dsMonth.Tables[0].NewRow();
                rw[0] = 19;
                rw[1] = "YTD";
                dsMonth.Tables[0].Rows.Add(rw);

                dsMonth.Tables[0].AcceptChanges();

                ddlPeriod.DataSource = dsMonth;
                ddlPeriod.DataTextField = "MonthName";
                ddlPeriod.DataValueField = "Month";
                ddlPeriod.DataBind();
                ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                // With the prompt at index 0 and one PDate row per month ordered 1 to 12, an index
                // equal to today's month selects the current month; this holds only if PDate
                // yields exactly one row per month.
                ddlPeriod.SelectedIndex = currentDateTime.Month;




            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, Page_Load() event", ex.Message);
        }
    }
    #endregion
        //Fill the Customer Class
    private void FillCustomerClass(string strUserId)
    {
        strQuery = string.Empty; 
        try
        {

            //Get the Flex Field Name For Customer Class
            string strCustomerClass = genClass.getLabelName("CUSTOMERCLASS");
            // With no user, every customer class in PCustomer is listed; with a salesman ID, only
            // the classes of customers that fnGetCustomersOnly returns for that ID are listed.
            if (string.IsNullOrEmpty(strUserId))
            {
                strQuery = "select distinct customerclassid, customerclass from pcustomer ";
            }
            else
            {
                strQuery = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSqlValue(strUserId) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
            }
           
            ddlCustomerClass.DataSource = genClass.SearchRecord(connectionString, strQuery);
            ddlCustomerClass.DataTextField = "customerclass";
            ddlCustomerClass.DataValueField = "customerclassid";
            ddlCustomerClass.DataBind();
            // The "All" item has an empty value, which btnGo_Click treats as no filter because it
            // reads the value only when SelectedIndex is above 0; Substring drops the label's last
            // two characters and throws if the label is shorter than two.
            ddlCustomerClass.Items.Insert(0, new ListItem("All " + strCustomerClass.Substring(0, strCustomerClass.Length - 2), ""));
        }
        catch (Exception ex)
        { 
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", ex.Message);
        }
    }

    private void FillSalesManControl(string columnName,string value)
    {
        strQuery = string.Empty;
        string strLabel = string.Empty;
        try
        { 
            // The whole script runs as one batch, so the temporary table created here is visible
            // to the INSERT and SELECT that follow and is dropped at the end; dropping it first
            // lets the batch run even if a table of that name already exists on the connection.
            strQuery = "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman\r\n                          \r\n                            CREATE TABLE #ZMPSalesman\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
            // The rows returned by prGetUserChildrenOnly for the login ID fill the table, and only
            // users whose codes appear there can be listed.
            strQuery = strQuery + " Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + EscapeSqlValue(strLoginId) +"' ";
            if (string.IsNullOrEmpty(value))
            {
                // Without a filter value, every type '2' user in the temporary table is listed,
                // sorted by name.
                strQuery = strQuery + "select NAME,ID from usermaster,#ZMPSalesman where type='2'  ";
                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode  order by Name ";

            }
            else
            {
                // With a filter, salesmen are reached through customers: AreaLevelMaster joins
                // PCustomer on AREAID, PCustomer joins the customer-salesman pairs on CustomerId,
                // and those pairs join usermaster on UserId; DISTINCT removes repeats for salesmen
                // with many customers in the area.
                strQuery = strQuery + "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' "; 
                strQuery = strQuery + " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                // columnName is a raw level name taken from ViewState; for example, the state
                // level N produces the condition AreaLevelMaster.NID = 'value'.
                strQuery = strQuery + " and AreaLevelMaster." + columnName + "ID = '" + EscapeSqlValue(value) + "' and usermaster.id = CDS.UserId ";

                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode ";
            }


            strQuery = strQuery + "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL \r\n                             Drop TABLE #ZMPSalesman ";

            DataSet dsSalesmMan = genClass.FillCombo(connectionString, "Salesman", strQuery);
            ddlSalesman.DataSource = dsSalesmMan;
            ddlSalesman.DataTextField = "NAME";
            ddlSalesman.DataValueField = "ID";
            ddlSalesman.DataBind();

            //Get the Flex Field Name For Salesman
            strLabel = genClass.getLabelName("SALESMAN");
            strLabel = strLabel.Remove(strLabel.Length - 1);
            // Saved for btnGo_Click's "Select ..." error message and for the criteria text in
            // btnExport_Click.
            this.ViewState["SALESMAN"] = strLabel; 
            ddlSalesman.Items.Insert(0, new ListItem("Select " + strLabel + ""));

        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", ex.Message);
        }
    }


    private void FillCityControl(string stateId)
    {
        try
        {

            // AreaLevelSequence row 4 gives the city level, and assigning it here overwrites the
            // shared stateLevelName field.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo = 4";
            stateLevelName = genClass.ReturnScaler(connectionString, strQuery);

            DataSet dsCity;

            if (string.IsNullOrEmpty(stateId))
            {
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;
            }
            else
            {
                // The state filter uses the state level column prefix that Page_Load saved, paired
                // with the chosen state ID.
                strStateName = (string)ViewState["ControlNameState"];
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and  " + strStateName + "ID = '" + EscapeSqlValue(stateId) + "' order by " + stateLevelName + "";
            }

            dsCity = genClass.FillCombo(connectionString, "City", strQuery);
            ddlCity.DataSource = dsCity;
            ddlCity.DataTextField = "NAME";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();
            // The raw city level name is saved before label conversion, because
            // ddlCity_SelectedIndexChanged uses it as a column prefix.
            ViewState["ControlNameCity"] = stateLevelName;
            //City is Flex Field get its name from db 
            stateLevelName = genClass.getLabelName(stateLevelName);
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            // Read by btnExport_Click to label the chosen city in the criteria text.
            this.ViewState["City"] = stateLevelName;
            //Text is chenged as City flex field from database 
            ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName));

        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", ex.Message);
        }


    }

    /// <summary>
    /// Narrows only the salesman list to the chosen city; the customer class list stays as it was
    /// until a salesman is chosen.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, System.EventArgs e)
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
    /// Choosing a state rebuilds the city list, which drops any earlier city choice, and then the
    /// salesman list; the customer class list is not touched.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            if (ddlState.SelectedIndex > 0)
            {
                // Fill City Control
                FillCityControl(ddlState.SelectedValue.ToString());

                strStateName = (string)ViewState["ControlNameState"];
                //Fill SalesMan
                FillSalesManControl(strStateName, ddlState.SelectedValue.ToString());

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlState_SelectedIndexChanged() Event", ex.Message);
        }
    }
    protected void ddlSalesman_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            if (ddlSalesman.SelectedIndex > 0)
            {
                // The chosen salesman's ID filters the customer classes; picking the prompt again
                // leaves the last filtered list in place.
                FillCustomerClass(ddlSalesman.SelectedValue.ToString());

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, ddlSalesman_SelectedIndexChanged() Event", ex.Message);
        }

    }
    /// <summary>
    /// Runs in a fixed order: it validates the salesman, year and period, resolves the period to a
    /// date range, runs the procedure, stores the DataSet and renders it. Any validation failure
    /// returns with a message before any database work.
    /// </summary>
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        string strStateId = string.Empty;
        string strCityId = string.Empty;
        string strCustomerClassId = string.Empty;
        
        string strFromDt = string.Empty;
        string strToDt = string.Empty;
        string strDtQuery = string.Empty;
        string strSalesmanId = string.Empty;

        DataSet ds = new DataSet();
        // Convert.ToInt32 of a missing ViewState entry gives 0, in which case the YTD branch would
        // look up month 0.
        int firstMonth =System.Convert.ToInt32(this.ViewState["FirstMonth"]); 
        try
        {
            // Both report labels are cleared first, so a failed run never leaves the previous
            // report on screen.
            lblItemCategoryReport.Text = "";
            lblReport.Text = "";
            
            
            if (ddlSalesman.SelectedIndex <= 0)
            {
                lblErrorMsg.Visible = true; lblErrorMsg.Text = "Select " + this.ViewState["SALESMAN"];
                return;
            }
            else
            {
                strSalesmanId = ddlSalesman.SelectedValue.ToString();
            }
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
                strCustomerClassId = ddlCustomerClass.SelectedValue.ToString();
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
            // The value range picks which PDate column bounds the dates; for example, value 14
            // (Q2) queries Quarter = 'Q2'. The year filter uses the list's display text in the
            // "start-end" form, not the numeric Year value.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
            {
                strDtQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSqlValue(ddlFyear.SelectedItem.ToString()) + "' and month = '" + ddlPeriod.SelectedValue.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
            {
                strDtQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSqlValue(ddlFyear.SelectedItem.ToString()) + "' and Quarter = '" + ddlPeriod.SelectedItem.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
            {
                strDtQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSqlValue(ddlFyear.SelectedItem.ToString()) + "' and Semister = '" + ddlPeriod.SelectedItem.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
            {
                // For YTD only the start date is taken from this query, which returns the range of
                // the financial year's first month; the end date is computed below.
                strDtQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate where FYear = '" + EscapeSqlValue(ddlFyear.SelectedItem.ToString()) + "' and month = '" + firstMonth + "'  ";
            }

            ds = new DataSet();
            ds = genClass.ExecuteSQL(connectionString, strDtQuery);
            
            // YTD runs from the first date of the financial year's first month up to the server's
            // current date, or up to the year's last day for a past year; the other periods use
            // the Min and Max dates returned by PDate.
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
            {
                // One row is expected; if no PDate dates match, Min and Max come back NULL and
                // Convert.ToDateTime throws on DBNull, landing in the catch with no message shown.
                DateTime dtFrom = Convert.ToDateTime(ds.Tables[0].Rows[0][0]);
                strFromDt = dtFrom.ToString("yyyy-MM-dd");

                DateTime dtTo = Convert.ToDateTime(ds.Tables[0].Rows[0][1]);
                strToDt = dtTo.ToString("yyyy-MM-dd");
            }
            else
            {
                DateTime dtFrom = Convert.ToDateTime(ds.Tables[0].Rows[0][0]);
                strFromDt = dtFrom.ToString("yyyy-MM-dd");

                DateTime dtTo = DateTime.Now;
                // Worked example: if the start is day 1 of month 4 of year Y, the cap is the day
                // before day 1 of month 4 of Y+1, which is the last day of month 3 of Y+1; the
                // current time is used only while it falls before that cap.
                if (dtTo >= dtFrom.AddYears(1))
                {
                    dtTo = dtFrom.AddYears(1).AddDays(-1);
                }
                strToDt = dtTo.ToString("yyyy-MM-dd");
            }

            // All six arguments are single-quoted strings; optional filters that were not chosen
            // are passed as empty strings, and the dates use the yyyy-MM-dd form set above.
            strDtQuery = "Exec prTargetVsAchivementSelsalixMiniSalesmanWise '" + EscapeSqlValue(strSalesmanId) + "','" + EscapeSqlValue(strStateId) + "','" + EscapeSqlValue(strCityId) + "','" + EscapeSqlValue(strCustomerClassId) + "','" + strFromDt + "','" + strToDt + "' ";
          
            ds = genClass.FillCombo(connectionString, "", strDtQuery);
           
            //Here we generate the report
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnGo_Click() Exicuting SP : ", strDtQuery);
            // The DataSet is stored before the row check, so Export works on whatever Go last
            // returned, including an empty result.
            Session.Add("dsZMPTrVsAch", ds);
            // The procedure must return at least two tables; the second table decides whether
            // anything is shown, and when it has rows the first table goes to
            // lblItemCategoryReport and the second to lblReport.
            if (ds.Tables[1].Rows.Count > 0)
            {
                string x = ConvertDataTableToHTMLReport(ds.Tables[0]);
                lblItemCategoryReport.Text = x;
                x = string.Empty;
                x = ConvertDataTableToHTMLReport(ds.Tables[1]);
                lblReport.Text = x;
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
    /// Builds an HTML table with one header row of column names and one row per data row; every
    /// header and value is HTML-encoded before it is placed in the label.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {

        StringBuilder strHTMLBuilder = new StringBuilder();
        string colHeader = string.Empty;
        string rowVal = string.Empty;
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr class=\"TableHeader\">");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            colHeader = dt.Columns[j].ColumnName;
            // Brace-tagged header text is removed; for example, "{1}Target" becomes Remove(0, 3),
            // which leaves "Target".
            if ((colHeader.Contains("{") && colHeader.Contains("}")))
            {
                colHeader = colHeader.Remove(colHeader.IndexOf('{'), colHeader.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(colHeader) + "</td>");
        }
        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                rowVal = dt.Rows[i][j].ToString();
                // A "ZZZZZ:" marker in a value is removed before display, so "ZZZZZ:Total" shows
                // as "Total".
                if (rowVal.Contains("ZZZZZ:"))
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(rowVal.Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(rowVal) + "</td>");
                }

            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();
    }
    /// <summary>
    /// Refills the three lists without filters, which also returns the customer class list to its
    /// "All" item, then restores the same default year and period indexes that Page_Load sets.
    /// </summary>
    protected void btnClear_Click(object sender, System.EventArgs e)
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
       // The year list keeps its items from the first load through ViewState, so index 2 is again
       // the financial year that contained today at that time.
       ddlFyear.SelectedIndex = 2;
       currentDateTime = System.DateTime.Today;
       ddlPeriod.SelectedIndex = currentDateTime.Month;

    }
    /// <summary>
    /// Unlike ConvertDataTableToHTMLReport, this method puts the Session
    /// "VisitFrequencyReportCriteria" text into a first row as markup, styles the headers inline
    /// and does not strip the ZZZZZ marker.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        System.Text.StringBuilder strHTMLBuilder = new System.Text.StringBuilder();
        string colHeader = string.Empty;
        string rowVal = string.Empty;
        string strReportCriteria = string.Empty;
        int start = 0;
        if (Session["VisitFrequencyReportCriteria"] != null)
        {
            strReportCriteria = (string)Session["VisitFrequencyReportCriteria"];
        }
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>" + strReportCriteria + "</tr>");
        strHTMLBuilder.Append("<tr>");

        for (int j = start; j < dt.Columns.Count; j++)
        {
            colHeader = dt.Columns[j].ColumnName;
            if ((colHeader.Contains("{") && colHeader.Contains("}")))
            {
                colHeader = colHeader.Remove(colHeader.IndexOf('{'), colHeader.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(colHeader) + "</td>");
        }
        strHTMLBuilder.Append("</tr>");
        DateTime dtDate;

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                rowVal = dt.Rows[i][j].ToString();
                // Both branches emit the same encoded text; a value that parses as a date only
                // gains a trailing space inside its cell.
                if (DateTime.TryParse(rowVal.Trim(), out dtDate))
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(rowVal) + " </td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                }
            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>"); 
        return strHTMLBuilder.ToString();
    }

    #region "Excel Exports..."

    /// <summary>
    /// Wraps each Session style string in double quotes so it can follow "style=" directly in the
    /// generated markup; a missing Session entry yields an empty quoted value.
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

    //Function To Check Whether String Is Numeric
    bool IsNumeric(string NDays)
    {
        bool isint;
        Int32 nInt;
        // Tries Int32 first and then double under the current culture, so "12" and "12.5" count as
        // numeric while "" and "12a" do not.
        isint = Int32.TryParse(NDays, out nInt);
        if (!isint)
        {
            double parsedDouble;
            isint = double.TryParse(NDays, out parsedDouble);
        }
        return isint;
    }
    //This method is used to export Data to excel
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        //Get and Assign Excel Styles Settings
        fetchExcelCss();
        // Emits one HTML document that Excel can open: a header block, then for each table in oDS
        // a bordered table with an optional header row and styled data cells. isColumnHeader and
        // isSrno together choose which cell-writing branches run, and this page calls the method
        // with both set to true.
        StringBuilder strHTMLExport = null;
        // The Session error markers are updated at each stage, so the last value shows how far the
        // export got.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter FSW = new System.IO.StringWriter();
            HtmlTextWriter ThisPage;
            ThisPage = new HtmlTextWriter(FSW);
            strHTMLExport = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The company-name cell spans the first table's column count; the header table
                // opened here is closed after the Criteria row when isColumnHeader is true.
                strHTMLExport.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "");
                for (int i = 0; i < oDS.Tables.Count; i++)
                {

                    int xc = oDS.Tables[i].Columns.Count;
                    if (isColumnHeader)
                    {
                        // Title, time stamp, Control, WC and Criteria rows are written only for
                        // the first table; the second table is preceded by a one-row spacer table
                        // instead.
                        if (i == 0)
                        {

                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                            strHTMLExport.Append("</TD></tr>");
                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelMainHeader.ToString() + "> Generated on " + System.DateTime.Now + "");
                            strHTMLExport.Append("</TD></tr>");
                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                            strHTMLExport.Append("</TD></tr>");
                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelTitle.ToString() + ">" + WC + "");
                            strHTMLExport.Append("</TD></tr>");
                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelTitle.ToString() + ">"+Criteria+"");
                            strHTMLExport.Append("</TD></tr></table>"); 
                        }
                        if (i == 1)
                        {
                            strHTMLExport.Append("<table style=" + excelTable.ToString() + ">");
                            strHTMLExport.Append("<tr><TD colspan=" + xc + " style=" + excelTitle.ToString() + ">" + string.Empty + "");
                            strHTMLExport.Append("</TD></tr></table>");
                        }

                        strHTMLExport.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                        strHTMLExport.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                        {
                            oDS.Tables[i].Columns[j].ColumnName.ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string str;
                                    str = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                    strHTMLExport.Append("<td> " + str.ToString() + " </td>");
                                }
                            }
                            if (!isSrno)
                            {
                                // When isSrno is false, a column named SL is left out of both the
                                // header row and the data rows.
                                if (isColumnHeader && oDS.Tables[i].Columns[j].ColumnName != "SL")
                                {
                                    strHTMLExport.Append("<td> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        strHTMLExport.Append("</tr>");
                    }
                    for (int k = 0; k <= oDS.Tables[i].Rows.Count - 1; k++)
                    {
                        bool isGrandTotal = false;
                        strHTMLExport.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                        {
                            if (!isGrandTotal)
                            {
                                // result decides the numeric formatting below; for a "SALES
                                // SUMMARY" title, Session["SalesSubTotal"] names a column whose
                                // value marks the whole row as a subtotal.
                                bool result = IsNumeric(oDS.Tables[i].Rows[k][j].ToString());
                                string strSubTotalStr = string.Empty;
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strSubTotal;
                                    strSubTotal = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSubTotal == null || strSubTotal == "")
                                    {
                                        strSubTotalStr = "";
                                    }
                                    else
                                    {
                                        strSubTotalStr = oDS.Tables[i].Rows[k][strSubTotal].ToString();
                                    }
                                }
                                string strTOTAL = oDS.Tables[i].Rows[k][j].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows use the excelTotal style; integers lose the
                                        // two-decimal number format, so "150" shows as 150 rather
                                        // than 150.00, and non-numeric cells in total rows switch
                                        // right alignment to left.
                                        if (strSubTotalStr == "SUBTOTAL" || strTOTAL == "SUBTOTAL" || strTOTAL == "GRANDTOTAL")
                                        {
                                            if (result)
                                            {
                                                 if (oDS.Tables[i].Rows[k][j].ToString().Contains("."))

                                                {
                                                    strHTMLExport.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    strHTMLExport.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                strHTMLExport.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                            if (result)
                                        {
                                            if (oDS.Tables[i].Rows[k][j].ToString().Contains("."))

                                            {
                                                strHTMLExport.Append("<td >" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                strHTMLExport.Append("<td >" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                            if (oDS.Tables[i].Rows[k][j].ToString().IndexOf(":") >= 0)
                                        {
                                            if(oDS.Tables[i].Rows[k][j].ToString().IndexOf(":")!=14 && oDS.Tables[i].Rows[k][j].ToString().IndexOf(":")!=15)
                                                strHTMLExport.Append("<td align=left>" + oDS.Tables[i].Rows[k][j].ToString().Substring(oDS.Tables[i].Rows[k][j].ToString().IndexOf(":") + 1) + "</td>");
                                            else
                                                strHTMLExport.Append("<td align=left>" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                        }
                                        else if (oDS.Tables[i].Rows[k][j].ToString().StartsWith("}"))
                                        {

                                            // A value that starts with "}" is shown without that
                                            // leading character.
                                            strHTMLExport.Append("<td align=left>" + oDS.Tables[i].Rows[k][j].ToString().Substring(oDS.Tables[i].Rows[k][j].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            strHTMLExport.Append("<td align=left>" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (isSrno && !isColumnHeader)
                                {
                                    // In modes without a header row, a column named GRANDTOTAL is
                                    // never written, and a cell equal to GRANDTOTAL or
                                    // AVAILABILITY sets isGrandTotal, which skips every remaining
                                    // cell of that row.
                                    if (oDS.Tables[i].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string strGrand = oDS.Tables[i].Rows[k][j].ToString();
                                        if (strGrand == "GRANDTOTAL" || strGrand == "AVAILABILITY")
                                        {
                                            isGrandTotal = true;
                                        }
                                        else
                                        {
                                            strHTMLExport.Append("<td >" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");

                                        }
                                    }
                                }


                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[i].Columns[j].ColumnName != "SL")
                                    {
                                        strHTMLExport.Append("<td >" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[i].Columns[j].ColumnName != "SL" && oDS.Tables[i].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string strGrand = oDS.Tables[i].Rows[k][j].ToString();
                                        if (strGrand == "GRANDTOTAL" || strGrand == "AVAILABILITY")
                                        {
                                            isGrandTotal = true;
                                        }
                                        else
                                        {
                                            strHTMLExport.Append("<td >" + oDS.Tables[i].Rows[k][j].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                        strHTMLExport.Append("</tr>");
                    }
                }
                // Closes the outermost table opened with the company-name row.
                strHTMLExport.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException OExc)
        {
            export.WriteToLog("Export_Master_Excel Function", OExc.ToString());
        }
        return strHTMLExport.ToString();
    }

    /// <summary>
    /// Builds a criteria string from the chosen filters, writes the Session DataSet to a file under
    /// ~/ManualExcelsheet and opens that file in a new browser window through a startup script.
    /// </summary>
    protected void btnExport_Click(object sender, System.EventArgs e)
    {
        // Holds the result of the last btnGo_Click in this session; if Go was never pressed, there
        // is nothing to export.
        DataSet dsOrdDtl = (DataSet)Session["dsZMPTrVsAch"];
        Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";
        Boolean IsExcel = false;
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string strFileExtension = string.Empty;
        string strExcelData = string.Empty;
        String strFile = string.Empty;
        string parameters = string.Empty;

        try
        {
            if (dsOrdDtl == null)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                return;
            }
            if (ddlSalesman.SelectedIndex > 0)
            {
                // With only a salesman and a period chosen, the text reads " <salesman label> :
                // <name>, Period : <period>"; the labels come from ViewState values saved by the
                // Fill methods.
                parameters = parameters + " " + this.ViewState["SALESMAN"] + " : " + ddlSalesman.SelectedItem.ToString();
            }
            if (ddlState.SelectedIndex > 0)
            {
                parameters = parameters + ", " + this.ViewState["ZoneName"] + " : " + ddlState.SelectedItem.ToString();
            }
            if (ddlCity.SelectedIndex > 0)
            {
                parameters = parameters + ", " + this.ViewState["City"] + " : " + ddlCity.SelectedItem.ToString();
            }
            if (ddlCustomerClass.SelectedIndex > 0)
            {
                parameters = parameters + ", CustomerClass : " + ddlCustomerClass.SelectedItem.ToString();
            }
            if (ddlFyear.SelectedIndex > 0)
            {
                parameters = parameters + ",FYear : " + ddlFyear.SelectedItem.ToString();
            }
            if (ddlPeriod.SelectedIndex > 0)
            {
                parameters = parameters + ", Period : " + ddlPeriod.SelectedItem.ToString();
            }

            // The file name is the session UserName, a fixed report name and a time stamp in the
            // yyyyMMMddhhmmss format, where hh is the 12-hour clock hour.
            strFileName = (String)Session["UserName"] + "_SalesmanMarketTargetVSAchievement_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strExcelData = strFileName + ".xls";
            // The Session flag decides whether the HTML file is re-saved through Excel after it is
            // written.
            IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            string strReportTitle = "Salesman Market Target V/S Achievement";
            strFileExtension = ".xls";

            string strDir = Server.MapPath("~/ManualExcelsheet"); // Server.MapPath Gets the given virtual path and make it as absolute server path
            strFilePath = Path.Combine(strDir, strExcelData); // Path.Combine Combines the the path of the Directory with file name  to create fulla path and file name   
            // A leftover file with the same name is deleted first, because AppendText below adds
            // to an existing file rather than replacing it.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }
            strFile = "ManualExcelsheet/" + strExcelData;

            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            export.WriteToLog("Info - SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExport_Click()", "Value of IsExcel = " + IsExcel);

            //Get Company Name
            string strCName = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");

            // Check the file extension
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && IsExcel != false)
            {
                GenerateExcelUsingExcelObject((DataSet)Session["dsZMPTrVsAch"], strFilePath, strFile, strCName, strReportTitle, ""/*Control*/, ""/* WC */, parameters/* Criteria */, true, true, string.Empty);
            }
            else
            {

                System.IO.StringWriter FSW = new System.IO.StringWriter();
                HtmlTextWriter ThisPage;
                ThisPage = new HtmlTextWriter(FSW);

                // The filter text is passed as the Control argument, so it appears as one of the
                // main header rows, while the WC and Criteria rows stay empty.
                strExcelData = Export_Master_Excel(strCName, strReportTitle, parameters, "", "", (DataSet)Session["dsZMPTrVsAch"], true, true);
                // AppendText creates the file again after the delete above, and Close flushes the
                // HTML to disk before SaveAsExcel reopens the file.
                StreamWriter FSWriter = System.IO.File.AppendText(strFilePath);
                FSWriter.WriteLine(strExcelData);
                FSWriter.Close();

                // SaveAsExcel opens the HTML file in Excel and saves it in native workbook format
                // under the same path, so the link opened below points to that file.
                if (IsExcel)
                {
                    //Save the data as Excel
                    SaveAsExcel(strFilePath);
                    export.WriteToLog("Info - SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExcel_Click()", "After Save as excel -" + strFilePath);
                }
                string strOpenFile;
                strOpenFile = "<script language=JavaScript>window.open('" + strFile + "','SalesmanMarketTargetVSAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The fixed key "clientScript" means only one window-open script is emitted per
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpenFile);
                }
            }

        }

        catch (OdbcException OExc)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :btnExcel_Click()", OExc.ToString());
        }
    }
             
    /// <summary>
    /// Writes only the first table through Excel automation. Title lines go to column A, header
    /// names and cell values are gathered into arrays, each array is written to a range in a single
    /// Value2 assignment, and finally the workbook is saved to filePath and Excel is shut down.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, Boolean isColumnHeader, Boolean isSrno, String strDateFormatType)
    {
        DataTable dt = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");
        Excel.Application excelApp = null;
        Excel.Workbook workbooks = null;
        Excel.Worksheet workSheet = null;
        object missingObj = System.Type.Missing;
        // The Excel objects are created before the try block so that the finally block can close
        // and release them.
        excelApp = new Excel.ApplicationClass();
        excelApp.SheetsInNewWorkbook = 1;
        workbooks = excelApp.Workbooks.Add(missingObj);
        workSheet = (Excel.Worksheet)workbooks.Worksheets.get_Item(1);
        string path = filePath;
        if (System.IO.File.Exists(path))
        {

            System.IO.File.Delete(path);

        }
        string fName = fileName;
        try
        {
            fetchExcelCss();
            int i = 0;
            int j;
            int rowCount = 0;
            int l = 0;
            string cellvalue = "";
            string[] strRows1 =
            {
               CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria
            };
            string[,] strRows = new string[strRows1.Length + 1, 1];
            object[,] thisdata = new object[dt.Rows.Count + 1, dt.Columns.Count];
            String[,] dtHeader = new string[1, dt.Columns.Count];
            int a = 0; int b = 0; int k;
            string strReport;
            // The title strings are copied into a one-column two-dimensional array, which is the
            // shape a vertical range accepts through Value2.
            for (k = 0; k < strRows1.Length; k++) { strReport = strRows1[k]; strRows[a, b] = strReport; a++; }
            foreach (DataRow row in dt.Rows)
            {
                i = 0;
                j = 0;
                l++;
                foreach (DataColumn dc in dt.Columns)
                {
                    // Column names are captured while the second data row is processed (l == 2),
                    // so the header array stays empty for a table with fewer than two rows.
                    if (l == 2) { dtHeader[0, i] = dt.Columns[i].ColumnName; i++; }
                    cellvalue = row[dc].ToString();

                    // Numeric strings become doubles so that Excel stores them as numbers; values
                    // containing "." are rounded to three places, so "12.34567" becomes 12.346,
                    // while "42" becomes 42.
                    if (!string.IsNullOrEmpty(cellvalue) && IsNumeric(cellvalue))
                    {
                        if (cellvalue.Contains("."))
                        {
                            thisdata[rowCount, j] = Math.Round(Convert.ToDouble(cellvalue, CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            thisdata[rowCount, j] = Convert.ToDouble(cellvalue);

                        }
                    }
                    else
                    {
                        thisdata[rowCount, j] = cellvalue.Trim();

                    }
                    j++;
                }
                rowCount++;
            }

           
            //Sets case sensitive data into Excel sheet
            workSheet.get_Range("A1", workSheet.get_Range(workSheet.Cells[1, 1], workSheet.Cells[6, 1])).Value2 = strRows;
            // The six title lines are written to A1:A6 as a column, and the first two of them are
            // made bold.
            workSheet.get_Range("A1", workSheet.get_Range(workSheet.Cells[1, 1], workSheet.Cells[6, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            workSheet.get_Range("A1", workSheet.get_Range(workSheet.Cells[1, 1], workSheet.Cells[2, 1])).Font.Bold = true;

            // Header names are written to row 4 and the data block starts at row 5, spanning one
            // row per table row plus one.
            workSheet.get_Range(workSheet.Cells[4, 1], workSheet.Cells[4, dt.Columns.Count]).Value2 = dtHeader;
            workSheet.get_Range(workSheet.Cells[4, 1], workSheet.Cells[4, dt.Columns.Count]).Font.Bold = true;
            workSheet.get_Range(workSheet.Cells[4, 1], workSheet.Cells[4, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);

            workSheet.get_Range(workSheet.Cells[5, 1], workSheet.Cells[dt.Rows.Count + 5, dt.Columns.Count]).Value2 = thisdata;
            

            // The script opens the relative file path in a new window after the page reloads,
            // using the same fixed key rule as btnExport_Click.
            string str = "<script language=JavaScript>window.open('" + fName + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
            export.WriteToLog("", "Excel downloaded successfully");

        }
        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close with true saves the workbook to path; this runs even after an exception,
            // before Excel quits and its COM objects are released.
            workbooks.Close(true, path, System.Type.Missing);

            excelApp.Workbooks.Close();
            excelApp.Quit();
            releaseObject(excelApp);
            releaseObject(workbooks);
            releaseObject(workSheet);
        }

    }
    /// <summary>
    /// Decrements the COM reference count so that Excel can exit, then forces a garbage collection
    /// in finally; any error from the release is ignored.
    /// </summary>
    private void releaseObject(Object exbook)
    {
        try
        {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
            
        }
        finally
        {
            GC.Collect();
        }

    }

    //This method is used to SaveAs Excel 
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            // Reopens the file that btnExport_Click wrote and saves it in xlWorkbookNormal format
            // under the same path.
            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook workbooks = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


            //Set Alert Will Set Supress all Msg When Excel Will Saved
            excelApp.DisplayAlerts = false;
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            workbooks.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing,
                    Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing,
                   Type.Missing, Type.Missing);
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;

            workbooks.Close(true, strFilePath, Type.Missing);


            excelApp.Workbooks.Close();
            excelApp.Quit();
            Marshal.ReleaseComObject(workbooks); // Release workbooks Object
            Marshal.ReleaseComObject(excelApp); // Release excelApp Object
            excelApp = null;


        }

        catch (Exception ex)
        {
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanTargetVsAchievent.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }
    #endregion

    //Doubles single quotes so a value can be placed inside a SQL string literal
    private string EscapeSqlValue(string value)
    {
        // A null value passes through unchanged, and string concatenation treats it as empty, so
        // the caller writes ''; otherwise "a'b" becomes "a''b", which SQL reads back as a'b.
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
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
}
