/*
 * Shows one order's header and product lines so dispatch quantities, dispatch rates and invoice
 * details can be edited, then writes them back in a single transaction. On the first request
 * Page_Load reads the order number from the query string, fills the labels and invoice text boxes
 * from the master row and binds the detail rows to gvProductDetails. On save, btnSave_Click walks
 * the grid rows and updates each detail row, then updates the master row, commits, makes the
 * opener click its btnGo button and closes the popup. The order number reaches the save handler
 * through lblOrderNo, because the OrderNo field is set only on the first request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class DispatchOrderProducts : System.Web.UI.Page
{
    /// <summary>
    /// Filled only during the first (non-postback) request; on postback it stays empty and the
    /// order number is read from lblOrderNo instead.
    /// </summary>
    string OrderNo = string.Empty;
    Export exp = new Export();
    GenClass genClass = new GenClass();
    string query = string.Empty;
    string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.Page.IsPostBack)
            {
                string CustomerName = string.Empty;
                string OrderDate = string.Empty;
                string invoicenum = string.Empty;
                string invoicedate = string.Empty;
                // Round-tripping through Convert.ToInt32 turns "0042" into "42"; a missing or
                // non-numeric OrderNo throws, and the catch below logs it, leaving the page
                // unfilled.
                OrderNo = Convert.ToInt32(Request.QueryString["OrderNo"].ToString()).ToString();
                query = "select selrarenOrderMaster.id,format(selrarenOrderMaster.CurrentDateTime,'dd-MMM-yyyy')as OrderDate,pcustomer.party,selrarenOrderMaster.InvoiceNumber,format(selrarenOrderMaster.invoiceDate,'dd-MMM-yyyy')As InvoiceDate from selrarenOrderMaster,pcustomer where cast(pcustomer.customerid as int)=selrarenOrderMaster.entityid and selrarenOrderMaster.id='" + OrderNo + "'";
                DataSet ds = genClass.FillCombo(ConnectionString, "selrarenOrderMaster", query);

                // Reads row 0 only, so at least one matching master row is needed; with none this
                // throws and the labels stay blank after the error is logged.
                OrderDate = ds.Tables[0].Rows[0]["OrderDate"].ToString();
                CustomerName = ds.Tables[0].Rows[0]["party"].ToString();
                invoicenum = ds.Tables[0].Rows[0]["InvoiceNumber"].ToString();
                invoicedate = ds.Tables[0].Rows[0]["InvoiceDate"].ToString();

                txtInvoiceNo.Text = invoicenum;
                txtInvoiceDate.Text = invoicedate;

                lblOrderNo.Text = OrderNo;
                lblOrderDate.Text = OrderDate;
                lblSubDelearName.Text = CustomerName;

                // OrderQuantity is LargeUnit * BPC plus smallUnit (null counts as 0), e.g. 3 large
                // units with BPC 12 and 5 small units give 41; SmallDispatchQuantity falls back to
                // that figure and DispatchRate to Rate until dispatch values have been saved.
                query = " select pitem.ItemId as ProductId ,pitem.Item as Product,cast(((SelrarenOrderDetails.LargeUnit * pitem.BPC)+(Isnull(SelrarenOrderDetails.smallUnit,0)) )as int)as OrderQuantity,SelrarenOrderDetails.Rate as Rate,Isnull(SelrarenOrderDetails.SmallDispatchQuanity,cast(((SelrarenOrderDetails.LargeUnit * pitem.BPC) +(Isnull(SelrarenOrderDetails.smallUnit,0)) )as int)) as SmallDispatchQuantity,Isnull(SelrarenOrderDetails.dispatchRate ,SelrarenOrderDetails.Rate)as DispatchRate from SelrarenOrderDetails,pitem  where SelrarenOrderDetails.itemId=pitem.ItemId and SelrarenOrderDetails.OrderId=" + OrderNo;
                DataSet ds1 = genClass.FillCombo(ConnectionString, "selrarenOrderMaster", query);

                gvProductDetails.DataSource = ds1;
                gvProductDetails.DataBind();



            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, so the user sees whatever controls were filled before the
            // failure.
            exp.WriteToLog("DispatchOrderProducts.aspx.cs:In Page_Load() Function", ex.ToString());

        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup through a client script without saving anything.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    private static void AddParameters(OdbcCommand cmd, params object[] values)
    {
        foreach (object value in values)
        {
            cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, Convert.ToString(value));
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        OdbcCommand odbccmd = new OdbcCommand();
        OdbcTransaction odbctrans = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        try
        {
            string invoicenum = txtInvoiceNo.Text;
            // Parsed with the server culture; empty or unparsable text throws before the
            // connection opens, so no transaction exists and only the alert is shown.
            DateTime invoicedate = Convert.ToDateTime(txtInvoiceDate.Text.ToString());
            string orderid = lblOrderNo.Text;
            conn.Open();
            // Every detail update and the master update share this transaction, so they are
            // committed or rolled back together.
            odbctrans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            odbccmd.Connection = conn;
            odbccmd.Transaction = odbctrans;
            foreach (GridViewRow row in gvProductDetails.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    // Relies on the row template containing hfprodId, DispatchQuantity and
                    // DispatchRate; if one is missing, FindControl yields null, the access throws
                    // and the transaction is rolled back.
                    HiddenField hfprdid = row.FindControl("hfprodId") as HiddenField;
                    string prdId = hfprdid.Value;

                    TextBox dispatchQtyTxtBox = row.FindControl("DispatchQuantity") as TextBox;
                    string dispqty = dispatchQtyTxtBox.Text;                   

                    TextBox dispatchRateTxtBox = row.FindControl("DispatchRate") as TextBox;
                    string dispatchRate = dispatchRateTxtBox.Text;
                    
                    // Blank entries are stored as 0 rather than as empty strings.
                    if (string.IsNullOrEmpty(dispqty))
                    {
                        dispqty = "0";
                    }
                    if (string.IsNullOrEmpty(dispatchRate))
                    {
                        dispatchRate = "0";
                    }

                    query = "update selrarenOrderDetails set dispatchRate=? ,SmallDispatchQuanity=? where ItemID=? and orderId=?  ";
                    odbccmd.CommandText = query;
                    odbccmd.Parameters.Clear();
                    AddParameters(odbccmd, dispatchRate, dispqty, prdId, orderid);
                    // A timeout of 0 lets the statement run without a time limit.
                    odbccmd.CommandTimeout = 0;
                    odbccmd.ExecuteNonQuery();
                }

            }

            query = "update selrarenOrderMaster set invoicenumber =? , invoiceDate=?,EditedDate=? where Id=? ";
            odbccmd.CommandText = query;
            odbccmd.Parameters.Clear();
            // Both dates are sent as yyyy-MM-dd strings, so EditedDate gets today's date without a
            // time part.
            AddParameters(odbccmd, invoicenum, invoicedate.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), orderid);
            odbccmd.CommandTimeout = 0;
            odbccmd.ExecuteNonQuery();

            odbctrans.Commit();

        }
        catch (Exception ex)
        {
            // The transaction is null when the failure happened before BeginTransaction, so there
            // is nothing to roll back.
            if (odbctrans != null)
            {
                odbctrans.Rollback();
            }
            exp.WriteToLog("DispatchOrderProducts.aspx.cs:In btnSave_Click() Function", ex.ToString());
            Response.Write("<script language='javascript'>alert('The dispatch details could not be saved.');</script>");
            // Returning here skips the refresh-and-close script below, so the popup stays open
            // showing the alert.
            return;
        }
        finally
        {
            conn.Close();
        }

        // Runs only after a successful commit: clicking the opener's btnGo reloads its list before
        // this popup closes.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }


}
