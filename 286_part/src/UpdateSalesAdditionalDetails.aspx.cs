/*
 * Lets a user look up sales vouchers over a date range and show each voucher's customer, surgeon
 * and sales rep in a grid. On first load it sets the range from the fiscal first month in Settings
 * to today. It also saves the user's own distributor in Session["DistributorId"] and fills the
 * distributor list. BindData builds the query from the dates, the chosen or session distributor
 * and two settings that set the customer group column and its id list. btnGo_Click then caches the
 * surgeon, sales rep and hospital lists in session once per session, after a search that returns
 * rows.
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
using ExportToExcel;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class UpdateSalesAdditionalDetails : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblFrom;
    protected TextBox txtFromDate;
    protected Label lblTo;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Button btnGo;
    protected Button btnReset;
    protected Label errLabel;
    protected GridView gdv;
    protected UpdatePanel UpdatePanel1;
    protected HtmlGenericControl dvGrid;
    protected HtmlGenericControl Div1;
    protected Button btnHidden;
    protected HtmlForm form1;

    GenClass dmGen = new GenClass();
  
    /// <summary>
    /// Today's date. It is set only while the first load fills the date boxes.
    /// </summary>
    private DateTime datetime;

    Report rpt = new Report();
    string distributorId = string.Empty;
    string query = string.Empty;

    string HospitalGroupId = string.Empty;
    string HospitalSubgroupId = string.Empty;
    string strUserId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        string lconnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string lScsconnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // Convert.ToString turns a missing session value into an empty string, not null.
        strUserId = Convert.ToString(Session["UserId"]);

        if (!IsPostBack)
        {
            // FIRSTMONTH is the fiscal year's first month. With it at 4 and today in month 2 of
            // year Y, month 2 < 4, so From becomes 01-(name of month 4)-(Y-1). Today in month 6
            // gives 01-(name of month 4)-Y instead.
            int month = Convert.ToInt32(getSettings("FIRSTMONTH"));
            datetime = DateTime.Today;
            if (datetime.Month < month)
            {
                txtFromDate.Text = "01" + "-" + rpt.getMonthInWords(month) + "-" + (datetime.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01" + "-" + rpt.getMonthInWords(month) + "-" + (datetime.Year);
            }
            // To is today, with the day unpadded, so the 5th gives 5-(month name)-year.
            txtToDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            query = string.Empty;
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection conn = new SqlConnection(lScsconnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());

                    // Convert.ToString makes an empty string when the user has no distributor row.
                    // That empty value is what BindData then filters on when no distributor is
                    // picked.
                    distributorId = Convert.ToString(cmd.ExecuteScalar());

                    Session["DistributorId"] = distributorId.ToString();
                }
                conn.Close();
            }

            query = string.Empty;
            query = "select DistributorId, Distributor from dbo.PDistributor order by Distributor";

            ddlDistributor.DataSource = dmGen.FillCombo(lconnectionString, "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();

            // Inserted after DataBind so the placeholder stays first. BindData checks for this
            // exact text to decide that no distributor was chosen.
            ddlDistributor.Items.Insert(0, "Select Distributor");
        }
    }

    /// <summary>
    /// Returns the Name column of the Settings row whose Id matches the trimmed argument. Only the
    /// first row read is used. An OdbcException is swallowed and gives an empty string.
    /// </summary>
    public string getSettings(string Id)
    {
        string FirstMonth = string.Empty;

        #region connection

        string lconnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcConnection conn = null;
        OdbcCommand cmd = null;
        OdbcDataReader objReader = null;

        try
        {
            conn = new OdbcConnection(lconnectionString);
            conn.Open();
            string cmdText = "Select Name From Settings Where Id = ?";
            cmd = new OdbcCommand(cmdText, conn);
            // ODBC binds parameters by position, so this value fills the single ? placeholder.
            cmd.Parameters.AddWithValue("Id", Id.Trim());

            objReader = cmd.ExecuteReader();
            objReader.Read();

            FirstMonth = objReader["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            conn.Close();
            cmd.Dispose();
        }

        return FirstMonth;
        #endregion
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside a quoted T-SQL literal; null becomes an empty
    /// string.
    /// </summary>
    private static string SqlQuote(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        return value.Replace("'", "''");
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            BindData();
            if (gdv.Rows.Count > 0)
            {
                // The three lookup lists load only while all three session keys are empty, so this
                // runs once per session and only after a search that found rows.
                if (Session["dsSurgeon"] == null && Session["dsSalesRep"] == null && Session["dsHospital"] == null)
                {
                    HospitalGroupId = getSettings("HospitalGroupId");
                    HospitalSubgroupId = getSettings("HospitalSubgroupId");
                    
                    query = string.Empty;
                    query = "select distinct Id, SurgeonName from dbo.SURGEONMASTER order by SurgeonName";
                    DataSet dsSurgeon = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSurgeon"] = dsSurgeon;

                    query = string.Empty;
                    // The user id is quoted into the function argument. Sales reps are limited to
                    // users of type 2 linked to this user's customers.
                    query = "select Id,Name from usermaster where type='2' and id in (select userid from CUSTOMERDIVISIONSALESMAN where customerid in (select distinct customerid from fnGetCustomersOnly('" + SqlQuote(strUserId) + "'))) Order by Name";
                    DataSet dsSalesRep = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = dsSalesRep;

                    query = string.Empty;
                    // The HospitalGroupId setting goes directly in front of id to form the column
                    // name, and HospitalSubgroupId becomes the list inside in (...).
                    query = "select customerid as ID, party from pcustomer where " + HospitalGroupId + "id in (" + HospitalSubgroupId + ") order by party";
                    DataSet dsHospital = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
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

    private void BindData()
    {
        try
        {
            HospitalGroupId = getSettings("HospitalGroupId");
            HospitalSubgroupId = getSettings("HospitalSubgroupId");
            errLabel.Text = string.Empty;
            query = string.Empty;
            // With the placeholder selected, the query filters on the user's own distributor saved
            // in session; otherwise it uses the picked one. The two queries differ only in that
            // value.
            if (ddlDistributor.SelectedItem.ToString() == "Select Distributor")
            {
                // Joins sales to their additional details by joining DistributorId and
                // VoucherNumber into one value on each side. CustomerName shows Party only when
                // the customer's group column value is in the subgroup list, and is blank
                // otherwise.
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, SALES.VoucherNumber, case when PCustomer." + HospitalGroupId + "ID in (" + HospitalSubgroupId + ") then Party else '' end as CustomerName, SURGEONMASTER.Id as SurgeonId,  SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER where SALES.VoucherDate>='" + SqlQuote(txtFromDate.Text) + "' and SALES.VoucherDate<='" + SqlQuote(txtToDate.Text) + "' and SALES.distributorid='" + SqlQuote((string)Session["DistributorId"]) + "' and PCustomer.customerid=SALES.CustomerId and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber order by SALES.VoucherNumber";
            }
            else
            {
                query = "select distinct SALES.DistributorId as ID,PCustomer.CustomerId, SALES.VoucherNumber, case when PCustomer." + HospitalGroupId + "ID in (" + HospitalSubgroupId + ") then Party else '' end as CustomerName, SURGEONMASTER.Id as SurgeonId,  SURGEONMASTER.SurgeonName, USERMASTER.Id as SalesRepId, USERMASTER.Name as SalesRepName from SALES, PCustomer, dbo.SALESADDITIONALDETAILS, dbo.SURGEONMASTER, dbo.USERMASTER where SALES.VoucherDate>='" + SqlQuote(txtFromDate.Text) + "' and SALES.VoucherDate<='" + SqlQuote(txtToDate.Text) + "' and SALES.distributorid='" + SqlQuote(ddlDistributor.SelectedValue.ToString()) + "' and PCustomer.customerid=SALES.CustomerId and SURGEONMASTER.Id = SALESADDITIONALDETAILS.SurgeonId and USERMASTER.Id = SALESADDITIONALDETAILS.SalesRepId and SALES.DistributorId+SALES.VoucherNumber = SALESADDITIONALDETAILS.DistributorId+SALESADDITIONALDETAILS.VoucherNumber order by SALES.VoucherNumber";
            }
            // Any error empties the grid and shows the message below, which btnGo_Click keeps.
            gdv.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            gdv.DataBind();
        }
        catch (Exception)
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Unable to load data for selected criteria. Please check the values entered.";
            gdv.DataSource = null;
            gdv.DataBind();
        }
    }

    protected void btnHidden_Click(object sender, EventArgs e)
    {
        // Rebinds the grid with the current dates and distributor, without the lookup caching that
        // btnGo_Click does.
        BindData();
        gdv.DataBind();
    }
}
