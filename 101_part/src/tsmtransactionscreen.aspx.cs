/*
 * Lets a user pick one of the salesmen below them and list that salesman's customers. On first
 * load, ddlExecutive is filled with type '2' users returned by fnGetUserChildren for the session
 * login id. Go then binds dgOutletTransaction to the customers that fnGetCustomersOnly returns for
 * the selected id.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class TsmTransactionScreen : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    private string Query;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            lblExecutive.Text = genObj.getLabelName("SALESMAN");
            Query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + SqlEscape((string)Session["LoginId"]) + "'))  order by Name";
            ddlExecutive.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlExecutive.DataTextField = "Name";
            ddlExecutive.DataValueField = "Id";
            ddlExecutive.DataBind();

        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // The Party label joins four columns with underscores, so Shop, North, L1 and 42 show as
        // Shop_North_L1_42; under SQL Server's default settings a NULL in any of them makes the
        // whole label NULL.
        Query = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party  from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + SqlEscape(ddlExecutive.SelectedValue.ToString()) + "')) order by Party";
        dgOutletTransaction.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        dgOutletTransaction.DataBind();
    }   
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted literal, turning O'Neil into
    /// O''Neil; a null input is returned as null and concatenates as nothing.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
