/*
 * Lets a user look up supplier links for distributors and export the result. On the first request
 * the page fills the distributor and supplier lists and retitles three grid columns from
 * configurable labels. On every request it reads a per-login role XML file into lbNodes, which
 * decides whether Export is enabled. btSearch_Click runs the prSupplierLink procedure through
 * FillGrid and caches the results in Session: the DataSet under "ds" and its first table under
 * "dgSupplierLink". Paging, btnSelectedRecord_Click and Export_Click then read those cached copies
 * instead of querying again, so a search must run before they have data.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;

namespace Sssdb
{
	/// <summary>
	/// Supplier Link Screen allows the user to manage all the supplier of the Distributors.
	/// </summary>
	public partial class SupplierLink : System.Web.UI.Page
	{
		//Declare all the required instances 
		Linking supplierLink = new Linking();
        GenClass objGen = new GenClass();
        string strLoginId = string.Empty;
        string UserId = string.Empty;
        string AreaId = string.Empty;
		DataSet ds;
		/// <summary>
		/// Filled by FillGrid and then stored in Session["ds"], which Export_Click uses as its
		/// export source.
		/// </summary>
		DataSet dsSupplierLink = new DataSet();
        /// <summary>
        /// Built from the configured connection string for each page instance; FillGrid is its only
        /// user, through an OdbcDataAdapter.
        /// </summary>
        OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        Export exp = new Export();
        string strArea;
        string strLicenceNo;
        //End

        private int Oldds;
        private int PageCount;
		
		# region Load Event of Page
		/// <summary>
		/// On Loading of Page set the controls with the particular values and binds the list box with the values
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
        {
            // Each button disables itself when clicked and then posts back through the generated
            // postback reference, so the server click event still fires while repeat clicks are
            // blocked.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());

            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"]; //Get the Connection string from Web Config

            strLoginId = (string)Session["LoginId"];
            UserId = (string)Session["UserId"];
            // AreaId is looked up on every request, postbacks included, because FillDistributor
            // needs it when the lists are filled.
            AreaId = supplierLink.GetAreaId(connectionString, UserId);

            if (!this.Page.IsPostBack)
            {
                // Label texts are trimmed of their last two characters before use as headers and
                // prompts, e.g. "Area :" becomes "Area"; a label shorter than two characters would
                // make Substring throw.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                strArea = objGen.getLabelName("AREA");
                strLicenceNo = objGen.getLabelName("LICENCENO");
                dgSupplierLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                dgSupplierLink.Columns[4].HeaderText = strArea.Substring(0, strArea.Length - 2);
                dgSupplierLink.Columns[5].HeaderText = strLicenceNo.Substring(0, strLicenceNo.Length - 2);

                //Gets Area Details of the Distributor from the Business class
                ds = supplierLink.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "Id";
                cmbDistributor.DataBind();
                // The prompt is inserted at index 0 with the same text and value; FillGrid
                // compares the selected value with this text to treat the prompt as "no
                // distributor filter".
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                // The set is disposed here and the variable is then reused for the supplier query.
                ds.Dispose();
                
                //Gets Area Details of the Supplier from the Business class
                ds = supplierLink.FillDistributor(connectionString, "SupplierMaster", AreaId, "supplierdetails", "supplierid", UserId);
                cmbSupplier.DataSource = ds.Tables["SupplierMaster"];
                cmbSupplier.DataTextField = "ContactPerson";
                cmbSupplier.DataValueField = "Id";
                cmbSupplier.DataBind();
                cmbSupplier.Items.Insert(0, "Select Supplier");

                // Navigators stay hidden until a search returns rows.
                navigatorsetting(false);
                // A missing Session["RowCount"] converts to 0, which turns paging off.
                int pagesize = Convert.ToInt32(Session["RowCount"]);
                if (pagesize > 0)
                {
                    dgSupplierLink.AllowPaging = true;
                    dgSupplierLink.PageSize = pagesize;
                }
                else
                    dgSupplierLink.AllowPaging = false;
            }

            //Code for Role Access Starts Here
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;

            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();

            XmlNode node = doc.DocumentElement;
            AddWithChildren(node, 1);

            // Permissions are matched by exact node text; the ExportToText entry is recognised but
            // changes nothing.
            foreach (ListItem lstTitem in lbNodes.Items)
            {
                switch (lstTitem.ToString())
                {
                    case "Supplier Link - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Supplier Link - ExportToText":
                        break;
                }
            }

            //Code for Role Access Ends Here
        }
		# endregion
		
		# region User defined Methods
        /// <summary>
        /// Walks the XML depth first in document order and adds every non-null node Value to
        /// lbNodes; element nodes have a null Value, so only their text content ends up in the
        /// list.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string xstr = xnod.Value;

            if (xstr != null)
            {
                lbNodes.Items.Add(xstr);
                
            }
           
            if (xnod.NodeType == XmlNodeType.Element)
            {
                // now recurse thru any child nodes
                if (xnod.HasChildNodes)
                {
                    // Next level of recursion
                    for (XmlNode node = xnod.FirstChild; node != null; node = node.NextSibling)
                        AddWithChildren(node, intLevel + 1);
                }
            }
        }
		# endregion
		
		# region Web Form Designer generated code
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
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.cmbSupplier.SelectedIndexChanged += new System.EventHandler(this.cmbSupplier_SelectedIndexChanged);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.dgSupplierLink.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSupplierLink_ItemCommand);
			this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
			this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}
        private void rdoNewSupplier_OnCheckedChanged(object sender, System.EventArgs e)
        {
            // Clearing the stored index makes the next FillGrid open on the first page.
            Session["SupplierLinkPgIndex"] = 0;//reset the page to first page when filter event is triggered
        }
        private void rdoUnlinkedSupplier_OnCheckedChanged(object sender, System.EventArgs e)
        {
            Session["SupplierLinkPgIndex"] = 0;//reset the page to first page when filter event is triggered
        }
        /// <summary>
        /// Picking a real supplier (past the prompt at index 0) switches the search to "Linked";
        /// going back to the prompt switches it to "New".
        /// </summary>
        private void cmbSupplier_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cmbSupplier.SelectedIndex > 0)
                rbnType.SelectedValue = "Linked";
            else
                rbnType.SelectedValue = "New";
        }
		
		/// <summary>
		/// All three navigators are always shown or hidden together.
		/// </summary>
		public void navigatorsetting(bool Value)
		{
			DataGridNavigator1.Visible = Value;
			DataGridNavigator2.Visible = Value;
			DataGridNavigator3.Visible = Value;
        }
        # endregion
        # region Search Events

        /// <summary>
        /// Event used for searching the Supplier details based on the Application parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSearch_Click(object sender, System.EventArgs e)
        {
            try
            {
                // FillGrid reads this Session value to choose its page, so it must be reset before
                // FillGrid is called.
                Session["SupplierLinkPgIndex"] = 0;//reset the page to first page when search event is triggered
                dgSupplierLink.DataSource = null;
                dgSupplierLink.DataBind();
                lblErrorMsg.Text = "";
                dgSupplierLink.CurrentPageIndex = 0;
                Export.Visible = true;
                FillGrid();//Bind the Datagrid
                if (dgSupplierLink.Items.Count > 0)
                {
                    navigatorsetting(true);//Enable the page navigator
                }
                else
                {
                    navigatorsetting(false);//Disable the Page Navigator
                }
                btnSelectedRecord.Visible = true;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees whatever the grid held at that point.
                exp.WriteToLog("SupplierLink.aspx.cs :btSearch_Click()", ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :btSearch_Click()", ex.Message.ToString());
            }
        }

        /// <summary>
        /// Bind the Grid with the all the search parameters applied.
        /// </summary>
        private void FillGrid()
        {
            // Status stays 0 unless "New" is selected, and Sale is 1 only when chkHasSales is
            // checked.
            int Status = 0;	
            int Sale = 0;
            string DistributorId = string.Empty;
            string SupplierId = string.Empty;
            
            try
            {
                //If User does not specify anything on the Filter parameter leave the fields blank else get the value from the particular fields.
                if (cmbDistributor.SelectedValue != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                    DistributorId = cmbDistributor.SelectedValue;
                else
                    DistributorId = "";

                if (cmbSupplier.SelectedValue != "Select " + lblSupplier.Text.Substring(0, lblSupplier.Text.Length - 2))
                    SupplierId = cmbSupplier.SelectedValue;
                else
                    SupplierId = "";

                if (Convert.ToString(rbnType.SelectedValue) == "Linked")
                    Status = 0;
                if (Convert.ToString(rbnType.SelectedValue) == "New")
                    Status = 1;
                if (chkHasSales.Checked == true)
                    Sale = 1;
                // ODBC binds the ? markers by position, so the names given to AddWithValue are
                // ignored; the five calls below must stay in the procedure's argument order, and
                // the sixth argument is always an empty literal.
                string strsqlCustCum = "EXEC prSupplierLink ?,?,?,?,?,''";
               
                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(strsqlCustCum, odbcconn);
                oDataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                oDataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", DistributorId ?? "");
                oDataAdapter.SelectCommand.Parameters.AddWithValue("@Status", Status.ToString());
                oDataAdapter.SelectCommand.Parameters.AddWithValue("@Sale", Sale.ToString());
                oDataAdapter.SelectCommand.Parameters.AddWithValue("@SupplierId", SupplierId ?? "");
                // A timeout of 0 makes the command wait with no time limit.
                oDataAdapter.SelectCommand.CommandTimeout = 0;
                // Fill opens and closes the connection itself when it is not already open.
                oDataAdapter.Fill(dsSupplierLink);
                // The whole DataSet goes to Session for export, and its first table for paging.
                Session["ds"] = dsSupplierLink;

                int iRowCnt = dsSupplierLink.Tables[0].Rows.Count;
                int PageIndex = 0;
                if (Session["SupplierLinkPgIndex"] != null)
                    PageIndex = Int32.Parse(Session["SupplierLinkPgIndex"].ToString());
                // When the row count is an exact multiple of 10 and a page was saved, the saved
                // index is moved back by one: 20 rows with saved index 2 gives page index 1, while
                // 25 rows with index 2 stays at 2.
                if (iRowCnt % 10 == 0 && iRowCnt > 0 && PageIndex > 0)
                    dgSupplierLink.CurrentPageIndex = PageIndex - 1;
                else
                    dgSupplierLink.CurrentPageIndex = PageIndex;
                // Later page changes rebind from this cached table without querying again.
                Session["dgSupplierLink"] = dsSupplierLink.Tables[0];

                //Bind the result into the data grid.
                dgSupplierLink.DataSource = dsSupplierLink.Tables[0];
                dgSupplierLink.DataBind();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLink.aspx.cs :FillGrid()", ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :FillGrid()", ex.Message.ToString());
            }
        }

        /// <summary>
        /// Rebinds the grid from the table cached by FillGrid; if that Session entry is gone, the
        /// cast gives null and the grid binds with no data.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                DataTable dsLinking = new DataTable();
                dsLinking = (DataTable)Session["dgSupplierLink"];
                dgSupplierLink.DataSource = dsLinking;
                dgSupplierLink.DataBind();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLink.aspx.cs :BindGrid()", ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :BindGrid()", ex.Message.ToString());
            }
        }
        # endregion
		
		# region DataGrid ItemCommand
		/// <summary>
		/// Datagrid used for editing the values. Links the selected value and displays them in the dropdown lists in the New screen
		/// </summary>
		private void dgSupplierLink_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Builds a NewSuppLink.aspx URL from the clicked row and opens it in a popup.
			if(e.CommandName=="Edit")
			{
				string lstrDistributorID = "";	
				// The distributor id stays empty only when the list has no selection at all.
				if(cmbDistributor.SelectedIndex != -1)
				{
					lstrDistributorID = cmbDistributor.SelectedValue;
				}

				//Read the selected row values from the gridview.
				LinkButton ctl1 = (LinkButton) e.Item.FindControl("Linkbutton1"); //Supplier Code

				// The supplier code is the link's text and the supplier id is its CommandArgument;
				// the name, area and licence values come from fixed cell positions, so they must
				// match the grid's column order.
				string lstrSupplierCode  = ctl1.Text;
				string lstrSupplierName = e.Item.Cells[2].Text; 
				string lstrSupplierId = ctl1.CommandArgument;
                string lstrArea = e.Item.Cells[3].Text;
                string lstrLicenceType = e.Item.Cells[4].Text;
                string lstrLicenceNo = e.Item.Cells[5].Text;

                //Pass all the parameters to new supplier link screen by the querystring.
				String Url ;
                // Each value is URL-encoded separately so that &, = or spaces in names cannot
                // break the query string.
                Url = "NewSuppLink.aspx?DistributorId=" + HttpUtility.UrlEncode(lstrDistributorID) + "&SupplierCode=" + HttpUtility.UrlEncode(lstrSupplierCode) + "&SupplierName=" + HttpUtility.UrlEncode(lstrSupplierName) + "&LicenceType=" + HttpUtility.UrlEncode(lstrLicenceType) + "&LicenceNo=" + HttpUtility.UrlEncode(lstrLicenceNo) + "&SupplierId=" + HttpUtility.UrlEncode(lstrSupplierId) + "&Area=" + HttpUtility.UrlEncode(lstrArea);
                // The finished URL is JavaScript-string-encoded because it is placed inside a
                // quoted script literal; the window name "insert" makes repeat edits reuse one
                // popup.
                Url = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=650,height=500,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Url) + "';mywin.focus();</script>";
				Response.Write(Url);
			}
		}
		# endregion
		
		# region ResetButton Event
		/// <summary>
		/// Used for Reset the values. Clears all the edit boxed and comboboxed.
		/// </summary>
		private void btReset_Click(object sender, System.EventArgs e)
		{
			// Sets the lists back to their prompts and clears the grid display; the Session caches
			// are left as they are.
			cmbDistributor.SelectedIndex = 0;
			cmbSupplier.SelectedIndex = 0;
			rbnType.SelectedValue = "New";
			dgSupplierLink.DataSource =null;
			dgSupplierLink.DataBind();
			navigatorsetting(false);
            btnSelectedRecord.Visible = false;
		}
		# endregion
		
		# region DataGridNavigator
		/// <summary>
		/// The navigator passes the target page index as an int; it is set before BindGrid so the
		/// cached table binds at that page. The index is saved for btnSelectedRecord_Click and the
		/// next FillGrid, and Session["Pages"] stores page count times rows on the current page,
		/// e.g. 5 pages with 10 rows on the shown page gives 50.
		/// </summary>
		private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument ;
            BindGrid();
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

		/// <summary>
		/// Does the same steps as DataGridNavigator1_Command.
		/// </summary>
		private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument ;
            BindGrid();
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

		/// <summary>
		/// Does the same steps as DataGridNavigator1_Command.
		/// </summary>
		private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument ;
            BindGrid();
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
		#endregion
		
		#region SelectedIndex Change Event
		private void cmbSupplier_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
		}
		#endregion
		
		#region Selected Record Events
		/// <summary>
		/// Shows the cached results again at the saved page without requerying; a missing index
		/// converts to 0.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
            dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
            BindGrid();
			if(dgSupplierLink.Items.Count > 0)
				navigatorsetting(true);
			else
				navigatorsetting(false);
		}	
		#endregion

        /// <summary>
        /// When the second option is chosen, the sales filter is unchecked and locked, so FillGrid
        /// then sends Sale as 0.
        /// </summary>
        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (rbnType.SelectedIndex == 1)
            {
                chkHasSales.Enabled = false;
                chkHasSales.Checked = false;
            }
            else
                chkHasSales.Enabled = true;

        }

        /// <summary>
        /// Writes the cached search results to an .xls file under the site, converts it with Excel
        /// when Session["IsExcel"] is true, and opens it in a new window.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {
            Export exp = new Export();
            string strData = "";
            string strDownloadFileName = string.Empty;
            string strFileName = string.Empty;
            string strImgRow = string.Empty;

            // The file name joins the user name with a timestamp; MMM gives the month abbreviation
            // and hh a 12-hour clock.
            strDownloadFileName = (string)(Session["UserName"]) + "_SupplierLink_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strFileName = Server.MapPath(strDownloadFileName);
            String strHeading = string.Empty;
            // A selection is added to the heading unless its text is the matching "All" text.
            if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                strHeading = strHeading + lblDistributor.Text +" "+ cmbDistributor.SelectedItem.ToString() + ", ";
            if (cmbSupplier.SelectedItem.Text != "All " + lblSupplier.Text.Substring(0, lblSupplier.Text.Length - 2))
                strHeading = strHeading + lblSupplier.Text + " " + cmbSupplier.SelectedItem.ToString() + ", ";
            strHeading = strHeading + " Search For :" + rbnType.SelectedItem.Text + ", ";
            if (chkHasSales.Checked == true)
                strHeading += " Has Sales : True";
            else
                strHeading += " Has Sales : False";
            // Any old file is deleted first, because AppendText would otherwise add the new
            // content after the old.
            if (File.Exists(strFileName))
                File.Delete(strFileName);
            // Uses the DataSet that the last FillGrid stored in Session, not the grid's current
            // page.
            strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Supplier Link", "", "", strHeading, (DataSet)Session["ds"], true, true);
            StreamWriter objReader = File.AppendText(strFileName);
            objReader.WriteLine(strData);
            objReader.Close();
            bool Var = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (Var == true)
                SaveAsExcel(strFileName);
            // The browser opens the file by its relative name, which is also where Server.MapPath
            // placed it.
            strImgRow = "<script language=JavaScript>window.open('" + strDownloadFileName + "','SupplierLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registering under a fixed key means only one open-window script is emitted per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript")) 
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strImgRow);
            }
        }

        /// <summary>
        /// Opens the exported file in Excel through COM and saves it back to the same path in
        /// xlWorkbookNormal format. Alerts are turned off during SaveAs so the overwrite prompt
        /// cannot block the request. The COM objects are then released so the Excel process can
        /// exit. Any failure is logged, and the file stays as it was first written.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Excel.Application excelApp = new Excel.ApplicationClass();
                excelApp.SheetsInNewWorkbook = 1;

                Excel.Workbook Excelworkbook = (Excel.Workbook)excelApp.Workbooks.Open(strFilePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                excelApp.DisplayAlerts = false;
                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                Excelworkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, System.Reflection.Missing.Value, System.Reflection.Missing.Value, false, false, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Microsoft.Office.Interop.Excel.XlSaveConflictResolution.xlLocalSessionChanges, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
                excelApp.DisplayAlerts = true;
                Excelworkbook.Close(true, strFilePath, System.Reflection.Missing.Value);
                excelApp.Workbooks.Close();
                excelApp.Quit();

                System.Runtime.InteropServices.Marshal.ReleaseComObject(Excelworkbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                excelApp = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }
    }
}
