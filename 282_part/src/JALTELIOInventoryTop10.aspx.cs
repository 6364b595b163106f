/*
 * Builds a report page that filters by distributor, division and a date range, runs a stored
 * procedure for those filters, then shows and exports the result as a spreadsheet. Page_Load fills
 * both drop-downs on first load and sets a default range from the first month of the financial
 * year, read through getSettings, to today. The distributor handler narrows the division list and
 * cmbOption rewrites the range labels. btnGo_Click runs the procedure and keeps the DataSet in
 * Session["ds"]. btnExportExcel_Click rebuilds the same header and needs that session DataSet, so
 * Go must run first in the session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using GridCtl;
using System.Security.Cryptography;
using System.Net.Mail;


public partial class JALTELIOInventoryTop10 : System.Web.UI.Page
{
    /// <summary>
    /// Fields are rebuilt on every request, so values such as strUserId and
    /// itemClassificationCriteria are reloaded by Page_Load before any event handler runs. Only
    /// appendQuery stays empty on postbacks until the distributor handler recomputes it.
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
    /// getSettings replaces this shared connection field with a new connection on each call. The
    /// SQL Server block in Page_Load declares its own local conn, which hides this one.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    string distributorName = string.Empty;
    string divisionName = string.Empty;
    /// <summary>
    /// Holds the string returned by Export_Master_Excel, which Go shows in Label1 and export writes
    /// to a file.
    /// </summary>
    string abc = string.Empty;
    string itemClassificationCriteria = string.Empty;    
    DateTime datetime;
    /// <summary>
    /// Only cmbOption_SelectedIndexChanged sets this, from the FIRSTMONTH setting; Page_Load uses a
    /// local value instead.
    /// </summary>
    int FirstMonth;
    protected void Page_Load(object sender, EventArgs e)
    {
        // These reads run on every request, postbacks included, because the button and list
        // handlers depend on the session user, division and criteria values.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string SqlConnectionString=ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        itemClassificationId = (string)Session["SelDevision"];
        itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

        if (!Page.IsPostBack)
        {
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");
            // FIRSTMONTH is the starting month of the financial year, 1 to 12. An empty setting
            // makes Convert.ToInt32 throw a FormatException.
            int nextMonth = Convert.ToInt32(getSettings("FIRSTMONTH"));

            datetime = DateTime.Today;
            // Months before the first month belong to the year that began last calendar year. With
            // first month 4 and today 15 Feb 2024, the range runs from 1 April 2023 to 15 Feb
            // 2024; on 15 May 2024 it would start on 1 April 2024.
            if (datetime.Month < nextMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(nextMonth) + "-" + (datetime.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(nextMonth) + "-" + datetime.Year;
            }
            lblToDt.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            // Double quotes in the session criteria are turned into single quotes, and the
            // fragment is added to the division query after " and ".
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            query = string.Empty;
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

            // Looks up the user's own distributor with a parameterised query on the
            // SqlConnectionString database. No row or a null value gives an empty string, which is
            // still stored in Session["DistributorId"].
            using (SqlConnection conn = new SqlConnection(SqlConnectionString))
            {
                conn.Open();
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    
                    distributorId = Convert.ToString(command.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                conn.Close();
            }

            query = string.Empty;
            // Lists validated distributors whose AreaParentId text contains any of the user's
            // mapped areas, matched with LIKE. The user id has its quotes doubled, so Session
            // UserId must be non-null here or Replace throws.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId.Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // The placeholder item is the label text minus its last two characters. Go, export and
            // the distributor handler compare the selected text to the same expression to mean "no
            // choice", so both must be built the same way; "Select " ensures the length is at
            // least two.
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

            query = string.Empty;
            // On first load the division list is not limited to one distributor: it holds every
            // division with a verification row that also meets the session criteria.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
            ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
        }
    }
    /// <summary>
    /// Returns the trimmed Name of the Settings row whose Id matches. An OdbcException leaves the
    /// result empty, while other exceptions, such as reading when no row matched, reach the caller
    /// after the connection is closed.
    /// </summary>
    public string getSettings(string Id)
    {
        string Result = String.Empty;
        string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand cmd = null;
        OdbcDataReader dr = null;
        try
        {
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            String query = "Select Name From Settings " +
                            "Where Id = ?";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            dr = cmd.ExecuteReader();
            dr.Read();
            Result = dr["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            conn.Close();
            if (cmd != null)
            {
                cmd.Dispose();
            }
        }
        return Result;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        StringBuilder headerdata = new StringBuilder();
        // A placeholder selection sends an empty distributor id to the procedure and adds nothing
        // to the header.
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
        {
            distributorName = "";
        }
        else
        {
            distributorName = ddlDistributor.SelectedValue.ToString();
            headerdata.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
        }
        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
        {
            divisionName = "";

        }
        else
        {
            divisionName = ddlDivision.SelectedValue.ToString();
            headerdata.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");           
        }
        // Header example: distributor X chosen, no division and both dates set gives "Distributor
        // : X, From Date : F and To Date : T". An empty date label, as after the custom range
        // option, drops its part.
        if (lblFromDt.Text != "")
        {
            headerdata.Append("From Date : " + lblFromDt.Text + " and ");           
        }
        if (lblToDt.Text != "")
        {
            headerdata.Append("To Date : " + lblToDt.Text);
        }
        ds = new DataSet();
        // The six ODBC markers are positional and bound in the order the parameters are added. The
        // names are only labels, so the order must match the procedure's parameter list.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC prJALTELIOInventoryTop10 ?, ?, ?, ?, ?, ?", connectionString);
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
        da.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? string.Empty);
        da.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName);
        da.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionName);
        da.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
        da.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
        // A timeout of zero lets the procedure run without a time limit.
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryTop10";
        da.Fill(ds);
        // The filled DataSet is kept in session so the export button can write the same rows
        // without running the procedure again.
        Session["ds"] = ds;
        // Export_Master_Excel receives the company name from session, the title, the header text
        // and the data; the returned string is displayed in Label1.
        abc = exp.Export_Master_Excel((string)Session["CompName"], "Top 10 Accounts", headerdata.ToString(), "", "", ds, true, true);
        Label1.Text = abc;
    }
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // appendQuery is recomputed because fields start empty on each request and Page_Load
            // only sets it on the first load.
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            // Choosing the placeholder rebinds the full distributor list, which also puts the
            // placeholder back at index 0. The division list keeps whatever it last held.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strUserId ?? string.Empty).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }
            else
            {
                query = string.Empty;
                // Otherwise the division list is limited to divisions verified for the chosen
                // distributor, plus the session criteria. The distributor id has its quotes
                // doubled.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + ddlDistributor.SelectedValue.ToString().Replace("'", "''") + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
                
            }
        }
        catch (Exception)
        {
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        String strNewExcelFileName = string.Empty;
        String strOldExcelFileName = string.Empty;
        string ExcelFileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in JALTELIOInventryTop10.aspx.cs :Error in" + " Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";
        try
        {
            // The extension comes from session and is lowercased; both the file name and
            // AddExcelObject use it.
            ExcelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();      

            // Example: LoginId u1 and extension xls at 10:30:45 on 15 March 2024 give a name like
            // u1_Top_10_Accounts_2024Mar15103045.xls. hh is the 12-hour clock and MMM follows the
            // current culture.
            strNewExcelFileName = Session["LoginId"] + "_Top_10_Accounts_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelFileExtension;
            StringBuilder headerdata = new StringBuilder();
            // The header is rebuilt from the current selections, so it reflects the controls at
            // export time, not those used when Go filled Session["ds"].
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                headerdata.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionName = "";

            }
            else
            {
                divisionName = ddlDivision.SelectedValue.ToString();
                headerdata.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            if (lblFromDt.Text != "")
            {
                headerdata.Append("From Date : " + lblFromDt.Text + " and ");
            }
            if (lblToDt.Text != "")
            {
                headerdata.Append("To Date : " + lblToDt.Text);
            }

            abc = string.Empty;
            // Uses the DataSet saved by btnGo_Click, so Go must have run earlier in the session
            // for there to be rows to export.
            abc = exp.Export_Master_Excel((string)Session["CompName"], "Top 10 Accounts", headerdata.ToString(), "", "", (DataSet)Session["ds"], true, true);                

            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // The relative file name is mapped to a physical path beside this page and the
            // workbook is written there. The same relative name is then the URL the browser opens.
            strOldExcelFileName = Server.MapPath(strNewExcelFileName);
            exp.AddExcelObject(strOldExcelFileName, abc, ExcelFileExtension);
            string strScript = "<script language=JavaScript>window.open('" + strNewExcelFileName + "', 'Top 10 Accounts','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key check keeps the script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

        }
        catch (OdbcException OdbcExcep)
        {
            // Only ODBC errors are logged here; other exceptions leave the handler.
            exp.WriteToLog("btnExportExcel_Click()", OdbcExcep.ToString());
        }
    }
     protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        // This local Report hides the rpt field; in this file both are used only for
        // getMonthInWords.
        Report rpt = new Report();
        DateTime dt1 = DateTime.Today;
        DateTime dtFromDate, dt, dtCurrentDay;
        // FirstMonth is read again on every change, and int.Parse throws if the setting comes back
        // empty.
        string temp = getSettings("FIRSTMONTH");
        FirstMonth = int.Parse(temp);
        // Index 0 is the current calendar month. On 15 Mar 2024 the labels read 1 to 31 of March
        // 2024, with the end day taken from DaysInMonth of the month's last day.
        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtFromDate = new DateTime(dt1.Year, dt1.Month, 1);
            lblFromDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month) + "-" + dtFromDate.Year;
            dt = dtFromDate.AddMonths(1);
            dt = dt.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dt.Year, dt.Month) + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;

        }
        // Index 1 is financial year to date, worked out the same way as the default set in
        // Page_Load.
        if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtCurrentDay = System.DateTime.Today;

            if (dtCurrentDay.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentDay.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtCurrentDay.Year;
            }
            lblToDt.Text = dtCurrentDay.Day + "-" + rpt.getMonthInWords(dtCurrentDay.Month) + "-" + dtCurrentDay.Year;
        }
        // Index 2 is the previous calendar month. On 15 Mar 2024 the start is day 1 of month 2 of
        // 2024; dtFromDate then moves to 31 Mar, so the end is DaysInMonth(2024, 2) = 29 of
        // February 2024. In January both months wrap to 12 and the year drops by one, giving 1 to
        // 31 December of the prior year.
        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtFromDate = new DateTime(dt1.Year, dt1.Month, 1);
            lblFromDt.Text = dtFromDate.Day + "-" + rpt.getMonthInWords(dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + (dtFromDate.Month == 1 ? Convert.ToString(dtFromDate.Year - 1) : dtFromDate.Year.ToString());
            dtFromDate = dtFromDate.AddMonths(1);
            dtFromDate = dtFromDate.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dtFromDate.Year, dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + rpt.getMonthInWords(dtFromDate.Month == 1 ? 12 : dtFromDate.Month - 1) + "-" + (dtFromDate.Month == 1 ? Convert.ToString(dtFromDate.Year - 1) : dtFromDate.Year.ToString());

        }
        // Index 3 is the previous financial year. With first month 4 on 15 Feb 2024, the start is
        // 1 April 2022 and the end is the day before 1 April 2024 less one year, 31 March 2023. On
        // 15 May 2024 the range is 1 April 2023 to 31 March 2024.
        if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtCurrentDay = System.DateTime.Today;

            if (dtCurrentDay.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentDay.Year - 1 - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentDay.Year - 1);
            }
            if (dtCurrentDay.Month < FirstMonth)
            {
                DateTime dtTempDate1 = new DateTime(dtCurrentDay.Year, FirstMonth, 1);
                TimeSpan tsTempSpan = new TimeSpan(24, 0, 0);
                DateTime dtTemp1 = dtTempDate1.Subtract(tsTempSpan);
                lblToDt.Text = dtTemp1.Day + "-" + rpt.getMonthInWords(dtTemp1.Month) + "-" + (dtTemp1.Year - 1);
            }
            else
            {
                DateTime dtTempDate1 = new DateTime(dtCurrentDay.Year + 1, FirstMonth, 1);
                TimeSpan tsTempSpan = new TimeSpan(24, 0, 0);
                DateTime dtTemp1 = dtTempDate1.Subtract(tsTempSpan);
                lblToDt.Text = dtTemp1.Day + "-" + rpt.getMonthInWords(dtTemp1.Month) + "-" + (dtTemp1.Year - 1);
            }
        }
        // Index 4 is the current Sunday-to-Saturday week, since DayOfWeek counts Sunday as 0. On
        // Wednesday 13 Mar 2024, i = 3 and j = 3 give 10 Mar to 16 Mar.
        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtCurrentDay = System.DateTime.Today;
            int i = (int)dtCurrentDay.DayOfWeek;
            int j = 6 - (int)dtCurrentDay.DayOfWeek;
            DateTime dtTempDate1 = dtCurrentDay.Subtract(new TimeSpan(i, 0, 0, 0));
            DateTime dtTemp2 = dtCurrentDay.Add(new TimeSpan(j, 0, 0, 0));
            lblFromDt.Text = dtTempDate1.ToString("dd-MMM-yyyy");
            lblToDt.Text = dtTemp2.ToString("dd-MMM-yyyy");
        }
        // Index 5 is the previous full week: from Sunday 10 Mar 2024 it goes back seven days to 3
        // Mar, then forward six to 9 Mar.
        if (cmbOption.SelectedIndex == 5)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dtCurrentDay = System.DateTime.Today;
            int i = (int)dtCurrentDay.DayOfWeek;
            DateTime week = dtCurrentDay.Subtract(new TimeSpan(i, 0, 0, 0));
            DateTime last = week.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime next = last.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = last.ToString("dd-MMM-yyyy");
            lblToDt.Text = next.ToString("dd-MMM-yyyy");
        }
        // Index 6 clears and enables both date controls for a custom range. Go then leaves empty
        // dates out of the header but still passes them to the procedure.
        if (cmbOption.SelectedIndex == 6)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";

        }
        // Index 7 fills the financial-year-to-date range like index 1 but leaves both date
        // controls enabled for editing.
        if (cmbOption.SelectedIndex == 7)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            dtCurrentDay = System.DateTime.Today;
            if (dtCurrentDay.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentDay.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtCurrentDay.Year;
            }
            lblToDt.Text = dtCurrentDay.Day + "-" + rpt.getMonthInWords(dtCurrentDay.Month) + "-" + dtCurrentDay.Year;
        }

    }
}
