/*
 * This popup shows the sale lines of one voucher for one distributor and lets the user change the
 * hospital, surgeon, sales representative and remark stored for that voucher. On first load it
 * reads the voucher, customer, surgeon, distributor and remark from the query string. It fills the
 * hospital, surgeon and representative controls from data sets held in session, then loads the
 * item grid through GetData and caches that table in session for paging. On update it copies the
 * current SALESADDITIONALDETAILS row into the log table, deletes it and inserts the new values, in
 * that order, each on its own connection. A successful update clicks a button in the opener window
 * and closes the popup.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
public partial class SalesAdditionalDetailsUpdatePopup : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    String strUserId = String.Empty;
    String query = String.Empty;
    String distributorId = String.Empty;
    String strHospitalId = String.Empty;
    String strSurgeonId = String.Empty;
    String strSalesRepId = String.Empty;
    String strHospitalOldId = String.Empty;
    /// <summary>
    /// Page fields last for one request only, so this is set from the query string in both
    /// Page_Load and btnUpdate_Click before any query that filters on distributor.
    /// </summary>
    String strDistId = String.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {


        string myConnectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");
        string SqlString = ConfigurationSettings.AppSettings.Get("SqlConnectionString");



        strUserId = (string)(Session["UserId"]);
        if (!this.Page.IsPostBack)
        {
            try
            {
                // Only an empty id skips loading. A missing id gives null, which still passes this
                // test.
                if (Request.QueryString["id"] != "")
                {
                    // The voucher number is HTML-encoded only for display; BindData gets the raw
                    // value as a SQL parameter.
                    lblVoucherName.Text = HttpUtility.HtmlEncode(Request.QueryString["ID"]);
                    hdfCustomerid.Value = Request.QueryString["CustomerId"];
                    hdfSurgeonId.Value = Request.QueryString["SurgeonId"];
                    // This must be set before BindData runs, because its query filters on the
                    // distributor.
                    strDistId = Request.QueryString["DistributorId"];
                    txtRemark.Text = Request.QueryString["Remark"];
                    // The hidden fields set above are kept unless getHospital or getSurgeon finds
                    // a matching session row; in that case the row's id overwrites them.
                    getHospital();
                    getSalesRepresentative();
                    getSurgeon();

                    BindData(Request.QueryString["ID"], Request.QueryString["CustomerCode"], Request.QueryString["CustomerId"]);
                }
            }
            catch (Exception ex)
            {

            }
        }

    }

    private void BindData(String strVoucherNumber, String strCustCode, String strCustId)
    {

        try
        {
            String strCustomerWhere = String.Empty;
            String strItemCode = String.Empty;
            String strItemWhere = String.Empty;
            String strItemId = String.Empty;
            DateTime enddate = DateTime.Now;

            DataTable dtable = new DataTable();

            String strSqlString = ConfigurationSettings.AppSettings.Get("SqlConnectionString");
            errLabel.Text = String.Empty;
            query = String.Empty;

            // Sales rows are joined to itemlink on distributor, item id and item code to get the
            // item name. Style 106 gives day, short month name and year separated by spaces, and
            // the replace joins them with slashes.
            query = "select replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as VoucherDate, ItemCode, name as ItemName, SaleQuantity from sales  ,itemlink  where itemlink.distributorid=sales.distributorid and itemlink.TargetId=sales.itemid and itemlink.code=sales.itemcode and VoucherNumber=@VoucherNumber  and sales.distributorId=@DistributorId ";


            SqlCommand myCommand = new SqlCommand(query);
            myCommand.Parameters.AddWithValue("@VoucherNumber", strVoucherNumber ?? String.Empty);
            myCommand.Parameters.AddWithValue("@DistributorId", strDistId ?? String.Empty);
            dtable = GetData(myCommand);



            // The table is cached so gvItemDetails_PageIndexChanging can rebind without querying
            // again.
            Session["dtItem"] = dtable;
            gvItemDetails.DataSource = dtable;
            gvItemDetails.DataBind();

        }


        catch (Exception ex)
        {
        }

    }

    /// <summary>
    /// Assigns the connection to the command, opens it and fills a new table, so a query with no
    /// rows returns an empty table. The connection and adapter are disposed when the using block
    /// ends. Errors reach the caller.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        string strConnstring = ConfigurationSettings.AppSettings.Get("SqlConnectionString");
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(strConnstring))
        using (SqlDataAdapter sda = new SqlDataAdapter())
        {
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }


        return dt;
    }

    /// <summary>
    /// Filters the first table of the session surgeon set by the query-string SurgeonId, and treats
    /// column 0 as the id and column 1 as the name. For SurgeonId=12 the filter is "id=12". A
    /// missing session set or a missing id makes the lookup throw; the catch then leaves the
    /// controls as they were.
    /// </summary>
    private void getSurgeon()
    {
        DataSet dsSurgeon = new DataSet();
        try
        {
            dsSurgeon = (DataSet)Session["dsSurgeon"];


            DataRow[] result = dsSurgeon.Tables[0].Select("id=" + Request.QueryString["SurgeonId"] + "");

            if (result.Length > 0)
            {

                txtSurgeoun.Text = result[0][1].ToString();

                hdfSurgeonId.Value = result[0][0].ToString();
            }


        }

        catch (Exception e)
        {
        }




    }
    /// <summary>
    /// Binds the list from the session set on its Id and Name columns, then puts the placeholder at
    /// index 0. btnUpdate_Click checks for that placeholder by its text. If the query-string
    /// SalesRepId matches no item, the setter throws and the catch leaves the placeholder selected.
    /// </summary>
    private void getSalesRepresentative()
    {
        DataSet dsSalesRepresentative = new DataSet();
        try
        {

            dsSalesRepresentative = (DataSet)Session["dsSalesRep"];
            ddlSalesRepName.DataSource = dsSalesRepresentative;
            ddlSalesRepName.DataValueField = "Id";
            ddlSalesRepName.DataTextField = "Name";
            ddlSalesRepName.DataBind();
            ddlSalesRepName.Items.Insert(0, "Select Sales Representative");

            ddlSalesRepName.SelectedValue = Request.QueryString["SalesRepId"];


        }

        catch (Exception e)
        {
        }



    }
    /// <summary>
    /// Works like getSurgeon, but filters the session hospital set by CustomerId and fills the
    /// customer text box and hidden id.
    /// </summary>
    private void getHospital()
    {


        DataSet dsHospital = new DataSet();
        try
        {
            dsHospital = (DataSet)Session["dsHospital"];


            DataRow[] result = dsHospital.Tables[0].Select("id=" + Request.QueryString["CustomerId"] + "");

            if (result.Length > 0)
            {

                txtCustomerCode.Text = result[0][1].ToString();

                hdfCustomerid.Value = result[0][0].ToString();
            }


        }

        catch (Exception e)
        {
        }



    }

    /// <summary>
    /// Requires a customer id, a surgeon id and a chosen representative. The old row is found by
    /// the query-string HospitalId, SurgeonId and SalesRepId, and the new row comes from the form.
    /// Logging must come before the delete, because it copies the row that the delete removes. If a
    /// query-string value is missing, ToString throws, the catch swallows it, and no success
    /// message or script follows.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        errLabel.Text = "";
        string query = String.Empty;
        string strConnString = String.Empty;
        string strSalesRep = String.Empty;

        string strSurgeonType = String.Empty;

        String strUniqueID = Request.QueryString["ID"];
        // This is read again here because the value set in Page_Load does not survive the
        // postback.
        strDistId = Request.QueryString["DistributorId"];

        try
        {

            // The placeholder is recognised by its text, so changing the text inserted in
            // getSalesRepresentative breaks this check.
            if (ddlSalesRepName.SelectedItem.ToString() != "Select Sales Representative")
            {
                strSalesRep = ddlSalesRepName.SelectedValue.ToString();
            }

            if (!String.IsNullOrEmpty(hdfCustomerid.Value) && !String.IsNullOrEmpty(hdfSurgeonId.Value) && !String.IsNullOrEmpty(strSalesRep.ToString()))
            {
                InsertLogData(strUniqueID, Request.QueryString["HospitalId"].ToString(), Request.QueryString["SurgeonId"].ToString(), Request.QueryString["SalesRepId"].ToString(), txtRemark.Text, (string)(Session["UserId"]), DateTime.Now);

                DeleteData(strUniqueID, Request.QueryString["HospitalId"].ToString(), Request.QueryString["SurgeonId"].ToString(), Request.QueryString["SalesRepId"].ToString());
                InsertData(strUniqueID, hdfCustomerid.Value, hdfSurgeonId.Value, strSalesRep, txtRemark.Text);

                errLabel.ForeColor = System.Drawing.Color.Green;
                errLabel.Text = "Record Updated Successfully.";
            }
            else
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Select Record.";
            }
        }
        catch (Exception ex)
        {

        }

        finally
        {
            // The success text is the only signal that the update finished, so any change to that
            // message must be made here as well.
            if (errLabel.Text == "Record Updated Successfully.")
            {
                // Clicks btnHidden in the window that opened the popup, then closes the popup.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnHidden').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }


    private void InsertData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId, string strRemark)
    {
        string strConnString = ConfigurationSettings.AppSettings.Get("SqlConnectionString");
        // The insert has no column list, so the values must follow the table's column order:
        // distributor, voucher, hospital, surgeon, representative, remark. Null arguments are
        // stored as empty strings.
        string strInsSQL = @"Insert into SALESADDITIONALDETAILS values(@DistributorId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId,@Remark)";

        using (SqlConnection sqlConn = new SqlConnection(strConnString))
        {
            sqlConn.Open();
            using (SqlCommand sqlcomInsert = new SqlCommand(strInsSQL, sqlConn))
            {
                sqlcomInsert.Parameters.AddWithValue("@DistributorId", strDistId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@HospitalId", HospitalId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@SurgeonId", SurgeonId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@SalesRepId", SalesRepId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@Remark", strRemark ?? String.Empty);
                sqlcomInsert.ExecuteNonQuery();
            }
        }
    }

    private void InsertLogData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId, string strRemark, string UserId, DateTime DateTimeStamp)
    {
        string strConnString = ConfigurationSettings.AppSettings.Get("SqlConnectionString");

        // Copies every column of the matching detail rows and adds the user id and timestamp. The
        // log table must therefore have the detail columns first and two more after them. Matching
        // uses equality, so an empty id matches only empty strings, not NULL.
        string strInsSQL = "Insert into SALESADDITIONALDETAILSLOG select *,@LogUserId,@LogDate from SALESADDITIONALDETAILS where distributorid=@DistributorId and voucherNumber=@VoucherNumber and HospitalId=@HospitalId and SurgeonId=@SurgeonId and SalesRepId=@SalesRepId";


        using (SqlConnection sqlConn = new SqlConnection(strConnString))
        {
            sqlConn.Open();
            using (SqlCommand sqlcomInsert = new SqlCommand(strInsSQL, sqlConn))
            {
                sqlcomInsert.Parameters.AddWithValue("@LogUserId", (string)(Session["UserId"]) ?? String.Empty);
                // The timestamp is passed as text in the server culture's format and is converted
                // by SQL Server.
                sqlcomInsert.Parameters.AddWithValue("@LogDate", DateTimeStamp.ToString());
                sqlcomInsert.Parameters.AddWithValue("@DistributorId", strDistId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@HospitalId", HospitalId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@SurgeonId", SurgeonId ?? String.Empty);
                sqlcomInsert.Parameters.AddWithValue("@SalesRepId", SalesRepId ?? String.Empty);
                sqlcomInsert.ExecuteNonQuery();
            }
        }

    }

    /// <summary>
    /// Builds the WHERE clause so that an empty id becomes an IS NULL test and any other value is
    /// compared through its parameter.
    /// </summary>
    private void DeleteData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId)
    {

        string myConnectionString = ConfigurationSettings.AppSettings.Get("SqlConnectionString");
        string strDelQry = "DELETE dbo.SALESADDITIONALDETAILS where DistributorId = @DistributorId";
        strDelQry = strDelQry + " and VoucherNumber = @VoucherNumber ";

        // For example, HospitalId "" and SurgeonId "7" add "HospitalId is null" and "SurgeonId =
        // @SurgeonId".
        if (HospitalId.Equals(""))
        {
            strDelQry = strDelQry + " and HospitalId is null ";
        }
        else
        {
            strDelQry = strDelQry + " and HospitalId = @HospitalId ";
        }

        if (SurgeonId.Equals(""))
        {
            strDelQry = strDelQry + " and SurgeonId is null ";
        }
        else
        {
            strDelQry = strDelQry + " and SurgeonId = @SurgeonId";
        }

        if (SalesRepId.Equals(""))
        {
            strDelQry = strDelQry + "  and SalesRepId is null ";
        }
        else
        {
            strDelQry = strDelQry + "  and SalesRepId = @SalesRepId";
        }

        using (SqlConnection sqlConn = new SqlConnection(myConnectionString))
        {
            sqlConn.Open();
            using (SqlCommand sqlcomDelete = new SqlCommand(strDelQry, sqlConn))
            {
                // All parameters are added even when an IS NULL branch leaves one unused in the
                // text; SQL Server ignores the unused ones.
                sqlcomDelete.Parameters.AddWithValue("@DistributorId", strDistId ?? String.Empty);
                sqlcomDelete.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? String.Empty);
                sqlcomDelete.Parameters.AddWithValue("@HospitalId", HospitalId);
                sqlcomDelete.Parameters.AddWithValue("@SurgeonId", SurgeonId);
                sqlcomDelete.Parameters.AddWithValue("@SalesRepId", SalesRepId);
                sqlcomDelete.ExecuteNonQuery();
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {

        // Writes a script that closes the popup, and drops the session entry named
        // valuesBeforeOperation.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    protected void gvItemDetails_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {

        // Rebinds from the table BindData cached. If the session has expired, the source is null
        // and the grid shows no rows.
        gvItemDetails.DataSource = (DataTable)Session["dtItem"];
        gvItemDetails.PageIndex = e.NewPageIndex;
        gvItemDetails.DataBind();

    }
}
