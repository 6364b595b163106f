/*
 * Shows a popup for one sales voucher. The query string supplies the voucher, customer code, name
 * and id, and the hospital and sales-representative choices come from DataSets already held in
 * session. The voucher's item lines are read from SQL Server into a grid, and that table is kept
 * in session so paging rebinds without a new query. Update writes one row of hospital, surgeon,
 * sales representative and remark into SALESADDITIONALDETAILS, then tells the opener window to
 * refresh and closes the popup.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;


public partial class SalesAdditionalDetailsPopup : System.Web.UI.Page
{

    GenClass dmGen = new GenClass();
    string strUserId = string.Empty;
    String query = String.Empty;
    string distributorId = String.Empty;
    /// <summary>
    /// Setup runs only on the first request; on postbacks the labels, list and grid are restored
    /// from view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string strConnectionstring = ConfigurationSettings.AppSettings["ConnectionString"];
        string strSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        strUserId = (string)Session["UserId"];

        if (!Page.IsPostBack)
        {
            try
            {
                // ASP.NET query-string lookups ignore case, so "id" and "ID" read the same value.
                // An absent key gives null, which is not equal to "" and so still enters this
                // block.
                if (Request.QueryString["id"] != "")
                {
                    // The values are HTML-encoded so that any markup in the URL is shown as plain
                    // text.
                    lblVoucherName.Text = HttpUtility.HtmlEncode(Request.QueryString["ID"]);
                    lblCustomerCode.Text = HttpUtility.HtmlEncode(Request.QueryString["CustomerCode"]);
                    lblCustomerName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"]);
                    String QueryCustomerCode = Request.QueryString["CustomerId"];

                    // These three calls fill separate controls (hospital fields, representative
                    // list, item grid), so their order does not matter.
                    getHospital();
                    getSalesRepresentative();
                    BindData(Request.QueryString["ID"], Request.QueryString["CustomerCode"], Request.QueryString["CustomerId"]);

                }
            }
            catch (Exception ex)
            {
            }
        }

    }

    /// <summary>
    /// Reads the voucher's item lines for the given voucher and customer and the session's
    /// distributor. It shows them and also stores the table in Session["dtUpdateItem"] for
    /// gvItemDetails_PageIndexChanging.
    /// </summary>
    private void BindData(string strVoucherNumber, string strCustCode, string strCustId)
    {
     
        try
        {
            DataTable dt = new DataTable();
            string strSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            errLabel.Text = string.Empty;

            query = string.Empty;
            // Style 106 gives day, abbreviated month and year separated by spaces, and the replace
            // turns the spaces into slashes. The join matches item links on distributor, target id
            // and code so each sale line picks up its item name.
            query = "select replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as VoucherDate, ItemCode, name as ItemName, SaleQuantity" +
                   " from sales  ,itemlink  where itemlink.distributorid=sales.distributorid and itemlink.TargetId=sales.itemid and " +
                   "itemlink.code=sales.itemcode and VoucherNumber=@VoucherNumber and customerCode=@CustomerCode and customerid=@CustomerId and sales.distributorId=@DistributorId ";
            
            SqlCommand cmd = new SqlCommand(query);
            // A null argument is sent as an empty string, since the query string or session may
            // lack the value.
            cmd.Parameters.AddWithValue("@VoucherNumber", strVoucherNumber ?? string.Empty);
            cmd.Parameters.AddWithValue("@CustomerCode", strCustCode ?? string.Empty);
            cmd.Parameters.AddWithValue("@CustomerId", strCustId ?? string.Empty);
            cmd.Parameters.AddWithValue("@DistributorId", (String)Session["DistributorId"] ?? string.Empty);
            dt = GetData(cmd);

            Session["dtUpdateItem"] = dt;
            gvItemDetails.DataSource = dt;
            gvItemDetails.DataBind();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Runs a text SqlCommand against the SqlConnectionString database and returns all result rows
    /// as one DataTable. Any connection already set on the command is replaced.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        String strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        using (SqlConnection con = new SqlConnection(strConnString))
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            // The connection is opened here and closed when this method returns.
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
            return dt;
        }
    }

    private void getSurgeon()
    {

    }

    /// <summary>
    /// Binds the DataSet cached in Session["dsSalesRep"], with Id as the value and Name as the
    /// text, and puts a placeholder first. btnUpdate_Click compares against that exact placeholder
    /// text, so the two strings must stay equal.
    /// </summary>
    private void getSalesRepresentative()
    {
        try
        {
            ddlSalesRepName.DataSource = (DataSet)Session["dsSalesRep"];
            ddlSalesRepName.DataValueField = "Id";
            ddlSalesRepName.DataTextField = "Name";
            ddlSalesRepName.DataBind();
            ddlSalesRepName.Items.Insert(0, "Select Sales Representative");
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Finds the row in the first table of Session["dsHospital"] whose id equals the CustomerId
    /// query value. It copies column 1 into the text box and column 0 into the hidden field that
    /// btnUpdate_Click reads. If the session set or the query value is missing, the exception is
    /// swallowed and both fields stay blank.
    /// </summary>
    private void getHospital()
    {
        try
        {
            DataSet dsHosp = new DataSet();
            dsHosp = (DataSet)Session["dsHospital"];

            string CustomerCode = Request.QueryString["CustomerId"];

            DataRow[] foundRows;
            // Single quotes are doubled because the value sits inside a DataTable.Select filter
            // expression, where a lone quote would end the string literal.
            foundRows = dsHosp.Tables[0].Select("id='" + Request.QueryString["CustomerId"].Replace("'", "''") + "'");

            if (foundRows.Length > 0)
            {
                txtCustomerCode.Text = foundRows[0][1].ToString();
                hdfCustomerid.Value = foundRows[0][0].ToString();

            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Closes the popup with script written into the response and drops the session entry
    /// "valuesBeforeOperation".
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        errLabel.Text = "";
        string CustomerCode = string.Empty;
        string SurgeonId = string.Empty;
        string SalesRepId = string.Empty;
  
        string VoucherNumber = Request.QueryString["ID"];
        try
        {
            CustomerCode = hdfCustomerid.Value;
            SurgeonId = hdfSurgeonId.Value;

            // Index 0 is the placeholder inserted by getSalesRepresentative, so only a real choice
            // yields an id.
            if (ddlSalesRepName.SelectedItem.ToString() != "Select Sales Representative")
            {
                SalesRepId = ddlSalesRepName.SelectedValue.ToString();
            }


            // Nothing is saved unless at least one of hospital, surgeon or sales representative is
            // set; a remark alone is not enough.
            if (string.IsNullOrEmpty(CustomerCode.ToString()) && string.IsNullOrEmpty(SurgeonId.ToString()) && string.IsNullOrEmpty(SalesRepId.ToString()))
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Add Remark.";
            }
            else
            {
                InsertData(VoucherNumber, CustomerCode, SurgeonId, SalesRepId,txtRemark.Text);
                errLabel.ForeColor = Color.Green;
                errLabel.Text = "Record Updated Successfully.";
            }
        }
        catch (Exception ex)
        {
            errLabel.ForeColor = Color.Red;
            errLabel.Text = "Record could not be updated.";
        }

        finally
        {
            // Success is detected by comparing the label text, so this string must match the one
            // set after InsertData. On success the opener's btnHidden is clicked so the parent
            // page can refresh, and then the popup closes.
            if (errLabel.Text == "Record Updated Successfully.")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnHidden').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }

    }
    /// <summary>
    /// Adds one SALESADDITIONALDETAILS row. Empty strings become DBNull so unset fields are stored
    /// as SQL NULL. The INSERT lists no columns, so the six parameters must follow the table's
    /// column order: distributor, voucher, hospital, surgeon, sales representative, remark.
    /// </summary>
    private void InsertData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId,string strRemark)
    {

        string strConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        object objHospitalId = HospitalId.Equals("") ? (object)DBNull.Value : HospitalId;
        object objSurgeonId = SurgeonId.Equals("") ? (object)DBNull.Value : SurgeonId;
        object objSalesRepId = SalesRepId.Equals("") ? (object)DBNull.Value : SalesRepId;
        object objRemark = strRemark.Equals("") ? (object)DBNull.Value : strRemark;


        string strSqlQuery = "Insert into SALESADDITIONALDETAILS values(@DistributorId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId,@Remark)";
        using (SqlConnection myConn = new SqlConnection(strConnectionString))
        {
            myConn.Open();
            using (SqlCommand cmd = new SqlCommand(strSqlQuery, myConn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", (string)Session["DistributorId"] ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.Parameters.AddWithValue("@HospitalId", objHospitalId);
                cmd.Parameters.AddWithValue("@SurgeonId", objSurgeonId);
                cmd.Parameters.AddWithValue("@SalesRepId", objSalesRepId);
                cmd.Parameters.AddWithValue("@Remark", objRemark);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Pages through the table saved by BindData instead of querying again. PageIndex is set before
    /// DataBind so the new page is the one rendered.
    /// </summary>
    protected void gvItemDetails_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvItemDetails.DataSource = (DataTable)Session["dtUpdateItem"];
        gvItemDetails.PageIndex = e.NewPageIndex;
        gvItemDetails.DataBind();
    }
}
