/*
 * Shows sales detail rows for a distributor and a date range, produced by the prSalesDetailsUpdate
 * procedure. Page_Load, on first load, sets the range from the first day of the FIRSTMONTH setting
 * to today and looks up the session user's own distributor. It then fills the distributor list
 * with that distributor alone (login type 3) or with those in the user's areas plus a placeholder
 * meaning all. btnGo_Click binds the grid through BindData and caches surgeon, sales-rep and
 * hospital lists in session state; paging reuses the DataSet that BindData stored in
 * Session["ds"].
 */
using System;
using System.Net.Mail;
using System.Data;
using System.Drawing;
using System.Web.UI;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class SalesAdditionalDetailsUpdate : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string distributorId = string.Empty;
    string query = string.Empty;
    DateTime datetime;
    string HospitalCustGroupId = string.Empty;
    string HospitalCustSubgroupId = string.Empty;
    private string strUserId = string.Empty;
    private string strAreaId = string.Empty;
    int strLoginType;
    // Defining Global database connection object
    private OdbcConnection conn;
    /// <summary>
    /// Filled from the ConnectionString setting on each load; BindData opens the shared conn with
    /// it.
    /// </summary>
    private string connectionString = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strConnProj = ConfigurationSettings.AppSettings["SqlConnectionString"];

        strUserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        // LoginType must be in session, because unboxing a missing value to int throws.
        strLoginType = (int)Session["LoginType"];
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            string firstMonth;
            // FIRSTMONTH must hold a month number. getSettings returns an empty string when no row
            // matches or on an ODBC error, and Convert.ToInt32 then throws.
            firstMonth = Convert.ToString(getSettings("FIRSTMONTH"));
            int fmonth = Convert.ToInt32(firstMonth);

            datetime = DateTime.Today;


            // Months before the first month belong to a range that began last year: with
            // FIRSTMONTH 4, a current month of 2 gives day 01 of month 4 of the previous year,
            // while month 4 or later uses the current year.
            if (datetime.Month < fmonth)
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(fmonth) + "-" + (datetime.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(fmonth) + "-" + datetime.Year;
            }
            // The to-date is today, and its day is not zero-padded.
            txtToDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;
           
         


            query = string.Empty;
            // Convert.ToString turns a null result into an empty string, so a user with no
            // distributor row stores an empty DistributorId in session.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection con = new SqlConnection(strConnProj))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(cmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                con.Close();
            }

            query = string.Empty;

            // Login type 3 sees only its own distributor and gets no placeholder item.
            if (strLoginType == 3)
            {

                query = string.Empty;
                query = "select DistributorId, Distributor from dbo.PDistributor where Distributorid='" + distributorId.Replace("'", "''") + "' ";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();

            }
            else
            {
                query = string.Empty;
                query = "select DistributorId, Distributor from dbo.PDistributor where AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + ((string)(Session["LoginId"]) ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor ";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();

                // The placeholder is the label text minus its last two characters. BindData
                // compares the selected value with this same string to mean all distributors, so
                // the two must stay in step.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }

        }
    }

    /// <summary>
    /// Opens the page's shared conn on each call and closes it in finally. An OdbcException is
    /// swallowed, and an empty string comes back both then and when no row matches.
    /// </summary>
    public string getSettings(string Id)
    {
        string result = string.Empty;
        string strConnProj = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcCommand cmd = null;
        OdbcDataReader rdr = null;

        try
        {
            conn = new OdbcConnection(strConnProj);
            conn.Open();
            string query = "Select Name From Settings Where Id = ?";

            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            rdr = cmd.ExecuteReader();
            if (rdr.Read())
                result = rdr["Name"].ToString();
        }
        catch (OdbcException)
        {

        }
        finally
        {
            conn.Close();
            if (cmd != null) cmd.Dispose();

        }
        return result;
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            BindData();
            // The lookup lists are loaded only after a non-empty result and only when all three
            // are missing from session, so later searches reuse them.
            if (gdv.Rows.Count > 0)
            {
                if (((System.Data.DataSet)Session["dsSurgeon"] == null) && ((System.Data.DataSet)Session["dsSalesRep"] == null) && ((System.Data.DataSet)Session["dsHospital"] == null))
                {
                    HospitalCustGroupId = getSettings("HOSPITALCUSTOMERGROUPID");
                    HospitalCustSubgroupId = getSettings("HOSPITALCUSTOMERSUBGROUPID");

                    query = string.Empty;
                    query = "select distinct Id, SurgeonName + '-'+ ERPCode as SurgeonName from dbo.SURGEONMASTER order by SurgeonName";
                    DataSet dsSurgeon = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSurgeon"] = dsSurgeon;

                    query = string.Empty;
                    query = "select Id,Name from usermaster where type='2' ";
                    DataSet dsSalesRep = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = dsSalesRep;

                    query = string.Empty;
                    query = "select customerid as ID, party +'-'+ERPCode as party from pcustomer  ";

                    if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
                    {
                        // The group setting is joined with "id" to form a column name, and the
                        // subgroup setting is placed as-is inside IN (...); the filter applies
                        // only when both settings are non-empty.
                        query = query + " where " + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") ";
                    }

                    query = query + " order by party";

                    DataSet dsHospital = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospital;

                }
            }
            else if (errLabel.Text == "")
            {
                // The no-data message shows only when BindData left no error text.
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Data does not exists for selected criteria.";
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void BindData()
    {

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            DataTable dt = new DataTable();
            string query;
            string distributorParam;

            // Choosing the placeholder passes an empty distributor id to the procedure. Both
            // branches run the same command and differ only in that parameter and in the session
            // criteria text.
            if (ddlDistributor.SelectedValue.ToString() == (lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString()))
            {
                query = "exec prSalesDetailsUpdate ?,?,?";
                distributorParam = "";

            }
            else
            {
                query = "exec prSalesDetailsUpdate ?,?,?";
                distributorParam = ddlDistributor.SelectedValue.ToString();
                Session["DistMasterCriteria"] = "Distributor : " + ddlDistributor.SelectedItem.ToString();
            }

            OdbcDataAdapter adap = new OdbcDataAdapter(query, conn);
            adap.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorParam);
            adap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            adap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            DataSet ds = new DataSet();
            // A timeout of 0 removes the limit, so a slow procedure call is waited on
            // indefinitely.
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(ds);
            // Kept in session so paging can rebind without calling the procedure again.
            Session["ds"] = ds;
            gdv.DataSource = ds;
            gdv.DataBind();
        }
        catch (Exception ex)
        {
            // The error text left here also keeps btnGo_Click from showing its no-data message.
            errLabel.ForeColor = Color.Red;
            errLabel.Text = ex.Message;
        }
        finally
        {
            if (conn != null) conn.Close();
        }
    }

    protected void btnHidden_Click(object sender, EventArgs e)
    {
        BindData();
        gdv.DataBind();
    }

    protected void gdv_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Rebinds from the cached DataSet, so paging shows the last search's results even if the
        // inputs have changed since.
        gdv.DataSource = (DataSet)Session["ds"];
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();
    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Records the chosen distributor id in session, overwriting the value Page_Load stored.
        Session["DistributorId"] = ddlDistributor.SelectedValue.ToString();
    }
}
