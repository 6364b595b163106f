/*
 * Fills the filter drop-downs of a distributor and product contribution page on the first request.
 * Distributors are limited to the logged-in user's mapped areas, brands are optionally filtered by
 * a criteria string kept in the session, and months and financial years come from PDATE. Each list
 * is loaded by passing a query string to GenClass.ExecuteSQL and binding the first table of the
 * returned DataSet, with the first item selected. Headers that stop caching are set on every
 * request, postbacks included.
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
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
public class DistributorProductContribution : System.Web.UI.Page
{
    #region Controls

    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lblDistributor;
    protected DropDownList cmbDistributor;
    protected Label lblFinancialYear;
    protected DropDownList cmbFYear;
    protected Label Label1;
    protected DropDownList ddlMonth;
    protected Label lblBrand;
    protected DropDownList ddlBrand;
    protected Button btEnter;
    protected HtmlForm Form1;
    #endregion

    #region private Variables
    
    private GenClass objGenClass = new GenClass();
    private string strAreaId = "";
    private string sqlQuery = "";
    private string connectionString = "";
    private string strLoginId = "";
    private SqlConnection sqlConn;
    private DataSet dSet;
    #endregion

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // The login and area are read from the session on every request. A null login becomes an
        // empty string in the distributor query.
        strLoginId = ((string)Session["LoginId"]);
        strAreaId = ((string)Session["UserAreaID"]);
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        if (!IsPostBack)
        {
            // Get all labels from Multilingual function & assigned to respective labels
            dSet = new DataSet();
            lblBrand.Text = objGenClass.getLabelName("BRAND");
            lblDistributor.Text = objGenClass.getLabelName("DISTRIBUTOR");
            // Load DISTRIBUTOR COMBO based upon the user's areas....
            sqlQuery = "select DISTRIBUTORID, UPPER(DISTRIBUTOR) AS DISTRIBUTOR " +
            "from PDistributor,AreaParentList," +
            "(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a " +
            "where AreaParentId like ('%' + a.UserAreaId + '%') and PDistributor.AREAID = AreaParentList.Areaid ORDER BY DISTRIBUTOR";
         
            // The distributor query keeps a distributor when its area's AreaParentId text contains
            // any UserAreaId mapped to the login, through LIKE '%id%'. A distributor whose
            // AreaParentId text includes the user's area id is therefore listed. Single quotes in
            // the login are doubled before the login is placed in the SQL.
            dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
            cmbDistributor.DataSource = dSet.Tables[0];
            cmbDistributor.DataTextField = "DISTRIBUTOR";
            cmbDistributor.DataValueField = "DISTRIBUTORID";
            cmbDistributor.DataBind();
            cmbDistributor.SelectedIndex = 0;

            // A missing or empty ItemClassificationCriteria lists every brand.
            if(Convert.ToString(Session["ItemClassificationCriteria"]) != "")
            {
                // The session criteria become the WHERE clause as they are, after double quotes
                // are turned into single quotes. For example, BRANDID = "B1" becomes BRANDID =
                // 'B1'.
                sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            else
            {
                sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM";
            }
            dSet = new DataSet();
            dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
            ddlBrand.DataSource = dSet.Tables[0];
            ddlBrand.DataTextField = "BRAND";
            ddlBrand.DataValueField = "BRANDID";
            ddlBrand.DataBind();
            ddlBrand.SelectedIndex = 0;

            // Months are ordered by MONTHORDER rather than by name. The list shows the upper-case
            // name and posts the MONTH value.
            sqlQuery = "SELECT DISTINCT UPPER(MONTHNAME) AS MONTHNAME, MONTH, MONTHORDER  FROM PDATE ORDER BY MONTHORDER";
            dSet = new DataSet();
            dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
            ddlMonth.DataSource = dSet.Tables[0];
            ddlMonth.DataTextField = "MONTHNAME";
            ddlMonth.DataValueField = "MONTH";
            ddlMonth.DataBind();
            ddlMonth.SelectedIndex = 0;

            // A financial year is both the shown text and the posted value.
            sqlQuery = "SELECT DISTINCT FYEAR FROM PDATE ORDER BY FYEAR";
            dSet = new DataSet();
            dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
            cmbFYear.DataSource = dSet.Tables[0];
            cmbFYear.DataTextField = "FYEAR";
            cmbFYear.DataValueField = "FYEAR";
            cmbFYear.DataBind();
            cmbFYear.SelectedIndex = 0;
        }
        // The page is buffered and given a past absolute expiry, zero expiry and no-cache, so the
        // browser fetches it fresh each time.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    #endregion
}
