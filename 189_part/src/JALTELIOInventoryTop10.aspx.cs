/*
 * Builds a "Top 10 Accounts" report page. On first load it fills distributor and segment dropdowns
 * for the signed-in user and sets a default period that starts at the financial-year start month.
 * Go runs the stored procedure with the chosen filters and renders the result as HTML in a label,
 * while Export runs the same procedure, writes the output to a file on the server and opens that
 * file in a popup. A dropdown counts as unselected when its text equals its label text minus the
 * last two characters; that filter is then sent as an empty string. The FIRSTMONTH setting, read
 * through getSettings, drives the financial-year ranges in Page_Load and in the period dropdown
 * handler.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.Odbc;


public partial class JALTELIOInventoryTop10 : System.Web.UI.Page
{
    #region Declaration
    GenClass dmGen = new GenClass();
     Report rpt = new Report();
    /// <summary>
    /// ODBC connection string, read again in every Page_Load because page fields do not survive a
    /// postback; btnGo_Click and btnExportExcel_Click pass it to their data adapters.
    /// </summary>
    string connectionString = "";
    string itemClassificationId = "";
    string divisionId = "";
    String strUserId = "";
    string strAreaId = "";
    string query = "";
    string distributorId = "";
    /// <summary>
    /// Extra " and ..." clause built from the session criteria and appended to the segment query;
    /// it is empty when no criteria are set.
    /// </summary>
    string appendQuery = "";
    Export exp = new Export();
    DataSet ds = new DataSet();
    /// <summary>
    /// Replaced by a fresh connection on each getSettings call.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    /// <summary>
    /// Holds the selected distributor value, not its display text, or an empty string when the
    /// placeholder is selected.
    /// </summary>
    string distributorName = "";
    /// <summary>
    /// Holds the selected segment value, or an empty string when the placeholder is selected.
    /// </summary>
    string divisionName = "";
    string excelHtml = "";
    string itemClassificationCriteria = "";
    private DateTime datetime;
    /// <summary>
    /// Only set during the requests that compute the financial-year dates, so it is read again from
    /// settings wherever it is needed.
    /// </summary>
    int FirstMonth;  

    #endregion Declaration

    /// <summary>
    /// Doubles each single quote so the value can be placed inside a quoted SQL literal: O'Neil
    /// becomes O''Neil. A null value becomes an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    #region Pageload
    /// <summary>
    /// Page_Load event is to call the methods/procedures when the page load event is triggered. 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];        
        string sqlconn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // These casts yield null when a session key is missing; the stored-procedure calls turn
        // null user and classification values into empty strings.
        strUserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        itemClassificationId = (string)Session["SelDevision"];
        itemClassificationCriteria = (string)(Session["ItemClassificationCriteria"]);
        // Dropdowns and the default period are built only on the first request; on postbacks the
        // controls keep their state through view state.
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");
            // The month number at which the financial year starts. If getSettings returns an empty
            // string, Convert.ToInt32 throws a FormatException.
            FirstMonth = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = System.DateTime.Today;            
            // With FirstMonth 4 and today in month 2 of year Y, the year has not reached its start
            // month yet, so the period starts 01-<month 4>-(Y-1); in month 6 it would start
            // 01-<month 4>-Y.
            if (datetime.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (datetime.Year - 1).ToString();
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + datetime.Year.ToString();
            }
            // The period ends today, so the default range is financial year to date.
            lblToDt.Text = datetime.Day.ToString() + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year.ToString();

            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                // Double quotes in the stored criteria become single quotes so the text works as
                // SQL string literals; the result is inserted into the query as raw SQL.
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            query = string.Empty;
            // If the user has no distributor row, ExecuteScalar returns null and Convert.ToString
            // turns it into an empty string, which is what gets stored in the session.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

            // The using block disposes the connection even if the query throws.
            using (SqlConnection sqlConn = new SqlConnection(sqlconn))
            {
            sqlConn.Open();

                using (SqlCommand sqlCmd = new SqlCommand(query, sqlConn))
                {
                    sqlCmd.CommandType = CommandType.Text;
                    sqlCmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(sqlCmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }

                sqlConn.Close();

            }

            query = string.Empty;
            // Lists validated distributors whose area lies under any area mapped to the user. An
            // AreaParentList row matches when its AreaParentId contains that mapped area id
            // anywhere in the text (LIKE '%id%').
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where "
                + "PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' "
                + "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSqlLiteral(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') "
                + "order by Distributor";
            ddlDistributor .DataSource = dmGen.FillCombo((ConfigurationSettings.AppSettings["ConnectionString"]).ToString(), "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // The placeholder is inserted after DataBind because binding replaces all items. The
            // handlers below compare against this exact text to tell that nothing was chosen.
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2).ToString());

            query = string.Empty;
            // The first segment list is not limited to one distributor; choosing a distributor
            // narrows it in ddlDistributor_SelectedIndexChanged.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where "
                + "PItem.DivisionId = DistributorDivisionVerification.DivisionId "
                + appendQuery + " "
                + "order by Name";
            ddlDivision.DataSource = dmGen.FillCombo((ConfigurationSettings.AppSettings["ConnectionString"]).ToString(), "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length-2).ToString());
        }
    }

    #endregion Pageload
    #region GetSettings
    /// <summary>
    /// Returns the Name column of the Settings row whose Id matches the trimmed argument. An
    /// OdbcException is caught and leaves the result as an empty string.
    /// </summary>
    public string getSettings(string Id)
    {
        string outValue = string.Empty;

        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcCommand cmd = null;
        OdbcDataReader odrSettings = default(OdbcDataReader);

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();


            // ODBC binds "?" markers by position, so the parameter name given below has no effect
            // on binding.
            String strSettings = "Select Name From Settings Where Id = ?";

            cmd = new OdbcCommand(strSettings, conn);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());

            odrSettings = cmd.ExecuteReader();
            odrSettings.Read();

            outValue = odrSettings["Name"].ToString();
        }
        catch (OdbcException ex)
        {
        }
        finally
        {
            // Closes the shared connection field on both success and failure.
            conn.Close();
            cmd.Dispose();
        }
        return outValue;
    }

    #endregion GetSettings

    #region BtnGo Click
    /// <summary>
    /// Get button click to get the data from the tables. Calling stored procedure for data.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Collects a caption of the chosen filters, such as "Distributor : X, Segment : Y, From
        // Date : ... and To Date : ...", which becomes the header text of the export.
        var sb = new StringBuilder();
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2).ToString())
        {
            distributorName = "";
        }
        else
        {
            distributorName = ddlDistributor.SelectedValue.ToString();
            sb.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
        }

        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length-2).ToString())
        {
            divisionName = "";
        }
        else
        {
            divisionName = ddlDivision.SelectedValue.ToString();
            sb.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
        }
        // The date labels are checked only for empty text; their content is passed through as
        // typed or generated.
        if (lblFromDt.Text != "")
        {
            sb.Append("From Date : " + lblFromDt.Text + " and ");
        }
        if (lblToDt.Text != "")
        {
            sb.Append("To Date : " + lblToDt.Text);
        }
        ds = new DataSet();

        // The six "?" markers are bound in the order the parameters are added below, so that order
        // must match the procedure's parameter order.
        OdbcDataAdapter dataAdapter = new OdbcDataAdapter
            ("EXEC prJALTELIOInventoryTop10 ?, ?, ?, ?, ?, ?", connectionString);
        dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
        dataAdapter.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? string.Empty);
        dataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName);
        dataAdapter.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionName);
        // Dates are sent as the displayed text, not as DateTime values, so the procedure has to
        // accept that text format.
        dataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
        dataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);

        // A CommandTimeout of zero means the command waits with no time limit.
        dataAdapter.SelectCommand.CommandTimeout = 0;
        // Records a progress marker in the session for error reporting.
        Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryTop10";
        // Fill opens and closes the connection itself when it is not already open.
        dataAdapter.Fill(ds);

        // The export button refreshes this cached result with the filters current at export
        // time.
        Session["ds"] = ds;

        // Export_Master_Excel returns markup, which is rendered directly in Label1 as the on-page
        // report.
        excelHtml = exp.Export_Master_Excel(((string)(Session["CompName"])), "Top 10 Accounts", sb.ToString(), "", "", ds, true, true);
        Label1.Text = excelHtml;
    }
    #endregion BtnGo Click

    #region Dropdown Selected Change Events
    /// <summary>
    /// Rebuilds the dependent lists after a distributor change. appendQuery is rebuilt here because
    /// field values from Page_Load are not kept on postbacks.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            // Choosing the placeholder again reloads the distributor list with the same user-area
            // filter as Page_Load, and leaves the segment list as it is.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where "
                    + "PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' "
                    + "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSqlLiteral(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') "
                    + "order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo((ConfigurationSettings.AppSettings["ConnectionString"]).ToString(), "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2).ToString());
            }
            else
            {

                query = string.Empty;
                // Limits segments to those linked to the selected distributor; the distributor
                // value is escaped and quoted as a literal.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where "
                    + "DistributorDivisionVerification.DistributorId = '" + EscapeSqlLiteral(ddlDistributor.SelectedValue.ToString()) + "' and "
                    + "PItem.DivisionId = DistributorDivisionVerification.DivisionId "
                    + appendQuery + " "
                    + "order by Name";
                ddlDivision.DataSource = dmGen.FillCombo((ConfigurationSettings.AppSettings["ConnectionString"]).ToString(), "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length-2).ToString());
            }
        }
        catch (Exception ex)
        {

        }
    }
    #endregion Dropdown Selected Change Events

    #region btnExportExcel Click
    /// <summary>
    /// Repeats the Go query with the filters current at click time, then writes the export output
    /// to a server file and opens it in a browser popup.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strfile = string.Empty;
        string strpath = string.Empty;
        string fileExtension = string.Empty;
        // Session markers that record where an error happened for later reporting.
        Session["ErrorLocation"] = "Error in JALTELIOInventryTop10.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";
        try
        {
            // A missing session value becomes an empty string, so the file name would end with a
            // bare ".".
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name joins the login id, a fixed label and a timestamp. The format
            // "yyyyMMMddhhmmss" uses the abbreviated month name and the 12-hour "hh", and parsing
            // back DateTime.Now.ToString() drops fractions of a second.
            strfile = (string)(Session["LoginId"]) + "_Top_10_Accounts_" + (DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss") + "." + fileExtension;
            var sb = new StringBuilder();
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length-2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                sb.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length-2).ToString())
            {
                divisionName = "";
            }
            else
            {
                divisionName = ddlDivision.SelectedValue.ToString();
                sb.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            if (lblFromDt.Text != "")
            {
                sb.Append("From Date : " + lblFromDt.Text + " and ");
            }
            if (lblToDt.Text != "")
            {
                sb.Append("To Date : " + lblToDt.Text);
            }

            // Runs the same procedure call as btnGo_Click, so both buttons produce the same data
            // for the same filters.
            ds = new DataSet();
            OdbcDataAdapter dataAdapter = new OdbcDataAdapter
                ("EXEC prJALTELIOInventoryTop10 ?, ?, ?, ?, ?, ?", connectionString);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? string.Empty);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionName);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
            dataAdapter.SelectCommand.CommandTimeout = 0;
            dataAdapter.Fill(ds);
            Session["ds"] = ds;

            string DisplayText = string.Empty;
            DisplayText = exp.Export_Master_Excel(((string)(Session["CompName"])), "Top 10 Accounts", sb.ToString(), "", "", ds, true, true);
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // MapPath resolves the bare file name against the page's folder, so the file is
            // written next to the page.
            strpath = Server.MapPath(strfile);

            exp.AddExcelObject(strpath, DisplayText, fileExtension);
            // The popup opens the same relative file name that was just written, so the browser
            // fetches it from the page's folder.
            string popupScript = "<script language=JavaScript>window.open('" + strfile + "', 'Top 10 Accounts','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The fixed key ensures the popup script is registered at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged; any other exception propagates to the page.
            exp.WriteToLog("btnExportExcel_Click()", ex.ToString());
        }
    }
    #endregion btnExportExcel Click

    #region DropDown Selection
    /// <summary>
    /// Sets the From and To texts for the chosen period option and enables or disables the two date
    /// controls. This local rpt hides the field of the same name.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report rpt = new Report();
        DateTime dtToday = System.DateTime.Today;
        DateTime dtFromDate;
        String strFirstMonth = getSettings("FIRSTMONTH");
        // int.Parse throws if the FIRSTMONTH setting is empty or not a number.
        FirstMonth = int.Parse(strFirstMonth);
        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            // Option 0 is the current month, running from day 1 to the month's last day.
            dtFromDate = new DateTime(dtToday.Year, dtToday.Month, 1);
            this.lblFromDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month) + "-" + dtFromDate.Year;

            // Adding a month to day 1 and going back one day lands on the last day of the current
            // month.
            dtFromDate = dtFromDate.AddMonths(1);
            dtFromDate = dtFromDate.AddDays(-1);
            this.lblToDt.Text = DateTime.DaysInMonth(dtFromDate.Year, dtFromDate.Month) + "-" + rpt.getMonthInWords(dtFromDate.Month) + "-" + dtFromDate.Year;
        }
        else if (cmbOption.SelectedIndex == 1)
        {
            // Option 1 is financial year to date, computed the same way as the default in
            // Page_Load.
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dtFromDate = System.DateTime.Today;
            if (dtFromDate.Month < FirstMonth)
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtFromDate.Year - 1);
            }
            else
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtFromDate.Year;
            }
            this.lblToDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month) + "-" + dtFromDate.Year;

        }
        else if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            // Option 2 is the previous month. January wraps to December of the year before.
            dtFromDate = new DateTime(dtToday.Year, dtToday.Month, 1);
            this.lblFromDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + (dtFromDate.Month == 1 ? Convert.ToString(dtFromDate.Year - 1) : dtFromDate.Year.ToString());

            dtFromDate = dtFromDate.AddMonths(1);
            dtFromDate = dtFromDate.AddDays(-1);
            // dtFromDate now holds the last day of the current month, so "Month - 1" selects the
            // previous month. In month 1 of year Y the range is 1-<month 12>-(Y-1) to 31-<month
            // 12>-(Y-1).
            this.lblToDt.Text = DateTime.DaysInMonth(dtFromDate.Year, dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + rpt.getMonthInWords(dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + (dtFromDate.Month == 1 ? Convert.ToString(dtFromDate.Year - 1) : dtFromDate.Year.ToString());
        }
        else if (cmbOption.SelectedIndex == 3)
        {
            //previous financial year
            lblFromDt.Enabled = false;
            // With FirstMonth 4 and today in month 2 of year Y, the current financial year began
            // in month 4 of Y-1, so the previous one starts 01-<month 4>-(Y-2).
            lblToDt.Enabled = false;

            dtFromDate = System.DateTime.Today;
            if (dtFromDate.Month < FirstMonth)
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dtFromDate.Year - 1) - 1);
            }
            else
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtFromDate.Year - 1);
            }
            if (dtFromDate.Month < FirstMonth)
            {
                DateTime firstKansasCityDay = new DateTime(dtFromDate.Year, FirstMonth, 1);
                // Subtracting 24 hours from day 1 of FirstMonth gives the last day of the month
                // before it. In the month-2 example that is the last day of month 3 of Y, shown
                // with year Y-1.
                TimeSpan dayBefore = new TimeSpan(24, 0, 0);
                DateTime time = firstKansasCityDay.Subtract(dayBefore);
                this.lblToDt.Text = time.Day + "-" + rpt.getMonthInWords(time.Month) + "-" + (time.Year - 1);
            }
            else
            {
                DateTime firstKansasCityDay = new DateTime(dtFromDate.Year + 1, FirstMonth, 1);
                TimeSpan dayBefore = new TimeSpan(24, 0, 0);
                DateTime time = firstKansasCityDay.Subtract(dayBefore);
                this.lblToDt.Text = time.Day + "-" + rpt.getMonthInWords(time.Month) + "-" + (time.Year - 1);
            }
        }
        else if (cmbOption.SelectedIndex == 4)
        {
            //current week
            lblFromDt.Enabled = false;
            // DayOfWeek counts Sunday as 0, so the week runs from Sunday to Saturday. On a
            // Wednesday (3) the range is today minus 3 days to today plus 3 days.
            lblToDt.Enabled = false;
            DateTime today = System.DateTime.Today;
            int todays4;
            int todays5;
            todays4 = (int)today.DayOfWeek;
            todays5 = 6 - (int)today.DayOfWeek;

            DateTime dtFromDate1 = (today.Subtract(new System.TimeSpan(todays4, 0, 0, 0)));
            DateTime dtToDate1 = today.Add(new System.TimeSpan(todays5, 0, 0, 0));
            // These branches format dates with "dd-MMM-yyyy", whose month abbreviation depends on
            // the current culture, while the other branches use getMonthInWords.
            this.lblFromDt.Text = dtFromDate1.ToString("dd-MMM-yyyy");
            this.lblToDt.Text = dtToDate1.ToString("dd-MMM-yyyy");
        }
        else if (cmbOption.SelectedIndex == 5)
        {
            //last week
            lblFromDt.Enabled = false;
            // Goes back to this week's Sunday, then back 7 more days and forward 6, which gives
            // the previous Sunday-to-Saturday week.
            lblToDt.Enabled = false;

            DateTime d7 = System.DateTime.Today;
            int todays6 = (int)d7.DayOfWeek;
            DateTime dfd1 = d7.Subtract(new System.TimeSpan(todays6, 0, 0, 0));
            DateTime dtd1 = dfd1.Subtract(new System.TimeSpan(7, 0, 0, 0));
            DateTime dad1 = dtd1.Add(new System.TimeSpan(6, 0, 0, 0));

            this.lblFromDt.Text = dtd1.ToString("dd-MMM-yyyy");
            this.lblToDt.Text = dad1.ToString("dd-MMM-yyyy");
        }
        else if (cmbOption.SelectedIndex == 6)
        {
            //Date Range
            lblFromDt.Enabled = true;
            // Option 6 enables both date controls and clears them for the user to fill in.
            lblToDt.Enabled = true;
            this.lblFromDt.Text = "";
            this.lblToDt.Text = "";
        }
        else if (cmbOption.SelectedIndex == 7)
        {
            //Date Range
            lblFromDt.Enabled = true;
            // Option 7 enables both date controls but prefills them with financial year to date.
            lblToDt.Enabled = true;

            dtFromDate = System.DateTime.Today;
            if (dtFromDate.Month < FirstMonth)
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtFromDate.Year - 1);
            }
            else
            {
                this.lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtFromDate.Year;
            }
            this.lblToDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month) + "-" + dtFromDate.Year;
        }
    }
    #endregion DropDown Selection
}
