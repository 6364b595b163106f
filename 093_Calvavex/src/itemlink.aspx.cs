/*
 * Serves a page for searching distributor items, either still unlinked ("New", via prItemUnlinked)
 * or already linked ("Linked", via prItemLinked), filtered by area, state or branch, distributor,
 * division, codes and a has-sales flag, and shows them in a paged grid with spreadsheet and CSV
 * export. On each request Page_Load checks the user's right to this page's URL and reads the
 * LinkingInProcess setting. On a first load it fills the dropdowns. In its finally block it reads
 * the user's role XML to enable the export buttons. FillGrid (search) and btnSelectedRecord_Click
 * both run the procedures and store the resulting DataSet in Session["dsItemLink"]. The navigator,
 * Excel and CSV handlers reuse that session DataSet without querying again, and paging state
 * passes between handlers through the session keys ItemLinkPgIndex, ItemLinkPgCount, OldDataSet
 * and Pages.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using Smile.net;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Text;


namespace Calvavex
{
    public partial class ItemLink : System.Web.UI.Page
    {

        /// <summary>
        /// Helper used for three things: the user's area lookup, the distributor list on first
        /// load, and running the literal EXEC strings built in btnSelectedRecord_Click.
        /// </summary>
        Linking link = new Linking();
        /// <summary>
        /// Used for every log write in this page and, in the HTML export path, to produce the table
        /// markup written to the .xls file.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Holds the result of the latest query within one request only, because ASP.NET creates a
        /// new page instance per request; anything that must survive a postback is copied to
        /// Session["dsItemLink"].
        /// </summary>
        DataSet ds;
        /// <summary>
        /// Scratch values set by the navigator handlers from session; their product is stored as
        /// Session["Pages"] for btnSelectedRecord_Click.
        /// </summary>
        int Oldds, PageCount;
        /// <summary>
        /// Shared scratch buffer for SQL text; Page_Load, FillGrid, btnSelectedRecord_Click and
        /// ddlState_SelectedIndexChanged overwrite it before each use.
        /// </summary>
        string strQuery = "";
        /// <summary>
        /// Starts as the value from link.GetAreaId in Page_Load. FillGrid and
        /// btnSelectedRecord_Click then replace it with an OR-joined AreaParentId LIKE fragment, or
        /// with an empty string when no area name is entered.
        /// </summary>
        string AreaId;
        /// <summary>
        /// Read from Session["UserId"] on every load, because Page_Load runs before the click
        /// handlers that send it to the procedures.
        /// </summary>
        string UserId;
        /// <summary>
        /// These five fields are filled by fetchExcelCss with session style strings wrapped in
        /// double quotes, ready to follow style= in the generated HTML.
        /// </summary>
        private string excelHeader;
        private string excelTitle;
        private string excelTD;
        private string excelTotal;
        private string excelMainHeader;
        /// <summary>
        /// Stays empty unless the SETTINGS row exists with a non-null NAME; only the exact text "0"
        /// lets the page fill its controls.
        /// </summary>
        string strLinkingInProcess = "";
        /// <summary>
        /// Provides label texts, scalar lookups and combo DataSets used throughout the page.
        /// </summary>
        GenClass genObj = new GenClass();

        /// <summary>
        /// Opened in Page_Load for the settings read and closed in its finally block. FillGrid,
        /// BindDivisionDropdown and btnExcel_Click reopen it when it is not open and close it again
        /// where they finish.
        /// </summary>
        OdbcConnection conn;
        OdbcCommand cm;
        /// <summary>
        /// Set in Page_Load from appSettings; the genObj lookups in handlers depend on it, which
        /// works because Load runs before postback events.
        /// </summary>
        string connectionString = "";
        /// <summary>
        /// Also forms the role XML file name, so the session login id must be set before this page
        /// loads.
        /// </summary>
        string strLoginId = string.Empty;
        /// <summary>
        /// strAreaId holds the raw comma-separated area ids from txtAreaID; strAreaIds accumulates
        /// the LIKE clauses built from them.
        /// </summary>
        string strAreaId = string.Empty;
        string strAreaIds = string.Empty;
        /// <summary>
        /// A separate connection and command used only for the page-access check at the top of
        /// Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;

        /// <summary>
        /// Read once when the page instance is built; a missing key gives false because
        /// Convert.ToBoolean treats a null string as false, while any text other than a boolean
        /// throws a FormatException during construction.
        /// </summary>
        public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Runs when the control initializes, which is before Page_Load and so before this page's
        /// own access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Runs on every request, including postbacks, before the click handlers. Order matters:
        /// access check, then button scripts, then the settings-driven control setup, and finally
        /// the role XML that may re-enable the export buttons after the setup disabled them.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Opened separately from conn so the access check does not depend on the later
                // settings block.
                conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // AbsolutePath with every slash removed is matched against CONTROLMASTER.Url; for
                // example "/ItemLink.aspx" becomes "ItemLink.aspx", while "/app/ItemLink.aspx"
                // becomes "appItemLink.aspx".
                string pageUrl = HttpContext.Current.Request.Url.AbsolutePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();
                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the first
                // CONTROLMASTER row whose Url matches this page.
                string SQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(SQuery, conUrl);
                // The two ? markers are bound by position, so UserId must be added before Url; a
                // null session login id gives a null parameter value.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
                // Redirects only when the page is registered in CONTROLMASTER but the user has no
                // rights row; pages with no CONTROLMASTER entry are open to everyone.
                // ExecuteScalar returns null when there are no rows.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    conUrl.Close();
                    // Redirect with false does not stop the page; CompleteRequest skips the rest
                    // of the pipeline, and Response.End raises the ThreadAbortException that the
                    // first catch lets through.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    Response.End();
                }
                conUrl.Close();
                exp.WriteToLog("ItemLink.aspx.cs :Page Load ", "");

            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrown so that the abort raised by Response.End keeps ending the request
                // instead of falling into the general handler that redirects to a login page.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure in the check, such as an unreachable database, sends the user
                // to a login page chosen by the IsOktaLogin setting.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ItemLink.aspx.cs :Page Load ", ex.ToString());

            }
            // Each button disables itself in the browser and then posts back through the explicit
            // postback reference, so the click still reaches the server even though a disabled
            // button would not submit itself; this blocks double submission.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btReset, "").ToString());
            btnExcel.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
            BtnExportToCsv.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(BtnExportToCsv, "").ToString());

            // Breadcrumb values overwritten as the method proceeds; whatever was stored last names
            // the step reached when an error occurs.
            Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before calling fillCombo() function";

            strLoginId = (string)Session["LoginId"];
            Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()"; Session["ErrorPosition"] = "Before defining the connectionstring";
            try
            {
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                conn = new OdbcConnection();
                conn.ConnectionString = connectionString;
                UserId = (string)Session["UserId"];
                // Gives AreaId its default before any search; FillGrid later overwrites it.
                AreaId = link.GetAreaId(connectionString, UserId);


                // Needed only for the LinkingInProcess read; the finally block at the end of this
                // method closes it.
                conn.Open();
                // read the linking inprocess flag from settings table
                OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
                object val = cmd.ExecuteScalar();
                // ExecuteScalar returns null for a missing row and DBNull for a null column; both
                // leave strLinkingInProcess empty, and empty is not "0", so the page then shows
                // the in-progress message.
                if (val != null && val != DBNull.Value)
                {
                    strLinkingInProcess = val.ToString();
                }
                if (strLinkingInProcess == "0")  // linking not in process when value is 0
                {
                    // The setup below runs only on the first GET; on postbacks the dropdowns and
                    // labels keep their values through view state.
                    if (!Page.IsPostBack)
                    {
                        // HiddenField1 mirrors the search type; rbnType_SelectedIndexChanged keeps
                        // it in step.
                        HiddenField1.Value = "New";
                        // Disabled until a search fills the session DataSet, unless the role XML
                        // read in the finally block below turns it on again.
                        btnExcel.Enabled = false;
                        lblItems.Text = genObj.getLabelName("ITEM");
                        // Substring drops the last two characters of the label, so for a label
                        // "Item :" this yields "Item Code:". A label shorter than two characters
                        // throws ArgumentOutOfRangeException, which the OdbcException handler
                        // below does not catch.
                        lblICode.Text = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code:";
                        lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                        // Grid columns 1 to 3 must exist in the page markup; their headers are
                        // rebuilt from the configurable labels, for example "Distributor Name",
                        // "Item Code" and "Item Name".
                        dgItemLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + " Name";
                        dgItemLink.Columns[2].HeaderText = lblItems.Text.Substring(0, (lblItems.Text.Length - 2)) + " Code";
                        dgItemLink.Columns[3].HeaderText = lblItems.Text.Substring(0, (lblItems.Text.Length - 2)) + " Name";
                        DataGridNavigator1.Visible = false;

                        // Only the display text of the two radio items changes; FillGrid and
                        // btnSelectedRecord_Click compare SelectedValue against "New" and
                        // "Linked".
                        rbnType.Items[0].Text = "New " + lblItems.Text.Substring(0, (lblItems.Text.Length - 2));
                        rbnType.Items[1].Text = "Linked " + lblItems.Text.Substring(0, (lblItems.Text.Length - 2));
                        TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblItems.Text.Substring(0, (lblItems.Text.Length - 2)) + " Name";

                        // The returned DataSet must hold a "DistributorMaster" table with
                        // ContactPerson and Id columns; it is disposed once bound because the
                        // dropdown keeps its items in view state.
                        ds = link.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                        cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                        cmbDistributor.DataTextField = "ContactPerson";
                        cmbDistributor.DataValueField = "Id";
                        cmbDistributor.DataBind();
                        Session["ErrorPosition"] = "After binding cmbDistributor";
                        // Inserting a bare string makes both Text and Value equal to "All
                        // <label>". FillGrid, btnSelectedRecord_Click and btnExcel_Click detect
                        // the no-distributor case by comparing against that same string or by
                        // SelectedIndex 0.
                        cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                        ds.Dispose();

                        // Bind Division dropdown
                        BindDivisionDropdown();

                        // The pdistributorstate setting holds a sequence number, and
                        // AreaLevelSequence maps it to a level name. That name is used as a column
                        // prefix, so a level named Region would make the query select RegionID and
                        // Region from AreaLevelMaster.
                        strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                        string spdistributorstatename = genObj.ReturnScaler(connectionString, strQuery);

                        // When no level name is found, ddlState stays empty and lblState keeps its
                        // markup text.
                        if (spdistributorstatename != "")
                        {

                            strQuery = "select Name from settings where id='LinkFilter'";
                            string filterfrom = genObj.ReturnScaler(connectionString, strQuery);

                            // A LinkFilter value of "" or "STATE" lists area-level values; any
                            // other value lists branches from pdistributor.
                            if (filterfrom == "" || filterfrom == "STATE")
                            {
                                lblState.Text = spdistributorstatename + " : ";
                                // The level name is spliced in as an identifier, so it must match
                                // real AreaLevelMaster column names.
                                strQuery = "select distinct " + spdistributorstatename + "ID as ID," + spdistributorstatename + " as NAME from AreaLevelMaster where " + spdistributorstatename + "ID is not null order by " + spdistributorstatename + "";
                                DataSet State = genObj.FillCombo(connectionString, "State", strQuery);
                                ddlState.DataSource = State;
                                ddlState.DataTextField = "NAME";
                                ddlState.DataValueField = "ID";
                                ddlState.DataBind();
                                // Index 0 is a placeholder; later code treats SelectedIndex > 0 as
                                // a real selection.
                                ddlState.Items.Insert(0, new ListItem("Select " + spdistributorstatename));
                            }
                            else
                            {
                                lblState.Text = "Branch : ";
                                strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                                DataSet Branch = genObj.FillCombo(connectionString, "Branch", strQuery);
                                ddlState.DataSource = Branch;
                                ddlState.DataTextField = "NAME";
                                ddlState.DataValueField = "ID";
                                ddlState.DataBind();
                                ddlState.Items.Insert(0, new ListItem("Select Branch"));
                            }
                        }

                        // All navigators stay hidden until btSearch_Click finds rows on the
                        // current page.
                        navigatorsetting(false);
                        // Session["RowCount"] is the page size. A missing entry converts to 0, so
                        // paging is switched off; for example, a value of 10 shows 25 rows as
                        // three pages.
                        int RowCount = Convert.ToInt32(Session["RowCount"]);
                        if (RowCount > 0)
                        {
                            dgItemLink.AllowPaging = true;
                            dgItemLink.PageSize = RowCount;
                        }
                        else
                        {
                            dgItemLink.AllowPaging = false;
                        }
                    }
                    // Rebuilt on every request so the autocomplete sees current selections. The
                    // key is distributor value, search type, has-sales flag and the quoted
                    // classification text with inner double quotes turned into single quotes, for
                    // example All Distributors,New,False,"". Session["ItemClassificationCriteria"]
                    // must be non-null here, or ToString throws.
                    aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
                }
                else
                {
                    // Shown when the flag is anything other than "0", including when the setting
                    // is missing; the dropdowns stay unfilled on that request.
                    errLbl.Text = "Linking in progress, please try after some time ";
                    errLbl.Font.Size = 10;
                }
            }

            catch (OdbcException er)
            {
                // Only ODBC errors are logged here; other exceptions still pass through the
                // finally block and then propagate.
                exp.WriteToLog("ItemLink.aspx.cs:In Page_Load() Function", er.ToString());
            }
            finally
            {
                // Runs even when linking is in progress or an ODBC error occurred. The file
                // treeimgs\<loginId>RoleAccess.XML must exist, or Load throws
                // FileNotFoundException; with XmlResolver null, no external DTDs or entities are
                // fetched.
                XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                // Whitespace nodes are skipped so that indentation in the file is not added to
                // lbNodes as items.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                XmlDocument myXml = new XmlDocument();
                myXml.Load(reader);
                reader.Close();
                XmlNode xNode = myXml.DocumentElement;
                // Flattens every text value in the role file into lbNodes, which the loop below
                // then scans.
                AddWithChildren(xNode, 1);

                // Matches exact item texts; this loop can only turn the export buttons on, never
                // off, so without a matching entry they keep whatever state they already had.
                foreach (System.Web.UI.WebControls.ListItem l in lbNodes.Items)
                {
                    switch (l.ToString())
                    {
                        case "ItemLink - ExportToExcel":
                            btnExcel.Enabled = true;
                            break;
                        case "ItemLink - ExportToCSV":
                            BtnExportToCsv.Enabled = true;
                            break;
                    }
                }
                // to remove back button action after logout
                Response.Buffer = true;
                // A past absolute expiry and a zero relative expiry both mark the response as
                // already stale, and no-cache stops the browser from storing it.
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";

                // Closes the connection the settings read opened; later handlers reopen it when
                // they need it.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        //This method is hit recursively to encapsulate Child nodes in the XML file.
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            string s;
            if ((s = xnod.Value) != null)
            {
                string p = s;
                lbNodes.Items.Add(p);
            }
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    // Visits the children one sibling at a time; each recursive call adds the
                    // child's text before descending into its own children.
                    for (System.Xml.XmlNode xnodeChild = xnod.FirstChild; xnodeChild != null; xnodeChild = xnodeChild.NextSibling)
                    {
                        AddWithChildren(xnodeChild, intLevel + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Method defined for Initializing all the Controls
        /// </summary>
        /// 
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The handlers wired in InitializeComponent are attached before base.OnInit, so Load
            // is hooked before the page raises it.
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
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);

        }


        /// <summary>
        /// Has no body; a change of item selection does nothing on the server.
        /// </summary>
        private void cmbItem_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// Shows or hides all three grid navigators together, so they never show different states.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }

        /// <summary>
        /// A fresh search always starts at page 0, both on the grid and in session, so FillGrid's
        /// page-index logic does not reuse an index from an earlier result.
        /// </summary>
        private void btSearch_Click(object sender, System.EventArgs e)
        {
            dgItemLink.CurrentPageIndex = 0;
            Session["ItemLinkPgIndex"] = 0;
            FillGrid();
            // Items.Count is the number of rows on the current page after DataBind, so navigators
            // appear only when the first page has rows.
            if (dgItemLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Shown after any search, even an empty one, so the user can re-run it with
            // btnSelectedRecord_Click.
            btnSelectedRecord.Visible = true;
        }
        /// <summary>
        /// Runs prItemUnlinked when the type is "New" or prItemLinked when it is "Linked". It
        /// passes every filter as an ODBC parameter, binds the first returned table to the grid and
        /// keeps the whole DataSet in Session["dsItemLink"] for paging and export. Any other type
        /// value leaves the grid untouched.
        /// </summary>
        private void FillGrid()
        {

            Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In FillGrid()"; Session["ErrorPosition"] = "Before binding the grid";
            strAreaIds = string.Empty;
            OdbcCommand cmm = new OdbcCommand();
            OdbcDataAdapter adp = new OdbcDataAdapter();
            // Cleared before each search, so the @SelDivision value passed below is always an
            // empty string here, and later ContextKey builds see it empty.
            Session["ItemClassificationCriteria"] = string.Empty;
            try
            {
                // Page_Load's finally block closed conn, so it is reopened for this postback.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string sCode;
                string iCode;
                string sStatename = "";
                string spdistributorstatename = "";

                // The area filter uses the ids in txtAreaID but only when txtAreaName is filled.
                // For ids "12,34" the loop builds " AreaParentId like ('%12%') or AreaParentId
                // like ('%34%') or".
                if (!string.IsNullOrEmpty(txtAreaName.Text))
                {
                    strAreaId = txtAreaID.Text;
                    string[] values = strAreaId.Split(',');
                    foreach (string strArea in values)
                    {
                        // Single quotes are doubled because the fragment is later read as SQL text
                        // inside a quoted LIKE pattern.
                        strAreaIds = strAreaIds + " AreaParentId like ('%" + strArea.Replace("'", "''") + "%') or";
                    }

                    if (strAreaIds.Length > 0)
                    {
                        // Removing two characters strips the trailing "or", leaving " AreaParentId
                        // like ('%12%') or AreaParentId like ('%34%') " with its trailing space.
                        AreaId = strAreaIds.Substring(0, strAreaIds.Length - 2);
                    }
                }
                else
                {
                    // With no area name, AreaId becomes empty and replaces the value Page_Load got
                    // from link.GetAreaId.
                    AreaId = string.Empty;
                }


                // The empty-string concatenations leave the text unchanged; sCode is simply the
                // code text or "".
                if (txtCode.Text == "")
                {
                    sCode = "";
                }
                else
                {
                    sCode = "" + txtCode.Text + "";
                }

                // The text box only decides whether an item was chosen; the value sent is the id
                // held in hdfItemid.
                if (txtItemCode.Text == "")
                {
                    iCode = "";
                }
                else
                {

                    iCode = "" + hdfItemid.Value.ToString() + "";
                }



                // Reads LinkFilter only when a state or branch is chosen; in branch mode
                // spdistributorstatename stays empty.
                if (ddlState.SelectedIndex > 0)
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string filterfrom = genObj.ReturnScaler(connectionString, strQuery);
                    if (filterfrom == "" || filterfrom == "STATE")
                    {

                        strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                        spdistributorstatename = genObj.ReturnScaler(connectionString, strQuery);
                    }
                }

                // With a level name such as Zone and value 5, this appends " and
                // pdistributor.ZoneID = '5'". Without one, it appends " and pdistributor.BranchID
                // = 5" unquoted, which also happens when LinkFilter is STATE but the level lookup
                // is empty.
                if (ddlState.SelectedIndex > 0)
                {
                    if (spdistributorstatename != "")
                    {
                        sStatename = sStatename + " and pdistributor." + spdistributorstatename + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                    }
                    else
                    {
                        sStatename = sStatename + " and pdistributor.BranchID = " + ddlState.SelectedValue;
                    }
                }
                // The "All" item's value equals its text, so any other selected value is a real
                // distributor id appended without quotes.
                if (!cmbDistributor.SelectedValue.Equals("All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)))
                {
                    sStatename = sStatename + " and Pdistributor.DistributorId = " + cmbDistributor.SelectedValue;
                }

                // Only a positive integer division id is passed on; the "All Divisions" item
                // (value "0") or non-numeric text leaves FilterDivision empty.
                string FilterDivision = string.Empty;
                int selectedDivisionId;
                if (!string.IsNullOrEmpty(ddlDivision.SelectedValue) && int.TryParse(ddlDivision.SelectedValue, out selectedDivisionId))
                {
                    if (selectedDivisionId > 0)
                    {
                        FilterDivision = ddlDivision.SelectedValue;
                    }
                }

                if (Convert.ToString(rbnType.SelectedValue) == "New")
                {
                    connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    // SelectedIndex 0 is the "All" item, so distributorid is sent as "". In this
                    // branch empty code or item id goes as DBNull, while the distributor branch
                    // below sends empty strings.
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        string Query;
                        // ODBC binds ? markers by position, not by name, so the Parameters.Add
                        // calls must stay in the same order as the markers.
                        Query = "exec prItemUnlinked @UserId = ?, @distributorid = ?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @distItemId = ?, @distAreaFilter = ?, @FilterDivision = ?";
                        cmm = new OdbcCommand(Query, conn);
                        cmm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                        cmm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = "";
                        cmm.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = AreaId;
                        // The checkbox state goes as a bit, true or false.
                        cmm.Parameters.Add(new OdbcParameter("HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmm.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = !String.IsNullOrEmpty(sCode) ? sCode : (object)DBNull.Value;
                        cmm.Parameters.Add(new OdbcParameter("distItemId", OdbcType.VarChar)).Value = !String.IsNullOrEmpty(iCode) ? iCode : (object)DBNull.Value;
                        cmm.Parameters.Add(new OdbcParameter("distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                        cmm.Parameters.Add(new OdbcParameter("FilterDivision", OdbcType.VarChar)).Value = FilterDivision;


                        adp = new OdbcDataAdapter(cmm);
                        ds = new DataSet();

                        // A timeout of 0 lets the unlinked search run with no time limit; the
                        // linked search below uses 120 seconds.
                        adp.SelectCommand.CommandTimeout = 0;
                        adp.Fill(ds, "distributorsitemmaster");
                        Session["ErrorPosition"] = "After call to the FillGrid function";
                    }
                    else
                    {
                        string Query;

                        Query = "exec prItemUnlinked @UserId = ?, @distributorid = ?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @distItemId = ?, @distAreaFilter = ?,@FilterDivision = ?";
                        cmm = new OdbcCommand(Query, conn);
                        cmm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                        cmm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                        cmm.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = AreaId;
                        cmm.Parameters.Add(new OdbcParameter("HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmm.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = sCode;
                        cmm.Parameters.Add(new OdbcParameter("distItemId", OdbcType.VarChar)).Value = iCode;
                        cmm.Parameters.Add(new OdbcParameter("distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                        cmm.Parameters.Add(new OdbcParameter("FilterDivision", OdbcType.VarChar)).Value = FilterDivision;

                        adp = new OdbcDataAdapter(cmm);
                        ds = new DataSet();

                        adp.SelectCommand.CommandTimeout = 0;
                        adp.Fill(ds, "distributorsitemmaster");
                        Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                    }

                    // The view wraps the filled table for binding, while the whole DataSet goes to
                    // session for navigators and exports.
                    DataView view = new DataView();
                    view.Table = ds.Tables["distributorsitemmaster"];
                    Session["dsItemLink"] = ds;
                    // Tables[0] is the first result set the procedure returned.
                    int RowCount = ds.Tables[0].Rows.Count;
                    int PgIndex = 0;
                    if (Session["ItemLinkPgIndex"] != null)
                        PgIndex = int.Parse(Session["ItemLinkPgIndex"].ToString());

                    // Steps back one page when the row count is a positive multiple of 10 and the
                    // stored index is above 0. For example, 20 rows with stored index 2 give page
                    // 1, while 25 rows keep 2. Coming from btSearch_Click, the stored index is 0,
                    // so the else branch applies.
                    if (RowCount % 10 == 0 && RowCount > 0 && PgIndex > 0)
                    {
                        dgItemLink.CurrentPageIndex = PgIndex - 1;
                    }
                    else
                    {
                        dgItemLink.CurrentPageIndex = PgIndex;
                    }

                    dgItemLink.DataSource = view;
                    dgItemLink.DataBind();
                    // Enabled once any result set exists, including an empty one.
                    btnExcel.Enabled = true;
                    Session["ErrorPosition"] = "After dgItemLink.DataBind()";

                }



                // Runs prItemLinked. The four branches below differ only in distributorid ("" for
                // "All" or the selected value) and itemid ("" when no item text is entered,
                // otherwise hdfItemid).
                if (Convert.ToString(rbnType.SelectedValue) == "Linked")
                {
                    connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                    if (txtItemCode.Text == "")
                    {
                        if (cmbDistributor.SelectedIndex == 0)
                        {
                            strQuery = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                            cmm = new OdbcCommand(strQuery, conn);
                            cmm.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                            cmm.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = "";
                            cmm.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = "";
                            // AreaCode is sent as NVarChar here; the unlinked call sends it as
                            // VarChar.
                            cmm.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                            cmm.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                            cmm.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = sCode;
                            // Always empty from FillGrid, because the session value was cleared at
                            // the start of this method.
                            cmm.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                            cmm.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                            cmm.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = FilterDivision;
                        }
                        else
                        {
                            strQuery = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                            cmm = new OdbcCommand(strQuery, conn);
                            cmm.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                            cmm.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                            cmm.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = "";
                            cmm.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                            cmm.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                            cmm.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = sCode;
                            cmm.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                            cmm.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                            cmm.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = FilterDivision;
                        }
                    }
                    else
                    {
                        if (cmbDistributor.SelectedIndex == 0)
                        {
                            strQuery = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                            cmm = new OdbcCommand(strQuery, conn);
                            cmm.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                            cmm.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = "";
                            cmm.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = hdfItemid.Value.ToString();
                            cmm.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                            cmm.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                            cmm.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = sCode;
                            cmm.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                            cmm.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                            cmm.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = FilterDivision;
                        }
                        else
                        {
                            strQuery = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                            cmm = new OdbcCommand(strQuery, conn);
                            cmm.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                            cmm.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                            cmm.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = hdfItemid.Value.ToString();
                            cmm.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                            cmm.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                            cmm.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = sCode;
                            cmm.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                            cmm.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = sStatename;
                            cmm.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = FilterDivision;
                        }
                    }

                    adp = new OdbcDataAdapter(cmm);
                    ds = new DataSet();
                    // The linked search is given 120 seconds before the command times out.
                    adp.SelectCommand.CommandTimeout = 120;
                    adp.Fill(ds, "itemlink");

                    DataView view = new DataView();
                    view.Table = ds.Tables["itemlink"];
                    // Overwrites the previous search result, so later exports always reflect this
                    // search.
                    Session["dsItemLink"] = ds;
                    int RowCount = ds.Tables[0].Rows.Count;
                    int PgIndex = 0;
                    if (Session["ItemLinkPgIndex"] != null)
                        PgIndex = int.Parse(Session["ItemLinkPgIndex"].ToString());

                    // Uses the same rule as the unlinked branch: a positive multiple of 10 rows
                    // with a stored index above 0 steps back one page.
                    if (RowCount % 10 == 0 && RowCount > 0 && PgIndex > 0)
                    {
                        dgItemLink.CurrentPageIndex = PgIndex - 1;
                    }
                    else
                    {
                        dgItemLink.CurrentPageIndex = PgIndex;
                    }

                    dgItemLink.DataSource = view;
                    dgItemLink.DataBind();
                    btnExcel.Enabled = true;
                    Session["ErrorPosition"] = "After dgItemLink.DataBind()";
                }

            }
            catch (OdbcException er)
            {
                // Only ODBC errors are logged; other exceptions propagate after the finally block
                // closes the connection.
                exp.WriteToLog("ItemLink.aspx.cs:In FillGrid() Function", er.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Rebinds the grid from the session DataSet without querying again. Before binding, it
        /// renames any DEALERNAME column to contactperson; the rename changes the session object
        /// itself, so btnExcel_Click later finds contactperson.
        /// </summary>
        private void BindGrid()
        {
            DataSet ds = new DataSet();
            // The new DataSet created on the line above is replaced at once; a null session entry
            // binds null and renders an empty grid.
            ds = (DataSet)Session["dsItemLink"];
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataTable dt in ds.Tables)
                {
                    if (dt.Columns.Contains("DEALERNAME"))
                    {
                        dt.Columns["DEALERNAME"].ColumnName = "contactperson";
                    }
                }
            }

            // A DataGrid bound to a DataSet with no DataMember shows its first table.
            dgItemLink.DataSource = ds;
            dgItemLink.DataBind();
        }

        /// <summary>
        /// The navigator must pass a boxed Int32 as CommandArgument, or the cast throws. After
        /// rebinding it stores the page count and the rows on the current page; with 25 rows at 10
        /// per page, the last page gives Pages = 3 × 5 = 15 and page 0 gives 3 × 10 = 30.
        /// btnSelectedRecord_Click compares Pages with the new row count.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
        {
            dgItemLink.CurrentPageIndex = (Int32)e.CommandArgument;
            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
            BindGrid();
            Session["ItemLinkPgCount"] = dgItemLink.PageCount;
            Session["OldDataSet"] = dgItemLink.Items.Count;
            PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command, for the second navigator, so all three keep
        /// the same session paging values.
        /// </summary>
        private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
        {
            dgItemLink.CurrentPageIndex = (Int32)e.CommandArgument;
            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
            BindGrid();
            Session["ItemLinkPgCount"] = dgItemLink.PageCount;
            Session["OldDataSet"] = dgItemLink.Items.Count;

            PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Same steps as the other navigator handlers, for the third navigator.
        /// </summary>
        private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
        {
            dgItemLink.CurrentPageIndex = (Int32)e.CommandArgument;
            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
            BindGrid();
            Session["ItemLinkPgCount"] = dgItemLink.PageCount;
            Session["OldDataSet"] = dgItemLink.Items.Count;

            PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Clears the filters, the grid and the session result set. The code text boxes and the
        /// has-sales checkbox keep their values.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            // SelectedIndex -1 clears the selection, so the dropdown shows its first item, the
            // "All" entry, again.
            cmbDistributor.SelectedIndex = -1;
            ddlState.SelectedIndex = 0;
            ddlDivision.SelectedIndex = 0;
            rbnType.SelectedValue = "New";
            // Binding a null source renders an empty grid; clearing the session entry leaves the
            // navigators and exports nothing to show.
            dgItemLink.DataSource = null;
            Session["dsItemLink"] = null;
            btnExcel.Enabled = false;
            dgItemLink.DataBind();
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
            txtAreaID.Text = string.Empty;
            txtAreaName.Text = string.Empty;
        }

        /// <summary>
        /// Re-runs the current search and tries to keep the user on the same page. It builds the
        /// same filters as FillGrid, but as one literal EXEC string passed to link.FillGrid with
        /// quotes escaped by hand, and then picks a page index from the new row count and the
        /// paging values the navigators stored in session.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()"; Session["ErrorPosition"] = "Before defining the connectionstring";

            // The string fields are reset because their values from an earlier call in the same
            // page life would otherwise be appended to.
            strAreaId = string.Empty;
            strAreaIds = string.Empty;
            try
            {
                string sCode;
                string iCode;
                string sStatename = "";
                string spdistributorstatename = "";

                if (!string.IsNullOrEmpty(txtAreaName.Text))
                {
                    strAreaId = txtAreaID.Text;
                    string[] values = strAreaId.Split(',');
                    foreach (string strArea in values)
                    {
                        // The fragment goes inside a quoted literal in the EXEC text, so there are
                        // two layers of doubling. '' becomes ' and '''' becomes '' after SQL reads
                        // the literal, so the procedure receives the same text FillGrid passes as
                        // a parameter, for example " AreaParentId like ('%12%') or".
                        strAreaIds = strAreaIds + " AreaParentId like (''%" + strArea.Replace("'", "''''") + "%'') or";
                    }

                    if (strAreaIds.Length > 0)
                    {
                        AreaId = strAreaIds.Substring(0, strAreaIds.Length - 2);
                    }
                }
                else
                {
                    AreaId = string.Empty;
                }



                if (txtCode.Text == "")
                {
                    // Each piece carries its leading comma, so an empty code becomes the literal
                    // argument '' and a code O'K becomes 'O''K'.
                    sCode = ",''";
                }
                else
                {
                    sCode = ",'" + txtCode.Text.Replace("'", "''") + "'";
                }

                // The text box only decides whether the item argument is empty; the id written
                // into the EXEC comes from hdfItemid.
                if (txtItemCode.Text == "")
                {
                    iCode = ",''";
                }
                else
                {

                    iCode = ",'" + hdfItemid.Value.ToString().Replace("'", "''") + "'";
                }

                if (ddlState.SelectedIndex > 0)
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string filterfrom = genObj.ReturnScaler(connectionString, strQuery);
                    if (filterfrom == "" || filterfrom == "STATE")
                    {

                        strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                        spdistributorstatename = genObj.ReturnScaler(connectionString, strQuery);
                    }
                }

                if (ddlState.SelectedIndex > 0)
                {
                    if (spdistributorstatename != "")
                    {
                        // Uses the same two-layer quoting as the area fragment; unlike FillGrid,
                        // the branch value is quoted here as well.
                        sStatename = sStatename + " and pdistributor." + spdistributorstatename + "ID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                    }
                    else
                    {
                        sStatename = sStatename + " and pdistributor.BranchID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                    }

                }
                if (!cmbDistributor.SelectedValue.Equals("All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)))
                {
                    // The distributor id is also quoted in this version of the filter, using the
                    // doubled-quote form.
                    sStatename = sStatename + " and Pdistributor.DistributorId = ''" + cmbDistributor.SelectedValue.Replace("'", "''''") + "''";
                }

                // Division Filterisation
                string FilterDivision = string.Empty;
                int selectedDivisionId;
                if (!string.IsNullOrEmpty(ddlDivision.SelectedValue) && int.TryParse(ddlDivision.SelectedValue, out selectedDivisionId))
                {
                    if (selectedDivisionId > 0)
                    {
                        FilterDivision = ddlDivision.SelectedValue;
                    }
                }
                // A null UserId becomes "", and single quotes are doubled so the value stays
                // inside its literal.
                string userIdValue = (UserId ?? string.Empty).Replace("'", "''");
                string distributorValue = cmbDistributor.SelectedValue.ToString().Replace("'", "''");
                if (Convert.ToString(rbnType.SelectedValue) == "New")
                {
                    string connstring = ConfigurationSettings.AppSettings["ConnectionString"];
                    string query;
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        // The arguments go in the same order as FillGrid's parameters.
                        // chkHasSales.Checked is written through bool.ToString, giving 'True' or
                        // 'False'.
                        query = "exec prItemUnlinked '" + userIdValue + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + iCode + ",'" + sStatename + "','" + FilterDivision + "'";
                        // The returned DataSet must contain the named table, which the lines below
                        // read.
                        ds = link.FillGrid(connstring, query, "distributorsitemmaster");
                        Session["ErrorPosition"] = "After call to the FillGrid function";
                    }
                    else
                    {
                        query = "exec prItemUnlinked '" + userIdValue + "','" + distributorValue + "','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + iCode + ",'" + sStatename + "','" + FilterDivision + "'";
                        ds = link.FillGrid(connstring, query, "distributorsitemmaster");
                        Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                    }

                    DataView view = new DataView();
                    view.Table = ds.Tables["distributorsitemmaster"];

                    dgItemLink.DataSource = view;
                    Session["dsItemLink"] = ds;
                    btnExcel.Enabled = true;


                    // From the new row count and the session page size and count, the checks below
                    // choose the page to show. NewPgCount is the last page index from before the
                    // re-run.
                    Session["SessiondsSELECT"] = ds.Tables["distributorsitemmaster"].Rows.Count;
                    int SELECTResult = Convert.ToInt32(Session["SessiondsSELECT"]);
                    int PageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    int RowPerPage = Convert.ToInt32(Session["RowCount"]);
                    int PgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                    int NewPgCount = PgCount - 1;

                    int remResult;
                    // A page size of 0 would make % throw DivideByZeroException, so the remainder
                    // is forced to 0 instead.
                    if (RowPerPage == 0)
                    {
                        remResult = 0;
                    }
                    else
                    {
                        remResult = (SELECTResult % RowPerPage);
                    }
                    int Pages = Convert.ToInt32(Session["Pages"]);

                    // Fewer rows than one page always means page 0.
                    if (SELECTResult < RowPerPage)
                    {
                        dgItemLink.CurrentPageIndex = 0;
                        dgItemLink.DataBind();
                        Session["ErrorPosition"] = "After dgItemLink.DataBind()";
                    }
                    else if (PageIndex < NewPgCount)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else if (remResult == 0)
                    {
                        // Reached when the old last page was in view and the new count fills whole
                        // pages. For example, at 10 per page, 3 old pages and 1 row on page 2 give
                        // Pages 3; a new count of 20 is not equal to 3, so the grid moves back to
                        // index 1.
                        int NewCal = PageIndex - 1;

                        if (NewCal < 0)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (SELECTResult == Pages)
                        {
                            dgItemLink.CurrentPageIndex = PageIndex;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                            Session["ItemLinkPgCount"] = dgItemLink.PageCount;
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = PageIndex - 1;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                        }

                    }
                    else
                    {
                        // A partial last page still holds rows, so the stored index is kept.
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }

                }



                // Builds the prItemLinked EXEC in the same argument order as FillGrid. The
                // classification criteria from session is written between quotes as it stands, and
                // sCode already carries its leading comma.
                if (Convert.ToString(rbnType.SelectedValue) == "Linked")
                {
                    string connstring = ConfigurationSettings.AppSettings["ConnectionString"];
                    string query;
                    if (txtItemCode.Text == "")
                    {
                        if (cmbDistributor.SelectedIndex == 0)
                        {
                            query = "exec prItemLinked '" + userIdValue + "','','','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + sStatename + "' ,'" + FilterDivision + "'";
                        }
                        else
                        {
                            query = "exec prItemLinked '" + userIdValue + "','" + distributorValue + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + ",'" + Session["ItemClassificationCriteria"].ToString() + "'" + ",'" + sStatename + "','" + FilterDivision + "'";
                        }
                    }
                    else
                    {
                        if (cmbDistributor.SelectedIndex == 0)
                        {
                            query = "exec prItemLinked '" + userIdValue + "','','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + ",'" + Session["ItemClassificationCriteria"].ToString() + "'" + ",'" + sStatename + "','" + FilterDivision + "'";
                        }
                        else
                        {
                            query = "exec prItemLinked '" + userIdValue + "','" + distributorValue + "','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + sCode + ",'" + Session["ItemClassificationCriteria"].ToString() + "'" + ",'" + sStatename + "','" + FilterDivision + "'";
                        }
                    }

                    // All four branches share this fill; the table name "itemlink" matches the one
                    // read below.
                    ds = link.FillGrid(connstring, query, "itemlink");
                    DataView view = new DataView();
                    view.Table = ds.Tables["itemlink"];

                    dgItemLink.DataSource = view;
                    Session["dsItemLink"] = ds;
                    btnExcel.Enabled = true;


                    // The same page-choice rules as the New branch follow, except that the
                    // equal-count case does not refresh ItemLinkPgCount.
                    Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                    int SELECTResult = Convert.ToInt32(Session["SessiondsSELECT"]);
                    int PageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    int RowPerPage = Convert.ToInt32(Session["RowCount"]);
                    int PgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                    int NewPgCount = PgCount - 1;

                    int remResult;
                    if (RowPerPage == 0)
                    {
                        remResult = 0;
                    }
                    else
                    {
                        remResult = (SELECTResult % RowPerPage);
                    }
                    int Pages = Convert.ToInt32(Session["Pages"]);

                    if (SELECTResult < RowPerPage)
                    {
                        dgItemLink.CurrentPageIndex = 0;
                        dgItemLink.DataBind();
                    }
                    else if (PageIndex < NewPgCount)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else if (remResult == 0)
                    {
                        int NewCal = PageIndex - 1;

                        if (NewCal < 0)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (SELECTResult == Pages)
                        {
                            dgItemLink.CurrentPageIndex = PageIndex;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = PageIndex - 1;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                        }

                    }
                    else
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                }
            }

            catch (OdbcException er)
            {
                // Only ODBC errors are caught; link.FillGrid takes a connection string, so there
                // is no page connection to close here.
                exp.WriteToLog("ItemLink.aspx.cs:In btnSelectedRecord_Click() Function", er.ToString());
            }
        }

        //To ensure that "HAS SALES" checkbox gets disabled when "SEARCH FOR"= LINKED ITEM
        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is the "Linked" item, so the flag is also unchecked and the context key
            // built below carries False.
            if (rbnType.SelectedIndex == 1)
            {
                chkHasSales.Enabled = false;
                chkHasSales.Checked = false;
            }
            else
            {
                chkHasSales.Enabled = true;
            }

            if (rbnType.SelectedValue == "New")
            {
                HiddenField1.Value = "New";
            }
            else if (rbnType.SelectedValue == "Linked")
            {
                HiddenField1.Value = "Linked";
            }
            // Same key layout as in Page_Load: distributor, type, has-sales flag, quoted
            // classification criteria.
            aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
        }

        /// <summary>
        /// Rebuilds the autocomplete context key so suggestions follow the newly chosen
        /// distributor.
        /// </summary>
        protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
        {
            aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
        }

        /// <summary>
        /// Fills the division dropdown from SubgroupMaster rows in group DIVISION. The "All
        /// Divisions" item with value "0" is inserted after the try even if the query fails, so the
        /// list always has that first entry, which FillGrid treats as no division filter.
        /// </summary>
        private void BindDivisionDropdown()
        {
            string query = "SELECT Id, Name FROM SubgroupMaster WHERE Groupid = 'DIVISION'";
            try
            {
                // Page_Load calls this before its finally block, so the connection left open here
                // is closed there.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // The using blocks dispose the command and adapter, not the shared connection.
                using (var cmd = new OdbcCommand(query, conn))
                {
                    using (var da = new OdbcDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        da.Fill(dt);

                        ddlDivision.DataSource = dt;
                        ddlDivision.DataTextField = "Name";
                        ddlDivision.DataValueField = "Id";
                        ddlDivision.DataBind();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with an empty location, and the dropdown keeps whatever items
                // it had.
                exp.WriteToLog("", ex.ToString());
            }

            // Add default item
            ddlDivision.Items.Insert(0, new ListItem("All Divisions", "0"));
        }

        /// <summary>
        /// Has no body; the division choice is read only when a search runs.
        /// </summary>
        protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void btnFilterByDivision_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same context-key rebuild as cmbDistributor_SelectedIndexChanged.
        /// </summary>
        protected void cmbDistributor_SelectedIndexChanged1(object sender, EventArgs e)
        {
            aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
        }

        /// <summary>
        /// Exports the session result set. It builds a criteria line and looks up the display name
        /// for distributors. When Session["IsExcel"] is true it builds a workbook through the Excel
        /// interop library in ~/ManualExcelsheet; otherwise it writes the HTML markup from
        /// exp.Export_Master_Excel to an .xls file. Either way the file is opened with a
        /// window.open startup script.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            string aa = string.Empty;
            string ss = string.Empty;
            string bb = string.Empty;
            Boolean excelData = false;
            string custFieldName = string.Empty;
            Session["ErrorLocation"] = "Error in ItemLink.aspx.cs :btnExportExcel_Click"; Session["ErrorPosition"] = "Before calling btnExportExcel_Click";
            // For a label "Item :" the title is "Item Link".
            string reportTitle = lblItems.Text.Substring(0, (lblItems.Text.Length - 2)) + " Link";
            string filtercriteria = "";
            string Crit = string.Empty;
            try
            {
                // With all distributors, no codes and has-sales off, the result is " Search For
                // :New Item,  Has Sales : False", where the radio text comes from the label set in
                // Page_Load.
                if (!cmbDistributor.SelectedItem.Text.Equals("All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)))
                {
                    Crit = lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
                }
                Crit = Crit + " Search For :" + rbnType.SelectedItem.Text + ", ";
                if (txtItemCode.Text.Trim() != string.Empty)
                {
                    Crit = Crit + lblItems.Text + " " + txtItemCode.Text.Trim() + ", ";
                }
                if (txtCode.Text.Trim() != string.Empty)
                {
                    Crit = Crit + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
                }
                if (chkHasSales.Checked == true)
                {
                    Crit = Crit + " Has Sales : True";
                }
                else
                {
                    Crit = Crit + " Has Sales : False";
                }

                // custFieldName stays empty when ReportControlMaster has no Distributor row.
                string Querystring = "select ControlName from ReportControlMaster where ControlId = 'Distributor'";
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                OdbcCommand cmd = new OdbcCommand(Querystring, conn);
                object val;
                try
                {
                    val = cmd.ExecuteScalar();
                    if (val != null)
                    {
                        custFieldName = val.ToString();
                    }
                }
                finally
                {
                    // Disposes the command in a finally block, which has the same effect as a
                    // using block.
                    if (cmd != null)
                        ((IDisposable)cmd).Dispose();
                }
                // No new query runs; this is the DataSet from the last search or re-run, and it is
                // null if there has been none.
                DataSet dsItemLink = (DataSet)Session["dsItemLink"];

                // Session["IsExcel"] must be set to "True" or "False"; null throws
                // NullReferenceException and other text throws FormatException, neither of which
                // the OdbcException handler catches.
                excelData = Convert.ToBoolean(Session["IsExcel"].ToString());


                if (excelData == true)
                {
                    if (dsItemLink != null && dsItemLink.Tables.Count > 0)
                    {
                        // Renames contactperson (set by BindGrid) to the looked-up name plus
                        // "NAME", for example X becomes XNAME. The session object changes, so a
                        // later export finds no contactperson column to rename.
                        foreach (DataTable dt in dsItemLink.Tables)
                        {
                            if (dt.Columns.Contains("contactperson"))
                            {
                                dt.Columns["contactperson"].ColumnName = custFieldName + "NAME";
                            }
                        }

                    }
                    filtercriteria = string.Empty;
                    ss = string.Empty;
                    aa = string.Empty;
                    // The file extension comes from the FileExtension setting rather than being
                    // fixed.
                    string extension = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");

                    // The name is <UserName>_<title>_<stamp>.<extension>, with a stamp such as
                    // 2001Jan0102...; hh is a 12-hour clock, so morning and evening exports at the
                    // same clock time get the same name.
                    aa = (string)Session["UserName"] + "_" + reportTitle + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;

                    String DIRPath = Server.MapPath("~/ManualExcelsheet");
                    ss = aa;
                    bb = System.IO.Path.Combine(DIRPath, ss);
                    // An older file with the same name is deleted so the workbook is written
                    // fresh.
                    if (File.Exists(bb))
                    {
                        File.Delete(bb);
                    }
                    // A relative URL, so window.open resolves it against the page's own folder.
                    ss = "ManualExcelsheet/" + ss;

                    // The Control and WC header lines are empty, and an empty date format makes
                    // dates use the fixed pattern.
                    GenerateExcelUsingExcelObject(dsItemLink, bb, (string)Session["CompName"], reportTitle, "", "", Crit, true, true, string.Empty);

                    String sb = "<script language=JavaScript>window.open('" + ss + "','ItemLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // Only one script is registered under the key "clientScript" per response.
                    if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sb);
                    }

                }
                else
                {
                    // The HTML export is written as .xls next to the page, because Server.MapPath
                    // resolves a bare file name against the current request's folder.
                    aa = (string)Session["UserName"] + "_" + reportTitle + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    bb = Server.MapPath(aa);
                    if (File.Exists(bb))
                    {
                        File.Delete(bb);
                    }
                    StringWriter stw = new StringWriter();
                    HtmlTextWriter htextw = new HtmlTextWriter(stw);

                    // Reads the session DataSet again; it is the same object as dsItemLink, so any
                    // rename above applies to it too.
                    string a = exp.Export_Master_Excel((string)Session["CompName"], reportTitle, "", "", Crit, (DataSet)Session["dsItemLink"], true, true);
                    // AppendText creates the file, because any older copy was deleted just above.
                    StreamWriter sw = File.AppendText(bb);
                    sw.WriteLine(a);
                    sw.Close();

                    String s = "<script language=JavaScript>window.open('" + aa + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
                    }
                }
            }
            catch (OdbcException er)
            {
                exp.WriteToLog("Itemlink.aspx.cs :btnExcel_Click()", er.ToString());
            }
            finally
            {
                // Closes the connection opened for the ReportControlMaster lookup.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Lays out a sheet: rows 1 to 6 hold merged header lines, row 7 holds column names, and
        /// data starts at row 8. Values are collected into a 2D array and written in one Value2
        /// call instead of one cell at a time. The finally block saves to strFilePath and shuts
        /// Excel down whether or not the fill succeeded.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC,
            string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            Double dblText;
            int iRow = 0, iColCount = 0, iRowCount = 0, cnt = 0;
            bool checkDecimalNotation = false;
            string strText = String.Empty;
            // Only the first table of the DataSet is exported.
            DataTable dataTable = ds.Tables[0];
            Excel.Application excelApp = null;
            Excel.Workbook wb = null;
            Excel.Worksheet ws = null;
            Object missing = Type.Missing;

            excelApp = new Excel.ApplicationClass();
            // One sheet per new workbook, so Worksheets[1] is the only sheet.
            excelApp.SheetsInNewWorkbook = 1;

            wb = excelApp.Workbooks.Add(missing);
            ws = (Excel.Worksheet)wb.Worksheets[1];

            try
            {
                string[] strColumnHeader = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
                string[,] mainHeaderText = new string[strColumnHeader.Length + 1, 1];
                // The array has one spare row, matching the target range below; for 5 data rows it
                // is 6 rows tall and the range covers rows 8 to 13, so the spare row stays empty.
                object[,] dataTableArray = new object[dataTable.Rows.Count + 1, dataTable.Columns.Count];
                string[,] dthcolumnHeader = new string[1, dataTable.Columns.Count];

                int i = 0;
                int j = 0;

                // i is incremented before use, so header line a goes to row a + 1: the company
                // name to row 1 and the criteria to row 6, each merged across all data columns.
                for (int a = 0; a < strColumnHeader.Length; a++)
                {
                    string strValue = strColumnHeader[a];
                    mainHeaderText[i, j] = strValue;
                    i = i + 1;
                    ws.get_Range("A" + i, ws.get_Range(ws.Cells[i, 1], ws.Cells[i, dataTable.Columns.Count])).Merge(true);
                    ws.get_Range("A" + i, ws.get_Range(ws.Cells[i, 1], ws.Cells[i, dataTable.Columns.Count])).Value2 = strValue;
                }

                // Colors the whole six-row header block.
                ws.get_Range("A1", ws.get_Range(ws.Cells[1, 1], ws.Cells[6, dataTable.Columns.Count])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

                string strColumnValue = string.Empty;
                if (dataTable.Rows.Count > 0)
                {
                    // iRowCount counts data rows and cnt indexes the array row. Column names are
                    // captured only while handling the first row, so an empty table leaves the
                    // header row blank.
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        iColCount = 0;
                        // iRow is the column index within the current array row and is reset for
                        // each data row.
                        iRow = 0;
                        iRowCount = iRowCount + 1;
                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            strColumnValue = string.Empty;
                            if (iRowCount == 1)
                            {
                                dthcolumnHeader[0, iColCount] = dataTable.Columns[iColCount].ColumnName;
                                iColCount = iColCount + 1;
                            }

                            if (!string.IsNullOrEmpty(dataRow[dc].ToString()))
                                strText = dataRow[dc].ToString();
                            else
                                strText = string.Empty;
                            if (!string.IsNullOrEmpty(strText) && double.TryParse(strText, out dblText))
                            {
                                checkDecimalNotation = strText.ToCharArray().All(ch => char.IsDigit(ch) || ch == '.');

                                if (checkDecimalNotation && strText.Contains("."))
                                {
                                    dataTableArray[cnt, iRow] = Math.Round(Convert.ToDecimal(strText), 3);
                                }
                                else
                                {
                                    dataTableArray[cnt, iRow] = Convert.ToDouble(strText);
                                }
                            }

                            else if (!string.IsNullOrEmpty(strText) && DateTime.TryParse(strText, out DateTime parsedDate))
                            {
                                strColumnValue = parsedDate.ToString("dd-MMM-yyyy HH:mm:ss");
                                dataTableArray[cnt, iRow] = strColumnValue.ToString().Trim();
                            }

                            else if (!string.IsNullOrEmpty(strText) && DateTime.TryParse(strText, out DateTime dt) && string.IsNullOrEmpty(strDateFormatType))
                            {
                                strColumnValue = dt.ToString("dd-MMM-yyyy HH:mm:ss");
                                dataTableArray[cnt, iRow] = strColumnValue.ToString().Trim();
                            }

                            else if (!string.IsNullOrEmpty(strText) && DateTime.TryParse(strText, out DateTime dt1) && !string.IsNullOrEmpty(strDateFormatType))
                            {
                                strColumnValue = dt1.ToString(strDateFormatType);
                                dataTableArray[cnt, iRow] = strColumnValue.ToString().Trim();
                            }

                            else if (!string.IsNullOrEmpty(strText))
                            {
                                // Any other non-empty text is stored trimmed.
                                dataTableArray[cnt, iRow] = strText.ToString().Trim();
                            }

                            
                            else
                            {
                                // Null or empty values become empty strings in the array.
                                dataTableArray[cnt, iRow] = "";
                            }
                            iRow++;
                        }
                        cnt++;
                    }
                }

                // Row 7 gets the captured column names in bold on a light cyan fill.
                if (isColumnHeader == true)
                {
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dataTable.Columns.Count]).Value2 = dthcolumnHeader;
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dataTable.Columns.Count]).Font.Bold = true;
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dataTable.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
                }
                // The whole block, from the header rows through the last data row, is given text
                // format before the values are written.
                ws.get_Range(ws.Cells[1, 1], ws.Cells[dataTable.Rows.Count + 7 + 1, dataTable.Columns.Count]).NumberFormat = "@";
                // One COM call writes every data row; the range and the array have the same size.
                ws.get_Range(ws.Cells[8, 1], ws.Cells[dataTable.Rows.Count + 7 + 1, dataTable.Columns.Count]).Value2 = dataTableArray;
                // Widths are fitted to the data columns after the values are written.
                ws.get_Range(ws.Cells[8, 1], ws.Cells[dataTable.Rows.Count + 7 + 1, dataTable.Columns.Count]).EntireColumn.AutoFit();

                exp.WriteToLog("", "Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                // Logs the counters and the last cell text to locate the failing value.
                exp.WriteToLog("Excel downloaded failed", ex.ToString());
                exp.WriteToLog("ItemLink.aspx.cs : GenerateExcelUsingExcelObject()", "Error at row number=" + iRowCount + " and column Number=" + iColCount + " and value =" + strText);

            }
            finally
            {
                // Close with true saves to strFilePath, so a workbook is written even after a
                // failure in the fill. The COM objects are then released so the Excel process can
                // exit.
                wb.Close(true, strFilePath, Type.Missing);
                excelApp.Workbooks.Close();
                excelApp.Quit();
                releaseObject(excelApp);
                releaseObject(wb);
                releaseObject(ws);
            }
        }

        /// <summary>
        /// Releases the given COM object and forces a garbage collection.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Excel object not released", ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }


        /// <summary>
        /// Wraps each session style string in double quotes so it can follow style= as an attribute
        /// value; for example "color:red" becomes "\"color:red\"", and a missing entry gives a pair
        /// of empty quotes.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        }

        /// <summary>
        /// Builds an HTML table string: a title row, then for each table in reverse order an
        /// optional block of header lines and column names, then one row per data row. Totals get
        /// white bold text, and when there is no column header a GRANDTOTAL or AVAILABILITY cell
        /// ends the row. Session["GeneratedOnDateTime"] is used once and then cleared.
        /// </summary>
        public string Export_To_Excel(string CName, string ReportTitle, string Control, string WC,
            string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            fetchExcelCss();
            string strGeneratedOnDateTime = "";
            StringBuilder sb = null;
            // The company-name argument is blanked, so it never appears in the output.
            CName = "";
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                // A stamp already in session wins; otherwise the current time is used, and the
                // finally block clears it so the next export starts fresh.
                if (System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                    strGeneratedOnDateTime = (string)System.Web.HttpContext.Current.Session["GeneratedOnDateTime"];
                else
                {
                    DateTime dateTime = System.DateTime.Now;
                    strGeneratedOnDateTime = dateTime.ToString("dd-MMM-yyyy HH:mm:ss");
                }
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);

                sb = new StringBuilder();
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                sb.Append("<table>");

                // The title cell spans the first table's column count and is closed by the first
                // header block below.
                sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);


                // Tables are written from last to first.
                for (int l = oDS.Tables.Count - 1; l > -1; l--)
                {
                    int colCount = oDS.Tables[l].Columns.Count;
                    if (isColumnHeader == true)
                    {
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + "> Generated On " + @strGeneratedOnDateTime);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + Control);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + WC);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                        sb.Append("</TD></tr></table>");
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        // Column-name cells are written only when isSrno is also true.
                        for (int j = 0; j <= oDS.Tables[l].Columns.Count - 1; j++)
                        {
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    sb.Append("<td style=\"font-size:10pt;align=right;\"> " + oDS.Tables[l].Columns[j].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }

                    for (int i = 0; i <= oDS.Tables[l].Rows.Count - 1; i++)
                    {
                        bool blnIsBlank = false;
                        bool blnisDateFormat = false;
                        string strDateValue = string.Empty;
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[l].Columns.Count - 1; j++)
                        {
                            if (blnIsBlank == false)
                            {
                                bool blnFlag = IsNumeric(oDS.Tables[l].Rows[i][j].ToString());
                                // Reads the second column, so each table needs at least two
                                // columns; a value of TOTAL or GRANDTOTAL there marks a totals
                                // row.
                                string firstColValue = oDS.Tables[l].Rows[i][1].ToString();

                                // Date detection skips numeric text, so a value such as "2001"
                                // stays a number instead of being read as a year.
                                if (!string.IsNullOrEmpty(oDS.Tables[l].Rows[i][j].ToString()) && !blnFlag && DateTime.TryParse(oDS.Tables[l].Rows[i][j].ToString(), out DateTime dateResult))
                                {
                                    strDateValue = dateResult.ToString("dd-MMM-yyyy HH:mm:ss");
                                    blnisDateFormat = true;
                                }
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (firstColValue == "TOTAL" || firstColValue == "GRANDTOTAL")
                                        {
                                            
                                            if (blnFlag)
                                                sb.Append("<td><font color='white'><b>" + oDS.Tables[l].Rows[i][j].ToString() + "</b></font></td>");
                                            else
                                                sb.Append("<td align=left><font color='white'><b>" + oDS.Tables[l].Rows[i][j].ToString() + "</b></font></td>");
                                        }
                                        else
                                        {
                                            if (blnFlag)
                                                sb.Append("<td>" + oDS.Tables[l].Rows[i][j].ToString() + "</td>");
                                            else if (blnisDateFormat)
                                                sb.Append("<td align=left>" + strDateValue + "</td>");
                                            else
                                                sb.Append("<td align=left>" + oDS.Tables[l].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                // Without column headers, a GRANDTOTAL or AVAILABILITY value sets
                                // blnIsBlank, so the remaining cells of that row are skipped.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[l].Columns[j].ColumnName.ToString() != "GRANDTOTAL")
                                {
                                    string a = oDS.Tables[l].Rows[i][j].ToString();
                                    if (a == "GRANDTOTAL" || a == "AVAILABILITY")
                                        blnIsBlank = true;
                                    else
                                        sb.Append("<td>" + oDS.Tables[l].Rows[i][j].ToString() + "</td>");
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && oDS.Tables[l].Columns[j].ColumnName.ToString() != "SL")
                                    {
                                        sb.Append("<td>" + oDS.Tables[l].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                                // With neither flag set, SL and GRANDTOTAL columns are left out
                                // and the same stop rule applies.
                                if (isSrno == false && isColumnHeader == false && oDS.Tables[l].Columns[j].ColumnName.ToString() != "SL" && oDS.Tables[l].Columns[j].ColumnName.ToString() != "GRANDTOTAL")
                                {
                                    string a = oDS.Tables[l].Rows[i][j].ToString();
                                    if (a == "GRANDTOTAL" || a == "AVAILABILITY")
                                        blnIsBlank = true;
                                    else
                                        sb.Append("<td>" + oDS.Tables[l].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                sb.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            }

            catch (OdbcException er)
            {
            }

            finally
            {
                // Clearing this in finally makes a preset generated-on stamp last for one export
                // only.
                System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] = null;
            }
            return (sb.ToString());
        }
        /// <summary>
        /// Tries an integer parse and then a double parse with the current culture; "12" and "1.5"
        /// give true, while "abc" and "" give false.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool blnIsNatural;
            int i;
            blnIsNatural = int.TryParse(NDays, out i);
            if (blnIsNatural == false)
            {
                double j;
                blnIsNatural = double.TryParse(NDays, out j);
            }
            return blnIsNatural;
        }

        /// <summary>
        /// Opens the file at strFilePath and saves it again in the xlWorkbookNormal format under
        /// the same path. With alerts off, Excel does not ask before overwriting; failures are
        /// logged with the stack trace and the message.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Excel.Application excelApp = new Excel.ApplicationClass();
                excelApp.SheetsInNewWorkbook = 1;

                Excel.Workbook wb = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Switched off only around SaveAs and restored before closing.
                excelApp.DisplayAlerts = false;
                exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                wb.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false,
                               false, Excel.XlSaveAsAccessMode.xlNoChange,
                               Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing,
                               Type.Missing, Type.Missing, Type.Missing);
                exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
                excelApp.DisplayAlerts = true;
                wb.Close(true, strFilePath, Type.Missing);
                excelApp.Workbooks.Close();
                excelApp.Quit();
                Marshal.ReleaseComObject(wb);
                Marshal.ReleaseComObject(excelApp);
                excelApp = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }

        protected void HiddenField1_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the distributor dropdown for the chosen state or branch, restricted to the
        /// user's mapped areas, and marks inactive distributors with " (Closed)". The local
        /// strQuery holds the dropdown query, while this.strQuery is used for the settings lookups.
        /// </summary>
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strQuery = string.Empty;
            strQuery = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
            string filterfrom;
                if (ddlState.SelectedIndex > 0)
                {
                    this.strQuery = "select Name from settings where id='LinkFilter'";
                    filterfrom = genObj.ReturnScaler(connectionString, this.strQuery);

                    if (filterfrom == "" || filterfrom == "STATE")
                    {

                        this.strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                        string CountryOrState = genObj.ReturnScaler(connectionString, this.strQuery);

                        // When LinkFilter is STATE but no level name is found, no where clause is
                        // added, and every distributor is listed without the area restriction.
                        if (CountryOrState != "")
                        {
                            // A distributor qualifies when its areaid appears in AreaParentList
                            // under a parent path containing any UserAreaId mapped to this user.
                            strQuery = strQuery + " where pdistributor." + CountryOrState + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (UserId ?? string.Empty).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                        }
                    }
                    else
                    {
                        strQuery = strQuery + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (UserId ?? string.Empty).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    // With no state chosen, only the area restriction applies.
                    strQuery = strQuery + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (UserId ?? string.Empty).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
                }
                strQuery += " order by distributor";
                // Rebinding replaces the earlier list, so the "All" item has to be inserted again
                // just below.
                DataSet distributor = genObj.FillCombo(connectionString, "Distributor", strQuery);
                cmbDistributor.DataSource = distributor;
                cmbDistributor.DataTextField = "distributor";
                cmbDistributor.DataValueField = "distributorId";
                cmbDistributor.DataBind();
                cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + "");
            
        }

        /// <summary>
        /// Replaces the page output with a CSV download named
        /// &lt;UserName&gt;_&lt;label&gt;Link_&lt;stamp&gt;.csv, built from the session result set.
        /// Response.End stops the page so no HTML follows the data; the abort it raises is not an
        /// OdbcException, so the handler here does not catch it.
        /// </summary>
        protected void BtnExportToCsv_Click(object sender, EventArgs e)
        {


            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in Exporting to Excel on BtnExportToCsv_Click"; Session["ErrorPosition"] = "Before calling Export()";
            try
            {

                // Clears any buffered page output so only the CSV text is sent.
                Response.Clear();
                Session["ErrorPosition"] = "After calling Export()";
                string attachment = (string)Session["UserName"] + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" +
                                   Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                // The attachment disposition makes the browser download the text instead of
                // showing it.
                Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                Session["ErrorPosition"] = "Before calling createTextFile()";
                String createTextFileString = "";
                createTextFileString = createTextFile((string)Session["CompName"], "Item Link");
                Session["ErrorPosition"] = "After calling createTextFile()";

                Response.Write(createTextFileString);
                Response.End();

            }

            catch (OdbcException err)
            { exp.WriteToLog("btnDisplay_Click()", err.ToString()); }
        }
        /// <summary>
        /// Writes one quoted header line of column names, then one line per row with embedded
        /// double quotes doubled and DBNull written as "". For example, the value He said "hi"
        /// becomes "He said ""hi""", and lines end with \n. Session["dsItemLink"] must hold a
        /// result set, or the null DataSet throws here.
        /// </summary>
        private string createTextFile(string CName, string ReportTitle)
        {
            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in creating Text File"; Session["ErrorPosition"] = "Before callingStored Proceedure";
            StringBuilder sb = null;
            try
            {
                sb = new StringBuilder();
                DataSet oDs = (DataSet)Session["dsItemLink"];
                Session["ErrorPosition"] = "After callingStored Proceedure";
                int colCount = oDs.Tables[0].Columns.Count;
                int flag = 1;
                for (int k = 0; k < oDs.Tables[0].Columns.Count; k++)
                {
                    // DataColumn.ToString gives the column name for an ordinary column, so the
                    // header shows column names.
                    sb.Append("\"" + oDs.Tables[0].Columns[k] + "\"");
                    if (k < oDs.Tables[0].Columns.Count - 1)
                    {
                        sb.Append(",");
                    }
                }
                sb.Append("\n");
                foreach (DataRow dr1 in oDs.Tables[0].Rows)
                {
                    if (flag == 0)
                    {
                        Session["ErrorPosition"] = "if condition when flag is 0";
                        flag = 1;
                        continue;
                    }

                    // Every row is written with the same column count as the header line, so the
                    // CSV columns stay aligned.
                    for (int k = 0; k < colCount; k++)
                    {
                        if (!Convert.IsDBNull(dr1[k]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            sb.Append("\"" + dr1[k].ToString().Replace("\"", "\"\"") + "\"");
                            dr1[k].ToString();
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }
                        else
                        {
                            sb.Append("\"\"");
                        }

                        if (k < colCount - 1)
                        {
                            sb.Append(",");
                        }
                    }
                    sb.Append("\n");
                }
            }
            catch (OdbcException err)
            {
                exp.WriteToLog("btnDisplay_Click()", err.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Registers a script block that calls getAreaTree() in the browser after this postback;
        /// ScriptManager registration also works for partial-page postbacks, and the final true
        /// wraps the call in script tags.
        /// </summary>
        protected void btnGetAreaTree_Click(object sender, EventArgs e)
        {
            try
            {
                string functionCall = "getAreaTree()";

                System.Web.UI.ScriptManager.RegisterClientScriptBlock(sender as Control, GetType(), "alert", functionCall, true);
            }
            catch (OdbcException er)
            {
                exp.WriteToLog("ItemLink.aspx.cs btnGetAreaTree_Click()", er.ToString());
            }
        }

    }
}
