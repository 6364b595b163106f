/*
 * Lets a user filter purchase records by distributor, division and voucher date range, shows them
 * in a paged grid and exports them as HTML, XLS, CSV or text. The first load fills the distributor
 * list, limited to the user's area, and the division list. Search builds a SQL query with
 * positional ODBC parameters against one of two purchase sources chosen by the radio list, then
 * stores the resulting DataSet and a criteria summary in session. Paging handlers rebind from that
 * session copy and export reads the same session values, so Search must run before paging or
 * export has data.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class DSRReport : System.Web.UI.Page
{
	GenClass genClass = new GenClass();

	Export export = new Export();

	/// <summary>
	/// Filled by Search and cached in session; export reloads it from session because instance
	/// fields are rebuilt on every request.
	/// </summary>
	DataSet dsPurchase = new DataSet();

	System.String strLoginId = System.String.Empty;

	System.String strUserAreaId = System.String.Empty;

	System.String strDistributorId = System.String.Empty;

	System.String strDistributor = System.String.Empty;

	System.String strDivisionId = System.String.Empty;

	System.String strDivision = System.String.Empty;

	System.String strFromDate = System.String.Empty;

	System.String strToDate = System.String.Empty;

	System.String strRbnBtnValue = System.String.Empty;

	System.String strSqlQuery = System.String.Empty;

	System.String strExtension = System.String.Empty;

	System.String strcontentType = System.String.Empty;

	System.String strFileName = System.String.Empty;

	System.String strReportTitle = System.String.Empty;

	System.String strFilePath = System.String.Empty;

	System.String strCompanyName = System.String.Empty;

	System.String strReport = System.String.Empty;

	/// <summary>
	/// Comma-separated, human-readable summary of the active filters, printed in exported reports.
	/// </summary>
	System.String strCriteria = System.String.Empty;

	System.String strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

	/// <summary>
	/// Shared by the page's queries; a data adapter opens and closes it itself when it is closed,
	/// while Search opens it explicitly.
	/// </summary>
	OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

	protected void Page_Load(object sender, System.EventArgs e)
	{
		strLoginId = (string)Session["LoginId"];
		strUserAreaId = (string)Session["UserAreaID"];
		lblDistributor.Text = genClass.getLabelName("DISTRIBUTOR");
		lblDivision.Text = genClass.getLabelName("DIVISION");
		if (!this.Page.IsPostBack)
		{
			this.dgCenterNav.Visible = false;
			this.dgLeftNav.Visible = false;
			this.dgRightNav.Visible = false;
			DataTable dtDistributor = new DataTable();
			using (OdbcDataAdapter adapDistributor = new OdbcDataAdapter("select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC", odbcconn))
			{
				// The area id is wrapped in % for a contains match, so "12" matches an
				// AreaParentId of "5,12".
				adapDistributor.SelectCommand.Parameters.Add(new OdbcParameter("AreaParentId", "%" + strUserAreaId + "%"));
				adapDistributor.Fill(dtDistributor);
			}
			ddlDistributor.DataSource = dtDistributor;
			ddlDistributor.DataTextField = "Name";
			ddlDistributor.DataValueField = "id";
			ddlDistributor.DataBind();
			// The "All" item uses the label text minus its last two characters, so "Distributor :"
			// gives "All Distributor"; its empty value makes Search skip the distributor filter.
			ListItem li = new System.Web.UI.WebControls.ListItem("All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), ""); ddlDistributor.Items.Insert(0, li);
			ddlDivision.DataSource = genClass.FillCombo(strConnectionString, "", "select distinct division as Name,divisionid as Id from pitem where divisionid is not null order by division ASC");
			ddlDivision.DataTextField = "Name";
			ddlDivision.DataValueField = "id";
			ddlDivision.DataBind();
			ListItem li1 = new System.Web.UI.WebControls.ListItem("All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2), ""); ddlDivision.Items.Insert(0, li1);
		}
	}

	protected void btnSearch_Click(object sender, System.EventArgs e)
	{
		try
		{
			List<OdbcParameter> lstParameters = new List<OdbcParameter>();
			// Selecting the "All" item yields an empty id, which leaves that filter out below.
			strDistributorId = ddlDistributor.SelectedValue.ToString();
			strDistributor = ddlDistributor.SelectedItem.ToString();
			strDivisionId = ddlDivision.SelectedValue.ToString();
			strDivision = ddlDivision.SelectedItem.ToString();
			strRbnBtnValue = rbnType.SelectedValue.ToString();
			strFromDate = txtFromDate.Text.ToString();
			strToDate = txtToDate.Text.ToString();
			// "0" reads companypurchases joined by ids; "1" reads unlinkedcompanypurchases joined
			// by ERP code, item alias and supplier link code. Any other value leaves strSqlQuery
			// empty.
			if ((strRbnBtnValue == "0"))
			{
				strSqlQuery = "select companypurchases.DistributorId as DealerId,pdistributor.Distributor as Dealer,pdistributor.ERPCode,VoucherNumber,format(VoucherDate,'dd-MMM-yyyy') as VoucherDate,SupplierId,SupplierCode,companypurchases.ItemId,ItemCode,PurchaseQuantity,FreeQuantity,";
				strSqlQuery = (strSqlQuery + "pitem.bpc as ConversionFactor,format(companypurchases.InsertedDate,'dd-MMM-yyyy') as InsertedDate from companypurchases,pdistributor,pitem where companypurchases.DistributorId =pdistributor.DistributorId and companypurchases.itemid=pitem.itemid");
			}

			else
			{
				if ((strRbnBtnValue == "1"))
				{
					strSqlQuery = "select Pdistributor.DistributorId as DealerId,Pdistributor.Distributor as Dealer,unlinkedcompanypurchases.ERPCode,VoucherNumber,format(VoucherDate,'dd-MMM-yyyy')  as VoucherDate,SUPPLIERLINK.TargetId as SupplierId,SupplierCode,ItemId,ItemCode,PurchaseQuantity,";
					strSqlQuery = (strSqlQuery + (" FreeQuantity,BottlePerCase as ConversionFactor, format(unlinkedcompanypurchases.LastEditDate,'dd-MMM-yyyy') as LastEditDate from unlinkedcompanypurchases,Pdistributor,Pitem,SUPPLIERLINK" + " where Pdistributor.erpcode=unlinkedcompanypurchases.erpcode and Pitem.itemalias=unlinkedcompanypurchases.itemcode and SUPPLIERLINK.DistributorId=Pdistributor.DistributorId and SUPPLIERLINK.Code=unlinkedcompanypurchases.suppliercode"));
				}
			}

			// Filters are appended in the same order as their parameters because ODBC binds ?
			// markers by position; reordering one without the other binds wrong values.
			if ((!(string.IsNullOrEmpty(strDistributorId))))
			{
				strSqlQuery = (strSqlQuery + "  and pdistributor.DistributorId=?");
				lstParameters.Add(new OdbcParameter("DistributorId", strDistributorId));
				strCriteria = ("Distributor: " + (strDistributor + ","));
			}

			// The division filter applies only to type "0"; for type "1" a chosen division is
			// neither queried nor listed in the criteria.
			if (((!(string.IsNullOrEmpty(strDivisionId))) && (strRbnBtnValue == "0")))
			{
				strSqlQuery = (strSqlQuery + " and Pitem.Itemid in(select itemid from pitem where divisionid=?)");
				lstParameters.Add(new OdbcParameter("DivisionId", strDivisionId));
				strCriteria = (strCriteria + ("Division: " + (strDivision + ",")));
			}

			if ((!(string.IsNullOrEmpty(strFromDate))))
			{
				strSqlQuery = (strSqlQuery + "  and VoucherDate >=?");
				// Dates go to the driver as the raw text typed by the user, so the comparison
				// depends on how the database converts that string.
				lstParameters.Add(new OdbcParameter("FromDate", strFromDate));
				strCriteria = (strCriteria + ("From Date: " + (strFromDate + ",")));
			}

			if ((!(string.IsNullOrEmpty(strToDate))))
			{
				strSqlQuery = (strSqlQuery + "  and VoucherDate <=?");
				lstParameters.Add(new OdbcParameter("ToDate", strToDate));
				strCriteria = (strCriteria + ("To Date: " + (strToDate + ",")));
			}

			// Drops the trailing comma, e.g. "Distributor: North,Division: Paint," becomes
			// "Distributor: North,Division: Paint".
			if ((!(string.IsNullOrEmpty(strCriteria))))
			{
				strCriteria = strCriteria.Substring(0, (strCriteria.Length - 1));
			}

			// Kept for export, which runs on a later request and cannot see this field.
			Session["Criteria"] = (string)(strCriteria);
			// Closing first keeps Open from throwing when the connection is already open.
			if ((odbcconn.State == System.Data.ConnectionState.Open))
			{
				odbcconn.Close();
			}

			odbcconn.Open();
			OdbcDataAdapter adap = new OdbcDataAdapter(strSqlQuery, odbcconn);
			// A timeout of 0 makes the command wait without limit.
			adap.SelectCommand.CommandTimeout = 0;
			adap.SelectCommand.Parameters.AddRange(lstParameters.ToArray());
			adap.Fill(dsPurchase);
			dgPurchaseData.DataSource = dsPurchase;
			dgPurchaseData.DataBind();
			// The navigation controls are shown only when the first bound page has rows.
			if ((dgPurchaseData.Items.Count != 0))
			{
				navigatorSetting(true);
			}

			else
			{
				navigatorSetting(false);
			}

			// Cached so paging and export reuse the result without querying again.
			Session["dsPurchase"] = (DataSet)(dsPurchase);
		}

		catch (Exception ex)
		{
			// Errors are only logged; the grid keeps its previous state and the user sees no
			// message.
			if ((odbcconn.State == System.Data.ConnectionState.Open))
			{
				odbcconn.Close();
			}

			export.WriteToLog("DSRReport: btnSearch_Click()", (ex.InnerException ?? ex).Message);
		}

		finally
		{
			if ((odbcconn.State == System.Data.ConnectionState.Open))
			{
				odbcconn.Close();
			}
		}
	}

	private void navigatorSetting(bool bVal)
	{
		this.dgCenterNav.Visible = bVal;
		this.dgLeftNav.Visible = bVal;
		this.dgRightNav.Visible = bVal;
	}

	/// <summary>
	/// The three navigation handlers are identical: each moves the grid to the page index carried
	/// by the command and records paging state in session.
	/// </summary>
	protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		// The cast requires CommandArgument to already hold a boxed int.
		this.dgPurchaseData.CurrentPageIndex = (int)(e.CommandArgument);
		BindGrid();
		Session["DistMasterPgIndex"] = dgPurchaseData.CurrentPageIndex;
		Session["DistMasterPgCount"] = dgPurchaseData.PageCount;
		Session["OldDataSet"] = dgPurchaseData.Items.Count;
		PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		// "Pages" is page count times rows on the current page, e.g. 5 pages with 10 rows shown
		// gives 50, but a shorter last page gives less.
		Session["Pages"] = (PageCount * Oldds);
	}

	protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		this.dgPurchaseData.CurrentPageIndex = (int)(e.CommandArgument);
		BindGrid();
		Session["DistMasterPgIndex"] = dgPurchaseData.CurrentPageIndex;
		Session["DistMasterPgCount"] = dgPurchaseData.PageCount;
		Session["OldDataSet"] = dgPurchaseData.Items.Count;
		PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = (PageCount * Oldds);
	}

	protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{
		this.dgPurchaseData.CurrentPageIndex = (int)(e.CommandArgument);
		BindGrid();
		Session["DistMasterPgIndex"] = dgPurchaseData.CurrentPageIndex;
		Session["DistMasterPgCount"] = dgPurchaseData.PageCount;
		Session["OldDataSet"] = dgPurchaseData.Items.Count;
		PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = (PageCount * Oldds);
	}

	private void BindGrid()
	{
		// Rebinds from the session copy made by Search rather than requerying.
		dgPurchaseData.DataSource = ((DataSet)(Session["dsPurchase"]));
		dgPurchaseData.DataBind();
	}

	protected void btnReset_Click(object sender, System.EventArgs e)
	{
		// Clearing the cache stops paging and export from reusing old results; Session["Criteria"]
		// is left as it was.
		Session["dsPurchase"] = null;
		rbnType.SelectedIndex = 0;
		ddlDistributor.SelectedIndex = 0;
		ddlDivision.SelectedIndex = 0;
		txtFromDate.Text = string.Empty;
		txtToDate.Text = string.Empty;
		dgPurchaseData.DataSource = null;
		dgPurchaseData.DataBind();
		this.dgCenterNav.Visible = false;
		this.dgLeftNav.Visible = false;
		this.dgRightNav.Visible = false;
	}

	protected void btnExport_Click(object sender, System.EventArgs e)
	{
		// Format index 0, 1, 2 and 3 maps to html, xls, csv and txt; any other index leaves the
		// extension empty.
		if ((cmbFormat.SelectedIndex == 0))
		{
			strExtension = "html";
		}

		else
		{
			if ((cmbFormat.SelectedIndex == 1))
			{
				strExtension = "xls";
			}

			else
			{
				if ((cmbFormat.SelectedIndex == 2))
				{
					strExtension = "csv";
				}

				else
				{
					if ((cmbFormat.SelectedIndex == 3))
					{
						strExtension = "txt";
					}
				}
			}
		}

		// The name combines the session user name, the report type text and a timestamp using the
		// 12-hour "hh" with no AM/PM marker, so a morning and an evening export can share a stamp.
		strFileName = ((Session["UserName"]) + (("_" + (rbnType.SelectedItem.Text + "_DSRReport_")) + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ("." + strExtension))));
		strReportTitle = (rbnType.SelectedItem.Text + " DSR Report");
		// The file is mapped relative to this page's directory so the browser can later open it by
		// the same relative name.
		strFilePath = Server.MapPath(strFileName);
		dsPurchase = ((DataSet)(Session["dsPurchase"]));
		strCompanyName = ((string)(Session["CompName"]));
		strCriteria = ((string)(Session["Criteria"]));
		// An existing file of that name is removed so the new report does not append to it.
		if (File.Exists(strFilePath))
		{
			File.Delete(strFilePath);
		}

		// HTML, CSV and text are streamed straight into the response, and Response.End stops the
		// request after writing.
		if ((cmbFormat.SelectedIndex == 0))
		{
			Response.Clear();
			Response.AddHeader("content-disposition", ("attachment;filename=" + strFileName));
			Response.Charset = "";
			Response.ContentType = "application/html";
			strReport = export.Export_Master_Excel(strCompanyName, strReportTitle, strCriteria, "", "", dsPurchase, true, true);
			Response.Write(strReport);
			Response.End();
		}

		else
		{
			if ((cmbFormat.SelectedIndex == 1))
			{
				strReport = string.Empty;
				if (File.Exists(strFilePath))
				{
					File.Delete(strFilePath);
				}

				StringWriter stringWrite = new StringWriter();
				HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
				strReport = export.Export_Master_Excel(strCompanyName, strReportTitle, strCriteria, "", "", dsPurchase, true, true);
				// AppendText creates the file, which starts empty because it was just deleted.
				StreamWriter sw = File.AppendText(strFilePath);
				sw.WriteLine(strReport);
				sw.Close();
				// The "IsExcel" session value must be the text of a boolean such as "True",
				// otherwise Convert throws.
				Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
				if ((IsExcel == true))
				{
					genClass.SaveAsExcel(strFilePath);
				}

				// Opens the saved file in a new window by its relative name once the page reloads.
				string cstext1 = ("<script language=JavaScript>window.open(\'" + (strFileName + "\',\'SupplierMaster\',\'width=1010,height=710,top=0,left=0,toolbar" +
						"=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes\');</script>"));
				// The key check keeps the script from being registered twice on the same page.
				if ((Page.ClientScript.IsStartupScriptRegistered("clientScript") == false))
				{
					Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", cstext1);
				}
			}

			else
			{
				if ((cmbFormat.SelectedIndex == 2))
				{
					strReport = string.Empty;
					Response.Clear();
					Response.AddHeader("content-disposition", ("attachment;filename=" + strFileName));
					Response.Charset = "";
					Response.ContentType = "application/vnd.csv";
					// CSV export uses only the first table of the cached DataSet.
					DataTable dt = dsPurchase.Tables[0];
					strReport = export.Export_to_CSV(strCompanyName, strReportTitle, strCriteria, "", "", dt, true, true);
					Response.Write(strReport);
					Response.End();
				}

				else
				{
					if ((cmbFormat.SelectedIndex == 3))
					{
						strReport = string.Empty;
						Response.Clear();
						Response.AddHeader("content-disposition", ("attachment;filename=" + strFileName));
						Response.Charset = "";
						Response.ContentType = "application/vnd.text";
						strReport = export.Export_To_Text(strCompanyName, strReportTitle, strCriteria, "", "", dsPurchase, true, true);
						Response.Write(strReport);
						Response.End();
					}
				}
			}
		}
	}

	protected void rblDSRReport_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Changing the report type clears cached results, because the two queries return different
		// columns.
		Session["dsPurchase"] = null;
		dgPurchaseData.DataSource = null;
		dgPurchaseData.DataBind();
		this.dgCenterNav.Visible = false;
		this.dgLeftNav.Visible = false;
		this.dgRightNav.Visible = false;
	}

	/// <summary>
	/// Scratch values used only by the navigation handlers to compute Session["Pages"].
	/// </summary>
	int Oldds;

	int PageCount;
}
