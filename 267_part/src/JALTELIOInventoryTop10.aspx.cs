/*
 * Builds the Top 10 Accounts report for the logged-in user. Page_Load reads session values and
 * sets the date labels to the fiscal year so far, using the FIRSTMONTH setting. It also stores the
 * user's distributor id in session and fills the distributor and division lists, each with a
 * prompt item. btnGo_Click runs prJALTELIOInventoryTop10, keeps the DataSet in Session["ds"] and
 * shows the Export_Master_Excel output in Label1. btnExportExcel_Click reuses that session
 * DataSet, so Go must run first in the session. cmbOption_SelectedIndexChanged sets the date range
 * labels from preset periods, and every handler treats a list's prompt as the label text with its
 * last two characters removed.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Text;
using Excel;
using System.Web.Services;

/// <summary>
/// This class is used to Generate the Top 10 Accounts Report 
/// </summary>
public partial class JALTELIOInventoryTop10 : System.Web.UI.Page
{
    #region "Class Level Variables"

    /// <summary>
    /// The page object is created again for each request, so these fields hold values only within
    /// one request; Page_Load fills several of them on every request, while values needed later are
    /// kept in Session.
    /// </summary>
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string connectionString = string.Empty;
    string itemClassificationId = string.Empty;
    string divisionId = string.Empty;
    string strUserId = string.Empty;
    string strAreaId = string.Empty;

    string query = string.Empty;
    string distributorId = string.Empty;
    string appendQuery = string.Empty;

    Export exp = new Export();
    DataSet ds = new DataSet();
    /// <summary>
    /// getSettings replaces this connection on each call, so the initial instance is never opened.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();

    string distributorName = string.Empty;
    string divisionName = string.Empty;
    string abc = string.Empty;

    /// <summary>
    /// Raw criteria text from Session; its double quotes become single quotes before it is appended
    /// to the division queries.
    /// </summary>
    string itemClassificationCriteria = string.Empty;

    #endregion

    /// <summary>
    /// Doubles single quotes so a value fits inside a quoted SQL literal; null becomes an empty
    /// string.
    /// </summary>
    private static string SqlSafe(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// This function is used to fill the distributor and division lists
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string sqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        // These session values are read on every request, including postbacks; strUserId must be
        // present, because the distributor lookup calls ToString on it.
        strUserId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        itemClassificationId = (string)Session["SelDevision"];
        itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

        if (!this.Page.IsPostBack)
        {
            // The prompt items added later are these texts minus their last two characters, so if
            // a label ended in " :" the prompt would read "Select " plus the bare name.
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");


            // Convert.ToInt32 throws on the empty string that getSettings returns when the lookup
            // fails.
            int value = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = System.DateTime.Today;
            // The fiscal year starts on day 1 of FIRSTMONTH, one year back if today falls earlier
            // in the calendar year: with FIRSTMONTH 4 and today in month 2 of year Y, the start is
            // 01-<month 4>-(Y-1); in month 5 it is 01-<month 4>-Y.
            if (datetime.Month < value)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(value) + "-" + (datetime.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(value) + "-" + datetime.Year;
            }
            lblToDt.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }


            query = string.Empty;
            // A parameterized lookup on the SqlClient connection; Convert.ToString turns a missing
            // row (null) or DBNull into an empty string, which is then stored in
            // Session["DistributorId"].
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

            using (SqlConnection sqlConn = new SqlConnection(sqlConnectionString))
            {
                sqlConn.Open();
                using (SqlCommand sqlComm = new SqlCommand(query, sqlConn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(sqlComm.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                sqlConn.Close();
            }
            query = string.Empty;
            // Lists validated distributors whose area's AreaParentId contains, as a substring, one
            // of the areas mapped to the session UserId.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlSafe(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // Index 0 holds the prompt that the other handlers compare against to detect "no
            // distributor".
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

            query = string.Empty;
            // On first load the divisions are not narrowed by distributor;
            // ddlDistributor_SelectedIndexChanged narrows them.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
            ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
        }
    }

    /// <summary>
    /// This function is used to get settings value from the settings table
    /// </summary>
    public String getSettings(String Id)
    {
        // Returns the Name column of the Settings row whose Id matches, or an empty string when an
        // OdbcException occurs.
        String strSettingValue = String.Empty;
        String connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand dbCommand = null;
        OdbcDataReader dbReader = null;

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            // ODBC binds "?" placeholders by position, so the "@Id" name is only a label.
            String strQuery = "Select Name From Settings Where Id = ?";
            dbCommand = new OdbcCommand(strQuery, conn);
            dbCommand.Parameters.AddWithValue("@Id", Id.Trim());
            dbReader = dbCommand.ExecuteReader();
            // The result of Read is not checked, so a missing Id fails when the column is read;
            // that error is not an OdbcException and is not caught here.
            dbReader.Read();

            strSettingValue = dbReader["Name"].ToString();
        }
        catch (OdbcException ex)
        {

        }
        finally
        {
            conn.Close();
            dbCommand.Dispose();
        }

        return strSettingValue;
    }

    /// <summary>
    /// This function is used to get the Top 10 Accounts details 
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Collects a filter summary for the report heading, such as "Distributor : X, Segment : Y,
        // From Date : a and To Date : b"; any prompt selection or blank date is left out.
        StringBuilder sbFilters = new StringBuilder();
        // When the prompt is selected, an empty string is passed to the procedure as the
        // distributor.
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
        {
            distributorName = "";
        }
        else
        {
            distributorName = ddlDistributor.SelectedValue.ToString();
            sbFilters.Append("Distributor" + " : " + ddlDistributor.SelectedItem.ToString() + ", ");
        }
        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
        {
            divisionName = "";
        }
        else
        {
            divisionName = ddlDivision.SelectedValue.ToString();
            sbFilters.Append("Segment" + " : " + ddlDivision.SelectedItem.ToString() + ", ");
        }
        if (lblFromDt.Text != "")
        {
            sbFilters.Append("From Date" +  " : "  + lblFromDt.Text + " and ");
        }
        if (lblToDt.Text != "")
        {
            sbFilters.Append("To Date"  +" : " + lblToDt.Text);
        }

        ds = new DataSet();

        // ODBC fills the six "?" placeholders in the order the parameters are added, so that order
        // must match the procedure's parameter order, whatever names are given.
        OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC prJALTELIOInventoryTop10 ?, ?, ?, ?, ?, ?", connectionString);
        myCommand.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
        myCommand.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
        myCommand.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName ?? "");
        myCommand.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionName ?? "");
        myCommand.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text ?? "");
        myCommand.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text ?? "");

        // A timeout of 0 lets the procedure run with no time limit.
        myCommand.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryTop10";
        myCommand.Fill(ds);
        // The result is kept in session because btnExportExcel_Click exports this stored DataSet
        // rather than querying again.
        Session["ds"] = ds;

        // The same Export_Master_Excel call produces the text shown in Label1 here and the file
        // written on export.
        abc = exp.Export_Master_Excel((string)Session["CompName"], "Top 10 Accounts", sbFilters.ToString(), "", "", ds, true, true);


        Label1.Text = abc;
    }

    /// <summary>
    /// This function is used to fetch division by passing distributor id
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The criteria are rebuilt here because appendQuery is a per-request field, and
            // Page_Load sets it only on first load.
            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            // Choosing the prompt rebinds the distributor list, which leaves the prompt selected
            // and the division list unchanged; choosing a distributor limits the divisions to
            // those linked to it in DistributorDivisionVerification.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlSafe(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }
            else
            {
                query = string.Empty;
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + SqlSafe(ddlDistributor.SelectedValue.ToString()) + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// This function is used to export the report to Excel
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strAbsoluteFilePath = string.Empty;
        string strExcelFileName = string.Empty;
        string strFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in JALTELIOInventryTop10.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";

        try
        {

            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The file name joins LoginId, a fixed label and a "yyyyMMMddhhmmss" timestamp, then
            // adds the lowercased extension stored in Session["ExcelFileExtension"].
            strExcelFileName = Session["LoginId"] + "_" + "Top_10_Accounts_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;

            StringBuilder sb = new StringBuilder();
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                sb.Append("Distributor" + " : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionName = "";
            }
            else
            {
                divisionName = ddlDivision.SelectedValue.ToString();
                sb.Append("Segment" + " : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            if (lblFromDt.Text != "")
            {
                sb.Append("From Date" + " : " + lblFromDt.Text + " and ");
            }
            if (lblToDt.Text != "")
            {
                sb.Append("To Date" + " : " + lblToDt.Text);
            }
            string abc = string.Empty;
                
                // Uses the DataSet saved by btnGo_Click; without a prior Go in this session the
                // cast gives null.
                abc = exp.Export_Master_Excel((string)Session["CompName"], "Top 10 Accounts", sb.ToString(), "", "", (DataSet)Session["ds"], true, true);
                Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

            // MapPath resolves the bare file name against the current page's folder, and
            // window.open below uses the same relative name, so the browser fetches the file
            // written there.
            strAbsoluteFilePath = Server.MapPath(strExcelFileName);

            exp.AddExcelObject(strAbsoluteFilePath, abc, strFileExtension);

            string script = "<script language=JavaScript>window.open('" + strExcelFileName + "', 'Top 10 Accounts','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The fixed key makes the popup script register at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged; other exceptions propagate.
            exp.WriteToLog("btnExportExcel_Click()", ex.ToString());
        }
    }
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report obj = new Report();
        DateTime curDate = DateTime.Today;
        DateTime firstDayOfMonth;

        string setDate;
        // int.Parse throws if the FIRSTMONTH setting comes back empty.
        setDate = getSettings("FIRSTMONTH");

        FirstMonth = int.Parse(setDate);


        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            // Option 0 is the current month: the 1st through its last day, found by adding one
            // month to the 1st and going back one day; a 30-day month ends on 30.
            firstDayOfMonth = new DateTime(curDate.Year, curDate.Month, 1);
            lblFromDt.Text = firstDayOfMonth.Day.ToString() + "-" + obj.getMonthInWords(firstDayOfMonth.Month) + "-" + firstDayOfMonth.Year.ToString();
            firstDayOfMonth = firstDayOfMonth.AddMonths(1);
            firstDayOfMonth = firstDayOfMonth.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(firstDayOfMonth.Year, firstDayOfMonth.Month) + "-" + obj.getMonthInWords(firstDayOfMonth.Month) + "-" + firstDayOfMonth.Year.ToString();
        }

        else if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            curDate = DateTime.Today;

            // Option 1 is the fiscal year to date, computed the same way as in Page_Load.
            if (curDate.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + (curDate.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + curDate.Year;
            }

            lblToDt.Text = curDate.Day + "-" + obj.getMonthInWords(curDate.Month) + "-" + curDate.Year;

        }

        else if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            // Option 2 is the previous month; firstDayOfMonth ends on the current month's last
            // day, so Month - 1 names the previous month, and January gives 1 to 31 December of
            // the previous year.
            firstDayOfMonth = new DateTime(curDate.Year, curDate.Month, 1);
            lblFromDt.Text = firstDayOfMonth.Day.ToString() + "-" + obj.getMonthInWords(firstDayOfMonth.Month == 1 ? 12 : firstDayOfMonth.Month - 1) + "-" + (firstDayOfMonth.Month != 1 ? firstDayOfMonth.Year : Convert.ToInt32((firstDayOfMonth.Year - 1)));
            firstDayOfMonth = firstDayOfMonth.AddMonths(1);
            firstDayOfMonth = firstDayOfMonth.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(firstDayOfMonth.Year, firstDayOfMonth.Month == 1 ? 12 : firstDayOfMonth.Month - 1) + "-" + obj.getMonthInWords(firstDayOfMonth.Month == 1 ? 12 : firstDayOfMonth.Month - 1) + "-" + (firstDayOfMonth.Month == 1 ? Convert.ToInt32((firstDayOfMonth.Year - 1)) : firstDayOfMonth.Year);
        }

        else if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            curDate = DateTime.Today;

            // Option 3 is the previous full fiscal year: with FIRSTMONTH 4 and today in month 2 of
            // year Y, it runs from 01-<month 4>-(Y-2) to 31-<month 3>-(Y-1).
            if (curDate.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + (curDate.Year - 1 - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + (curDate.Year - 1);
            }
            if (curDate.Month < FirstMonth)
            {
                // d2 is the day before the next fiscal-year start, and subtracting one from its
                // year steps back to the previous fiscal year's end; for month 5 of Y, d2 is
                // 31-<month 3>-(Y+1), shown as year Y.
                DateTime d1 = new DateTime(curDate.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime d2 = d1.Subtract(ts);
                lblToDt.Text = d2.Day + "-" + obj.getMonthInWords(d2.Month) + "-" + (d2.Year - 1);

            }
            else
            {
                DateTime d1 = new DateTime(curDate.Year + 1, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime d2 = d1.Subtract(ts);
                lblToDt.Text = d2.Day + "-" + obj.getMonthInWords(d2.Month) + "-" + (d2.Year - 1);

            }

        }

        else if (this.cmbOption.SelectedIndex == 4)
        {
            this.lblFromDt.Enabled = false;
            this.lblToDt.Enabled = false;
            curDate = DateTime.Today;

            // Option 4 is the current Sunday-to-Saturday week; DayOfWeek counts Sunday as 0, so on
            // a Wednesday (3) it goes back 3 days and forward 6 - 3 = 3 days.
            int currentDayOfWeek = (int)curDate.DayOfWeek;
            int saturdayOffSet = DayOfWeek.Saturday - curDate.DayOfWeek;
            DateTime week_sun = curDate.Subtract(new TimeSpan(currentDayOfWeek, 0, 0, 0));
            DateTime week_sat = curDate.Add(new TimeSpan(saturdayOffSet, 0, 0, 0));
            this.lblFromDt.Text = week_sun.ToString("dd-MMM-yyyy");
            this.lblToDt.Text = week_sat.ToString("dd-MMM-yyyy");

        }
        else if (this.cmbOption.SelectedIndex == 5)
        {
            this.lblFromDt.Enabled = false;
            this.lblToDt.Enabled = false;
            curDate = DateTime.Today;
            int currentDayOfWeek = (int)curDate.DayOfWeek;
            // Option 5 is the previous week, whose Sunday is seven days before this week's Sunday
            // and whose Saturday is six days after that.
            DateTime week_sun1 = curDate.Subtract(new TimeSpan(currentDayOfWeek, 0, 0, 0));
            DateTime week_sun = week_sun1.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime week_sat = week_sun.Add(new TimeSpan(6, 0, 0, 0));
            this.lblFromDt.Text = week_sun.ToString("dd-MMM-yyyy");
            this.lblToDt.Text = week_sat.ToString("dd-MMM-yyyy");

        }

        else if (cmbOption.SelectedIndex == 6)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;

            // Option 6 clears both dates for manual entry; btnGo_Click then leaves the empty dates
            // out of the filter text.
            lblFromDt.Text = "";
            lblToDt.Text = "";
        }
        else if (cmbOption.SelectedIndex == 7)
        {
            // Option 7 prefills the fiscal year to date but leaves both dates enabled for editing.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;

            curDate = DateTime.Today;

            if (curDate.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + (curDate.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + obj.getMonthInWords(FirstMonth) + "-" + curDate.Year;
            }

            lblToDt.Text = curDate.Day + "-" + obj.getMonthInWords(curDate.Month) + "-" + curDate.Year;
        }
    }
    #region Class Level Variables
    /// <summary>
    /// Set only by cmbOption_SelectedIndexChanged from the FIRSTMONTH setting, before any date
    /// calculation uses it.
    /// </summary>
    int FirstMonth;


    /// <summary>
    /// Holds today's date, used only by Page_Load on first load to build the default range.
    /// </summary>
    System.DateTime datetime;
    #endregion //Class Level Variables
}
