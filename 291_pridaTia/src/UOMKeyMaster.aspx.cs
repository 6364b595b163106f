/*
 * Backs a search page for the UOMKey table. On every request checkAccess looks up CONTROLMASTER
 * and CONTROLACCESSRIGHTS for the session's LoginId and this page's URL. For a session UserId it
 * then checks the user type on the first load, sets grid paging from Session["RowCount"] and reads
 * a per-user role XML into lbNodes to enable the export buttons. Searches bind the first table of
 * the result to dgUOM and keep the DataSet in Session["ds"], which the Excel and text exports read
 * later. Paging stores page index, page count and row figures in session, and
 * btnSelectedRecord_Click uses them to pick a valid page after re-querying.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Xml;

namespace pridaTia
{
    public partial class UOMKeyMaster : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the report text built by Export for the Excel and text downloads before it is
        /// written out.
        /// </summary>
        protected string abc = string.Empty;
        Export exp = new Export();
        GenClass objGen = new GenClass();
        /// <summary>
        /// checkAccess and HandleUserAccess each replace this with a new connection built from the
        /// same setting.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        /// <summary>
        /// A missing setting converts to false; text other than true or false throws while the page
        /// object is being built.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only by checkAccess when the user lacks rights. The click and navigator handlers,
        /// which run after Load, test it and return early.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(System.Object sender, System.EventArgs e)
        {
            // Must run before anything else so isAccessDenied is known before the postback event
            // handlers fire.
            checkAccess();
            if (isAccessDenied)
            {
                return;
            }
            // Disabling a button in the browser stops it from submitting, so each onclick disables
            // the button and then posts back explicitly through the postback reference. This
            // blocks a double click.
            btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
            this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            // Reads UserId, a different session key from the LoginId that checkAccess uses.
            if (Session["UserId"] != null)
            {
                strLoginId = (string)Session["UserId"];
                // Runs only on the first request; AllowPaging and PageSize live in the grid's view
                // state, so they carry over to postbacks.
                if (!IsPostBack)
                {
                    HandleUserAccess();
                }
                // Runs on every request, so the export buttons are enabled again from the XML on
                // each postback.
                LoadXmlAndSetRoleAccess();
            }
            else
            {
                DisplayAccessError();
            }
        }

        /// <summary>
        /// Walks the tree depth first. It adds each node whose Value is non-null to lbNodes;
        /// elements have a null Value, so only their text-like children appear. For example,
        /// &lt;r&gt;&lt;a&gt;UOMKEY - ExportToExcel&lt;/a&gt;&lt;/r&gt; adds one item. intLevel
        /// only sizes strIndent, at two spaces per level.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            strIndent = new String(' ', 2 * intLevel);
            XmlNode xnodWorking;
            String str = xnod.Value;
            if (str != null)
                lbNodes.Items.Add(str);
            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap mapAttributes;
                mapAttributes = xnod.Attributes;
                foreach (XmlNode xnodAttrib in mapAttributes) { }
                if (xnod.HasChildNodes)
                {
                    xnodWorking = xnod.FirstChild;
                    // Steps through the children by NextSibling until none remain, recursing one
                    // level deeper for each.
                    while (!(xnodWorking == null))
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }

        override protected void OnInit(EventArgs e)
        {
            // Handlers are wired before base.OnInit so they are in place for the rest of the
            // lifecycle.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);
            this.Export.Click += new System.EventHandler(this.Export_Click);
            this.Text.Click += new System.EventHandler(this.Text_Click);

            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);

            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Shows or hides all three navigators and both export buttons together; callers pass
        /// whether the grid has rows.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            this.Export.Visible = Value;
            this.Text.Visible = Value;
        }

        private void btSearch_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Returns to the first page so that a new, smaller result does not keep an
            // out-of-range page index.
            dgUOM.CurrentPageIndex = 0;
            Search();
            btnSelectedRecord.Visible = true;
        }

        /// <summary>
        /// Appends a LIKE filter only when the name box has text, doubling single quotes: O'K
        /// becomes like '%O''K%'. On an OdbcException it only logs, leaving the grid and
        /// Session["ds"] as they were.
        /// </summary>
        public void Search()
        {
            ds = new DataSet();
            // Export_Click passes Session["BrandCriteria"] as its criteria, so removing it here
            // means an export after a search gets null criteria.
            Session.Remove("BrandCriteria");
            try
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                string strSearch = "Select * from UOMKey ";
                if (this.txtUOMName.Text != "")
                    strSearch = strSearch + " Where UOMKey like '%" + txtUOMName.Text.Replace("'", "''") + "%'";
                ds = objGen.FillCombo(connectionString, "", strSearch);
                dgUOM.DataSource = ds.Tables[0];
                dgUOM.DataBind();
                Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
                // Items.Count counts the rows on the current page only, not the whole result.
                if (dgUOM.Items.Count != 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }
                // Export_Click, Text_Click and the navigators rely on this session copy; exports
                // always reflect the last search.
                Session["ds"] = ds;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("Brand Search Function", ex.ToString());
            }
        }

        private void btReset_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Session["ds"] is kept, but the export buttons are hidden by navigatorsetting(false).
            this.txtUOMName.Text = "";
            dgUOM.DataSource = null;
            dgUOM.DataBind();
            navigatorsetting(false);
            this.btnSelectedRecord.Visible = false;
        }

        /// <summary>
        /// CommandArgument must hold a boxed int or the cast throws. The handler sets the page,
        /// reruns the search to bind that page, and stores paging figures for
        /// btnSelectedRecord_Click. With 23 rows and page size 10, PageCount is 3; Pages becomes 30
        /// on a full page and 9 on the last page, which has 3 items.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.dgUOM.CurrentPageIndex = (int)e.CommandArgument;
            this.Search();
            Session["BrandPgIndex"] = this.dgUOM.CurrentPageIndex;
            Session["BrandPgCount"] = this.dgUOM.PageCount;
            Session["OldDataSet"] = this.dgUOM.Items.Count;
            // These read back the values just stored, so PageCount and Oldds equal the grid's page
            // count and item count.
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator1_Command", "Line No 186");
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command; only the log label differs.
        /// </summary>
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.dgUOM.CurrentPageIndex = (int)e.CommandArgument;
            this.Search();
            Session["BrandPgIndex"] = this.dgUOM.CurrentPageIndex;
            Session["BrandPgCount"] = this.dgUOM.PageCount;
            Session["OldDataSet"] = this.dgUOM.Items.Count;
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator2_Command", "Line No 199");
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command; only the log label differs.
        /// </summary>
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.dgUOM.CurrentPageIndex = (int)e.CommandArgument;
            this.Search();
            Session["BrandPgIndex"] = this.dgUOM.CurrentPageIndex;
            Session["BrandPgCount"] = this.dgUOM.PageCount;
            Session["OldDataSet"] = this.dgUOM.Items.Count;
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator3_Command", "Line No 212");
        }

        private void Export_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Context.Session["ErrorLocation"] = "Error in UOMMaster.aspx.cs:In Export_Click()";
            Context.Session["ErrorPosition"] = "Before Export to excel UOMMaster.aspx";
            fileName = "UOMKeyMaster.xls";
            ReportHead = "UOMKeyMaster";
            abc = "";

            String ExcelPath = String.Empty;
            String DownloadPath = String.Empty;
            String popup = String.Empty;

            // The name is built from UserName and a timestamp, where hh is the 12-hour hour.
            // MapPath resolves it relative to the page's folder, and the same relative path is
            // later opened in the popup.
            ExcelPath = (string)Session["UserName"] + "_UOMKeyMaster_" + DateTime.Now.ToString("yyyyMMMddhhmmss") + ".xls";
            DownloadPath = Server.MapPath(ExcelPath);
            // File.AppendText appends to an existing file, so deleting first keeps an earlier
            // export of the same name from being merged into this one.
            if (System.IO.File.Exists(DownloadPath))
            {
                System.IO.File.Delete(DownloadPath);
            }

            abc = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["BrandCriteria"], "", "", (DataSet)Session["ds"], true, true);

            StreamWriter sw = File.AppendText(DownloadPath);
            sw.WriteLine(abc);
            sw.Close();
            // Requires Session["IsExcel"] to be set; a null value throws on ToString.
            Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
                objGen.SaveAsExcel(DownloadPath);
            popup = "<script language=JavaScript>window.open('" + ExcelPath + "','UOMMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popup);
            }
        }

        private void Text_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Response.Clear drops any buffered page output, so the download holds only the export
            // text. Response.End then stops the request.
            string filename = "UOMMaster.txt";
            ReportHead = "UOMMaster";
            string con_fileformat = "text";
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + con_fileformat;
            // Exports the DataSet left by the last search or navigation.
            abc = ""; abc = exp.Export_To_Text(ConfigurationManager.AppSettings["CompName"], ReportHead, "", "", "", (DataSet)Session["ds"], true, true);
            Response.Write(abc);
            Response.End();
            this.Export.Attributes.Add("onclick", "self.close()");
        }

        /// <summary>
        /// Reruns the same query as Search without resetting the page index. It then chooses a page
        /// from the figures the navigators stored, so the current page stays valid when the row
        /// count has changed.
        /// </summary>
        private void btnSelectedRecord_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Context.Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
            Context.Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
            try
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                string strSearch = "Select * from UOMKey ";
                if (this.txtUOMName.Text != "")
                    strSearch = strSearch + " Where UOMKey like '%" + txtUOMName.Text.Replace("'", "''") + "%'";
                ds = objGen.FillCombo(connectionString, "", strSearch);
                dgUOM.DataSource = ds.Tables[0];
                // Stores the fresh total row count, which becomes dataset below.
                Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("btnSelectedRecord_Click() Function", ex.ToString());
            }
            // If no navigator command has run yet, BrandPgCount reads as 0, making totalCount -1.
            int dataset = 0, pageSize = 0, currentPageIndex = 0, totalCount = 0, remain = 0, multiplication = 0;

            dataset = Convert.ToInt32(Session["SessiondsSELECT"]);
            currentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            pageSize = Convert.ToInt32(Session["RowCount"]);
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            totalCount = PageCount  - 1;
            multiplication = Convert.ToInt32(Session["Pages"]);
            // remain is the row count on a partial last page; a page size of 0 is treated as
            // remain 0 to avoid division by zero.
            remain = pageSize == 0 ? 0 : dataset % pageSize;

            SetCurrentPageIndex(dataset, pageSize, currentPageIndex, totalCount, remain, multiplication);
            // If the query failed, ds is still null for this request, so this binds an empty grid
            // and Session["ds"] is set to null.
            dgUOM.DataBind();

            if (dgUOM.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            Session["ds"] = ds;
        }

        /// <summary>
        /// Staging values copied from session in the navigator handlers.
        /// </summary>
        int Oldds, PageCount;
        DataSet ds;

        private string connectionString;

        protected string strIndent, fileName, ReportHead;
        string strLoginId;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Access is granted if the user has a rights row for the control whose Url matches this
        /// page, or if no CONTROLMASTER row has this Url at all. On denial it redirects to
        /// Menu.aspx without ending the response. CompleteRequest skips later pipeline stages but
        /// the page lifecycle still runs, which is why isAccessDenied is set. Any exception sends
        /// the user to the Okta or the dynamic login page.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string path = System.Web.HttpContext.Current.Request.FilePath;
                if (con.State == System.Data.ConnectionState.Closed) con.Open();
                string sql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sql, con);
                // ODBC binds parameters by position, so they must be added in the order the ?
                // marks appear; the names are not used for binding.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Slashes are removed from the path, so /UOMKeyMaster.aspx is compared as
                // UOMKeyMaster.aspx.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");
                // ExecuteScalar returns null when the query yields no row.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                }
                con.Close();
                exp.WriteToLog("UOMKeyMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception Ex)
            {
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("UOMKeyMaster.aspx.cs :Page Load ", Ex.ToString());
            }
        }

        /// <summary>
        /// Only user type "0" may use the page; any other type shows the access message and skips
        /// paging setup. A user with no usermaster row gives a null result, and ToString then
        /// throws.
        /// </summary>
        private void HandleUserAccess()
        {
            strLoginId = (string)Session["UserId"];

            con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            string sql = "SELECT type FROM usermaster WHERE id = ?";
            cm = new OdbcCommand(sql, con);
            cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
            con.Open();
            object objUserType = cm.ExecuteScalar();
            con.Close();

            if (objUserType.ToString() != "0")
            {
                DisplayAccessError();
                return;
            }
            SetupGridPaging();
        }

        /// <summary>
        /// A RowCount that is missing or not positive turns paging off, so the whole result shows
        /// on one page.
        /// </summary>
        private void SetupGridPaging()
        {
            navigatorsetting(false);
            int rowCount = Convert.ToInt32(Session["RowCount"]);
            dgUOM.AllowPaging = rowCount > 0;
            if (rowCount > 0)
                dgUOM.PageSize = rowCount;
        }

        private void LoadXmlAndSetRoleAccess()
        {
            // The file is per user, treeimgs\<UserId>RoleAccess.XML. If it is missing, reading
            // throws, and the exception is not caught here.
            var filePath = HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML");
            using (XmlTextReader xmlreader = new XmlTextReader(filePath))
            {
                // Skipping whitespace keeps whitespace nodes, which have non-null values, out of
                // lbNodes.
                xmlreader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(xmlreader);
                XmlNode xnod = xmldoc.DocumentElement;
                AddWithChildren(xnod, 1);
            }
            SetRoleAccessForNodes();
        }

        /// <summary>
        /// Matches item text exactly and only ever enables the buttons; it never disables them.
        /// </summary>
        private void SetRoleAccessForNodes()
        {
            foreach (System.Web.UI.WebControls.ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "UOMKEY - ExportToExcel":
                        this.Export.Enabled = true;
                        break;
                    case "UOMKEY - ExportToText":
                        this.Text.Enabled = true;
                        break;
                }
            }
        }

        private void DisplayAccessError()
        {
            // Hides the main table so that only the message shows.
            tblUomKey.Visible = false;
            lblErrorMsg.Font.Size = System.Web.UI.WebControls.FontUnit.Point(12);
            lblErrorMsg.Text = "You do not have access to this page.";
        }

        /// <summary>
        /// Keeps the stored page unless it now lies past the data. Fewer rows than a page always
        /// gives page 0. An index below the old last index is kept. On the last page with no
        /// partial page, AdjustPageIndex decides. For example, with page size 10, stored PageCount
        /// 3, current index 2, stored Pages 9 and 20 rows, remain is 0 and the result is index 1.
        /// </summary>
        private void SetCurrentPageIndex(int dataset, int pageSize, int currentPageIndex, int totalCount, int remain, int multiplication)
        {
            if (dataset < pageSize)
            {
                dgUOM.CurrentPageIndex = 0;
            }
            else
            {
                if (currentPageIndex < totalCount)
                {
                    dgUOM.CurrentPageIndex = currentPageIndex;
                }
                else
                {
                    if (remain == 0)
                    {
                        int previousPageIndex = currentPageIndex - 1;
                        dgUOM.CurrentPageIndex = previousPageIndex < 0 ? currentPageIndex : AdjustPageIndex(dataset, currentPageIndex, multiplication);
                    }
                    else
                        dgUOM.CurrentPageIndex = currentPageIndex;
                }
            }

            // Saved so the next call starts from the corrected index.
            Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        }

        /// <summary>
        /// Keeps the index when the row count equals the stored page-count-times-items figure,
        /// otherwise steps back one. For example, 30 rows against a stored 30 stay on index 2,
        /// while 20 against 9 move to 1.
        /// </summary>
        private static int AdjustPageIndex(int dataset, int currentPageIndex, int multiplication)
        {
            return (dataset == multiplication) ? currentPageIndex : currentPageIndex - 1;
        }
    }
}
