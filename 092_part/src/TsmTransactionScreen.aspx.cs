/*
 * Fills an executive dropdown with type '2' users under the logged-in user, captioned by the
 * SALESMAN label name. On Go it lists the customers returned by fnGetCustomersOnly for the chosen
 * executive in dgOutletTransaction, with both queries going through FillCombo and the
 * ConnectionString setting.
 */
using System;
using System.Data.Odbc;
using System.Configuration;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;



public partial class TsmTransactionScreen : System.Web.UI.Page
{
    GenClass genObj = new GenClass();

    string Query;


    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            lblExecutive.Text = genObj.getLabelName("SALESMAN");
            Query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + EscapeSql((string)Session["LoginId"]) + "'))  order by Name";
            ddlExecutive.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlExecutive.DataTextField = "Name";
            ddlExecutive.DataValueField = "Id";
            ddlExecutive.DataBind();
        }

    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Party is rebuilt as Party_Area_LICENCETYPE_LICENCENO, and distinct drops repeated id and
        // text pairs.
        Query = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party  from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + EscapeSql(ddlExecutive.SelectedValue.ToString()) + "')) order by Party";
        dgOutletTransaction.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        dgOutletTransaction.DataBind();
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    { 
    
    }

    /// <summary>
    /// Doubles single quotes for quoted SQL literals; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
