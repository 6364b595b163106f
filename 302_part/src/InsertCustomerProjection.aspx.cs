/*
 * A popup page for entering a customer's projected quantity for a brand and month. Its keys come
 * from the query string and are reread on every request. On first load,
 * prWeeklyPlanningPartyProjection fills seven sales figures, and any existing projection row in
 * customertarget (targettype 3) is loaded, with its presence kept in ViewState. Growth is
 * recalculated when the projection changes. Save updates or inserts that row, makes the opening
 * window refetch, then closes the popup.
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

public partial class InsertCustomerProjection : System.Web.UI.Page
{
    /// <summary>
    /// Query string values, reloaded in Page_Load on each request because fields don't survive
    /// postbacks.
    /// </summary>
    private string CustomerId ;
    private string BrandId ;
    private string TseId;
    private string Year;
    private string Month;
    private string Date;
    private string Name;

    private GenClass genObj = new GenClass();
    private DataSet ds =new DataSet();
    private string query;
    private string ItemId;
    /// <summary>
    /// Number of existing projection rows, carried to btnSave through ViewState.
    /// </summary>
    private int count;

    /// <summary>
    /// Doubles single quotes for use inside quoted SQL literals; null stays null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        CustomerId = Request.QueryString["Id"];
        Name = Request.QueryString["Name"];
        BrandId = Request.QueryString["Brand"];
        TseId = Request.QueryString["TSE"];
        Year = Request.QueryString["Year"];
        Month = Request.QueryString["Month"];
        Date = Request.QueryString["Date"];
        // Name is HTML-encoded as it is written into the label.
        lblMode.Text = "Projection For: " + HttpUtility.HtmlEncode(Name);
           

        if (! this.Page.IsPostBack)
        {
            // Year and Month are joined with a hyphen into one argument.
            query = "Exec prWeeklyPlanningPartyProjection '" + SqlEscape(Year) + "-" + SqlEscape(Month) + "','" + SqlEscape(CustomerId) + "','" + SqlEscape(BrandId) + "'";
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],query);
            
            // Results are read by position, columns 0 to 6; with no row, every figure shows 0.
            if (ds.Tables[0].Rows.Count != 0)
            {
                txtLYTDSale.Text = ds.Tables[0].Rows[0][0].ToString();
                txtLYTDAvg.Text = ds.Tables[0].Rows[0][1].ToString();
                txtYTDSale.Text = ds.Tables[0].Rows[0][2].ToString();
                txtYTDAvg.Text = ds.Tables[0].Rows[0][3].ToString();
                txtGrowth.Text = ds.Tables[0].Rows[0][4].ToString();
                txtLYTMSale.Text = ds.Tables[0].Rows[0][5].ToString();
                txtTYLMSale.Text = ds.Tables[0].Rows[0][6].ToString();
                ds.Dispose();
            }
            else {
                txtLYTDSale.Text = "0";
                txtLYTDAvg.Text = "0";
                txtYTDSale.Text = "0";
                txtYTDAvg.Text = "0";
                txtGrowth.Text = "0";
                txtLYTMSale.Text = "0";
                txtTYLMSale.Text = "0";
            }
            query = "select * from customertarget where customerid='" + SqlEscape(CustomerId) + "' and brandid='" + SqlEscape(BrandId) + "' and year ='" + SqlEscape(Year) + "' and month = '" + SqlEscape(Month) + "' and targettype='3'";
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            count = ds.Tables[0].Rows.Count;
            if (count > 0)
            {
                // Column 4 is the quantity, matching the fifth value written by the insert in
                // btnSave.
                txtProjection.Text = ds.Tables[0].Rows[0][4].ToString();
                decimal d;
                // Growth is (YTD + projection) / (LYTD + LYTM) * 100 - 100, so 700 + 200 over 500
                // + 300 gives 112.5 - 100 = 12.5; a zero denominator gives 0.
                if ( decimal.Parse(txtLYTDSale.Text) + decimal.Parse(txtLYTMSale.Text) != 0)
                    d= ((decimal.Parse(txtYTDSale.Text) + decimal.Parse(txtProjection.Text)) / (decimal.Parse(txtLYTDSale.Text) + decimal.Parse(txtLYTMSale.Text)) * 100 - 100);
                else d = 0;
                txtEstimatedGrouth.Text = d.ToString();
            }
            ViewState["count"] = count;
        }
    }

    /// <summary>
    /// The same formula using TryParse, so any non-numeric box gives 0 instead of an error.
    /// </summary>
    protected void txtProjection_TextChanged(object sender, EventArgs e)
    {
        decimal d, lytd, lytm, ytd, proj;
        if (!decimal.TryParse(txtLYTDSale.Text, out lytd) || !decimal.TryParse(txtLYTMSale.Text, out lytm) || !decimal.TryParse(txtYTDSale.Text, out ytd) || !decimal.TryParse(txtProjection.Text, out proj))
            d = 0;
        else if (lytd + lytm != 0)
            d = ((ytd + proj) / (lytd + lytm) * 100 - 100);
        else
            d = 0;
        txtEstimatedGrouth.Text = d.ToString();
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // The ViewState count tells whether a row existed when the page first loaded.
        count =int.Parse(ViewState["count"].ToString());

        // The insert needs an item id, taken from the first pitem row returned for the brand.
        query = "select top 1 itemid from pitem where brandid ='" + SqlEscape(BrandId) + "'";
        ItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        if (count > 0)
        {
            query = "update customertarget set quantity ='" + SqlEscape(txtProjection.Text) + "' where customerid='" + SqlEscape(CustomerId) + "' and brandid='" + SqlEscape(BrandId) + "' and year ='" + SqlEscape(Year) + "' and month = '" + SqlEscape(Month) + "' and targettype='3'";
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        else {
            // Values are positional and must follow customertarget's column order; targettype 3
            // marks a projection.
            query = "insert into customertarget values('" + SqlEscape(CustomerId) + "','" + SqlEscape(BrandId) + "','" + SqlEscape(Year) + "','" + SqlEscape(Month) + "','" + SqlEscape(txtProjection.Text) + "','" + SqlEscape(Date) + "','" + SqlEscape(ItemId) + "','3')";
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        // Clicks the opener's fetch button by its rendered client id so the parent list reloads,
        // then closes this popup.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnFetch').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
}
