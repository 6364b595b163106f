/*
 * Serves a search page that lists items linked or not yet linked to distributors. It checks the
 * signed-in user's right to the page, fills the filter lists, runs prItemUnlinked for the New
 * choice or prItemLinked for the Linked choice, and shows the rows in a paged DataGrid. The result
 * DataSet is kept in Session["dsItemLink"], and BindGrid, the three navigator handlers, the Excel
 * export and the CSV export all read it from there, so a search must run before paging or
 * exporting has anything to show. The paging position passes between requests through the Session
 * keys ItemLinkPgIndex, ItemLinkPgCount and Pages. Excel output is built either through Excel COM
 * interop or as an HTML table saved with an .xls extension, and the export buttons are enabled
 * from a per-login role XML file that is read at the end of every load.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Linq;
using System.Text;

using System.Configuration;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
public partial class ItemLink : System.Web.UI.Page
{
    /// <summary>
    /// Used only for two lookups: GetAreaId supplies the user's starting AreaId, and
    /// FillDistributor supplies the first distributor list.
    /// </summary>
    Linking link = new Linking();
    /// <summary>
    /// Every logged step and every caught exception in this page is passed to exp.WriteToLog.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Scratch holder for the settings and area SQL handed to genObj; it is overwritten before each
    /// use and carries nothing between methods.
    /// </summary>
    string strQuery = "";
    /// <summary>
    /// Holds the NAME of the SETTINGS row LinkingInProcess. Only the exact text "0" lets Page_Load
    /// build the page.
    /// </summary>
    string strLinkingInProcess = "";
    GenClass genObj = new GenClass();
    /// <summary>
    /// Shared by FillGrid and btnSelectedRecord_Click, which replace it on each search before
    /// storing it in Session["dsItemLink"].
    /// </summary>
    DataSet ds;
    /// <summary>
    /// Filled from app settings in Page_Load and refilled in the search branches. FillProcedureGrid
    /// opens its connection from this field, so it must be set before that method runs.
    /// </summary>
    string connectionString = "";
    string strLoginId = string.Empty;
    String AreaId;
    /// <summary>
    /// Scratch copies of Session values that the navigator handlers use to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    String UserId;
    /// <summary>
    /// Quoted style strings that fetchExcelCss fills from Session for the HTML export methods.
    /// </summary>
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader;
    /// <summary>
    /// strAreaId holds the raw comma-separated ids from txtAreaID, and strAreaIds collects the LIKE
    /// fragment built from them. Both are cleared at the start of every search.
    /// </summary>
    string strAreaId = string.Empty;
    string strAreaIds = string.Empty;

    /// <summary>
    /// Read once per page instance. Convert.ToBoolean on a missing key gives false, so without the
    /// setting a failed access check sends the user to DynamicLogin.html.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    #region "OdbcConnection"

    /// <summary>
    /// conn is the page-wide connection. Page_Load opens it, FillGrid, BindDivisionDropdown and
    /// btnExcel_Click reopen it as needed, and each of them closes it in a finally block.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// conUrl, cm and cmdUrl serve only the access check at the top of Page_Load.
    /// </summary>
    OdbcConnection conUrl;
    OdbcCommand cm;
    OdbcCommand cmdUrl;

    #endregion

    /// <summary>
    /// Runs while the ucId control initialises, before any Load handler, so whatever ucId.Redirect
    /// does happens ahead of the access check.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Set only when the access check refuses the page. Every click, change and navigator handler
    /// that tests it returns at once, and because Load runs before postback events, the flag is
    /// already set when they run.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {

        try
        {
            // The check uses its own connection, opened and closed here, so the main conn is not
            // yet involved.
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // FilePath is the virtual path of the request. Every slash is stripped below before it
            // is compared with CONTROLMASTER.Url.
            string strUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Returns a row only when the user has an access-rights entry for the first
            // CONTROLMASTER control whose Url matches. The two ? markers are bound in the order
            // the parameters are added next, not by their names.
            string str = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(str, conUrl);
            // The rights check keys on Session LoginId, while the search procedures later receive
            // Session UserId.
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
            // Example: "/ItemLink.aspx" becomes "ItemLink.aspx", and "/App/ItemLink.aspx" becomes
            // "AppItemLink.aspx", so the stored Url must use the same slash-free form.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // Tells whether the page is registered at all, independent of the user.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            // ExecuteScalar returns null when there are no rows. Access is refused only when the
            // page is registered and the user has no right to it, so a page missing from
            // CONTROLMASTER is open to every user.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false keeps the response alive, and CompleteRequest skips the rest of
                // the pipeline. The statements below close the connection and return, so the log
                // line is not written.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                // The flag lets the postback handlers that run after Load skip their work for this
                // request.
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("ItemLink.aspx.cs :Page Load ", "");
        }
        catch (Exception Ex)
        {
            // Any exception from the access check, for example a failed connection, sends the
            // browser to a login page chosen by the IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ItemLink.aspx.cs :Page Load ", Ex.ToString());
        }
        // Each button disables itself in the browser and then fires its own postback through the
        // generated __doPostBack reference. A disabled submit button is not posted by the browser,
        // so this explicit call is what still reaches the server, and a second click is blocked.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        BtnExportToCsv.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(BtnExportToCsv, "").ToString());
        // These two Session keys are overwritten as the request moves on, so they always name the
        // last step that was reached.
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before calling fillCombo() function";
        // Supplies the role file name read in the finally block below.
        strLoginId = (string)Session["LoginId"];

        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        #region "Try"
        try
        {
            // The main connection string is read again here. The access-check try above may have
            // failed and redirected without setting it.
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            conn = new OdbcConnection();
            conn.ConnectionString = connectionString;

            UserId = (String)Session["UserId"];
            // GetAreaId receives the connection string and runs before conn is opened on the next
            // line.
            AreaId = link.GetAreaId(connectionString, UserId);
            conn.Open();

            // Check LinkingInProcess setting
            OdbcCommand cmdLinkingInProcess = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
            // A missing row or a DBNull value leaves strLinkingInProcess empty. That fails the "0"
            // test below, so the page then shows the busy message.
            object resultLinkingInProcess = cmdLinkingInProcess.ExecuteScalar();
            if (resultLinkingInProcess != null && resultLinkingInProcess != DBNull.Value)
            {
                strLinkingInProcess = resultLinkingInProcess.ToString();
            }

            // Any value other than exactly "0", such as "1", skips every setup and rebind step and
            // only sets errLbl.
            if (strLinkingInProcess == "0")
            {
                if (!Page.IsPostBack)
                {
                    // HiddenField1 tracks the New or Linked choice, and
                    // rbnType_SelectedIndexChanged keeps it in step afterwards.
                    HiddenField1.Value = "New";
                    // The finally block runs after this line and may enable the button again from
                    // the role file. Any search that completes in FillGrid or
                    // btnSelectedRecord_Click also enables it.
                    btnExcel.Enabled = false;
                    #region "Hiding the columns based on the Linking Status

                    lblItems.Text = genObj.getLabelName("ITEM");
                    // The last two characters of each label are cut off before a suffix is added.
                    // For a label "Product :" the result is "Product Code:". A label shorter than
                    // two characters makes Substring throw, and that exception is not an
                    // OdbcException.
                    lblICode.Text = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code:";
                    lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                    // Columns 1, 2 and 3 must exist in dgItemLink. Their headers are rebuilt from
                    // the same label-minus-two-characters text.
                    dgItemLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                    dgItemLink.Columns[2].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code";
                    dgItemLink.Columns[3].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";

                    DataGridNavigator1.Visible = false;
                    // Only the display texts of the two radio items change. Their values are still
                    // tested elsewhere as "New" and "Linked".
                    rbnType.Items[0].Text = "New " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
                    rbnType.Items[1].Text = "Linked " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
                    TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";
                    // The result must contain a table named DistributorMaster with ContactPerson
                    // and Id columns, because those names are bound next.
                    ds = link.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                    cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                    cmbDistributor.DataTextField = "ContactPerson";
                    cmbDistributor.DataValueField = "Id";
                    cmbDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding cmbDistributor";
                    // Insert(0, string) creates an item whose text and value are both "All
                    // <label>". FillGrid, btnSelectedRecord_Click and btnExcel_Click compare
                    // against that same text to detect that no distributor is chosen.
                    cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    // Disposing the DataSet after DataBind leaves the list items in place; the
                    // list holds its own copies.
                    ds.Dispose();

                    // Runs while conn is open from above, so BindDivisionDropdown reuses the
                    // connection instead of opening it.
                    BindDivisionDropdown();

                    // The pdistributorstate setting picks a row of AreaLevelSequence by sequence
                    // number. Its LevelName is then used both as label text and as a column-name
                    // prefix in SQL.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string strDistributorlevelname = genObj.ReturnScaler(connectionString, strQuery);
                    // When no level name comes back, ddlState gets no items here and lblState
                    // keeps its markup text.
                    if (strDistributorlevelname != "")
                    {
                        strQuery = "select Name from settings where id='LinkFilter'";
                        string distributorname;
                        distributorname = genObj.ReturnScaler(connectionString, strQuery);
                        // With LinkFilter empty or STATE, the dropdown lists that area level from
                        // AreaLevelMaster. Any other LinkFilter value lists branches from
                        // pdistributor.
                        if (distributorname == "" || distributorname == "STATE")
                        {
                            lblState.Text = strDistributorlevelname + " : ";
                            // A level name "Region" produces "select distinct RegionID as
                            // ID,Region as NAME from AreaLevelMaster where RegionID is not null
                            // order by Region", so AreaLevelMaster must have both the <level>ID
                            // and <level> columns.
                            strQuery = "select distinct " + strDistributorlevelname + "ID as ID," + strDistributorlevelname + " as NAME from AreaLevelMaster where " + strDistributorlevelname + "ID is not null order by " + strDistributorlevelname;
                            DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                            ddlState.DataSource = dsState;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            // The "Select ..." entry sits at index 0. FillGrid,
                            // btnSelectedRecord_Click and ddlState_SelectedIndexChanged all treat
                            // SelectedIndex 0 as no area filter.
                            ddlState.Items.Insert(0, new ListItem("Select " + strDistributorlevelname));
                        }
                        else
                        {
                            // Branch values come from pdistributor itself, and FillGrid then
                            // filters on pdistributor.BranchID with the chosen value.
                            lblState.Text = "Branch : ";
                            strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                            DataSet BranchId = genObj.FillCombo(connectionString, "Branch", strQuery);
                            ddlState.DataSource = BranchId;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            ddlState.Items.Insert(0, new ListItem("Select Branch"));
                        }

                    }

                    #endregion

                    // The navigators stay hidden until btSearch_Click finds rows on the first
                    // page.
                    navigatorsetting(false);

                    // Session RowCount sets the page size. A missing key converts to 0, and 0 or a
                    // negative number turns paging off so the grid shows every row.
                    int pageSize = Convert.ToInt32(Session["RowCount"]);
                    if (pageSize > 0)
                    {
                        dgItemLink.AllowPaging = true;
                        dgItemLink.PageSize = pageSize;
                    }
                    else
                    {
                        dgItemLink.AllowPaging = false;
                    }
                }


                // On every load that passes the setting check, first or postback, the last result
                // in Session is bound again before any button handler runs. A handler that
                // searches afterwards binds fresh data over it.
                if (Session["dsItemLink"] != null)
                {
                    BindGrid();
                }

                // Set ContextKey for AutoComplete before client-side callbacks happen
                aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," +
                                       Convert.ToString(rbnType.SelectedValue) + "," +
                                       Convert.ToString(chkHasSales.Checked) + "," +
                                       "\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

            }
            else
            {
                // While linking is in progress nothing is bound. The role file is still read and
                // the connection is closed in the finally block.
                errLbl.Text = "Linking in progress, please try after some time ";
                errLbl.Font.Size = 10;
            }
        }

        #endregion

        #region "Catch"
        catch (OdbcException Ex)
        {
            // Only OdbcException is caught here. Any other exception leaves Page_Load after the
            // finally block has run.
            exp.WriteToLog("ItemLink.aspx.cs:In Page_Load() Function", Ex.ToString());
        }
        #endregion
        finally
        {
            #region "Final Clause"
            //To create the exact copy of authentication control.
            XmlTextReader xtrRoleAccess = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // Whitespace-only nodes are skipped, so AddWithChildren sees only real values. The
            // file treeimgs\<LoginId>RoleAccess.XML must exist under the site root, or the reader
            // throws inside this finally block.
            xtrRoleAccess.WhitespaceHandling = WhitespaceHandling.None;
            // A null XmlResolver stops the reader from fetching any external DTD or entity named
            // in the file.
            xtrRoleAccess.XmlResolver = null;

            //To create the exact copy of authentication control.
            XmlDocument xdDocument = new XmlDocument();
            xdDocument.Load(xtrRoleAccess);

            //Close the XML file.
            xtrRoleAccess.Close();

            //Return the root node of root control.
            XmlNode xnodRoot = xdDocument.DocumentElement;

            //To export and store the tree information
            AddWithChildren(xnodRoot, 1);
            // Each value from the role file is matched whole against two fixed texts, and a match
            // enables that export button. This loop never disables a button, so a button keeps
            // whatever Enabled state earlier code or view state gave it.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "ItemLink - ExportToExcel":
                        btnExcel.Enabled = true;
                        break;
                    case "ItemLink - ExportToCSV":
                        BtnExportToCsv.Enabled = true;
                        break;
                    default:
                        break;
                }
            }
            //To Refresh the page
            Response.Buffer = true;
            // An expiry in the past, Expires 0 and no-cache together tell the browser to fetch the
            // page again rather than show a cached copy.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            #endregion
            // Closes conn on every Page_Load path that opened it, including the busy-message path
            // and the OdbcException path.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Runs on every load, so the Session value follows the current radio choice. "Linked"
            // gives "true" and "New" gives "false".
            if (!string.IsNullOrEmpty(rbnType.SelectedValue))
            {
                // Checks if the input contains "linked" ignoring case and assigns "true" or "false" accordingly.
                Session["rbnbtnTypeValueItem"] = rbnType.SelectedValue.IndexOf("linked", StringComparison.OrdinalIgnoreCase) >= 0 ? "true" : "false";
            }
        }


    }

    /// <summary>
    /// To set the page title of the Page.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Init(object sender, EventArgs e)
    {

        // Page_Init runs on every request, so the labels, grid headers, radio texts and watermark
        // are set even on postbacks, where the first-load block in Page_Load is skipped. Any
        // failure, such as a label shorter than two characters, is only logged.
        try
        {
            lblItems.Text = genObj.getLabelName("ITEM");
            lblICode.Text = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code:";
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
            dgItemLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
            dgItemLink.Columns[2].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code";
            dgItemLink.Columns[3].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";

            rbnType.Items[0].Text = "New " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
            rbnType.Items[1].Text = "Linked " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
            TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:Page_Init()", Ex.ToString());
        }

    }

    /// <summary>
    /// To build the tree structure.
    /// </summary>
    /// <param name="xnod">Pass the root node of XML</param>
    /// <param name="intLevel">Integer Value. </param>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        //method calling
        string strSpaces = new string(' ', (2 * intLevel));
        //string information
        if (xnod.Value != null)
        {
            // Only nodes that carry a Value become list items: text, CDATA and comment nodes.
            // Element names never reach lbNodes, and the value replaces the indent string built
            // above.
            strSpaces = xnod.Value.ToString();
            lbNodes.Items.Add(strSpaces);
        }
        //List box information
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Attribute values are not added to lbNodes, and attributes are not walked into. Only
            // child nodes are visited.
            XmlNamedNodeMap xnamAttrs = xnod.Attributes;
            foreach (Object attrx in xnamAttrs)
            {
                XmlNode xnodAttr = (XmlNode)attrx;
            }
            //if child nodes exist repeat the same function until xml file completion
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                // Walks depth-first in document order, so lbNodes lists values in the same order
                // as the file. intLevel grows by one per level of depth.
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// InitializeComponent attaches the button, navigator and Load handlers before base.OnInit
    /// runs. This wiring is how the private Page_Load method gets called.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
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

    private void cmbItem_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }
    /// <summary>
    /// All three navigators always share one visibility, and every caller switches them together
    /// through this method.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        //To hide the navigator
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    /// Starts a new search from page one, fills the grid through FillGrid, and then shows the
    /// navigators and the selected-record button.
    /// </summary>
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Both the grid index and the Session index are reset, because FillGrid reads Session
        // ItemLinkPgIndex back when it picks the page. On this path the grid therefore always
        // opens at page one.
        dgItemLink.CurrentPageIndex = 0;
        Session["ItemLinkPgIndex"] = 0;

        FillGrid();

        // Items.Count counts only the rows on the current page, so the navigators appear only when
        // page one has rows.
        if (dgItemLink.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Shown after every search, even one that returns no rows. btReset_Click hides it again.
        btnSelectedRecord.Visible = true;

    }
    /// <summary>
    /// Reads the filters from the form, runs the procedure chosen by rbnType on the shared conn,
    /// stores the DataSet in Session dsItemLink, picks a page index and binds dgItemLink. An ODBC
    /// failure during the fill is logged before Session is updated, so the earlier result stays in
    /// Session.
    /// </summary>
    private void FillGrid()
    {
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In FillGrid()";
        Session["ErrorPosition"] = "Before binding the grid";
        strAreaIds = string.Empty;
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataAdapter da = new OdbcDataAdapter();
        // This method clears the key here, so every @SelDivision value sent below is an empty
        // string. The autocomplete context built in Page_Load then carries "" for it.
        Session["ItemClassificationCriteria"] = string.Empty;
        #region "Try"
        try
        {
            // Page_Load closed conn in its finally block, so it is opened again here.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            string ICODE, distprodcode;
            // The area filter is built only when txtAreaName has text, but the ids themselves come
            // from txtAreaID.
            if (!string.IsNullOrEmpty(txtAreaName.Text))
            {
                strAreaId = txtAreaID.Text;
                var splitAids = strAreaId.Split(',');
                foreach (var splitAid in splitAids)
                {
                    strAreaIds = strAreaIds + " AreaParentId like ('%" + EscapeSqlLiteral(splitAid) + "%') or";
                }
                if (strAreaIds.Length > 0)
                {
                    // Cutting two characters drops the trailing "or". For txtAreaID "12,34" the
                    // result is " AreaParentId like ('%12%') or AreaParentId like ('%34%') ",
                    // which is sent as @AreaCode. Split always returns at least one element, so
                    // the length test is always true after the loop.
                    AreaId = strAreaIds.Substring(0, strAreaIds.Length - 2);
                }
            }
            else
            {
                AreaId = string.Empty;
            }
            if (txtCode.Text == "")
            {
                ICODE = "";
            }
            else
            {
                ICODE = txtCode.Text ?? "";
            }
            // The typed text in txtItemCode only decides whether the filter applies. The value
            // actually sent is the hidden field hdfItemid.
            if (txtItemCode.Text == "")
            {
                distprodcode = "";
            }
            else
            {
                distprodcode = hdfItemid.Value.ToString() ?? "";
            }
            string TempStatecheck;
            string distributorlevelname = "";
            string AreaWhere = "";
            // Index 0 is the "Select ..." entry, so only a real area or branch choice adds a
            // filter.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                TempStatecheck = genObj.ReturnScaler(connectionString, strQuery);
                if (TempStatecheck == "" || TempStatecheck == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    distributorlevelname = genObj.ReturnScaler(connectionString, strQuery);
                }
                if (distributorlevelname != "")
                {
                    // The level name goes into the column name as read from settings. For level
                    // "Region" and value "7" the fragment is " and pdistributor.RegionID = '7'".
                    AreaWhere = AreaWhere + " and pdistributor." + distributorlevelname + "ID = '" + EscapeSqlLiteral(ddlState.SelectedValue) + "'";
                }
                else
                {
                    // Used when LinkFilter is neither empty nor STATE, and also when no level name
                    // was found.
                    AreaWhere = AreaWhere + " and pdistributor.BranchID ='" + EscapeSqlLiteral(ddlState.SelectedValue) + "'";
                }
            }
            // The "All <label>" entry has a value equal to its text, so this comparison against
            // the same text means no distributor filter.
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                AreaWhere += " and Pdistributor.DistributorId = '" + EscapeSqlLiteral(cmbDistributor.SelectedValue) + "'";
            }


            string divisionIdFromDropdown = string.Empty;

            int divisionId;

            // Only a positive integer passes. The "All Divisions" value "0" and any non-numeric
            // value leave the division filter empty.
            if (!string.IsNullOrEmpty(ddlDivision.SelectedValue) && int.TryParse(ddlDivision.SelectedValue, out divisionId) && divisionId > 0)
            {
                divisionIdFromDropdown = ddlDivision.SelectedValue; // Read selected division
            }

            // New and Linked are tested separately. With neither selected, no procedure runs and
            // the grid keeps what it had.
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                if (cmbDistributor.SelectedIndex == 0)
                {

                    // The @name = ? form lets SQL Server match each value to a procedure parameter
                    // by name inside the EXEC text. ODBC still fills the ? markers in the order
                    // the parameters are added, so that order must follow the markers.
                    string stritemlinkallnew = "exec prItemUnlinked @UserId = ?, @distributorid = ?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @distItemId = ?, @distAreaFilter = ?, @FilterDivision = ?";

                    cmd = new OdbcCommand(stritemlinkallnew, conn);
                    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = "";
                    cmd.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = AreaId;
                    cmd.Parameters.Add(new OdbcParameter("HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                    // In this all-distributors call, empty codes are sent as DBNull. The
                    // specific-distributor call below sends the same empty codes as empty strings.
                    cmd.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = (!string.IsNullOrEmpty(ICODE) ? ICODE : (object)DBNull.Value);
                    cmd.Parameters.Add(new OdbcParameter("distItemId", OdbcType.VarChar)).Value = (!string.IsNullOrEmpty(distprodcode) ? distprodcode : (object)DBNull.Value);
                    cmd.Parameters.Add(new OdbcParameter("distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                    cmd.Parameters.Add(new OdbcParameter("FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;

                    da = new OdbcDataAdapter(cmd);
                    ds = new DataSet();
                    // A timeout of 0 lets the unlinked query run without a time limit. The linked
                    // query below is limited to 120 seconds.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {

                    string stritemlinkallnew = "exec prItemUnlinked @UserId = ?, @distributorid = ?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @distItemId = ?, @distAreaFilter = ?,@FilterDivision = ?";
                    cmd = new OdbcCommand(stritemlinkallnew, conn);
                    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                    cmd.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = AreaId;
                    cmd.Parameters.Add(new OdbcParameter("HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                    cmd.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = ICODE;
                    cmd.Parameters.Add(new OdbcParameter("distItemId", OdbcType.VarChar)).Value = distprodcode;
                    cmd.Parameters.Add(new OdbcParameter("distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                    cmd.Parameters.Add(new OdbcParameter("FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;

                    da = new OdbcDataAdapter(cmd);
                    ds = new DataSet();
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }
                DataView dv = new DataView();
                dv.Table = ds.Tables["distributorsitemmaster"];
                Session["dsItemLink"] = ds;
                // The count is taken from the first table, which here is distributorsitemmaster,
                // the only table filled.
                int intDspcount = ds.Tables[0].Rows.Count;
                int PgIndex = 0;
                if (Session["ItemLinkPgIndex"] != null)
                {
                    PgIndex = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }
                // The test uses a fixed 10, independent of the grid's page size. With 20 rows and
                // saved index 2 the grid opens at index 1. With 25 rows and saved index 2 it stays
                // at index 2.
                if (intDspcount % 10 == 0 && intDspcount > 0 && PgIndex > 0)
                {
                    dgItemLink.CurrentPageIndex = PgIndex - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = PgIndex;
                }

                // The grid is bound to a DataView over the filled table. Later rebinds from
                // Session use the DataSet itself.
                dgItemLink.DataSource = dv;
                dgItemLink.DataBind();
                // Enabled after every search that completes, whatever the role file said.
                btnExcel.Enabled = true;

                Session["ErrorPosition"] = "After dgItemLink.DataBind()";
            }
            // Every Linked variant sends the same nine markers. Only @distributorid and @itemid
            // change between the four branches.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                // With txtItemCode empty, @itemid is "". Otherwise it receives the hidden field
                // hdfItemid.
                if (txtItemCode.Text == "")
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        string stritemlink = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";

                        cmd = new OdbcCommand(stritemlink, conn);
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                        cmd.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = "";
                        cmd.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = "";
                        // @AreaCode is declared NVarChar here, while the unlinked call declares it
                        // VarChar.
                        cmd.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                        cmd.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmd.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = ICODE;
                        // Always an empty string on this path, because the key was cleared at the
                        // top of this method.
                        cmd.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                        cmd.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                        cmd.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;
                    }
                    else
                    {
                        string stritemlink = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                        cmd = new OdbcCommand(stritemlink, conn);
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                        cmd.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                        cmd.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = "";
                        cmd.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                        cmd.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmd.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = ICODE;
                        cmd.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                        cmd.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                        cmd.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;
                    }
                }
                else
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {

                        string stritemlink = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                        cmd = new OdbcCommand(stritemlink, conn);
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                        cmd.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = "";
                        cmd.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = hdfItemid.Value.ToString();
                        cmd.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                        cmd.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmd.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = ICODE;
                        cmd.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                        cmd.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                        cmd.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;
                    }
                    else
                    {
                        string stritemlink = "EXEC prItemLinked @UserId=?, @distributorid=?, @itemid=?, @AreaCode = ?, @HasSale = ?, @ItemCode = ?, @SelDivision=?, @distAreaFilter=?, @FilterDivision=?";
                        cmd = new OdbcCommand(stritemlink, conn);
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                        cmd.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = cmbDistributor.SelectedValue.ToString();
                        cmd.Parameters.Add(new OdbcParameter("@itemid", OdbcType.VarChar)).Value = hdfItemid.Value.ToString();
                        cmd.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.NVarChar)).Value = AreaId;
                        cmd.Parameters.Add(new OdbcParameter("@HasSale", OdbcType.Bit)).Value = chkHasSales.Checked;
                        cmd.Parameters.Add(new OdbcParameter("@ItemCode", OdbcType.VarChar)).Value = ICODE;
                        cmd.Parameters.Add(new OdbcParameter("@SelDivision", OdbcType.VarChar)).Value = Session["ItemClassificationCriteria"].ToString();
                        cmd.Parameters.Add(new OdbcParameter("@distAreaFilter", OdbcType.VarChar)).Value = AreaWhere;
                        cmd.Parameters.Add(new OdbcParameter("@FilterDivision", OdbcType.VarChar)).Value = divisionIdFromDropdown;
                    }
                }
                da = new OdbcDataAdapter(cmd);
                ds = new DataSet();
                // A query running past 120 seconds raises an OdbcException, which the catch below
                // logs.
                da.SelectCommand.CommandTimeout = 120;
                
                da.Fill(ds, "itemlink");

                DataView dv = new DataView();
                dv.Table = ds.Tables["itemlink"];
                Session["dsItemLink"] = ds;
                int intDspcount = ds.Tables[0].Rows.Count;
                int PgIndex = 0;
                if (Session["ItemLinkPgIndex"] != null)
                {
                    PgIndex = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }
                if (intDspcount % 10 == 0 && intDspcount > 0 && PgIndex > 0)
                {
                    dgItemLink.CurrentPageIndex = PgIndex - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = PgIndex;
                }
                dgItemLink.DataSource = dv;
                dgItemLink.DataBind();
                btnExcel.Enabled = true;

                Session["ErrorPosition"] = "After dgItemLink.DataBind()";

            }

        }

        #endregion
        #region "Catch"
        catch (OdbcException Ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:In FillGrid() Function", Ex.ToString());
        }
        finally
        {
            // Closes conn whether the fill succeeded or failed.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        #endregion
    }




    //To record all the changes in the Current Page Index
    #region "Grid Related Events"
    #region "Binding the Grid"
    private void BindGrid()
    {
        try
        {
            // The page depends on the DataSet cached in Session. When no search has run, ds is
            // null and the next line throws, which the catch logs and rethrows. Page_Load calls
            // this only after checking the key.
            var ds = (DataSet)Session["dsItemLink"];  // Get the dataset from session

            exp.WriteToLog("ItemLink.aspx.cs:BindGrid() BindGrid started. Table Count:", ds.Tables.Count.ToString());

            // The changes below alter the DataSet held in Session itself, so later rebinds and
            // exports see contactperson instead of DEALERNAME.
            foreach (DataTable dt in ds.Tables)  // Loop through each table in the dataset
            {
                exp.WriteToLog("ItemLink.aspx.cs:BindGrid() Processing Table: ", dt.TableName.ToString());
                exp.WriteToLog("ItemLink.aspx.cs:BindGrid() | Column Count: ", dt.Columns.Count.ToString());

                // Log all column names
                foreach (DataColumn col in dt.Columns)
                {
                    exp.WriteToLog("ItemLink.aspx.cs:BindGrid() Column Found: ", col.ColumnName);
                }

                // Rename DEALERNAME to contactperson if found
                if (dt.Columns.Contains("DEALERNAME"))
                {
                    exp.WriteToLog("ItemLink.aspx.cs:BindGrid() ", "DEALERNAME found. Renaming to contactperson.");
                    // Renaming keeps the data under the name the grid binds to.
                    dt.Columns["DEALERNAME"].ColumnName = "contactperson";
                }
                else if (!dt.Columns.Contains("contactperson"))
                {
                    exp.WriteToLog("ItemLink.aspx.cs:BindGrid()", "DEALERNAME NOT found. Adding contactperson column.");
                    // An added column holds only nulls, so the grid shows empty distributor names
                    // instead of failing to bind.
                    dt.Columns.Add("contactperson"); // Ensure it exists to prevent binding errors
                }

                // Final check: Ensure contactperson exists
                if (dt.Columns.Contains("contactperson"))
                {
                    exp.WriteToLog("ItemLink.aspx.cs:BindGrid()", "contactperson column exists after processing.");
                }
                else
                {
                    exp.WriteToLog("ItemLink.aspx.cs:BindGrid()", "ERROR: contactperson column still missing.");
                }
            }

            // A DataGrid bound to a DataSet with no DataMember shows the first table. The current
            // page index is left as it is.
            dgItemLink.DataSource = ds;
            dgItemLink.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:In BindGrid() Function", ex.ToString());
            // Rethrowing passes the failure on to the caller, such as Page_Load or a navigator
            // handler.
            throw;  // Re-throw to see the actual error if needed
        }
    }
    #endregion
    //if it is datagrid command string event
    #region "Grid Navigator Event"
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // CommandArgument must be a boxed int, or the cast throws. The chosen index is stored so
        // later searches and btnSelectedRecord_Click can return to it.
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        // These values are saved after BindGrid so they describe the page now shown.
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages equals page count times rows on this page. Five pages showing 10 rows give 50, and
        // a last page with 3 rows gives 15. btnSelectedRecord_Click compares the new row count
        // with this product.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command. All three navigators share the grid index and the
    /// same Session keys.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third navigator.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion
    #endregion
    /// <summary>
    /// Returns the filters to their defaults and empties the grid. Without Session dsItemLink,
    /// later loads skip BindGrid and the exports return early.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // SelectedIndex -1 clears the choice. A DropDownList then shows its first item, the "All
        // <label>" entry.
        cmbDistributor.SelectedIndex = -1;
        ddlState.SelectedIndex = 0;

        ddlDivision.SelectedIndex = 0;

        rbnType.SelectedValue = "New";
        // Binding a null source empties the grid.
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
    /// Runs the current search again with the same filters as FillGrid, but through
    /// FillProcedureGrid on its own connection. It then tries to keep the user on the page they
    /// were viewing, using the paging values stored in Session.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        // Cleared so the fragment below starts fresh; strAreaIds keeps values between calls on the
        // same page instance.
        strAreaId = string.Empty;
        strAreaIds = string.Empty;
        try
        {
            String ICODE, distprodcode;
            // Builds the same area fragment as FillGrid. For txtAreaID "5" it gives " AreaParentId
            // like ('%5%') ".
            if (!string.IsNullOrEmpty(txtAreaName.Text))
            {
                strAreaId = txtAreaID.Text;
                var splitAids = strAreaId.Split(',');
                foreach (var splitAid in splitAids)
                {
                    strAreaIds = strAreaIds + " AreaParentId like ('%" + EscapeSqlLiteral(splitAid) + "%') or";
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
                ICODE = "";
            }
            else
            {
                // Unlike FillGrid, this method keeps Session ItemClassificationCriteria as it is,
                // so @SelDivision carries whatever value is stored there.
                ICODE = txtCode.Text;
            }
            if (txtItemCode.Text == "")
            {
                distprodcode = "";
            }
            else
            {
                distprodcode = hdfItemid.Value.ToString();
            }
            string TempStatecheck;
            string distributorlevelname = "";
            string AreaWhere = "";
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                TempStatecheck = genObj.ReturnScaler(connectionString, strQuery);
                if (TempStatecheck == "" || TempStatecheck == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    distributorlevelname = genObj.ReturnScaler(connectionString, strQuery);
                }
                if (distributorlevelname != "")
                {
                    AreaWhere = AreaWhere + " and pdistributor." + distributorlevelname + "ID = '" + EscapeSqlLiteral(ddlState.SelectedValue) + "'";
                }
                else
                {
                    AreaWhere = AreaWhere + " and pdistributor.BranchID = '" + EscapeSqlLiteral(ddlState.SelectedValue) + "'";
                }
            }
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                AreaWhere += " and Pdistributor.DistributorId = '" + EscapeSqlLiteral(cmbDistributor.SelectedValue) + "'";
            }

            string divisionIdFromDropdown = string.Empty;

            int divisionId;
            if (!string.IsNullOrEmpty(ddlDivision.SelectedValue) && int.TryParse(ddlDivision.SelectedValue, out divisionId) && divisionId > 0)
            {
                divisionIdFromDropdown = ddlDivision.SelectedValue; // Read selected division
            }
            
            //------------------------------------------------DataGrid1----------------------------------------------------
            #region"DataGrid1"
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                // FillProcedureGrid turns only null into DBNull, so here empty codes are sent as
                // empty strings in both the all-distributors and the single-distributor calls.
                if (cmbDistributor.SelectedIndex == 0)
                {
                    // These markers carry no parameter names, so SQL Server maps the values to the
                    // procedure's declared parameter order. The values passed must follow that
                    // order.
                    string stritemlinkall = "exec prItemUnlinked ?, ?, ?, ?, ?, ?, ?, ?";
                    ds = FillProcedureGrid(stritemlinkall, "distributorsitemmaster", UserId, "", AreaId, chkHasSales.Checked, ICODE, distprodcode, AreaWhere, divisionIdFromDropdown);
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {
                    string stritemlinkall = "exec prItemUnlinked ?, ?, ?, ?, ?, ?, ?, ?";
                    ds = FillProcedureGrid(stritemlinkall, "distributorsitemmaster", UserId, cmbDistributor.SelectedValue.ToString(), AreaId, chkHasSales.Checked, ICODE, distprodcode, AreaWhere, divisionIdFromDropdown);
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }
                DataView dv = new DataView();
                dv.Table = ds.Tables["distributorsitemmaster"];               
                dgItemLink.DataSource = dv;
                Session["dsItemLink"] = ds;
                btnExcel.Enabled = true;

                // The row count goes through Session and is read back on the next line. Other code
                // on this page reads only the local copy.
                Session["SessiondsSELECT"] = ds.Tables["distributorsitemmaster"].Rows.Count;
                int intDsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
                int intForPgIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                // Page size, saved page count and the Pages product all come from the last
                // navigator or search. Missing keys convert to 0.
                int PageSize = Convert.ToInt32(Session["RowCount"]);
                int intPgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                int intLstPage = intPgCount - 1;
                int mod;
                // The guard avoids a divide-by-zero when paging is off. mod is then 0.
                if (PageSize == 0)
                {
                    mod = 0;
                }
                else
                {
                    mod = intDsCount % PageSize;
                }
                int intPages = Convert.ToInt32(Session["Pages"]);
                // Fewer rows than one page always opens page 0. With page size 0 this test is
                // false for any count, so the later cases decide.
                if (intDsCount < PageSize)
                {
                    dgItemLink.CurrentPageIndex = 0;
                    dgItemLink.DataBind();
                    Session["ErrorPosition"] = "After dgItemLink.DataBind()";
                }
                else if (intForPgIndex < intLstPage)
                {
                    // A saved page before the last known page is kept as it is.
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
                else if (mod == 0)
                {
                    // Example with page size 10, 30 rows, saved index 2 and saved page count 3.
                    // The last page is 2, so the earlier case did not apply. mod is 0 and
                    // intpageIndex is 1, so the Pages test below decides.
                    int intpageIndex = intForPgIndex - 1;
                    if (intpageIndex < 0)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else
                    {
                        // When Pages equals the row count, as with 3 pages × 10 rows = 30, the
                        // grid stays on the saved page and the saved page count is refreshed.
                        if (intDsCount == intPages)
                        {
                            dgItemLink.CurrentPageIndex = intForPgIndex;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                            Session["ItemLinkPgCount"] = dgItemLink.PageCount;
                        }
                        else
                        {
                            // Otherwise the row total differs from what the navigator last saw, so
                            // the grid steps back one page and saves that index.
                            dgItemLink.CurrentPageIndex = intForPgIndex - 1;
                            dgItemLink.DataBind();
                            Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                        }
                    }
                }
                else
                {
                    // A last page that is only partly full keeps the saved index.
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
            }
            #endregion
            //------------------------------------------------DataGrid2----------------------------------------------------
            #region"DataGrid2"
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                if (txtItemCode.Text == "")
                {

                    // The four Linked branches differ only in the distributor and item id values.
                    // Each repeats the four-case page choice explained in the New branch.
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        string stritemlink = "exec prItemLinked ?, ?, ?, ?, ?, ?, ?, ?, ?";
                        // The nine values follow the procedure's declared order: user,
                        // distributor, item id, area fragment, has-sales flag, item code,
                        // classification criteria, distributor area filter and division.
                        ds = FillProcedureGrid(stritemlink, "itemlink", UserId, "", "", AreaId, chkHasSales.Checked, ICODE, Session["ItemClassificationCriteria"].ToString(), AreaWhere, divisionIdFromDropdown);

                        DataView dv = new DataView();
                        dv.Table = ds.Tables["itemlink"];
                        dgItemLink.DataSource = dv;
                        Session["dsItemLink"] = ds;
                        btnExcel.Enabled = true;

                        Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                        int intDsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
                        int intForPgIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        int PageSize = Convert.ToInt32(Session["RowCount"]);
                        int intPgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                        int intLstPage = intPgCount - 1;
                        int mod;
                        if (PageSize == 0)
                        {
                            mod = 0;
                        }
                        else
                        {
                            mod = intDsCount % PageSize;
                        }
                        int intPages = Convert.ToInt32(Session["Pages"]);

                        if (intDsCount < PageSize)
                        {
                            dgItemLink.CurrentPageIndex = 0;
                            dgItemLink.DataBind();
                        }
                        else if (intForPgIndex < intLstPage)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (mod == 0)
                        {
                            int intpageIndex = intForPgIndex - 1;
                            if (intpageIndex < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                if (intDsCount == intPages)
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex;
                                    dgItemLink.DataBind();
                                    // In the Linked branches only the page index is saved back;
                                    // ItemLinkPgCount is not refreshed here.
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                                else
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                    else

                    {
                        // Same as the branch above, with the chosen distributor's value in second
                        // place.
                        string stritemlink = "exec prItemLinked ?, ?, ?, ?, ?, ?, ?, ?, ?";
                        ds = FillProcedureGrid(stritemlink, "itemlink", UserId, cmbDistributor.SelectedValue.ToString(), "", AreaId, chkHasSales.Checked, ICODE, Session["ItemClassificationCriteria"].ToString(), AreaWhere, divisionIdFromDropdown);
                        DataView dv = new DataView();
                        dv.Table = ds.Tables["itemlink"];
                        dgItemLink.DataSource = dv;
                        Session["dsItemLink"] = ds;
                        btnExcel.Enabled = true;

                        Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                        int intDsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
                        int intForPgIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        int PageSize = Convert.ToInt32(Session["RowCount"]);
                        int intPgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                        int intLstPage = intPgCount - 1;
                        int mod;
                        if (PageSize == 0)
                        {
                            mod = 0;
                        }
                        else
                        {
                            mod = intDsCount % PageSize;
                        }
                        int intPages = Convert.ToInt32(Session["Pages"]);

                        if (intDsCount < PageSize)
                        {
                            dgItemLink.CurrentPageIndex = 0;
                            dgItemLink.DataBind();
                        }
                        else if (intForPgIndex < intLstPage)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (mod == 0)
                        {
                            int intpageIndex = intForPgIndex - 1;
                            if (intpageIndex < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                if (intDsCount == intPages)
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                                else
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                }
                else
                {
                    // An item is chosen: the hidden field hdfItemid fills the third value, and the
                    // distributor is left blank for all distributors.
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        string stritemlink = "exec prItemLinked ?, ?, ?, ?, ?, ?, ?, ?, ?";
                        ds = FillProcedureGrid(stritemlink, "itemlink", UserId, "", hdfItemid.Value.ToString(), AreaId, chkHasSales.Checked, ICODE, Session["ItemClassificationCriteria"].ToString(), AreaWhere, divisionIdFromDropdown);
                        DataView dv = new DataView();
                        dv.Table = ds.Tables["itemlink"];
                        dgItemLink.DataSource = dv;
                        Session["dsItemLink"] = ds;
                        btnExcel.Enabled = true;


                        Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                        int intDsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
                        int intForPgIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        int PageSize = Convert.ToInt32(Session["RowCount"]);
                        int intPgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                        int intLstPage = intPgCount - 1;
                        int mod;
                        if (PageSize == 0)
                        {
                            mod = 0;
                        }
                        else
                        {
                            mod = intDsCount % PageSize;
                        }
                        int intPages = Convert.ToInt32(Session["Pages"]);

                        if (intDsCount < PageSize)
                        {
                            dgItemLink.CurrentPageIndex = 0;
                            dgItemLink.DataBind();
                        }
                        else if (intForPgIndex < intLstPage)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (mod == 0)
                        {
                            int intpageIndex = intForPgIndex - 1;
                            if (intpageIndex < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                if (intDsCount == intPages)
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                                else
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                    else
                    {
                        // Both a distributor and an item are given, so the second and third values
                        // are filled.
                        string stritemlink = "exec prItemLinked ?, ?, ?, ?, ?, ?, ?, ?, ?";
                        ds = FillProcedureGrid(stritemlink, "itemlink", UserId, cmbDistributor.SelectedValue.ToString(), hdfItemid.Value.ToString(), AreaId, chkHasSales.Checked, ICODE, Session["ItemClassificationCriteria"].ToString(), AreaWhere, divisionIdFromDropdown);
                        DataView dv = new DataView();
                        dv.Table = ds.Tables["itemlink"];
                        dgItemLink.DataSource = dv;
                        Session["dsItemLink"] = ds;
                        btnExcel.Enabled = true;


                        Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                        int intDsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
                        int intForPgIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        int PageSize = Convert.ToInt32(Session["RowCount"]);
                        int intPgCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                        int intLstPage = intPgCount - 1;
                        int mod;
                        if (PageSize == 0)
                        {
                            mod = 0;
                        }
                        else
                        {
                            mod = intDsCount % PageSize;
                        }
                        int intPages = Convert.ToInt32(Session["Pages"]);

                        if (intDsCount < PageSize)
                        {
                            dgItemLink.CurrentPageIndex = 0;
                            dgItemLink.DataBind();
                        }
                        else if (intForPgIndex < intLstPage)
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                        else if (mod == 0)
                        {
                            int intpageIndex = intForPgIndex - 1;
                            if (intpageIndex < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                if (intDsCount == intPages)
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                                else
                                {
                                    dgItemLink.CurrentPageIndex = intForPgIndex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                }
            }
            #endregion
        }
        #region"Catch"
        catch (OdbcException Ex)
        {
            // Only ODBC failures are logged. Other exceptions, such as a null Session criteria
            // value, leave the handler.
            exp.WriteToLog("ItemLink.aspx.cs:In btnSelectedRecord_Click() Function", Ex.ToString());
        }
        #endregion
    }

    /// <summary>
    /// Runs a stored procedure call with positional parameters and fills the result into a named table.
    /// </summary>
    private DataSet FillProcedureGrid(string strProcedure, string strTableName, params object[] values)
    {
        // A new DataSet per call, so callers replace the page's ds instead of adding tables to it.
        DataSet dsResult = new DataSet();
        // Each call gets its own connection from the connectionString field. Fill opens a closed
        // connection and closes it again, and the using blocks release all three objects.
        using (OdbcConnection conProcedure = new OdbcConnection(connectionString))
        using (OdbcCommand cmdProcedure = new OdbcCommand(strProcedure, conProcedure))
        {
            // A timeout of 0 means no time limit, matching the unlinked call in FillGrid.
            cmdProcedure.CommandTimeout = 0;
            for (int index = 0; index < values.Length; index++)
            {
                // The names p0, p1 and so on are only labels, because ODBC binds by position. Null
                // becomes DBNull, and AddWithValue infers the type from the value, so the bool
                // has-sales flag is sent as a bit.
                cmdProcedure.Parameters.AddWithValue("p" + index, values[index] ?? DBNull.Value);
            }
            using (OdbcDataAdapter daProcedure = new OdbcDataAdapter(cmdProcedure))
            {
                // The table is named so that callers can look it up as ds.Tables["itemlink"] or
                // ds.Tables["distributorsitemmaster"].
                daProcedure.Fill(dsResult, strTableName);
            }
        }
        return dsResult;
    }

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a quoted SQL string literal.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        // "A'B" becomes "A''B", and null becomes "". Only single quotes are handled, so the result
        // only belongs inside a '...' literal.
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Index 1 is the Linked item, going by the texts set in Page_Init. Choosing it unchecks
        // and locks the has-sales box, so Linked searches always send @HasSale as false.
        if (rbnType.SelectedIndex == 1)
        {
            chkHasSales.Enabled = false;
            chkHasSales.Checked = false;
        }
        else
        {
            chkHasSales.Enabled = true;
        }

        // HiddenField1 mirrors the exact value. Any other value leaves the field unchanged.
        if (rbnType.SelectedValue == "New")
        {
            HiddenField1.Value = "New";
        }
        else if (rbnType.SelectedValue == "Linked")
        {
            HiddenField1.Value = "Linked";
        }

        // The context key joins distributor value, type, has-sales flag and quoted criteria. For
        // all distributors, Linked and empty criteria it reads All Distributor,Linked,False,""
        // when the label is "Distributor :". Double quotes inside the criteria become single
        // quotes so the outer quotes stay unambiguous.
        aceCname.ContextKey = Convert.ToString(this.cmbDistributor.SelectedValue) + "," + Convert.ToString(this.rbnType.SelectedValue) + "," + Convert.ToString(this.chkHasSales.Checked) + "," + "\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

    }

    /// <summary>
    /// Builds the same context key as rbnType_SelectedIndexChanged without testing isAccessDenied.
    /// </summary>
    protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.aceCname.ContextKey = Convert.ToString(this.cmbDistributor.SelectedValue) + "," + Convert.ToString(this.rbnType.SelectedValue) + "," + Convert.ToString(this.chkHasSales.Checked) + "," + "\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

    }

    /// <summary>
    /// Fills ddlDivision from SubgroupMaster rows in group DIVISION, with Id as value and Name as
    /// text. It reuses the shared conn, opening it if needed, and leaves it for the caller to
    /// close.
    /// </summary>
    private void BindDivisionDropdown()
    {
        // Query to fetch division names
        string query = "SELECT Id, Name FROM SubgroupMaster WHERE Groupid = 'DIVISION'";

        // The "All Divisions" item with value "0" is added after this try block, so it is present
        // even when the query fails. FillGrid and btnSelectedRecord_Click treat "0" as no division
        // filter.
        try
        {

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            // The using blocks dispose the command and adapter, but not conn.
            using (OdbcCommand cmd = new OdbcCommand(query, conn))
            {
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    DataTable dtDivisions = new DataTable();
                    da.Fill(dtDivisions);  

                    ddlDivision.DataSource = dtDivisions;
                    ddlDivision.DataTextField = "Name";  
                    ddlDivision.DataValueField = "Id";   
                    ddlDivision.DataBind();
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged with an empty location text and leaves the dropdown with only
            // the default item.
            exp.WriteToLog("", ex.ToString());
        }

        // Add default "All Divisions" option
        ddlDivision.Items.Insert(0, new ListItem("All Divisions", "0"));
    }
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void btnFilterByDivision_Click(object sender, EventArgs e)
    {

    }
    protected void cmbDistributor_SelectedIndexChanged1(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same context key as the other distributor handler, after the access test.
        this.aceCname.ContextKey = Convert.ToString(this.cmbDistributor.SelectedValue) + "," + Convert.ToString(this.rbnType.SelectedValue) + "," + Convert.ToString(this.chkHasSales.Checked) + "," + "\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
    }

    /// <summary>
    /// Builds a criteria line from the filters, then exports the last search result either through
    /// Excel COM interop or as an HTML table saved with an .xls extension. Which path runs depends
    /// on the USEEXCELOBJECT setting. A startup script opens the produced file in a new browser
    /// window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string destFile = string.Empty;
        string excelName = string.Empty;
        string extension = string.Empty;
        bool blnUseExcelObject = false;
        string excelTitle = string.Empty;
        // For a label "Product :" the title is "Product Link".
        String ReportTitle = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Link";
        var excelVersionNumber = "";
        String Criteria = string.Empty;
        #region "Try"
        try
        {
            #region "Criteria"
            // The "All <label>" item is skipped, so the criteria names a distributor only when one
            // is chosen.
            if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                Criteria = lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
            }
            // Pieces are joined with ", ". All distributors, New, no codes and no sales give "
            // Search For :New Product,  Has Sales : False" when the item label is "Product :".
            Criteria = Criteria + " Search For :" + rbnType.SelectedItem.Text + ", ";
            if (txtItemCode.Text.Trim() != string.Empty)
            {
                Criteria = Criteria + lblItems.Text + " " + txtItemCode.Text.Trim() + ", ";
            }
            if (txtCode.Text.Trim() != string.Empty)
            {
                Criteria = Criteria + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
            }
            if (chkHasSales.Checked)
            {
                Criteria += " Has Sales : True";
            }
            else
            {
                Criteria += " Has Sales : False";
            }
            #endregion
            // excelName stays empty when ReportControlMaster has no Distributor row.
            string strControlQuery = "select ControlName from ReportControlMaster where ControlId = 'Distributor'";
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            using (OdbcCommand cmd = new OdbcCommand(strControlQuery, conn))
            {
                object controlName = cmd.ExecuteScalar();
                if (controlName != null)
                {
                    excelName = controlName.ToString();
                }
            }

            // With no search yet there is nothing to export, and the finally block still closes
            // conn.
            DataSet dsItemLink = (DataSet)Session["dsItemLink"];
            if (dsItemLink == null)
            {
                return;
            }

            // Create a copy of the dataset for the export
            DataSet dsExcelExport = dsItemLink.Copy();

            // The copy lets the column rename below happen without touching the Session DataSet
            // that BindGrid rebinds on every load.
            exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click() DataSet copied successfully. Table Count: ", dsExcelExport.Tables.Count.ToString());

            OdbcCommand cm1 = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conn);
            // The setting must read True or False in any letter case. A missing row or other text
            // makes this line throw, and that exception is not an OdbcException.
            blnUseExcelObject = Boolean.Parse(cm1.ExecuteScalar().ToString());
            // When the setting is true but the copy has no tables, nothing is produced and no
            // window opens.
            if (blnUseExcelObject)
            {
                if (dsExcelExport != null && dsExcelExport.Tables.Count > 0)
                {


                    foreach (DataTable dt in dsExcelExport.Tables)
                    {
                        exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click()", "Processing Table: " + dt.TableName);
                        // The control name plus "NAME" becomes the export column name. A control
                        // name X gives XNAME, and an empty name gives just NAME.
                        string LabelValue = excelName + "NAME";
                        foreach (DataColumn col in dt.Columns) // Log column names
                        {
                            exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click()  Column Found: ", col.ColumnName.ToString());
                        }
                        if (dt.Columns.Contains("contactperson"))
                        {
                            exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click()", "contactperson column found.");

                            // Rename contactperson to the report label column if that column doesn't exist
                            if (!dt.Columns.Contains(LabelValue))
                            {
                                exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click() Renaming contactperson to ", LabelValue);
                                // The rename happens only when no column has that name already,
                                // because renaming onto an existing name throws
                                // DuplicateNameException.
                                dt.Columns["contactperson"].ColumnName = LabelValue;
                            }
                            else
                            {
                                exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click() Column already exists. Rename skippe ", LabelValue.ToString());
                            }
                        }
                        else
                        {
                            exp.WriteToLog("ItemLink.aspx.cs:btnExcel_Click()", "contactperson column NOT found. No rename performed.");
                        }
                    }

                    string content = string.Empty;
                    string strDestFile = string.Empty;
                    string excelVersionNumber1 = string.Empty;

                    // Get file extension from settings
                    excelVersionNumber1 = genObj.ReturnScaler(
                        ConfigurationManager.AppSettings["ConnectionString"],
                        "select Name from Settings where id='FileExtension'"
                    );

                    // Generate file path for Excel
                    destFile = (string)Session["UserName"] + "_" + ReportTitle + "_" +
                               Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) +
                               "." + excelVersionNumber1;

                    // The file goes into the ManualExcelsheet folder under the site root. Its name
                    // is user name, title and a timestamp of year, short month name, day and
                    // 12-hour time, followed by the extension from the FileExtension setting.
                    string strFileDir = Server.MapPath("~/ManualExcelsheet");
                    string filename = destFile;
                    strDestFile = System.IO.Path.Combine(strFileDir, filename);

                    // An older file with the same name is removed first, because the workbook is
                    // saved to this path.
                    if (System.IO.File.Exists(strDestFile))
                    {
                        System.IO.File.Delete(strDestFile);
                    }

                    // content is the relative URL of the saved file, which the window script below
                    // opens.
                    content = "ManualExcelsheet/" + filename;

                    // ✅ Write to Excel
                    GenerateExcelUsingExcelObject(dsExcelExport,
                                                  strDestFile,
                                                  (string)Session["CompName"],
                                                  ReportTitle,
                                                  "",
                                                  "",
                                                  Criteria,
                                                  true,
                                                  true, string.Empty);

                    // ✅ Open in browser
                    string strScript = "<script language=JavaScript>window.open('" + content + "','ItemLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // The script is registered once per page under the key clientScript, so a
                    // second registration in the same request is ignored.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                    }
                }
            }


            else
            {
                // In this path the extension is always .xls, and the file holds HTML that Excel
                // can open.
                destFile = (String)Session["UserName"] + "_" + ReportTitle + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath of a bare file name resolves against the page's own folder, so the
                // relative URL in the script below points to the same file.
                string strFilePath = Server.MapPath(destFile);

                if (System.IO.File.Exists(strFilePath))
                {
                    System.IO.File.Delete(strFilePath);
                }

                using (System.IO.StringWriter sw = new System.IO.StringWriter())
                {
                    HtmlTextWriter htw = new HtmlTextWriter(sw);
                    // This call uses the Session DataSet, not the renamed copy, so the distributor
                    // column keeps the contactperson name set by BindGrid.
                    excelTitle = Export_Master_Excel((String)Session["CompName"], ReportTitle, "", "", Criteria, (DataSet)Session["dsItemLink"], true, true);

                    // The old file was deleted above, so AppendText creates a fresh file holding
                    // only this HTML.
                    using (System.IO.StreamWriter writer = System.IO.File.AppendText(strFilePath))
                    {
                        writer.WriteLine(excelTitle);
                    }
                }

                // Opens the file from the page's folder in a window named AuditLog.
                string strScript = "<script language=JavaScript>window.open('" + destFile + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        #endregion
        #region "Catch & ItemLink"

        catch (OdbcException Ex)
        {
            // Only ODBC failures are logged here. File and COM errors leave the handler after the
            // finally block.
            exp.WriteToLog("Itemlink.aspx.cs :btnExcel_Click()", Ex.ToString());
        }
        finally
        {
            // Closes conn, which was opened for the control-name and setting lookups.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    #endregion            
    #region "Page Track Modifications"

    #region "General Functions"

    #region "Excel Generation"
    /// <summary>
    /// To convert dataset into excel using Excel Object
    /// </summary>
    /// <param name="ds"></param>
    /// <param name="strFilePath"></param>
    /// <param name="CName"></param>
    /// 
    /// <param name="ReportTitle"></param>
    /// <param name="Control"></param>
    /// <param name="WC"></param>
    /// <param name="Criteria"></param>
    /// <param name="isColumnHeader"></param>
    /// <param name="isSrno"></param>
    /// <param name="strDateFormatType"></param>
    public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {

        // The counters below are declared outside the try so the catch can report where a failure
        // happened.
        double Val;
        int intRow = 0;
        int intCol = 0;
        int lastrow = 0;
        int intRowCount = 0;
        bool ischar = false;
        string strval = string.Empty;

        // Only the first table of the DataSet is exported.
        DataTable dt = ds.Tables[0];

        // A -1 index matches no column, so without an ItemCode column every cell goes through the
        // type tests below.
        int itemCodeColumnIndex = dt.Columns.Contains("ItemCode") ? dt.Columns["ItemCode"].Ordinal : -1;

        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        Excel.Worksheet xlWorkSheet = null;
        object misValue = System.Reflection.Missing.Value;

        // Starts an Excel instance on the server through COM. One sheet per new workbook means
        // get_Item(1) is the only sheet.
        xlApp = new Excel.ApplicationClass();
        xlApp.SheetsInNewWorkbook = 1;
        xlWorkBook = xlApp.Workbooks.Add(misValue);
        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);

        try
        {

            // Six header lines fill rows 1 to 6: company, title, generation time, Control, WC and
            // Criteria. btnExcel_Click passes empty Control and WC, so rows 4 and 5 stay blank.
            string[] str = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };

            string[,] strHeader = new string[str.Length + 1, 1];

            // objValue has one more row than the table, which matches the target range of rows 8
            // to Rows+8 written below.
            object[,] objValue = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] strValue = new string[1, dt.Columns.Count];
            int row = 0;
            int col = 0;

            for (int x = 0; x < str.Length; x++)
            {
                String value = str[x];
                strHeader[row, col] = value;
                row++;
                // Each header line is merged across as many columns as the table has, then written
                // into its merged cell.
                xlWorkSheet.get_Range("A" + row, xlWorkSheet.get_Range(xlWorkSheet.Cells[row, 1], xlWorkSheet.Cells[row, dt.Columns.Count])).Merge(true);
                xlWorkSheet.get_Range("A" + row, xlWorkSheet.get_Range(xlWorkSheet.Cells[row, 1], xlWorkSheet.Cells[row, dt.Columns.Count])).Value2 = value;
            }

            // Rows 1 to 6 get the same font colour.
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[6, dt.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);

            DateTime dtVal;
            string tempDate = string.Empty;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    intCol = 0;
                    intRow = 0;
                    intRowCount++;
                    foreach (DataColumn dc in dt.Columns)
                    {
                        tempDate = string.Empty;
                        // Column names are collected only while the first data row is processed,
                        // using intRow as the column index. An empty table therefore leaves the
                        // header row empty.
                        if (intRowCount == 1)
                        {
                            strValue[0, intRow] = dt.Columns[intRow].ColumnName;
                            intRow++;
                        }
                        if (!string.IsNullOrEmpty(dr[dc].ToString()))
                            strval = dr[dc].ToString();
                        else
                            strval = string.Empty;

                        // isDate is true only for two all-digit parts around a single slash.
                        // "12/2024" gives true, while "1/2/2024" and "A/B" give false.
                        bool isDate = strval.Contains("/") && strval.Split('/').Length == 2 ? strval.Replace("/", "").All(char.IsDigit) : false;
                        bool containsSlash = strval.Contains("/");
                        // ItemCode values are written as text, so "00123" keeps its leading zeros.
                        if (intCol == itemCodeColumnIndex)
                        {
                            objValue[lastrow, intCol] = strval;
                        }
                        else if (!string.IsNullOrEmpty(strval) && double.TryParse(strval, out Val))
                        {

                            ischar = strval.ToCharArray().All(ch => char.IsDigit(ch) || ch == '.');
                            if (ischar && strval.Contains("."))
                            {
                                objValue[lastrow, intCol] = Math.Round(Convert.ToDecimal(strval), 3);
                            }
                            else
                            {
                                objValue[lastrow, intCol] = Convert.ToDouble(strval);
                            }
                        }
                        else if (!string.IsNullOrEmpty(strval) && !isDate && !containsSlash && DateTime.TryParse(strval, out dtVal))
                        {
                            // Text with no slash that parses as a date is rewritten as dd-MMM-yyyy
                            // HH:mm:ss. Text containing a slash falls through to the plain-text
                            // branch below.
                            tempDate = dtVal.ToString("dd-MMM-yyyy HH:mm:ss");
                            objValue[lastrow, intCol] = tempDate.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(strval) && !containsSlash && DateTime.TryParse(strval, out dtVal))
                        {
                            if (string.IsNullOrEmpty(strDateFormatType))
                            {
                                tempDate = dtVal.ToString("dd-MMM-yyyy HH:mm:ss");
                                objValue[lastrow, intCol] = tempDate.ToString().Trim();
                            }
                            else
                            {
                                tempDate = dtVal.ToString(strDateFormatType);
                                objValue[lastrow, intCol] = tempDate.ToString().Trim();
                            }
                        }
                        else if (!string.IsNullOrEmpty(strval))
                        {
                            // Everything else is written trimmed, as text.
                            objValue[lastrow, intCol] = strval.ToString().Trim();
                        }
                        else
                        {
                            // Empty and null values become empty strings, so each cell in the
                            // block holds a value.
                            objValue[lastrow, intCol] = "";
                        }

                        intCol++;
                    }
                    // lastrow advances once per data row and is the row index into objValue.
                    lastrow++;
                }
            }
            if (isColumnHeader)
            {

                // Column names fill row 7 in bold on a light cyan background, and only when
                // isColumnHeader is true.
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Value2 = strValue;
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            }

            // Store values in text format
            xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).NumberFormat = "@";

            // The whole block is written in one call. Its size of Rows+1 rows by Columns columns
            // matches objValue exactly, and the rows were formatted as text just before.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[8, 1], xlWorkSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).Value2 = objValue;
            // Column widths are fitted to the content of the data rows.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[8, 1], xlWorkSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).EntireColumn.AutoFit();


            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
            exp.WriteToLog("ItemLink.aspx.cs : GenerateExcelUsingExcelObject()", "Error at row number=" + intRow.ToString() + " and column Number=" + intCol.ToString() + " and value =" + strval);
        }
        finally
        {
            // Close(true, path) saves the workbook to strFilePath. It runs even after a logged
            // failure, so a partly filled sheet is still saved before Excel quits and the COM
            // objects are released.
            xlWorkBook.Close(true, strFilePath, Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.Quit();

            releaseObject(xlApp);
            releaseObject(xlWorkBook);
            releaseObject(xlWorkSheet);
        }
    }

    /// <summary>
    /// Releases one COM wrapper. Each export calls this three times, and each call forces a
    /// collection.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            // ReleaseComObject lowers the wrapper's reference count so the Excel process can exit.
            Marshal.ReleaseComObject(exbook);

            exbook = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel object not released", ex.ToString());
        }
        finally
        {
            // Runs after every release, whether it succeeded or failed.
            GC.Collect();
        }

    }
    #endregion
    /// <summary>
    /// Each style is wrapped in double quotes for use as a style= attribute value. A missing
    /// Session key gives "" as the value.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (String)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (String)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (String)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (String)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (String)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
    }

    /// <summary>
    /// To convert DataSet into Excel for Activity Report
    /// </summary>
    /// <param name="CName"></param>
    /// 
    /// <param name="ReportTitle"></param>
    /// <param name="Control"></param>
    /// <param name="WC"></param>
    /// <param name="Criteria"></param>
    /// <param name="oDS"></param>
    /// <param name="isColumnHeader"></param>
    /// <param name="isSrno"></param>
    /// <returns></returns>

    public String Export_To_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // The export styles must be read from Session before any HTML is built.
        fetchExcelCss();

        String HTMLToExport;
        StringBuilder sb = null;

        // The company name argument is blanked and never appears in this export.
        CName = "";
        try
        {

            DateTime enquiryDate = DateTime.Now;

            HTMLToExport = enquiryDate.ToString("dd-MMM-yyyy HH:mm:ss");

            System.IO.StringWriter tw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            sb = new StringBuilder();
            sb.Append("<table>");
            // The first title cell spans the column count of the first table, even though tables
            // are written starting from the last.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            // Tables are written in reverse order, last table first.
            for (int itblCount = oDS.Tables.Count - 1; itblCount > -1; itblCount--)
            {
                //To Get Column Count 
                int intCol = oDS.Tables[itblCount].Columns.Count;

                #region"Column Header"
                //To Write the Header Text    
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + "> Generated On " + (HTMLToExport));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + ">" + (Control));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + ">" + (WC));
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + ">" + (Criteria));
                    sb.Append("</TD></tr></table>");
                    // To write the Column Name                     
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Column names are written only when isSrno is also true.
                    for (int counter = 0; counter <= oDS.Tables[itblCount].Columns.Count - 1; counter++)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                sb.Append("<td style=\"font-size:10pt;align=right;\"> " + oDS.Tables[itblCount].Columns[counter].ColumnName.ToString() + " </td>");
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                #endregion


                // Each data row becomes one table row styled with the header style.
                for (int counter = 0; counter <= oDS.Tables[itblCount].Rows.Count - 1; counter++)
                {
                    bool blnSkip = false;
                    bool booldate = false;
                    String delimitDate = string.Empty;


                    //To Write the rows details
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[itblCount].Columns.Count - 1; i++)
                    {
                        if (!blnSkip)
                        {
                            // IsNumeric decides between numeric cells and text cells.
                            bool boolNumeric = IsNumeric(oDS.Tables[itblCount].Rows[counter][i].ToString());
                            // Column 1 of each row marks total rows, so every table needs at least
                            // two columns. Otherwise the catch logs the failure.
                            String LblTotal = oDS.Tables[itblCount].Rows[counter][1].ToString();
                            // Non-numeric text that parses as a date is shown as dd-MMM-yyyy
                            // HH:mm:ss.
                            if (!string.IsNullOrEmpty(oDS.Tables[itblCount].Rows[counter][i].ToString()) && !boolNumeric && DateTime.TryParse(oDS.Tables[itblCount].Rows[counter][i].ToString(), out enquiryDate))
                            {
                                delimitDate = enquiryDate.ToString("dd-MMM-yyyy HH:mm:ss");
                                booldate = true;
                            }
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Rows whose second column reads TOTAL or GRANDTOTAL get bold
                                    // white text.
                                    if (LblTotal == "TOTAL" || LblTotal == "GRANDTOTAL")
                                    {
                                        if (boolNumeric)
                                        {
                                            sb.Append("<td><font color='white'><b>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</b></font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left><font color='white'><b>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</b></font></td>");
                                        }
                                    }
                                    else
                                    {
                                        if (boolNumeric)
                                        {

                                            sb.Append("<td>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                        }
                                        else if (booldate)
                                        {
                                            sb.Append("<td align=left>" + delimitDate + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            // Without column headers, a cell reading GRANDTOTAL or AVAILABILITY
                            // stops output of the rest of that row.
                            if (isSrno && !isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "GRANDTOTAL")
                            {
                                String LblMasterTotal = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                if (LblMasterTotal == "GRANDTOTAL" || LblMasterTotal == "AVAILABILITY")
                                {
                                    blnSkip = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                }
                            }

                            // Without the isSrno flag, the SL column is left out.
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "SL")
                                {
                                    sb.Append("<td>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                }
                            }
                            if ((!isSrno && !isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "SL" && oDS.Tables[itblCount].Columns[i].ColumnName != "GRANDTOTAL"))
                            {
                                String LblMasterTotal = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                if (LblMasterTotal == "GRANDTOTAL" || LblMasterTotal == "AVAILABILITY")
                                {
                                    blnSkip = true;
                                }
                                else
                                {
                                    sb.Append("<td>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                }
                            }
                        }
                    }


                    //To write a closed tag
                    sb.Append("</tr>");
                }
            }

            //To write a ending tag for table
            sb.Append("</table>");

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("Itemlink.aspx.cs Export_To_Excel function()", Ex.ToString());
        }

        //To return the HTMLToExport
        return sb.ToString();
    }

    //To Check the Data is number or not ?
    private bool IsNumeric(String NDays)
    {
        bool Rs;
        int TestResult;
        // The int test runs first, and the double test catches decimals, exponents and the current
        // culture's group separators. "12" and "3.5" give true, while "abc" and "" give false.
        Rs = int.TryParse(NDays, out TestResult);
        if (!Rs)
        {
            double DbTestResult;
            Rs = double.TryParse(NDays, out DbTestResult);
        }
        return Rs;
    }
    /// <summary>
    /// Opens the file at strFilePath and saves it again in the older binary workbook format at the
    /// same path.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook excelWorkbook = excelApp.Workbooks.Open(
                                       strFilePath,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing,
                                       Type.Missing);

            // Alerts are off so that saving over the existing file does not wait for a
            // confirmation prompt.
            excelApp.DisplayAlerts = false;
            exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            excelWorkbook.SaveAs(strFilePath,
                                 Excel.XlFileFormat.xlWorkbookNormal,
                                 Type.Missing,
                                 Type.Missing,
                                 false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                                 Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                                 Type.Missing,
                                 Type.Missing, Type.Missing, Type.Missing);

            exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", " After Excel Saving");

            // Alerts are turned back on before the workbook closes, and both COM objects are then
            // released.
            excelApp.DisplayAlerts = true;
            excelWorkbook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelWorkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            excelApp = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" ItemLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }
    #endregion
    #endregion

    protected void HiddenField1_ValueChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Rebuilds the distributor list for the chosen area or branch, always limited to distributors
    /// in areas mapped to this user.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string AreaWhere = string.Empty;

        // Closed distributors stay in the list with " (Closed)" added, so "D1" becomes "D1
        // (Closed)".
        AreaWhere = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
        string TempStatecheck, distributorlevelname;
        if (ddlState.SelectedIndex > 0)
        {
            strQuery = "select Name from settings where id='LinkFilter'";
            TempStatecheck = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            // The same LinkFilter test as Page_Load decides between the area-level column and
            // BranchID.
            if (TempStatecheck == "" || TempStatecheck == "STATE")
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                distributorlevelname = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                // If no level name comes back, no WHERE clause is added and the list shows every
                // distributor, ordered by name.
                if (distributorlevelname != "")
                {
                    // A distributor qualifies when its areaid appears in AreaParentList under a
                    // parent path containing any of the user's mapped area ids, tested with LIKE
                    // '%id%'.
                    AreaWhere = AreaWhere + " where pdistributor." + distributorlevelname + "ID = '" + EscapeSqlLiteral(ddlState.SelectedValue) + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSqlLiteral(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                // Filters by BranchID with the same user-area restriction.
                AreaWhere = AreaWhere + " where pdistributor.BranchID = '" + EscapeSqlLiteral(ddlState.SelectedValue) + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSqlLiteral(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
            }
        }
        else
        {
            // With no area chosen, only the user-area restriction applies.
            AreaWhere = AreaWhere + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSqlLiteral(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
        }
        AreaWhere += " order by distributor";
        DataSet Distributor = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Distributor", AreaWhere);
        cmbDistributor.DataSource = Distributor;
        cmbDistributor.DataTextField = "distributor";
        cmbDistributor.DataValueField = "distributorId";
        cmbDistributor.DataBind();
        // The "All <label>" item is added again at index 0 so the searches still recognise it as
        // no distributor filter.
        cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
    }

    /// <summary>
    /// Sends the last search result to the browser as a CSV download instead of rendering the page.
    /// </summary>
    protected void BtnExportToCsv_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in Exporting to Excel on BtnExportToCsv_Click";
        Session["ErrorPosition"] = "Before calling Export()";

        #region "Try"
        try
        {
            // Clearing the buffer drops the page markup written so far, so the download holds only
            // CSV text.
            Response.Clear();
            Session["ErrorPosition"] = "After calling Export()";
            // The file name joins user name, label text with "Link_" and a 12-hour timestamp, with
            // a .csv extension.
            string strFileName = (String)Session["UserName"] + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";
            // The attachment header makes the browser save the file rather than display it.
            Response.ContentType = "application/vnd.text";

            Session["ErrorPosition"] = "Before calling createTextFile()";
            string strContent = "";
            strContent = createTextFile((string)Session["CompName"], "Item Link");
            Session["ErrorPosition"] = "After calling createTextFile()";

            Response.Write(strContent);
            // Response.End stops the page here, so no page markup follows the CSV text.
            Response.End();
        }
        #region"Catch"
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnDisplay_Click()", Ex.ToString());
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Builds CSV text from the first table of Session dsItemLink. Both arguments are accepted but
    /// not used in the output.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {

        Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in creating Text File";
        Session["ErrorPosition"] = "Before callingStored Proceedure";


        StringBuilder sb = null;

        #region "Try"
        try
        {

            sb = new StringBuilder();
            DataSet ds1 = (DataSet)Session["dsItemLink"];
            // Returns an empty string when no search has run, so the download is empty.
            if (ds1 == null)
            {
                return sb.ToString();
            }
            Session["ErrorPosition"] = "After callingStored Proceedure";


            int noOfCols = ds1.Tables[0].Columns.Count;
            int Flag = 1;

            for (int x = 0; x < ds1.Tables[0].Columns.Count; x++)
            {
                // Column names are wrapped in double quotes as they are.
                sb.Append("\"" + ds1.Tables[0].Columns[x] + "\"");

                if (x < ds1.Tables[0].Columns.Count - 1)
                {
                    sb.Append(",");
                }
            }
            // Lines end with "\n" only.
            sb.Append("\n");

            foreach (DataRow dr in ds1.Tables[0].Rows)
            {
                if (Flag == 0)
                {
                    Session["ErrorPosition"] = "if condition when flag is 0";
                    Flag = 1;
                }

                else
                {
                    for (int i = 0; i < noOfCols; i++)
                    {
                        // DBNull cells become "" and every other value is quoted.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            // Inner double quotes are doubled, so the value He said "hi" is
                            // written as "He said ""hi""".
                            StringBuilder Sb = sb.Append(("\"" + dr[i].ToString().Replace("\"", "\"\"") + "\""));
                            dr[i].ToString();
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }
                        else
                            sb.Append("\"\"");
                        // A comma follows every cell except the last one in the row.
                        if (i < noOfCols - 1)
                        {
                            sb.Append(",");
                        }
                    }
                    sb.Append("\n");
                }
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnDisplay_Click()", Ex.ToString());
        }
        #endregion
        return sb.ToString();
    }

    /// <summary>
    /// Asks the browser to run the client function getAreaTree when the response arrives.
    /// ScriptManager registration also covers partial-page postbacks.
    /// </summary>
    protected void btnGetAreaTree_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            string js = "getAreaTree()";
            // sender is passed as the Control that owns the script, under the key "alert".
            ScriptManager.RegisterClientScriptBlock(sender as Control, GetType(), "alert", js, true);
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs btnGetAreaTree_Click()", Ex.ToString());
        }
    }
    // Replaces spaces with non-breaking spaces in the grid cells
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Only data rows are changed; header, footer and pager rows are left as they are.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            for (int i = 0; i < e.Item.Cells.Count; i++)
            {
                string cellValue = e.Item.Cells[i].Text;
                // "&nbsp;" is what the grid puts in an empty cell, so that value is left alone.
                if (!string.IsNullOrEmpty(cellValue) && cellValue != "&nbsp;")
                {
                    // "New Item" becomes "New&nbsp;Item", so the browser cannot wrap the cell text
                    // at those spaces.
                    e.Item.Cells[i].Text = cellValue.Replace(" ", "&nbsp;");
                }
            }
        }
    }

    /// <summary>
    /// Builds the HTML table text for the non-COM Excel export. It writes a company line, header
    /// lines per table, cleaned column labels and typed cells, and returns the string for
    /// btnExcel_Click to save as .xls.
    /// </summary>
    public String Export_Master_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();

        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        #region "try"
        try
        {


            System.IO.StringWriter tw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            String FlagValue = "";      // Variable to store flag value
            string HTMLToExport = string.Empty;


            sb = new StringBuilder();
            // An empty DataSet gives an empty string.
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The company line spans the first table's column count.
                sb.Append("<table style=" + HTMLToExport.ToString() + ">" + "<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);
                for (int itblCount = 0; itblCount < oDS.Tables.Count; itblCount++)
                {
                    // A -1 index means no ItemCode column, so no cell gets the text format below.
                    int itemCodeColumnIndex = oDS.Tables[itblCount].Columns.Contains("ItemCode") ? oDS.Tables[itblCount].Columns["ItemCode"].Ordinal : -1;

                    //To Get Column Count 
                    int intCol = oDS.Tables[itblCount].Columns.Count;

                    #region"Column Header"
                    //To Write the Header Text    
                    if (isColumnHeader)
                    {
                        // For every table, title, generation time, Control, WC and Criteria each
                        // take a full-width row before that table's column labels.
                        sb.Append("<tr><TD colspan=" + intCol + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + intCol + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + intCol + " style=" + excelMainHeader.ToString() + ">" + Control);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + ">" + WC);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + intCol + " style=" + excelTitle.ToString() + ">" + Criteria);
                        sb.Append("</TD></tr></table>");

                        // To write the Column Name                     
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int counter = 0; counter <= oDS.Tables[itblCount].Columns.Count - 1; counter++)
                        {

                            String strColumnName = oDS.Tables[itblCount].Columns[counter].ColumnName.ToString();

                            int intflag = 0;

                            new CLImport.TestMailImport();


                            if (!strColumnName.Contains("-"))
                            {
                                if (FlagValue != null)
                                {

                                    if (FlagValue.Contains("BRAND") || FlagValue.Contains("BRANDALIAS") || FlagValue.Contains("ITEMALIAS") || FlagValue.Contains("ITEM"))
                                    {
                                        if (strColumnName.Contains("~"))
                                        {
                                            intflag = strColumnName.IndexOf("~");
                                            string NewColumnName = strColumnName.Substring(intflag + 1);
                                            strColumnName = NewColumnName;
                                        }
                                    }
                                }
                            }

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // The raw column name is cleaned here for display only. The
                                    // DataTable keeps its own name.
                                    String LabelValue = oDS.Tables[itblCount].Columns[counter].ColumnName.ToString();
                                    int colflag;
                                    // Each ":{...}" block becomes "-", a leading "-" is removed,
                                    // and any remaining colons are dropped. "A:{x}B" gives "A-B",
                                    // and ":{1}Qty" gives "Qty".
                                    if (LabelValue.IndexOf(":{") >= 0)
                                    {
                                        String temp2 = "";
                                        while (LabelValue.IndexOf(":{") >= 0)
                                        {

                                            intflag = LabelValue.IndexOf("}");
                                            colflag = LabelValue.IndexOf(":{");
                                            temp2 = LabelValue.Substring(colflag, (intflag + 1) - colflag);
                                            // The first "}" in the name closes the block being
                                            // replaced.
                                            LabelValue = LabelValue.Replace(temp2, "-");
                                            if (LabelValue.IndexOf("-") == 0)
                                            {
                                                intflag = LabelValue.IndexOf("-");
                                                temp2 = LabelValue.Substring(intflag + 1);
                                                LabelValue = temp2;
                                            }
                                        }
                                        // Every remaining colon is removed, one at a time.
                                        while (LabelValue.IndexOf(":") >= 0)
                                        {
                                            temp2 = LabelValue.Substring(LabelValue.IndexOf(":"), 1);
                                            temp2 = LabelValue.Replace(temp2, "");
                                            LabelValue = temp2;
                                        }
                                        sb.Append("<td> " + LabelValue + " </td>");
                                    }
                                    else if (LabelValue.ToString().Contains("}"))
                                    {
                                        // Text from the first "}" onward is kept with the braces
                                        // removed, so "x}Name" shows as "Name".
                                        String collabelname = LabelValue.Substring(LabelValue.IndexOf('}'), LabelValue.Length - LabelValue.IndexOf('}'));
                                        sb.Append("<td> " + collabelname.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td> " + LabelValue.ToString() + " </td>");
                                    }
                                }
                            }
                            // Without the isSrno flag, labels are written raw and the SL column is
                            // skipped.
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[itblCount].Columns[counter].ColumnName != "SL")
                                {
                                    sb.Append("<td> " + oDS.Tables[itblCount].Columns[counter].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                    #endregion

                    // One table row per data row. Each cell's format depends on its column and
                    // content.
                    for (int counter = 0; counter <= oDS.Tables[itblCount].Rows.Count - 1; counter++)
                    {
                        bool blnSkip = false;

                        //To Write the rows details
                        sb.Append("<tr>");

                        for (int i = 0; i <= oDS.Tables[itblCount].Columns.Count - 1; i++)
                        {
                            if (!blnSkip)
                            {

                                string ItemCode = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                if (i == itemCodeColumnIndex)
                                {
                                    // The mso-number-format \@ style tells Excel to treat the cell
                                    // as text, so "00123" keeps its leading zeros.
                                    sb.Append("<td style='mso-number-format:\\@'>" + ItemCode + "</td>");
                                }
                                else
                                {
                                    bool boolNumeric = IsNumeric(oDS.Tables[itblCount].Rows[counter][i].ToString());
                                    String SalesSubtotal = string.Empty;
                                    // Only titles containing SALES SUMMARY look up the subtotal
                                    // marker column named in Session SalesSubTotal.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string SalesSubTotalValue = (string)HttpContext.Current.Session["SalesSubTotal"];
                                        if (SalesSubTotalValue == null || SalesSubTotalValue == "")
                                        {
                                            SalesSubtotal = "";
                                        }
                                        else
                                        {
                                            SalesSubtotal = oDS.Tables[itblCount].Rows[counter][SalesSubTotalValue].ToString();
                                        }
                                    }
                                    String LblTotal = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {

                                            // Subtotal and grand-total rows use the total style.
                                            // Numeric cells with a dot keep it in full.
                                            if (SalesSubtotal == "SUBTOTAL" || LblTotal == "SUBTOTAL" || LblTotal == "GRANDTOTAL")
                                            {

                                                if (boolNumeric)
                                                {
                                                    if (oDS.Tables[itblCount].Rows[counter][i].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        // Whole numbers in total rows drop the two-decimal
                                                        // format, so 15 is not shown as 15.00.
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    // Text cells in total rows are left-aligned by
                                                    // swapping "right" for "left" in the style.
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");


                                                }



                                            }
                                            else
                                            {
                                                if (boolNumeric)
                                                {
                                                    if (oDS.Tables[itblCount].Rows[counter][i].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");

                                                    }
                                                }
                                                else
                                                {
                                                    // Values with a colon at position 14 or 15 are
                                                    // written whole, and so are values whose colon is
                                                    // not followed by a "{" block.
                                                    if (oDS.Tables[itblCount].Rows[counter][i].ToString().IndexOf(":") >= 0)
                                                    {
                                                        if (oDS.Tables[itblCount].Rows[counter][i].ToString().IndexOf(":") != 14 && oDS.Tables[itblCount].Rows[counter][i].ToString().IndexOf(":") != 15)
                                                        {
                                                            if (!oDS.Tables[itblCount].Rows[counter][i].ToString().Contains(":{"))
                                                            {

                                                                sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");

                                                            }
                                                            else
                                                            {
                                                                // For a ":{" value only the text after the first
                                                                // colon is written, so "x:{y}" shows as "{y}".
                                                                sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString().Substring(oDS.Tables[itblCount].Rows[counter][i].ToString().IndexOf(":") + 1) + "</td>");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");

                                                        }

                                                    }
                                                    else if (oDS.Tables[itblCount].Rows[counter][i].ToString().StartsWith("}"))
                                                    {
                                                        // A value starting with "}" loses that brace, so
                                                        // "}Name" shows as "Name".
                                                        sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString().Substring(oDS.Tables[itblCount].Rows[counter][i].ToString().IndexOf("}") + 1) + "</td>");

                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");

                                                    }
                                                }
                                            }

                                        }
                                    }
                                    // Without column headers, a cell reading GRANDTOTAL or
                                    // AVAILABILITY stops output of the rest of that row.
                                    if (isSrno && !isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        String LblMasterTotal = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                        if (LblMasterTotal == "GRANDTOTAL" || LblMasterTotal == "AVAILABILITY")
                                        {
                                            blnSkip = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                        }
                                    }

                                    if (!isSrno)
                                    {
                                        if (isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "SL")
                                        {
                                            sb.Append("<td >" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                        }
                                    }
                                    // With neither flag set, SL and GRANDTOTAL columns are skipped
                                    // and the same stop rule applies.
                                    if ((!isSrno && !isColumnHeader && oDS.Tables[itblCount].Columns[i].ColumnName != "SL" && oDS.Tables[itblCount].Columns[i].ColumnName != "GRANDTOTAL"))
                                    {
                                        String LblMasterTotal = oDS.Tables[itblCount].Rows[counter][i].ToString();
                                        if (LblMasterTotal == "GRANDTOTAL" || LblMasterTotal == "AVAILABILITY")
                                        {
                                            blnSkip = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[itblCount].Rows[counter][i].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                        //To write a closed tag
                        sb.Append("</tr>");
                    }
                }

                //To write a ending tag for table
                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        #endregion
        #region "Catch"
        catch (Exception Ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", Ex.ToString());
        }
        #endregion
        //To return the HTMLToExport
        return sb.ToString();
    }
}
