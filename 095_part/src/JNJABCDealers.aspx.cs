/*
 * Builds an ABC report of dealers by sale or by stock, filtered by distributor, division and a
 * date range. On the first request Page_Load fills the distributor and division lists, each headed
 * by a placeholder item, and calls cmbOption_SelectedIndexChanged to set the date labels. Choosing
 * a distributor narrows the division list. btnGo_Click runs prJNJABCDealers, keeps the DataSet in
 * Session["ds"] and shows the rendered result in Label2. btnExportExcel_Click renders that cached
 * DataSet again into a file and opens it in a new window. A placeholder still selected in either
 * list means no filter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Text;

public partial class JNJABCDealers : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string connectionString = "";
    string strUserId = string.Empty;   
    string strAreaId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;
    string divisionId = string.Empty;
    string itemClassificationCriteria = string.Empty;
    Export exp = new Export();
    /// <summary>
    /// Replaced on each Go click; the export handler reads the copy kept in Session["ds"], not this
    /// field.
    /// </summary>
    DataSet ds = new DataSet();
    string distributorName = string.Empty;
    string abc = string.Empty;
    string chkRadio = string.Empty;
    string itemClassificationId = string.Empty;
    string appendQuery = string.Empty;
    /// <summary>
    /// Shared with getSettings, which replaces it with a new connection on every call.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    string isContain = "";
    string errorMsg = "";
    private DateTime datetime;
    /// <summary>
    /// Month number at which the financial year begins, read from the FIRSTMONTH setting on each
    /// call to cmbOption_SelectedIndexChanged.
    /// </summary>
    private int FirstMonth;

    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string sqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // If the session has no UserId this is null, and the ToString call below throws; the
            // catch at the end logs it.
            strUserId = (string)Session["UserId"];
            strAreaId = (string)Session["UserAreaID"];
            itemClassificationId = (string)Session["SelDevision"];
            itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");


                if (string.IsNullOrEmpty(itemClassificationCriteria))
                {
                    appendQuery = "";
                }
                else
                {
                    // Double quotes in the stored criteria become single quotes so the text can
                    // sit inside SQL as a further condition.
                    appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
                }


                query = string.Empty;
                query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
                using (SqlConnection con = new SqlConnection(sqlConnectionString))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                        // Convert.ToString turns a missing row (null) or DBNull into "", so
                        // Session["DistributorId"] is empty when the user has no distributor row.
                        distributorId = Convert.ToString(cmd.ExecuteScalar());
                        Session["DistributorId"] = distributorId.ToString();
                    }
                    con.Close();
                }


                query = string.Empty;
                // Lists validated distributors whose area has an AreaParentId containing any area
                // id mapped to the user, a substring match through LIKE.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = " +
                    "DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in " +
                    "(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId + "') as usermultiarea " +
                    "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";


                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The placeholder is the label text minus its last two characters, e.g. "Select
                // Distributor :" gives "Select Distributor"; every handler compares against this
                // same expression.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());


                query = string.Empty;
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = " +
                    "DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";

                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());

                // Sets the date labels for the default option, so the first Go click already has a
                // range.
                cmbOption_SelectedIndexChanged(null, null);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("JNJABCDealers : Page_Load ", Ex.ToString());
        }
    }
    public string getSettings(string Id)
    {
        string getSettingsData = String.Empty;
        string dbString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand cmdSelect = null;
        OdbcDataReader Reader = null;
        try
        {
            // Opens its own connection, so it works from any handler without earlier setup.
            conn = new OdbcConnection(dbString);
            conn.Open();
            string sqlString = "Select Name From Settings Where Id = ?";
            cmdSelect = new OdbcCommand(sqlString, conn);
            cmdSelect.Parameters.AddWithValue("@Id", Id.Trim());
            Reader = cmdSelect.ExecuteReader();
            Reader.Read();
            // Only the first row's Name is read; an ODBC failure leaves the result as "", which
            // makes int.Parse in cmbOption_SelectedIndexChanged throw.
            getSettingsData = Reader["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            conn.Close();
            cmdSelect.Dispose();
        }
        return (getSettingsData);
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {

            StringBuilder ssParam = new StringBuilder();
            StringBuilder ssHeaderLabel = new StringBuilder();
            // A placeholder selection means all distributors, sent as "" and left out of the
            // parameter text.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
                distributorName = "";
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                ssParam.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
                divisionId = "";
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                ssParam.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }


            // ssParam ends up like "Distributor : X, Segment : Y, From Date : F and To Date : T",
            // shown beneath the header.
            if (lblFromDt.Text != "")
                ssParam.Append("From Date : " + lblFromDt.Text + " and ");
            if (lblToDt.Text != "")
                ssParam.Append("To Date : " + lblToDt.Text);
            // Both radio buttons are tested in turn, so the Stock header is appended after Sale if
            // both read as checked; with neither, chkRadio stays "".
            if (rbSales.Checked == true)
            {
                chkRadio = "Sale";
                ssHeaderLabel.Append("ABC for dealers - Sale ");
            }
            if (rbStock.Checked == true)
            {
                chkRadio = "Stock";
                ssHeaderLabel.Append("ABC for dealers - Stock ");
            }
            ds = new DataSet();
            // ODBC binds "?" markers by position, so the seven parameters must be added in this
            // order; their names are ignored.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prJNJABCDealers ?,?,?,?,?,?,?", connectionString);
            da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DistributorName", distributorName ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Option", chkRadio ?? "");
            // A timeout of 0 lets the procedure run without limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prJNJABCDealers";
            da.Fill(ds);
            // Cached for btnExportExcel_Click, which exports this result instead of running the
            // procedure again.
            Session["ds"] = ds;
            abc = exp.Export_Master_Excel((string)Session["CompName"], ssHeaderLabel.ToString(), ssParam.ToString(), "", "", ds, true, true);
            Label2.Text = abc;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("JNJABCDealers : btnGo_Click ", Ex.ToString());
        }
    }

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
            
            // Going back to the placeholder rebinds the distributor list and leaves the division
            // list as it was.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = " +
                    "DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in " +
                    "(SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + strUserId + "') as usermultiarea " +
                    "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());
            }
            else
            {
                query = string.Empty;
                // Restricts divisions to those linked to the chosen distributor, plus the same
                // item classification criteria used in Page_Load.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where " +
                        "DistributorDivisionVerification.DistributorId = ? and PItem.DivisionId = " +
                    "DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";

                DataTable divisionTable = new DataTable();
                using (OdbcDataAdapter divisionAdapter = new OdbcDataAdapter(query, ConfigurationSettings.AppSettings["ConnectionString"]))
                {
                    divisionAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    divisionAdapter.Fill(divisionTable);
                }
                ddlDivision.DataSource = divisionTable;
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());
            }
        }
        catch (Exception)
        {
        }

    }
    protected void btnExportExcel_Click(object sender, System.EventArgs e)
    {
        string excelFilePath = string.Empty;
        string resultString = string.Empty;
        string excelExtension = string.Empty;
        Session["ErrorLocation"] = "Error in JNJABCDealers.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";
        try
        {

            StringBuilder ssParam = new StringBuilder();
            StringBuilder ssHeaderLabel = new StringBuilder();
            // Filters and header are rebuilt from the current controls so the file header matches
            // what is selected now.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
                distributorName = "";
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                ssParam.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
                divisionId = "";
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                ssParam.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }


            if (lblFromDt.Text != "")
                ssParam.Append("From Date : " + lblFromDt.Text + " and ");
            if (lblToDt.Text != "")
                ssParam.Append("To Date : " + lblToDt.Text);
            if (rbSales.Checked == true)
            {
                chkRadio = "Sale";
                ssHeaderLabel.Append("ABC for dealers - Sale ");
            }
            if (rbStock.Checked == true)
            {
                chkRadio = "Stock";
                ssHeaderLabel.Append("ABC for dealers - Stock ");
            }
            excelExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // Name is LoginId, the header with spaces turned to underscores, and a timestamp; e.g.
            // login "u1" with Sale gives "u1_ABC_for_dealers_-_Sale__" plus the stamp and
            // extension, the double underscore coming from the header's trailing space.
            resultString = (string)Session["LoginId"] + "_" + ssHeaderLabel.ToString().Replace(" ", "_") + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelExtension;

            string resultString1;
            resultString1 = string.Empty;
            // Uses the DataSet cached by the last Go click in this session, so the export reflects
            // that run even if the filters have changed since.
            resultString1 = exp.Export_Master_Excel((string)Session["CompName"], ssHeaderLabel.ToString(), ssParam.ToString(), "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the bare file name against the current page's folder, the same
            // place the relative window.open URL points to.
            excelFilePath = Server.MapPath(resultString);
            exp.AddExcelObject(excelFilePath, resultString1, excelExtension);
            resultString = "<script language=JavaScript>window.open('" + resultString + "', '" + ssHeaderLabel.ToString() + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered once per response under the key "clientScript"; the header
            // text also names the new window.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", resultString);
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExcel_Click()", ex.ToString());
        }

    }
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        
        Report report_Object = new Report();
        DateTime currentDate = System.DateTime.Today;
        DateTime dt;
        // Read before any branch runs, so a missing or non-numeric setting throws even for options
        // that do not use it.
        string firstMonth = getSettings("FIRSTMONTH");
        FirstMonth = int.Parse(firstMonth);

        if (cmbOption.SelectedIndex == 0)
        {

            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;


            // Option 0, current month: from the 1st to the last day, found by moving to the 1st of
            // next month and back one day.
            dt = new DateTime(currentDate.Year, currentDate.Month, 1);
            lblFromDt.Text = dt.Day + "-" + report_Object.getMonthInWords(dt.Month) + "-" + dt.Year;
            dt = dt.AddMonths(1);
            dt = dt.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(dt.Year, dt.Month) + "-" + report_Object.getMonthInWords(dt.Month) + "-" + dt.Year;
            return;
        }

        if (cmbOption.SelectedIndex == 1)
        {

            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dt = System.DateTime.Today;
            // Option 1, financial year to date: with FirstMonth 4 and a current month of 2 in year
            // Y, the start is 01-(month 4)-(Y-1); in month 6 it is 01-(month 4)-Y.
            if (dt.Month < FirstMonth) lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + (dt.Year - 1);
            else lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + dt.Year;
            lblToDt.Text = dt.Day + "-" + report_Object.getMonthInWords(dt.Month) + "-" + dt.Year;

            return;
        }

        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dt = new DateTime(currentDate.Year, currentDate.Month, 1);
            // Option 2, previous month: in January the month wraps to 12 and the year drops by
            // one.
            lblFromDt.Text = dt.Day + "-" + report_Object.getMonthInWords(((dt.Month == 1) ? 12 : (dt.Month - 1))) + "-" + ((dt.Month == 1) ? Convert.ToString(dt.Year - 1) : dt.Year.ToString());
            dt = dt.AddMonths(1);
            dt = dt.AddDays(-1);
            // dt is the last day of the current month here, so subtracting one month again picks
            // the previous month, and DaysInMonth gives its last day.
            lblToDt.Text = DateTime.DaysInMonth(dt.Year, (dt.Month == 1) ? 12 : (dt.Month - 1)) + "-" + report_Object.getMonthInWords(((dt.Month == 1) ? 12 : (dt.Month - 1))) + "-" + ((dt.Month == 1) ? Convert.ToString(dt.Year - 1) : dt.Year.ToString());

            return;
        }

        if (cmbOption.SelectedIndex == 3)
        {

            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dt = System.DateTime.Today;
            // Option 3, previous financial year: it starts one year before the start of the
            // current one.
            if (dt.Month < FirstMonth) lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + (dt.Year - 1 - 1);
            else lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + (dt.Year - 1);
            if (dt.Month < FirstMonth)
            {
                // The end is the day before FirstMonth's 1st; with FirstMonth 4 in month 2 of year
                // Y this is the last day of month 3 of year Y, labelled with year Y-1.
                DateTime dtFrom = new DateTime(dt.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 00, 00);
                dtFrom = dtFrom.Subtract(ts);
                lblToDt.Text = dtFrom.Day + "-" + report_Object.getMonthInWords(dtFrom.Month) + "-" + (dtFrom.Year - 1);
            }
            else
            {
                // With FirstMonth 4 in month 6 of year Y, the day before 1-(month 4)-(Y+1) is the
                // last day of month 3, labelled with year Y.
                DateTime dtFrom = new DateTime((dt.Year + 1), FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 00, 00);
                dtFrom = dtFrom.Subtract(ts);
                lblToDt.Text = dtFrom.Day + "-" + report_Object.getMonthInWords(dtFrom.Month) + "-" + (dtFrom.Year - 1);
            }
            return;
        }


        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dt = System.DateTime.Today;
            // Option 4, this week from Sunday to Saturday: DayOfWeek counts Sunday as 0, so on a
            // Wednesday (3) the range is today minus 3 to today plus 3.
            int dayOfWeek = (int)dt.DayOfWeek; //start day as sunday 
            int days = 6 - (int)dt.DayOfWeek; //day difference 
            DateTime weekStart = dt.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            DateTime weekEnd = dt.Add(new TimeSpan(days, 0, 0, 0));
            lblFromDt.Text = weekStart.ToString("dd-MMM-yyyy");
            lblToDt.Text = weekEnd.ToString("dd-MMM-yyyy");
            return;
        }


        if (cmbOption.SelectedIndex == 5)
        {

            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dt = System.DateTime.Today;
            int dayOfWeek = (int)dt.DayOfWeek; //start day as sunday 
            DayOfWeek days = dt.DayOfWeek;
            // Option 5, last week: this week's Sunday minus 7 days, through 6 days after that.
            DateTime prevWeekStart = dt.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            DateTime weekStart = prevWeekStart.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime weekEnd = weekStart.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = weekStart.ToString("dd-MMM-yyyy");
            lblToDt.Text = weekEnd.ToString("dd-MMM-yyyy");
            return;
        }


        if (cmbOption.SelectedIndex == 6)
        {
            // Option 6 clears both labels and enables them so the user can type a custom range.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            return;
        }
        if (cmbOption.SelectedIndex == 7)
        {
            // Option 7 sets the same financial-year-to-date range as option 1 but leaves the
            // labels enabled for editing; any other index changes nothing.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;

            dt = System.DateTime.Today;
            if (dt.Month < FirstMonth) lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + (dt.Year - 1);
            else lblFromDt.Text = "01-" + report_Object.getMonthInWords(FirstMonth) + "-" + dt.Year;
            lblToDt.Text = dt.Day + "-" + report_Object.getMonthInWords(dt.Month) + "-" + dt.Year;
        }

    }
    #region "Javascript Functions"
    private bool IsNumeric(string NDays)
    {
        // True only when the whole string parses as an Int32; null, empty or out-of-range text
        // gives false.
        bool functionReturnValue = false;
        int num;
        functionReturnValue = Int32.TryParse(NDays, out num);
        return functionReturnValue;
    }

    #endregion
}
