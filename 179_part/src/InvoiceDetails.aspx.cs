/*
 * Shows one invoice for a dealer. On every request the page reads the distributor id, invoice
 * number and invoice date from the query string. On first load it fills the header labels through
 * a chain of SQL lookups, binds the line items returned by prInvoiceInquery and totals their Value
 * column. The customer lookup tries CUSTOMERlink, then CUSTOMERLOG, and if both miss it checks
 * whether the link was inserted after the invoice date. The history button reuses the same three
 * fields, which Page_Load has already refilled on that postback, to bind a second grid from the
 * same procedure.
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
using System.Data.Odbc;
using System.Web.Services;
using System.Web.Configuration;
using System.Data.SqlClient;
using System.Linq;



public partial class InvoiceDetails : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblCustName;
    protected System.Web.UI.WebControls.Label lblInvoiceNo;
    protected System.Web.UI.WebControls.Label lblAddress;
    protected System.Web.UI.WebControls.Label lblInvoiceDate;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label lblMaxLastEditDate;
    protected System.Web.UI.WebControls.DataGrid dgInvoice;
    protected System.Web.UI.WebControls.Button btnHistory;
    protected System.Web.UI.WebControls.Label lblTotalText;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.DataGrid dgHistroy;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    Export exp = new Export();
    string connString = string.Empty;
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Shared result holder: each query in Page_Load and in the history handler overwrites it, so
    /// only the latest result is kept.
    /// </summary>
    DataSet ds = new DataSet();
    string strUserId = string.Empty;
    string strDistributorid = string.Empty;
    /// <summary>
    /// Invoice key fields are filled from the query string in Page_Load on every request, postbacks
    /// included. Load runs before postback event handlers, so btnHistory_Click sees them already
    /// set.
    /// </summary>
    string strInvoice = string.Empty;
    string strInvoiceDate = string.Empty;


    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Hara
    /// becomes O''Hara; null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Also doubles double quotes. The criteria built from these values is itself wrapped in double
    /// quotes in the prInvoiceInquery call, where, with QUOTED_IDENTIFIER OFF, "" stands for one
    /// quote. For example, A"B'C becomes A""B''C.
    /// </summary>
    private static string CriteriaText(string value)
    {
        return value == null ? value : value.Replace("'", "''").Replace("\"", "\"\"");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strUserId = ((string)(Session["UserId"]));
        connString = ConfigurationSettings.AppSettings["ConnectionString"];
        lblErrorMsg.Text = "";
        try
        {
            // All three parameters are read only when DistId is present. Query string lookups
            // ignore case, so DistId and distid are the same key. If Invoice or InvoiceDate is
            // absent, ToString on null throws and the catch logs it.
            if (!string.IsNullOrEmpty(Request.QueryString["DistId"]))
            {
                strDistributorid = Request.QueryString["distid"].ToString();

                // Turns each ZZZZZ token in the Invoice parameter back into an ampersand before it
                // is shown or queried.
                strInvoice = Request.QueryString["Invoice"].ToString().Replace("ZZZZZ", "&");
                strInvoiceDate = Request.QueryString["InvoiceDate"].ToString();


            }

            if (!Page.IsPostBack)
            {
                dgInvoice.DataSource = null;
                dgInvoice.DataBind();
                lblInvoiceNo.Text = "InvoiceNo : " + HttpUtility.HtmlEncode(strInvoice);
                lblInvoiceDate.Text = "InvoiceDate : " + HttpUtility.HtmlEncode(strInvoiceDate);

                ds = cmGen.ExecuteSQL(connString, "select Distributor from pdistributor where distributorid='" + SqlText(strDistributorid) + "'");
                // Takes the first column of the first row. With no matching distributor, Rows[0]
                // throws and the catch skips every step after it, leaving the remaining labels
                // empty.
                Label1.Text = "Dealer : " + ds.Tables[0].Rows[0][0].ToString();

                // Latest LASTEDITDATE over all sales lines of this invoice, formatted as day,
                // abbreviated month and four-digit year; with no lines max is NULL and the label
                // shows nothing after the text.
                ds = cmGen.ExecuteSQL(connString, "select FORMAT(max(SALES.LASTEDITDATE),'dd-MMM-yyyy') from sales where vouchernumber='" + SqlText(strInvoice) + "' and voucherdate='" + SqlText(strInvoiceDate) + "'");
                lblMaxLastEditDate.Text = "Last Edit Date: " + ds.Tables[0].Rows[0][0].ToString();
                // First customer lookup: CUSTOMERlink rows inserted on or before the invoice date,
                // joined to sales on distributor, customer code and TargetId.
                ds = cmGen.ExecuteSQL(connString, "select distinct Name,ADDRESS,VoucherNumber,CustomerCode from sales,CUSTOMERlink as cust where  cust.distributorid=SALES.distributorid and sales.customercode=cust.code and sales.customerid=cust.TargetId and  VoucherNumber='" + SqlText(strInvoice) + "' and sales.distributorid='" + SqlText(strDistributorid) + "' and cust.insertdate<=format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd') and voucherdate =format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd')");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lblCustName.Text = "Sold To : " + ds.Tables[0].Rows[0][0].ToString();
                    lblAddress.Text = "Address : " + ds.Tables[0].Rows[0][1].ToString();
                    // lblErrorMsg doubles as a flag here. "1" means a customer was found, which
                    // decides below whether the late-link check runs, and it is cleared again
                    // before rendering.
                    lblErrorMsg.Text = "1";
                }
                else
                {
                    // Fallback lookup: CUSTOMERLOG rows whose validity window holds the invoice
                    // date, FromDate inclusive and todate exclusive.
                    ds = cmGen.ExecuteSQL(connString, "select distinct Name,ADDRESS,VoucherNumber,CustomerCode from sales,CUSTOMERLOG  as cust where  cust.distributorid=SALES.distributorid and sales.customercode=cust.code and sales.customerid=cust.TargetId and  VoucherNumber='" + SqlText(strInvoice) + "' and sales.distributorid='" + SqlText(strDistributorid) + "' and cust.FromDate<=format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd') and cust.todate>format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd') and voucherdate =format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd')");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        lblCustName.Text = "Sold To : " + ds.Tables[0].Rows[0][0].ToString();
                        lblAddress.Text = "Address : " + ds.Tables[0].Rows[0][1].ToString();
                        lblErrorMsg.Text = "1";
                    }
                }
                // Runs only when neither lookup matched. A CUSTOMERlink row inserted on or after
                // the invoice date explains the missing customer with a message; if none exists
                // the label stays empty.
                if (lblErrorMsg.Text == "")
                {
                    ds = cmGen.ExecuteSQL(connString, "select distinct Name,ADDRESS,VoucherNumber,CustomerCode from sales,CUSTOMERlink as cust where  cust.distributorid=SALES.distributorid and sales.customercode=cust.code and sales.customerid=cust.TargetId and  VoucherNumber='" + SqlText(strInvoice) + "' and sales.distributorid='" + SqlText(strDistributorid) + "' and cust.insertdate>=format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd') and voucherdate =format(cast('" + SqlText(strInvoiceDate) + "' as date),'yyyy-MM-dd')");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        lblErrorMsg.Text = "CustomerLink insertdate is greater than invoicedate";
                    }

                }
                else
                {
                    lblErrorMsg.Text = "";
                }

                // The criteria text begins with " and " and is passed whole as the procedure's
                // second argument, with '1' as the third; the history handler sends the same shape
                // with '4'.
                string criteria = " and VoucherNumber='" + CriteriaText(strInvoice) + "' and sales.distributorid='" + CriteriaText(strDistributorid) + "' and voucherdate='" + CriteriaText(strInvoiceDate) + "'";
                // QUOTED_IDENTIFIER OFF makes the double-quoted criteria a string literal, so the
                // single quotes inside it need no further escaping.
                string strSQL = "set quoted_identifier off exec prInvoiceInquery '" + strUserId + "',\"" + criteria + "\",'1'";
                DataSet dsInvoice = cmGen.ExecuteSQL(connString, strSQL);
                if (dsInvoice.Tables[0].Rows.Count > 0)
                {
                    // Bill amount is the sum of the Value column read as decimal, e.g. rows of
                    // 100.50 and 20 give 120.50. A DBNull or non-decimal Value throws into the
                    // catch.
                    string sum = dsInvoice.Tables[0].AsEnumerable().Sum(row => row.Field<decimal>("Value")).ToString();
                    dgInvoice.DataSource = dsInvoice.Tables[0];
                    dgInvoice.DataBind();
                    lblTotalText.Text = "Bill Amount :" + sum.ToString();
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the page still renders with whatever labels were set
            // before the exception.
            exp.WriteToLog("InvoiceDetails Display On Load: InvoiceDetails.aspx.cs", ex.ToString());
        }
    }

    /// <summary>
    /// Binds dgHistroy from prInvoiceInquery using the fields Page_Load refilled on this postback;
    /// the distributor filter names UNLINKEDSALES_DEL_LOG.distributorid instead of sales.
    /// </summary>
    protected void btnHistory_Click(object sender, EventArgs e)
    {
        string criteria = " and VoucherNumber='" + CriteriaText(strInvoice) + "' and UNLINKEDSALES_DEL_LOG.distributorid='" + CriteriaText(strDistributorid) + "' and voucherdate='" + CriteriaText(strInvoiceDate) + "'";
        string StrSql = " set quoted_identifier off exec prInvoiceInquery '" + strUserId + "',\"" + criteria + "\",'4' ";
        ds = cmGen.ExecuteSQL(connString, StrSql);
        if (ds.Tables[0].Rows.Count > 0)
        {
            dgHistroy.DataSource = ds.Tables[0];
            dgHistroy.DataBind();
        }
        else
        {
            // With no rows the history grid is not rebound and only this message is set.
            lblErrorMsg.Text = " Record not found ";
        }

    }

}
