/*
 * Code-behind for a popup that adds, edits or deletes one manual sales entry. Page_Load stores the
 * query-string id and date range and the session date range in fields on every request. On the
 * first request it fills the distributor, item and customer lists, makes the add buttons open
 * other pages in new windows and, when an id is given, loads that non-deleted record. Update
 * validates the voucher date and quantities, then passes every field to manualSales.Update with
 * mode 1 for edit or 0 for insert. A successful Update, and every Delete, clicks btnSelectedRecord
 * on the opening window and closes the popup; Cancel only closes it.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class ManualSalesEntry : System.Web.UI.Page
{
    private ManualSalesClass manualSales = new ManualSalesClass();
    private GenClass cmGen = new GenClass();

    /// <summary>
    /// These are set in Page_Load on every request, postbacks included, because btnUpdate reads
    /// them. The query-string dates serve inserts and the session dates serve edits.
    /// </summary>
    string strConn;
    string idString ;
    string queryFromDate;
    string queryToDate;
    string fromDate;
    string toDate;
    private void Page_Load(object sender, EventArgs e)
    {
       
        lblMessage.Text = "";
        // QueryString lookups ignore case, so id here and Id in the handlers read the same value.
        idString= Request.QueryString["id"];
       queryFromDate= Request.QueryString["FromDate"];
       queryToDate= Request.QueryString["ToDate"];
        fromDate=(string)Session["FromDate"];
       toDate= (string)Session["ToDate"];

       strConn = ConfigurationSettings.AppSettings["connectionstring"];

        if (!this.Page.IsPostBack)
        {
            fillCombo();
            //Add Distributor
            string popupScript = "AddNewUser.aspx?Form=ManualSalesEntry&ID=";
            // Each add button opens its page in a new browser window on the client; the ID
            // parameter in the link is left empty.
            btnAddDistributor.Attributes.Add("onclick", "window.open" + "(\"" + popupScript + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");

            //Add Item
             popupScript = "AddNewItemClass.aspx?Form=ManualSalesEntry&ID=";
            btnAddItem.Attributes.Add("onclick", "window.open" + "(\"" + popupScript + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=300,left=250,top=125\")");

            //Add Customer
             popupScript = "AddNewUser.aspx?Form=ManualSalesEntry&ID=";
             btnAddCustomer.Attributes.Add("onclick", "window.open" + "(\"" + popupScript + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");


            if (Request.QueryString["id"] != null)
            {

                OdbcConnection conn = new OdbcConnection(strConn);
                conn.Open();

                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = conn;
                // The id is sent as a positional ODBC parameter, and rows flagged IsDelete are
                // excluded; a null IsDelete counts as not deleted.
                cmd.CommandText = "select * from ManualSalesEntry where Id = ? and ISNULL(IsDelete, 0) = 0";
                cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"]);
                OdbcDataReader idr = cmd.ExecuteReader();

                // Only the first matching row is read. Each box is set only when its column is not
                // null, and an exception while copying is swallowed, leaving the later boxes
                // unfilled.
                if (idr.Read())
                {
                    try
                    {
                        if (idr["VoucherNumber"] != System.DBNull.Value)
                        {
                            txtVoucherNo.Text = idr["VoucherNumber"].ToString();

                        }
                        if (idr["VoucherDate"] != System.DBNull.Value)
                        {
                            txtVoucherDate.Text = idr["VoucherDate"].ToString();
                        }
                        if (idr["SaleQuantity"] != System.DBNull.Value)
                        {
                            txtSaleQty.Text = idr["SaleQuantity"].ToString();
                        }
                        if (idr["ChalanNumber"] != System.DBNull.Value)
                        {
                            txtChalanNo.Text = idr["ChalanNumber"].ToString();

                        }
                        if (idr["ExpiryDate"] != System.DBNull.Value)
                        {
                            txtExpiryDate.Text = idr["ExpiryDate"].ToString();
                        }
                        if (idr["PriceToStockiest"] != System.DBNull.Value)
                        {
                            txtPrToStock.Text = idr["PriceToStockiest"].ToString();
                        }
                        if (idr["ItemCode"] != System.DBNull.Value)
                        {
                            txtItemCode.Text = idr["ItemCode"].ToString();
                        }
                        if (idr["CustomerCode"] != System.DBNull.Value)
                        {
                            txtCustomer.Text = idr["CustomerCode"].ToString();
                        }
                        if (idr["FreeQuantity"] != System.DBNull.Value)
                        {
                            txtFreeQty.Text = idr["FreeQuantity"].ToString();
                        }
                        if (idr["ChalanDate"] != System.DBNull.Value)
                        {
                            txtChalanDate.Text = idr["ChalanDate"].ToString();
                        }
                    }
                    catch (Exception ) { }

                }
                idr.Close();
                conn.Close();

                try
                {
                   
                    // Each list is preselected by its own one-column query. A value missing from a
                    // list makes SelectedValue throw, and the catch swallows it, so the lists
                    // after it keep their placeholder.
                    ddlDistributor.SelectedValue = manualSales.AssignToDropDown(strConn, "select DistributorId from ManualSalesEntry where Id='" + EscapeSqlValue(Request.QueryString["id"]) + "' and ISNULL(IsDelete, 0) = 0");
                    ddlCustomer.SelectedValue = manualSales.AssignToDropDown(strConn, "select CustomerId from ManualSalesEntry where Id='" + EscapeSqlValue(Request.QueryString["id"]) + "' and ISNULL(IsDelete, 0) = 0");
                    ddlItem.SelectedValue = manualSales.AssignToDropDown(strConn, "select ItemId from ManualSalesEntry where Id='" + EscapeSqlValue(Request.QueryString["id"]) + "' and ISNULL(IsDelete, 0) = 0");
                }
                catch (Exception ) { }

            }
            else
            {
                // Without an id the page is in add mode, so there is no record to delete.
                btnDelete.Visible = false;
                lblMode.Text = "Add: New Distributor";
            }
        }
    }

    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Placeholders are inserted at index 0 after DataBind, which would otherwise clear them; each
    /// placeholder's value equals its text.
    /// </summary>
    private void fillCombo()
    {
        ddlDistributor.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where Type='3' ORDER BY Name");
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "id";
        ddlDistributor.DataBind();
        ddlDistributor.Items.Insert(0, "Select Distributor");

        ddlItem.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "ItemMaster");
        ddlItem.DataTextField = "Name";
        ddlItem.DataValueField = "id";

        ddlItem.DataBind();
        ddlItem.Items.Insert(0, "Select Item");

        // Customers are joined to UserMaster to get the Name text, and UserId is used as the
        // value.
        ddlCustomer.DataSource = manualSales.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "select * from CustomerMaster,UserMaster where UserId = UserMaster.Id ");
        ddlCustomer.DataTextField = "Name";
        ddlCustomer.DataValueField = "UserId";

        ddlCustomer.DataBind();
        ddlCustomer.Items.Insert(0, "Select Customer");
    }

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }


    /// <summary>
    /// An Id selects edit (Mode 1) and checks the voucher date against the session range. Otherwise
    /// the code inserts (Mode 0, Id null or empty) and checks against the query-string range. The
    /// two branches are otherwise the same.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string Id = "0";
        Char Mode = '0';
        //Call Update
        if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
        {
          
            Mode = '1';
            Id = Request.QueryString["Id"];

            // Dates are parsed before any check; voucher text that is not a date throws
            // FormatException, which this handler does not catch, and a null range date converts
            // to DateTime.MinValue.
            DateTime dtVoucher = Convert.ToDateTime(txtVoucherDate.Text.Trim());
           DateTime qFromDate=Convert.ToDateTime(fromDate);
           DateTime qToDate=Convert.ToDateTime(toDate);
           // A blank free quantity and price are written back as 0, so the parse below and the
           // saved values both see 0.
           if (txtFreeQty.Text == "")
           {
               txtFreeQty.Text = "0";
           }
           if (txtPrToStock.Text == "")
           {
               txtPrToStock.Text = "0";
           }
           int FreeQty = Convert.ToInt32(txtFreeQty.Text.Trim());
           int SaleQty = Convert.ToInt32(txtSaleQty.Text.Trim());


           // Out of range means before the From date (checked only when the date box has text) or
           // after the To date; a voucher one day after the To date is rejected.
           if ((((txtVoucherDate.Text != "") && (dtVoucher< qFromDate))) || (dtVoucher > qToDate))
           {
               lblMessage.Text = "Voucher Date should be in between '" + qFromDate.ToString() + "' and '" + qToDate.ToString();

           }
           else
           {
               // Free quantity may equal sales quantity: 5 free with 5 sold passes, while 6 free
               // with 5 sold is rejected.
               if (FreeQty > SaleQty)
               {
                   lblMessage.Text = "Free Quantity cannot be greater than Sales Quantity";

               }
               else
               {


                   // AuditDate is today's date at midnight, formatted in the server's culture.
                   DateTime DateTimeNow = System.DateTime.Today;
                   string AuditDate = DateTimeNow.ToString();
                   manualSales.Update(ConfigurationSettings.AppSettings["ConnectionString"], Id, ddlDistributor.SelectedValue.ToString(), txtVoucherNo.Text.Trim(), txtVoucherDate.Text.Trim(), ddlCustomer.SelectedValue.ToString(), ddlItem.SelectedValue.ToString(), txtSaleQty.Text.Trim(), txtFreeQty.Text.Trim(), txtChalanNo.Text.Trim(), txtChalanDate.Text.Trim(), txtCustomer.Text.Trim(), txtItemCode.Text.Trim(), txtPrToStock.Text.Trim(), txtExpiryDate.Text.Trim(), AuditDate.Trim(), Mode);

                   // On success this clicks btnSelectedRecord on the page that opened the popup,
                   // and then closes the popup.
                   Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                   Response.Write("<script language='javascript'> {self.window.close();} </script>");

               }
           }
        }





        //Call insert
        else if (string.IsNullOrEmpty(Request.QueryString["Id"]))
        {

           
            // Here Id is null or empty, and it is passed to Update with Mode 0.
            Id = Request.QueryString["Id"];
            DateTime dtVoucher = Convert.ToDateTime(txtVoucherDate.Text.Trim());
            // The insert range comes from the query-string FromDate and ToDate rather than from
            // session.
            DateTime qFromDate = Convert.ToDateTime(queryFromDate);
            DateTime qToDate = Convert.ToDateTime(queryToDate);

            if (txtFreeQty.Text == "")
            {
                txtFreeQty.Text = "0";
            }
            if (txtPrToStock.Text == "")
            {
                txtPrToStock.Text = "0";
            }
            int FreeQty = Convert.ToInt32(txtFreeQty.Text.Trim());
            int SaleQty = Convert.ToInt32(txtSaleQty.Text.Trim());


            if ((((txtVoucherDate.Text != "") && (dtVoucher < qFromDate))) || (dtVoucher > qToDate))
            {
               lblMessage.Text = "Voucher Date should be in between '" + qFromDate.ToString() + "' and '" + qToDate.ToString();
            }
            else
            {
                if (FreeQty > SaleQty)
                {
                   lblMessage.Text = "Free Quantity cannot be greater than Sales Quantity";

                }
                else
                {


                    DateTime DateTimeNow = System.DateTime.Today;
                    string AuditDate = DateTimeNow.ToString();
                    manualSales.Update(ConfigurationSettings.AppSettings["ConnectionString"], Id, ddlDistributor.SelectedValue.ToString(), txtVoucherNo.Text.Trim(), txtVoucherDate.Text.Trim(), ddlCustomer.SelectedValue.ToString(), ddlItem.SelectedValue.ToString(), txtSaleQty.Text.Trim(), txtFreeQty.Text.Trim(), txtChalanNo.Text.Trim(), txtChalanDate.Text.Trim(), txtCustomer.Text.Trim(), txtItemCode.Text.Trim(), txtPrToStock.Text.Trim(), txtExpiryDate.Text.Trim(), AuditDate.Trim(), Mode);

                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");

                }
            }
        }


    }

    /// <summary>
    /// Only closes the popup, with no refresh of the opening page.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Removes the row outright inside a transaction that is rolled back on an ODBC error; a
    /// missing Id is sent as an empty string. The refresh and close scripts are written whether the
    /// delete succeeded or not.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        OdbcConnection cn = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction TRAN = null;

        try
        {
            //Get a database connection from connection pool...
            cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            cn.Open();
            TRAN = cn.BeginTransaction();


            cmd.Connection = cn;
            cmd.Transaction = TRAN;

            string str = "DELETE FROM ManualSalesEntry WHERE Id=?";

            cmd.CommandText = str;
            // ODBC binds ? markers by position, so the @Id name plays no part in matching.
            cmd.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
            cmd.ExecuteNonQuery();

            TRAN.Commit();

            Response.Write("One Record Deleted !");
        }
        catch (OdbcException exc)
        {
            if (TRAN != null)
            {
                TRAN.Rollback();
            }

            Response.Write("Can't Delete Record !" + exc.Message.ToString());
        }
        finally
        {
            // Runs on success and on failure, so the connection is closed on both paths.
            cn.Close();
        }

        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    protected void btnCancel_Click1(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
