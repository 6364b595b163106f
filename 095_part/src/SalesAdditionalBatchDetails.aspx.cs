/*
 * Lets a user enter a batch number for each item on one sales voucher, in a window the page closes
 * itself after saving or cancelling. Voucher number and distributor id come from the query string
 * on every request, and the user id comes from session. On first load, the grid is filled from
 * rows already cached for the voucher in the session DataTable "batchDetailsdt", or else from a
 * database query. Saving replaces the voucher's rows in that session table with the grid's values;
 * the save handler writes nothing to the database.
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
using System.Linq;

public partial class SalesAdditionalBatchDetails : System.Web.UI.Page
{
    /// <summary>
    /// Page-level fields are reset on each request, so every handler re-reads the voucher and
    /// distributor from the query string before using them.
    /// </summary>
    String voucherNo, distributorID, distributor, strUserId, query;
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dtBatchDetails = new DataTable();
        string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = ((string)(Session["UserId"]));
        // Both query-string values must be present; a missing one makes ToString throw before
        // anything is shown.
        voucherNo = Request.QueryString["vouchernumber"].ToString();
        lblVoucherName.Text = voucherNo;

        distributorID = Request.QueryString["distributorid"].ToString();

        query = string.Empty;

        // The UserId condition makes the name resolve only for a distributor owned by the current
        // user.
        query = "select Distributor from dbo.PDistributor where DistributorId=@DistributorId and UserId = @UserId";

        using (SqlConnection conn = new SqlConnection(SqlConnectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@DistributorId", distributorID);
                // Requires Session["UserId"] to be set; if it is null, ToString throws a
                // NullReferenceException before the query runs.
                cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                // ExecuteScalar returns null when no row matches, and Convert.ToString turns that
                // into an empty string, so the label is left blank.
                distributor = Convert.ToString(cmd.ExecuteScalar());
                lblDistributorName.Text = distributor;
            }
            conn.Close();
        }

        // The grid is bound only on the first request; on postbacks it is not rebound, so the save
        // handler reads the values the user typed.
        if (Page.IsPostBack == false)
        {
            // The five columns, in this order, are the layout that DataBindToGrid and the save
            // handler rely on when adding rows.
            if (Session["batchDetailsdt"] == null)
            {
                dtBatchDetails.Columns.Add("VoucherNumber");
                dtBatchDetails.Columns.Add("Code");
                dtBatchDetails.Columns.Add("Name");
                dtBatchDetails.Columns.Add("SaleQuantity");
                dtBatchDetails.Columns.Add("BatchNumber");

                Session["batchDetailsdt"] = dtBatchDetails;
            }
            DataBindToGrid();
        }
    }

    /// <summary>
    /// Runs a caller-built text command on a new connection and returns the filled table; the
    /// connection is disposed on leaving the using block, while the caller keeps the command.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable spDt = new DataTable();
        string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        using (SqlConnection conn = new SqlConnection(SqlConnectionString))
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.Connection = conn;
            conn.Open();
            sda.SelectCommand = cmd;
            sda.Fill(spDt);
        }
        return spDt;
    }

    /// <summary>
    /// Prefers cached session rows for this voucher over the database, so edits saved earlier
    /// reappear when the window is reopened.
    /// </summary>
    private void DataBindToGrid()
    {
        voucherNo = Request.QueryString["vouchernumber"].ToString();
        distributorID = Request.QueryString["distributorid"].ToString();

        gdv.DataSource = null;
        gdv.DataBind();
        DataTable dt = new DataTable();
        DataTable dtBatchDetails = new DataTable();
        dtBatchDetails.Columns.Add("VoucherNumber");
        dtBatchDetails.Columns.Add("Code");
        dtBatchDetails.Columns.Add("Name");
        dtBatchDetails.Columns.Add("SaleQuantity");
        dtBatchDetails.Columns.Add("BatchNumber");
        if (Session["batchDetailsdt"] != null)
        {
            dt = (DataTable)Session["batchDetailsdt"];
            // Compares the first column, VoucherNumber, with the current voucher; rows deleted by
            // the save handler are skipped because Select() returns only current rows.
            if (dt.Select().Any(x => x.ItemArray[0].ToString() == voucherNo))
            {
                // Single quotes are doubled for the filter expression, so voucher A'1 becomes the
                // filter [VoucherNumber]='A''1'.
                foreach (var row in dt.Select("[VoucherNumber]='" + voucherNo.Replace("'", "''") + "'"))
                {
                    // DataTable column lookup by name is case-insensitive when unambiguous, so
                    // "batchNumber" resolves to the BatchNumber column.
                    dtBatchDetails.Rows.Add(row["VoucherNumber"], row["Code"], row["Name"], row["SaleQuantity"]
                     , row["batchNumber"]);
                }

                gdv.DataSource = dtBatchDetails;
                gdv.DataBind();

                dtBatchDetails = null;
                return;
            }
            else
            {
                BindData();
                dtBatchDetails = null;
            }
        }
        else
        {
            BindData();
        }
    }

    /// <summary>
    /// Loads the voucher's lines with any stored batch number, restricted to distributors belonging
    /// to the session user.
    /// </summary>
    private void BindData()
    {
        try
        {
            voucherNo = Request.QueryString["vouchernumber"].ToString();
            distributorID = Request.QueryString["distributorid"].ToString();
            gdv.DataSource = null;
            gdv.DataBind();

            DataTable dt = new DataTable();
            string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            errLabel.Text = string.Empty;

            query = string.Empty;

            query = @"select distinct sales.DistributorId,sales.VoucherNumber,sales.CustomerId,sales.ItemId,sales.SaleQuantity,itemlink.Name,itemlink.Code, BatchNumber 
                        from sales left outer join itemlink on itemlink.code=sales.itemcode and sales.DistributorId=itemlink.DistributorId left join SALESADDITIONALBATCHDETAILS on SALESADDITIONALBATCHDETAILS.DistributorId=sales.distributorid and SALESADDITIONALBATCHDETAILS.VoucherNumber=sales.VoucherNumber and SALESADDITIONALBATCHDETAILS.ItemCode=SALES.ItemCode
                        where sales.vouchernumber=@VoucherNumber and sales.distributorid=@DistributorId and itemlink.distributorid=@DistributorId
                        and sales.distributorid in (select DistributorId from dbo.PDistributor where UserId = @UserId)";

            SqlCommand cmd = new SqlCommand(query);
            // A CommandTimeout of zero means the query may run with no time limit.
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@VoucherNumber", voucherNo);
            cmd.Parameters.AddWithValue("@DistributorId", distributorID);
            // With no session user the parameter is DBNull, and "UserId = NULL" matches nothing in
            // SQL, so the grid comes back empty.
            cmd.Parameters.AddWithValue("@UserId", (object)strUserId ?? DBNull.Value);
            dt = GetData(cmd);
            Session["dt"] = dt;
            gdv.DataSource = dt;
            gdv.DataBind();

            // Counting grid rows after binding covers both an empty result and a result the grid
            // shows no rows for.
            if (gdv.Rows.Count == 0)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists.";
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Only runs when the page validators pass; otherwise it just shows the batch-number-required
    /// message.
    /// </summary>
    protected void btnSaveBatchAdditionalDetails_Click(object sender, EventArgs e)
    {
        if (Page.IsValid)
        {
            try
            {
                voucherNo = Request.QueryString["vouchernumber"].ToString();
                distributorID = Request.QueryString["distributorid"].ToString();
                DataTable dt = new DataTable();
                if (Session["batchDetailsdt"] != null)
                {
                    dt = (DataTable)Session["batchDetailsdt"];
                    // dt is the same instance stored in session, so these deletions take effect
                    // there even before it is stored again.
                    if (dt.Select().Any(x => x.ItemArray[0].ToString() == voucherNo))
                    {
                        foreach (var row in dt.Select("[VoucherNumber]='" + voucherNo.Replace("'", "''") + "'"))
                        {
                            row.Delete();
                        }
                    }
                }

                bool sessionValue = false;
                string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

                // Each grid row yields one cached row, built from the hidden voucher field and the
                // row's labels and text box.
                for (int i = 0; i < gdv.Rows.Count; i++)
                {
                    HiddenField voucherno = (HiddenField)gdv.Rows[i].FindControl("hdfVoucherNumber");
                    Label itemCode = (Label)gdv.Rows[i].FindControl("lblItemCode");
                    Label itemName = (Label)gdv.Rows[i].FindControl("lblName");
                    Label SaleQuantity = (Label)gdv.Rows[i].FindControl("lblSaleQuantity");
                    TextBox batchNumber = (TextBox)gdv.Rows[i].FindControl("txtBatchNumber");

                    string vNo = voucherno.Value;
                    string strDistId = (string)Session["DistributorId"];
                    string itemCod = itemCode.Text;
                    string sQuantity = SaleQuantity.Text;
                    string iName = itemName.Text;
                    string bNumber = batchNumber.Text;

                    // Values are added in the session table's column order: VoucherNumber, Code,
                    // Name, SaleQuantity, BatchNumber.
                    dt.Rows.Add(vNo, itemCod, iName, sQuantity, bNumber);
                    sessionValue = true;
                }

                // Only when the grid had at least one row is the table stored again and the window
                // closed; with an empty grid the window stays open.
                if (sessionValue == true)
                {
                    Session["batchDetailsdt"] = dt;
                    // The script written to the response closes the browser window that hosts this
                    // page.
                    Response.Write("<script language='javascript'> {;self.window.close();} </script>");
                }
            }
            catch (Exception ex)
            {
                Trace.Warn("SalesAdditionalBatchDetails", "Saving batch details failed.", ex);
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Unable to save batch details.";
            }
        }
        else
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "* Batch Number Required.";
        }
    }

    /// <summary>
    /// Inserts by position, so the four values must match the column order of
    /// SALESADDITIONALBATCHDETAILS; null arguments are sent as DBNull.
    /// </summary>
    private void InsertBatchDetailsData(String strDistId, String VoucherNumber, String code, String batchNo)
    {
        string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string insertquery = "Insert into SALESADDITIONALBATCHDETAILS values(@DistributorId,@VoucherNumber,@ItemCode,@BatchNumber)";
        using (SqlConnection conn = new SqlConnection(SqlConnectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(insertquery, conn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", (object)strDistId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@VoucherNumber", (object)VoucherNumber ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ItemCode", (object)code ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@BatchNumber", (object)batchNo ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Removes every stored batch row for the given distributor and voucher, whatever the item
    /// code.
    /// </summary>
    private void DeleteBatchDetailsData(String strDistId, String VoucherNumber)
    {
        string SqlConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string deletequery = "DELETE dbo.SALESADDITIONALBATCHDETAILS where DistributorId = @DistributorId and VoucherNumber=@VoucherNumber";

        deletequery = deletequery + " and VoucherNumber = @VoucherNumber ";

        using (SqlConnection conn = new SqlConnection(SqlConnectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(deletequery, conn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", (object)strDistId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@VoucherNumber", (object)VoucherNumber ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Closes the window without touching the session table, so rows saved earlier for the voucher
    /// stay cached.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {;self.window.close();} </script>");
    }
}
