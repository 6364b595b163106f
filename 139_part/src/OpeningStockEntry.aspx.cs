/*
 * Lets a user pick a distributor and an opening date, loads that distributor's item stock from
 * prPostedDailyStockAndSalesDistItem into an editable grid, and saves changes as rows in
 * OPENINGSTOCK. Page_Load opens the ODBC connection that the click handlers use later in the same
 * request. It also reads the OUTPUTIN setting, whose "KG" and "RATE" substrings decide which extra
 * quantity columns are shown and saved. Each saved row holds the difference between the new and
 * old figures, not the new figure itself.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Web.Profile;

/// <summary>
/// Summary description for OpeningStockEntry
/// </summary>
public class OpeningStockEntry : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label Label3;
    protected DropDownList ddlDistributor;
    protected Label lblQuarter;
    protected TextBox txtOpeningDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderO;
    protected UpdatePanel UpdatePanel2;
    protected Button btnOk;
    protected Button btnUpdate;
    protected Label lblMessage;
    protected Label lblSaveMessage;
    protected DataGrid dgDistItemOpeningStock;
    protected HtmlForm Form1;

    /// <summary>
    /// Opened in Page_Load on every request and used by both click handlers, which ASP.NET runs
    /// after Page_Load.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr, dtYear;
    GenClass genObj = new GenClass();
    String query;
    DataSet dsCriteria, dsYear;
    int FirstMonth, NextMonth;

    DataTable DataGrid1;
    Export exp = new Export();
    String strLoginId = "";
    String strAreaId = "";
    string connection = "";
    string LFromDate, LToDate, CFromDate, CToDate;

    /// <summary>
    /// Holds the text of the OUTPUTIN setting; only its "KG" and "RATE" substrings are tested, so a
    /// value containing both enables both column pairs.
    /// </summary>
    string strOutputIn = "";
    string strConsiderDates = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Put user code to initialize the page here
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // A ConnectionTimeout of 0 lets the open wait without limit.
        con.ConnectionTimeout = 0;
        con.Open();

        OdbcCommand cmd = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
        // Both settings rows must exist: ExecuteScalar returns null when the query finds no row,
        // and ToString then throws.
        strOutputIn = cmd.ExecuteScalar().ToString();
        cmd = new OdbcCommand("select name from settings where id='ConsiderReportDate'", con);
        strConsiderDates = cmd.ExecuteScalar().ToString();


        NextMonth = FirstMonth + (int)2;


        if (!Page.IsPostBack)
        {
            query = "";
            // Lists distributors in any area whose AreaParentId contains one of the user's mapped
            // area ids as a substring (LIKE '%id%'). Quotes in the login id are doubled, and a
            // null login id becomes an empty string.
            query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  order by Distributor";
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
            dtCr = dsCriteria.Tables["Distributor"];
            Session["dtCra"] = dtCr;
            ddlDistributor.DataSource = dtCr;
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();

        }
    }

    protected void btnOk_Click(object sender, EventArgs e)
    {


        DataSet ds = new DataSet();
        // ODBC matches "?" markers by position, not by the "@" names, so the distributor must be
        // added before the opening date; the date is passed as the textbox text.
        OdbcDataAdapter Ad = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?", con);
        Ad.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        Ad.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        Ad.SelectCommand.CommandTimeout = 0;
        Ad.Fill(ds);
        dgDistItemOpeningStock.DataSource = ds.Tables[0];
        dgDistItemOpeningStock.DataBind();
        // Clearing the label removes any earlier "Updated Successful" message once a new list is
        // loaded.
        lblSaveMessage.Text = "";

    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        TextBox tbItem, tbOldStock, tbNewStock, tbOldStockKG, tbNewStockKG, tbOldStockRATE, tbNewStockRATE;

        decimal decQty = 0, decQtyKG = 0, decQtyRATE = 0;

        OdbcCommand osCom;
        String strQry = "";
        foreach (DataGridItem dtgrdItem in dgDistItemOpeningStock.Items)
        {
            tbItem = (TextBox)dtgrdItem.FindControl("txtID");
            tbOldStock = (TextBox)dtgrdItem.FindControl("txtOldStock");
            tbNewStock = (TextBox)dtgrdItem.FindControl("txtNewStock");

            tbOldStockKG = (TextBox)dtgrdItem.FindControl("txtOldStockKG");
            tbNewStockKG = (TextBox)dtgrdItem.FindControl("txtNewStockKG");
            tbOldStockRATE = (TextBox)dtgrdItem.FindControl("txtOldStockRATE");
            tbNewStockRATE = (TextBox)dtgrdItem.FindControl("txtNewStockRATE");

            

            // Only rows whose new stock is neither empty nor "0" insert an OPENINGSTOCK row; all
            // other rows are skipped.
            if (tbNewStock.Text != "" && tbNewStock.Text != "0")
            {
                // The stored quantity is the change, e.g. old 40 and new 55 save 15, while new 30
                // saves -10. decimal.Parse throws on text that is not a number, and nothing in
                // this handler catches it.
                decQty = decimal.Parse(tbNewStock.Text) - decimal.Parse(tbOldStock.Text);
                if (strOutputIn.Contains("KG"))
                {
                    decQtyKG = decimal.Parse(tbNewStockKG.Text) - decimal.Parse(tbOldStockKG.Text);
                }
                if (strOutputIn.Contains("RATE"))
                {
                    decQtyRATE = decimal.Parse(tbNewStockRATE.Text) - decimal.Parse(tbOldStockRATE.Text);
                }

                // Column order is distributor, item, opening date, quantity, KG change or NULL,
                // RATE change or NULL, then the server time as text in style 120 (yyyy-mm-dd
                // hh:mi:ss).
                strQry = "INSERT INTO OPENINGSTOCK values(?,?,?,?";
                if (strOutputIn.Contains("KG"))
                {
                    strQry += ",?";
                }
                else
                {
                    strQry += ",NULL";
                }
                if (strOutputIn.Contains("RATE"))
                {
                    strQry += ",?";
                }
                else
                {
                    strQry += ",NULL";
                }

                strQry += ",convert(varchar,getdate(),120))";
                osCom = new OdbcCommand(strQry, con);
                // Parameters are added in the same order as the "?" markers, and a KG or RATE
                // value is added only when its marker was added.
                osCom.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                osCom.Parameters.AddWithValue("@ItemId", tbItem.Text);
                osCom.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                osCom.Parameters.AddWithValue("@Qty", decQty.ToString());
                if (strOutputIn.Contains("KG"))
                {
                    osCom.Parameters.AddWithValue("@QtyKG", decQtyKG.ToString());
                }
                if (strOutputIn.Contains("RATE"))
                {
                    osCom.Parameters.AddWithValue("@QtyRATE", decQtyRATE.ToString());
                }
                osCom.ExecuteNonQuery();

                // Set once for each inserted row; when no row qualifies, the label keeps its
                // previous text.
                lblSaveMessage.Text = "Updated Successful";
            }
        }
    }

    /// <summary>
    /// Runs once for each bound item, so the same column visibility is reapplied every time;
    /// columns 3–4 depend on "KG" and columns 5–6 on "RATE".
    /// </summary>
    protected void dgDistItemOpeningStock_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (!strOutputIn.Contains("KG"))
        {
            dgDistItemOpeningStock.Columns[3].Visible = false;
            dgDistItemOpeningStock.Columns[4].Visible = false;
        }
        if (!strOutputIn.Contains("RATE"))
        {
            dgDistItemOpeningStock.Columns[5].Visible = false;
            dgDistItemOpeningStock.Columns[6].Visible = false;
        }
    }
}
