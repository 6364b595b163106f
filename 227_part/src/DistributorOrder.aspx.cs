/*
 * Backs a page for picking a distributor and a date range. On the first request, both date boxes
 * get today's date in dd-MMM-yyyy form and the distributor list is filled from PDistributor in
 * name order, showing the name and keeping the id as the value. Every request reads the user id
 * from the session and opens, then closes, an ODBC connection built from the ConnectionString app
 * setting.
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
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class DistributorOrder : System.Web.UI.Page
{   
    string UserId = string.Empty;
    #region GlobalDeclaration
    GenClass objGen = new GenClass();
    OdbcConnection con;
    string query = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set only on the first request, so the dates typed by the user are kept on postbacks.
        if (!IsPostBack)
        {
            txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        }

        try
        {
            // Records the step and place in the session before the connection work; any exception
            // in the try block is caught and ignored, so the page still renders.
            Session["ErrorPosition"] = "Before OdbcConnection";
            Session["ErrorLocation"] = "DistributorOrder.aspx.cs, Page_Load Event";

            UserId = (string)Session["UserId"];

            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            #region Get Distributor
            con.Open();
            query = "select DistributorId,Distributor from dbo.PDistributor order by Distributor";
            // The list is bound only on the first load, so the selection the user posted back is kept.
            if (!IsPostBack)
            {
                // FillCombo is given the connection string and query itself, and the next lines
                // bind its Distributor and DistributorId columns.
                ddlDistributorId.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributorId.DataTextField = "Distributor";
                ddlDistributorId.DataValueField = "DistributorId";
                ddlDistributorId.DataBind();
            }
            #endregion
        }

        catch (Exception)
        {
        }
        finally
        {
            // con stays null if the exception came before it was created, hence the check.
            if (con != null)
                con.Close();
        }
    }
    #endregion//Global Declaration


    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Index 0 is the first distributor by name, and the dates go back to today as on first
        // load.
        ddlDistributorId.SelectedIndex = 0;
        txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        btnGo.Visible = true;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
    }
    protected void btnAddNeww_Click(object sender, EventArgs e)
    {
    }
}
