/*
 * Lets a user pick one of the distributors in their mapped areas, load each item's posted stock as
 * of an opening date, and save opening-stock adjustments. Page_Load runs on every request: it
 * opens the shared connection and reads the OUTPUTIN and ConsiderReportDate settings. btnOk and
 * btnUpdate then use that open connection, and OnUnload disposes it. OUTPUTIN decides whether the
 * KG and RATE column pairs are shown in the grid and whether their values are saved.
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
using AjaxControlToolkit;

public partial class OpeningStockEntry : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Opened in every Page_Load and disposed in OnUnload; the handlers assume it is already open.
    /// </summary>
    private OdbcConnection con;
    DataTable dtCr;
    DataTable dtYear;
    string query;
    DataSet dsCriteria,dsYear;
    int FirstMonth, NextMonth;
    DataTable DataGrid1;
    string connection;

    string LFromDate, LToDate, CFromDate, CToDate;

    string strLoginId = "", strAreaId = "", strOutputIn = "",strConsiderDates = "";
    protected void Page_Load(object sender, EventArgs e)
    {

        strLoginId = (string)Session["LoginId"];

        strAreaId = (string)Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // A timeout of zero makes the open wait without limit.
        con.ConnectionTimeout = 0;
        con.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
        // Fetched on every request, because btnUpdate and the ItemDataBound handler both test
        // strOutputIn for KG and RATE.
        strOutputIn= cmd.ExecuteScalar().ToString();

       
        cmd = new OdbcCommand("select name from settings where id='ConsiderReportDate'", con);
        strConsiderDates = cmd.ExecuteScalar().ToString();
      
        NextMonth = FirstMonth + 2;

        if (!Page.IsPostBack)
        {
            query = "";
           
            // Selects distributors whose area lies under any area mapped to the login user,
            // matched by substring on AreaParentId; the login id is embedded with its single
            // quotes doubled.
            query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  order by Distributor";

            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Distributor", query);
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
        // The stored procedure receives the distributor id and opening date by position; a
        // CommandTimeout of 0 lets it run without limit.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?", con);
        da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        da.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds);
        this.dgDistItemOpeningStock.DataSource = ds.Tables[0];
        this.dgDistItemOpeningStock.DataBind();
        lblSaveMessage.Text = "";
       
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        TextBox ltxtItemid, ltxtiOldstock, ltxtiNewstock,ltxtiOldKGstock,ltxtiNewKGstock,ltxtiOldRATEstock,ltxtiNewRATEstock;
        decimal OldStock = 0,OldKGStock=0,OldRATEStock=0;
       
        OdbcCommand lCmd;
        string qUpdated;
        // The transaction begins on the connection opened in Page_Load, so every insert below
        // joins it.
        OdbcTransaction lTrans = con.BeginTransaction();
        try
        {
        foreach (DataGridItem GridItem in dgDistItemOpeningStock.Items)
        {
            
            ltxtItemid = (TextBox)GridItem.FindControl("txtID");
            ltxtiOldstock = (TextBox)GridItem.FindControl("txtOldStock");
            ltxtiNewstock = (TextBox)GridItem.FindControl("txtNewStock");
            ltxtiOldKGstock = (TextBox)GridItem.FindControl("txtOldStockKG");
            ltxtiNewKGstock = (TextBox)GridItem.FindControl("txtNewStockKG");
            ltxtiOldRATEstock = (TextBox)GridItem.FindControl("txtOldStockRATE");
            ltxtiNewRATEstock = (TextBox)GridItem.FindControl("txtNewStockRATE");

            // Rows whose new stock is empty or exactly "0" are skipped; text such as "0.0" is
            // still processed.
            if (ltxtiNewstock.Text != "" && ltxtiNewstock.Text!="0")
            {
                // The value saved is new minus old: new 50 and old 30 store 20. decimal.Parse
                // throws on empty or non-numeric old text, which rolls back the whole batch.
                OldStock = decimal.Parse(ltxtiNewstock.Text) - decimal.Parse(ltxtiOldstock.Text);

                // Contains makes this a substring test, so any OUTPUTIN text containing KG turns
                // on the KG pair.
                if (strOutputIn.Contains("KG"))
                {
                    OldKGStock = decimal.Parse(ltxtiNewKGstock.Text) - decimal.Parse(ltxtiOldKGstock.Text);
                }
                if (strOutputIn.Contains("RATE"))
                {
                    OldRATEStock = decimal.Parse(ltxtiNewRATEstock.Text) - decimal.Parse(ltxtiOldRATEstock.Text);
                }
                // Four fixed values come first, then KG and RATE as either placeholders or NULL,
                // then the current time as text in style 120; the number of ? markers must match
                // the parameters added below.
                qUpdated = "INSERT INTO OPENINGSTOCK values(?,?,?,?";
                if (strOutputIn.Contains("KG"))
                {
                    qUpdated = qUpdated + ",?";
                }
                else { qUpdated = qUpdated + ",NULL"; }
                if (strOutputIn.Contains("RATE"))
                {
                    qUpdated = qUpdated + ",?";
                }
                else { qUpdated = qUpdated + ",NULL"; }

                qUpdated = qUpdated + ",convert(varchar,getdate(),120))";

                lCmd = new OdbcCommand(qUpdated, con);
                lCmd.Transaction = lTrans;
                // ODBC binds ? markers by position, so the parameters are added in marker order
                // and their names serve only as labels; KG and RATE are added only when their
                // markers were written.
                lCmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                lCmd.Parameters.AddWithValue("@ItemId", ltxtItemid.Text);
                lCmd.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                lCmd.Parameters.AddWithValue("@Stock", OldStock.ToString());
                if (strOutputIn.Contains("KG"))
                {
                    lCmd.Parameters.AddWithValue("@StockKG", OldKGStock.ToString());
                }
                if (strOutputIn.Contains("RATE"))
                {
                    lCmd.Parameters.AddWithValue("@StockRATE", OldRATEStock.ToString());
                }
                // All rows are inserted in one transaction. A failure on any row rolls back the
                // earlier rows and shows the error.
                lCmd.ExecuteNonQuery();
                // Set only when a row is inserted, and replaced by the failure text if the catch
                // runs.
                lblSaveMessage.Text = "Updated Successful";
            }
        }
            lTrans.Commit();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OpeningStockEntry.aspx.cs :btnUpdate_Click ", ex.ToString());
            // Rollback discards every row inserted so far in this click.
            lTrans.Rollback();
            lblSaveMessage.Text = "Update failed; no rows were saved.";
        }
    }

    protected override void OnUnload(EventArgs e)
    {
        // Disposing closes the connection that Page_Load opened for this request.
        if (con != null) con.Dispose();
        base.OnUnload(e);
    }

    protected void dgDistItemOpeningStock_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Runs for each bound item and sets the same visibility every time: columns 3 and 4 are
        // hidden unless OUTPUTIN mentions KG, and columns 5 and 6 unless it mentions RATE.
        if (strOutputIn.Contains("KG") == false)
        {
            dgDistItemOpeningStock.Columns[3].Visible = false;
            dgDistItemOpeningStock.Columns[4].Visible = false;
        }
        if (strOutputIn.Contains("RATE") == false)
        {
            dgDistItemOpeningStock.Columns[5].Visible = false;
            dgDistItemOpeningStock.Columns[6].Visible = false;
        }
      
    }

}
