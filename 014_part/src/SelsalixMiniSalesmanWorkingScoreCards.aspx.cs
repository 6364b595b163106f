/*
 * Produces a salesman working score card report with HTML and spreadsheet export. On first load it
 * fills the state, city, salesman, customer class, financial year and period dropdowns; later
 * state, city and salesman choices narrow the lists below them. Go turns the chosen year and
 * period into a date range from PDate, runs a stored procedure with the filters, keeps the
 * returned DataSet in session and renders its first three tables as HTML. Export reads that
 * session DataSet and writes either an xlsx workbook through Excel interop or an HTML table file,
 * optionally resaved by Excel, then opens it in a new window. Area level column names and labels
 * are kept in ViewState so postbacks can build filters without reading the database again.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Selsalix.Class;
using System.IO;
using System.Text;
using System.Web.Mail;
using System.Data.Odbc;


using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Globalization;


public partial class SelsalixMiniSalesmanWorkingScoreCards : System.Web.UI.Page
{
    /// <summary>
    /// Helper for every database call on the page: scalar lookups, DataSet fills and readers.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used for log writing throughout the page.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Shared scratch buffer for SQL text. Each fill method overwrites it, so its value is only
    /// meaningful right after it is built and before the next call.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Read from session on every request; FillSalesManControl passes it to prGetUserChildrenOnly
    /// to limit the salesmen to the login's children.
    /// </summary>
    string strLoginId = string.Empty;
    string strCriteria = string.Empty;
   
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    string strHdnMarketShareReportId = string.Empty;
    string strWhereClause = string.Empty;
    string strControlName = string.Empty;
    /// <summary>
    /// Reused for two things: a raw level column name from AreaLevelSequence and, afterwards, a
    /// display label. FillCityControl and FillSalesManControl both overwrite it, so after any fill
    /// call it holds whatever that call set last.
    /// </summary>
    string stateLevelName = string.Empty;
    /// <summary>
    /// Holds the level column name taken from ViewState before a filtered fill; the city handler
    /// puts the city level name here, not a state level.
    /// </summary>
    string strStateName = string.Empty;
    /// <summary>
    /// Set at the start of every Page_Load, so event handlers that run later in the same request
    /// can use it.
    /// </summary>
    string connectionString = string.Empty;
    string UserId = string.Empty;
    private bool IsHeader;

    /// <summary>
    /// The six style fields below are filled by fetchExcelCss from session strings and already
    /// carry surrounding double quotes, so they can be appended directly after "style=".
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;

    /// <summary>
    /// Only set during the first load; on postbacks the field starts at zero again, so btnGo_Click
    /// reads the value back from ViewState["FirstMonth"].
    /// </summary>
    int FirstMonth;
    DateTime currentDateTime;
    /// <summary>
    /// Opened only for the first-month settings lookup on first load; all other queries go through
    /// genClass with the connection string.
    /// </summary>
    OdbcConnection conn;

        
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // A disabled button would not submit itself, so the postback reference is called right
            // after disabling it. The postback still fires, and a second click while the request
            // runs is blocked.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());

            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());

            // Today's date with no time part. It decides which two financial years are offered and
            // which month is selected by default.
            currentDateTime = System.DateTime.Today;
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
          
           
            // Both values come from session on every request. FillSalesManControl needs strLoginId
            // to be set before it runs.
            UserId = (string)Session["UserId"];
            strLoginId = (string)Session["LoginId"];
            

            // The error label is reset on every request so a message from an earlier postback does
            // not stay on screen.
            lblErrorMsg.Text = string.Empty;
            lblErrorMsg.Visible = false;

            if (!this.Page.IsPostBack)
            {

               

                // The FIRSTMONTH setting is the month number where the financial year starts. A
                // null or non-numeric value makes the parse throw; the catch then logs it and the
                // rest of the first load is skipped, leaving the dropdowns unbound.
                conn.Open();
                OdbcCommand objt1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                FirstMonth =int.Parse( objt1.ExecuteScalar().ToString());
                // Kept in ViewState because btnGo_Click needs it on later postbacks, when this
                // block does not run.
                ViewState["FirstMonth"] = FirstMonth;
                conn.Close();


                // The level with sequence 2 names the column stem for the state list. If LevelName
                // were X, the query reads XID as ID and X as NAME from AreaLevelMaster.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo = 2";
                stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster ";
                strQuery = strQuery + " where " + stateLevelName + "ID is not null ";
                strQuery = strQuery + " order by " + stateLevelName;

                DataSet dsPS = genClass.FillCombo(connectionString, "State", strQuery);

                ddlState.DataSource = dsPS;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // The raw level column name is stored for FillCityControl and the state handler,
                // which build "<level>ID = value" filters from it.
                ViewState["ControlNameState"] = stateLevelName;

                // The label from getLabelName loses its last character. A label of length n keeps
                // its first n-1 characters, and an empty label makes Remove throw.
                stateLevelName = genClass.getLabelName(stateLevelName);
                    stateLevelName = stateLevelName.Remove((stateLevelName.Length - 1));
                ViewState["ZoneName"] =  stateLevelName;

                // The placeholder at index 0 has no real value. Every handler treats index 0 as
                // "nothing chosen" by testing SelectedIndex > 0.
                ddlState.Items.Insert(0, new ListItem("Select " + stateLevelName));

                // The city, salesman and customer class lists start unfiltered. Empty arguments
                // select the branches without a WHERE filter.
                FillCityControl("");

                FillSalesManControl("", "");

                FillCustomerClass("");


                // Builds a two-row table of financial years in memory: Year is the start year and
                // value, FYear is the label "start-end" that btnGo_Click later matches against
                // PDate.FYear.
                DataTable dtrowcount = new DataTable();

                DataColumn dtcolumn = new DataColumn("Year", typeof(int));
              
                dtrowcount.Columns.Add(dtcolumn);
                dtcolumn = new DataColumn("FYear", typeof(string));
                
                dtrowcount.Columns.Add(dtcolumn);
                dtrowcount.AcceptChanges();
                DataRow dr = dtrowcount.NewRow();

                // If the current month is before the first month, the current financial year began
                // last calendar year. With FirstMonth 4 in month 2 of year Y, the rows are Y-2 and
                // Y-1. In month 5 of year Y they are Y-1 and Y, labelled "(Y-1)-Y" and "Y-(Y+1)".
                if (currentDateTime.Month < FirstMonth )
                {
                    dr[0] = currentDateTime.Year - 2;
                    dr[1] = (currentDateTime.Year - 2).ToString() + "-" + (currentDateTime.Year - 1).ToString();
                    dtrowcount.Rows.Add(dr);

                    dr = dtrowcount.NewRow();
                    dr[0] = currentDateTime.Year - 1;
                    dr[1] = (currentDateTime.Year - 1).ToString() + "-" + currentDateTime.Year.ToString(); 

                    dtrowcount.Rows.Add(dr);

                }
                else
                {
                    dr[0] = currentDateTime.Year - 1;
                    dr[1] = (currentDateTime.Year - 1).ToString() + "-" + currentDateTime.Year.ToString();
                    dtrowcount.Rows.Add(dr);

                    dr = dtrowcount.NewRow();
                    dr[0] = currentDateTime.Year;
                    dr[1] = (currentDateTime.Year).ToString() + "-" + (currentDateTime.Year + 1).ToString(); 

                    dtrowcount.Rows.Add(dr);
                }

                dtrowcount.AcceptChanges();
                DataSet dsProduct = new DataSet();
                dsProduct.Tables.Add(dtrowcount);
                dsProduct.AcceptChanges();
                ddlFyear.DataSource = dsProduct;
                ddlFyear.DataTextField = "FYear";
                ddlFyear.DataValueField = "Year";
                ddlFyear.DataBind();
                ddlFyear.Items.Insert(0, new ListItem("Select FYear"));
                // After the placeholder is inserted, index 1 is the earlier year and index 2 the
                // later one, which is the financial year containing today.
                ddlFyear.SelectedIndex = 2 ;

                // Month rows come from PDate. The extra rows added below carry values 13 to 19,
                // and btnGo_Click maps them to quarter, semester and year-to-date ranges.
                strQuery = "select distinct Month,MonthName,MonthNameOrder from PDate order by Month";

                DataSet dsSalesStockData = genClass.FillCombo(connectionString, "Periods", strQuery);

                // Columns are set by position in the select order: index 0 is Month, index 1 is
                // MonthName. MonthNameOrder is left null for these extra rows.
                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 13;
                dr[1] = "Q1";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 14;
                dr[1] = "Q2";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 15;
                dr[1] = "Q3";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 16;
                dr[1] = "Q4";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 17;
                dr[1] = "Sem1";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 18;
                dr[1] = "Sem2";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                dr = dsSalesStockData.Tables[0].NewRow();
                dr[0] = 19;
                dr[1] = "YTD";
                dsSalesStockData.Tables[0].Rows.Add(dr);

                // The extra rows are added after the ORDER BY has run, so they always follow the
                // months.
                dsSalesStockData.Tables[0].AcceptChanges();


                ddlPeriod.DataSource = dsSalesStockData;
                ddlPeriod.DataTextField = "MonthName";
                ddlPeriod.DataValueField = "Month";
                ddlPeriod.DataBind();
                ddlPeriod.Items.Insert(0, new ListItem("Select Period"));
                // Setting the index to the month number selects month n only if PDate returns
                // months 1 to 12 in order, each at index n after the placeholder.
                ddlPeriod.SelectedIndex = currentDateTime.Month;




            }

        }
        catch (Exception ex)
        {
            // Any failure during setup is logged and the page still renders with whatever was
            // bound before the exception.
            export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs page, Page_Load() event", ex.Message);
        }
    }

    /// <summary>
    /// Doubles each single quote so that a value can sit inside a '...' SQL literal; for example
    /// a'b becomes a''b. Null is returned as null, which string concatenation then renders as
    /// nothing.
    /// </summary>
    private static string EscapeSql(string text)
    {
        return text == null ? text : text.Replace("'", "''");
    }

    /// <summary>
    /// Binds customer classes, either all of them or only those of the given user's customers.
    /// Index 0 is always an "All ..." item with an empty value.
    /// </summary>
    private void FillCustomerClass(string strUserId)
    {
        strQuery = string.Empty;
        try
        {
            string customerClassName = genClass.getLabelName("CUSTOMERCLASS");
            // With no user, the query lists every class in pcustomer and has no ORDER BY. With a
            // user, the list is limited to customers returned by fnGetCustomersOnly for that user
            // id and sorted by name.
            if (string.IsNullOrEmpty(strUserId))
            {
               
                strQuery = "select distinct customerclassid, customerclass from pcustomer ";

            }
            else
            {
                strQuery = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSql(strUserId) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
            }
            // The reader from SearchRecord is bound directly as the data source.
            OdbcDataReader dsCustomerClass = genClass.SearchRecord(connectionString, strQuery);

            ddlCustomerClass.DataSource = dsCustomerClass;
            ddlCustomerClass.DataTextField = "customerclass";
            ddlCustomerClass.DataValueField = "customerclassid";
            ddlCustomerClass.DataBind();
            // The label loses its last two characters. A label shorter than two characters makes
            // Substring throw after DataBind, so the list stays bound but without the "All" item.
            ddlCustomerClass.Items.Insert(0, new ListItem("All " + customerClassName.Substring(0, customerClassName.Length - 2), ""));







        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCustomerClass() event", ex.Message);
        }
    }
    /// <summary>
    /// Binds the salesman list from a single SQL batch: it creates a temp table, fills it with the
    /// login's child users, selects type '2' users among them, optionally filters by an area level,
    /// and drops the table.
    /// </summary>
    private void FillSalesManControl(string columnName, string value)
    {
        strQuery = string.Empty;
        try
        {
            // The temp table is dropped first if it exists, so a table left over on the same
            // connection does not make CREATE TABLE fail.
            strQuery = "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL " +
                           "Drop TABLE #ZMPSalesman " +
                         "CREATE TABLE #ZMPSalesman " +
                         "( " +
                            "UserCode varchar(15) " +

                         ")";
            // INSERT ... EXEC captures the procedure's result set, which must be a single column
            // that fits UserCode varchar(15).
            strQuery=strQuery+" Insert into #ZMPSalesman exec prGetUserChildrenOnly '" + EscapeSql(strLoginId) + "' ";

            // With no filter value, every type '2' user among the login's children is listed,
            // ordered by name.
            if (string.IsNullOrEmpty(value))
            {
                strQuery = strQuery + "select NAME,ID from usermaster,#ZMPSalesman where type='2' " ;
                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode "; 
                strQuery = strQuery + " order by Name ";
                
                               


            }
            else
            {
                // With a value, salesmen are linked to the area through AreaLevelMaster, PCustomer
                // by AREAID, and the distinct customer–salesman pairs of CUSTOMERDIVISIONSALESMAN.
                // This branch has no ORDER BY.
                strQuery = strQuery + "select Distinct usermaster.NAME,usermaster.ID from usermaster,#ZMPSalesman, AreaLevelMaster,PCustomer,(select Distinct CustomerId, UserId from CUSTOMERDIVISIONSALESMAN) as CDS where type='2' ";
                strQuery = strQuery + " and AreaLevelMaster.AREAID = PCustomer.AREAID and PCustomer.CustomerId = CDS.CustomerId ";
                // columnName is a level name taken from ViewState and is appended as is. For level
                // X the filter becomes AreaLevelMaster.XID = 'value'.
                strQuery = strQuery + " and AreaLevelMaster." + columnName + "ID = '" + EscapeSql(value) + "' and usermaster.id = CDS.UserId ";
                strQuery = strQuery + " and usermaster.id = #ZMPSalesman.UserCode ";
            }
            // The temp table is dropped at the end of the same batch, so no copy stays behind on
            // the connection.
            strQuery = strQuery + "IF OBJECT_ID('tempdb..#ZMPSalesman') IS NOT NULL " +
                           "Drop TABLE #ZMPSalesman ";

            DataSet dsUserMaster = genClass.FillCombo(connectionString, "Salesman", strQuery);

            ddlSalesman.DataSource = dsUserMaster;
            ddlSalesman.DataTextField = "NAME";
            ddlSalesman.DataValueField = "ID";
            ddlSalesman.DataBind();

            // stateLevelName is overwritten with the salesman label here. ViewState["SALESMAN"] is
            // read later by btnGo_Click's validation message and by the export criteria text.
            stateLevelName = genClass.getLabelName("SALESMAN");
            stateLevelName = stateLevelName.Remove((stateLevelName.Length - 1));
            ViewState["SALESMAN"] = stateLevelName;

            ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillSalesManControl() function", ex.Message);
        }
    }
    /// <summary>
    /// Binds the city list from the level with sequence 4, either for all areas or only those under
    /// one state id. It also records the city level name and its label in ViewState.
    /// </summary>
    private void FillCityControl(string stateId)
    {
        try
        {
            strQuery = "select LevelName from AreaLevelSequence where SeqNo = 4";
            stateLevelName = genClass.ReturnScaler(connectionString, strQuery);
            if (string.IsNullOrEmpty(stateId))
            {
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster ";
                strQuery = strQuery + " where " + stateLevelName + "ID is not null ";

            }
            else
            {
                // The state level column name comes from ViewState, where Page_Load stored it on
                // first load. The filter therefore works on postbacks without asking
                // AreaLevelSequence again.
                strStateName = (string)ViewState["ControlNameState"];
                strQuery = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster ";
                strQuery = strQuery + " where " + stateLevelName + "ID is not null and  " + strStateName + "ID = '" + EscapeSql(stateId) + "'";

            }
            strQuery = strQuery + " order by " + stateLevelName;
            DataSet dsPS = genClass.FillCombo(connectionString, "City", strQuery);

            ddlCity.DataSource = dsPS;
            ddlCity.DataTextField = "NAME";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();
            // The raw city level name is the filter column the city handler passes to
            // FillSalesManControl.
            ViewState["ControlNameCity"] = stateLevelName;

            stateLevelName = genClass.getLabelName(stateLevelName);
            stateLevelName = stateLevelName.Remove((stateLevelName.Length - 1));
            // The trimmed city label is used by btnExport_Click when it writes the criteria text.
            ViewState["City"] =  stateLevelName;

            ddlCity.Items.Insert(0, new ListItem("Select " + stateLevelName));
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTargetVsAchievementReport.aspx.cs page, FillCityControl() function", ex.Message);
        }
    }
    /// <summary>
    /// Picking a real city narrows salesmen to those whose customers lie in that city. Returning to
    /// the placeholder does nothing, so the previous salesman list stays.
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
    /// A state choice rebinds both the city list (cities in that state) and the salesman list
    /// (salesmen with customers in that state). The customer class list is not changed here.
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
    /// Picking a salesman limits the customer classes to those of that salesman's customers. The
    /// placeholder leaves the class list unchanged.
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
    /// Validates the filters, works out the date range, runs the score card procedure and shows its
    /// three result tables. Each early return leaves an error message visible and skips the query.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string value = string.Empty;
        string strCity = string.Empty;
        string cClass = string.Empty;

        string startDate = string.Empty;
        string endDate = string.Empty;
        string strdate = string.Empty;
        string salesManId = string.Empty;

        DataSet ds = new DataSet();

        // This local shadows the field and comes from ViewState. Convert.ToInt32 returns 0 if the
        // entry is missing, and a YTD query for month 0 then finds no PDate rows.
        int FirstMonth = Convert.ToInt32(ViewState["FirstMonth"]);
        try
        {
            lblReport.Text = string.Empty;
            lblTotalUniverse.Text = string.Empty;
            lblTotalWeightage.Text = string.Empty;

            // Checks run in this order: salesman, then year, then period. State, city and class
            // are optional and stay as empty strings when only their placeholder is selected.
            if (ddlSalesman.SelectedIndex <= 0)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Select " + ViewState["SALESMAN"].ToString();
                return;
            }
            else
            {
                salesManId = ddlSalesman.SelectedValue.ToString();
            }
            if (ddlState.SelectedIndex > 0)
            {


                value = ddlState.SelectedValue.ToString();


            }
            if (ddlCity.SelectedIndex > 0)
            {
                strCity = ddlCity.SelectedValue.ToString();
            }

            if (ddlCustomerClass.SelectedIndex > 0)
            {
                cClass = ddlCustomerClass.SelectedValue.ToString();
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




            // The period value picks the PDate column to filter on. 1 to 12 filter by month
            // number; 13 to 16 filter Quarter by the item text such as "Q2"; 17 and 18 filter
            // Semister by "Sem1" or "Sem2"; 19 uses the first month of the year. FYear is matched
            // against the displayed label, such as "(Y-1)-Y".
            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 1 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 12)
            {

                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate ";
                strQuery = strQuery + " where FYear = '" + ddlFyear.SelectedItem.ToString() + "' ";
                strQuery = strQuery + " and month = '" + ddlPeriod.SelectedValue.ToString() + "'  ";

            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 13 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 16)
            {

                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate ";
                strQuery = strQuery + " where FYear = '" + ddlFyear.SelectedItem.ToString() + "' ";
                strQuery = strQuery + " and Quarter = '" + ddlPeriod.SelectedItem.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) >= 17 && Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) <= 18)
            {

                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate ";
                strQuery = strQuery + " where FYear = '" + ddlFyear.SelectedItem.ToString() + "' ";
                strQuery = strQuery + " and Semister = '" + ddlPeriod.SelectedItem.ToString() + "'  ";
            }
            else if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) == 19)
            {
                // For year-to-date, the query only returns the bounds of the financial year's
                // first month. Its start date is kept, and the end date is replaced with today
                // below.
                strQuery = " select Min(Date) as FromDate,Max(Date) as ToDate from PDate ";
                strQuery = strQuery + " where FYear = '" + ddlFyear.SelectedItem.ToString() + "' ";
                strQuery = strQuery + " and month = '" + FirstMonth + "'  ";
            }

            // MIN and MAX without GROUP BY always return one row. When nothing matches, that row
            // holds nulls, Convert.ToDateTime then throws, and the catch only logs the error.
            DataSet dsDateRange = new DataSet();
            dsDateRange = genClass.ExecuteSQL(connectionString, strQuery);


            if (Convert.ToInt32(ddlPeriod.SelectedValue.ToString()) != 19)
            {
                // Both bounds are formatted as yyyy-MM-dd before being spliced into the procedure
                // call as literals.
                DateTime dstart = Convert.ToDateTime(dsDateRange.Tables[0].Rows[0][0]);
                startDate = dstart.ToString("yyyy-MM-dd");


                DateTime dEnd = Convert.ToDateTime(dsDateRange.Tables[0].Rows[0][1]);
                endDate = dEnd.ToString("yyyy-MM-dd");
            }
            else
            {
                DateTime dstart = Convert.ToDateTime(dsDateRange.Tables[0].Rows[0][0]);
                startDate = dstart.ToString("yyyy-MM-dd");


                // The year-to-date end is the current server date, so the range runs from the
                // first day of the financial year to today.
                DateTime dEnd = System.DateTime.Now;
                endDate = dEnd.ToString("yyyy-MM-dd");
            }

            // The procedure arguments are positional: salesman, state id, city id, customer class,
            // from date, to date. Unselected filters are passed as empty strings.
            strQuery = "Exec prSelsalixMiniSalesmanWorkingScoreCards ";
            strQuery = strQuery + "'" + EscapeSql(salesManId) + "','" + EscapeSql(value) + "','" + EscapeSql(strCity) + "','" + EscapeSql(cClass) + "',";
            strQuery = strQuery + "'" + startDate + "','" + endDate + "' ";


            ds = genClass.FillCombo(connectionString, "", strQuery);

            export.WriteToLog("prSelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);

            // The DataSet is stored even when it has no rows. btnExport_Click uses this session
            // entry and only refuses to export when Go has never produced one.
            Session["dsZMPWorkingScoreCards"] = ds;


            // Only table 0 is tested for rows. Tables 1 and 2 are then indexed directly, so a
            // result with fewer than three tables throws, and the catch below logs it.
            if (ds.Tables[0].Rows.Count > 0)
            {
                string strReport = ConvertDataTableToHTMLReport(ds.Tables[0]);
                // Table 0 goes to lblAttendance, table 1 to lblBeatDetails and table 2 to
                // lblReport.
                lblAttendance.Text = strReport;

                strReport = string.Empty;
                strReport = ConvertDataTableToHTMLReport(ds.Tables[1]);
                lblBeatDetails.Text = strReport;

                strReport = string.Empty;
                strReport = ConvertDataTableToHTMLReport(ds.Tables[2]);
                lblReport.Text = strReport;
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
            export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs page, btnGo_Click() Event", ex.Message);
        }
    }

    /// <summary>
    /// Renders a DataTable as an HTML table for the page. In column names, text from the first "{"
    /// is removed. In cells the "ZZZZZ:" marker is removed. Names and values are HTML encoded.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder htmlTable = new StringBuilder();
        string strdt = string.Empty;
        string strCategory = string.Empty;
        htmlTable.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        htmlTable.Append("<tr class=\"TableHeader\">");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strdt = dt.Columns[j].ColumnName;
            if (strdt.Contains("{") && strdt.Contains("}"))
            {
                // Remove uses the '{' index as the start and the '}' index plus one as the count.
                // For a leading brace such as "{1}Visits", that removes exactly "{1}" and leaves
                // "Visits".
                strdt = strdt.Remove(strdt.IndexOf('{'), (strdt.IndexOf('}') + 1));
            }
            htmlTable.Append("<td>" + HttpUtility.HtmlEncode(strdt) + "</td>");
        }
        htmlTable.Append("</tr>");


        // data rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            htmlTable.Append("<tr  class=\"TableCell\">");

            for (int j = 0; j < dt.Columns.Count; j++)
            {

                strdt = dt.Rows[i][j].ToString();
                // Cells holding the marker have every occurrence of it removed before encoding.
                if (strdt.Contains("ZZZZZ:"))
                {
                    htmlTable.Append("<td>" + HttpUtility.HtmlEncode(strdt.Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    htmlTable.Append("<td>" + HttpUtility.HtmlEncode(strdt) + "</td>");
                }
            }
            htmlTable.Append("</tr>");
        }


        htmlTable.Append("</table>");
        return htmlTable.ToString();
    }


    /// <summary>
    /// Rebinds the city, salesman and class lists unfiltered and restores the default year and
    /// period selections. The session DataSet from the last Go is left in place, so Export still
    /// works after Clear.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        FillCityControl("");
        FillSalesManControl("", "");

        FillCustomerClass("");

        lblErrorMsg.Text = "";
        lblErrorMsg.Visible = false;
        lblReport.Text ="";
        ddlState.SelectedIndex = 0;
        ddlCity.SelectedIndex = 0;
        ddlSalesman.SelectedIndex = 0;
        // Index 2 is the later financial year row and the month index follows PDate order, the
        // same defaults Page_Load sets.
        ddlFyear.SelectedIndex = 2;
        currentDateTime  = System.DateTime.Today;
        ddlPeriod.SelectedIndex = currentDateTime.Month;
    }

    /// <summary>
    /// Builds an HTML table whose first row is the criteria text stored in session under
    /// SalesmanWorkingReportCriteria. Column names have their brace prefix removed as in
    /// ConvertDataTableToHTMLReport. Neither names nor values are HTML encoded here.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder htmlTable = new StringBuilder();
        string strdt = string.Empty;
        string str = string.Empty;
        string reportcriteria = string.Empty;
        int decprecision=0;
        if (Session["SalesmanWorkingReportCriteria"] != null)
        { reportcriteria = (string)Session["SalesmanWorkingReportCriteria"]; }


        htmlTable.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        htmlTable.Append("<tr>" + reportcriteria + "</tr>");

        htmlTable.Append("<tr>");

        // decprecision is 0, so the header loop starts at the first column.
        for (int j = decprecision; j < dt.Columns.Count; j++)
        {
            str = dt.Columns[j].ColumnName;
            if (str.Contains("{") && str.Contains("}"))
            {
                str = str.Remove(str.IndexOf('{'), (str.IndexOf('}') + 1));
            }
            htmlTable.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + str + "</td>");
        }
        htmlTable.Append("</tr>");
       
     
        DateTime dtvalue;
        // data rows

  
        for (int i = 0; i < dt.Rows.Count; i++)
        {
           
            htmlTable.Append("<tr>");
          
            for (int j = 0; j < dt.Columns.Count; j++)
            {

                strdt = dt.Rows[i][j].ToString();

                // A value that parses as a date is written with a trailing space; any other value
                // is written as is. The text itself is not reformatted.
                if ((DateTime.TryParse(strdt.Trim(), out dtvalue)))
                {
                    htmlTable.Append("<td>" + strdt + " </td>");

                }
                else
                    htmlTable.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            htmlTable.Append("</tr>");
        }



        htmlTable.Append("</table>");

       return htmlTable.ToString();
    }
   
    /// <summary>
    /// Copies six style strings from session into the excel* fields, each wrapped in double quotes.
    /// A missing key yields just "", because null concatenates as nothing.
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
    /// Returns true when the text parses as an Int32 or, failing that, as a double in the current
    /// culture. For example "12" passes as an int, "1.5" passes as a double, and "abc" fails both.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isnum;
        int retNum;
        isnum = Int32.TryParse(NDays, out retNum);
        if (isnum != true)
        {
            double retNum1;
            isnum = Double.TryParse(NDays, out retNum1);
        }
        return isnum;
    }

  

    /// <summary>
    /// Builds an HTML table document for spreadsheet export. It has a title block, then one
    /// bordered table per DataTable in oDS, with a header row and data rows styled from the session
    /// styles. An empty DataSet gives an empty string.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        fetchExcelCss();
       
        StringBuilder sb = null;

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            sb = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The company row spans the column count of table 0, whatever the widths of the
                // later tables.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);
                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int icount = oDS.Tables[k].Columns.Count;

                    if (isColumnHeader)
                    {

                        // The title block (report title, generation time, Control, WC, Criteria
                        // and a blank row) is written only before table 0. A blank spacer table is
                        // written only before table 1; tables after that get no spacer.
                        if (k == 0)
                        {
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelMainHeader.ToString() + ">" + Control);
                            sb.Append("</TD></tr>");

                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelTitle.ToString() + ">" + WC);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelTitle.ToString() + ">" + Criteria);
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelTitle.ToString() + "> ");

                            sb.Append("</TD></tr></table>");
                        }
                        if (k == 1)
                        {
                            sb.Append("<table style=" + excelTable.ToString() + ">");
                            sb.Append("<tr><TD colspan=" + icount + " style=" + excelTitle.ToString() + ">" + String.Empty);
                            sb.Append("</TD></tr></table>");

                        }
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int x = 0; x <= oDS.Tables[k].Columns.Count - 1; x++)
                        {
                            oDS.Tables[k].Columns[x].ColumnName.ToString();
                            
                            // With isSrno every column name is written. Without it a column named
                            // "SL" is left out of the header and, further down, out of each row.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string strcolumnDecimal = oDS.Tables[k].Columns[x].ColumnName.ToString();
                                  
                                    sb.Append("<td> " + strcolumnDecimal.ToString() + " </td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[x].ColumnName != "SL")
                                    {

                                        sb.Append("<td> " + oDS.Tables[k].Columns[x].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                        }

                        sb.Append("</tr>");
                    }

                    for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                    {
                        // Once a headerless branch meets a cell reading GRANDTOTAL or
                        // AVAILABILITY, this flag skips every later cell of the same row.
                        bool Ig_T = false;
                        sb.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            if (!Ig_T)
                            {
                                bool isNo = this.IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                                string strSubTot = "";

                                // Only titles containing "SALES SUMMARY" read the subtotal column
                                // named in session SalesSubTotal. For any other title strSubTot
                                // stays empty, and only cells whose own text is SUBTOTAL or
                                // GRANDTOTAL get the total style.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strSAlesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSAlesSubTotal == null || strSAlesSubTotal == "")
                                    {
                                        strSubTot = "";
                                    }
                                    else
                                    {
                                        strSubTot = oDS.Tables[k].Rows[i][strSAlesSubTotal].ToString();
                                    }
                                }

                                string strValue = oDS.Tables[k].Rows[i][j].ToString();

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {

                                        // In a total row, numbers with a decimal point keep
                                        // excelTotal. Whole numbers have the
                                        // "mso-number-format:0\.00;" part removed so they do not
                                        // show two decimals. Text cells have "right" swapped for
                                        // "left" in the style.
                                        if (strSubTot == "SUBTOTAL" || strValue == "SUBTOTAL" || strValue == "GRANDTOTAL")
                                        {
                                             

                                            if (isNo)
                                            {

                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (isNo)
                                        {
                                            if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                            {
                                                sb.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                            if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") >= 0)
                                            {
                                                if ((oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 15))
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().ToString() + "</td>");

                                                }
                                            }
                                            else if (oDS.Tables[k].Rows[i][j].ToString().StartsWith("}"))
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                              
                                            }                                           
                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().ToString() + "</td>");

                                            }
                                    }
                                }
                                // The headerless paths only matter for other callers;
                                // btnExport_Click passes true for both flags, so only the branch
                                // above writes cells.
                                if (isSrno && !isColumnHeader && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                {
                                    String data = oDS.Tables[k].Rows[i][j].ToString();
                                    if (data == "GRANDTOTAL" || data == "AVAILABILITY")
                                    {
                                        Ig_T = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                        {
                                           
                                            sb.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                           
                                        }
                                    }


                                }
                                if (!isSrno && !isColumnHeader && oDS.Tables[k].Columns[j].ColumnName != "SL" && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                {
                                    String data = oDS.Tables[k].Rows[i][j].ToString();
                                    if (data == "GRANDTOTAL" || data == "AVAILABILITY")
                                    {
                                        Ig_T = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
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
        catch (OdbcException err)
        {
            export.WriteToLog("Export_Master_Excel Function", err.ToString());
        }

        return sb.ToString();

    }
    /// <summary>
    /// Export builds the criteria text from the current dropdowns, not from the values used by the
    /// last Go. It reads the DataSet that btnGo_Click stored in session. If Go has not run yet, the
    /// session entry is null and the export stops with a message instead.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["dsZMPWorkingScoreCards"];
        Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";
        bool isexcel = false;
        string path = string.Empty;
        string fpath = string.Empty;
        string filename = string.Empty;
        string fileNameOnly = string.Empty;
        string html = string.Empty;
        string reportcriteria = string.Empty;
        try
        {
            if (ds == null)
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                return;
            }
            // Criteria parts are joined with commas in the order salesman, state, city, class,
            // year, period. The text reflects the dropdowns at export time, which can differ from
            // the last Go.
            if (ddlSalesman.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ViewState["SALESMAN"].ToString() + " : " + ddlSalesman.SelectedItem.ToString();
            }
            if (ddlState.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ", " + ViewState["ZoneName"].ToString() + " : " + ddlState.SelectedItem.ToString();
            }
            if (ddlCity.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ", " + ViewState["City"].ToString() + " : " + ddlCity.SelectedItem.ToString();
            }
            if (ddlCustomerClass.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ", CustomerClass : " + ddlCustomerClass.SelectedItem.ToString();
            }
            if (ddlFyear.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ",FYear : " + ddlFyear.SelectedItem.ToString();
            }

            if (ddlPeriod.SelectedIndex > 0)
            {
                reportcriteria = reportcriteria + ", Period : " + ddlPeriod.SelectedItem.ToString();
            }

           

            // The file name is the session user name plus a timestamp in yyyyMMMddhhmmss form,
            // with the hour on the 12-hour clock.
            filename = (string)Session["UserName"] + "_ExecutiveWorkingScoreCard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
            fileNameOnly = filename + ".xls";


                // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as
                // "True". A missing entry throws on ToString, and that exception is not an
                // OdbcException, so the catch below does not handle it.
                isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                string srpTitle = "Executive Working Score Card";
                string fileExtension = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");

                // The FileExtension setting replaces the default .xls extension when it is not
                // empty.
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    fileNameOnly = filename + "." + fileExtension;
                }

                string filepath = Server.MapPath("~/ManualExcelsheet");
                fpath = Path.Combine(filepath, fileNameOnly);

                // Any file already at this path is deleted first, because the HTML path below
                // appends to the file instead of overwriting it.
                if (File.Exists(fpath))
                {
                    File.Delete(fpath);
                }
                // A relative URL is used for the pop-up window, while fpath is the physical path
                // used for writing.
                path = "ManualExcelsheet/" + fileNameOnly;

                export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + fileExtension);
                export.WriteToLog("Info - SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isexcel);

                string strCompName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");

                // Only an "xlsx" extension (any letter case) with IsExcel true takes the interop
                // workbook path. Every other combination writes the HTML table text, which Excel
                // then resaves only when IsExcel is true.
                if (!string.IsNullOrEmpty(fileExtension) && fileExtension.ToLower() == "xlsx" && isexcel != false)
                {
                    GenerateExcelUsingExcelObject((DataSet)Session["dsZMPWorkingScoreCards"], fpath, path, strCompName, srpTitle, "", "", reportcriteria, true, true, string.Empty);
                }
                else
                {
                    System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
                    HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);

                    // The criteria text is passed as the Control argument here, while the interop
                    // path receives it as Criteria. Both end up as one title line.
                    html = Export_Master_Excel(strCompName, srpTitle, reportcriteria, "", "", (DataSet)Session["dsZMPWorkingScoreCards"], true, true);
                    StreamWriter sw = File.AppendText(fpath);
                    sw.WriteLine(html);
                    sw.Close();
                    if (isexcel == true)
                    {
                        SaveAsExcel(fpath);
                        export.WriteToLog("Info - SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExcel_Click()", "After Save as excel -" + fpath);
                    }
                    // Both export paths register their script under the same "clientScript" key,
                    // so at most one pop-up script is added per response.
                    string s = "<script language=JavaScript>window.open('" + path + "','SelsalixMiniSalesmanWorkingScoreCards','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
                    }

                }
              
        }
        catch (OdbcException err)
        {
            export.WriteToLog("SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :btnExcel_Click()", err.ToString());
        }
    }


    /// <summary>
    /// Writes the first three tables of ds into one worksheet with Excel interop. Titles go in rows
    /// 1 to 5, then each table has an orange header row and its data, with two blank rows between
    /// tables. The workbook is saved to filePath when it is closed in the finally block.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        DataTable dt = ds.Tables[0];
        DataTable dt1 = ds.Tables[1];
        DataTable dt2 = ds.Tables[2];


        export.WriteToLog("", "Dataset to Datatable");

        Excel.Application objExcelApp = null;
        Excel.Workbook objExcelWorkbook = null;
        Excel.Worksheet objExcelWorksheet;
        object m = System.Reflection.Missing.Value;
        // Each call starts its own Excel process. Alerts are turned off so that closing and saving
        // over an existing file does not wait for a prompt.
        objExcelApp = new Excel.ApplicationClass();
        objExcelApp.DisplayAlerts = false;
        objExcelApp.SheetsInNewWorkbook = 1;
        objExcelWorkbook = objExcelApp.Workbooks.Add(m);
        objExcelWorksheet = (Excel.Worksheet)objExcelWorkbook.Worksheets[1];
        string physicalPath = filePath;
        if (File.Exists(physicalPath))
        {
            File.Delete(physicalPath);
        }
        string webPath = fileName;

        try
        {
            fetchExcelCss();
            String sString = String.Empty;

            // Empty titles are skipped and the rest are packed upward. With Control and WC empty,
            // the rows are company name, report title, generation time and criteria.
            string[] reporttitles ={CName,ReportTitle,
                              "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"),Control,WC,Criteria};
            // The arrays for table data have one more row than the table; that last row stays
            // empty and fills the extra row of the target range below.
            string[,] arrColumnNames = new string[reporttitles.Length + 1, 1];
            object[,] arrRowValues = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] arrColumnNames1 = new string[1, dt.Columns.Count];
            object[,] arrRowValues1 = new object[dt1.Rows.Count + 1, dt1.Columns.Count];
            string[,] arrColumnNames2 = new string[1, dt1.Columns.Count];
            object[,] arrRowValues2 = new object[dt2.Rows.Count + 1, dt2.Columns.Count];
            string[,] arrColumnNames3 = new string[1, dt2.Columns.Count];

            int j = 0, k = 0;
            int r = 1;
            for (int i = 0; i < reporttitles.Length; i++)
            {
                sString = reporttitles[i];
                if (!string.IsNullOrEmpty(sString))
                {
                    arrColumnNames[j, k] = sString;
                    j++;
                }
            }

            arrColumnNames1 = this.GetColumnNameData(arrColumnNames1, dt);
            arrRowValues = this.GetRowsData(arrRowValues, dt);
            arrColumnNames2 = this.GetColumnNameData(arrColumnNames2, dt1);
            arrRowValues1 = this.GetRowsData(arrRowValues1, dt1);
            arrColumnNames3 = this.GetColumnNameData(arrColumnNames3, dt2);
            arrRowValues2 = this.GetRowsData(arrRowValues2, dt2);
             

            // Only the first five entries of the title array land in A1:A5. Those five rows are
            // then bolded and merged across table 0's column count.
            objExcelWorksheet.get_Range("A1", objExcelWorksheet.get_Range(objExcelWorksheet.Cells[1, 1], objExcelWorksheet.Cells[5, 1])).Value2 = arrColumnNames;
            objExcelWorksheet.get_Range("A1", objExcelWorksheet.get_Range(objExcelWorksheet.Cells[1, 1], objExcelWorksheet.Cells[5, 1])).Font.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
            objExcelWorksheet.get_Range("A1", objExcelWorksheet.get_Range(objExcelWorksheet.Cells[1, 1], objExcelWorksheet.Cells[5, 1])).Font.Bold = true;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[1, 1], objExcelWorksheet.Cells[1, dt.Columns.Count]).Merge(Type.Missing);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[2, 1], objExcelWorksheet.Cells[2, dt.Columns.Count]).Merge(Type.Missing);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[3, 1], objExcelWorksheet.Cells[3, dt.Columns.Count]).Merge(Type.Missing);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[4, 1], objExcelWorksheet.Cells[4, dt.Columns.Count]).Merge(Type.Missing);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[5, 1], objExcelWorksheet.Cells[5, dt.Columns.Count]).Merge(Type.Missing);


            // Table 0's header row is row 6, directly under the title block.
            r = 6;



            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt.Columns.Count]).Value2 = arrColumnNames1;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt.Columns.Count]).Font.Bold = true;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.Orange);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
            r = r + 1;

            // The value range runs from row r to r + rows, one row more than the data, to match
            // the array's extra empty row. Borders stop at r + rows - 1, the last data row.
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt.Rows.Count + r, dt.Columns.Count]).Value2 = arrRowValues;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt.Rows.Count + r, dt.Columns.Count]).EntireColumn.AutoFit();
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt.Rows.Count + (r - 1), dt.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);


            // With 10 data rows, for example, the header is row 6 and the data fill rows 7 to 16.
            // r then becomes 7 + 10 + 2 = 19, which leaves rows 17 and 18 blank before table 1's
            // header.
            r = r + dt.Rows.Count + 2;


            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt1.Columns.Count]).Value2 = arrColumnNames2;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt1.Columns.Count]).Font.Bold = true;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt1.Columns.Count]).Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.Orange);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt1.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
            r = r + 1;

            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt1.Rows.Count + r, dt1.Columns.Count]).Value2 = arrRowValues1;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt1.Rows.Count + r, dt1.Columns.Count]).EntireColumn.AutoFit();
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt1.Rows.Count + (r - 1), dt1.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
            // The same layout step follows table 1, placing table 2's header two blank rows below
            // its data.
            r = r + dt1.Rows.Count + 2;


            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt2.Columns.Count]).Value2 = arrColumnNames3;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt2.Columns.Count]).Font.Bold = true;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt2.Columns.Count]).Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.Orange);
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[r, dt2.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
            r = r + 1;

            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt2.Rows.Count + r, dt2.Columns.Count]).Value2 = arrRowValues2;
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt2.Rows.Count + r, dt2.Columns.Count]).EntireColumn.AutoFit();
            objExcelWorksheet.get_Range(objExcelWorksheet.Cells[r, 1], objExcelWorksheet.Cells[dt2.Rows.Count + (r - 1), dt2.Columns.Count]).Borders.Color = ColorTranslator.ToOle(System.Drawing.Color.Black);








            export.WriteToLog("After Excel Creation", System.DateTime.Now.ToString());



            // The pop-up opens the relative URL of the file that the finally block saves.
            String strMessageBox = "<script language=JavaScript>window.open('" + webPath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strMessageBox);
            }
            export.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close with true saves the workbook to physicalPath; this is the step that writes the
            // file. The workbook, application and sheet are then released so the Excel process can
            // end.
            objExcelWorkbook.Close(true, physicalPath, Type.Missing);
            objExcelApp.Workbooks.Close();
            objExcelApp.DisplayAlerts = true;
            objExcelApp.Quit();
            this.releaseObject(objExcelApp);
            this.releaseObject(objExcelWorkbook);
            this.releaseObject(objExcelWorksheet);
        }
    }
    /// <summary>
    /// Fills the array row by row and column by column from the table. Numeric text becomes a
    /// double, so Excel stores a number. Text is trimmed, marker text is removed, and empty values
    /// become empty strings.
    /// </summary>
    private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
    {
        int i = 0;
        double strvalue;
        string strRowValue = string.Empty;
        object[,] arrrt;
        try
        {
            foreach (DataRow drFieldValues in dtData.Rows)
            {
                int j = 0;
                foreach (DataColumn strColumnName in dtData.Columns)
                {

                    strRowValue = drFieldValues[strColumnName].ToString();
                    if (!string.IsNullOrEmpty(strRowValue) && double.TryParse(strRowValue, out strvalue))
                    {
                        // Values with a decimal point are rounded to 3 places: "12.34567" becomes
                        // 12.346, while "42" becomes 42.0. Text that double.TryParse accepts
                        // through group separators, such as "1,000" in a culture using commas,
                        // also becomes a number.
                        if (strRowValue.Contains("."))
                        {
                            arrRowValues[i, j] = Math.Round(Convert.ToDouble(strRowValue, CultureInfo.CurrentCulture), 3);

                        }
                        else
                        {
                            arrRowValues[i, j] = Convert.ToDouble(strRowValue);	

                        }
                    }
                    else if(strRowValue.Contains("ZZZZZ:"))
                    {
                         arrRowValues[i, j] = strRowValue.Replace("ZZZZZ:", "").Trim();
                         
                    }
                    else if (!string.IsNullOrEmpty(strRowValue))
                    {
                        arrRowValues[i, j] = strRowValue.Trim();
                    }
                    else
                    {
                        arrRowValues[i, j] = string.Empty;

                    }
                    j++;
                }
                i++;
            }
            arrrt = arrRowValues;
        }
        catch (Exception e)
        {
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetRowsData()", e.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetRowsData()", e.Message.ToString());
            // On failure the method returns null instead of a partly filled array, after logging
            // the stack trace and message.
            arrrt = null;
        }
        return arrrt;
    }

    /// <summary>
    /// Copies the column names into row 0 of the given array. The array must be at least as wide as
    /// the table; otherwise the failing index is logged and the partly filled array is returned.
    /// </summary>
    private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
    {
        int i = 0;
        try
        {
            

            foreach (DataColumn strColumnName in dtData.Columns)
            {

                arrColumnNames[0, i] = dtData.Columns[i].ColumnName;
                i++;
            }
        }
        catch (Exception e)
        {
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetColumnNameData()", e.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :GetColumnNameData()", e.Message.ToString());
        }
        return arrColumnNames;
    }

    /// <summary>
    /// Releases one COM wrapper and then forces a garbage collection in the finally block, so
    /// collection runs even when the release throws. Release errors are swallowed.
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
    /// Opens the HTML file written by btnExport_Click in a new Excel instance and saves it over
    /// itself as xlWorkbookNormal, so the file becomes a native workbook. Alerts are off during the
    /// save so the overwrite does not prompt.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {

        try
        {
            Excel.Application objExcelApp;
            objExcelApp = new Excel.ApplicationClass();
            objExcelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook objExcelWorkBook;

            objExcelWorkBook = objExcelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            objExcelApp.DisplayAlerts = false;

            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", " Before Excel Saving");


            objExcelWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing,
                     false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                     Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", " After Excel Saving");

            objExcelApp.DisplayAlerts = true;



            // Close with true saves once more to the same path before the application quits and
            // both COM objects are released.
            objExcelWorkBook.Close(true, strFilePath, Type.Missing);
            objExcelApp.Workbooks.Close();
            objExcelApp.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(objExcelWorkBook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(objExcelApp);
            objExcelApp = null;
        }
        catch (Exception excexcel)
        {
            // On failure both the stack trace and the message are logged with the file path.
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + excexcel.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanWorkingScoreCards.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + excexcel.Message.ToString());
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
  
}
