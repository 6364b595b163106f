/*
 * Search page for customer class records of the CUSTOMERCLASS2 group, shown in a paged DataGrid
 * with three navigator controls and Excel and text exports. Page_Load sets up client-side button
 * disabling, sizes pages from Session["RowCount"] on first load, and on each request reads the
 * user's role XML into lbNodes to decide whether the export buttons are enabled. A search binds
 * results and keeps the DataSet in Session["ds"]; the navigators rebind from it and record page
 * index, page count and row counts in session, which btnSelectedRecord_Click later uses to pick a
 * page after searching again. Both exports serialize Session["ds"], so they reflect the last
 * search or refresh.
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
using System.IO;
using System.Collections.Generic;
using System.Xml;

	public class CustomerClass2 : System.Web.UI.Page
{
	#region					*** Controls ***

        protected System.Web.UI.HtmlControls.HtmlHead Head1;

		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Label lblAlias;
		protected System.Web.UI.WebControls.TextBox txtAlias;
		protected System.Web.UI.WebControls.Button btnSearch, btnReset;
        protected System.Web.UI.WebControls.Button btnSelectedRecord;
        protected System.Web.UI.WebControls.Button Export;
		protected System.Web.UI.WebControls.Button Text;
		protected System.Web.UI.WebControls.DataGrid grdCustomerClass;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator dgLeftNav;
		protected Smile.net.DataGridNavigator dgCenterNav;
		protected Smile.net.DataGridNavigator dgRightNav;
        protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		#endregion
		
  #region              *** Variables / Objects ***

        /// <summary>
        /// Search provider for every query on this page; its results are bound to the grid and kept
        /// in Session["ds"].
        /// </summary>
        Brands customerClass = new Brands();
        GenClass objGen = new GenClass();
		string connectionString;
        Export exp = new Export();
		
		/// <summary>
		/// These fields are refilled by each handler and do not survive a postback; grid state that
		/// must persist lives in Session.
		/// </summary>
		string Name, Alias;
		int Oldds, PageCount;
		string Group;
        string strLoginId;

	#endregion

	#region			  *** Page Load Event ***
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Each button disables itself in the browser and then posts back through the generated
            // postback call, since a disabled button would not submit itself; this stops repeated
            // clicks from sending repeat requests.
            btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());  
			
			connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            strLoginId = (string)(Session["LoginId"]);


			if(!Page.IsPostBack)
			{
                                       
				//Setting visibility of navigators to false on first loading
				navigatorSetting(false);

				//Setting the page size-based on Customer_Master RowCount
				int CountRow = Convert.ToInt32(Session["RowCount"]);

				// A missing RowCount converts to 0, which turns paging off.
				if(CountRow > 0) 
				{
					//Enable Paging
					grdCustomerClass.AllowPaging=true;
					// PageSize is kept in view state, which is why it is set only on the first
					// load.
					grdCustomerClass.PageSize = CountRow;
				}
				else
				{
					grdCustomerClass.AllowPaging=false;
				}
			}
            ///********xml access starts******/

            System.Xml.XmlTextReader xtr1 = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML")); // This XML file is the source of tree.
            // Whitespace-only text is skipped, so indentation in the file does not become list
            // entries.
            xtr1.WhitespaceHandling = WhitespaceHandling.None;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(xtr1); // Load XML file from XmlTextReader object.
            xtr1.Close();
            // Create a node
            System.Xml.XmlNode nod1 = doc.DocumentElement;
            // The role file is read on every request, including postbacks, before the export
            // buttons are checked.
            AddWithChildren(nod1, 1);


            // A button is enabled only when an item's text equals its permission string exactly;
            // otherwise the button keeps its markup setting.
            foreach (System.Web.UI.WebControls.ListItem li in lbNodes.Items)
            {

                switch (li.ToString())
                {


                    case "CustomerClass2 - ExportToExcel":
                        Export.Enabled = true;
                        break;


                    case "CustomerClass2 - ExportToText":
                        Text.Enabled = true;
                        break;

                    default:
                        break;
                }
            }
            ///********xml access ends******/
		}

        /// <summary>
        /// Walks the XML depth first, adding every node whose Value is not null, such as text,
        /// comment or CDATA nodes, to lbNodes in document order; element nodes have a null Value
        /// and only pass the walk on to their children.
        /// </summary>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {

            String str = new String(' ', 2 * intLevel);

            if (xnod.Value != null)
            {
                String strVal = xnod.Value;
                strVal = strVal;
                lbNodes.Items.Add(strVal);
            }

            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                System.Xml.XmlNamedNodeMap mp = xnod.Attributes;
                foreach (System.Xml.XmlNode xn1 in mp)
                {
                }

                if (xnod.HasChildNodes)
                {
                    for (System.Xml.XmlNode xn2 = xnod.FirstChild; xn2 != null; xn2 = xn2.NextSibling)
                    {
                        AddWithChildren(xn2, intLevel + 1);
                    }
                }
            }
        }
		#endregion

		#region					*** Control Events ***

		#region				    *** Override OnInit() ***

		/// <summary>
		/// Wires the handlers, including Page_Load, before base.OnInit so they are attached before
		/// the matching events fire.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);			
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Export.Click += new System.EventHandler(this.Export_Click);
			this.Text.Click += new System.EventHandler(this.Text_Click);
			this.grdCustomerClass.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdCustomerClass_ItemCommand);
			this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);  
			this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
			this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region			      *** Search Button ***
		/// <summary>
		/// Runs a fresh search from the two text boxes, always starting at the first page, and
		/// records the filter text under the session key that Export_Click reads.
		/// </summary>
		private void btnSearch_Click(object sender, System.EventArgs e)
		{
            Session.Remove("CustomerClass2Criteria");
			Name = txtName.Text;
			Alias = txtAlias.Text;
			Group = "CUSTOMERCLASS2";
            grdCustomerClass.DataSource = customerClass.Search(connectionString, Name, Alias, Group); 
			// The page index is reset before DataBind, since a paged DataGrid throws when the
			// index is not below the new page count, for example index 4 against a two-page
			// result.
			grdCustomerClass.CurrentPageIndex = 0;
			Session["CustClassPgIndex"] = 0;
			grdCustomerClass.DataBind();

            objGen.GetFilterString(Name, Alias, "CustomerClass2Criteria");
      
            btnSelectedRecord.Visible = true;	
			// Items holds only the rows of the current page; zero means the search found nothing,
			// and the navigators and exports are hidden.
			if(grdCustomerClass.Items.Count != 0) 
			{
				//make visibility of nevigator to true
				navigatorSetting(true);
			} 
			else 
			{
				//make visibility of nevigator to false
				navigatorSetting(false);
			}
            // The search runs again to fill Session["ds"], which the navigators, exports and
            // refresh logic read; Session["CustClassPgCount"] and Session["Pages"] are not reset
            // here.
            Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group); 
		}
		#endregion

		#region			     *** Add New Item ***
		/// <summary>
		/// Any command raised inside the grid opens AddNew.aspx in a popup for that row's
		/// CommandArgument. The argument is URL-encoded and then JavaScript-encoded because it
		/// lands inside a single-quoted script string, and Response.Write places the script ahead
		/// of the page markup.
		/// </summary>
		private void grdCustomerClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			//declaring porperties which pass value to other browser window
			string  script = "AddNew.aspx?Group=CUSTOMERCLASS2&ID="+HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Convert.ToString(e.CommandArgument)));

            string window = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href='" + script + "';" + "mywin.focus();</script>";
	
			
			Response.Write(window);
			   
		}
		#endregion

		#region			   *** TextBox Name Changed ***
		private void txtName_TextChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region		     *** Left,Middle & Right Navigation ***

        #region			*** dgLeftNav_Command  ***

		private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			try
			{
                // ErrorLocation and ErrorPosition record in session how far the handler got, as
                // breadcrumbs for error reporting.
                Session["ErrorLocation"] = "CustomerClass2, dgLeftNav_Command Function";
                Session["ErrorPosition"] = "Before DataBinding";


                // CommandArgument must be a boxed int; anything else throws at the cast and is
                // only logged.
                grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
                grdCustomerClass.DataSource = Session["ds"];
                grdCustomerClass.DataBind();

                Session["ErrorPosition"] = "After DataBinding";

                // These values feed btnSelectedRecord_Click. Pages is page count times the rows on
                // the page just shown: 23 rows at 10 per page give 30 when a full page is shown
                // but 9 when the last page of 3 is shown.
                Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                Session["CustClassPgCount"] = grdCustomerClass.PageCount;
                Session["OldDataSet"] = grdCustomerClass.Items.Count;

                PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;

                Session["ErrorPosition"] = "After Storing To Session";
			}
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerClass2, dgLeftNav_Command Function", ex.ToString());
            }
		}


        #endregion

        #region			*** dgCenterNav_Command  ***

		/// <summary>
		/// Same steps as dgLeftNav_Command, with its own log label.
		/// </summary>
		private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
            try
            {
                Session["ErrorLocation"] = "CustomerClass2, dgCenterNav_Command Function";
                Session["ErrorPosition"] = "Before DataBinding";

		        grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
		        grdCustomerClass.DataSource = Session["ds"];
		        grdCustomerClass.DataBind();

                Session["ErrorPosition"] = "After DataBinding";

                Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                Session["CustClassPgCount"] = grdCustomerClass.PageCount;
                Session["OldDataSet"] = grdCustomerClass.Items.Count;

                PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;

                Session["ErrorPosition"] = "After Storing To Session";
            }

            catch (Exception ex)
            {
                exp.WriteToLog("CustomerClass2, dgCenterNav_Command Function", ex.ToString());
            }
		}

        #endregion

        #region			*** dgRightNav_Command   ***

		/// <summary>
		/// Same steps as dgLeftNav_Command, with its own log label.
		/// </summary>
		private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
            try
            {
                Session["ErrorLocation"] = "CustomerClass2, dgRightNav_Command Function";
                Session["ErrorPosition"] = "Before DataBinding";

                grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
                grdCustomerClass.DataSource = Session["ds"];
                grdCustomerClass.DataBind();

                Session["ErrorPosition"] = "After DataBinding";

                Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                Session["CustClassPgCount"] = grdCustomerClass.PageCount;
                Session["OldDataSet"] = grdCustomerClass.Items.Count;

                PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;

                Session["ErrorPosition"] = "After Storing To Session";
            }

            catch (Exception ex)
            {
                exp.WriteToLog("CustomerClass2, dgRightNav_Command Function", ex.ToString());
            }
		}

        #endregion

		#endregion

		#region				 *** Local Function ***
		/*Purpose To set the visibilty of the Left,middle,and Right nevigators*/
		private void navigatorSetting(bool bVal) 
		{
			// The export buttons share the navigators' visibility, so exports are offered only
			// while the grid shows rows.
			dgCenterNav.Visible = bVal;
			dgLeftNav.Visible = bVal;
			dgRightNav.Visible = bVal;           
			this.Export.Visible = bVal;
			this.Text.Visible = bVal;
		}
		#endregion


		#region				*** Btn Reset Click ***

		/// <summary>
		/// Clears the boxes and the grid but leaves Session["ds"] and the paging values, so a later
		/// export still sees the last search.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
            txtName.Text ="";
            txtAlias.Text ="";
            grdCustomerClass.DataSource = null;
            grdCustomerClass.DataBind();
             navigatorSetting(false);
            btnSelectedRecord.Visible = false;	
		}

		#endregion

		#region  "			    *** Export Button ***"

		private void Export_Click(object sender, System.EventArgs e)
		{
			string strValue = "";

            string strExport = string.Empty;
            string strSaveFilePath = string.Empty;
            string strScript = string.Empty;

            // The file name joins the session user name, a fixed label and a timestamp whose hh
            // part is a 12-hour clock; a file already at that path is deleted first, so AppendText
            // starts an empty file.
            strExport = (string)Session["UserName"] + "_CustomerClass2Master_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strSaveFilePath = Server.MapPath(strExport);
            if (File.Exists(strSaveFilePath))
            {
                File.Delete(strSaveFilePath);
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            // The workbook text is built from the stored criteria string and Session["ds"], which
            // must hold a DataSet from an earlier search.
            strValue = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["CustomerClass2Criteria"], "", "", (DataSet)Session["ds"], true, true);
            StreamWriter sw1 = File.AppendText(strSaveFilePath);

            sw1.WriteLine(strValue);
            sw1.Close();

            // Session["IsExcel"] must be set, and its text must be True or False for
            // Convert.ToBoolean.
            bool flagExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
            if (flagExcel)
            {
                objGen.SaveAsExcel(strSaveFilePath);
            
            }

            // The popup opens the saved file by its name relative to this page, the same folder
            // MapPath resolved.
            strScript = "<script language=JavaScript>window.open('" + strExport + "','CustomerClass2Master','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key check keeps a second registration in the same request from adding another
            // popup script.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

        }

		#endregion

		#region        *** Export To Text ***

		/// <summary>
		/// Sends Session["ds"] as a text download named CustomerClass2.txt: the response is
		/// cleared, marked as an attachment, written and ended, so no page markup follows the data.
		/// </summary>
		private void Text_Click(object sender, System.EventArgs e)
		{
			//Clears the stream of data
			string strExpFileName = "CustomerClass2.txt";
			string strExpHeading = "Customer Class";
			string strType = "text";
			string strExpValue = "";
			Export toText = new Export();
			Response.Clear();
			Response.AddHeader("content-disposition","attachment;filename=" + strExpFileName);
			Response.Charset = "";
			Response.ContentType = "application/vnd." + strType;

			strExpValue = toText.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strExpHeading, "", "", "", (DataSet)Session["ds"], true, true);
			Response.Write(strExpValue); 
			Response.End();
			this.Export.Attributes.Add("onclick","self.close()");
		}

		#endregion

		#region			  *** Btn Selected Record click ***

		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{

            try
            {
                Session["ErrorLocation"] = "CustomerClass2, BtnSelectedRecord_Click";

                Name = txtName.Text;
                Alias = txtAlias.Text;
                Group = "CUSTOMERCLASS2";

                Session["ErrorPosition"] = "Before Creating DataSet Object";

                DataSet ds = customerClass.Search(connectionString, Name, Alias, Group);

                Session["ErrorPosition"] = "After Creating DataSet Object";

                // The refreshed DataSet must contain a table named subgroupmaster; otherwise the
                // row count below throws and the error is only logged.
                grdCustomerClass.DataSource = ds.Tables["subgroupmaster"];

                Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";
                Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

                int SessionSelect = Convert.ToInt32(Session["SessiondsSELECT"]);
                // Page index, rows per page and page count come from session as set by the last
                // search or navigation; a missing value reads as 0.
                int CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                int RowPerPage = Convert.ToInt32(Session["RowCount"]);
                int CustClassPageCount = Convert.ToInt32(Session["CustClassPgCount"]);
                int LastPgIndex = CustClassPageCount - 1;
                int SessionSelectPage = 0;


                // Keeps the remainder below from dividing by zero when paging is off.
                if (RowPerPage == 0)
                {
                    SessionSelectPage = 0;
                }
                else
                {
                    SessionSelectPage = SessionSelect % RowPerPage;
                }


                int Pages = Convert.ToInt32(Session["Pages"]);


                // Chooses a page that still exists after the data changed: fewer rows than one
                // page shows page 0, a page before the last is kept, and a nonzero remainder keeps
                // the current index.
                if (SessionSelect < RowPerPage)
                {
                    grdCustomerClass.CurrentPageIndex = 0;
                    grdCustomerClass.DataBind();

                }
                else if (CurrentPageIndex < LastPgIndex)
                {

                    grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdCustomerClass.DataBind();
                }

                else if (SessionSelectPage == 0)
                {


                    // An exact multiple of the page size means the last page may have emptied. For
                    // example, 10 per page, three pages before, now 20 rows, on index 2 with Pages
                    // 3: 20 differs from 3, so index 1 is shown.
                    int LessOneIndex = CurrentPageIndex - 1;

                    if (LessOneIndex < 0)
                    {
                        grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                        grdCustomerClass.DataBind();
                    }

                    else if (SessionSelect == Pages)
                    {
                        // The row count equals Pages when the last page seen was full and still
                        // is, so the index stays; for example 30 rows at three pages of 10, viewed
                        // on index 2.
                        grdCustomerClass.CurrentPageIndex = CurrentPageIndex;
                        grdCustomerClass.DataBind();
                        Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                    }

                    else
                    {
                        grdCustomerClass.CurrentPageIndex = (CurrentPageIndex - 1);
                        grdCustomerClass.DataBind();
                        Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                    }
                }

                else
                {

                    grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdCustomerClass.DataBind();

                }


                if (grdCustomerClass.Items.Count != 0)
                {

                    //make visibility of nevigator to true
                    navigatorSetting(true);

                }
                else
                {
                    
                    //make visibility of nevigator to false
                    navigatorSetting(false);

                }

                Session["ErrorLocation"] = "Before Setting DataSet To Session";
                // Session["ds"] is replaced by a third search so later navigation and exports use
                // the refreshed data.
                Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
                Session["ErrorLocation"] = "After Setting DataSet To Session";

            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerClass Class, BtnSelectedRecord_Click", ex.ToString());
            }
		}

		#endregion

		#endregion
	}
