/*
 * Shows and edits monthly customer targets in a paged grid, filtered by salesman, division,
 * licence type, customer class, area, brand and financial year. Every request first reads the
 * target type from the SETTINGS row TARGETTYPE into TypeId, because the handlers depend on it. The
 * first load sets labels, fills the filter lists, builds the financial-year list from the years of
 * the sales vouchers, and reads the page size from Session["Name"]. Choosing a division loads its
 * brands and stores Session["divId"]; FillDataGrid does nothing until that key is set. Get Target
 * then resets the grid to page 0 and calls FillDataGrid. FillDataGrid loads rows through
 * Target.LoadFromDBCustTarget and relabels the twelve month columns, starting at the financial
 * year's first month. An Edit command on a row opens a popup for that customer and brand.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

public class CustomerTarget_Wal : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
	private Target test = new Target();
	private string connectionString;
	private string divId;
	
	private string custId;
	private string year;
	private string BrandId;
    private string TypeId;
    private string strSelDivision = "";
	
	private string salesmanId;
	private string divisionId;
	protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label Label1;
    int Month;
    int Oldds, PageCount;
	DataSet ds;
    int firstyear, nextyear, lastyear, year1;
    OdbcConnection conn;
    string strCustomer;
	protected System.Web.UI.WebControls.Button btGetTarget;
	protected System.Web.UI.WebControls.Button btReset;
	protected System.Web.UI.WebControls.Label lblSalesman;
	protected System.Web.UI.WebControls.DropDownList ddlSalesMan;
	protected System.Web.UI.WebControls.Label lblFinancialYear;
	protected System.Web.UI.WebControls.DropDownList cmbYear;
	protected System.Web.UI.WebControls.Label lblCompany;
	protected System.Web.UI.WebControls.DropDownList ddlDivision;
	protected System.Web.UI.WebControls.Label lblLicenceType;
	protected System.Web.UI.WebControls.DropDownList ddlLicType;
	protected System.Web.UI.WebControls.Label lblBrands;
	protected System.Web.UI.WebControls.DropDownList ddlBrand;
	protected System.Web.UI.WebControls.Label lblCustomerClass;
	protected System.Web.UI.WebControls.DropDownList ddlCustClass;
	protected System.Web.UI.WebControls.Label lblArea;
	protected System.Web.UI.WebControls.TextBox txtAreaName;
	protected System.Web.UI.WebControls.Button btnGetTree;
	protected System.Web.UI.WebControls.TextBox txtAreaID;
	protected System.Web.UI.WebControls.Button btnSelectedRecord;
	protected System.Web.UI.WebControls.Label lblBrand;
	protected System.Web.UI.HtmlControls.HtmlTable tblBrandTitle;
	protected System.Web.UI.WebControls.DataGrid dgCustomerTarget;
	protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
	protected Smile.net.DataGridNavigator DataGridNavigator2;
	protected Smile.net.DataGridNavigator DataGridNavigator1;
	protected Smile.net.DataGridNavigator DataGridNavigator3;
	private void Page_Load(object sender, System.EventArgs e)
	{
		// This runs on postbacks too, so TypeId is set before any event handler reads it.
		connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'",conn);
        conn.Open();
        TypeId = cmd.ExecuteScalar().ToString();
        conn.Close();
		if (!IsPostBack)
		{
			lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),0);
			lblArea.Text = cmGen.getLabelName("AREA");
			lblBrands.Text = cmGen.getLabelName("BRANCH");
			lblCompany.Text = cmGen.getLabelName("DIVISION");
			lblCustomerClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
			lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");
			lblSalesman.Text = cmGen.getLabelName("SALESMAN");
			
			strCustomer = cmGen.getLabelName("PARTY");

			// Drops the last two characters of the label text and appends " Name". For example, a
			// 10-character label keeps its first 8 characters. A label shorter than two characters
			// makes Substring throw.
			dgCustomerTarget.Columns[1].HeaderText = strCustomer.Substring(0,strCustomer.Length - 2) + " Name";
			dgCustomerTarget.Columns[2].HeaderText = lblBrands.Text.Substring(0,lblBrands.Text.Length - 2) + " Name";

			// The navigators stay hidden until a grid has been loaded.
			navigatorsetting(false);


			// The first month of the financial year, 1 to 12, is kept in Session["FYear"].
			// FillDataGrid uses it to order the month headers.
			int iFirstMonth = test.GetFirstMonth(connectionString);
			Session["FYear"] = iFirstMonth.ToString();
            // FillDropDown receives a table name with its WHERE and ORDER BY clauses. The
            // placeholder inserted below has an empty value, so an unselected filter passes '' to
            // the procedure.
            ddlCustClass.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"SubGroupMaster where groupID='CUSTOMERCLASS' ORDER BY NAME");
            ddlCustClass.DataTextField = "Name";
			ddlCustClass.DataValueField = "id";
			ddlCustClass.DataBind();
			ListItem li = new ListItem("Select Customer Class","");
			ddlCustClass.Items.Insert(0,li);

            ddlLicType.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"SubGroupMaster where groupID='LICENCETYPE'");
            ddlLicType.DataTextField = "Name";
			ddlLicType.DataValueField = "id";
			ddlLicType.DataBind();
			li = new ListItem("Select Lic Type","");
			ddlLicType.Items.Insert(0,li);

            ddlDivision.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"SubGroupMaster where groupID='DIVISION'");
            ddlDivision.DataTextField = "Name";
			ddlDivision.DataValueField = "id";
			ddlDivision.DataBind();
			li = new ListItem("Select Division","");
			ddlDivision.Items.Insert(0,li);

            // Salesmen are the users whose type is '2'.
            ddlSalesMan.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select id,name from usermaster where type='2' ORDER BY name");
			ddlSalesMan.DataTextField = "Name";
			ddlSalesMan.DataValueField = "id";
			ddlSalesMan.DataBind();
			li = new ListItem("Select Salesman","");
			ddlSalesMan.Items.Insert(0,li);



            Month = Convert.ToInt32(System.DateTime.Now.Month.ToString(), 10);
			
			string r1="";
			string r2="";
			
			OdbcCommand cmdFirstYear = new OdbcCommand("select min(year(voucherdate)) as year from sales"
				,conn);
			conn.Open();
			object minYear = cmdFirstYear.ExecuteScalar();
			// If there are no sales rows, MIN returns DBNull and the current year is used instead.
			firstyear = (minYear == null || minYear == DBNull.Value) ? DateTime.Now.Year : Convert.ToInt32(minYear.ToString());
			conn.Close();
			// The first entry covers the earliest year, for example "2019-2020".
			r1 = Convert.ToString(firstyear) + "-" + Convert.ToString(firstyear + 1);
			cmbYear.Items.Add(new ListItem(r1,r1));
		
			OdbcCommand maxyear = new OdbcCommand("select max(year(voucherdate)) as year from sales"
				,conn);
			conn.Open();
			object maxYear = maxyear.ExecuteScalar();
			// With no sales, lastyear equals firstyear, so the loop below adds nothing more.
			lastyear = (maxYear == null || maxYear == DBNull.Value) ? firstyear : Convert.ToInt32(maxYear.ToString());
			conn.Close();
			nextyear = firstyear + 1;

			// Adds one "Y-Y+1" entry per year up to lastyear. For example, with firstyear 2019 and
			// lastyear 2021 the list becomes 2019-2020, 2020-2021 and 2021-2022.
			while (nextyear < lastyear+1)
			{
				firstyear = nextyear;
				nextyear = nextyear + 1;
			
				r2 = Convert.ToString(firstyear) + "-" + Convert.ToString(nextyear);
				cmbYear.Items.Add(new ListItem(r2,r2));
			}

			// Preselects the newest financial year.
			cmbYear.SelectedIndex = cmbYear.Items.Count - 1;
			year =   cmbYear.SelectedValue;
			Session["Year"] = year;
			Session["RowCount"] = Session["Name"];
			// Session["Name"] holds the page size. Convert.ToInt32 turns a missing value into 0,
			// and any value of 0 or less turns paging off so all rows show.
			int i = Convert.ToInt32(Session["Name"]);
			
			if(i > 0)
			{
				dgCustomerTarget.AllowPaging = true;
				dgCustomerTarget.PageSize = i;
			}
			else
			{
				dgCustomerTarget.AllowPaging = false;
			}
				

		}
	}

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
	
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
		this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click_1);
		this.btReset.Click += new System.EventHandler(this.btReset_Click);
		this.cmbYear.SelectedIndexChanged += new System.EventHandler(this.cmbYear_SelectedIndexChanged);
		this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
		this.dgCustomerTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgCustomerTarget_ItemCommand_1);
		this.dgCustomerTarget.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgCustomerTarget_PageIndexChanged);
		this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
		this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
		this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	private void DropDownList1_SelectedIndexChanged(object sender, System.EventArgs e)
	{
	
	}
	
	
	/// <summary>
	/// Shows or hides all three navigators together.
	/// </summary>
	public void navigatorsetting(Boolean Value)
	{
       
		DataGridNavigator1.Visible = Value;
		DataGridNavigator2.Visible  = Value;
        DataGridNavigator3.Visible = Value;
	}

	/// <summary>
	/// Doubles each single quote so the value stays inside its quoted SQL literal, so O'Neil
	/// becomes O''Neil. Null becomes an empty string.
	/// </summary>
	private static string SqlQuote(string value)
	{
		return value == null ? "" : value.Replace("'", "''");
	}


	private void FillDataGrid()
	{
		// Session["divId"] is set only when the division list changes. Until then the grid is left
		// as it is.
		divId = (string)Session["divId"];
		if(divId != null)
		{
			year = (string)Session["year"];
			string strFYear = (string)Session["FYear"];
			// Index 0 is blank so that month numbers 1 to 12 index the array directly.
			string[] arrMonth = {"","Jan","Feb","Mar","Apr","May","Jun","Jul","Aug",
									"Sep","Oct","Nov","Dec"};
			
           	String strselectCommand = "";
			
			connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The procedure call is built only when TypeId is "0". For any other TypeId the
            // command string stays empty. The year argument is the selected item's text, for
            // example "2020-2021".
            if (TypeId == "0")
            {
                strselectCommand = "exec prCustomerTarget '" + SqlQuote(ddlSalesMan.SelectedValue) + "','" + SqlQuote(ddlDivision.SelectedValue) + "','" + SqlQuote(ddlLicType.SelectedValue) + "','" +
                SqlQuote(ddlCustClass.SelectedValue) + "','" + SqlQuote(txtAreaID.Text) + "','" + SqlQuote(ddlBrand.SelectedValue) + "','" + cmbYear.SelectedItem + "'";
            }
            
            dgCustomerTarget.DataSource = test.LoadFromDBCustTarget(strselectCommand, connectionString, strFYear);

			// Relabels grid columns 3 to 14 with month names, wrapping after December. For
			// example, an FYear of 4 gives Apr through Dec, then Jan, Feb and Mar.
			int iMonth =Convert.ToInt32(strFYear,10);
			for (int i=1;i<=12;i++)
			{
				if (iMonth > 12)
					iMonth = 1;
				dgCustomerTarget.Columns[i + 2].HeaderText = arrMonth[iMonth];
				iMonth = iMonth + 1;
			}
			dgCustomerTarget.DataBind();
            // When a single brand is chosen, its name goes in the title above the grid and the
            // brand column is hidden.
            if (ddlBrand.SelectedIndex > 0)
            {
                dgCustomerTarget.Columns[2].Visible = false;
                lblBrand.Text = ddlBrand.SelectedItem.Text;
                tblBrandTitle.Visible = true;
            }
            else
            {
                dgCustomerTarget.Columns[2].Visible = true;
                lblBrand.Text = "";
                tblBrandTitle.Visible = false;
            }
		}
	}

	private void dgCustomerTarget_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
	{
		// The DataGrid keeps no data between requests, so changing the page index must be followed
		// by a fresh load and bind.
		dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
		FillDataGrid();
	}

	private void cmbYear_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// The chosen year is stored in Session["Year"], and the Edit popup URL reads it from
		// there.
		year =   cmbYear.SelectedValue;
		Session["Year"] = year;
	}

	/// <summary>
	/// This is the Get Target handler wired in InitializeComponent. Index 0 of the division list is
	/// the placeholder, so a division is required.
	/// </summary>
	private void btGetTarget_Click_1(object sender, System.EventArgs e)
	{
        if (ddlDivision.SelectedIndex != 0)
		{
			divisionId = ddlDivision.SelectedValue.ToString();
			Session["divisionId"] = divisionId;

			salesmanId = ddlSalesMan.SelectedValue.ToString();
			Session["salesmanId"] = salesmanId;

			// Starts from page 0 so that a new filter set never lands on a page beyond its own
			// page count.
			dgCustomerTarget.CurrentPageIndex=0;
			FillDataGrid();
			navigatorsetting(true);
			btnSelectedRecord.Visible = true;
			Label1.Text = "";
		}
		else
		{
			Label1.Text = "Select Division";
		}
	}

	private void dgCustomerTarget_ItemCommand_1(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{

		// CommandArgument holds the customer id and cell 0 holds the customer's name. The row's
		// Linkbutton1 supplies the brand name as its text and the brand id as its argument.
		if(e.CommandName == "Edit")
		{
			custId = (string)e.CommandArgument;
			string strVenCode = e.Item.Cells[0].Text;
			LinkButton lb = (LinkButton)e.Item.FindControl("Linkbutton1");
			string strbrand = lb.Text;
			BrandId = lb.CommandArgument;
			if(custId != null)
			{
				// In the query string, BrandItem carries TypeId and TypeId carries the brand id.
				// Every value is URL-encoded.
				string strURL = "InsertTargetBRINELIN.aspx?BrandItem=" + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + 
					"&VendorId=" + HttpUtility.UrlEncode(custId) + "&BrandName=" + HttpUtility.UrlEncode(strbrand) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"])  +
					"&DB=CustomerTarget&Field=CustomerId&CustName=" + HttpUtility.UrlEncode(strVenCode);
				// The URL is JavaScript-string-encoded before it is placed in the script. Because
				// the window is named 'insert', later edits reuse the same popup.
				string newWin = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=400,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strURL) + "';mywin.focus();</script>";
				Response.Write(newWin);
			}
		}
	}

	private void btReset_Click(object sender, System.EventArgs e)
	{
		// Each list goes back to index 0. For cmbYear that is the earliest financial year, not a
		// placeholder.
		cmbYear.SelectedIndex = 0;
		ddlBrand.SelectedIndex = 0;
		ddlCustClass.SelectedIndex = 0;
		ddlDivision.SelectedIndex = 0;
		ddlLicType.SelectedIndex = 0;
		ddlSalesMan.SelectedIndex = 0;

		txtAreaID.Text = "";
		txtAreaName.Text = "";
		lblBrand.Text = "";

		// Binding null empties the grid. Session["divId"] is left unchanged.
		dgCustomerTarget.DataSource = null;
		dgCustomerTarget.DataBind();
		navigatorsetting(false);
		btnSelectedRecord.Visible = false;
	}
	
	private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{	

		// The navigator passes the target page index as an int in CommandArgument.
		dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
		FillDataGrid();
		Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
		Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
		Session["OldDataSet"] = dgCustomerTarget.Items.Count;

		PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		// Session["Pages"] is page count times the rows on the page just shown. For example, 4
		// pages with 10 rows each give 40, but a last page of 3 rows gives 12.
		Session["Pages"] = PageCount * Oldds;
	}
	
	/// <summary>
	/// Follows the same steps as DataGridNavigator1_Command.
	/// </summary>
	private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{

		dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
		FillDataGrid();
		Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
		Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
		Session["OldDataSet"] = dgCustomerTarget.Items.Count;

		PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
	}
	
	/// <summary>
	/// Follows the same steps as DataGridNavigator1_Command.
	/// </summary>
	private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
	{

		dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
		FillDataGrid();
		Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
		Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
		Session["OldDataSet"] = dgCustomerTarget.Items.Count;

		PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
	}

	/// <summary>
	/// Builds the same procedure call as FillDataGrid and rebinds. It does not relabel the month
	/// headers or change the brand column.
	/// </summary>
	private void btnSelectedRecord_Click(object sender, System.EventArgs e)
	{
		String strselectCommand = "";
		divId = (string)Session["divId"];
		
		if(divId != null)
		{
			year = (string)Session["year"];
			string strFYear = (string)Session["FYear"];
		
			connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (TypeId == "0")
            {
                strselectCommand = "exec prCustomerTarget '" + SqlQuote(ddlSalesMan.SelectedValue) + "','" + SqlQuote(ddlDivision.SelectedValue) + "','" + SqlQuote(ddlLicType.SelectedValue) + "','" +
                SqlQuote(ddlCustClass.SelectedValue) + "','" + SqlQuote(txtAreaID.Text) + "','" + SqlQuote(ddlBrand.SelectedValue) + "','" + cmbYear.SelectedItem + "'";
            }
            
            DataView dvempView = test.LoadFromDBCustTarget(strselectCommand,connectionString,strFYear);
			dgCustomerTarget.DataSource = dvempView;
			dgCustomerTarget.DataBind();
        }
	}

    /// <summary>
    /// Follows the same steps as btGetTarget_Click_1.
    /// </summary>
    protected void btGetTarget_Click(object sender, EventArgs e)
    {
        if (ddlDivision.SelectedIndex != 0)
        {
            divisionId = ddlDivision.SelectedValue.ToString();
            Session["divisionId"] = divisionId;

            salesmanId = ddlSalesMan.SelectedValue.ToString();
            Session["salesmanId"] = salesmanId;

            dgCustomerTarget.CurrentPageIndex = 0;
            FillDataGrid();
            navigatorsetting(true);
            btnSelectedRecord.Visible = true;
            Label1.Text = "";
        }
        else
        {
            Label1.Text = "Select Division";
        }
    }
    /// <summary>
    /// Follows the same steps as btGetTarget_Click_1.
    /// </summary>
    protected void btGetTarget_Click1(object sender, EventArgs e)
    {
        if (ddlDivision.SelectedIndex != 0)
        {
            divisionId = ddlDivision.SelectedValue.ToString();
            Session["divisionId"] = divisionId;

            salesmanId = ddlSalesMan.SelectedValue.ToString();
            Session["salesmanId"] = salesmanId;

            dgCustomerTarget.CurrentPageIndex = 0;
            FillDataGrid();
            navigatorsetting(true);
            btnSelectedRecord.Visible = true;
            Label1.Text = "";
        }
        else
        {
            Label1.Text = "Select Division";
        }
    }
    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
    
    }
    /// <summary>
    /// The brand list holds the BRAND subgroups of the items linked to the selected division
    /// through branchdivisionitem.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {   string strSalesmanitem = "SubGroupMaster where id in (select subgroupid from itemdetails where groupid='BRAND'  and itemid in (select itemid from branchdivisionitem where divisionid='" + SqlQuote(ddlDivision.SelectedValue) + "'))";
        
        ddlBrand.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strSalesmanitem);
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "id";
        ddlBrand.DataBind();
        ListItem li = new ListItem("Select Brand", "");
        ddlBrand.Items.Insert(0, li);

        // Setting this key is what allows FillDataGrid and btnSelectedRecord_Click to run their
        // queries.
        Session["divId"] = ddlDivision.SelectedValue;
       
    }
}
