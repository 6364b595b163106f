/*
 * Lets a user search division records, page through them, export them, and open a popup to add
 * one. On every request, Page_Load reads the login's role-access XML into the hidden lbNodes list,
 * and matching entries in it enable the two export buttons. Search queries Brands with the entered
 * division and alias plus the session's item-classification filter, binds dgDivision, and keeps
 * the DataSet in Session["ds"]. Export_Click and Text_Click read that DataSet back, so a search
 * must come first. The navigator handlers store page index, page count and row totals in session,
 * and btnSelectedRecord_Click uses them to choose which page to show after re-querying.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Xml;
using System.IO;

	public partial class Division : System.Web.UI.Page
	{

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.WebControls.Label lblDivision;
		protected System.Web.UI.WebControls.TextBox txtDivision;
		protected System.Web.UI.WebControls.Label lblAlias;
		protected System.Web.UI.WebControls.TextBox txtDivisionAlias;
		protected System.Web.UI.WebControls.Button btSearch;
		protected System.Web.UI.WebControls.Button btReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.Button Export;
		protected System.Web.UI.WebControls.Button Text;
		protected System.Web.UI.WebControls.DataGrid  dgDivision;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		protected System.Web.UI.WebControls.ListBox lbNodes;
        /// <summary>
        /// Data access used by Search (SearchDivisionWise) and by btnSelectedRecord_Click (Search);
        /// both read the "subgroupmaster" table of the returned DataSet.
        /// </summary>
        Brands brands = new Brands();
        private GenClass objGen = new GenClass();

		/// <summary>
		/// Scratch values used only to compute Session["Pages"] in the navigator handlers.
		/// </summary>
		private int Oldds,PageCount;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        private String strLoginId, connectionString;

        private void Page_Load(object sender, System.EventArgs e)
		{
            // The client handler disables the button and then fires the postback itself through
            // the generated event reference, so the server click event still runs but a second
            // click cannot be sent while the request is pending.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

			strLoginId			= (string)Session["LoginId"];

            int intRowCnotMntDiv;

            if (!IsPostBack)
			{
			    //Row count settings
			    navigatorsetting(false);

                // Session["RowCount"] is the page size; a missing value converts to 0, which turns
                // paging off instead of failing.
                intRowCnotMntDiv = System.Convert.ToInt32(Session["RowCount"]);
				if(intRowCnotMntDiv >0) 
				{
					dgDivision.AllowPaging = true;
					dgDivision.PageSize = intRowCnotMntDiv;
				}
				else
				{	
					dgDivision.AllowPaging = false;
				}
			}

			// The role file is re-read on every request, postbacks included, from treeimgs under
			// the login id; if the file is missing, Load throws and the page fails.
			XmlTextReader objTextReader = new XmlTextReader(Context.Server.MapPath("treeimgs\\"+strLoginId+"RoleAccess.XML"));
			objTextReader.WhitespaceHandling = WhitespaceHandling.None;
			XmlDocument objXMLDoc = new XmlDocument();
			objXMLDoc.Load(objTextReader);
			objTextReader.Close();
			System.Xml.XmlNode objXMLNode = objXMLDoc.DocumentElement;
            // Starts at the document element with level 1; the recursion fills lbNodes with every
            // text value below it.
            AddWithChildren(objXMLNode,1);

			
			// ListItem.ToString returns the item text, so each permission must match these labels
			// exactly; only entries found here enable the export buttons.
			foreach (ListItem li in lbNodes.Items)
			{
				switch(li.ToString())
				{
					case "Division - ExportToExcel":
						Export.Enabled = true;
						break;

					case "Division - ExportToText":
						Text.Enabled = true;
						break;

				}
			}

			
		}

		/// <summary>
		/// Walks the XML tree depth first, adding the Value of any node that has one (text and
		/// similar nodes; elements have none) to lbNodes in document order, and recursing only
		/// through element nodes. For example, &lt;R&gt;&lt;M&gt;Division -
		/// ExportToText&lt;/M&gt;&lt;/R&gt; adds the single item "Division - ExportToText".
		/// </summary>
		private void  AddWithChildren (XmlNode xnod, int intLevel)
		{	
			XmlNode childNode;
			if( xnod.Value != null)
			{
				string stringMyDiv1	= xnod.Value;
				lbNodes.Items.Add(stringMyDiv1);
			}

			if(xnod.NodeType == XmlNodeType.Element)
			{
				if(xnod.HasChildNodes)
				{
	                // Siblings are followed through NextSibling so every child is visited once,
	                // each at intLevel + 1.
	                childNode = xnod.FirstChild;

	                while (childNode != null)

	                {
	                    AddWithChildren(childNode, intLevel + 1);
	                    childNode = childNode.NextSibling;
	                }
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
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.Export.Click += new System.EventHandler(this.Export_Click);
			this.Text.Click += new System.EventHandler(this.Text_Click);
			this.dgDivision.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDivision_ItemCommand);
			this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
			this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        /// <summary>
        /// Shows or hides all three pagers and both export buttons together, so nothing can be
        /// exported or paged while the grid is empty.
        /// </summary>
        public void navigatorsetting(bool Value)
        { //Row count settings
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;

            Export.Visible = Value;
            Text.Visible = Value;
        }

        private void btSearch_Click(object sender, System.EventArgs e)
        {
            // A new search always starts at the first page; without this reset, a page index left
            // from an earlier, longer result could point past the end of the new one.
            dgDivision.CurrentPageIndex = 0;
            Session["DivPgIndex"] = 0;
            Search(); btnSelectedRecord.Visible = true;
        }

		/// <summary>
		/// Callers set dgDivision.CurrentPageIndex before calling, and the bind below uses it.
		/// Session["ItemClassificationCriteria"] must be present, because ToString is called on it
		/// directly; its double quotes are turned into single quotes before it is passed on.
		/// </summary>
		public void Search()
		{
            connectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");
            
            //Selection Criteria String
            Session.Remove("DivisionCriteria");
            //End Selection Criteria String

			string strDivision = txtDivision.Text;
            string strDivisionAlias = txtDivisionAlias.Text;
			string strGroup = "DIVISION";

            // The group is fixed to "DIVISION", so only division rows are searched.
            DataSet dsDivision = brands.SearchDivisionWise(connectionString, strDivision, strDivisionAlias, strGroup, Session["ItemClassificationCriteria"].ToString().Replace("\"", "'"));

            dgDivision.DataSource = dsDivision.Tables["subgroupmaster"]; 
			dgDivision.DataBind();

			//Selection Criteria String
			objGen.GetFilterString(strDivision, strDivisionAlias, "DivisionCriteria");
			//End Selection Criteria String
	 
			if(dgDivision.Items.Count!=0)
			{
				//Row count settings

                navigatorsetting(true);
			}
			else
			{
                navigatorsetting(false);
			}

			// Export_Click, Text_Click and every later export use this stored DataSet, not the
			// grid.
			Session["ds"] = dsDivision;
		}

		/// <summary>
		/// Clears the inputs and unbinds the grid; hiding the pagers and export buttons keeps them
		/// consistent with the empty grid.
		/// </summary>
		private void btReset_Click(object sender, System.EventArgs e)
		{
			txtDivision.Text = "";
			txtDivisionAlias.Text = "";
			dgDivision.DataSource = null;	
			dgDivision.DataBind();

            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
        }


		private void dgDivision_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName =="Add")
			{
				// The row's CommandArgument becomes the ID in the popup's query string.
				string popupUrl = "AddNew.aspx?Group=DIVISION&ID=" + e.CommandArgument;
				// The script is written straight into the response, so the popup opens when the
				// browser renders the postback reply.
				string Script1 = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=280,top=220');mywin.location.href='"+ popupUrl + "';mywin.focus();</script>";
				Response.Write(Script1);
			}
		}

		/// <summary>
		/// Runs the search again at the requested page and then records the state that
		/// btnSelectedRecord_Click relies on: current page index, total page count and the number
		/// of rows on the page shown.
		/// </summary>
		private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgDivision.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["DivPgIndex"]	= dgDivision.CurrentPageIndex;
			Session["DivPgCount"]   = dgDivision.PageCount ;
			Session["OldDataSet"]   = dgDivision.Items.Count;
			
			PageCount		= System.Convert.ToInt32(Session["DivPgCount"]);
			Oldds			= System.Convert.ToInt32(Session["OldDataSet"]);
			
			// Pages is page count times rows on the current page. With page size 10 and 25 rows,
			// page index 0 gives 3 * 10 = 30, while the last page index 2 gives 3 * 5 = 15.
			Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Same steps as DataGridNavigator1_Command, for the second pager.
		/// </summary>
		private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgDivision.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["DivPgIndex"]	= dgDivision.CurrentPageIndex;
			Session["DivPgCount"]   = dgDivision.PageCount ;
			Session["OldDataSet"]   = dgDivision.Items.Count;

			PageCount		= System.Convert.ToInt32(Session["DivPgCount"]);
			Oldds			= System.Convert.ToInt32(Session["OldDataSet"]);
			
			Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Same steps as DataGridNavigator1_Command, for the third pager.
		/// </summary>
		private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			dgDivision.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			Session["DivPgIndex"]	= dgDivision.CurrentPageIndex;
			Session["DivPgCount"]   = dgDivision.PageCount ;
			Session["OldDataSet"]   = dgDivision.Items.Count;

			PageCount		= System.Convert.ToInt32(Session["DivPgCount"]);
			Oldds			= System.Convert.ToInt32(Session["OldDataSet"]);
			
			Session["Pages"] = PageCount * Oldds;
		}

		/// <summary>
		/// Builds an HTML table through Export_Master_Excel from Session["ds"] and the stored
		/// criteria, writes it to a file named from the user name and a timestamp, optionally
		/// converts it when Session["IsExcel"] is true, and opens the file in a new browser window.
		/// </summary>
		private void Export_Click(object sender, System.EventArgs e)
		{
			Export exp			= new Export();
			string strHTMLString		= "";
			String strPhyFilePath	= string.Empty;
			string strFileName		= string.Empty;
			string strURLLink		= string.Empty;

            // Parsing DateTime.Now.ToString() back drops the sub-second part, so the name changes
            // at most once per second, and hh gives a 12-hour clock.
            strFileName = (string)Session["UserName"] + "_DivisionMaster_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
			strPhyFilePath		= Server.MapPath(strFileName);

			// Deleting first matters because AppendText below would otherwise add the new content
			// to the end of an existing file of the same name.
			if (System.IO.File.Exists(strPhyFilePath))
			{
				System.IO.File.Delete(strPhyFilePath);
			}

			System.IO.StringWriter sw				= new System.IO.StringWriter();
			System.Web.UI.HtmlTextWriter htmlWriter	= new System.Web.UI.HtmlTextWriter(sw);
			strHTMLString = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (String)Session["DivisionCriteria"], "", "", (DataSet)Session["ds"], true, true);

			System.IO.StreamWriter swExcel = System.IO.File.AppendText(strPhyFilePath);
			swExcel.WriteLine(strHTMLString);
			swExcel.Close();


			// Session["IsExcel"] must be set; ToString on a missing value throws here after the
			// file has already been written.
			bool bResult = System.Convert.ToBoolean(Session["IsExcel"].ToString());
			
			if(bResult)
				objGen.SaveAsExcel(strPhyFilePath);

			strURLLink		= "<script language=JavaScript>window.open('" + strFileName + "','DivisionMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

			// The fixed key means only one such startup script is added per response.
			if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
				ClientScript.RegisterStartupScript(GetType(), "clientScript", strURLLink);
			}	
		}

		/// <summary>
		/// Sends the stored DataSet as a text attachment named Division.txt in place of the page,
		/// clearing any buffered output first.
		/// </summary>
		private void Text_Click(object sender, System.EventArgs e)
		{
			string strFileName			= "Division.txt";
			string strExportMode		= "DIVISION";
			string strContentType		= "text";
			Export exp					= new Export();
			Response.Clear();
			Response.AddHeader("content-disposition", "attachment;filename="+strFileName);
			Response.Charset				= "";
			Response.ContentType			= "application/vnd."+strContentType;
			string stringWrite				= "";
			stringWrite						= exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strExportMode , "", "", "", (DataSet)Session["ds"], true, true);
			Response.Write(stringWrite);
			// Ends the response, so nothing of the normal page is rendered after the file.
			Response.End();
			
			Export.Attributes.Add("onclick","self.close()");
		}

        /// <summary>
        /// Reloads the division rows through brands.Search and picks a page index from the session
        /// values saved by the navigators, so the grid is not bound at a page index beyond its last
        /// page.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            connectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");

            string strDivision = txtDivision.Text;
            string strDivisionAlias = txtDivisionAlias.Text;
            string strGroup = "DIVISION";

            DataSet dsDivision = brands.Search(connectionString, strDivision, strDivisionAlias, strGroup);

            dgDivision.DataSource = dsDivision.Tables["subgroupmaster"];

            Session["SessiondsSELECT"] = dsDivision.Tables["subgroupmaster"].Rows.Count;

            int intdsRecCount = System.Convert.ToInt32(Session["SessiondsSELECT"]);

            int Pageindx = System.Convert.ToInt32(Session["DivPgIndex"]);
            int Recordcnt = System.Convert.ToInt32(Session["RowCount"]);
            int Totalpgcnt = System.Convert.ToInt32(Session["DivPgCount"]);
            // Index of the last page seen at the last navigation.
            int MntPgCnt = Totalpgcnt - 1;
            int sa;
            if (Recordcnt == 0)
            {
                sa = 0;
            }
            else
            {
                // Remainder of rows over page size; a page size of 0 (paging off) is given
                // remainder 0 so there is no division by zero.
                sa = intdsRecCount % Recordcnt;
            }
            int Pagecng = System.Convert.ToInt32(Session["Pages"]);

            //if Selected records less than row count
            if (intdsRecCount < Recordcnt)
            {
                dgDivision.CurrentPageIndex = 0;
                dgDivision.DataBind();
            }

            //If Selected records greater than page index value 
            else if (Pageindx < MntPgCnt)
            {
                dgDivision.CurrentPageIndex = System.Convert.ToInt32(Session["DivPgIndex"]);
                dgDivision.DataBind();
            }

            //If Selected records equal to page index value but Remainder is equal to zero
            else if (sa == 0)
            {
                int rest1 = Pageindx - 1;

                if (rest1 < 0)
                {
                    dgDivision.CurrentPageIndex = System.Convert.ToInt32(Session["DivPgIndex"]);
                    dgDivision.DataBind();
                }

                else if (intdsRecCount == Pagecng)
                {
                    dgDivision.CurrentPageIndex = Pageindx;
                    dgDivision.DataBind();
                    Session["DivPgIndex"] = dgDivision.CurrentPageIndex;
                }

                else
                {
                    dgDivision.CurrentPageIndex = Pageindx - 1;
                    dgDivision.DataBind();
                    Session["DivPgIndex"] = dgDivision.CurrentPageIndex;
                }
            }

            //Otherwise stay on the same page index
            else
            {
                dgDivision.CurrentPageIndex = System.Convert.ToInt32(Session["DivPgIndex"]);
                dgDivision.DataBind();
            }

            if (dgDivision.Items.Count != 0)
            {
                //Row count settings
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            Session["ds"] = dsDivision;
        }
    }
