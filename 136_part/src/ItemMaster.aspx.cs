/*
 * Serves an item search page. Page_Load first checks the session user's rights to this URL in
 * CONTROLMASTER and CONTROLACCESSRIGHTS and sets isAccessDenied, which each button, navigator and
 * checkbox handler tests before doing anything. On first load it sets the filter labels, fills six
 * filter drop-downs from VW_PItem and sets grid paging from Session RowCount; on every load it
 * enables the export buttons named in the user's role XML file. Go and the refresh button build a
 * query over PItemMaster, plus PItemMasterCompetition unless own items are required, bind it to
 * dgItem and keep the DataSet in Session["ds"], which paging, Excel export and text export then
 * reuse. The page position is shared between requests through the Session keys ItemMasterPgIndex,
 * ItemMasterPgCount and Pages.
 */
#region NameSpaces used in this Page

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.IO;
using System.Text;
using Smile.net;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Configuration;
using System.Web.Profile;
using System.Web.Security;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;


#endregion

public class ItemMaster : System.Web.UI.Page
{
 
    #region Global objects of the classes
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    /// <summary>
    /// Used only for FillCombo, which returns the data source for each filter drop-down in
    /// fillCombo.
    /// </summary>
    GenClass ItemList = new GenClass();
    protected UserControl_RedirectToLogin ucId;
    /// <summary>
    /// Runs the item search query in btnGo_Click and btnSelectedRecord_Click and returns the
    /// DataSet that is bound to dgItem.
    /// </summary>
    ItemClass ItemDtls = new ItemClass();
    /// <summary>
    /// Used for log writing throughout the page; Text_Click creates its own Export instance for the
    /// text output.
    /// </summary>
    Export exp = new Export();
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.Label lblFlavour;
    protected System.Web.UI.WebControls.DropDownList ddlFlavour;
    protected System.Web.UI.WebControls.CheckBox chkOwnItem;
    protected System.Web.UI.WebControls.Label lblItemSize;
    protected System.Web.UI.WebControls.DropDownList ddlItemSize;
    protected System.Web.UI.WebControls.Label lblItemClass;
    protected System.Web.UI.WebControls.DropDownList ddlItemClass;
    protected System.Web.UI.WebControls.Label lblItemType;
    protected System.Web.UI.WebControls.DropDownList ddlItemType;
    protected System.Web.UI.WebControls.Label lblItemGroup;
    protected System.Web.UI.WebControls.DropDownList ddlItemGrp;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.HtmlControls.HtmlAnchor AItemDetails;
    protected System.Web.UI.HtmlControls.HtmlAnchor AHierarchylevel;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgItem;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
  
    #endregion

    #region Global Variables of the Page
    /// <summary>
    /// A second GenClass instance, used for the configurable label names in Page_Load and for
    /// SaveAsExcel in Export_Click.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Holds the readable filter summary that btnGo_Click builds, for example "Brand = Cola,Name
    /// Like lite,", before its trailing comma is cut off and it is stored in the session.
    /// </summary>
    string Criteria = "";
    /// <summary>
    /// Item classification criteria as fillCombo rewrites them for the VW_PItem view; empty when
    /// the session holds no criteria.
    /// </summary>
    string strSelDivision = "";
    string query = string.Empty;
    string mv_Id;
    /// <summary>
    /// Scratch copies of the page count and the number of rows on the current page, multiplied by
    /// the navigator handlers into Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    /// <summary>
    /// Opened and closed within the first-load branch of Page_Load, only to read
    /// ProductLevelSequence.
    /// </summary>
    SqlConnection SqlConn;
    SqlCommand sqlCmd;
    /// <summary>
    /// Quoted style strings filled by fetchExcelCss from the session and dropped straight in as
    /// style attribute values by Export_Master_Excel.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    /// <summary>
    /// Connection and commands for the URL access check at the top of Page_Load.
    /// </summary>
    System.Data.Odbc.OdbcConnection conUrl;
    System.Data.Odbc.OdbcCommand cm;
    System.Data.Odbc.OdbcCommand cmdUrl;
    #endregion

