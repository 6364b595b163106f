/*
 * Lets a user pick a distributor from those in their mapped areas, load per-item stock for an
 * opening date, and record the change between the entered count and the earlier stock. Page_Load
 * opens one ODBC connection on each request, both button handlers use it, and OnUnload disposes
 * it. On first load the distributor list is bound. btnOk_Click runs a stored procedure for the
 * chosen distributor and date and binds the grid. btnUpdate_Click then reads each grid row's
 * inputs and inserts one movement row for every item that has a count entered, so the grid must
 * have been filled by btnOk_Click before Update has rows to walk.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class CompanyOpeningStockEntry : System.Web.UI.Page
{
    #region Controls
    protected HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected Label lblHeading;
    protected Label lblMessage;
    protected Label Label3;
    protected DropDownList ddlDistributor;
    protected Label lblQuarter;
    protected TextBox txtOpeningDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderO;
    protected System.Web.UI.UpdatePanel UpdatePanel2;
    protected Button btnOk;
    protected Button btnUpdate;
    protected Label lblSaveMessage;
    protected DataGrid dgDistItemOpeningStock;
    protected HtmlForm Form1;
    #endregion

    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Opened in Page_Load on every request, shared by both click handlers and released in
    /// OnUnload.
    /// </summary>
    private OdbcConnection con;

    // Data sets.
    private DataTable dtCr;
    private DataTable dtYear;
    private string query;
    private DataSet dsCriteria;
    private DataSet dsYear;
    private int FirstMonth;
    private int NextMonth;
    private string strLoginId = "";
    private string strAreaId = "";
    // Stored Dgrid
    private DataTable DataGrid1;
    private string connection;

    string LFromDate;
    string LToDate;

    string CFromDate;
    string CToDate;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"]; 
        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        // A timeout of 0 makes the open wait without limit.
        con.ConnectionTimeout = 0;
        con.Open();

        // FirstMonth keeps its default of 0 here, so NextMonth works out to 2.
        NextMonth = FirstMonth + 2;

        // The list is bound on first load only, so on postbacks the user's distributor choice is
        // kept.
        if (!this.Page.IsPostBack == true)
        {
            // Set the page title.
            this.lblHeading.Text = this.genObj.getPageHeading(Path.GetFileName(Request.Path), 0);

           
            // Getting Condition Old Data to fill the Combo
            query = "";
            // Picks distributors whose area appears in AreaParentList under a parent id that
            // contains any area id mapped to the login id, matched as a substring through LIKE.
            // Quotes in the login id are doubled so it stays inside the literal, and a null login
            // becomes an empty string.
            query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '"+ (strLoginId ?? string.Empty).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))  order by Distributor";
            this.dsCriteria = this.genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
            this.dtCr = this.dsCriteria.Tables["Distributor"];
            Session["dtCra"] = this.dtCr;
            this.ddlDistributor.DataSource = this.dtCr;
            this.ddlDistributor.DataTextField = "Distributor";
            this.ddlDistributor.DataValueField = "DistributorId";
            this.ddlDistributor.DataBind();
        }
    }

    #region Button and Link Button
    protected void btnOk_Click(object sender, System.EventArgs e)
    {
        DataSet ds;
        ds = new DataSet();
        OdbcDataAdapter dadContent;
        // The two ? markers are bound by position, in the order the parameters are added, so the
        // names given are not what matches them.
        dadContent = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItemCompanyPurchases ?,?", con);
        dadContent.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        // The date goes to the procedure as the raw text typed or picked in the box.
        dadContent.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        dadContent.SelectCommand.CommandTimeout = 0;
        dadContent.Fill(ds);
        // Tables[0] assumes the procedure returns at least one result set, and an empty one clears
        // the grid instead.
        if (ds.Tables[0].Rows.Count > 0)
        {


            dgDistItemOpeningStock.DataSource = ds.Tables[0];
            dgDistItemOpeningStock.DataBind();

        }
        else
        {
            dgDistItemOpeningStock.DataSource = null;
            dgDistItemOpeningStock.DataBind();
        }
        lblSaveMessage.Text = "";

    }
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        TextBox txtItemid, txtOldStock, txtCases, txtBottles;
        Label lblBPC;
        decimal Movement, mm = 0;
        // Declared outside the loop and not reset per row, but it is used only when Cases or
        // Bottles is filled, and then one of the three branches below assigns it.
        decimal ClosingBaseUnit = 0;

        OdbcCommand cmd;
        string uq ="";

        foreach (DataGridItem I in dgDistItemOpeningStock.Items)
        {

            lblBPC = (Label)I.FindControl("lblBPC");
            txtItemid = (TextBox)I.FindControl("txtID");
            txtOldStock = (TextBox)I.FindControl("txtOldStock");
            txtCases = (TextBox)I.FindControl("txtCases");
            txtBottles = (TextBox)I.FindControl("txtBottles");
           
                // Example: 2 cases at 12 per case plus 5 bottles gives 2 * 12 + 5 = 29 base units.
                if (txtCases.Text.Trim() !="" && txtBottles.Text.Trim() == "")
                    ClosingBaseUnit = Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text);
                else  if (txtCases.Text.Trim() == "" && txtBottles.Text.Trim() != "")
                    ClosingBaseUnit = Convert.ToDecimal(txtBottles.Text);
                else if (txtCases.Text.Trim() != "" && txtBottles.Text.Trim() != "")
                    ClosingBaseUnit = Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text) + Convert.ToDecimal(txtBottles.Text);

                // The old stock text must hold a number in parentheses, so "x (41)" yields 41.
                // Without a closing parenthesis the length comes out negative and Substring
                // throws.
                int startIndex = txtOldStock.Text.IndexOf('(') + 1;
                int endIndex = txtOldStock.Text.IndexOf(')');
                int count = endIndex - startIndex;
                mm = Convert.ToDecimal(txtOldStock.Text.Substring(startIndex, count));

            if(txtCases.Text.Trim() !="" || txtBottles.Text.Trim() !="")
            {
                // With 29 entered and 41 before, the movement saved is 29 - 41 = -12.
                Movement = ClosingBaseUnit - mm;
                // Values go in by column position: distributor, item, opening date, movement, then
                // the current server time formatted with style 120.
                uq = "INSERT INTO COMPANYOPENINGSTOCK values(?,?," +
                    "?,?,convert(varchar,getdate(),120))";
                cmd = new OdbcCommand(uq, con);
                cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                cmd.Parameters.AddWithValue("@ItemId", txtItemid.Text);
                cmd.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                cmd.Parameters.AddWithValue("@Movement", Movement.ToString());
                cmd.ExecuteNonQuery();
                // Set after each insert, so it stays empty when no row had a count.
                lblSaveMessage.Text = "Updated Successful"; 
            }
        }

    }

    #endregion

    /// <summary>
    /// Releases the connection opened in Page_Load once the page finishes.
    /// </summary>
    protected override void OnUnload(System.EventArgs e)
    {
        if (con != null)
            con.Dispose();
        base.OnUnload(e);
    }
}
