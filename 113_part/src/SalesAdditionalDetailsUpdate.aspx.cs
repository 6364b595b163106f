/*
 * Lets a user pick a distributor and a date range, then runs prSalesDetailsUpdate and shows the
 * rows in a paged GridView. On first load it sets the From date to the start of the configured
 * first month and the To date to today. Its distributor list depends on the login type: type 3
 * sees only its own distributor, and other types see distributors in their mapped areas plus a
 * placeholder entry. The results DataSet is kept in Session["ds"] so paging can rebind without
 * querying again. After the first search that returns rows, surgeon, sales rep and hospital lists
 * are loaded once and kept in session.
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
using System.Data.SqlClient;
using Microsoft.Office.Interop.Excel;
using System.Data.Odbc;
using System.Data.OleDb;
public partial class SalesAdditionalDetailsUpdate : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    string distributorId = string.Empty;
    string query = string.Empty;
    string HospitalCustGroupId = string.Empty;
    string HospitalCustSubgroupId = string.Empty;
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    DateTime datetime;
    int strLoginType;
    string connectionString = "";
    /// <summary>
    /// Shared by getSettings and BindData. Each call replaces it with a new connection.
    /// </summary>
    OdbcConnection conn;
    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string SqlconnectionSring = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        strLoginType = (int)(Session["LoginType"]);

        if (!this.Page.IsPostBack)
        {
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            // FIRSTMONTH sets the month the From date starts in. If today's month comes before it,
            // the start falls in the previous year. For example, with FIRSTMONTH 4 and today in
            // month 2, the From date is the 1st of month 4 of last year.
            int sm1 = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = System.DateTime.Today;
            if (datetime.Month < sm1)
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(sm1) + "-" + (datetime.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(sm1) + "-" + datetime.Year;
            }
            // The day is not zero-padded, so the 5th gives "5-" followed by the month text.
            txtToDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            query = string.Empty;
            // Looks up the distributor tied to the logged-in user. Convert.ToString turns a
            // missing row or a NULL into an empty string, and that empty string is what goes into
            // session.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            SqlConnection with_2 = new SqlConnection(SqlconnectionSring);
            try
            {
                with_2.Open();
                SqlCommand SqlCmd = new SqlCommand(query, with_2);
                try
                {
                    SqlCmd.CommandType = CommandType.Text;
                    SqlCmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(SqlCmd.ExecuteScalar());

                    Session["DistributorId"] = distributorId.ToString();
                }
                finally
                {
                    if (SqlCmd != null)
                    {
                        SqlCmd.Dispose();
                    }
                }
                with_2.Close();
            }
            finally
            {
                if (with_2 != null)
                {
                    with_2.Dispose();
                }
            }
            query = string.Empty;
            // Login type 3 gets only its own distributor and no placeholder, so its selection
            // always sends a real id.
            if (strLoginType == 3)
            {
                query = "select DistributorId, Distributor from dbo.PDistributor where Distributorid=? ";
                this.ddlDistributor.DataSource = FillWithParameter(query, distributorId);
                this.ddlDistributor.DataValueField = "DistributorId";
                this.ddlDistributor.DataTextField = "Distributor";
                this.ddlDistributor.DataBind();
            }
            else
            {
                // A distributor is included when its area appears in AreaParentList under an
                // AreaParentId that contains any of the user's mapped area ids as a substring.
                query = "select DistributorId, Distributor from dbo.PDistributor where AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor ";
                this.ddlDistributor.DataSource = FillWithParameter(query, (string)(Session["LoginId"]));
                this.ddlDistributor.DataValueField = "DistributorId";
                this.ddlDistributor.DataTextField = "Distributor";
                this.ddlDistributor.DataBind();
                // The placeholder is the label text minus its last two characters. BindData
                // compares the selected value with this same trimmed text to recognise "no
                // distributor chosen".
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }
        }
    }
    #endregion Page Load

    /// <summary>
    /// Runs a query with one positional '?' parameter; null becomes an empty string. The adapter
    /// opens and closes the connection itself during Fill.
    /// </summary>
    private DataSet FillWithParameter(string sql, string value)
    {
        DataSet ds = new DataSet();
        using (OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcDataAdapter adapter = new OdbcDataAdapter(sql, connection))
        {
            adapter.SelectCommand.Parameters.AddWithValue("@Value", value ?? string.Empty);
            adapter.Fill(ds);
        }
        return ds;
    }
   
    /// <summary>
    /// Returns the Name column of the Settings row whose Id matches the trimmed key. It returns an
    /// empty string if there is no row or if an OdbcException occurs, because that exception is
    /// swallowed.
    /// </summary>
    public string getSettings(string Id)
    {
        string result = string.Empty;

        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand cmd = null;
        OdbcDataReader reader = null;
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();

            String query = "Select Name From Settings Where Id = ?";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            reader = cmd.ExecuteReader();
            if (reader.Read())
                result = reader["Name"].ToString();

        }
        catch (OdbcException ex)
        {

        }
        finally
        {
            conn.Close();
            cmd.Dispose();
        }
        return result;
    }
    #region Button Update Click Event
    protected void btnGo_Click(object sender, EventArgs e)
    {

        try
        {
            this.errLabel.Text = "";
            BindData();
            if (this.gdv.Rows.Count > 0)
            {
                // The three lookup lists are loaded only when all three are missing from session,
                // so after that they are reused for the rest of the session.
                if (Session["dsSurgeon"] ==  null && Session["dsSalesRep"] == null && Session["dsHospital"]==null)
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
                    // The two settings become part of the SQL text. For example, a group setting
                    // "Sub" with a subgroup setting "1,2" adds " where Subid in (1,2) ". If either
                    // setting is empty, no filter is added.
                    if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
                    {
                        query = query + " where " + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") ";
                    }
                    query = query + " order by party";
                    DataSet dsHospital = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospital;
                }


            }
            else if (errLabel.Text == "")
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                this.errLabel.Text = "Data does not exists for selected criteria.";
            }

        }
        catch (Exception exp)
        {
        }
    }
    #endregion Button Update Click Event
    #region Bind data to grid
    /// <summary>
    /// Calls prSalesDetailsUpdate with the distributor and both dates as positional parameters, in
    /// that order. It caches the result and binds the grid. Errors are shown in errLabel, and the
    /// connection is closed in every case.
    /// </summary>
    private void BindData()
    {
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();

            string strQry = "exec prSalesDetailsUpdate ?,?,?";
            string strDistributorId = string.Empty;

            // When the placeholder is selected, strDistributorId stays empty and
            // DistMasterCriteria is left unchanged.
            if (this.ddlDistributor.SelectedValue.ToString() != lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                strDistributorId = this.ddlDistributor.SelectedValue.ToString();

                Session["DistMasterCriteria"] = "Distributor : " + this.ddlDistributor.SelectedItem.ToString();                
            }

            OdbcDataAdapter SqlAdapter = new OdbcDataAdapter(strQry, conn);
            SqlAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
            SqlAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", this.txtFromDate.Text);
            SqlAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", this.txtToDate.Text);
            DataSet DsMail = new DataSet();
            // A timeout of 0 lets the procedure run with no time limit.
            SqlAdapter.SelectCommand.CommandTimeout = 0;
            SqlAdapter.Fill(DsMail);
            Session["ds"] = DsMail;
            gdv.DataSource = DsMail;
            gdv.DataBind();
        }
        catch (Exception exp)
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = exp.Message;
        }
        finally
        {
            if (conn != null) conn.Close();
        }
    }
    #endregion Bind data to grid
    #region button Hidden Click Event
    /// <summary>
    /// Runs the search again with the current form values, without the lookup loading or the "no
    /// data" message that btnGo adds.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {
        BindData();
        this.gdv.DataBind();
    }
    #endregion button Hidden Click Event
    #region Grid Page Indexchanging Event
    /// <summary>
    /// Rebinds from the cached DataSet, so paging shows the last search's rows even if the filters
    /// have changed since.
    /// </summary>
    protected void gdv_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        this.gdv.DataSource = (DataSet)Session["ds"];
        this.gdv.PageIndex = e.NewPageIndex;
        this.gdv.DataBind();
    }
    #endregion Grid Page Indexchanging Event
    /// <summary>
    /// Replaces the DistributorId that Page_Load stored in session with the user's current pick.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["DistributorId"] = ddlDistributor.SelectedValue.ToString(); 
    }
}
