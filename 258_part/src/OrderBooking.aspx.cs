/*
 * Code-behind for an order booking page. On first load it fills the party dropdown with the
 * logged-in user's customers. The insert button binds the grid to up to ten items, each with a
 * stock of 0. Binding each grid row then fills that row's item dropdown from the full item list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;

public partial class OrderBooking : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
    private OdbcCommand cm;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The party list is bound only on the first request, so a postback does not rebind it and
        // reset the user's selection.
        if (!Page.IsPostBack)
        {
            // Single quotes in the login id are doubled so the id stays inside its SQL string
            // literal. Each party label joins Party, Area, LICENCETYPE and LICENCENO with
            // underscores.
            string strSql = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party" +
                " from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "')) order by Party";
            ddlParty.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
            ddlParty.DataTextField = "Party";
            ddlParty.DataValueField = "CustomerId";
            ddlParty.DataBind();
        }
    }
    DataSet GetData(string query)
    {
        string conString = (ConfigurationManager.AppSettings["SqlConnectionString"]).ToString();
        SqlCommand cmd = new SqlCommand(query);
        using (SqlConnection con = new SqlConnection(conString))
        {
            using (SqlDataAdapter sda = new SqlDataAdapter())
            {
                cmd.Connection = con;
                sda.SelectCommand = cmd;
                using (DataSet ds = new DataSet())
                {
                    // Fill opens the connection itself and closes it again, because it was closed
                    // beforehand.
                    sda.Fill(ds);                   
                    return ds;
                }
            }
        }
    }
    protected void btnInsert_Click(object sender, EventArgs e)
    {
        GridView1.DataSource = GetData("select top 10 PItem.item, 0 as stock from PItem");
        GridView1.DataBind();
    }
    protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        // Only data rows get their item dropdown filled, so header and footer rows are skipped.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DropDownList ddl = e.Row.FindControl("ddlitem") as DropDownList;
            // This query runs once per data row, so the ten rows from btnInsert_Click cause ten
            // queries.
            ddl.DataSource = GetData("select PItem.item from PItem");
            ddl.DataTextField = "item";
            ddl.DataValueField = "item";
            ddl.DataBind();
        }
    }
}
