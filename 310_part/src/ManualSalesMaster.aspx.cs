/*
 * Lists rows from vw_ManualSales whose voucher date falls between two typed dates, in a paged
 * DataGrid whose default range is the current month. btnGo and btnSelectedRecord run the query
 * through ManualSalesClass.Search and keep the DataSet in Session["ds"]. The three navigator
 * controls rebind from that session copy rather than querying again, and each one records the page
 * index, the page count and a row estimate in session. btnSelectedRecord reads those values to
 * reopen the grid near the page last viewed. The Excel and text buttons write script that opens
 * ExportForm.aspx in a small popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web.Security;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Profile;

/// <summary>
///		Manual Sales Master
/// </summary>
public partial class ManualSalesMaster : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Label Label1;
	protected System.Web.UI.WebControls.Label Label2;
	protected System.Web.UI.WebControls.Button btnGo;
	protected System.Web.UI.WebControls.Button btnReset;
	protected System.Web.UI.WebControls.Label label4;
	protected System.Web.UI.WebControls.TextBox txtFromDate;
	protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
	protected System.Web.UI.WebControls.Label Label3;
	protected System.Web.UI.WebControls.TextBox txtToDate;
	protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
	protected System.Web.UI.WebControls.Button btnSelectedRecord;
	protected System.Web.UI.WebControls.Button Export;
	protected System.Web.UI.WebControls.Button Text;
	protected System.Web.UI.WebControls.DataGrid dgSales;
	protected Smile.net.DataGridNavigator dgLeftNav;
	protected Smile.net.DataGridNavigator dgCenterNav;
	protected Smile.net.DataGridNavigator dgRightNav;
	protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

	/// <summary>
	/// Search takes the AppSettings connection string and a SQL text and returns the DataSet that
	/// the grid binds.
	/// </summary>
	private ManualSalesClass manualSales = new ManualSalesClass();
	/// <summary>
	/// Used here only to turn the current month into the text placed in the default dates.
	/// </summary>
	private Report monthNames = new Report();
	
	/// <summary>
	/// Oldds and PageCount are scratch values for the navigator handlers; each request gets a new
	/// page object, so they carry nothing between postbacks.
	/// </summary>
	int Oldds;
	int PageCount;

	/// <summary>
	/// These are set only on the first load, while the default date range is built.
	/// </summary>
	int currentDay;
	int currentMonth;
	int currentYear;
	
	int Remain;
	int daysInMonth;

    private void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
			currentDay = System.DateTime.Today.Day;
			currentMonth = System.DateTime.Today.Month;
			currentYear = System.DateTime.Today.Year;
			// Only divisibility by 4 decides February's length: 2024 gives Remain 0 and 29 days.
			Remain=currentYear % 4;
			// The month goes in as a zero-based index, so April (4) is passed as 3.
			string currMonth = monthNames.getMonthInWords(currentMonth - 1);
			if(Remain==0 && currentMonth==2)
			{
				daysInMonth=29;
			}
			
			if(Remain!=0 && currentMonth==2)
			{
				daysInMonth=28;
			}
	
			if(currentMonth == 1 || currentMonth == 3 || currentMonth == 5 || currentMonth == 7 || currentMonth == 8 || currentMonth == 10 || currentMonth == 12)
			{
				daysInMonth=31;
			}

			if(currentMonth == 4 || currentMonth == 6 || currentMonth == 9 || currentMonth == 11)
			{
				daysInMonth=30;
			}

			// Example: in April 2024 the fields become 1-, then the month text, then 2024, and
			// 30-, the month text, then 2024.
			txtFromDate.Text = "1-" + currMonth + "-" + currentYear;
			txtToDate.Text = daysInMonth + "-" + currMonth + "-" + currentYear;
        }
    }

    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so every handler, Page_Load included, is
        // attached before its event is raised.
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgSales.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgSales_ItemDataBound);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

	
    //To search particular record based on from date and to date.
    private void btnGo_Click(object sender, System.EventArgs e)
    {
		// The typed dates are kept in session under FromDate and ToDate; nothing in this class
		// reads them back.
		Session["FromDate"]=txtFromDate.Text;

		Session["ToDate"]=txtToDate.Text;
		
		string sqlstr="";
        
		// Single quotes in the dates are doubled so the text stays inside the SQL literals, and
		// CONVERT style 106 turns VoucherDate into day, short month and year text.
		sqlstr = "SELECT Id, DistributorName, VoucherNumber, convert(varchar, VoucherDate,106) As " +
            "VoucherDate ,CustomerName,ItemName,SaleQuantity FROM vw_ManualSales Where VoucherDate between '" + 
            txtFromDate.Text.Trim().Replace("'", "''") + "' And '" + txtToDate.Text.Trim().Replace("'", "''") + "' order by Id";

		// A new search always starts on the first page, so a page index left from a larger earlier
		// result cannot point past the new one.
		dgSales.CurrentPageIndex = 0; 
		dgSales.DataSource = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"],sqlstr);
		dgSales.DataBind();
			
		if(dgSales.Items.Count != 0)
			navigatorSetting(true);
		else
			navigatorSetting(false);

		// The query runs again to fill Session["ds"], the copy that BindGrid pages through.
		Session["ds"] = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlstr);
		
		this.Export.Visible = true;
		this.Text.Visible = true;
		btnSelectedRecord.Visible  = true;	
    }


   
	//To view the report in Excel format
	private void Export_Click(object sender, System.EventArgs e)
	{
		string FileName="ManualSalesMaster.xls";
		string ReportHead="Manual Sales Master";
		string ContentType="ms-excel";
						
		string url="ExportForm.aspx?filename=" + FileName + "&ReportHead=" + ReportHead + "&ConType=" + ContentType + "";
		// The written script opens a 200x100 window named san and points it at ExportForm.aspx;
		// later clicks use the same name, so they reuse that window.
		string jsStr="<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + url + "\";mywin.focus();</script>"; 
		Response.Write(jsStr); 
	}

	//To view the Report in Text format
	private void Text_Click(object sender, System.EventArgs e)
	{
		// This follows Export_Click, with a different file name and a ConType of text.
		string FileName="ManualSalesMaster.txt";
		string ReportHead="Manual Sales Master";
		string ContentType="text";
						
		string url="ExportForm.aspx?filename=" + FileName + "&ReportHead=" + ReportHead + "&ConType=" + ContentType + "";
		string jsStr="<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + url + "\";mywin.focus();</script>"; 
		Response.Write(jsStr); 
	}

   //To view the particular record based on the from date and to date
   private void btnSelectedRecord_Click(object sender, System.EventArgs e)
   {
         int Total ;
  		 string sqlstr = "";
	    
  		 // Unlike btnGo, this query returns VoucherDate unconverted.
  		 sqlstr = "SELECT Id, DistributorName, VoucherNumber, VoucherDate,CustomerName,ItemName,SaleQuantity FROM vw_ManualSales " +
               "Where VoucherDate between '" + txtFromDate.Text.Trim().Replace("'", "''") + "' And '" + txtToDate.Text.Trim().Replace("'", "''") + "' order by Id";

         DataSet ds = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlstr);
		 dgSales.DataSource = ds; 
			
			Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
			int Data=Convert.ToInt32(Session["SessiondsSELECT"]);

			// Convert.ToInt32 turns a session key that was never set into 0, so before any
			// navigation these values are all 0.
			int SalesMasterPgIndex = Convert.ToInt32(Session["SalesMasterPgIndex"]);
			int RecordCount = Convert.ToInt32(Session["RowCount"]);
			int SalesMasterPageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
			// Page_Count is the index of the last page at the moment of the last navigation.
			int Page_Count = SalesMasterPageCount -1;

			if(RecordCount != 0)
			{
				// Total is the row count modulo RecordCount; for example, 25 rows with a
				// RecordCount of 10 give 5.
				Total = Data % RecordCount;
			}
			else
			{
				Total = 0;
			}

			int Pages = Convert.ToInt32(Session["Pages"]);
			// LastPage rounds up: 25 rows at a PageSize of 10 give (25+9)/10-1 = 2, and 0 rows
			// give -1, which is clamped to 0.
			int LastPage = Math.Max((Data + dgSales.PageSize - 1) / dgSales.PageSize - 1, 0);
			
			
			if(Data < RecordCount)
			{
				dgSales.CurrentPageIndex = 0;
				dgSales.DataBind();
			}

			
			else if(SalesMasterPgIndex < Page_Count)
			{
				// If the saved page came before the old last page, keep it, clamped to LastPage.
				dgSales.CurrentPageIndex = Math.Min(SalesMasterPgIndex, LastPage);
				dgSales.DataBind();
				Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
			}
			else
			{
				if (Total == 0)
				{
					// A Value below 0 means the saved index is 0, so the grid reopens at that
					// index unchanged.
					int Value = SalesMasterPgIndex - 1;
					if(Value < 0)
					{
						dgSales.CurrentPageIndex = Convert.ToInt32(Session["SalesMasterPgIndex"]);
						dgSales.DataBind();
					}
					else
					{
						// Pages holds the old page count times the rows seen on the page last
						// viewed, for example 3 x 10 = 30. When Data equals it the page stays;
						// otherwise the grid moves one page back. Both cases are clamped to
						// LastPage.
						if(Data == Pages)
						{
							dgSales.CurrentPageIndex = Math.Min(SalesMasterPgIndex, LastPage);
							dgSales.DataBind();
							Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
						}
						else
						{
							dgSales.CurrentPageIndex = Math.Min(SalesMasterPgIndex-1, LastPage);
							dgSales.DataBind();
							Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
						}
					}
				}
				else
				{
					// With a nonzero remainder the saved page is kept, clamped to LastPage, and
					// the session index is not updated.
					dgSales.CurrentPageIndex = Math.Min(SalesMasterPgIndex, LastPage);
					dgSales.DataBind();
				}
			}

		if(dgSales.Items.Count != 0)
			navigatorSetting(true);
		else
			navigatorSetting(false);

		// The session copy is refreshed with this unconverted result, so later paging shows these
		// rows.
		Session["ds"] = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"],sqlstr);
		
		this.Export.Visible = true;
		this.Text.Visible = true;
		btnSelectedRecord.Visible  = true;	
   }


     //To view the record after the deletion, updation and inserted the record
     private void BindGrid()
     {
         // This rebinds from the last search's DataSet without a query; if no search has run, the
         // source is null and the grid shows no rows.
         dgSales.DataSource = (DataSet)Session["ds"];
         dgSales.DataBind();
     }

     //To enable and disable the buttons
	 private void navigatorSetting(bool bVal)
	 {
		dgCenterNav.Visible = bVal;
		dgLeftNav.Visible = bVal;
		dgRightNav.Visible = bVal;
	 }

	//To clear the page
	private void btnReset_Click(object sender, System.EventArgs e)
	{
		txtFromDate.Text= "";
	    txtToDate.Text = "";
			// Binding a null source empties the grid, but Session["ds"] keeps the last search's
			// rows.
			dgSales.DataSource = null;
			dgSales.DataBind();

		this.Export.Visible = false;
		this.Text.Visible = false;
		btnSelectedRecord.Visible  = false;	
	}

        //Dynamically navigating the pages
        private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // CommandArgument has to hold a boxed int, or this cast throws.
            dgSales.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
            // PageCount is read after BindGrid, so it matches the DataSet in session.
            Session["SalesMasterPgCount"] = dgSales.PageCount;

            Session["OldDataSet"] = dgSales.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Example: 3 pages with 10 rows on the current page store 30, but on a last page of 5
            // rows they store 15.
            Session["Pages"] = PageCount * Oldds;
        }

		private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// The steps match dgCenterNav_Command, so all three navigators leave the same session
			// state.
			dgSales.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
            Session["SalesMasterPgCount"] = dgSales.PageCount;

            Session["OldDataSet"] = dgSales.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
		}
		private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgSales.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
            Session["SalesMasterPgCount"] = dgSales.PageCount;

            Session["OldDataSet"] = dgSales.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Wired to ItemDataBound in InitializeComponent; the body leaves every bound row
		/// unchanged.
		/// </summary>
		private void dgSales_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
		
		}
}
