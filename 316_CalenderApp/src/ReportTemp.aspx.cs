/*
 * Shows up to five DataTables taken from session state, each sorted by its Name column, in its own
 * GridView on the page. Each table is checked and bound on its own. A table missing from session
 * only adds a plain text message to the response, and the other grids still bind. The tables must
 * already be stored in session under the keys read in Page_Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public 	class ReportTempPage  : System.Web.UI.Page
{

	private System.Data.DataSet dtset;
	private System.Data.DataTable dt = new DataTable();
	private System.Data.DataTable dataTable;
	private System.Data.DataTable dtItem;
	private System.Data.DataTable dtCustArea;
	private System.Data.DataTable dtDistArea;
	private System.Data.DataTable dtUsermst;

	protected System.Web.UI.WebControls.Label Label1;
	protected System.Web.UI.WebControls.GridView dgtable;
	protected System.Web.UI.WebControls.Label Label2;
	protected System.Web.UI.WebControls.GridView dgUserMst;
	protected System.Web.UI.WebControls.Label Label3;
	protected System.Web.UI.WebControls.GridView dgItemMst;
	protected System.Web.UI.WebControls.Label Label4;
	protected System.Web.UI.WebControls.GridView dgCustAreaMst;
	protected System.Web.UI.WebControls.Label Label5;
	protected System.Web.UI.WebControls.GridView dgDistAreaMst;
	protected System.Web.UI.HtmlControls.HtmlForm form1;

	protected void Page_Load(Object sender, EventArgs e)
	{
		// A missing session key gives null, which the checks below handle. A stored value that is
		// not a DataTable makes this cast throw.
		dt = (DataTable) Session["table"];
		dtUsermst = (DataTable) Session["UserMst"];
		dtItem = (DataTable) Session["ItemMst"];
		dtCustArea = (DataTable) Session["CustAreaMst"];
		dtDistArea = (DataTable) Session["DistAreaMst"];

		DataView dv = new DataView(dt);
		DataView dvUsermst = new DataView(dtUsermst);
		DataView dvItem = new DataView(dtItem);
		DataView dvCustArea = new DataView(dtCustArea);
		DataView dvDistArea = new DataView(dtDistArea);
		if ( dt != null )
		{
			// Sorting needs a column named Name in the table. Without it, setting Sort throws, so
			// every session table must have that column.
			dv.Sort = "Name";
			dgtable.DataSource = dv;
			dgtable.DataBind();
		}
		else
		{
			// Response.Write sends this text ahead of the rendered page markup, not inside the
			// form.
			Response.Write("No Data In Session For table");
		}

		if ( dtUsermst != null )
		{
			dvUsermst.Sort = "Name";
			dgUserMst.DataSource = dvUsermst;
			dgUserMst.DataBind();
		}
		else
		{
			Response.Write("No Data In Session For UserMst");
		}
		
		if ( dtItem != null )
		{
			dvItem.Sort = "Name";
			dgItemMst.DataSource = dvItem;
			dgItemMst.DataBind();
		}
		else
		{
			Response.Write("No Data In Session For ItemMst");
		}

		if ( dtCustArea != null )
		{
			dvCustArea.Sort = "Name";
			dgCustAreaMst.DataSource = dvCustArea;
			dgCustAreaMst.DataBind();
		}
		else
		{
			Response.Write("No Data In Session For CustAreaMast");
		}
		
		if ( dtDistArea != null )
		{
			dvDistArea.Sort = "Name";
			dgDistAreaMst.DataSource = dvDistArea;
			dgDistAreaMst.DataBind();
		}
		else
		{
			Response.Write("No Data In Session For DistAreaMast");
		}
	}

	/// <summary>
	/// Hides the base property. The as-cast returns null when the running application object is not
	/// the site's global_asax type.
	/// </summary>
	protected ASP.global_asax ApplicationInstance
	{
		get
		{
			return this.Context.ApplicationInstance as ASP.global_asax;
		}
	}
	
	/// <summary>
	/// The as-cast returns null when the current profile is not a DefaultProfile.
	/// </summary>
	protected System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return this.Context.Profile as System.Web.Profile.DefaultProfile;
		}
	}
}
