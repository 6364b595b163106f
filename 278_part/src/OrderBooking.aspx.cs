/*
 * Order booking page. On first load, ddlParty lists the customers that fnGetCustomersOnly returns
 * for the session LoginId, with party, area, licence type and number joined by '_'.
 * btnInsert_Click binds GridView1 to ten items with a zero stock column. As each data row binds,
 * GridView1_RowDataBound fills that row's ddlitem with the full item list. GetData runs each query
 * through SqlClient and returns a filled DataSet.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;



public partial class OrderBooking : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();

    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    OdbcCommand cm;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            string strSql = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + (string)Session["LoginId"] + "')) order by Party";
            ddlParty.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
            ddlParty.DataTextField = "Party";
            ddlParty.DataValueField = "CustomerId";
            ddlParty.DataBind();
        }
    }

    /// <summary>
    /// Opens a connection from SqlConnectionString; SqlDataAdapter.Fill opens and closes it itself.
    /// </summary>
    private DataSet GetData(string query)
    {
        string conString = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
        SqlCommand cmd = new SqlCommand(query);
        using (SqlConnection con = new SqlConnection(conString))
        {
            using (SqlDataAdapter sda = new SqlDataAdapter())
            {
                cmd.Connection = con;
                sda.SelectCommand = cmd;
                using (DataSet dt = new DataSet())
                {
                    sda.Fill(dt);
                    return dt;
                }
            }
        }
    }


    protected void btnInsert_Click(object sender, EventArgs e)
    {
        // Each of the ten rows fires RowDataBound, which queries the whole item list again.
        GridView1.DataSource = GetData("select top 10 PItem.item, 0 as stock from PItem");
        GridView1.DataBind();
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The row template must hold a DropDownList with the ID ddlitem for the binding below.
            DropDownList ddlitem = e.Row.FindControl("ddlitem") as DropDownList;
            ddlitem.DataSource = GetData("select PItem.item from PItem");
            ddlitem.DataTextField = "item";
            ddlitem.DataValueField = "item";
            ddlitem.DataBind();
        }
    }
}
