/*
 * Fills the distributor, brand, month and financial-year dropdowns for a distributor product
 * contribution page. The lists are filled only on the first request, each from a query run through
 * GenClass.ExecuteSQL. Every response, including postbacks, is marked as already expired.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public partial class DistributorProductContribution : System.Web.UI.Page
    {
        GenClass objGenClass = new GenClass();
        string strAreaId = "", sqlQuery = "", connectionString = "",strLoginId="";
        SqlConnection sqlConn;
        DataSet dSet;
        
        protected void Page_Load(object sender, EventArgs e)
        {
                   // Both values come from session by cast, so a missing entry gives null; the
                   // login id is turned into an empty string before it is used in SQL.
                   strLoginId = (String)Session["LoginId"];
                   strAreaId = (String)Session["UserAreaID"];
                 connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                // On postbacks the bound lists keep their items through view state, so the queries
                // below run only once per visit to the page.
                if (!IsPostBack)
                   {
                      
                       dSet = new DataSet();
                       lblBrand.Text = objGenClass.getLabelName("BRAND");
                       lblDistributor.Text = objGenClass.getLabelName("DISTRIBUTOR");
                       // Lists the distributors whose area has an AreaParentList row whose
                       // AreaParentId contains one of the user's mapped area ids as a substring
                       // (LIKE '%id%'); single quotes in the login id are doubled to keep it
                       // inside the quoted literal.
                       sqlQuery = "select DISTRIBUTORID, UPPER(DISTRIBUTOR) AS DISTRIBUTOR from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a " +
                               " where AreaParentId like ('%' + a.UserAreaId + '%') and PDistributor.AREAID = AreaParentList.Areaid  " +
                               "  ORDER BY DISTRIBUTOR";
                      dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
                       cmbDistributor.DataSource = dSet.Tables[0];
                       cmbDistributor.DataTextField = "DISTRIBUTOR";
                       cmbDistributor.DataValueField = "DISTRIBUTORID";
                       cmbDistributor.DataBind();
                       cmbDistributor.SelectedIndex = 0;

                       if (Session["ItemClassificationCriteria"].ToString() != "")
                       {
                           // The session criteria is appended as the WHERE clause after its double
                           // quotes become single quotes, so DIVISIONID = "D1" becomes WHERE
                           // DIVISIONID = 'D1'; an empty criteria lists all brands.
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

                       // Months are ordered by MONTHORDER rather than by name; the display text is
                       // upper-cased and MONTH is the submitted value.
                       sqlQuery = "SELECT DISTINCT UPPER(MONTHNAME) AS MONTHNAME, MONTH, MONTHORDER  FROM PDATE ORDER BY MONTHORDER";
                       dSet = new DataSet();
                       dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
                       ddlMonth.DataSource = dSet.Tables[0];
                       ddlMonth.DataTextField = "MONTHNAME";
                       ddlMonth.DataValueField = "MONTH";
                       ddlMonth.DataBind();
                       ddlMonth.SelectedIndex = 0;


                       sqlQuery = "SELECT DISTINCT FYEAR FROM PDATE ORDER BY FYEAR";
                       dSet = new DataSet();
                       dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
                       cmbFYear.DataSource = dSet.Tables[0];
                       cmbFYear.DataTextField = "FYEAR";
                       cmbFYear.DataValueField = "FYEAR";
                       cmbFYear.DataBind();
                       cmbFYear.SelectedIndex = 0;


                   }

           // An absolute expiry one day in the past, together with no-cache, stops browsers from
           // showing a stored copy of the page.
           Response.Buffer = true;
           Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
           Response.Expires = 0;
           Response.CacheControl = "no-cache";
       }

    }
