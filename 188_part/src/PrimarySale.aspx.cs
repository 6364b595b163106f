/*
 * Shows each brand's monthly primary sale targets for one distributor and year in a pageable grid,
 * and keeps the paging position across reloads through session values. On first load, Page_Load
 * fills the distributor list, stores the first financial month in Session["FYear"] and sets the
 * grid's page size from Session["RowCount"]. FillDataGrid and btnSelectedRecord_Click run the same
 * brand query and use FYear to rotate the twelve month headers. Each navigator handler saves the
 * page index, the page count and the items on the page, and btnSelectedRecord_Click reads those
 * values to choose a page. Clicking a brand row writes script that opens InsertSale.aspx in a
 * popup.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.SessionState;
 
 

	/// <summary>
	///		Summary description for PrimarySale.
	/// </summary>
	public class PrimarySale : System.Web.UI.Page, IRequiresSessionState
	{
		/// <summary>
		/// Page fields are rebuilt on every request, so values that must survive a postback are
		/// kept in Session, such as Session["distId"], while connectionString is read again from
		/// configuration wherever it is needed.
		/// </summary>
		private string distId;
		private string connectionString; 
		private string year;
		private string BrandId;
		private Target target = new Target(); 
		Export exp = new Export();
		
		/// <summary>
		/// First month of the financial year as returned by target.GetFirstMonth, used as a 1-based
		/// index into the month name array.
		/// </summary>
		private int setting; 

		/// <summary>
		/// Oldds and PageCount are used only inside the navigator handlers, to work out
		/// Session["Pages"].
		/// </summary>
		int Oldds;
		int PageCount;

		protected Header Header1;
		protected System.Web.UI.WebControls.Button btGetTarget;
		protected System.Web.UI.WebControls.Button btReset;
		protected System.Web.UI.WebControls.DropDownList cmbDistributor;
		protected System.Web.UI.WebControls.TextBox txtYear;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.DataGrid dgDistributorTarget;
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		private void Page_Load(object sender, System.EventArgs e)
		{ 
			// Put user code to initialize the page here
            if (!IsPostBack)
            {
                // The navigators stay hidden until Get Target binds data.
                navigatorsetting(false);
                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                // The month is kept in Session as a string because it must outlast this request;
                // every later read converts it back.
                setting = target.GetFirstMonth(connectionString);
                Session["FYear"] = setting.ToString();

                DataSet ds;

                ds = target.FillDropDown(connectionString, "DistributorMaster");


                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";

                cmbDistributor.DataBind();

                // The first distributor is selected by default, and its id is stored for later
                // postbacks.
                cmbDistributor.SelectedIndex = 0;
                distId = cmbDistributor.SelectedValue.ToString();
                Session["distId"] = distId;

                string textField1;
                int year1;
                int year2;
                int fyear1;
                int fyear2;
                int SystemMonth;

                textField1 = DateTime.Now.Year.ToString();

                SystemMonth = Convert.ToInt32(DateTime.Now.Month.ToString());
                year1 = Convert.ToInt32(textField1);


                setting = Convert.ToInt32((string)Session["FYear"]);

                if (setting == 1)
                {
                    fyear1 = year1 + 1;
                    string.Concat(year1.ToString(), fyear1.ToString());
                }
                else if (SystemMonth < setting)
                {
                    fyear1 = year1;
                    year1 = year1 - 1;
                    fyear2 = fyear1 + 1;
                    string.Concat(year1.ToString(), "-", fyear1.ToString());
                    string.Concat(fyear1.ToString(), "-", fyear2.ToString());
                }
                else
                {
                    fyear1 = year1 + 1;
                    fyear2 = fyear1 + 1;
                    string.Concat(year1.ToString(), "-", fyear1.ToString());
                    string.Concat(fyear1.ToString(), "-", fyear2.ToString());
                }

                // A missing Session["RowCount"] converts to 0, which turns paging off so every row
                // shows on one page.
                int RowCountValue = Convert.ToInt32(Session["RowCount"]);

                if (RowCountValue > 0)
                {
                    dgDistributorTarget.AllowPaging = true;

                    dgDistributorTarget.PageSize = RowCountValue;

                }
                else
                {
                    dgDistributorTarget.AllowPaging = false;
                }
            }
		}

		/// <summary>
		/// Shows or hides all three navigator controls together.
		/// </summary>
		public void navigatorsetting(bool Value)
		{
			DataGridNavigator1.Visible = Value;
			DataGridNavigator2.Visible = Value;
			DataGridNavigator3.Visible = Value;
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches every event handler, including Page_Load, before
		/// base.OnInit runs, so they are in place before the Load phase.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click);
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.dgDistributorTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorTarget_ItemCommand);
			this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
			this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Resets to page 0 so that a new query never opens on a page index left over from an
		/// earlier result.
		/// </summary>
		private void btGetTarget_Click(object sender, System.EventArgs e)
		{
			dgDistributorTarget.CurrentPageIndex = 0;
			FillDataGrid();
			navigatorsetting(true);
			btnSelectedRecord.Visible = true; 
		} 

		 
		private void FillDataGrid()
		{
			// These keys record where processing stands, so whatever reads them knows whether the
			// query had run.
			Session["ErrorLocation"] = "Error in PrimarySale.aspx.cs :FillDataGrid()";
			Session["ErrorPosition"]="Before Select Query()";
			try
			{

            // The distributor is read from the drop-down on each call, so the grid follows the
            // current selection.
            Session["distId"] = cmbDistributor.SelectedValue.ToString();
            distId = (string)Session["distId"];

            if (distId != null)
            {
                year = txtYear.Text;


                string fyear;
                fyear = (string)Session["FYear"];


                string[] MonthArray = new string[13] { "", "Jan", "Feb", "Mar",
"Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                string[] MonthName = MonthArray;
                string selCommand;
                int FinYear, i;

                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                // Doubling single quotes keeps the values inside the quoted SQL literals they are
                // joined into; a null year becomes an empty string first.
                string safeDistId = distId.Replace("'", "''");
                string safeYear = (year ?? "").Replace("'", "''");

                // The first select returns the brands that have target rows for this distributor
                // and year. The union adds every other brand once, with quantity 0 and month 0, so
                // every brand appears in the grid.
                selCommand = "select subgroupmaster.Name,subgroupmaster.id,distributorprimarytarget.distributorId," ;

                selCommand += "isnull(distributorprimaryTarget.SaleQuantity,0),distributorPrimaryTarget.Year,distributorPrimaryTarget.month " ;
                selCommand += "from subgroupmaster,distributorPrimarytarget where ";
                selCommand +="subgroupmaster.GroupId='BRAND' and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='" + safeDistId;
                selCommand +="' and distributorprimarytarget.Year='" + safeYear + "'";
                selCommand +=" union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in ";
                selCommand +="(select BrandId from distributorprimaryTarget where distributorId='" + safeDistId + "' and Year='" + safeYear + "') group by subgroupmaster.id,subgroupmaster.Name";

                dgDistributorTarget.DataSource = target.LoadFromDB(selCommand, connectionString, fyear, 12);
                // Base 10 parse of the stored month; a non-numeric or missing FYear throws and is
                // caught below.
                FinYear = Convert.ToInt32(fyear, 10);

                Session["ErrorPosition"] = "After Select Query()";

                // Columns 2 to 13 get month names, starting at the first financial month and
                // wrapping past 12. For example, FinYear 4 gives Apr through Dec and then Jan,
                // Feb, Mar. Columns 0 and 1 keep their own headers.
                for (i = 1; i <= 12; i++)
                {
                    if (FinYear > 12)
                        FinYear = 1;
                    dgDistributorTarget.Columns[i + 1].HeaderText = MonthName[FinYear];
                    FinYear = FinYear + 1;
                }


                dgDistributorTarget.DataBind();

            }

			
			}
			catch(Exception ex)
			{ 
				// The exception is logged and not rethrown, so the page still renders with
				// whatever the grid last held.
				exp.WriteToLog(" PrimarySale.aspx.cs :FillDataGrid()",ex.ToString());
			}
		} 

		/// <summary>
		/// Returns the page to its initial state: first distributor, empty year, an empty grid, and
		/// navigators and the selected-record button hidden.
		/// </summary>
		private void btReset_Click(object sender, System.EventArgs e)
		{
			cmbDistributor.SelectedIndex = 0;
			txtYear.Text = "";
			dgDistributorTarget.DataSource =null;
			dgDistributorTarget.DataBind();

			navigatorsetting(false);
			btnSelectedRecord.Visible = false;
		}

		private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
            // CommandArgument must hold a boxed int, because the cast throws otherwise. Rebinding
            // after setting the index shows the requested page.
            dgDistributorTarget.CurrentPageIndex = (int) e.CommandArgument;			
			FillDataGrid();
            // These session values are what btnSelectedRecord_Click uses to restore the page
            // later.
            Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
            Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;    
            Session["OldDataSet"] = dgDistributorTarget.Items.Count; 
            
                PageCount = Convert.ToInt32(Session["PrimarySalePgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                // Pages is the page count times the items on the current page. With 3 pages of 10,
                // viewing a full page gives 30; viewing a last page of 4 gives 12.
                Session["Pages"] = PageCount * Oldds;
		}
		
		/// <summary>
		/// Same steps as DataGridNavigator2_Command, for the first navigator.
		/// </summary>
		private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
            dgDistributorTarget.CurrentPageIndex = (int) e.CommandArgument;			
			FillDataGrid();
            Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
            Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;                
            Session["OldDataSet"] = dgDistributorTarget.Items.Count;            
            PageCount = Convert.ToInt32(Session["PrimarySalePgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
		}	

		/// <summary>
		/// Same steps as DataGridNavigator2_Command, for the third navigator.
		/// </summary>
		private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
            dgDistributorTarget.CurrentPageIndex = (int) e.CommandArgument;			
			FillDataGrid();
			
                Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
                Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;                
                Session["OldDataSet"] = dgDistributorTarget.Items.Count;                
                PageCount = Convert.ToInt32(Session["PrimarySalePgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Page commands are skipped. For any other command, CommandArgument is taken as the brand
		/// id and CommandName as the brand name.
		/// </summary>
		private void dgDistributorTarget_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{		
			if(e.CommandName != "Page")
			{
				BrandId = (string) e.CommandArgument;

				distId=cmbDistributor.SelectedValue.ToString();
				TableCell c1 = e.Item.Cells[0];
				string DistName = cmbDistributor.SelectedItem.Text;
				
				string BrandName = e.CommandName;

				string WinString;
				string Fullstr;

                // Each value taken from user input or data is URL-encoded, so characters such as &
                // or spaces cannot break the query string.
                Fullstr = "InsertSale.aspx?BrandId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(distId) + "&BrandName=" + HttpUtility.UrlEncode(BrandName) + "&Year=" + HttpUtility.UrlEncode(txtYear.Text) + "&DB=DistributorPrimaryTarget&Field=DistributorId&CustName=" + HttpUtility.UrlEncode(DistName);

				// The script is written straight into the response. The URL is
				// JavaScript-string-encoded so it stays inside the quoted href.
				WinString = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=400,left=250,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Fullstr) + "';mywin.focus();</script>";
				Response.Write(WinString);
			}		
		}
		#region  to get the value of ' pg idx and valid upon button search / selected records pressed
        /// <summary>
        /// Runs the same query as FillDataGrid, but binds the DataView's table and picks the page
        /// from the saved session values instead of resetting to page 0.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            Session["ErrorLocation"] = "Error in PrimarySale.aspx.cs :btnSelectedRecord_Click()";
			Session["ErrorPosition"]="Before Select Query()";
			try
			{
            Session["distId"] = cmbDistributor.SelectedValue.ToString();
            distId = (string)Session["distId"];
            
            if (distId != null)
            {
                year = txtYear.Text;

                string fyear;
                fyear = (string)Session["FYear"];

                string[] MonthArray = new string[13] { "", "Jan", "Feb", "Mar",
"Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                string[] MonthName = MonthArray;
                string selCommand;
                int FinYear, i;

                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                string safeDistId = distId.Replace("'", "''");
                string safeYear = (year ?? "").Replace("'", "''");

                selCommand = "select subgroupmaster.Name,subgroupmaster.id,distributorprimarytarget.distributorId," ;

                selCommand += "isnull(distributorprimaryTarget.SaleQuantity,0),distributorPrimaryTarget.Year,distributorPrimaryTarget.month " ;
                selCommand += "from subgroupmaster,distributorPrimarytarget where ";
                selCommand +="subgroupmaster.GroupId='BRAND' and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='" + safeDistId;
                selCommand +="' and distributorprimarytarget.Year='" + safeYear + "'";

                selCommand +=" union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in ";
                selCommand +="(select BrandId from distributorprimaryTarget where distributorId='" + safeDistId + "' and Year='" + safeYear + "') group by subgroupmaster.id,subgroupmaster.Name";

                DataView  ds;
                ds = target.LoadFromDB(selCommand, connectionString, fyear, 12);
                dgDistributorTarget.DataSource =ds.Table;
                FinYear = Convert.ToInt32(fyear, 10);

                for (i = 1; i <= 12; i++)
                {
                    if (FinYear > 12)
                        FinYear = 1;
                    dgDistributorTarget.Columns[i + 1].HeaderText = MonthName[FinYear];
                    FinYear = FinYear + 1;
                }


                // The row count goes through Session and is then read back as Ssqlselection.
                Session["SessiondsSELECT"] = ds.Table.Rows.Count;
                Session["ErrorPosition"] = "After Select Query()";

                int Ssqlselection = Convert.ToInt32(Session["SessiondsSELECT"]);
                int PrmPgcnt = Convert.ToInt32(Session["PrimarySalePgIndex"]);
                int SR=Convert.ToInt32(Session["RowCount"]);
                int TrFrd = Convert.ToInt32(Session["PrimarySalePgCount"]); 
                // NewTrfrd is the zero-based index of the last page in the saved page count.
                int NewTrfrd = TrFrd -1;
			
                int Mod;
                // Mod is the number of rows on a partly filled last page. It is 0 when the rows
                // fill the last page exactly, and it is forced to 0 when the page size is 0 so the
                // modulo cannot divide by zero.
                if (SR == 0)
                { Mod = 0; }
                else
                { Mod = Ssqlselection % SR; }
                int AllPages = Convert.ToInt32(Session["Pages"]);
                // Fewer rows than one page means there is a single page, so index 0 is used. With
                // a page size of 0 this test is never true.
                if (Ssqlselection < SR)
                {
                    dgDistributorTarget.CurrentPageIndex = 0;
                    dgDistributorTarget.DataBind();
                }

                else
                {
                    // Any saved page before the last one still exists, so it is restored as is.
                    if (PrmPgcnt < NewTrfrd) //(if pg idx < actual pg cnt - 1 [if pg other than last pg])
                    {
                        dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimarySalePgIndex"]);
                        dgDistributorTarget.DataBind();
                    }

                    else if (Mod == 0)
                    {
                        // The last page was exactly full. For example, 20 rows, page size 10 and
                        // saved index 1 give ValPgIndx 0. If Pages equals the 20 rows, index 1 is
                        // kept; otherwise index 0 is shown. A saved index of 0 gives -1 and is
                        // restored unchanged.
                        int ValPgIndx = PrmPgcnt - 1;
                        if (ValPgIndx < 0)
                        {
                            dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimarySalePgIndex"]);
                            dgDistributorTarget.DataBind();
                        }
                        else
                        {
                            if (Ssqlselection == AllPages)
                            {
                                dgDistributorTarget.CurrentPageIndex = PrmPgcnt;
                                dgDistributorTarget.DataBind();
                                Session["PrimarySalePgIndex"] = this.dgDistributorTarget.CurrentPageIndex;

                            }
                            else
                            {
                                dgDistributorTarget.CurrentPageIndex = PrmPgcnt - 1;
                                dgDistributorTarget.DataBind();
                                Session["PrimarySalePgIndex"] = this.dgDistributorTarget.CurrentPageIndex;
                            }
                        }
                    }
                    else
                    {
                        // The last page is only partly full, so the saved index is restored.
                        dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimarySalePgIndex"]);
                        dgDistributorTarget.DataBind();
                    }
                }
         }
        }
      catch (Exception ex)
			{ 
				// As in FillDataGrid, the failure is logged and swallowed.
				exp.WriteToLog(" PrimarySale.aspx.cs :btnSelectedRecord_Click()",ex.ToString());
			}
		}
		#endregion
	}
