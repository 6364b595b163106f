/*
 * Shows the sales lines of one voucher for one distributor and collects a batch number for each
 * line, in a popup that closes itself on save or cancel. The voucher and distributor come from the
 * query string; the distributor name is looked up for the signed-in user on every request. Batch
 * entries are kept in a session DataTable under "batchDetailsdt", which holds rows for every
 * voucher edited in the session and is told apart by VoucherNumber. On first load the grid shows
 * that session data for the voucher if any exists, otherwise it reads the sales lines from the
 * database. Saving replaces the voucher's session rows with the grid contents.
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
using System.Data.OleDb;
using System.Drawing;
using System.Data.Odbc;
using System.Linq;

public partial class SalesAdditionalBatchDetails : System.Web.UI.Page
{
    /// <summary>
    /// Filled from the query string and session in Page_Load and filled again by the later handlers
    /// before use.
    /// </summary>
    string voucherNo;
    string distributorID;
    string distributor;
    string strUserId;
    string query;
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Data.DataTable dt = new DataTable();

        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Session "UserId" must be set, since strUserId.ToString() in the lookup below throws on
        // null.
        strUserId = (string)Session["UserId"];
        // Both "vouchernumber" and "distributorid" must be in the query string; ToString() on a
        // missing value throws.
        voucherNo = Request.QueryString["vouchernumber"].ToString();
        lblVoucherName.Text = voucherNo;
        distributorID = Request.QueryString["distributorid"].ToString();
        query = string.Empty;
        // The lookup only finds a distributor that belongs to the current user; with no match
        // ExecuteScalar returns null, Convert.ToString turns that into "" and the label is blank.
        query = "select Distributor from dbo.PDistributor where DistributorId=@DistributorId and UserId = @UserId";
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@DistributorId", distributorID);
                cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                distributor = Convert.ToString(cmd.ExecuteScalar());
                lblDistributorName.Text = distributor;
            }
            conn.Close();
        }

        if (!IsPostBack)
        {
            // The session table is created once and shared by all vouchers; its column order
            // matters because the voucher checks read ItemArray[0] as VoucherNumber.
            if (Session["batchDetailsdt"] == null)
            {
                dt.Columns.Add("VoucherNumber");
                dt.Columns.Add("Code");
                dt.Columns.Add("Name");
                dt.Columns.Add("SaleQuantity");
                dt.Columns.Add("BatchNumber");
                Session["batchDetailsdt"] = dt;
            }
            // Runs only on the first request, so a postback does not reload the grid here.
            DataBindToGrid();
        }
    }

    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
        SqlDataAdapter sda = new SqlDataAdapter();        
        cmd.CommandType = CommandType.Text;
        cmd.Connection = con;
        con.Open();
        sda.SelectCommand = cmd;
        sda.Fill(dt);        
        }
        return dt;
    }

    private void DataBindToGrid()
    {
        voucherNo = Request.QueryString["vouchernumber"].ToString();
        distributorID = Request.QueryString["distributorid"].ToString();

        gdv.DataSource = null;
        gdv.DataBind();

        DataTable dt = new DataTable();
        // newDT gets the same five columns and receives only the rows of the current voucher.
        DataTable newDT = new DataTable();
        newDT.Columns.Add("VoucherNumber");
        newDT.Columns.Add("Code");
        newDT.Columns.Add("Name");
        newDT.Columns.Add("SaleQuantity");
        newDT.Columns.Add("BatchNumber");
        if (Session["batchDetailsdt"] != null)
        {
            dt = (DataTable)Session["batchDetailsdt"];
            // Select() with no filter returns only current rows, so rows deleted by a save are
            // skipped; for example, with session rows for vouchers V1 and V2 and
            // "vouchernumber=V2", only the V2 rows are bound.
            if(dt.Select().Any(e => e.ItemArray[0].ToString() == voucherNo))
            {
                var rowFinal = dt.Select().Where(r => r["VoucherNumber"].ToString() == voucherNo).ToArray();
                foreach (DataRow row in rowFinal)
                {
                    // "batchNumber" still finds the BatchNumber column because DataRow column
                    // lookup falls back to a case-insensitive match.
                    newDT.Rows.Add(row["VoucherNumber"], row["Code"], row["Name"], row["SaleQuantity"], row["batchNumber"]);
                }
                gdv.DataSource = newDT;
                gdv.DataBind();

                newDT = null;
            }
            else { BindData(); }
        }
        else { BindData(); }
    }

    private void BindData()
    {
        try
        {
            voucherNo = Request.QueryString["vouchernumber"].ToString();
            distributorID = Request.QueryString["distributorid"].ToString();

            gdv.DataSource = null;
            gdv.DataBind();

            DataTable dt = new DataTable();
            string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;
            query = string.Empty;
            // The left join to SALESADDITIONALBATCHDETAILS brings in any batch number already
            // stored for the voucher item, or null if none; the filter on itemlink.distributorid
            // keeps only sales rows that have a matching itemlink row.
            query = @"select distinct sales.DistributorId,sales.VoucherNumber,sales.CustomerId,sales.ItemId,sales.SaleQuantity,itemlink.Name,itemlink.Code, BatchNumber 
                        from sales left outer join itemlink on itemlink.code=sales.itemcode and sales.DistributorId=itemlink.DistributorId left join SALESADDITIONALBATCHDETAILS on SALESADDITIONALBATCHDETAILS.DistributorId=sales.distributorid and SALESADDITIONALBATCHDETAILS.VoucherNumber=sales.VoucherNumber and SALESADDITIONALBATCHDETAILS.ItemCode=SALES.ItemCode
                        where sales.vouchernumber=@VoucherNumber and sales.distributorid=@DistributorId and itemlink.distributorid=@DistributorId";


            SqlCommand c = new SqlCommand(query);
            // A timeout of 0 makes the command wait with no limit.
            c.CommandTimeout = 0;
            c.Parameters.AddWithValue("@VoucherNumber", voucherNo);
            c.Parameters.AddWithValue("@DistributorId", distributorID);

            dt = GetData(c);
            Session["dt"] = dt;
            gdv.DataSource = dt;
            gdv.DataBind();

            // An empty result leaves the grid without rows, and the message says so.
            if (gdv.Rows.Count == 0)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists.";
            }

        }
        catch (Exception exc)
        {
            // Any load failure, including a missing query-string value, ends here with a generic
            // message.
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Unable to load batch details.";
        }
    }

    protected void btnSaveBatchAdditionalDetails_Click(object sender, EventArgs e)
    {
        // Page.IsValid reflects the page's validators; when it is false only the "Batch Number
        // Required" message is shown and nothing is saved.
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
                    // The voucher's earlier entries are removed first so the save replaces them
                    // and does not append to them. dt is the same object stored in session, so the
                    // deletions act on the session table at once; rows added with Rows.Add and
                    // never accepted are removed outright by Delete.
                    if(dt.Select().Any(m => m.ItemArray[0].ToString() == voucherNo))
                    {
                        var rowToDelete = dt.Select().Where(r => r["VoucherNumber"].ToString() == voucherNo).ToArray();
                        foreach(DataRow row in rowToDelete)
                        {
                            row.Delete();
                        }
                    }
                }

                bool flag = false;
                string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
                for (int i = 0; i < gdv.Rows.Count; i++)
                {

                    HiddenField hdnVoucherNumber = (HiddenField)gdv.Rows[i].FindControl("hdfVoucherNumber");
                    Label lblItemCode = (Label)gdv.Rows[i].FindControl("lblItemCode");
                    Label lblName = (Label)gdv.Rows[i].FindControl("lblName");
                    Label lblSaleQuantity = (Label)gdv.Rows[i].FindControl("lblSaleQuantity");
                    TextBox txtBatchNumber = (TextBox)gdv.Rows[i].FindControl("txtBatchNumber");

                    string voucherNumber = hdnVoucherNumber.Value;
                    string strDistId = (string)Session["DistributorId"];
                    string strItemCode = lblItemCode.Text;
                    string saleQunatity = lblSaleQuantity.Text;
                    string name = lblName.Text;
                    string batchNo = txtBatchNumber.Text;

                    // Values are added in the session column order: voucher, code, name, quantity,
                    // batch number.
                    dt.Rows.Add(voucherNumber, strItemCode, name, saleQunatity, batchNo);
                    flag = true;
                }
                // flag is set only when the grid had at least one row; then the table is stored
                // again and a script written into the response closes the popup.
                if (flag)
                {
                    Session["batchDetailsdt"] = dt;
                    Response.Write("<script language='javascript'> {;self.window.close();} </script>");
                }
            }
             catch (Exception exc)
            {
                
            }
        }
        else
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "* Batch Number Required.";
        }
    }

    /// <summary>
    /// The INSERT names no columns, so the four values must match the table's column order; a null
    /// argument is stored as an empty string.
    /// </summary>
    private void InsertBatchDetailsData(string strDistId, string VoucherNumber, string code,string batchNo)
    {
        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Insert into SALESADDITIONALBATCHDETAILS values(@DistributorId,@VoucherNumber,@Code,@BatchNumber)";
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.Parameters.AddWithValue("@Code", code ?? string.Empty);
                cmd.Parameters.AddWithValue("@BatchNumber", batchNo ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Removes every stored batch row for the given distributor and voucher pair.
    /// </summary>
    private void DeleteBatchDetailsData(string strDistId, string VoucherNumber)
    {
        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "DELETE dbo.SALESADDITIONALBATCHDETAILS where DistributorId = @DistributorId and VoucherNumber=@VoucherNumber";

        query = query + " and VoucherNumber = @VoucherNumber ";

        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without changing the session table.
        Response.Write("<script language='javascript'> {;self.window.close();} </script>");
    }
}
