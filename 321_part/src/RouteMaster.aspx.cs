/*
 * Lets a user search route records by name or alias, page through the matches in a grid, and
 * export the last result set to a spreadsheet file or a text download. Each search binds
 * dgRouteMaster and stores its DataSet in Session["ds"], which both export handlers read, so an
 * export reflects the most recent query. The three navigators rerun Search at the requested page
 * and record page figures in session keys that btnSelectedRecord_Click later uses to pick a page
 * after the result set shrinks. Export buttons are switched on when the user's role-access XML
 * lists the matching entries.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc; 
using System.Configuration;
using System.IO;
using System.Xml;
using Smile.net;

    /// <summary>
	///		Route Master  
    ///     To Maintain all the Routes in the Route Master form.
	/// </summary>
	public class RouteMaster : System.Web.UI.Page 
	{
		
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        #region VariableDeclaration
            //To Declare Connection String
            private string connectionString;
            //To Check the Record Count After Delete or Cancel
            private int Oldds;
            //To Declare Page Count
            private int PageCount;
            //To Declare DataSet 
			private DataSet ds;
            //To Declare the LoginId
			private string strLoginId;        
        #endregion

        #region Declaration

			//Declare Brands Class
			Brands brands = new Brands();
            // To Declare the Export Class
            Export exp = new Export();
            //To Declare the General Class
            GenClass objGen = new GenClass();
            protected System.Web.UI.WebControls.Label lblName;
            protected System.Web.UI.WebControls.TextBox txtName;
            protected System.Web.UI.WebControls.Label lblAlias;
            protected System.Web.UI.WebControls.TextBox txtAlias;
            protected System.Web.UI.WebControls.Button btSearch;
            protected System.Web.UI.WebControls.Button btReset;
            protected System.Web.UI.WebControls.Button btnSelectedRecord;
            protected System.Web.UI.WebControls.Button Export;
            protected System.Web.UI.WebControls.Button Text;
            protected System.Web.UI.WebControls.DataGrid dgRouteMaster;
            protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
            protected DataGridNavigator DataGridNavigator2;
            protected DataGridNavigator DataGridNavigator1;
        protected DataGridNavigator DataGridNavigator3;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        #endregion

        /// <summary>
        /// Hides the base Profile and ApplicationInstance with typed versions cast from the current
        /// context, so callers reach DefaultProfile and global_asax members without casting.
        /// </summary>
        new protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        new protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }
        /// <summary>
		/// To Define the On page Load event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // To disable the Double and Multiple Clicks
            btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btnSelectedRecord, "").ToString());
            // Like btnSelectedRecord above, each button is disabled in the browser on click and
            // then posts back through the generated postback reference, because a disabled button
            // would not submit by itself; this keeps repeated clicks from firing the handler
            // twice.
            this.Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());
            // The login id names the role-access file loaded below, and is read on every request,
            // postbacks included.
            strLoginId = (string)Session["LoginId"];

            int RowCount;
            // Paging is set only on the first request; AllowPaging and PageSize then carry across
            // postbacks in the grid's view state.
            if (!(Page.IsPostBack))
            {
                //To Set the visibility of Navigator can be false while page load
                navigatorsetting(false);
                //To restrict the Grid to display the configured number of records in a Page
                RowCount = System.Convert.ToInt32(Session["RowCount"]);
                // Session["RowCount"] is the configured page size; Convert.ToInt32 turns a missing
                // value into 0, which switches paging off and shows every row on one page.
                if (RowCount > 0)
                {
                    dgRouteMaster.AllowPaging = true;
                    dgRouteMaster.PageSize = RowCount;
                }
                else
                {
                    dgRouteMaster.AllowPaging = false;
                }
                
            }
            //To Load the Menu Tree
            XmlTextReader xmlreader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // The file is read from treeimgs under the application, named by login id plus
            // RoleAccess.XML, and a missing file makes the load throw out of Page_Load. Whitespace
            // nodes are skipped and external resolution is off, so only the document's own nodes
            // are walked.
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            xmlreader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlreader);
            xmlreader.Close();
            XmlNode nod = doc.DocumentElement;
            // Flattens the tree's text values into lbNodes, which the loop below scans for
            // permission strings.
            AddWithChildren(nod, 1);
            foreach (ListItem lb in lbNodes.Items)
            {
                // Matching is exact on the item text, so an entry must read exactly like a case
                // label to switch on that export.
                switch (lb.ToString())
                {
                    case "Route - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Route - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }
        }
        //To Obtain the Menu Items from xml
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            // Walks the tree depth-first: a node with a Value (a text node, for instance, while
            // elements have none) is added to lbNodes, and only element nodes are descended into,
            // so attributes are never visited. For an element holding the text Route -
            // ExportToText, the element adds nothing and its text child adds that string.
            if (xnod.Value != null)
                lbNodes.Items.Add(xnod.Value);
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    for (System.Xml.XmlNode nodChild = xnod.FirstChild; nodChild != null; nodChild = nodChild.NextSibling)
                    {
                        AddWithChildren(nodChild, intLevel + 1);
                    }

                }
            }

        }
        /// <summary>
        /// To Find the Particular Record  
        ///     
        /// </summary>

        protected void btSearch_Click(object sender, EventArgs e)
        {
            // Resets to the first page so a new search never opens on a page index left over from
            // earlier results.
            dgRouteMaster.CurrentPageIndex = 0;
            Search();
            btnSelectedRecord.Visible = true;
        }

        /// <summary>
        /// Builds a LIKE query from the two search boxes, binds the grid at its current page index
        /// and saves the DataSet for exports and paging; only ODBC errors are caught and logged,
        /// others propagate.
        /// </summary>
        public void Search()
        {
            try
            {
                //To get the connection String from web.config
                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                //To Search the Particular Record

                DataSet ds;

                string sqlStr = "select * from RouteMaster ";
                // Name and alias filters are joined with OR, so a row matching either box is
                // returned, and with both boxes empty every row is listed. Single quotes are
                // doubled to keep the text inside its literal: O'Hara becomes '%O''Hara%'.
                if (txtName.Text != "")
                {
                    sqlStr = sqlStr + " where Name like '%" + txtName.Text.Replace("'", "''") + "%'";

                }
                if (txtAlias.Text != "" && txtName.Text != "")
                {
                    sqlStr = sqlStr + " or Alias like '%" + txtAlias.Text.Replace("'", "''") + "%'";

                }
                // With only an alias given, the alias condition must open the WHERE clause itself,
                // since no name condition precedes it.
                if (txtAlias.Text != "" && txtName.Text == "")
                {
                    sqlStr = sqlStr + " where Alias like '%" + txtAlias.Text.Replace("'", "''") + "%'";

                }
                // This local ds shadows the page field, so Search never changes the field that
                // btnSelectedRecord_Click uses.
                ds = objGen.FillCombo(connectionString, "", sqlStr);

                dgRouteMaster.DataSource = ds.Tables[0];
                dgRouteMaster.DataBind();


                // ErrorPosition records how far the request got, as a breadcrumb for error
                // reporting.
                Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
                // Navigators and export buttons are shown only when the bound page has rows.
                if (dgRouteMaster.Items.Count != 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }

                Session["ds"] = ds;
            }

            catch (OdbcException Ex)
            {
                exp.WriteToLog("Route Search Function", Ex.ToString());
            }
        }

        /// <summary>
        /// To Make all the fields empty
        ///      
        /// </summary>
        protected void btReset_Click(object sender, System.EventArgs e)
        {
            //To clear the Search table Field
            txtName.Text = "";
            txtAlias.Text = "";
            
            // Binding null empties the grid; hiding the navigators also hides both export buttons.
            dgRouteMaster.DataSource = null;
            dgRouteMaster.DataBind();
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
        }
        /// <summary>
        /// Reruns the search and then picks a page so the user stays near the page they were on,
        /// even when fewer rows match than when the navigator handlers stored the paging figures.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
            try
            {
                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                string sqlStr;
                sqlStr = "select * from RouteMaster ";
                if (txtName.Text != "")
                {
                    sqlStr = sqlStr + " where Name like '%" + txtName.Text.Replace("'", "''") + "%'";

                }
                if (txtAlias.Text != "")
                {
                    // Same filter as Search, in one expression: the alias clause follows a name
                    // clause with OR, and opens with WHERE otherwise.
                    sqlStr = sqlStr + (txtName.Text != "" ? " or" : " where") + " Alias like '%" + txtAlias.Text.Replace("'", "''") + "%'";

                }


                //To Return DataSet Based on in put string
                ds = objGen.FillCombo(connectionString, "", sqlStr);
                //To Diaplay the DataSet to the Grid
                dgRouteMaster.DataSource = ds.Tables[0];
                // The new row count is passed through session to the page choice below.
                Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;


            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("btnSelectedRecord_Click() Function", Ex.ToString());
            }
            // These come from the last navigator click. Example: page size 10, user on index 2 of
            // 3 pages holding 1 row gives BrandPgIndex 2, BrandPgCount 3 and Pages 3 (page count
            // times rows on that page).
            int ddsSelRows = System.Convert.ToInt32(Session["SessiondsSELECT"]);
            int CurIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
            int CurRow = System.Convert.ToInt32(Session["RowCount"]);
            int PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
            int TotPg = PageCount - 1;
            int constId;
            if (CurRow == 0)
            {
                constId = 0;
            }
            else
            {
                // constId is the number of rows on a partly filled last page and 0 when rows fill
                // whole pages; a page size of 0 (paging off) is kept out of the modulo.
                constId = ddsSelRows % CurRow;
            }
            int Pages = System.Convert.ToInt32(Session["Pages"]);
            // Traced with the example above after one row goes: 20 is not below 10, index 2 is not
            // before last index 2, 20 % 10 is 0, temp is 1 and 20 differs from Pages 3, so the
            // grid moves to index 1, as index 2 no longer exists.
            if (ddsSelRows < CurRow)
            {
                dgRouteMaster.CurrentPageIndex = 0;
                dgRouteMaster.DataBind();
            }
            else if (CurIndex < TotPg)
            {
                // A page before the last still exists after rows are removed, so the stored index
                // is reused.
                dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
                dgRouteMaster.DataBind();
            }
            else if (constId == 0)
            {
                // When rows fill the last page exactly, the grid may step back one page; index 0
                // has no earlier page and is kept.
                int temp = CurIndex - 1;
                if (temp < 0)
                {
                    dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
                    dgRouteMaster.DataBind();
                }
                else
                {
                    // When the row count equals the stored Pages product the current index is
                    // kept; otherwise the grid steps back one page, and either way the new index
                    // is saved for the next visit.
                    if (ddsSelRows == Pages)
                    {
                        dgRouteMaster.CurrentPageIndex = CurIndex;
                        dgRouteMaster.DataBind();
                        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                    }
                    else
                    {
                        dgRouteMaster.CurrentPageIndex = CurIndex - 1;
                        dgRouteMaster.DataBind(); Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                    }
                }
            }
            else
            {
                // A partly filled last page still exists, so the stored index is reused.
                dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
                dgRouteMaster.DataBind();
            }

            if (dgRouteMaster.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Stores this handler's DataSet for the export handlers.
            Session["ds"] = ds;
        }

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Handlers are wired before base.OnInit, so they are attached before the Load event
            // fires.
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
            DataGridNavigator2.Command += new CommandEventHandler(DataGridNavigator2_Command);
            DataGridNavigator1.Command += new CommandEventHandler(DataGridNavigator1_Command);
            DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        /// <summary>
        /// To Set the visibility of the Navigators and the Export buttons
        /// </summary>
        /// <param name="Value"></param>
        public void navigatorsetting(bool Value)
        {
            // Grid navigators and both export buttons share one switch, so exports are offered
            // only while a result is shown.
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            Export.Visible = Value;
            Text.Visible = Value;
        }

        /// <summary>
        /// CommandArgument is the target page index and is set before Search so the rebind shows
        /// that page. The stored index, page count and rows on the page, plus their product in
        /// Pages, feed btnSelectedRecord_Click; the other two navigators do the same.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgRouteMaster.CurrentPageIndex = ((int)(e.CommandArgument));
            Search();
            Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            Session["BrandPgCount"] = dgRouteMaster.PageCount;
            Session["OldDataSet"] = dgRouteMaster.Items.Count;
            PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgRouteMaster.CurrentPageIndex = ((int)(e.CommandArgument));
            Search();
            Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            Session["BrandPgCount"] = dgRouteMaster.PageCount;
            Session["OldDataSet"] = dgRouteMaster.Items.Count;
            PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
           
        }
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgRouteMaster.CurrentPageIndex = ((int)(e.CommandArgument));
            Search();
            Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            Session["BrandPgCount"] = dgRouteMaster.PageCount;
            Session["OldDataSet"] = dgRouteMaster.Items.Count;
            PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// To Export the content of grid to excel file format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Export_Click(object sender, System.EventArgs e)
        {
            // Writes the exported DataSet to a timestamped .xls file beside the page and opens it
            // in a new browser window.
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Error in RouteMaster.aspx.cs:In Export_Click()";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteMaster.aspx";

            string strContents = "";
            string filename = string.Empty;
            string path = string.Empty;
            // The file name joins the session user name, _RouteMaster_ and the current time as
            // yyyyMMMddhhmmss; parsing Now's string first drops fractions of a second.
            // Server.MapPath places the file in the page's folder, and a file of the same name is
            // deleted first so AppendText starts empty.
            string Script = string.Empty;

            // Setting file name .xls
            filename = (string)Session["UserName"] + "_RouteMaster_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            // Setting up path of file
            path = Server.MapPath(filename);

            //Check whether already file is exist or not? 
            if (File.Exists(path))
            {
                //delete file if already exist
                File.Delete(path);
            }
            //Storing grid's content in string format
            strContents = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
            //Create new file 
            StreamWriter stwriter = File.AppendText(path);
            //Write all the contents in file::Opens a file, writes to it, and closes it
            stwriter.WriteLine(strContents);
            // Closed before the optional conversion below so all text is flushed to disk first.
            stwriter.Close();
            // Session["IsExcel"] must hold a value Convert.ToBoolean accepts, such as True; a
            // missing key makes ToString throw.
            bool IsExcelFormat = System.Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcelFormat == true)
            {
                objGen.SaveAsExcel(path);
            }
            // The script opens the file by its relative name in a window named RouteMaster; the
            // registration check keeps it from being added twice in one response.
            Script = "<script language=JavaScript>window.open('" + filename + "','RouteMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
            }
        }
        /// <summary>
        /// To Export the content of grid to Text format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Text_Click(object sender, EventArgs e)
        {

            // Streams the text export straight into the response as an attachment named
            // RouteMaster.txt instead of writing a file on the server.
            string FILE_NAME = "RouteMaster.txt";
            string Header_Text = "RouteMaster";
            string FileExt = "text";
            Export oExport = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FILE_NAME);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + FileExt;
            string attachment = "";
            // Uses the same Session["ds"] result set as the spreadsheet export.
            attachment = oExport.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], Header_Text, "", "", "", (DataSet)Session["ds"], true, true);
            Response.Write(attachment);
            // Response.End stops the page here, so no page markup follows the text in the
            // download.
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
        }

	}
