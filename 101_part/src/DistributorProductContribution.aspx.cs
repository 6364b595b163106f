/*
 * On first load, fills four drop-downs from queries that GenClass.ExecuteSQL runs, each bound from
 * the first table of its result: distributors in the areas mapped to the logged-in user, brands
 * optionally narrowed by a session criteria string, month names and fiscal years. The login id,
 * area id and connection string are read on every request. Every response is also marked as
 * already expired and not cacheable.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class DistributorProductContribution : System.Web.UI.Page
{
	private GenClass objGenClass = new GenClass();
	private SqlConnection sqlConn;
	/// <summary>
	/// Replaced before each query, so each list is bound only to the rows of its own query.
	/// </summary>
	private DataSet dSet;
	private string strAreaId = "";
	private string sqlQuery = "";
	private string connectionString = "";
	private string strLoginId = "";

	protected void Page_Load(object sender, EventArgs e)
	{
		// Hard casts: a missing session key gives null, but a non-string value throws
		// InvalidCastException.
		strLoginId = (string)Session["LoginId"];
		strAreaId = (string)Session["UserAreaID"];
		connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
		// The lists are filled only on the first request and are not rebound here on postbacks.
		if (!IsPostBack)
		{
			dSet = new DataSet();

			lblBrand.Text = objGenClass.getLabelName("BRAND");
            lblDistributor.Text = objGenClass.getLabelName("DISTRIBUTOR");

			// A distributor is kept when its area's AreaParentId contains one of the user's
			// UserAreaId values as a substring, so area 12 also matches a parent list holding 112;
			// single quotes in the login id are doubled.
			sqlQuery = "select DISTRIBUTORID, UPPER(DISTRIBUTOR) AS DISTRIBUTOR from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId == null ? null : strLoginId.Replace("'", "''")) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%') and PDistributor.AREAID = AreaParentList.Areaid ORDER BY DISTRIBUTOR";
			
            dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);
			cmbDistributor.DataSource = dSet.Tables[0];
			cmbDistributor.DataTextField = "DISTRIBUTOR";
			cmbDistributor.DataValueField = "DISTRIBUTORID";
			cmbDistributor.DataBind();
			cmbDistributor.SelectedIndex = 0;


			// A missing or empty value lists every brand.
			if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
			{
				// The session criteria becomes the WHERE clause verbatim, with double quotes
				// turned into single ones, so BRAND = "X" runs as BRAND = 'X'; Convert.ToString
				// maps a null session value to "", which takes the else branch.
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

			// Sorted by MONTHORDER rather than by name, so the list follows that stored sequence;
			// the upper-cased name is shown and MONTH is posted.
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
		// Runs on postbacks too: an expiry in the past plus no-cache make the browser refetch the
		// page instead of reusing a stored copy.
		Response.Buffer = true;
		Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
		Response.Expires = 0;
		Response.CacheControl = "no-cache";
	}
}
