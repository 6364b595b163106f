/*
 * Records, for each TSM and month, how many days went to six non-selling categories, kept as one
 * row in TSMPRODUCTIVITY. Every request opens the ODBC connection in Page_Load to read the
 * FIRSTMONTH setting. The first load also fills the TSM, month and year lists. Choosing a TSM,
 * month or year looks up the matching row, fills the six text boxes from it and enables Update
 * only when a row exists. Add and Update first run Summation, which turns blank boxes into zeros
 * and totals them, and refuse totals that are not below the chosen month's day count. ODBC errors
 * are written through Export.WriteToLog and the page carries on.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Data.Odbc;

#endregion

public partial class TSMProductivity : System.Web.UI.Page
{
    #region Member Variables
    /// <summary>
    /// Created anew in Page_Load on each request, which runs before any postback handler, so every
    /// handler can reopen it; each method that opens it also closes it in its finally block.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cm;
    OdbcDataAdapter oda;
    OdbcDataReader dr;
    OdbcTransaction dmlTran;
    DistributorClass dmDistributor = new DistributorClass();
    string strLoginId;
    Export exp = new Export();

    string query;
    string connection;
    GenClass genObj = new GenClass();
    /// <summary>
    /// Page members live for one request only, so count, year, days, Sum and recordFound are set
    /// and read within the same handler and carry nothing across postbacks.
    /// </summary>
    int count;
    DataSet dsCriteria;
    DataSet dsYear;

    DataTable dtCr;
    DataTable dtYear;

    /// <summary>
    /// Read from the settings row with id FIRSTMONTH on every request; NextMonth is that value plus
    /// two.
    /// </summary>
    int FirstMonth;
    int NextMonth;
    int Sum;
    int year;
    int days;
    bool recordFound;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // For an ODBC connection a timeout of zero means opening waits without a time limit.
            con.ConnectionTimeout = 0;
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            con.Open();

            OdbcCommand cmdf1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);

            // ExecuteScalar returns the first column of the first row. With no FIRSTMONTH row it
            // returns null and the ToString call throws NullReferenceException, and non-numeric
            // text makes int.Parse throw FormatException; neither is caught by the OdbcException
            // handler.
            FirstMonth = int.Parse(cmdf1.ExecuteScalar().ToString());
            NextMonth = FirstMonth + 2;

            if (!this.Page.IsPostBack)
            {
                // Update stays off until a lookup finds an existing row for the selected TSM and
                // month.
                btnUpdate.Enabled = false;

                // Runs before the month and year lists are filled, and also clears the six text
                // boxes.
                fillCombo();

                ToDateFillMonth();

                // Selects the current month's abbreviation, which ToDateFillMonth has just added
                // as the list's second item using the same culture format.
                ddlMonth.SelectedValue = DateTime.Now.ToString("MMM");

                // Only years that have sales vouchers are offered, in ascending order; the current
                // year is then selected from them.
                query = "select distinct YEAR(voucherdate) as year from sales order by year";
                dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", query);
                dtYear = dsYear.Tables["Year"];

                ddlYear.DataSource = dtYear;
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();

                ddlYear.SelectedValue = DateTime.Today.Year.ToString();





            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :Page_Load()", odbcex.ToString());
        }
        finally
        {
            // Closed at the end of Page_Load; postback handlers run after this and open the
            // connection again.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in TSMProductivity.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";

        try
        {

            

            query = "";
            // Offers users of type '2' who appear in TSMHIERARCHY and are among the children
            // fnGetUserChildren returns for the logged-in user. The login id is joined into the
            // SQL text, so its single quotes are doubled, and a missing session value becomes an
            // empty string.
            query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select TSMId from TSMHIERARCHY) and usermaster.id in (select usercode from fnGetUserChildren('" + (strLoginId ?? "").Replace("'", "''") + "'))  order by Name";

            
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
            dtCr = dsCriteria.Tables["Criteria"];

            Session["dtCra"] = dtCr;

            ddlTSMName.DataSource = dtCr;
            ddlTSMName.DataTextField = "Name";
            ddlTSMName.DataValueField = "Id";
            ddlTSMName.DataBind();
            // Inserting a plain string makes an item whose text and value are both Select TSM,
            // which is the value the handlers compare against to detect that no TSM is chosen.
            ddlTSMName.Items.Insert(0, "Select TSM");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :fillCombo()", ex.ToString());
        }
        // Sits after the try block, so the text boxes are cleared even when the query failed and
        // was logged.
        clearField();
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            string strMon = ddlMonth.SelectedValue.ToString();
            // Parsing the abbreviation with a fixed day and year serves only to get the month
            // number. DateTime.Parse uses the current culture, the same one that produced the MMM
            // text in ToDateFillMonth.
            int iMonthNo = DateTime.Parse("01-" + strMon + "-2012").Month;
            // The year comes from the year list. days is the length of that month in that year,
            // for example 29 for February in a leap year.
            year = DateTime.Parse("01-" + strMon + "-" + ddlYear.SelectedValue.ToString()).Year;
            days = DateTime.DaysInMonth(year, iMonthNo);

            // Must run before the checks so that blanks count as zero and Sum is current.
            // Non-numeric text makes int.Parse throw FormatException, which the OdbcException
            // catch does not handle.
            Summation();

            // This check comes after Summation, so blank boxes already show 0 even when the
            // message below is displayed.
            if (ddlTSMName.SelectedValue.ToString() == "Select TSM")
            {
                lblErrorMsg.Text = "Please select TSM Name.";
            }
            else if (Sum >= days)
            {
                // Reached when the six boxes add up to the month's day count or more. For example,
                // 10+5+5+5+3+2 = 30 in a 30-day month is refused, because the test is Sum >= days.
                lblErrorMsg.Text = "Sum is greater than no of days.";
            }
            else
            {
                DateTime dtCurrent = DateTime.Today;
                // Keeps today's day number but clamps it to the chosen month's length, so day 31
                // with a 30-day chosen month gives day 30. Only the month and year matter to the
                // queries below.
                DateTime currentDt = new DateTime(year, iMonthNo, Math.Min(dtCurrent.Day, DateTime.DaysInMonth(year, iMonthNo)));
                string strCurrent = currentDt.ToString("dd-MMM-yyyy");


                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                // ODBC placeholders are positional: parameter names are ignored, and the order of
                // the AddWithValue calls must match the order of the ? marks. The same date string
                // feeds both the month and the year comparison.
                cm = new OdbcCommand("select count(*) from TSMPRODUCTIVITY where tsmid= ? and month(monthyear)= month(CONVERT(datetime, ?, 103)) and YEAR(monthyear) = YEAR(CONVERT(datetime, ?, 103))", con);
                cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue.ToString());
                cm.Parameters.AddWithValue("@month", strCurrent.ToString());
                cm.Parameters.AddWithValue("@year", strCurrent.ToString());
                // count(*) comes back as an int, so the direct cast holds. A positive count means
                // this TSM already has a row for that month and year.
                count = (int)cm.ExecuteScalar();
                con.Close();

                if (count > 0)
                {
                    lblErrorMsg.Text = "Current Month entry already exists.";
                }
                if (count == 0)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    con.Open();

                    // No column list is given, so the eight values must follow the table's column
                    // order: TSM id, the date string, then the six day counts as typed, with
                    // blanks already turned into 0.
                    cm = new OdbcCommand("INSERT INTO TSMPRODUCTIVITY VALUES(?,?,?,?,?,?,?,?)", con);
                    cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue.ToString());
                    cm.Parameters.AddWithValue("@monthyear", strCurrent.ToString());
                    cm.Parameters.AddWithValue("@miscunavailable", txtMiscUnavail.Text);
                    cm.Parameters.AddWithValue("@planningadmin", txtPlanAdmin.Text);
                    cm.Parameters.AddWithValue("@govermentadmin", txtGovtAdmin.Text);
                    cm.Parameters.AddWithValue("@projects", txtProject.Text);
                    cm.Parameters.AddWithValue("@sick", txtDaysSick.Text);
                    cm.Parameters.AddWithValue("@trainingdevelopment", txtDaysTrainingDev.Text);
                    cm.ExecuteNonQuery();
                    con.Close();
                    // Clears the boxes after a successful insert; the dropdowns keep their
                    // selections.
                    clearField();
                    lblErrorMsg.Text = "Productivity information inserted successfully.";
                    lblErrorMsg.ForeColor = System.Drawing.Color.Blue;
                }
            }
        }
        catch (OdbcException odbc)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :btnAdd_Click()", odbc.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    private void clearField()
    {
        txtMiscUnavail.Text = "";
        txtDaysSick.Text = "";
        txtDaysTrainingDev.Text = "";
        txtGovtAdmin.Text = "";
        txtPlanAdmin.Text = "";
        txtProject.Text = "";
    }
    /// <summary>
    /// Overwrites the six day counts in the selected TSM's row for the chosen month and year. It
    /// relies on btnUpdate being enabled only after a lookup handler found such a row.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            string strMon = ddlMonth.SelectedValue.ToString();
            int iMonthNo = DateTime.Parse("01-" + strMon + "-2012").Month;
            year = DateTime.Parse("01-" + strMon + "-" + ddlYear.SelectedValue.ToString()).Year;
            days = DateTime.DaysInMonth(year, iMonthNo);

            Summation();
            if (Sum >= days)
            {
                lblErrorMsg.Text = "Sum is greater than no of days.";
            }
            else
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();

                // Unlike the add path, month and year are passed as the numbers iMonthNo and year.
                // The nine values follow the ? order: the six counts, then TSM id, month and year.
                cm = new OdbcCommand("Update TSMPRODUCTIVITY set MISCUNAVAILABLEDAYS=?, PLANNINGADMINDAYS = ?, GOVERMENTADMINDAYS =?, PROJECTSDAYS=?, SICKDAYS = ?, TRAININGDEVELOPMENTDAYS = ? where TSMID = ? and month(monthyear) = ? and YEAR(monthyear) = ?", con);
                cm.Parameters.AddWithValue("@miscunavailable", txtMiscUnavail.Text);
                cm.Parameters.AddWithValue("@planningadmin", txtPlanAdmin.Text);
                cm.Parameters.AddWithValue("@govermentadmin", txtGovtAdmin.Text);
                cm.Parameters.AddWithValue("@projects", txtProject.Text);
                cm.Parameters.AddWithValue("@sick", txtDaysSick.Text);
                cm.Parameters.AddWithValue("@trainingdevelopment", txtDaysTrainingDev.Text);
                cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue);
                cm.Parameters.AddWithValue("@month", iMonthNo);
                cm.Parameters.AddWithValue("@year", year);
                cm.ExecuteNonQuery();
                cm.Dispose();
                con.Close();

                lblErrorMsg.Text = "Productivity information updated successfully.";
                lblErrorMsg.ForeColor = System.Drawing.Color.Blue;
            }
        }
        catch (OdbcException odbc)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :btnUpdate_Click()", odbc.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Always works on the current calendar month, whatever the month and year lists show. It
    /// displays that month's weekday count and loads the TSM's row for the month if one exists.
    /// </summary>
    protected void ddlTSMName_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            btnAdd.Enabled = true;
            DateTime dtCurrent = DateTime.Today;
            DateTime currentDt = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day);
            string strCurrent = currentDt.ToString("dd-MMM-yyyy");

            lblErrorMsg.Text = "";

            // Clearing first means a TSM with no row for the month shows empty boxes instead of
            // the previous TSM's values.
            clearField();

            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            con.Open();

            cm = new OdbcCommand();
            // The date string comes from the server clock, not from user input, and is spliced
            // into the SQL. The function's result must be an SQL int for the direct cast below to
            // hold.
            cm.CommandText = "SELECT dbo.fnDaysInMonthExcludingWeekends(YEAR(CONVERT(datetime, '" + strCurrent.ToString() + "', 103)),month(CONVERT(datetime, '" + strCurrent.ToString() + "', 103)))";
            cm.Connection = con;
            count = (int)cm.ExecuteScalar();
            con.Close();

            // A zero or negative result leaves lblCount with whatever text it already had.
            if (count > 0)
            {
                lblCount.Text = " " + count.ToString() + " days.";
            }

            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            con.Open();

            cm = new OdbcCommand();
            cm.CommandText = "SELECT * FROM TSMPRODUCTIVITY where TSMID = ? and month(monthyear)= month(CONVERT(datetime, ?, 103)) and YEAR(monthyear) = YEAR(CONVERT(datetime, ?, 103))";
            cm.Connection = con;
            cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue.ToString());
            cm.Parameters.AddWithValue("@month", strCurrent.ToString());
            cm.Parameters.AddWithValue("@year", strCurrent.ToString());
            dr = cm.ExecuteReader();
            recordFound = false;
            if (dr.HasRows)
            {
                // If several rows match, the last one read wins, because each pass overwrites the
                // same controls.
                while (dr.Read())
                {
                    string strDate = dr["MONTHYEAR"].ToString();
                    DateTime dtDate = Convert.ToDateTime(strDate);

                    // Moves the lists to the month and year stored in the row that was found.
                    ddlMonth.SelectedValue = dtDate.ToString("MMM");
                    ddlYear.SelectedValue = dtDate.ToString("yyyy");

                    txtMiscUnavail.Text = dr["MISCUNAVAILABLEDAYS"].ToString();
                    txtPlanAdmin.Text = dr["PLANNINGADMINDAYS"].ToString();
                    txtGovtAdmin.Text = dr["GOVERMENTADMINDAYS"].ToString();
                    txtProject.Text = dr["PROJECTSDAYS"].ToString();
                    txtDaysSick.Text = dr["SICKDAYS"].ToString();
                    txtDaysTrainingDev.Text = dr["TRAININGDEVELOPMENTDAYS"].ToString();

                    recordFound = true;
                }
            }


            // Update becomes available only when this TSM has a row for the month just looked up,
            // which is what btnUpdate_Click relies on.
            if (recordFound == false)
            {
                btnUpdate.Enabled = false;
            }
            else
                btnUpdate.Enabled = true;

            con.Close();

        }
        catch (OdbcException odbc)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :ddlTSMName_SelectedIndexChanged()", odbc.ToString());

        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }


    }

    /// <summary>
    /// Clears the same six boxes as clearField.
    /// </summary>
    protected void txtDate_TextChanged(object sender, EventArgs e)
    {
        txtMiscUnavail.Text = "";
        txtDaysSick.Text = "";
        txtDaysTrainingDev.Text = "";
        txtGovtAdmin.Text = "";
        txtPlanAdmin.Text = "";
        txtProject.Text = "";
    }
    /// <summary>
    /// Rebuilds the month list with exactly two entries, last month then this month (i = -1 and 0),
    /// as abbreviations in the current culture. Entries can therefore be made only for those two
    /// months; the year is chosen separately in ddlYear.
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        for (int i = -1; i < 1; i++)
        {
            ddlMonth.Items.Add(DateTime.Now.AddMonths(i).ToString("MMM"));
        }
    }

    /// <summary>
    /// Writes 0 back into any blank box, so the same zeros are later sent to the database, then
    /// totals the six boxes into Sum. For example, 2, blank, 1, 3, blank, 4 gives Sum 10 and leaves
    /// two boxes showing 0.
    /// </summary>
    private void Summation()
    {
        if (string.IsNullOrEmpty(txtMiscUnavail.Text))
        {
            txtMiscUnavail.Text = "0";
        }
        if (string.IsNullOrEmpty(txtPlanAdmin.Text))
        {
            txtPlanAdmin.Text = "0";
        }
        if (string.IsNullOrEmpty(txtGovtAdmin.Text))
        {
            txtGovtAdmin.Text = "0";
        }
        if (string.IsNullOrEmpty(txtProject.Text))
        {
            txtProject.Text = "0";
        }
        if (string.IsNullOrEmpty(txtDaysSick.Text))
        {
            txtDaysSick.Text = "0";
        }
        if (string.IsNullOrEmpty(txtDaysTrainingDev.Text))
        {
            txtDaysTrainingDev.Text = "0";
        }
        Sum = int.Parse(txtMiscUnavail.Text) + int.Parse(txtPlanAdmin.Text) + int.Parse(txtGovtAdmin.Text) + int.Parse(txtProject.Text) + int.Parse(txtDaysSick.Text) + int.Parse(txtDaysTrainingDev.Text);
    }
    /// <summary>
    /// Looks up the selected TSM's row for the chosen month and year, then fills the boxes and sets
    /// Update's state the same way as the TSM handler.
    /// </summary>
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            if (ddlTSMName.SelectedValue.ToString() == "Select TSM")
            {
                lblErrorMsg.Text = "Please select TSM Name.";
            }
            else
            {
                DateTime dtCurrent = DateTime.Today;
                DateTime currentDt = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day);
                // The query reads only the month from strCurrent and only the year from stryear.
                // stryear uses day 01, today's month and the selected year, whose digits are
                // copied literally into the format.
                string strCurrent = currentDt.ToString("01-" + ddlMonth.SelectedValue.ToString() + "-yyyy");
                string stryear = currentDt.ToString("01-MMM-" + ddlYear.SelectedValue.ToString());

                lblErrorMsg.Text = "";

                clearField();

                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();

                cm = new OdbcCommand();
                cm.CommandText = "SELECT * FROM TSMPRODUCTIVITY where TSMID = ? and month(monthyear)= month(CONVERT(datetime, ?, 103)) and YEAR(monthyear) = YEAR(CONVERT(datetime, ?, 103))";
                cm.Connection = con;
                cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue.ToString());
                cm.Parameters.AddWithValue("@month", strCurrent.ToString());
                cm.Parameters.AddWithValue("@year", stryear.ToString());
                dr = cm.ExecuteReader();
                recordFound = false;

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        string strDate = dr["MONTHYEAR"].ToString();
                        DateTime dtDate = Convert.ToDateTime(strDate);
                        ddlMonth.SelectedValue = dtDate.ToString("MMM");
                        ddlYear.SelectedValue = dtDate.ToString("yyyy");
                        txtMiscUnavail.Text = dr["MISCUNAVAILABLEDAYS"].ToString();
                        txtPlanAdmin.Text = dr["PLANNINGADMINDAYS"].ToString();
                        txtGovtAdmin.Text = dr["GOVERMENTADMINDAYS"].ToString();
                        txtProject.Text = dr["PROJECTSDAYS"].ToString();
                        txtDaysSick.Text = dr["SICKDAYS"].ToString();
                        txtDaysTrainingDev.Text = dr["TRAININGDEVELOPMENTDAYS"].ToString();

                        recordFound = true;
                    }
                }

                // Update stays disabled when the chosen month and year have no row, so only Add
                // can create one.
                if (recordFound == false)
                {
                    btnUpdate.Enabled = false;
                }
                else
                    btnUpdate.Enabled = true;

                con.Close();
            }
        }
        catch (OdbcException odbc)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :ddlMonth_SelectedIndexChanged()", odbc.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Runs the same lookup as ddlMonth_SelectedIndexChanged, raised when the year changes instead
    /// of the month.
    /// </summary>
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlTSMName.SelectedValue.ToString() == "Select TSM")
            {
                lblErrorMsg.Text = "Please select TSM Name.";
            }
            else
            {
                DateTime dtCurrent = DateTime.Today;
                DateTime currentDt = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day);
                string strCurrent = currentDt.ToString("01-" + ddlMonth.SelectedValue.ToString() + "-yyyy");
                string stryear = currentDt.ToString("01-MMM-" + ddlYear.SelectedValue.ToString());

                lblErrorMsg.Text = "";

                clearField();

                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();

                cm = new OdbcCommand();
                cm.CommandText = "SELECT * FROM TSMPRODUCTIVITY where TSMID = ? and month(monthyear)= month(CONVERT(datetime, ?, 103)) and YEAR(monthyear) = YEAR(CONVERT(datetime, ?, 103))";
                cm.Connection = con;
                cm.Parameters.AddWithValue("@tsmid", ddlTSMName.SelectedValue.ToString());
                cm.Parameters.AddWithValue("@month", strCurrent.ToString());
                cm.Parameters.AddWithValue("@year", stryear.ToString());
                dr = cm.ExecuteReader();
                recordFound = false;

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        string strDate = dr["MONTHYEAR"].ToString();
                        DateTime dtDate = Convert.ToDateTime(strDate);
                        ddlMonth.SelectedValue = dtDate.ToString("MMM");
                        ddlYear.SelectedValue = dtDate.ToString("yyyy");
                        txtMiscUnavail.Text = dr["MISCUNAVAILABLEDAYS"].ToString();
                        txtPlanAdmin.Text = dr["PLANNINGADMINDAYS"].ToString();
                        txtGovtAdmin.Text = dr["GOVERMENTADMINDAYS"].ToString();
                        txtProject.Text = dr["PROJECTSDAYS"].ToString();
                        txtDaysSick.Text = dr["SICKDAYS"].ToString();
                        txtDaysTrainingDev.Text = dr["TRAININGDEVELOPMENTDAYS"].ToString();

                        recordFound = true;
                    }
                }

                if (recordFound == false)
                {
                    btnUpdate.Enabled = false;
                }
                else
                    btnUpdate.Enabled = true;

                con.Close();
            }
        }
        catch (OdbcException odbc)
        {
            exp.WriteToLog("TSMProductivity.aspx.cs :ddlYear_SelectedIndexChanged()", odbc.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}
