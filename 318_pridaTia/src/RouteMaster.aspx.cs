/*
 * Runs a route lookup page in ASP.NET Web Forms. Each request checks the current URL against the
 * CONTROLMASTER and CONTROLACCESSRIGHTS tables, reads a per-user role XML file to decide which
 * export buttons are enabled, and handles searches and paging. Search queries the RouteMaster
 * table with LIKE filters, binds the result to dgRouteMaster and keeps the DataSet in
 * Session["ds"]. Export_Click and Text_Click read only that session copy, so a search must run
 * before an export gives current data. The three navigator handlers set the page index, rerun
 * Search and store paging figures in session keys that btnSelectedRecord_Click reads back.
 */
namespace pridaTia
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Odbc;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Smile.net;

    /// <summary>
    /// Implements IRequiresSessionState so that Session is available. Almost all state that must
    /// last across postbacks is kept there rather than in fields.
    /// </summary>
    public class RouteMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region DECLARATION

        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected Label lblName;
        protected TextBox txtName;
        protected Label lblAlias;
        protected TextBox txtAlias;
        protected Button btSearch;
        protected Button btReset;
        protected Button Export;
        protected Button Text;
        protected DataGrid dgRouteMaster;
        protected HtmlGenericControl DIV1;
        protected DataGridNavigator DataGridNavigator2;
        protected DataGridNavigator DataGridNavigator1;
        protected DataGridNavigator DataGridNavigator3;
        /// <summary>
        /// Filled by AddWithChildren with every text value found in the user's role XML. Its item
        /// texts decide which export buttons get enabled.
        /// </summary>
        protected ListBox lbNodes;
        protected HtmlForm Form1;

        /// <summary>
        /// Set from the ConnectionString app setting each time a search runs.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Oldds and PageCount only hold values read back from session inside the navigator
        /// handlers, on the way to Session["Pages"].
        /// </summary>
        private int Oldds;
        private int PageCount;
        /// <summary>
        /// Login id copied from Session["LoginId"] in Page_Load. It is used to build the role XML
        /// file name.
        /// </summary>
        private string strLoginId;
        /// <summary>
        /// A new connection is created on each search. The data adapter opens and closes it during
        /// Fill.
        /// </summary>
        private OdbcConnection con;

        /// <summary>
        /// The ex p_ object
        /// </summary>
        Export exp = new Export();

        /// <summary>
        /// The obj gen_ object
        /// </summary>
        GenClass objGen = new GenClass();

        /// <summary>
        /// The cm
        /// </summary>
        OdbcCommand cm = new OdbcCommand();

        /// <summary>
        /// The da
        /// </summary>
        OdbcDataAdapter da = new OdbcDataAdapter();

        /// <summary>
        /// Read once per page instance. Convert.ToBoolean on a missing (null) setting gives false,
        /// so the DynamicLogin.html branch is taken when the key is absent.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        #endregion


        #region Page_Load Section

        /// <summary>
        /// Gets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            // Casts the current context's profile. The cast throws if the configured profile type
            // is not DefaultProfile.
            get
            {
                return
                    ((System.Web.Profile.DefaultProfile)
                        (System.Web.HttpContext.Current.Profile));
            }
        }

        /// <summary>
        /// Gets the application instance.
        /// </summary>
        /// <value>
        /// The application instance.
        /// </value>
        protected new ASP.global_asax ApplicationInstance
        {
            // Casts the running application to the site's global_asax type. It throws if the types
            // differ.
            get
            {
                return
                    ((ASP.global_asax)(System.Web.HttpContext.Current.ApplicationInstance));
            }
        }
        /// <summary>
        /// Calls Redirect on the ucId user control when that control's Init event fires.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            #region Accessrights Check

            // Set only when the page is registered in CONTROLMASTER but the user holds no right to
            // it.
            bool accessDenied = false;

            try
            {
                OdbcCommand cmd2;
                // This connection is separate from the search connection and is opened and closed
                // inside this block.
                OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strPath = HttpContext.Current.Request.FilePath;

                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                // ODBC binds '?' placeholders by position, so the parameters must be added in the
                // order UserId, then Url. The query returns a row only if the user has a
                // CONTROLACCESSRIGHTS entry for the first control whose Url matches.
                string txtQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(txtQuery, conn);

                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];

                // All slashes are stripped from the request path, so "/app/RouteMaster.aspx" is
                // matched as "appRouteMaster.aspx".
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = strPath.Replace("/", "");

                cmd2 = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conn);

                cmd2.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");

                // ExecuteScalar returns null when there are no rows. Access is denied only when
                // the page is registered (cmd2 finds an Id) and the rights query finds nothing.
                // Pages missing from CONTROLMASTER pass.
                if ((cm.ExecuteScalar() == null) && (cmd2.ExecuteScalar() != null))
                {
                    accessDenied = true;
                }

                conn.Close();
                exp.WriteToLog("RouteMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {

                // Any exception in the rights check, such as a database error or a bad session
                // value, sends the user to the login page chosen by the IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("RouteMaster.aspx.cs :Page Load ", ex.ToString());
            }

            if (accessDenied)
            {
                // Passing true ends the response, so nothing after this line runs for a denied
                // user.
                Response.Redirect("Menu.aspx", true);
            }

            #endregion

            // Disabling a button in the browser stops it from being posted with the form. Calling
            // the postback reference explicitly still raises the server Click event, and the
            // button cannot be clicked twice meanwhile.
            this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, string.Empty).ToString());
            this.Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Text, string.Empty).ToString());
            this.btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btReset, string.Empty).ToString());
            this.strLoginId = (string)Session["LoginId"];

            // Runs on first load only. Navigators and export buttons start hidden, and the grid's
            // page size comes from Session["RowCount"]. A missing or zero value converts to 0 and
            // turns paging off.
            if (Page.IsPostBack == false)
            {
                navigatorsetting(false);
                int intCurrentRows = Convert.ToInt32(Session["RowCount"]);
                if (intCurrentRows > 0)
                {
                    dgRouteMaster.AllowPaging = true;
                    dgRouteMaster.PageSize = intCurrentRows;
                }
                else
                {
                    dgRouteMaster.AllowPaging = false;
                }
            }

            XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode ndDoc = doc.DocumentElement;
            // This runs on every request, postbacks included, starting at the document element.
            AddWithChildren(ndDoc, 1);

            // The loop only ever sets Enabled to true. A button whose text is absent keeps
            // whatever Enabled state it already had.
            foreach (System.Web.UI.WebControls.ListItem item in lbNodes.Items)
            {
                string strName = item.ToString();

                // The item text is compared exactly and case-sensitively with these two strings.
                switch (strName)
                {
                    case "Route - ExportToExcel":
                        this.Export.Enabled = true;
                        break;

                    case "Route - ExportToText":
                        this.Text.Enabled = true;
                        break;

                    default:
                        break;
                }
            }
        }

        #endregion

        #region AddWithChildren

        /// <summary>
        /// Walks the XML tree depth-first in document order. Elements have a null Value, so only
        /// text, CDATA, comment and similar nodes add their content to lbNodes. The walk recurses
        /// only into element nodes, since those are the only ones holding child nodes. For example,
        /// &lt;a&gt;Route - ExportToExcel&lt;/a&gt; adds one item, taken from the text child.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string nodeValue = xnod.Value;
            if (nodeValue != null)
            {
                this.lbNodes.Items.Add(nodeValue);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap colAtts = xnod.Attributes;
                foreach (XmlNode xtemp in colAtts)
                {
                }

                if (xnod.HasChildNodes)
                {
                    XmlNode xx1;
                    for (xx1 = xnod.FirstChild; xx1 != null; xx1 = xx1.NextSibling)
                    {
                        AddWithChildren(xx1, intLevel + 1);
                    }
                }
            }
        }

        #endregion

        #region btSearch_Click

        /// <summary>
        /// Handles the Click event of the btSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void btSearch_Click(object sender, System.EventArgs e)
        {
            // A new filter may return fewer pages. Starting at page 0 keeps CurrentPageIndex in
            // range, because a DataGrid with paging on throws during DataBind when the index is
            // past the last page.
            dgRouteMaster.CurrentPageIndex = 0;
            Search();
        }

        /// <summary>
        /// Searches this instance.
        /// </summary>
        public void Search()
        {
            DataSet dsVendor = new DataSet();
            try
            {
                // Builds the WHERE clause from whichever boxes are filled. Name "ab" alone gives
                // "where Name like ?" with "%ab%". Both boxes filled give "where Name like ? or
                // Alias like ?", so a row matching either filter is returned. Alias alone gives
                // "where Alias like ?". Both empty returns every row.
                this.connectionString = ConfigurationManager.AppSettings["ConnectionString"];

                con = new OdbcConnection(this.connectionString);
                OdbcCommand cmd = new OdbcCommand();

                string txtQuery = "select * from RouteMaster ";


                if (this.txtName.Text != string.Empty)
                {
                    txtQuery = (txtQuery + " where Name like ?");
                    cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Name", System.Data.Odbc.OdbcType.VarChar)).Value ="%" + txtName.Text +"%" ;
                }

                // The Name condition was already added, so Alias is joined with OR rather than
                // starting a new WHERE.
                if ((this.txtAlias.Text != string.Empty) && (this.txtName.Text != string.Empty))
                {
                   txtQuery = (txtQuery + " or Alias like ?");
                   cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Alias", System.Data.Odbc.OdbcType.VarChar)).Value ="%" + txtAlias.Text +"%";
                }

                if ((this.txtAlias.Text != string.Empty) && (this.txtName.Text == string.Empty))
                {
                   txtQuery = (txtQuery + " where Alias like ?");
                   cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Alias", System.Data.Odbc.OdbcType.VarChar)).Value ="%" + txtAlias.Text +"%";
                }

                cmd.CommandText = txtQuery;
                cmd.Connection = con;

                da.SelectCommand = cmd;
                // Fill opens the closed connection itself and closes it again afterwards.
                da.Fill(dsVendor);
                dgRouteMaster.DataSource = dsVendor.Tables[0];
                dgRouteMaster.DataBind();
                Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

                // Items.Count counts only the rows on the current page. Zero hides the navigators
                // and both export buttons together.
                if (dgRouteMaster.Items.Count != 0)
                {
                    this.navigatorsetting(true);
                }
                else
                {
                    this.navigatorsetting(false);
                }
                // Export_Click and Text_Click read this session copy. Only OdbcException is
                // caught, and when one is logged Session["ds"] keeps its previous value.
                Session["ds"] = dsVendor;
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                this.exp.WriteToLog("Route Search Function", ex.ToString());
            }
        }

        /// <summary>
        /// Handles the Click event of the btReset control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void btReset_Click(object sender, System.EventArgs e)
        {
            txtName.Text = "";
            txtAlias.Text = "";
            // Binding a null source empties the grid. Session["ds"] is left unchanged.
            dgRouteMaster.DataSource = null;
            dgRouteMaster.DataBind();
            navigatorsetting(false);
        }

        /// <summary>
        /// Btns the selected record_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            // Runs the same filter as Search. It then picks a page index from the paging figures
            // saved in session, so that the index stays valid after the row count changes.
            DataSet dsVendor = new DataSet();
            Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
            try
            {
                this.connectionString = ConfigurationManager.AppSettings["ConnectionString"];

                con = new OdbcConnection(this.connectionString);
                OdbcCommand cmd = new OdbcCommand();

                string txtQuery = "select * from RouteMaster ";


                if (this.txtName.Text != string.Empty)
                {
                    txtQuery = (txtQuery + " where Name like ?");
                    cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Name", System.Data.Odbc.OdbcType.VarChar)).Value ="%" + txtName.Text +"%";
                }

                if (txtAlias.Text != string.Empty)
                {
                     txtQuery = (txtQuery + (this.txtName.Text != string.Empty ? " or Alias like ?" : " where Alias like ?"));
                     cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Alias", System.Data.Odbc.OdbcType.VarChar)).Value ="%" + txtAlias.Text +"%";
                }

                cmd.CommandText = txtQuery;
                cmd.Connection = con;

                da.SelectCommand = cmd;
                da.Fill(dsVendor);
                dgRouteMaster.DataSource = dsVendor.Tables[0];

                // The row count is stored so the code below can read it whether or not the query
                // succeeded. On an OdbcException the previous count stays in place.
                Session["SessiondsSELECT"] = dsVendor.Tables[0].Rows.Count;
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                this.exp.WriteToLog("btnSelectedRecord_Click() Function", ex.ToString());
            }
            int sesdsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int sespgindx = Convert.ToInt32(Session["BrandPgIndex"]);
            int sesRowCnt = Convert.ToInt32(Session["RowCount"]);
            int sespgCnt = Convert.ToInt32(Session["BrandPgCount"]);
            // Index of the last page under the page count saved by the navigator handlers. For
            // example, BrandPgCount 3 gives 2.
            int norecpgind = sespgCnt - 1;

            int sesMod;
            // A row count of 0 means paging is off. Checking it first avoids a division by zero.
            if (sesRowCnt == 0)
                sesMod = 0;
            else
                sesMod = sesdsSELECT % sesRowCnt;

            int sespages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page holds all fit on page 0.
            if (sesdsSELECT < sesRowCnt)
            {
                dgRouteMaster.CurrentPageIndex = 0;
                dgRouteMaster.DataBind();
            }
            else
            {
                // For example, with page size 10, 25 rows, saved index 1 and saved page count 3: 1
                // < 2, so page 1 is kept.
                if (sespgindx < norecpgind)
                {
                    dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                    dgRouteMaster.DataBind();
                }
                else if (sesMod == 0)
                {
                    int prepgind = sespgindx - 1;
                    if (prepgind < 0)
                    {
                        dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                        dgRouteMaster.DataBind();
                    }
                    else
                    {
                        // Session["Pages"] is the saved page count times the rows shown on the
                        // saved page. If it equals the new row count, the saved index is kept.
                        // Otherwise the index steps back one page. For example, 20 rows with saved
                        // index 2 and Pages 30 moves to page 1, the last of two pages.
                        if (sesdsSELECT == sespages)
                        {
                            dgRouteMaster.CurrentPageIndex = sespgindx;
                            dgRouteMaster.DataBind();
                            Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                        }
                        else
                        {
                            dgRouteMaster.CurrentPageIndex = sespgindx - 1;
                            dgRouteMaster.DataBind();
                            Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                        }
                    }

                }
                else
                {
                    dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                    dgRouteMaster.DataBind();
                }
            }

            if (dgRouteMaster.Items.Count != 0)
            {
                this.navigatorsetting(true);
            }
            else
            {
                this.navigatorsetting(false);
            }
            // Stores the DataSet for the export handlers, as Search does.
            Session["ds"] = dsVendor;
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Raises <see cref="E:System.Web.UI.Control.Init" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnInit(System.EventArgs e)
        {
            // Attaches the button, navigator and Load handlers, so postback clicks and navigator
            // commands reach the methods below.
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.Export.Click += new System.EventHandler(this.Export_Click);
            this.Text.Click += new System.EventHandler(this.Text_Click);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion

        #region DataGridNavigator Section

        /// <summary>
        /// navigators the setting.
        /// -
        /// </summary>
        /// <param name="Value">if set to <c>true</c> [value].</param>
        public void navigatorsetting(bool Value)
        {
            // Shows or hides all three navigators and both export buttons as one group, so exports
            // are offered only while the grid has rows.
            this.DataGridNavigator1.Visible = Value;
            this.DataGridNavigator2.Visible = Value;
            this.DataGridNavigator3.Visible = Value;
            this.Export.Visible = Value;
            this.Text.Visible = Value;
        }

        #region DataGridNavigator1_Command

        /// <summary>
        /// Handles the Command event of the DataGridNavigator1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs" /> instance containing the event data.</param>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            {
                // The navigator's CommandArgument is unboxed as an int, which throws if it holds
                // any other type. Search keeps this index, binds that page and then refreshes
                // Session["ds"].
                this.dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
                this.Search();

                // Saves the index, the grid's page count and the rows shown on this page.
                // btnSelectedRecord_Click reads these back.
                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                Session["BrandPgCount"] = dgRouteMaster.PageCount;
                Session["OldDataSet"] = dgRouteMaster.Items.Count;
                this.PageCount = Convert.ToInt32(Session["BrandPgCount"]);
                this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
                // Page count times the rows on the current page. Three pages with 10 rows shown
                // gives 30. On a last page showing 5 rows it gives 15.
                Session["Pages"] = this.PageCount * this.Oldds;
            }
        }

        #endregion

        #region DataGridNavigator2_Command

        /// <summary>
        /// Handles the Command event of the DataGridNavigator2 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs" /> instance containing the event data.</param>
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            {
                // Same steps as DataGridNavigator1_Command, then writes a log entry.
                this.dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
                this.Search();

                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                Session["BrandPgCount"] = dgRouteMaster.PageCount;
                Session["OldDataSet"] = dgRouteMaster.Items.Count;
                this.PageCount = Convert.ToInt32(Session["BrandPgCount"]);
                this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = this.PageCount * this.Oldds;
            }

            this.exp.WriteToLog("Route DataGridNavigator2_Command Function", "");
        }

        #endregion

        #region DataGridNavigator3_Command

        /// <summary>
        /// Handles the Command event of the DataGridNavigator3 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs" /> instance containing the event data.</param>
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            {
                // Same steps as DataGridNavigator1_Command, then writes a log entry.
                this.dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
                this.Search();

                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
                Session["BrandPgCount"] = dgRouteMaster.PageCount;
                Session["OldDataSet"] = dgRouteMaster.Items.Count;
                this.PageCount = Convert.ToInt32(Session["BrandPgCount"]);
                this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = this.PageCount * this.Oldds;
            }

            this.exp.WriteToLog("Route DataGridNavigator3_Command Function", "");
        }

        #endregion

        #endregion

        #region Export Section

        #region Export_Click

        /// <summary>
        /// Handles the Click event of the Export control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Export_Click(object sender, System.EventArgs e)
        {
            //--View Report In Excel Format
            HttpContext.Current.Session["ErrorLocation"] = "Error in RouteMaster.aspx.cs:In Export_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteMaster.aspx";
            string strData = "";
            string strFileName = string.Empty; ;
            string strPath = string.Empty;
            string strScript = string.Empty;


            // The file name is the session user name, "_RouteMaster_", a timestamp in
            // yyyyMMMddhhmmss form and ".xls". The hh part is a 12-hour clock. MapPath places the
            // file beside the page, so the bare file name also works as the relative URL opened
            // below.
            strFileName = (string)Session["UserName"] + "_RouteMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strPath = Server.MapPath(strFileName);

            // AppendText adds to an existing file. Deleting any earlier file of the same name
            // first makes sure the file holds only this export.
            if (System.IO.File.Exists(strPath))
            {
                System.IO.File.Delete(strPath);
            }

            // Builds the Excel content from the DataSet saved by the last search or paging step,
            // not from the grid as currently shown.
            strData = this.exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);

            System.IO.StreamWriter vw = System.IO.File.AppendText(strPath);
            vw.WriteLine(strData);
            vw.Close();

            // Session["IsExcel"] must be set. If it is missing, ToString on null throws before the
            // file can be converted or opened.
            bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isexcel == true)
            {
                objGen.SaveAsExcel(strPath);
            }
            // Opens the generated file in a new browser window named RouteMaster once the page
            // reloads.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','RouteMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // Registering under a fixed key at most once per response stops the window from
            // opening twice.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }

        #endregion

        #region Text_Click

        /// <summary>
        /// Handles the Click event of the Text control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Text_Click(object sender, System.EventArgs e)
        {
            //Export into Text Format
            string strfilename = "RouteMaster.txt";
            string strHeadingText = "RouteMaster";
            string strFormat = "text";
            Export objEXP = new Export();
            // Clears the buffered page output, so the download contains only the exported text.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strfilename);
            Response.Charset = "";
            // The format string gives the content type "application/vnd.text". The
            // content-disposition header makes the browser save the response as RouteMaster.txt.
            Response.ContentType = "application/vnd." + strFormat;
            string strdata = "";
            // Like the Excel export, this reads the DataSet saved in Session["ds"].
            strdata = objEXP.Export_To_Text(ConfigurationManager.AppSettings["CompName"], strHeadingText, "", "", "", (DataSet)Session["ds"], true, true);
            Response.Write(strdata);
            // Ends the response, so no page markup is written after the text.
            Response.End();
            this.Export.Attributes.Add("onclick", "self.close()");
        }

        #endregion

        #endregion
    }
}
