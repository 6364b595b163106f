/*
 * Fills a brand drop-down and an activation drop-down on first load, then lists the logged-in
 * user's outlets in the dgOutlet grid when Go is clicked. Brands are limited to the divisions
 * returned by fnGetCustomersOfUser for the session's LoginId, and optionally to the item type held
 * in SelDevision. Activations come from the Promotion table. Session values reach the SQL text
 * through EscapeSql.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class TsmActivationMaster : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    string Query;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            lblBrand.Text = genObj.getLabelName("BRAND");

            // Only an empty string selects every item type. A missing SelDevision is null and
            // fails this test, so the filtered query runs with itemtypeid compared against an
            // empty string, since null concatenates as empty.
            if ((string)Session["SelDevision"] == "")
            {
                Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + EscapeSql((string)Session["LoginId"]) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
            }
            else
            {
                Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + EscapeSql((string)Session["LoginId"]) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + EscapeSql((string)Session["SelDevision"]) + "' order by brandsequence";
            }

            ddlBrand.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlBrand.DataTextField = "brand";
            ddlBrand.DataValueField = "brandid";
            ddlBrand.DataBind();

            Query = "select id,name from Promotion";
            ddlActivation.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlActivation.DataTextField = "name";
            ddlActivation.DataValueField = "id";
            ddlActivation.DataBind();
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Each outlet is shown as one label joining Party, Area, LICENCETYPE and LICENCENO with
        // underscores, keyed by CustomerId and sorted by that label.
        Query = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party  from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + EscapeSql((string)Session["LoginId"]) + "')) order by Party";
        dgOutlet.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        dgOutlet.DataBind();                
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; null is returned
    /// unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
