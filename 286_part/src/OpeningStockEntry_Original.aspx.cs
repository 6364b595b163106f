/*
 * Lets a user pick a distributor and an opening date, loads that distributor's items from a stored
 * procedure into a grid, and saves each edited row as an opening-stock record. Page_Load opens one
 * ODBC connection on every request, OnUnload disposes it, and both button handlers use it.
 * btnOk_Click must fill the grid before btnUpdate_Click has any rows to walk.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;


public partial class OpeningStockEntry_Original : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    string strLoginId = "";
    string strAreaId = "";
    string connection,LFromDate,LToDate,CFromDate,CToDate;
    OdbcConnection con;
    DataTable dtCr;
    DataTable dtYear;
    string query;
    DataSet dsCriteria,dsYear;
    int FirstMonth, NextMonth;
    DataTable DataGrid1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Both values are null when the session keys are absent. The query below turns a null
        // login id into an empty string.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.ConnectionTimeout = 0;
        con.Open();
        NextMonth = FirstMonth + 2;



        if (!Page.IsPostBack)
        {
            query = "";
                    // Selects distributors in areas whose AreaParentList path contains one of the
                    // user's mapped area ids. Single quotes in the login id are doubled before it
                    // is spliced into the SQL.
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
  
   
    protected override void OnUnload(EventArgs e)
    {
        if (con != null)
        {
            con.Dispose();
        }
        base.OnUnload(e);
    }

    protected void btnOk_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        // ODBC binds the ? placeholders by position and ignores the parameter names, so the two
        // AddWithValue calls must stay in this order.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?", con);
        da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        da.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds);
        dgDistItemOpeningStock.DataSource = ds.Tables[0];
        dgDistItemOpeningStock.DataBind();
        lblSaveMessage.Text = "";
        btnUpdate.Enabled = true;
    }


    protected void btnUpdate_Click(object sender, EventArgs e)
    {

        TextBox txtID, txtOldStock, txtCases, txtBottles;
        Label lblBPC;

        decimal Stock, OldStock,Cur_Stock;
        Stock = 0;
        OldStock = 0;
        Cur_Stock = 0;


        OdbcCommand cmd;
        string sqlstr;
        sqlstr = "";

        int index, lastIndex, length;

        foreach (DataGridItem gr in dgDistItemOpeningStock.Items)
        {
            lblBPC = (Label)gr.FindControl("lblBPC");

            txtID = (TextBox)gr.FindControl("txtID");
            txtOldStock = (TextBox)gr.FindControl("txtOldStock");
            txtCases = (TextBox)gr.FindControl("txtCases");
            txtBottles = (TextBox)gr.FindControl("txtBottles");

            // Current stock in bottles is cases times the bottles-per-case label, plus loose
            // bottles. For example, 3 cases at 12 per case plus 5 bottles gives 41.
            if (txtCases.Text.Trim() != "" && txtBottles.Text.Trim() == "")
            {
                Cur_Stock = Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text);
            }
            else if (txtCases.Text.Trim() == "" && txtBottles.Text.Trim() != "")
            {
                Cur_Stock = Convert.ToDecimal(txtBottles.Text);
            }
            else if (txtCases.Text.Trim() != "" && txtBottles.Text.Trim() != "")
            {
                Cur_Stock = (Convert.ToDecimal(txtCases.Text) * Convert.ToDecimal(lblBPC.Text)) + Convert.ToDecimal(txtBottles.Text);
            }

            // Old stock is read from between the first '(' and the first ')' of the text, so "x
            // (20)" yields 20. Text without that shape makes Substring or ToDecimal throw.
            index = txtOldStock.Text.IndexOf('(') + 1;
            lastIndex = txtOldStock.Text.IndexOf(')');

            length = lastIndex - index;
            
            OldStock = Convert.ToDecimal(txtOldStock.Text.Substring(index, length));

            // A row with both boxes empty is skipped, which is why Cur_Stock, which is not reset
            // between rows, is never stored stale.
            if (txtCases.Text.Trim() != "" || txtBottles.Text.Trim() != "")
            {
                // The stored figure is the change, not the total: 41 entered against an old stock
                // of 20 inserts 21.
                Stock = (Cur_Stock - OldStock);

                sqlstr = "INSERT INTO OPENINGSTOCK values(?,?,?,?,convert(varchar,getdate(),120))";

                cmd = new OdbcCommand(sqlstr, con);
                cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                cmd.Parameters.AddWithValue("@ItemId", txtID.Text);
                cmd.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                cmd.Parameters.AddWithValue("@Stock", Stock.ToString());
                cmd.ExecuteNonQuery();

                lblSaveMessage.Text = "Updated Successful";

                // The button is disabled after the first saved row, but the loop still inserts the
                // remaining rows. The next Ok click enables it again.
                btnUpdate.Enabled = false;
            }

        }
    }
   
}
