/*
 * Shows the item lines of one sales voucher in a popup and saves extra details for it: a hospital,
 * a sales representative and a remark. On first load Page_Load fills the labels from the query
 * string and takes the hospital match and the sales-rep list from DataSets already held in
 * session. It then runs BindData, which queries through GetData and keeps the result in session
 * for paging. btnUpdate_Click reads the hidden hospital and surgeon fields and the sales-rep
 * dropdown, and InsertData writes one row. On success, script tells the opener window to refresh
 * and closes the popup.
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
using System.Drawing;

public partial class SalesAdditionalDetailsPopup : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    string strUserId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;

    
    protected void Page_Load(object sender, EventArgs e)
    {
        string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strUserId = (string)Session["UserId"];

        // Runs only on the first request. On postbacks the controls keep their values from view
        // state, so the hospital match and the sales-rep choice are still in place when
        // btnUpdate_Click reads them.
        if (!Page.IsPostBack)
        {
            try
            {
                if (Request.QueryString["id"] != "")
                {
                    // The labels get HTML-encoded copies for display, while BindData receives the
                    // raw query-string values, which reach SQL only as parameters.
                    lblVoucherName.Text = Server.HtmlEncode(Request.QueryString["ID"]);
                    lblCustomerCode.Text = Server.HtmlEncode(Request.QueryString["CustomerCode"]);
                    lblCustomerName.Text = Server.HtmlEncode(Request.QueryString["Name"]);
                    string CustomerId = Request.QueryString["CustomerId"];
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
    /// Loads the item lines of one voucher for the given customer and the session distributor. The
    /// table is also put in Session["dtUpdateItem"], so gvItemDetails_PageIndexChanging can rebind
    /// it without querying again.
    /// </summary>
    private void BindData(string strVoucherNumber, string strCustCode, string strCustId)
    {
        try
        {
            DataTable dt = new DataTable();

            string strSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;

            query = string.Empty;

            // Style 106 gives day, month abbreviation and year separated by spaces, and replace
            // turns the spaces into slashes (dd/Mon/yyyy). Sales rows must match itemlink on
            // distributor, target item id and code, so a sale with no such itemlink row is not
            // listed.
            query = "select replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as VoucherDate, ItemCode, name as ItemName, SaleQuantity from sales  ,itemlink  where itemlink.distributorid=sales.distributorid and itemlink.TargetId=sales.itemid and itemlink.code=sales.itemcode and VoucherNumber=@VoucherNumber and customerCode=@CustomerCode and customerid=@CustomerId and sales.distributorId=@DistributorId ";
            
            SqlCommand cmd = new SqlCommand(query);
            // A null argument becomes an empty string, because AddWithValue with a null value
            // would leave the parameter unsupplied.
            cmd.Parameters.AddWithValue("@VoucherNumber", (object)strVoucherNumber ?? string.Empty);
            cmd.Parameters.AddWithValue("@CustomerCode", (object)strCustCode ?? string.Empty);
            cmd.Parameters.AddWithValue("@CustomerId", (object)strCustId ?? string.Empty);
            cmd.Parameters.AddWithValue("@DistributorId", (object)(string)Session["DistributorId"] ?? string.Empty);

            dt = GetData(cmd);

            Session["dtUpdateItem"] = dt;

            gvItemDetails.DataSource = dt;
            gvItemDetails.DataBind();
        }
        catch (Exception ex)
        {

        }
        return;
    }
    /// <summary>
    /// Runs a text command on a new connection built from SqlConnectionString and returns the
    /// filled table. The using block disposes the connection even when Fill throws, and the
    /// exception then reaches the caller.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();

        String strSqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        using (SqlConnection con = new SqlConnection(strSqlConnectionString))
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
    private void getSurgeon()
    {
    }
    /// <summary>
    /// Binds the dropdown to the Id and Name columns of the DataSet cached in
    /// Session["dsSalesRep"]. The prompt item at index 0 is the text btnUpdate_Click compares
    /// against to tell that no rep was chosen.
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
        return;
    }
    /// <summary>
    /// Finds the customer in the first table of Session["dsHospital"] by its id column. On a match,
    /// column 1 fills txtCustomerCode and column 0 goes to hdfCustomerid, which btnUpdate_Click
    /// sends as HospitalId. With no match, both keep their previous values.
    /// </summary>
    private void getHospital()
    {
        try
        {
           
            DataSet dsGetHospital = new DataSet(); 
            dsGetHospital=(DataSet)Session["dsHospital"];

            string customerId = Request.QueryString["CustomerId"];

            // DataTable.Select takes a filter expression, so the CustomerId text is written
            // straight into it; a CustomerId of 42 gives the filter id=42.
            DataRow [] dr = dsGetHospital.Tables[0].Select("id="+ Request.QueryString["CustomerId"]);

            if (dr.Length > 0)
            {
                txtCustomerCode.Text = dr[0][1].ToString();
                hdfCustomerid.Value = dr[0][0].ToString();                              
            }
        }
        catch (Exception ex)
        {

        }
        return;
    }

    /// <summary>
    /// Closes the popup through a script written to the response and drops the
    /// valuesBeforeOperation session entry.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {  
            Response.Write("<script language='javascript'> {self.close();} </script>");
            Session.Remove("valuesBeforeOperation");            
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        errLabel.Text = "";
        
        string strHospitalId = string.Empty;
        string strSurgeonId = string.Empty;
        string strSalesRepId = string.Empty;        

        string strVoucherNumber = Request.QueryString["ID"];        

        try
        {
            strHospitalId = hdfCustomerid.Value;
            strSurgeonId = hdfSurgeonId.Value;

            // The prompt text means no choice, so strSalesRepId stays empty and InsertData stores
            // NULL for it.
            if (ddlSalesRepName.SelectedItem.ToString() != "Select Sales Representative")
            {
                strSalesRepId = ddlSalesRepName.SelectedValue.ToString();
            }

            // At least one of hospital, surgeon or sales rep must be set. With all three empty,
            // nothing is inserted and the red message is shown; the remark takes no part in this
            // check.
            if (string.IsNullOrEmpty(strHospitalId.ToString()) && string.IsNullOrEmpty(strSurgeonId.ToString()) && string.IsNullOrEmpty(strSalesRepId.ToString()))
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Add Remark.";
                return;
            }

            InsertData(strVoucherNumber, strHospitalId, strSurgeonId, strSalesRepId, txtRemark.Text);
            
            errLabel.ForeColor = Color.Green;
            errLabel.Text = "Record Updated Successfully.";
            
        }
        catch (Exception ex)
        {
            errLabel.ForeColor = Color.Red;
            errLabel.Text = "Record could not be updated.";
        }
        finally
        {
            // The success text is set only when InsertData returned without throwing. In that case
            // the script clicks btnHidden in the opener window and then closes this popup.
            if (errLabel.Text == "Record Updated Successfully.")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnHidden').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
        return;
    }
    /// <summary>
    /// Inserts one SALESADDITIONALDETAILS row without a column list, so the six values must follow
    /// the table's column order: distributor, voucher, hospital, surgeon, sales rep, remark.
    /// </summary>
    private void InsertData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId, string strRemark)
    {
        string strConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string query = "Insert into SALESADDITIONALDETAILS values(@DistributorId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId,@Remark)";

        using (SqlConnection objSqlConn = new SqlConnection(strConnectionString))
        {
            objSqlConn.Open();
            using (SqlCommand cmd = new SqlCommand(query, objSqlConn))
            {
                cmd.Parameters.AddWithValue("@DistributorId", (object)(string)Session["DistributorId"] ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", (object)VoucherNumber ?? string.Empty);
                // Empty strings are stored as database NULL, so an unchosen hospital, surgeon or
                // rep, or a blank remark, becomes NULL rather than ''.
                cmd.Parameters.AddWithValue("@HospitalId", HospitalId.Equals("") ? (object)DBNull.Value : HospitalId);
                cmd.Parameters.AddWithValue("@SurgeonId", SurgeonId.Equals("") ? (object)DBNull.Value : SurgeonId);
                cmd.Parameters.AddWithValue("@SalesRepId", SalesRepId.Equals("") ? (object)DBNull.Value : SalesRepId);
                cmd.Parameters.AddWithValue("@Remark", strRemark.Equals("") ? (object)DBNull.Value : strRemark);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Pages through the table cached by BindData, so the rows shown are those loaded on the first
    /// request.
    /// </summary>
    protected void gvItemDetails_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvItemDetails.DataSource = (DataTable)Session["dtUpdateItem"];
        gvItemDetails.PageIndex = e.NewPageIndex;
        gvItemDetails.DataBind();
    }
}
