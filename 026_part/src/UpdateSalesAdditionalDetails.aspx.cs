/*
 * Lists sales vouchers for a date range and distributor together with their surgeon and sales-rep
 * details, and prepares lookup lists for editing them. On first load it sets the date range from
 * the FIRSTMONTH setting up to today, stores the logged-in user's distributor id in Session, and
 * fills the distributor list. BindData builds the grid query after reading the HospitalGroupId and
 * HospitalSubgroupId settings through getSettings and splicing them into the SQL text, so those
 * settings shape the query itself. Once a search returns rows, btnGo_Click caches surgeon,
 * sales-rep and hospital DataSets in Session, and does so only once per session.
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
using System.Drawing;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class UpdateSalesAdditionalDetails : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are rebuilt on every request, so values that must outlive a postback are kept in
    /// Session or in controls.
    /// </summary>
    DateTime datetime;
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string distributorId = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// These hold raw Settings text that is used as a column-name prefix and as an IN list; for
    /// example, the prefix "Group" with the list "3,4" yields "Groupid in (3,4)".
    /// </summary>
    string HospitalGroupId = string.Empty;
    string HospitalSubgroupId = string.Empty;
    string strUserId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        string gConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string gSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = (string)Session["UserId"];
        if (!Page.IsPostBack)
        {
            // FIRSTMONTH is the month number the range starts in; when today falls earlier in the
            // calendar year than that month, the start belongs to the previous year, so FIRSTMONTH
            // 4 in month 2 starts on the first of month 4 last year.
            Int32 firstMonth = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = DateTime.Today;
            if (datetime.Month < firstMonth)
                txtFromDate.Text = "01-" + rpt.getMonthInWords(firstMonth) + "-" + (datetime.Year - 1);
            else
                txtFromDate.Text = "01-" + rpt.getMonthInWords(firstMonth) + "-" + datetime.Year;

            // Both dates use day-monthname-year text from rpt.getMonthInWords, and BindData later
            // places that text in the query as it is.
            txtToDate.Text = datetime.Day.ToString() + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            query = string.Empty;
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection cn = new SqlConnection(gSqlConnectionString))
            {
                cn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    // Convert.ToString turns a missing row's null into an empty string, so a user
                    // with no distributor gets an empty session value rather than null.
                    distributorId = Convert.ToString(cmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                cn.Close();
            }

            query = string.Empty;
            query = "select DistributorId, Distributor from dbo.PDistributor order by Distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // The placeholder is inserted after binding so that it stays first, and BindData
            // checks for this exact text.
            ddlDistributor.Items.Insert(0, "Select Distributor");
        }
    }
    /// <summary>
    /// Returns the Name column of the Settings row whose Id equals the trimmed argument; only ODBC
    /// errors are caught, and they yield an empty string, while the value is read straight after
    /// Read without checking for a row.
    /// </summary>
    public String getSettings(String Id)
    {
        String Name = string.Empty;
        string ConnStr = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection odbcCon = null;
        OdbcCommand odbcCmd = null;
        OdbcDataReader odbcRead = null;
        try
        {
            odbcCon = new OdbcConnection(ConnStr);
            odbcCon.Open();
            String q = "Select Name From Settings Where Id = ?";
            odbcCmd = new OdbcCommand(q, odbcCon);
            odbcCmd.Parameters.AddWithValue("?", Id.Trim());
            odbcRead = odbcCmd.ExecuteReader();
            odbcRead.Read();
            Name = odbcRead["Name"].ToString();
        }
        catch (OdbcException Ex)
        {

        }
        finally
        {
            // Close and Dispose run in finally so the connection is released even when the query
            // fails.
            odbcCon.Close();
            odbcCmd.Dispose();
        }
        return Name;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Any exception here is swallowed without a message, leaving the grid as BindData left it.
        try
        {
            BindData();
            // The lookup lists are only loaded when there are rows to edit; an empty result shows
            // a message instead.
            if (gdv.Rows.Count > 0)
            {
                // The three lists are fetched together and only when none is cached yet, so they
                // load once per session and are reused after that.
                if (Session["dsSurgeon"] == null && Session["dsSalesRep"] == null && Session["dsHospital"] == null)
                {
                    HospitalGroupId = getSettings("HospitalGroupId");
                    HospitalSubgroupId = getSettings("HospitalSubgroupId");

                    query = string.Empty;
                    query = "select distinct Id, SurgeonName from dbo.SURGEONMASTER order by SurgeonName";
                    DataSet dsSurgeon = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSurgeon"] = dsSurgeon;

                    query = string.Empty;
                    // Sales reps are type 2 users linked to any customer that fnGetCustomersOnly
                    // returns for the current user; single quotes in the user id are doubled
                    // before it is embedded.
                    query = "select Id,Name from usermaster where type='2' and id in" +
                    " (select userid from CUSTOMERDIVISIONSALESMAN " +
                    "where customerid in (select distinct customerid from fnGetCustomersOnly('" + (strUserId ?? "").Replace("'", "''") + "'))) Order by Name";
                    DataSet dsSalesRep = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = dsSalesRep;

                    query = string.Empty;
                    // Hospitals are the customers whose group column, named by the setting, falls
                    // within the configured subgroup list.
                    query = "select customerid as ID, party from pcustomer where " + HospitalGroupId + "id in (" + HospitalSubgroupId + ") order by party";
                    DataSet dsHospital = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospital;
                }
            }
            else
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists for selected criteria.";
            }
        }
        catch (Exception Ex)
        {
        }
    }
    private void BindData()
    {
        try
        {
            HospitalGroupId = getSettings("HospitalGroupId");
            HospitalSubgroupId = getSettings("HospitalSubgroupId");

            errLabel.Text = string.Empty;
            query = string.Empty;
            // When the placeholder is selected, the distributor comes from the session id set on
            // first load; otherwise the selected list value is used.
            if (ddlDistributor.SelectedItem.ToString() == "Select Distributor")
            {
                // CustomerName is blanked unless the customer is in the hospital subgroup, and
                // sales are joined to their additional details on distributor id concatenated with
                // voucher number; user text has its single quotes doubled before it goes inside
                // SQL literals.
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, " +
                "SALES.VoucherNumber, case when PCustomer." + HospitalGroupId + "ID in (" + HospitalSubgroupId + ") then Party else '' end as CustomerName, SURGEONMASTER.Id as SurgeonId,  " +
                "SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName " +
                "from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER " +
                "where SALES.VoucherDate>='" + txtFromDate.Text.Replace("'", "''") + "' and SALES.VoucherDate<='" + txtToDate.Text.Replace("'", "''") + "' " +
                "and SALES.distributorid='" + ((string)Session["DistributorId"] ?? "").Replace("'", "''") + "' " +
                "and PCustomer.customerid=SALES.CustomerId " +
                "and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId " +
                "and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId " +
                "and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber " +
                "order by SALES.VoucherNumber";
            }
            else
            {
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, " +
                "SALES.VoucherNumber, case when PCustomer." + HospitalGroupId + "ID in (" + HospitalSubgroupId + ") then Party else '' end as CustomerName, SURGEONMASTER.Id as SurgeonId,  " +
                "SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName " +
                "from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER " +
                "where SALES.VoucherDate>='" + txtFromDate.Text.Replace("'", "''") + "' and SALES.VoucherDate<='" + txtToDate.Text.Replace("'", "''") + "' " +
                "and SALES.distributorid='" + ddlDistributor.SelectedValue.ToString().Replace("'", "''") + "' " +
                "and PCustomer.customerid=SALES.CustomerId " +
                "and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId " +
                "and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId " +
                "and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber " +
                "order by SALES.VoucherNumber";
            }
            // FillCombo serves here as a general query runner, and the DataSet it returns is bound
            // to the grid.
            gdv.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            gdv.DataBind();
        }
        catch (Exception Ex)
        {
            // Any failure, bad date text included, ends with this generic message, and the grid
            // keeps what it showed before.
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Unable to load data for selected criteria. Please check the values entered.";
        }
    }
    /// <summary>
    /// Reloads the grid from the database using the current filter controls, without touching the
    /// cached lookup lists.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {
        BindData();
        gdv.DataBind();
    }
}
