/*
 * Shows manual purchase records for a date range in a paged grid. On first load the date boxes are
 * set to the whole previous month. Go queries vw_ManualPurchase, binds page 0 and caches the
 * DataSet in session under "ds". The navigator handlers rebind from that cache and store the page
 * index, page count and item count in session; btnSelectedRecord re-queries and uses those values
 * to pick the page to show.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;				//This is for DataGrid Navigator..

	
public partial class ManualPurchaseGrid : System.Web.UI.Page
	{
		ManualPurchaseClass manualPurchase = new ManualPurchaseClass();
		Report monthNames = new Report();
		/// <summary>
		/// A new page instance handles each request, so these fields only hold values within one
		/// request.
		/// </summary>
		private int daysInMonth, currentDay, currentMonth, currentYear;
		GenClass cmGen = new GenClass();


		#region !!! PAGE LOAD !!!

		private void Page_Load(object sender, System.EventArgs e)
			{
				if(!Page.IsPostBack)
				{
					lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),0);	
		

					currentDay = DateTime.Today.Day;
					// This makes currentMonth - 1 the previous month even across a year boundary:
					// on 15 Jan 2025 AddMonths(-1) gives Dec 2024, so currentMonth is 13,
					// currentMonth - 1 is 12 and currentYear is 2024.
					currentMonth = DateTime.Today.AddMonths(-1).Month + 1;
					currentYear = DateTime.Today.AddMonths(-1).Year;
					// Remain is the year modulo 4; zero selects 29 days for February below, so
					// February 2024 gives 29 and February 2023 gives 28.
					Remain = currentYear % 4;
					String month = monthNames.getMonthInWords(currentMonth - 1);

			
					if(Remain == 0 && (currentMonth - 1 == 2))
						daysInMonth = 29;
					if(Remain != 0 && (currentMonth - 1 == 2))
						daysInMonth = 28;
					if(currentMonth - 1 == 1 || currentMonth - 1 == 3 || currentMonth - 1 == 5 || currentMonth - 1 == 7 || currentMonth - 1 == 8 || currentMonth - 1 == 10 || currentMonth - 1 == 12)
						daysInMonth = 31;
					if(currentMonth - 1 == 4 || currentMonth - 1 == 6 || currentMonth - 1 == 9 || currentMonth - 1 == 11)
						daysInMonth = 30;

					// The range runs from day 1 to daysInMonth of the previous month, as
					// day-month-year text that the queries embed directly.
					txtFromDate.Text =  "1-" + month + "-" + currentYear;
					txtToDate.Text =  daysInMonth + "-" + month + "-" + currentYear ;
				}
			}
	
		#endregion
			
		#region GoButton
		private void btnGo_Click(object sender, System.EventArgs e)
		{

			Session["FromDate"] = txtFromDate.Text;
			Session["ToDate"] = txtToDate.Text;
			string strSqlQry = "";
			// Single quotes in the dates are doubled so they stay inside the SQL literals; style
			// 106 turns VoucherDate into display text.
			strSqlQry = "SELECT Id, DistributorName, VoucherNumber,  convert(varchar, VoucherDate,106) As VoucherDate ,ItemName, SupplierName, PurchaseQuantity FROM vw_ManualPurchase Where VoucherDate between '" +txtFromDate.Text.Trim().Replace("'", "''")+ "' And '" +txtToDate.Text.Trim().Replace("'", "''")+ "' order by Id";		
			// Starting at page 0 keeps the index inside a new result that may have fewer pages.
			dgManualPurchase.CurrentPageIndex = 0;
			dgManualPurchase.DataSource = manualPurchase.Search(ConfigurationSettings.AppSettings["ConnectionString"],strSqlQry);
			dgManualPurchase.DataBind();
			btnSelectedRecord.Visible = true;
			// The cached set that BindGrid reads comes from a second Search call, not the set just
			// bound.
			Session["ds"] = manualPurchase.Search(ConfigurationSettings.AppSettings["ConnectionString"],strSqlQry);

		}
		#endregion

		#region Bind Grid

		/// <summary>
		/// Rebinds from the session cache without querying the database again.
		/// </summary>
		private void BindGrid() 
		{	
			
			dgManualPurchase.DataSource = (DataSet)Session["ds"];
			dgManualPurchase.DataBind();
		}
		#endregion

		#region NAvigator

		private int Oldds,PageCount,Remain;
		/// <summary>
		/// Takes the target page from CommandArgument (non-numeric text makes Int32.Parse throw),
		/// rebinds from the cache, then stores index, page count and rows shown. Pages is their
		/// product: 4 pages with 10 rows shown gives 40.
		/// </summary>
		private void dgLeftNav_Command(object sender, CommandEventArgs e){
			dgManualPurchase.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
			BindGrid();			
			Session["DistMasterPgIndex"] = dgManualPurchase.CurrentPageIndex;
			Session["DistMasterPgCount"] = dgManualPurchase.PageCount;
			Session["OldDataSet"] = dgManualPurchase.Items.Count;
			PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds = Convert.ToInt32(Session["OldDataSet"]);	
			Session["Pages"] = PageCount*Oldds; 
				
		}
		
		/// <summary>
		/// Same steps as dgLeftNav_Command.
		/// </summary>
		private void dgCenterNav_Command(object sender, CommandEventArgs e){
			dgManualPurchase.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
			BindGrid();			
			Session["DistMasterPgIndex"] = dgManualPurchase.CurrentPageIndex;
			Session["DistMasterPgCount"] = dgManualPurchase.PageCount;
			Session["OldDataSet"] = dgManualPurchase.Items.Count;
			PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds = Convert.ToInt32(Session["OldDataSet"]);	
			Session["Pages"] = PageCount*Oldds;   
			
		}			

		/// <summary>
		/// Same steps as dgLeftNav_Command.
		/// </summary>
		private void dgRightNav_Command(object sender, CommandEventArgs e){
			dgManualPurchase.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
			BindGrid();			
			Session["DistMasterPgIndex"] = dgManualPurchase.CurrentPageIndex;
			Session["DistMasterPgCount"] = dgManualPurchase.PageCount;
			Session["OldDataSet"] = dgManualPurchase.Items.Count;
			PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
			Oldds = Convert.ToInt32(Session["OldDataSet"]);	
			Session["Pages"] = PageCount*Oldds; 
						
		}
		#endregion

		#region NAvigator Setting
		private void navigatorSetting(Boolean bVal)
		{
			dgCenterNav.Visible = bVal;
			dgLeftNav.Visible = bVal;
			dgRightNav.Visible = bVal;
		}
		#endregion

		/// <summary>
		/// Binding a null source empties the grid; the navigators and export buttons are hidden
		/// until the next search.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
			txtFromDate.Text = "";
			txtToDate.Text = "";
			dgManualPurchase.DataSource = null;
			dgManualPurchase.DataBind();
			navigatorSetting(false);
			Export.Visible = false;
			Text.Visible = false;
			btnSelectedRecord.Visible = false;
		}

		/// <summary>
		/// Writes a script before the page markup that opens a small popup named san at
		/// ExportForm.aspx, passing file name, heading and content type in the query string.
		/// </summary>
		private void Export_Click(object sender, System.EventArgs e)
		{
			String filename = "ManualPurchaseMaster.xls";
			String ReportHead = "Manual Purchase Master";
			String ConType = "ms-excel";
			string link ="";
			link = "ExportForm.aspx?filename="+ filename + "&ReportHead=" + ReportHead + "&ConType=" + ConType + "";
			string strScript="";
			strScript = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + link + "\";mywin.focus();</script>";
			Response.Write(strScript);
		}

		/// <summary>
		/// Same popup as Export_Click but for a .txt file; reusing the name san loads into an open
		/// popup instead of opening another.
		/// </summary>
		private void Text_Click(object sender, System.EventArgs e)
		{
			String filename = "ManualPurchaseMaster.txt";
			String ReportHead = "Manual Purchase Master";
			String ConType = "text";
      string link ="";
			link = "ExportForm.aspx?filename="+ filename + "&ReportHead=" + ReportHead + "&ConType=" + ConType + "";
			string strScript="";
			strScript = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + link + "\";mywin.focus();</script>";
			Response.Write(strScript);
		}

		/// <summary>
		/// Re-runs the search and chooses a page from the session values left by the navigators,
		/// then shows the navigators and export buttons.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			string strSqlQry = "";
			// VoucherDate stays a date here, unlike the text column btnGo caches.
			strSqlQry = "SELECT Id, DistributorName, VoucherNumber, VoucherDate,ItemName, SupplierName, PurchaseQuantity FROM vw_ManualPurchase Where VoucherDate between '" +txtFromDate.Text.Trim().Replace("'", "''")+ "' And '" +txtToDate.Text.Trim().Replace("'", "''")+ "' order by Id";		
			DataSet ds = manualPurchase.Search(ConfigurationSettings.AppSettings["ConnectionString"],strSqlQry);
			dgManualPurchase.DataSource = ds;

			Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
			int Session_ds_1 = Convert.ToInt32(Session["SessiondsSELECT"]);
			int Session_CurrntPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
			int RowCount = Convert.ToInt32(Session["RowCount"]);
			int PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
			int LastIndex = PageCount-1;
			int Remain;

			// With no stored RowCount the remainder counts as zero instead of dividing by zero.
			if(RowCount==0)
				Remain = 0;
			else				
				Remain = Session_ds_1 % RowCount;
			
			int Pages = Convert.ToInt32(Session["Pages"]);

			// Example: RowCount 10, 30 rows, stored page count 4 and index 3. 30 is not below 10,
			// index 3 is not before last index 3, Remain is 0, Navigaton is 2, and Pages 40
			// differs from 30, so page 2 is shown.
			if(Session_ds_1<RowCount)
			{				
				dgManualPurchase.CurrentPageIndex = 0;
				dgManualPurchase.DataBind();

			}
			else if(Session_CurrntPageIndex<LastIndex)
			{		
				dgManualPurchase.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
				dgManualPurchase.DataBind();
			}
			else if(Remain==0)
			{
				// A negative value means the stored index was the first page, which is kept.
				int Navigaton = Session_CurrntPageIndex-1;
				if(Navigaton<0)
				{
					dgManualPurchase.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
					dgManualPurchase.DataBind();				
				}
				else
				{
					if(Session_ds_1 == Pages)
					{
						dgManualPurchase.CurrentPageIndex = Session_CurrntPageIndex;
						dgManualPurchase.DataBind();				
						Session["DistMasterPgIndex"] = dgManualPurchase.CurrentPageIndex;
					}
					else
					{
						dgManualPurchase.CurrentPageIndex = Session_CurrntPageIndex-1;
						dgManualPurchase.DataBind();				
						Session["DistMasterPgIndex"] = dgManualPurchase.CurrentPageIndex;
					}
				}				
			}
			else
			{
				dgManualPurchase.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
				dgManualPurchase.DataBind();				
			}
						
			// The navigators are shown only when the bound page has rows.
			if(dgManualPurchase.Items.Count != 0)
			{	
				navigatorSetting(true);
			}
			else
			{	
				navigatorSetting(false);
			}
			Session["ds"] = manualPurchase.Search(ConfigurationSettings.AppSettings["ConnectionString"],strSqlQry);
			Export.Visible = true;
      Text.Visible = true;
			btnSelectedRecord.Visible = true;
		}

		#region !!! WEB FORM !!!
			
		/// <summary>
		/// Handlers, including Load, are attached before base.OnInit so they are in place before
		/// the Load event.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Export.Click += new System.EventHandler(this.Export_Click);
      this.Text.Click += new System.EventHandler(this.Text_Click);
			this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
			this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
			this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion
	}