    #region Page_Load

    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit runs, so the Load handler is in place before the
        // Load event fires.
        InitializeComponent();
        base.OnInit(e);
    }

    #region Initialize Component
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgItem.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgItem_ItemDataBound);
        dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);

        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    protected void ucId_Init(object sender, EventArgs e)
    {
        // Calls Redirect on the ucId user control; what it checks and where it sends the user is
        // decided by that control.
        ucId.Redirect();
    }

    /// <summary>
    /// Read once per page instance; a missing appSettings key gives a null string, which
    /// Convert.ToBoolean turns into false, so the plain login page is the default.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Set only by Page_Load when the access check fails; it stays false on every other path, and
    /// each event handler returns at once when it is true.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {
        string pathname;
        string chkUrlMenu;

        try
        {
            conUrl = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // FilePath is the virtual path without the query string, for example
            // "/ItemMaster.aspx".
            pathname = HttpContext.Current.Request.FilePath;

            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the user in the first parameter holds a CONTROLACCESSRIGHTS
            // entry for the first CONTROLMASTER control whose Url matches the second parameter.
            chkUrlMenu = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(chkUrlMenu, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // All slashes are removed, so "/ItemMaster.aspx" becomes "ItemMaster.aspx", and a page
            // under a folder such as "/app/ItemMaster.aspx" becomes "appItemMaster.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pathname.Replace("/", "");

            // Tells whether this URL is registered as a control at all; a page missing from
            // CONTROLMASTER is not restricted.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pathname.Replace("/", "");
            // The user is sent back to the menu only when the page is registered and the user has
            // no rights to it; an unregistered page, or one the user has rights to, goes on
            // loading.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // The false argument with CompleteRequest ends the request without the
                // ThreadAbortException that Redirect(url) raises; the return below skips the rest
                // of Page_Load, and the page's handlers return at once.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            // Logs a successful access check with an empty detail.
            exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", "");
        }

        catch (System.Exception ex)
        {
            // Any failure in the access check, such as a connection that will not open, sends the
            // user to the login page chosen by the IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", ex.ToString());
        }

        // Disabling a submit button in its own onclick would stop the browser from posting it, so
        // the script fires the postback itself after disabling the button; this blocks a second
        // click while the request runs.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // ErrorLocation and ErrorPosition are overwritten as each step passes, so they always name
        // the last step that was reached.
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before calling fillCombo() function";

        // The login id also names the role XML file that is read further down.
        strLoginId = (string)Session["LoginId"];

        try
        {
            if (!Page.IsPostBack)
            {
                SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
                SqlConn.Open();
                // ExecuteScalar returns the first column of the first row; an empty table gives
                // null, which Convert.ToInt32 turns into 0.
                sqlCmd = new SqlCommand("select * from ProductLevelSequence", SqlConn);
                int iExecuteScalar = Convert.ToInt32(sqlCmd.ExecuteScalar());
                // A positive first value hides the item details link and shows the hierarchy level
                // link; zero, a negative value or an empty table does the opposite, so exactly one
                // of the two links is shown.
                if (iExecuteScalar > 0)
                {
                    AItemDetails.Visible = false;
                }
                else
                {
                    AHierarchylevel.Visible = false;
                }
                SqlConn.Close();

                // Label text comes from getLabelName by key; fillCombo and btnGo_Click later cut
                // off its last two characters, so each label must be at least two characters long.
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblFlavour.Text = objGen.getLabelName("FLAVOUR");
                lblItemClass.Text = objGen.getLabelName("ITEMCLASS");
                lblItemGroup.Text = objGen.getLabelName("ITEMGROUP");
                lblItemSize.Text = objGen.getLabelName("ITEMSIZE");
                lblItemType.Text = objGen.getLabelName("ITEMTYPE");

                // fillCombo reads each label's text to build its placeholder, so it has to run
                // after the labels are set.
                fillCombo();
                Session["ErrorPosition"] = "After calling fillCombo() function";
                // The navigators and export buttons stay hidden until a search returns rows.
                navigatorSetting(false);
                // Session RowCount is the grid page size; a missing value converts to 0, which
                // turns paging off, and for example 10 shows ten rows per page.
                int RowCount = Convert.ToInt32(Session["RowCount"]);
                if (RowCount > 0)
                {
                    dgItem.AllowPaging = true;
                    dgItem.PageSize = RowCount;
                }
                else
                {
                    dgItem.AllowPaging = false;
                }
   
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In Page_Load() Function", ex.ToString());
        }

        #region Accessing XML File

        // The role file is per user, named from the login id plus "RoleAccess.XML" in the treeimgs
        // folder; it is read on every request, postbacks included.
        System.Xml.XmlTextReader tr = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        tr.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        // A null resolver stops the reader from fetching any external resource that the XML refers
        // to.
        tr.XmlResolver = null;

        System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
        xdoc.Load(tr);
        tr.Close();
        System.Xml.XmlNode xnod = xdoc.DocumentElement;

        // Fills lbNodes with every text value in the role document, depth first, so the loop below
        // can match entries by their exact text.
        AddWithChildren(xnod, 1);

        // Only two exact entries matter; a match enables the matching export button, and any other
        // entry leaves the buttons as they were.
        foreach (ListItem li in lbNodes.Items)
        {
            string val = li.ToString();
            switch (val)
            {

                case "Item - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Item - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }

        #endregion

        // These settings make the browser treat the page as already expired and ask again each
        // time, so back navigation does not show stale results.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    //Method to AddWithChildren
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Recurses depth first through the XML tree and adds each node value that is not null to
        // lbNodes; element nodes have no value, so in practice text and similar nodes are
        // collected.
        string str;

        str = xnod.Value;
        if (str != null)
        {
            lbNodes.Items.Add(str);
        }

        // Only element nodes are walked into; the loop reuses the parameter as its cursor over the
        // children in document order.
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (xnod = xnod.FirstChild; xnod != null; xnod = xnod.NextSibling)
                {
                    AddWithChildren(xnod, intLevel + 1);
                }
            }
        }
    }
    #endregion

    #region Functions, Methods and Events

    #region SqlText
    /// <summary>
    /// Doubles the single quotes of a value that is placed inside a quoted SQL literal.
    /// </summary>
    private static string SqlText(string value)
    {
        // A null value is passed back as null; for example "O'Neil" becomes "O''Neil", so the
        // quote stays inside the literal.
        return value == null ? value : value.Replace("'", "''");
    }
    #endregion
 
    #region private Void BindGrid()
    private void BindGrid()
    {
        // Uses the same breadcrumb text as Page_Load.
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before calling fillCombo() function";

        try
        {
            // Rebinds the DataSet saved by the last search; the caller sets CurrentPageIndex
            // first, and that picks which page of the saved rows is shown, with no database call.
            dgItem.DataSource = (System.Data.DataSet)Session["ds"];
            dgItem.DataBind();
            Session["ErrorPosition"] = "After dgItem.DataBind()";
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In BindGrid() Function", ex.ToString());
        }
    }
    #endregion

    #region function btnAdd_Click
    /// <summary>
    /// function btnAdd_Click
    /// Whenever clicks the Add button it executes this function 
    /// In this function calls ItemDetails.aspx page
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        mv_Id = "";
        // Open the ItemDetails screen with clear values to add a new item
        String JavaDetails = "ItemDetails.aspx?Id=" + mv_Id;
        String strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=650,height=350,left=125,top=125');mywin.location.href='" + JavaDetails + "';mywin.focus();</script>";
        Response.Write(strScript);
    }
    #endregion

    #region function dgItem_ItemCommand
    /// <summary>
    /// Whenever an item command of the Datagrid gets executed this function will called.
    /// </summary>
    private void dgItem_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        mv_Id = (string)e.CommandArgument;
        // Open the ItemDetails screen and edit the values of database 
        String JavaDetails = "ItemDetails.aspx?Id=" + mv_Id;
        String strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=650,height=350,left=125,top=125');mywin.location.href='" + JavaDetails + "';mywin.focus();</script>";
        Response.Write(strScript);
    }//End of function dgItem_ItemCommand
    #endregion

    #region fill Drop-downList(s)
    /// <summary>
    /// function to fill the Brand, Flavour, Size, Type, Class and Group drop down lists. 
    /// </summary>
    private void fillCombo()
    {
        // Each of the six drop-downs is filled the same way: a distinct Id and Name query on
        // VW_PItem, an optional join that keeps own items only, the optional classification
        // criteria, then a placeholder at index 0.
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before binding dropdownlists";

        try
        {

            // Double quotes in the stored criteria become single quotes so they can act as SQL
            // string literals, and a trailing space is added before ORDER BY is appended.
            if (Session["ItemClassificationCriteria"].ToString() == "")
                strSelDivision = "";
            else
                strSelDivision = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";


            // Criteria written against PItemMaster are retargeted at the VW_PItem view these
            // queries read.
            strSelDivision = strSelDivision.Replace("PItemMaster", "VW_PItem");

            query = "select distinct brandid as Id,brand as Name from VW_PItem ";

            // When the checkbox is ticked, only items of companies whose IsCompetitor is 0 are
            // kept, through a join to CompanyMaster.
            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }

            if (strSelDivision != "")
            {
                // The own-item join already opened a WHERE clause, so the criteria are joined with
                // AND; without it they open the WHERE clause.
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }

            }

            // For example, with no checkbox and criteria "PItemMaster.DivisionId = 3", the query
            // ends "from VW_PItem  where VW_PItem.DivisionId = 3  ORDER BY Name".
            query = query + strSelDivision + " ORDER BY Name";

            exp.WriteToLog("fillCombo() select brand query ", query);
            ddlBrand.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();
            Session["ErrorPosition"] = "After binding ddlBrand";
            // The placeholder is "Select " plus the label minus its last two characters, so a
            // label "Brand :" gives "Select Brand"; it sits at index 0, which is why a selected
            // index of 0 means no filter.
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

            // Same pattern as the brand query, for flavours.
            query = "select distinct FLAVOURID as Id,FLAVOUR as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";

            }

            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }


            }

            query = query + strSelDivision + " ORDER BY Name";

            exp.WriteToLog("fillCombo() select flavor query ", query);

            ddlFlavour.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlFlavour.DataTextField = "Name";
            ddlFlavour.DataValueField = "id";
            ddlFlavour.DataBind();
            Session["ErrorPosition"] = "After binding ddlFlavour";
            ddlFlavour.Items.Insert(0, "Select " + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2));

            // Same pattern, for item sizes; no query is logged for this list.
            query = "select distinct ITEMSIZEID as Id,ITEMSIZE as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }

            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }

            }

            query = query + strSelDivision + " ORDER BY Name";

            ddlItemSize.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemSize.DataTextField = "Name";
            ddlItemSize.DataValueField = "id";
            ddlItemSize.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemSize";
            ddlItemSize.Items.Insert(0, "Select " + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2));

            // Same pattern, for item types.
            query = "select distinct ITEMTYPEID as Id,ITEMTYPE as Name from VW_PItem ";


            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }

            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }

            }

            query = query + strSelDivision + " ORDER BY Name";

            ddlItemType.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemType.DataTextField = "Name";
            ddlItemType.DataValueField = "id";

            ddlItemType.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemType";
            ddlItemType.Items.Insert(0, "Select " + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2));

            // Same pattern, for item classes.
            query = "select distinct ITEMCLASSID as Id,ITEMCLASS as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }

            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }
            }

            query = query + strSelDivision + " ORDER BY Name";

            ddlItemClass.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemClass.DataTextField = "Name";
            ddlItemClass.DataValueField = "id";
            ddlItemClass.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemClass";
            ddlItemClass.Items.Insert(0, "Select " + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2));


            // Same pattern, for item groups.
            query = "select distinct ITEMGROUPID as Id,ITEMGROUP as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query += ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }

            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                {
                    query += " and ";
                }
                else
                {
                    query += " where ";
                }

            }

            query = query + strSelDivision + " ORDER BY Name";


            ddlItemGrp.DataSource = ItemList.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemGrp.DataTextField = "Name";
            ddlItemGrp.DataValueField = "id";
            ddlItemGrp.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemGrp";
            ddlItemGrp.Items.Insert(0, "Select " + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2));

        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", ex.ToString());
        }

    }//End of function fillCombo
    #endregion

    #region Function btnGo
    /// <summary>
    /// function btnGo_Click
    /// Whenever clicks the Go button it executes this function 
    /// In this function checks all the values of the page 
    /// if  the criteria was selected then selects all the data from the database  
    /// if no criteria has been  given then select all the records of the database 
    /// depending on the selects the Database is Bind to the Data Grid.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strDivisionWhere = "";
        // Old criteria are removed first, so a search with no filters leaves no criteria for the
        // Excel export heading.
        Session.Remove("CriteriaItemMaster");

        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnGo_Click()";
        Session["ErrorPosition"] = "Before where clause for select query";


        String strWhere = "";
        String strCountQuery = "";
        Criteria = "";

        try
        {
            // To check for the Criteria and selects the datafrom the database
            if (ddlBrand.SelectedIndex != 0)
            {
                strWhere = " and brandid ='" + SqlText(ddlBrand.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Brand";
                Criteria = Criteria + lblBrand.Text.Substring(0,lblBrand.Text.Length -2) + " = " + (ddlBrand.SelectedItem.Text + ",");
            }

            if (ddlFlavour.SelectedIndex != 0)
            {
                strWhere = strWhere + " and FLAVOURID ='" + SqlText(ddlFlavour.SelectedValue) + "' ";
                Criteria = Criteria + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2) + " = " + (ddlFlavour.SelectedItem.Text + ",");
                Session["ErrorPosition"] = "After whereclause for Select Flavour";
            }

            if (ddlItemType.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMTYPEID ='" + SqlText(ddlItemType.SelectedValue) + "' ";
                Criteria = Criteria + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2) + " = " + (ddlItemType.SelectedItem.Text + ",");
                Session["ErrorPosition"] = "After whereclause for Select Type";
            }

            if (ddlItemSize.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMSIZEID ='" + SqlText(ddlItemSize.SelectedValue) + "' ";
                Criteria = Criteria + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2) + " = " + (ddlItemSize.SelectedItem.Text + ",");
                Session["ErrorPosition"] = "After whereclause for Select Size";
            }

            if (ddlItemClass.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMCLASSID ='" + SqlText(ddlItemClass.SelectedValue) + "' ";
                Criteria = Criteria + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2) + " = " + (ddlItemClass.SelectedItem.Text + ",");
                Session["ErrorPosition"] = "After whereclause for Select Class";
            }

            if (ddlItemGrp.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMGROUPID ='" + SqlText(ddlItemGrp.SelectedValue) + "' ";
                Criteria = Criteria + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2) + " = " + (ddlItemGrp.SelectedItem.Text + ",");
                Session["ErrorPosition"] = "After whereclause for Select Group";
            }
            // Name and alias filters are substring matches; for example "lite" gives " and Item
            // Like '%lite%' ".
            if (txtName.Text != "")
            {
                strWhere = strWhere + " and Item Like '%" + SqlText(txtName.Text) + "%' ";
                Criteria = Criteria + "Name Like " + (txtName.Text + ",");
                Session["ErrorPosition"] = "After whereclause";
            }

            if (txtAlias.Text != "")
            {
                strWhere = strWhere + " and ItemAlias Like '%" + SqlText(txtAlias.Text) + "%' ";
                Criteria = Criteria + "Alias Like " + (txtAlias.Text + ",");
                Session["ErrorPosition"] = "After whereclause";
            }

            // The stored classification criteria have their double quotes turned into single
            // quotes and are added as one more AND condition.
            if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                strDivisionWhere = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";

            // Rows are limited to the divisions returned by fnGetCustomersOfUser for the session
            // login; the CASE shows an inactive item as its name plus " (CLOSED)", and a null
            // isActive gives a null name.
            strCountQuery = "SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMaster where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + SqlText((string)Session["LoginId"]) + "')) " + " " + strDivisionWhere + " " + strWhere;

            // Unless own items are required, competitor items are appended with UNION ALL using
            // the same filters; the classification criteria are retargeted from PItemMaster to
            // PItemMasterCompetition first.
            if (!chkOwnItem.Checked)
            {
                if (strDivisionWhere != "")
                {
                    strDivisionWhere = strDivisionWhere.Replace("PItemMaster", "PItemMasterCompetition");
                }
                strCountQuery = strCountQuery + "  union all SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMasterCompetition where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + SqlText((string)Session["LoginId"]) + "')) " + " " + strDivisionWhere + " " + strWhere;
            }


            // ORDER BY is appended after the union, so it sorts the combined result.
            strCountQuery = strCountQuery + " ORDER BY ItemAlias";

            // A new search always starts on the first page, and the saved page index is reset to
            // match.
            dgItem.CurrentPageIndex = 0;
            Session["ItemMasterPgIndex"] = 0;
            exp.WriteToLog("btnGoClick", strCountQuery);

            dgItem.DataSource = ItemDtls.Search(ConfigurationSettings.AppSettings["ConnectionString"], strCountQuery);
            dgItem.DataBind();

            Session["ErrorPosition"] = "After dgItem.DataBind()";

            // The button that reruns the search keeping the current page becomes available once a
            // search has run.
            btnSelectedRecord.Visible = true;
            if (dgItem.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // The bound DataSet is kept for paging, the navigators and both exports, which all
            // read Session["ds"].
            Session["ds"] = dgItem.DataSource;
            // For example "Brand = Cola,Name Like lite," is stored as "Brand = Cola,Name Like
            // lite", and it later appears as a heading row in the Excel export.
            if (Criteria != "")
                Session["CriteriaItemMaster"] = Criteria.Substring(0, Criteria.Length - 1);


        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In btnGo_Click() Function", ex.ToString());
        }

    }//End of function btnGo_Click
    #endregion

    #region Grid Events
    #region dgItem_PageIndexChanged
    /// <summary>
    /// Whenever PageIndexChanged event of the Datagrid gets executed this function will called.
    /// </summary>
    private void dgItem_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnGo_Click()";
        Session["ErrorPosition"] = "Before BindGrid()";

        // The new page index must be set before BindGrid so the rebind shows that page of the
        // saved DataSet.
        dgItem.CurrentPageIndex = e.NewPageIndex;
        try
        {
            BindGrid();
            Session["ErrorPosition"] = "After BindGrid()";
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In dgItem_PageIndexChanged() Function", ex.ToString());
        }

        navigatorSetting(true);

    }//End of Grid Event dgItem_PageIndexChanged
    #endregion

    #region Navigators
    /// <summary>
    /// This Event is used to call the Left Navigator and their respected Functions in the source 'CommandEventArgs' 
    /// I mean that which type of Navigation is used that functions are called as PagerCommand.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The navigator's command argument is the target page index as an int; the grid is rebound
        // from the saved DataSet at that page.
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        // Saves the page index, page count and rows on this page; btnSelectedRecord_Click reads
        // them to decide where to land after a refresh.
        Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
        Session["ItemMasterPgCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page; for example 3 pages with 10 rows
        // shown gives 30, while the last page of 3 showing 4 rows gives 12.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// This Event is used to call the Right Navigator and their respected Functions in the source 'CommandEventArgs' 
    /// I mean that which type of Navigation is used that functions are called as PagerCommand.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same steps as the left navigator.
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
        Session["ItemMasterPgCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// This Event is used to call the Center Navigator and their respected Functions in the source 'CommandEventArgs' 
    /// I mean that which type of Navigation is used that functions are called as PagerCommand.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same steps as the left navigator.
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
        Session["ItemMasterPgCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion

    #endregion

    #region Reset_Click
    /// <summary>
    /// Whenever clicks the Reset button it executes this function 
    /// In this function it clears all the selected values
    /// </summary>
    private void btnReset_Click(Object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        txtAlias.Text = "";
        txtName.Text = "";
        // An index of -1 clears the selection, so each list shows its placeholder at index 0
        // again.
        ddlBrand.SelectedIndex = -1;
        ddlFlavour.SelectedIndex = -1;
        ddlItemClass.SelectedIndex = -1;
        ddlItemSize.SelectedIndex = -1;
        ddlItemType.SelectedIndex = -1;
        ddlItemGrp.SelectedIndex = -1;

        //Bind Empty Records to the Grid
        dgItem.DataSource = null;
        // Binding a null source empties the grid, and the navigators, export buttons and refresh
        // button are hidden with it.
        dgItem.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;

    }
    #endregion

    #region NavigatorSetting
    /// <summary>
    /// NavigatorSetting
    /// To set the Visble feature of the 
    /// Navigators
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        // The navigators and both export buttons are shown or hidden together, so an export is
        // offered only while the grid has rows.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    #endregion

    #region getPageHeading
    //This method will get the heading for each web page on the top
    public string getPageHeading(string filename, int isMaster)
    {
        System.Data.Odbc.OdbcConnection objConn = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strPageName = "";
        try
        {
            objConn.Open();
            OdbcCommand cmd;
            // This page name is matched as a prefix with LIKE, so any Url that starts with it
            // counts; every other name must match Url exactly, and a null name is looked up as "".
            if (filename == "CustomerHistory.aspx")
            {
                // Only a control whose menuid ends in ".00" supplies the heading.
                cmd = new OdbcCommand("select name from controlmaster where url like ? and menuid like '%.00'", objConn);
                cmd.Parameters.Add(new OdbcParameter("url", OdbcType.VarChar)).Value = filename + "%";
            }
            else
            {
                cmd = new OdbcCommand("select name from controlmaster where url=? and menuid like '%.00'", objConn);
                cmd.Parameters.Add(new OdbcParameter("url", OdbcType.VarChar)).Value = filename ?? "";
            }
            object objval = cmd.ExecuteScalar();
            if (objval != null && objval != System.DBNull.Value)
            {
                strPageName = objval.ToString();
            }
            // The looked-up name, or "" when none is found, is stored in the session before the "
            // Master" suffix is added.
            HttpContext.Current.Session["ControlName"] = strPageName;
            // For example "Item" becomes "Item Master" when isMaster is 1, while "Item Master"
            // stays unchanged; an empty name becomes " Master".
            if (isMaster == 1 && !strPageName.Contains("Master"))
                strPageName = strPageName + " Master";
        }
        catch (Exception ex)
        {
            // Any failure is logged and the method returns whatever name it had reached, "" at
            // worst; the finally block closes the connection only if it was opened.
            exp.WriteToLog("ItemMaster.aspx.cs, getPageHeading Function", ex.ToString());
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
        return strPageName;
    }
    #endregion

    #region Export_To_Excel
    private void Export_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        System.Data.Odbc.OdbcConnection objConn = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strPageName = string.Empty;
        string strHTMLContent = "";
        string strFilePath = string.Empty;

        try
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "Before file name Creation");
            // The name joins the session user name, "_ItemMaster_" and a timestamp in the format
            // yyyyMMMddhhmmss with a 12-hour clock, so the same user exporting twice within one
            // second gets the same name.
            string strFileName = Session["UserName"] + "_ItemMaster_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "After file name Creation strFileName -" + strFileName);
            // The file name is mapped relative to this page's folder, so the file is written next
            // to the page and the browser can open it by the same relative name.
            strFilePath = Server.MapPath(@strFileName);
            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "After file name Creation strFilePath -" + strFilePath);
            // Check whether file exists.
            if (System.IO.File.Exists(strFilePath))
            {
                // Deleting first matters because AppendText below adds to an existing file instead
                // of replacing it.
                System.IO.File.Delete(strFilePath);
            }

            strPageName = "Item Master";

            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "After file name Creation strPageName -" + strPageName);
            // The HTML table is built from the saved search DataSet with column headers and all
            // columns on; the criteria saved by btnGo_Click become a heading row.
            strHTMLContent = Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strPageName, (string)Session["CriteriaItemMaster"], "", "", (System.Data.DataSet)Session["ds"], true, true);
            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "After File Created in Html format abc -" + strHTMLContent);

            // Write the Html Content to the file
            System.IO.StreamWriter strSWriter = System.IO.File.AppendText(@strFilePath);
            strSWriter.WriteLine(strHTMLContent);
            // Close the Html Writing Object.
            strSWriter.Close();

            bool blnUserExcelObject = false;
            objConn.Open();
            // The USEEXCELOBJECT setting decides whether the HTML file is converted through
            // SaveAsExcel; a missing row, a null or an empty value leaves it false.
            OdbcCommand objCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'USEEXCELOBJECT'", objConn);
            object EUROConvYN = objCommand.ExecuteScalar();
            if (EUROConvYN != null && EUROConvYN != System.DBNull.Value)
            {
                string val = EUROConvYN.ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    // The value must be text that Convert.ToBoolean accepts, such as "True" or
                    // "False" in any case.
                    blnUserExcelObject =  Convert.ToBoolean(val);
                }
            }
            objConn.Close();

            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "Value of IsExcel -" + blnUserExcelObject);
            if (blnUserExcelObject) 
            {
                objGen.SaveAsExcel(strFilePath);
            }

            // Opens the file by its relative name in a new window; registering under one key means
            // the script is added only once per response.
            string strScript = "<script language=JavaScript>window.open('" + strFileName + "','ItemMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", ex.ToString());
        }
    }

    private void fetchExcelCss()
    {

        // Each style is wrapped in double quotes so it can be used as a quoted attribute value; a
        // missing session value gives an empty pair of quotes.
        excelHeader  = "\"" + (string)HttpContext.Current.Session["excelHeader"]  + "\"";
        excelTitle   = "\"" + (string)HttpContext.Current.Session["excelTitle"]   + "\"";
        excelTD      = "\"" + (string)HttpContext.Current.Session["excelTD"]      + "\"";
        excelTotal   = "\"" + (string)HttpContext.Current.Session["excelTotal"]   + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable   = "\"" + (string)HttpContext.Current.Session["excelTable"]   + "\"";
       
    }

    private bool IsNumeric(string NDays)
    {
        // Tries int first and then double, so "12" and "3.5" count as numeric and "abc" does not.
        bool result = int.TryParse(NDays, out int iResult);
        if (!result)  // Yes not int, but may be double or decimal etc
        {
            double dResult;
            result = double.TryParse(NDays, out dResult);
        }
        return result;
    }

    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Style strings are refreshed from the session on each call, before any markup is built.
        fetchExcelCss();
        System.Text.StringBuilder objBuilder = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            objBuilder = new System.Text.StringBuilder();

            // An empty DataSet gives an empty string; otherwise the outer table starts with a
            // company name row spanning the first table's column count.
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                objBuilder.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count +" style="+excelMainHeader.ToString()+"> Company Name:-" + CName + "");
                // Each DataTable in the set becomes its own bordered table; heading rows come
                // before the first table and a spacer table before the second.
                for (int k = 0; k < oDS.Tables.Count; k++)
                {

                    int colCount = oDS.Tables[k].Columns.Count;

                    if (isColumnHeader)
                    {
                        if (k == 0)
                        {
                            // The heading rows are the report title, the generation time, then
                            // Control, WC and Criteria, HTML-encoded, and a blank row.
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelMainHeader.ToString()+">" + ReportTitle + "");
                            objBuilder.Append("</TD></tr>");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelMainHeader.ToString()+"> Generated on " + DateTime.Now.ToString() + "");
                            objBuilder.Append("</TD></tr>");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelMainHeader.ToString()+">" + HttpUtility.HtmlEncode(Control) + "");
                            objBuilder.Append("</TD></tr>");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelTitle.ToString()+">" + HttpUtility.HtmlEncode(WC) + "");
                            objBuilder.Append("</TD></tr>");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelTitle.ToString()+">" + HttpUtility.HtmlEncode(Criteria) + "");
                            objBuilder.Append("</TD></tr>");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelTitle.ToString()+"> ");
                            objBuilder.Append("</TD></tr></table>");
                        }
                        if (k == 1)
                        {
                            objBuilder.Append("<table style="+excelTable.ToString()+">");
                            objBuilder.Append("<tr><TD colspan=" + colCount + " style="+excelTitle.ToString()+">" + "" + "");
                            objBuilder.Append("</TD></tr></table>");
                        }
                        objBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        objBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                        // With isSrno every column name is written; without it the SL column is
                        // left out of the header row.
                        for (int j = 0; j <= (oDS.Tables[k].Columns.Count - 1); j++)
                        {
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string strCol = oDS.Tables[k].Columns[j].ColumnName.ToString();
                                    objBuilder.Append("<td> " + strCol.ToString() + " </td>");
                                }
                            }
                            else
                            {
                                if (isColumnHeader && oDS.Tables[k].Columns[j].ColumnName != "SL")
                                    objBuilder.Append("<td> " + oDS.Tables[k].Columns[j].ColumnName.ToString() + " </td>");
                            }//End of else

                        }
                        objBuilder.Append("</tr>");
                    }//EOF if (isColumnHeader==true)

                    for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                    {
                        // isBreak, once set in a row, skips that row's remaining cells; only the
                        // branches where isColumnHeader is false set it, on a GRANDTOTAL or
                        // AVAILABILITY value.
                        var isBreak = false;
                        objBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= (oDS.Tables[k].Columns.Count - 1); j++)
                        {
                            if (!isBreak)
                            {
                                bool integerVal = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                                string SubTfield = "";
                                // For reports whose title has SALES SUMMARY, the column named in
                                // Session SalesSubTotal is read from the row, so a SUBTOTAL in
                                // that column styles the whole row as a total.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    SubTfield = ((string)HttpContext.Current.Session["SalesSubTotal"]);
                                    if (SubTfield == null || SubTfield == "")
                                        SubTfield = "";
                                    else
                                        SubTfield = oDS.Tables[k].Rows[i][SubTfield].ToString();
                                }
                                string varCountItem = oDS.Tables[k].Rows[i][j].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows use the total style; a whole number drops the
                                        // two-decimal number format from that style, and a value
                                        // that is not numeric has "right" changed to "left" in the
                                        // style.
                                        if (SubTfield == "SUBTOTAL" || varCountItem == "SUBTOTAL" || varCountItem == "GRANDTOTAL")
                                        {
                                            if (integerVal)
                                            {
                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                {
                                                    objBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    objBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                objBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (integerVal)
                                        {
                                            if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                            {
                                                objBuilder.Append("<td >" + (oDS.Tables[k].Rows[i][j].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                objBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {
                                            // A value containing a colon shows only the text after
                                            // the first colon, for example "Code:ABC" gives "ABC",
                                            // unless the first colon is at index 14 or 15, when
                                            // the whole value is kept.
                                            if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 15)
                                            {
                                                objBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                objBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[k].Rows[i][j].ToString().StartsWith("}"))
                                        {
                                            // A value that starts with "}" is written without that
                                            // first character.
                                            objBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            objBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }//EOF if for isColumnHeader
                                }//EOF if for isSrno
                                if (isSrno == true && isColumnHeader == false)
                                {
                                    // This branch and the last one both leave out GRANDTOTAL
                                    // columns; the last one also leaves out SL.
                                    if (oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string varCountItem1 = oDS.Tables[k].Rows[i][j].ToString();
                                        if (varCountItem1 == "GRANDTOTAL" || varCountItem1 == "AVAILABILITY")
                                        {
                                            isBreak = true;
                                        }
                                        else
                                            objBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                            objBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                                if ((isSrno == false) && (isColumnHeader == false))
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "SL" && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string varCountItem1 = oDS.Tables[k].Rows[i][j].ToString();
                                        if (varCountItem1 == "GRANDTOTAL" || varCountItem1 == "AVAILABILITY")
                                        {
                                            isBreak = true;
                                        }
                                        else
                                            objBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                        objBuilder.Append("</tr>");

                    }
                }
                // One closing tag ends the markup, and the built string is returned even when an
                // ODBC error was logged partway through.
                objBuilder.Append("</table>");

                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        return objBuilder.ToString();
    }
    #endregion

    #region Export_To_Text
    private void Text_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        String strFileName = "ItemMaster.txt";
        String strPageName = "Item Master";
        string strType = "text";

        Export objExport = new Export();

        // Clearing the response drops any page markup already buffered, so the download holds only
        // the exported text.
        Response.Clear();
        // The attachment header makes the browser save the output as ItemMaster.txt instead of
        // showing it.
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strType;

        string strExportString = "";

        // Exports the saved search DataSet with headers and all columns on; unlike the Excel
        // export, no criteria text is passed.
        strExportString = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strPageName, "", "", "", (System.Data.DataSet)Session["ds"], true, true);
        Response.Write(strExportString);
        // Ends the response at once, so nothing else from the page is sent after the text.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }
	#endregion

    #region ItemClickEvents

    //Event to Show the Tooltip on the Grid Row
    private void dgItem_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // Header, footer and pager rows have no DataItem, so only data rows get the tooltip
        // handlers.
        if (e.Item.DataItem != null)
        {
            // Each value is JavaScript-string encoded so quotes or backslashes in a name or alias
            // cannot break out of the single-quoted arguments of ShowTooltip.
            e.Item.Cells[1].Attributes.Add("onmouseover", "ShowTooltip('"
                + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Name").ToString()) + "','"
                + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Alias").ToString()) + "','"
                + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Volume").ToString()) + "', '"
                + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "BottlePerCase").ToString()) + "');");


            e.Item.Cells[1].Attributes.Add("onmouseout", "HideTooltip();");
        }
    }

    #endregion

    #region Function btnSelectedRecord

    /// <summary>
    /// function btnSelectedRecord_Click
    /// Whenever clicks the SelectedRecord button it executes this function 
    /// In this function checks all the values of the page 
    /// if  the criteria was given then selects whose Item matches these criteria
    /// from the database else selects all the records of the database.
    /// After that it calculates the number of records List to dipslay in selected page also checks last page condition.
    /// Then executes the Databind() to display records        
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strDivisionWhere = "";
        String strWhere = "";
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before whereclause for select query";
        System.Data.DataSet dsSELECT;
        String strCountQuery = "";

        // Reruns the search with the same filters as btnGo_Click but without building Criteria,
        // then picks a page index that keeps the user near the page they were on.
        try
        {
            //To check for the Criteria and selects the data 
            if (ddlBrand.SelectedIndex != 0)
            {
                strWhere = " and brandid ='" + SqlText(ddlBrand.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Brand";
            }

            if (ddlFlavour.SelectedIndex != 0)
            {
                strWhere = strWhere + " and FLAVOURID ='" + SqlText(ddlFlavour.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Flavour";
            }

            if (ddlItemType.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMTYPEID ='" + SqlText(ddlItemType.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Type";
            }

            if (ddlItemSize.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMSIZEID ='" + SqlText(ddlItemSize.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Size";
            }

            if (ddlItemClass.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMCLASSID ='" + SqlText(ddlItemClass.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Class";
            }

            if (ddlItemGrp.SelectedIndex != 0)
            {
                strWhere = strWhere + " and ITEMGROUPID ='" + SqlText(ddlItemGrp.SelectedValue) + "' ";
                Session["ErrorPosition"] = "After whereclause for Select Group";
            }

            if (txtName.Text != "")
            {
                strWhere = strWhere + " and Item Like '%" + SqlText(txtName.Text) + "%' ";
                Session["ErrorPosition"] = "After whereclause";
            }

            if (txtAlias.Text != "")
            {
                strWhere = strWhere + " and ItemAlias Like '%" + SqlText(txtAlias.Text) + "%' ";
                Session["ErrorPosition"] = "After whereclause";
            }

            if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                strDivisionWhere = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";

            // As in btnGo_Click, the competitor union is added when own items are not required,
            // and ORDER BY stays the last piece of the query.
            strCountQuery = "SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMaster where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + SqlText((string)Session["LoginId"]) + "')) " + " " + strDivisionWhere + " " + strWhere;
            if (!chkOwnItem.Checked)
            {
                if (strDivisionWhere != "")
                {
                    strDivisionWhere = strDivisionWhere.Replace("PItemMaster", "PItemMasterCompetition");
                }
                strCountQuery = strCountQuery + "  union all SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMasterCompetition where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + SqlText((string)Session["LoginId"]) + "')) " + " " + strDivisionWhere + " " + strWhere;
            }

            strCountQuery = strCountQuery + " ORDER BY ItemAlias";
            
            dsSELECT = ItemDtls.Search(ConfigurationSettings.AppSettings["ConnectionString"], strCountQuery);

            dgItem.DataSource = dsSELECT; //To execute the sqlSELECT query

            // The result row count is stored in the session and read straight back as
            // SelectedRecords.
            Session["SessiondsSELECT"] = dsSELECT.Tables[0].Rows.Count;

            Int32 SelectedRecords = Convert.ToInt32(Session["SessiondsSELECT"]);
            Int32 SelectedGridEndIndx = Convert.ToInt32(Session["ItemMasterPgIndex"]);
            Int32 RowCount = Convert.ToInt32(Session["RowCount"]);
            Int32 TotalPage = Convert.ToInt32(Session["ItemMasterPgCount"]);
            Int32 TotalPageEnd = TotalPage - 1;

            int newRowCount;

            // A page size of 0 means paging is off; newRowCount is set to 0 then, which also
            // avoids a division by zero.
            if (RowCount == 0)
            {
                newRowCount = 0;
            }
            else
            {
                // newRowCount is 0 when the rows fill the last page exactly, for example 20 rows
                // with 10 per page.
                newRowCount = SelectedRecords % RowCount;
            }

            Int32 PageProductCount = Convert.ToInt32(Session["Pages"]);

            // When every row fits on one page, the first page is shown.
            if (SelectedRecords < RowCount)
            {
                dgItem.CurrentPageIndex = 0;
                dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";

            }
            else if (SelectedGridEndIndx < TotalPageEnd)
            {
                dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";
            }
            else if (newRowCount == 0)
            {
                // NPages is below 0 only when the saved page is the first page, which is then
                // kept.
                Int32 NPages = SelectedGridEndIndx - 1;
                if (NPages < 0)
                {
                    dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                    dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                }
                else if (SelectedRecords == PageProductCount)
                {
                    dgItem.CurrentPageIndex = SelectedGridEndIndx;
                    dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                    Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
                }
                else
                {
                    // Otherwise one page is stepped back: for example, if page index 2 of 3 showed
                    // 1 row, Pages is 3; 20 rows now gives 20 != 3, so page 1, the new last page,
                    // is shown and saved.
                    dgItem.CurrentPageIndex = SelectedGridEndIndx - 1;
                    dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                    Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
                }
            }
            else
            {
                // When the last page is only partly filled, the saved page index is used as it is.
                dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";
            }

            if (dgItem.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // Replaces the saved DataSet, so paging and exports after a refresh use the fresh
            // rows.
            Session["ds"] = dgItem.DataSource;

        }//End of try
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In btnSelectedRecord_Click() Function", ex.ToString());
        }
    }//End of function btnSelectedRecord_Click

    protected void chkOwnItem_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The drop-downs are refilled so their choices follow the own-item setting, then the reset
        // clears all filters and empties the grid, since earlier results may no longer match.
        fillCombo();
        btnReset_Click(sender, e);
    }

    #endregion

    #endregion

}//End of class ItemMaster : System.Web.UI.Page
