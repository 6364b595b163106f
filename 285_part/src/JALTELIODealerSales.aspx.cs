/*
 * Builds a dealer-wise sales value report: the user picks a distributor, a division and a date
 * range, a stored procedure is run over ODBC, and the rows are rendered as HTML through Export. On
 * the first request Page_Load sets the date labels to the current month, saves the user's own
 * distributor id in session and fills both drop-downs. Choosing a distributor limits the division
 * list to that distributor. btnGo_Click keeps its DataSet in Session["ds"], and
 * btnExportExcel_Click writes whatever DataSet Go last stored to a file.
 * cmbOption_SelectedIndexChanged rewrites the from/to labels for preset periods, taking the first
 * month of the financial year from the FIRSTMONTH setting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;

public partial class JALTELIODealerSales : System.Web.UI.Page
{
    DateTime datetime;
    /// <summary>
    /// Month number (1–12) read from the FIRSTMONTH setting in cmbOption_SelectedIndexChanged and
    /// compared with today's month to decide which calendar year a financial year started in.
    /// </summary>
    int FirstMonth;
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    /// <summary>
    /// ODBC connection string, read again on every Page_Load because page fields start fresh on
    /// each request; btnGo_Click relies on it.
    /// </summary>
    string connectionString = "";
    String strUserId = string.Empty;
    String strAreaId = string.Empty;
    string query = string.Empty;
    string divisionId = string.Empty;
    string distributorId = string.Empty;
    string itemClassificationCriteria = string.Empty;
    Export exp = new Export();
    DataSet ds = new DataSet();
    OdbcConnection conn = new OdbcConnection();
    string distributorName = string.Empty;
    string excelHtml = string.Empty;
    string itemClassificationId = string.Empty;
    /// <summary>
    /// Either empty or " and " followed by the session's item classification criteria, with double
    /// quotes turned into single quotes; it is appended to the division queries.
    /// </summary>
    string appendQuery = string.Empty;

    /// <summary>
    /// Doubles single quotes so the value can sit inside a '...' SQL literal, for example O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {

        Report rpt = new Report();
        DateTime today = System.DateTime.Today;
        // Two connection strings are used: the ODBC one for the combos and the report, and
        // SqlConnectionString for the SqlClient distributor lookup below.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        DateTime dt;
        string connectionString1 = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Session values are reread on every request, postbacks included, so the click handlers
        // see them too; a missing key casts to null.
        strUserId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        itemClassificationId = (string)(Session["SelDevision"]);
        itemClassificationCriteria = (string)(Session["ItemClassificationCriteria"]);
        

        // Lists and date labels are filled only on the first request, so a postback does not
        // rebind the lists and wipe the user's selections.
        if (!Page.IsPostBack)
        {

            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            // From is the first of the current month. To is found by adding a month and stepping
            // back a day, then printing DaysInMonth for that month; in a leap-year February this
            // prints 29.
            dt = new System.DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            dt = (dt.AddMonths(1));
            dt = dt.AddDays(-1);
            lblToDt.Text =  System.DateTime.DaysInMonth(dt.Year, dt.Month) + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace('"', '\'').ToString();
            }
            query = string.Empty;
            // Looks up the distributor tied to the logged-in user with a parameterized query;
            // Session["UserId"] must be set, since ToString is called on it. If there is no row,
            // Convert.ToString turns the null result into an empty string, which is then stored in
            // session.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (var Connection = new System.Data.SqlClient.SqlConnection(connectionString1))
            {
                Connection.Open();
                using (var command = new System.Data.SqlClient.SqlCommand(query, Connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(command.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();

                }

                Connection.Close();
            }
            query = string.Empty;

            // Lists only distributors with a validated division row whose area appears in
            // AreaParentList under one of the user's mapped areas, matched by AreaParentId
            // containing the area id as a substring; distinct removes the duplicates the join with
            // one row per division creates.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlQuote(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
           
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // The placeholder item is the label text minus its last two characters. Every handler
            // detects "nothing chosen" by comparing SelectedItem with this same substring, so the
            // two must stay in step.
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());
            query = string.Empty;
            // With no distributor chosen yet, divisions are limited only by having a verification
            // row and by appendQuery.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
            ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());



        }



    }

    /// <summary>
    /// Returns the Name column of the first Settings row with the trimmed Id, using a positional
    /// ODBC parameter. On an OdbcException it returns an empty string;
    /// cmbOption_SelectedIndexChanged int.Parse's the result, so an empty value would raise
    /// FormatException there. It assigns the shared conn field, which the finally block closes.
    /// </summary>
    public string getSettings(string Id)
    {
        string x = string.Empty;
        string connString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand Cmd = null;
        OdbcDataReader DtrObj = null;
        try
        {
            conn = new OdbcConnection(connString);
            conn.Open();
            String sql = "Select Name From Settings Where Id = ?";
            Cmd = new OdbcCommand(sql, conn);
            Cmd.Parameters.AddWithValue("Id", Id.Trim());
            DtrObj = Cmd.ExecuteReader();
            DtrObj.Read();
            x = DtrObj["Name"].ToString();

        }
        catch (OdbcException ex)
        {

        }
        finally
        {
            conn.Close();
            if (Cmd != null)
            {
                Cmd.Dispose();
            }
        }
        return x;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {

        StringBuilder SB = new StringBuilder();

        // When the placeholder is selected, an empty distributor id goes to the procedure;
        // otherwise SelectedValue, which is the DistributorId, goes to it and the visible name is
        // added to the criteria text.
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
        {
            distributorName = "";
        }
        else
        {
            distributorName = ddlDistributor.SelectedValue.ToString();

            // SB collects a readable criteria line, for example "Distributor : X , Segment : Y,
            // From Date : A and To Date : B", which Export prints as the report subtitle.
            SB.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
        }
        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
        {
            divisionId = "";
        }
        else
        {
            divisionId = ddlDivision.SelectedValue.ToString();
            SB.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
        }
        if (lblFromDt.Text != "")
        {
            SB.Append("From Date : " + lblFromDt.Text + " and ");
        }
        if (lblToDt.Text != "")
        {
            SB.Append("To Date : " + lblToDt.Text);
        }
        ds = new DataSet();
        // ODBC binds ? markers by position, not by name, so the six AddWithValue calls must stay
        // in the procedure's parameter order. Null session values are sent as empty strings, and a
        // CommandTimeout of 0 means no time limit.
        OdbcDataAdapter OODA = new OdbcDataAdapter("EXEC prJALTELIODealerSales ?, ?, ?, ?, ?, ?", connectionString);
        {
            OODA.SelectCommand.Parameters.AddWithValue("UserId", strUserId ?? string.Empty);
            OODA.SelectCommand.Parameters.AddWithValue("ItemClassificationId", itemClassificationId ?? string.Empty);
            OODA.SelectCommand.Parameters.AddWithValue("DistributorId", distributorName);
            OODA.SelectCommand.Parameters.AddWithValue("DivisionId", divisionId);
            OODA.SelectCommand.Parameters.AddWithValue("FromDate", lblFromDt.Text);
            OODA.SelectCommand.Parameters.AddWithValue("ToDate", lblToDt.Text);
            OODA.SelectCommand.CommandTimeout = 0;
            // The ErrorPosition session value is set just before the long-running Fill, so it
            // shows how far the request got.
            Session["ErrorPosition"] = "After EXEC prJALTELIODealerSales";
            OODA.Fill(ds);
        }
        // The export button reads this session copy rather than running the procedure again.
        Session["ds"] = ds;
        excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Dealer wise Sales value", SB.ToString(), ""
       , "", ds, true, true);
        Label1.Text = excelHtml;
    }
    /// <summary>
    /// With the placeholder selected, the distributor list is rebound in full. Otherwise the
    /// division list is rebound to divisions validated for the chosen distributor, and the
    /// placeholder is put back at index 0 in either case. appendQuery is rebuilt first because page
    /// fields do not survive between requests.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if(string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace('"', '\'').ToString();
            }

            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlQuote(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());
            }
            else
            {
                query = string.Empty;
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + SqlQuote(ddlDistributor.SelectedValue.ToString()) + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery +" order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());
            }
        }
        catch (Exception ex)
        {

        }
        
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string File_Name_Str = string.Empty;
        string FileName = string.Empty;
        string strFileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in JNJABCDealerSales.aspx.cs :" +
           "Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";
        try
        {
            // The file name is LoginId, a fixed tag, a yyyyMMMddhhmmss timestamp and the session's
            // extension in lower case, so "XLS" gives ".xls".
            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            File_Name_Str = (string)Session["LoginId"] + "_Dealer_wise_Sales_value_"
                     + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;
            StringBuilder SB = new StringBuilder();
            // The criteria text is rebuilt from the current selections, while the rows come from
            // the DataSet saved by the last Go.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();

                SB.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                SB.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            if (lblFromDt.Text != "")
            {
                SB.Append("From Date : " + lblFromDt.Text + " and ");
            }
            if (lblToDt.Text != "")
            {
                SB.Append("To Date : " + lblToDt.Text);
            }


            string excelFileHtml = string.Empty;

            excelFileHtml = exp.Export_Master_Excel((string)Session["CompName"], "Dealer wise Sales value", SB.ToString(), ""
       , "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // MapPath places the file under the page's folder, so the same relative File_Name_Str
            // works as the URL the startup script opens. The script is registered once per request
            // under the key "clientScript".
            FileName = Server.MapPath(File_Name_Str);
            exp.AddExcelObject(FileName, excelFileHtml, strFileExtension);
            String strScript = "<script language=JavaScript>window.open('" + File_Name_Str + "', 'Dealer wise Sales value','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
           
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("btnExportExcel_Click()", oe.ToString());
        }
    }
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report rpt = new Report();
        DateTime today = System.DateTime.Today;
        DateTime dt;
        // Every option reads the setting first, so a Settings row with Id FIRSTMONTH holding a
        // month number must exist.
        string FMonth = getSettings("FIRSTMONTH");
        FirstMonth = int.Parse(FMonth);
        

        if (cmbOption.SelectedIndex == 0)// 0 For Current Month
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = new System.DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            dt = (dt.AddMonths(1));
            dt = dt.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dt.Year, dt.Month) + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            return;

        }
        // Current financial year runs to today. For example, with FirstMonth 4 and today in
        // February, the start is 01 of month 4 in the previous year; from May onward it is the
        // current year.
        if (cmbOption.SelectedIndex == 1) // 1 For Current FY
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = System.DateTime.Today;
            if (dt.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dt.Year) - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dt.Year);
            }
            lblToDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            return;

        }

        // Previous month, with January wrapping to month 12 of the year before. The To label takes
        // dt (last day of this month) and applies the same wrap, so in March it prints
        // DaysInMonth(year, 2), which is 28 or 29.
        if (cmbOption.SelectedIndex == 2) //2 For Last Month
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = new System.DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = dt.Day + "-" + rpt.getMonthInWords((dt.Month == 1) ? 12 : (dt.Month - 1)) + "-" + ((dt.Month == 1) ? (System.Convert.ToString(dt.Year - 1)) : ((dt.Year).ToString()));
            dt = (dt.AddMonths(1));
            dt = dt.AddDays(-1);
            lblToDt.Text = (System.DateTime.DaysInMonth(dt.Year, (dt.Month == 1) ? 12 : (dt.Month - 1))) + "-" + rpt.getMonthInWords((dt.Month == 1) ? 12 : (dt.Month - 1)) + "-" + ((dt.Month == 1) ? (System.Convert.ToString(dt.Year - 1)) : ((dt.Year).ToString()));

            return;

        }

        // Previous financial year. With FirstMonth 4 and today in February of year Y: the start is
        // 01-month 4-(Y-2), and the end is 1 April Y minus a day, 31 March, printed with year Y-1.
        // In June of Y: the start is 01-month 4-(Y-1), and the end is 31 March of Y+1 printed as
        // Y.
        if (cmbOption.SelectedIndex == 3) //3 For Last FY
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = System.DateTime.Today;
            if (dt.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dt.Year) - 1 - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dt.Year) - 1);
            }
            if (dt.Month < FirstMonth)
            {
                DateTime newdate = new System.DateTime(dt.Year, FirstMonth, 1);

                System.TimeSpan ts = new System.TimeSpan(24, 0, 0);
                DateTime result = newdate.Subtract(ts);
                lblToDt.Text = result.Day + "-" + rpt.getMonthInWords(result.Month) + "-" + (result.Year - 1);
            }
            else
            {
                DateTime newdate = new System.DateTime(dt.Year + 1, FirstMonth, 1);

                System.TimeSpan ts = new System.TimeSpan(24, 0, 0);
                DateTime result = newdate.Subtract(ts);
                lblToDt.Text = (result.Day) + "-" + rpt.getMonthInWords(result.Month) + "-" + (result.Year - 1);
            }
            return;

        }
        // Current week from Sunday to Saturday, since DayOfWeek numbers Sunday as 0. On a
        // Wednesday (3) it covers today-3 to today+3. The labels use the dd-MMM-yyyy format here,
        // unlike the other options.
        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = System.DateTime.Today;
            int currdayofweek = (int)dt.DayOfWeek;
            int nextdayofweek = (6 - (int)dt.DayOfWeek);
            DateTime startofweek = dt.Subtract(new System.TimeSpan(currdayofweek, 0, 0, 0));
            DateTime endofweek = dt.Add(new System.TimeSpan(nextdayofweek, 0, 0, 0));
            
            lblFromDt.Text = startofweek.ToString("dd-MMM-yyyy");
            lblToDt.Text = endofweek.ToString("dd-MMM-yyyy");
        }
        // Previous Sunday-to-Saturday week: this week's Sunday minus 7 days, plus 6 days for the
        // end.
        if (cmbOption.SelectedIndex == 5)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt = System.DateTime.Today;
            int currdayofweek = (int)dt.DayOfWeek;
            DayOfWeek dayof = dt.DayOfWeek;
            DateTime thisWeekStart = dt.Subtract(new System.TimeSpan(currdayofweek, 0, 0, 0));
            DateTime lastWeekStart = thisWeekStart.Subtract(new System.TimeSpan(7, 0, 0, 0));
            DateTime lastWeekEnd = lastWeekStart.Add(new System.TimeSpan(6, 0, 0, 0));
            
          
            lblFromDt.Text = lastWeekStart.ToString("dd-MMM-yyyy");
            lblToDt.Text = lastWeekEnd.ToString("dd-MMM-yyyy");
        }
        
        // Enables and clears both labels so the user types the range.
        if (cmbOption.SelectedIndex == 6) //6 For Period wise
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            return;

        }
        // Enables both labels for editing, prefilled with the current financial year up to today,
        // computed as in option 1.
        if (cmbOption.SelectedIndex == 7) //7 For Custom Period
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            dt = System.DateTime.Today;
            if (dt.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dt.Year) - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dt.Year);
            }
            lblToDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
            

        }

        
    }
}
