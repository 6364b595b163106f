/*
 * Lets a distributor list sales vouchers and their added surgeon and sales-rep details within a
 * date range. On the first load, the page sets a default range from the fiscal-year start month in
 * the Settings table, looks up the logged-in user's own distributor id into Session, and fills the
 * distributor list. BindData builds the voucher query, using either that Session id or the chosen
 * distributor, and binds it to the grid. btnGo_Click then caches the surgeon, sales-rep and
 * hospital lookup DataSets in Session the first time data is found. getSettings supplies the
 * Settings values that give the hospital group column name and subgroup list used in the SQL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class UpdateSalesAdditionalDetails : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    DateTime datetime;
    string distributorId = string.Empty;
    string query = string.Empty;
    string HospitalGroupId = string.Empty;
    string HospitalSubgroupId = string.Empty;
    string strUserId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        string serverConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string sqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = Convert.ToString(Session["UserId"]);
        
        if (!Page.IsPostBack)
        {
            // FIRSTMONTH is the month the date range starts in. If today's month is earlier, that
            // month falls in the previous year. For example, with FIRSTMONTH 4 and today in
            // February 2024, the range starts on day 01 of month 4 in 2023.
            int month = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = DateTime.Today;
            if (datetime.Month < month)
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(month) + "-" + (datetime.Year - 1);                
            }
            else
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(month) + "-" + datetime.Year;                
            }
            txtToDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            query = string.Empty;
            // If no distributor row matches this user, ExecuteScalar returns null, and
            // Convert.ToString turns that into an empty Session value.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection sqlCon1 = new SqlConnection(sqlConnectionString))
            {
                sqlCon1.Open();
                using (SqlCommand da0 = new SqlCommand(query, sqlCon1))
                {
                    da0.CommandType = CommandType.Text;
                    da0.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(da0.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                sqlCon1.Close();
            }

            query = string.Empty;
            query = "select DistributorId, Distributor from dbo.PDistributor order by Distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // BindData checks for this placeholder text to decide whether to use the user's own
            // distributor id.
            ddlDistributor.Items.Insert(0, "Select Distributor");
        }
    }

    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Reads one Name value from Settings by Id. ODBC binds the ? placeholder by position, so the
    /// parameter name has no effect. Only an OdbcException is caught, and in that case an empty
    /// string is returned. The reader is not closed here, only the connection and the command.
    /// </summary>
    public string getSettings(string Id)
    {
        string name = string.Empty;
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection con = null;
        OdbcCommand cmd = null;
        OdbcDataReader dr = null;
        try
        {
            con = new OdbcConnection(connectionString);
            con.Open();
            string strqry = "Select Name From Settings Where Id = ?";
            cmd = new OdbcCommand(strqry, con);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            dr = cmd.ExecuteReader();
            dr.Read();
            name = dr["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            if (con != null)
                con.Close();
            if (cmd != null)
                cmd.Dispose();
        }
        return name;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            BindData();
            if (gdv.Rows.Count > 0)
            {
                // The three lookup lists are loaded once per session. Later searches reuse the
                // cached DataSets, as long as all three Session keys are still null-free.
                if (Session["dsSurgeon"] == null && Session["dsSalesRep"] == null && Session["dsHospital"] == null)
                {
                    HospitalGroupId = getSettings("HospitalGroupId");
                    HospitalSubgroupId = getSettings("HospitalSubgroupId");
                    query = string.Empty;
                    query = "select distinct Id, SurgeonName from dbo.SURGEONMASTER order by SurgeonName";
                    DataSet ddSurgeon = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSurgeon"] = ddSurgeon;

                    query = string.Empty;
                    // Limits sales reps to users of type '2' linked through
                    // CUSTOMERDIVISIONSALESMAN to customers returned by fnGetCustomersOnly for
                    // this user.
                    query = "select Id,Name from usermaster where type='2' and id in (select userid from CUSTOMERDIVISIONSALESMAN where customerid in (select distinct customerid from fnGetCustomersOnly('" + EscapeSql(strUserId) + "'))) Order by Name";
                    DataSet ddSalesRep = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = ddSalesRep;

                    query = string.Empty;
                    // HospitalGroupId is joined with "id" to form a column name, and
                    // HospitalSubgroupId is placed as-is inside IN(...). For example, the settings
                    // G and 5,7 give "where Gid in (5,7)".
                    query = "select customerid as ID, party from pcustomer where " + HospitalGroupId + "id in (" + HospitalSubgroupId + ") order by party";
                    DataSet dsHospital = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospital;
                }
            }
            else if (string.IsNullOrEmpty(errLabel.Text))
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists for selected criteria.";
            }            
        }
        catch (Exception exc)
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = exc.Message;
        }
    }

    /// <summary>
    /// Resets errLabel on entry. The two query branches differ only in where the distributor id
    /// comes from. The CASE shows Party only for customers in the hospital subgroup, and otherwise
    /// returns an empty name.
    /// </summary>
    private void BindData()
    {
        try
        {
            HospitalGroupId = getSettings("HospitalGroupId");
            HospitalSubgroupId = getSettings("HospitalSubgroupId");
            errLabel.Text = string.Empty;
            query = string.Empty;

            if (ddlDistributor.SelectedItem.ToString() == "Select Distributor")
            {
                // Dates are compared as the text typed in the boxes, so SQL must be able to read
                // that text as a date. Sales and additional-details rows are matched on
                // DistributorId and VoucherNumber joined together.
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, SALES.VoucherNumber, "
                        + "case when PCustomer."+HospitalGroupId+"ID in ("+HospitalSubgroupId+") then Party else '' end as CustomerName, "
                        + "SURGEONMASTER.Id as SurgeonId,  SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName "
                        + "from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER "
                        + "where SALES.VoucherDate>='" + EscapeSql(txtFromDate.Text) + "' and SALES.VoucherDate<='" + EscapeSql(txtToDate.Text) + "' "
                        + "and SALES.distributorid='" + EscapeSql((string)Session["DistributorId"]) + "' and PCustomer.customerid=SALES.CustomerId "
                        + "and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId "
                        + "and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber "
                        + "order by SALES.VoucherNumber";
            }
            else
            {
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, SALES.VoucherNumber, "
                        + "case when PCustomer." + HospitalGroupId + "ID in (" + HospitalSubgroupId + ") then Party else '' end as CustomerName, "
                        + "SURGEONMASTER.Id as SurgeonId,  SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName "
                        + "from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER "
                        + "where SALES.VoucherDate>='" + EscapeSql(txtFromDate.Text) + "' and SALES.VoucherDate<='" + EscapeSql(txtToDate.Text) + "' "
                        + "and SALES.distributorid='" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "' and PCustomer.customerid=SALES.CustomerId "
                        + "and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId "
                        + "and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber "
                        + "order by SALES.VoucherNumber";
            }
            
            gdv.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);

            gdv.DataBind();
        }
        catch (Exception exc)
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = exc.Message;
        }
    }



    /// <summary>
    /// Rebuilds the grid from the current criteria and leaves the cached Session lookup lists as
    /// they are.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {
        BindData();
        gdv.DataBind();
    }
}
