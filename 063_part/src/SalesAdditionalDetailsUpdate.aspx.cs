/*
 * Lets a user pick a distributor and a date range, runs prSalesDetailsUpdate over ODBC and shows
 * the rows in a pageable grid. On first load Page_Load sets default dates from the FIRSTMONTH
 * setting and looks up the user's distributor id with a SQL Server query. It then fills the
 * distributor list with only that distributor for login type 3, or with the distributors in the
 * user's mapped areas otherwise. btnGo_Click binds the grid and, the first time rows come back,
 * caches surgeon, sales-rep and hospital lookup DataSets in Session. The result DataSet stays in
 * Session["ds"] so paging rebinds without querying again.
 */
#region Name Space
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
#endregion


public partial class SalesAdditionalDetailsUpdate : System.Web.UI.Page
{
    #region Variable Declaration
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    DateTime datetime;
    string distributorId = string.Empty;
    string query = string.Empty;
    string HospitalCustGroupId = string.Empty;
    string HospitalCustSubgroupId = string.Empty;
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
     int strLoginType;
     string connectionString = "";
    /// <summary>
    /// Shared by getSettings and BindData; each assigns a new connection here before opening it.
    /// </summary>
    OdbcConnection conn;
    #endregion

    # region  Button Events
    protected void Page_Load(object sender, EventArgs e)
    {
        this.connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string connectionStringSql = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        // Session["LoginType"] must hold a boxed int; a missing value makes this cast throw.
        strLoginType = (int)Session["LoginType"];
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            // The setting must hold a month number; a non-numeric value makes Convert.ToInt32
            // throw FormatException.
            int ssmonth = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = DateTime.Today;

            // If today's month comes before that month, the range starts in the previous year:
            // FIRSTMONTH 4 with today in month 2 of year Y gives "01-<month 4 name>-(Y-1)".
            if (datetime.Month < ssmonth)
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(ssmonth) + "-" + (datetime.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + rpt.getMonthInWords(ssmonth) + "-" + datetime.Year;
            }
            // The to date is today, with the day number not zero-padded.
            txtToDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;


            query = string.Empty;
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

            using (SqlConnection SqlCon = new SqlConnection(connectionStringSql))
            {
                SqlCon.Open();
                using (SqlCommand SqlCmd = new SqlCommand(query, SqlCon))
                {
                    SqlCmd.CommandType = CommandType.Text;
                    SqlCmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(SqlCmd.ExecuteScalar());
                    // Session["DistributorId"] is overwritten later by
                    // ddlDistributor_SelectedIndexChanged.
                    Session["DistributorId"] = distributorId.ToString();
                }
                SqlCon.Close();
            }

            query = string.Empty;

            // Login type 3 sees only its own distributor and gets no placeholder item, so BindData
            // always passes a real distributor id for it.
            if (strLoginType == 3)
            {
                query = "select DistributorId, Distributor from dbo.PDistributor where Distributorid='" + distributorId.Replace("'", "''") + "' ";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();

            }
            else
            {
                string loginId = (string)(Session["LoginId"]);
                // A distributor is listed when its AREAID belongs to an area whose AreaParentId
                // contains any of the user's mapped area ids as a substring.
                query = "select DistributorId, Distributor from dbo.PDistributor where AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (loginId == null ? null : loginId.Replace("'", "''")) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor ";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The placeholder is the label text minus its last two characters; BindData
                // compares the selection against the same cut text to detect that no distributor
                // was chosen.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }


        }
    }
    /// <summary>
    /// Returns the Name column of the Settings row with the given Id; ODBC errors are swallowed and
    /// leave an empty string.
    /// </summary>
    public string getSettings(string Id)
    {
        string SName = string.Empty;
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand Cmd = null;
        OdbcDataReader objRsId = null;
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            string procName = "Select Name From Settings Where Id = ?";
            Cmd = new OdbcCommand(procName, conn);
            // ODBC binds parameters by position to the ? marker, so the "@Id" name is not used for
            // matching.
            Cmd.Parameters.AddWithValue("@Id", Id.Trim());
            objRsId = Cmd.ExecuteReader();
            objRsId.Read();
            SName = objRsId["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            conn.Close();
            Cmd.Dispose();

        }

        return SName;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            BindData();

            if (gdv.Rows.Count > 0)
            {
                // The lookups are loaded only while none of the three is cached, so they are
                // fetched once per session.
                if (Session["dsSurgeon"] == null && Session["dsSalesRep"] == null && Session["dsHospital"] == null)
                {
                    HospitalCustGroupId = getSettings("HOSPITALCUSTOMERGROUPID");
                    HospitalCustSubgroupId = getSettings("HOSPITALCUSTOMERSUBGROUPID");

                    query = string.Empty;
                    query = "select distinct Id, SurgeonName + '-'+ ERPCode as SurgeonName from dbo.SURGEONMASTER order by SurgeonName";

                    DataSet dsSurgeon = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSurgeon"] = dsSurgeon;

                    query = string.Empty;
                    query = "select Id,Name from usermaster where type='2' ";
                    DataSet dsSR = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = dsSR;


                    query = string.Empty;
                    query = "select customerid as ID, party +'-'+ERPCode as party from pcustomer  ";
                    if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
                    {
                        // The group setting is prefixed to "id" to form a column name and the
                        // subgroup setting becomes the IN list: "G" and "1,2" give " where Gid in
                        // (1,2) ".
                        query = query + " where " + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") ";
                    }
                    query = query + " order by party";

                    DataSet dsHospital = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospital;

                }

            }
            else if (errLabel.Text == "")
            {
                // Shown only when BindData has not already set its own failure message.
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists for selected criteria.";
            }
       }
        catch { }
    }
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// Opens an ODBC connection, runs prSalesDetailsUpdate with distributor, from date and to date
    /// in that order, and binds the result to gdv and Session["ds"].
    /// </summary>
    private void BindData()
    {

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            DataTable dt = new DataTable();

            string str = string.Empty;
            string distributor = string.Empty;
            // Both branches run the same command; choosing the placeholder leaves the distributor
            // parameter empty, and only a real choice records DistMasterCriteria.
            if (ddlDistributor.SelectedValue.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                str = "exec prSalesDetailsUpdate ?,?,?";

            }
            else
            {
                str = "exec prSalesDetailsUpdate ?,?,?";
                distributor = ddlDistributor.SelectedValue.ToString();
                Session["DistMasterCriteria"] = "Distributor : " + ddlDistributor.SelectedItem.ToString();
            }


            OdbcDataAdapter myAdapter3 = new OdbcDataAdapter(str, conn);
            // The three parameters are bound by position, so this Add order must match the
            // procedure's argument order.
            myAdapter3.SelectCommand.Parameters.AddWithValue("@DistributorId", distributor);
            myAdapter3.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            myAdapter3.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            DataSet ds = new DataSet();
            // A timeout of 0 lets the procedure run with no time limit.
            myAdapter3.SelectCommand.CommandTimeout = 0;
            myAdapter3.Fill(ds);
            Session["ds"] = ds;
            gdv.DataSource = ds;
            gdv.DataBind();
        }
        catch (Exception Ex)
        {
            // On any failure the grid is emptied and the message set here is what btnGo_Click
            // keeps.
            gdv.DataSource = null;
            gdv.DataBind();
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Unable to load data for the selected criteria.";
        }
        finally
        {
            if (conn != null) conn.Close();
        }
    }
    #endregion

    protected void btnHidden_Click(object sender, EventArgs e)
    {
        BindData();
        // Binds again with the source BindData just set.
        gdv.DataBind();
    }
    protected void gdv_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Pages through the cached result, so a BindData call must already have stored
        // Session["ds"].
        gdv.DataSource = (DataSet)Session["ds"];
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();     
    }
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["DistributorId"] = ddlDistributor.SelectedValue.ToString();
    }
}
