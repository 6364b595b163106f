    /*
     * Lets a user filter a list of items by six dropdown attributes and by name or alias text,
     * shows the matches in a paged grid, and exports them to an Excel-style file or a text
     * download. On the first request it checks ProductLevelSequence to decide which of two links
     * to hide, sets the six filter labels, fills the dropdowns and sets the grid page size from
     * Session["RowCount"]. On every request it reads a per-login role XML file into lbNodes, and
     * entries found there enable the two export buttons. btnGo_Click builds a SQL query from the
     * filters, binds it and keeps the result in Session["ds"], which BindGrid, the navigators and
     * both exports read back. The navigators also store page index, page count and a row product
     * in session, which btnSelectedRecord_Click uses to choose which page to show after it re-runs
     * the query.
     */
    using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Smile.net;


public partial class WebForm1 : System.Web.UI.Page
{
    // Controls
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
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
    /// <summary>
    /// Export and Text are the two export triggers; Page_Load enables each one when the role access
    /// list has the matching entry, and navigatorSetting controls whether they are visible.
    /// </summary>
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgItem;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    /// <summary>
    /// Each of the three navigators raises Command with the target page index as its argument; the
    /// handlers below cast that argument to int.
    /// </summary>
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    /// <summary>
    /// Refilled on every request with every text value found in the login's role access XML file,
    /// then scanned for export permissions.
    /// </summary>
    protected System.Web.UI.WebControls.ListBox lbNodes;

    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// mv_Id only carries the item id into the popup URL; strLoginId selects which role access file
    /// Page_Load reads.
    /// </summary>
    string mv_Id, strLoginId;
    /// <summary>
    /// Recomputed by the navigator handlers only to derive Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    SqlConnection SqlConn;
    SqlCommand sqlCmd;
    /// <summary>
    /// ItemList supplies the dropdown data sources, while ItemDtls runs the grid searches.
    /// </summary>
    GenClass ItemList = new GenClass();
    ItemClass ItemDtls = new ItemClass();
    Export exp = new Export();
    /// <summary>
    /// Holds the session classification criterion for fillCombo; btnGo_Click and
    /// btnSelectedRecord_Click declare locals of the same name that hide this field.
    /// </summary>
    string strSelDivision = "";
    GenClass objGen = new GenClass();
    /// <summary>
    /// Human-readable summary of the active filters, each entry ending in a comma; btnGo_Click
    /// trims the last comma before saving it to session.
    /// </summary>
    string Criteria = "";
    /// <summary>
    /// Reused for each dropdown query in turn; each query is rebuilt from scratch rather than
    /// appended to the previous one.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Runs on every request: one-time setup on the first GET, then on every request the role-based
    /// export permissions and the no-cache headers.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {

        // Each button disables itself on click and then posts back through the generated postback
        // call, so a double click cannot send a second request while the postback still happens.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, ""));
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, ""));

        // These session values are overwritten as each step completes, so after a failure the
        // latest value names the last step that was reached.
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before calling fillCombo() function";
        strLoginId = (String)Session["LoginId"];
        try
        {
            // Setup runs only on the first request; later postbacks keep the labels, lists and
            // grid settings already on the page.
            if (!(Page.IsPostBack))
            {
                SqlConn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
                SqlConn.Open();
                // ExecuteScalar returns the first column of the first row; on an empty table it
                // returns null, and Convert.ToInt32(null) gives 0.
                sqlCmd = new SqlCommand("select * from ProductLevelSequence", SqlConn);

                int n = Convert.ToInt32(sqlCmd.ExecuteScalar());
                // A positive first value hides the item details link, while zero or an empty table
                // hides the hierarchy level link, so exactly one of the two is hidden.
                if (n > 0)
                {
                    AItemDetails.Visible = false;
                }
                else
                {
                    AHierarchylevel.Visible = false;
                }

                SqlConn.Close();

                // The labels must be set before fillCombo, which builds each "Select ..." prompt
                // from the label text.
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblFlavour.Text = objGen.getLabelName("FLAVOUR");
                lblItemClass.Text = objGen.getLabelName("ITEMCLASS");
                lblItemGroup.Text = objGen.getLabelName("ITEMGROUP");
                lblItemSize.Text = objGen.getLabelName("ITEMSIZE");
                lblItemType.Text = objGen.getLabelName("ITEMTYPE");
                fillCombo();
                Session["ErrorPosition"] = "After calling fillCombo() function";
                // The navigators and export buttons stay hidden until a search returns rows.
                navigatorSetting(false);
                int RowsCount;
                // A missing Session["RowCount"] converts to 0, which turns paging off so all rows
                // show on one page; a positive value becomes the page size.
                RowsCount = Convert.ToInt32(Session["RowCount"]);
                if (RowsCount > 0)
                {
                    dgItem.AllowPaging = true;
                    dgItem.PageSize = RowsCount;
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

        // The role file is found under treeimgs and named after the login id followed by
        // RoleAccess.XML; it is read on postbacks too, not only on the first request.
        XmlTextReader xTextReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs" + "\\" + strLoginId + "RoleAccess.XML"));
        xTextReader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, the reader does not fetch external DTDs or entities while loading the
        // file.
        xTextReader.XmlResolver = null;
        XmlDocument xmldocument = new XmlDocument();
        xmldocument.Load(xTextReader);
        xTextReader.Close();
        XmlNode xnode = xmldocument.DocumentElement;
        AddWithChildren(xnode, 1);
        // The above call adds all nodes of the role access file in to the listbox,
        // below each item in the listbox enables the matching export option.

        foreach (ListItem li in lbNodes.Items)
        {
            // ListItem.ToString returns the item text, so only an exact, case-sensitive match of
            // these two strings enables an export button.
            switch (li.ToString())
            {
                case "Item - ExportToExcel":
                    Export.Enabled = true; break;
                case "Item - ExportToText":
                    Text.Enabled = true; break;
            }

        }

        // An absolute expiry one day in the past, zero expiry and no-cache make the browser
        // request the page again instead of showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Depth-first walk from xnod that adds the Value of every node that has one to lbNodes.
    /// Elements have a null Value, so only their text-bearing descendants contribute. For example,
    /// with &lt;Root&gt;&lt;Right&gt;Item - ExportToExcel&lt;/Right&gt;&lt;/Root&gt; the root and
    /// Right add nothing, and the text node under Right adds "Item - ExportToExcel". Attributes are
    /// not child nodes, so they are never visited. intLevel goes up by one at each depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strNodeValue;

        if (xnod.Value != null)
        {
            strNodeValue = xnod.Value.ToString();
            lbNodes.Items.Add(strNodeValue);
        }

        // Only element nodes are descended into; text nodes contribute their value above and have
        // no children.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // if node has children call function again to print the nodes of current node
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }


    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches the button, grid and navigator handlers and Page_Load itself; it runs from OnInit,
    /// before the Load event fires.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        dgItem.ItemDataBound += new DataGridItemEventHandler(dgItem_ItemDataBound);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Rebinds the grid from the DataSet that the last search stored in Session["ds"] instead of
    /// querying again, showing whatever page the caller set in CurrentPageIndex.
    /// </summary>
    private void BindGrid()
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before calling fillCombo() function";
        try
        {
            dgItem.DataSource = (DataSet)Session["ds"];
            dgItem.DataBind();
            Session["ErrorPosition"] = "After dgItem.DataBind()";
        }
        catch (System.Data.Odbc.OdbcException Ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In BindGrid() Function", Ex.ToString());
        }

    }



    /// <summary>
    /// Writes a script ahead of the page markup that opens ItemDetails.aspx with an empty Id in a
    /// window named 'insert', or reuses that window if it is already open.
    /// </summary>
    void btnAdd_Click(Object sender,
                        System.EventArgs e)
    {

        //REDIRECTING TO ADD/MODIFY ITEM FOR THIS DIV
        mv_Id = "";

        string mv_Url;

        mv_Url = "ItemDetails.aspx?Id=" + mv_Id;
        string mv_PopPage = "<Script language=javascript>mywin=window.open('','insert'," + "'status=no,scrollbars=1,width=650,height=350,left=125,top=125');" + "mywin.location.href='" + mv_Url + "';mywin.focus();</script>";
        Response.Write(mv_PopPage);

    }
    /// <summary>
    /// Uses the row's CommandArgument as the item id and opens the same 'insert' popup on
    /// ItemDetails.aspx for that id.
    /// </summary>
    void dgItem_ItemCommand(Object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {

        mv_Id = (string)e.CommandArgument;

        string mv_Url;

        mv_Url = "ItemDetails.aspx?Id=" + mv_Id;
        string mv_PopPage = "<Script language=javascript>mywin=window.open('','insert'," + "'status=no,scrollbars=1,width=650,height=350,left=125,top=125');" + "mywin.location.href='" + mv_Url + "';mywin.focus();</script>";
        Response.Write(mv_PopPage);

    }

    /// <summary>
    /// Rebuilds all six filter dropdowns, using the same pattern for each. Take the brand query:
    /// with chkOwnItem checked and a session criterion C, it becomes "select distinct brandid as
    /// Id,brand as Name from VW_PItem ,CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id
    /// and (IsCompetitor = 0)  and C  ORDER BY Name". Unchecked, it becomes "... from VW_PItem
    /// where C  ORDER BY Name". With neither option, it is just "... from VW_PItem  ORDER BY Name".
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before binding dropdownlists";
        try
        {

            // Session["ItemClassificationCriteria"] must be set, possibly to an empty string; if
            // it is missing, ToString throws, and that exception is not the ODBC type the handler
            // below catches.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                // Double quotes in the stored criterion become single quotes so its values read as
                // SQL string literals; the trailing space separates it from the following ORDER
                // BY.
                strSelDivision = (Session["ItemClassificationCriteria"].ToString()).Replace('\"', '\'') + " ";
            }
            else
            {
                strSelDivision = "";
            }

            // added to get all items to Item Master of an item having same alias, assigned to different division earlier
            strSelDivision = strSelDivision.Replace("PItemMaster", "VW_PItem");

            // Selects distinct brand ids and names from the item view.
            query = "select distinct brandid as Id,brand as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            // Chooses the joining keyword: after the own-item join the query already contains a
            // lowercase "where", so the criterion is added with " and ", and otherwise it begins
            // the where clause.
            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
           

            query = query + strSelDivision + " ORDER BY Name";
            // Reads the "ConnectionString" app setting, not the "SqlConnectionString" one that
            // Page_Load uses; list text comes from the Name column and list values from the id
            // column.
            ddlBrand.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();
            Session["ErrorPosition"] = "After binding ddlBrand";
            // The prompt goes in at index 0, and btnGo_Click treats index 0 as "no filter". The
            // last two characters of the label are dropped, so a label of "Brand :" gives "Select
            // Brand"; a label shorter than two characters would make Substring throw.
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

            // Flavour follows the brand pattern exactly, starting again from a fresh query.
            query = "select distinct FLAVOURID as Id,FLAVOUR as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
           

            query = query + strSelDivision + " ORDER BY Name";
            ddlFlavour.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlFlavour.DataTextField = "Name";
            ddlFlavour.DataValueField = "id";
            ddlFlavour.DataBind();
            Session["ErrorPosition"] = "After binding ddlFlavour";
            ddlFlavour.Items.Insert(0, "Select " + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2));

            // Item sizes follow the same pattern.
            query = "select distinct ITEMSIZEID as Id,ITEMSIZE as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
          

            query = query + strSelDivision + " ORDER BY Name";
            ddlItemSize.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemSize.DataTextField = "Name";
            ddlItemSize.DataValueField = "id";
            ddlItemSize.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemSize";
            ddlItemSize.Items.Insert(0, "Select " + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2));

            // Item types follow the same pattern.
            query = "select distinct ITEMTYPEID as Id,ITEMTYPE as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
           

            query = query + strSelDivision + " ORDER BY Name";
            ddlItemType.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemType.DataTextField = "Name";
            ddlItemType.DataValueField = "id";
            ddlItemType.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemType";
            ddlItemType.Items.Insert(0, "Select " + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2));

            // Item classes follow the same pattern.
            query = "select distinct ITEMCLASSID as Id,ITEMCLASS as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
           

            query = query + strSelDivision + " ORDER BY Name";
            ddlItemClass.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlItemClass.DataTextField = "Name";
            ddlItemClass.DataValueField = "id";
            ddlItemClass.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemClass";
            ddlItemClass.Items.Insert(0, "Select " + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2));

            // Item groups follow the same pattern and are the last of the six dropdowns.
            query = "select distinct ITEMGROUPID as Id,ITEMGROUP as Name from VW_PItem ";

            if (chkOwnItem.Checked)
            {
                query = query + ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }


            if (strSelDivision != "")
            {
                if (query.Contains("where"))
                    query = query + " and ";
                else
                    query = query + " where ";
            }
           

            query = query + strSelDivision + " ORDER BY Name";
            ddlItemGrp.DataSource = ItemList.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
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



    }
    /// <summary>
    /// Builds the search SQL from the current filters, binds the first page and stores both the
    /// result and a readable criteria summary in session for paging and export.
    /// </summary>
    private void btnGo_Click(Object sender, System.EventArgs e)
    {
        string strSelDivision = "", stritem = "";
        // Removing the old summary first means a search with no filters leaves no stale criteria
        // in the Excel export heading.
        Session.Remove("CriteriaItemMaster");
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnGo_Click()";
        Session["ErrorPosition"] = "Before where clause for select query";
        string Stragsql = "";
        Criteria = "";

        try
        {
            // Index 0 is the "Select ..." prompt, so any other index adds an equality filter;
            // single quotes in the value are doubled before it goes inside the SQL literal.
            if (ddlBrand.SelectedIndex != 0)
            {
                Stragsql = " and brandid ='" + ddlBrand.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Brand";
                // Adds an entry such as "Brand = Cola," built from the label text without its last
                // two characters and the selected item's text.
                Criteria = Criteria + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + " = " + ddlBrand.SelectedItem.Text + ",";
            }
            if (ddlFlavour.SelectedIndex != 0)
            {
                Stragsql = Stragsql + " and FLAVOURID ='" + ddlFlavour.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2) + " = " + ddlFlavour.SelectedItem.Text + ",";
                Session["ErrorPosition"] = "After whereclause for Select Flavour";

            }
            if (ddlItemType.SelectedIndex != 0)
            {
                Stragsql = Stragsql + " and ITEMTYPEID ='" + ddlItemType.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2) + " = " + ddlItemType.SelectedItem.Text + ",";
                Session["ErrorPosition"] = "After whereclause for Select Type";

            }
            if (ddlItemSize.SelectedIndex != 0)
            {
                Stragsql = Stragsql + " and ITEMSIZEID ='" + ddlItemSize.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2) + " = " + ddlItemSize.SelectedItem.Text + ",";
                Session["ErrorPosition"] = "After whereclause for Select Size";
            }
            if (ddlItemClass.SelectedIndex != 0)
            {
                Stragsql = Stragsql + " and ITEMCLASSID ='" + ddlItemClass.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2) + " = " + ddlItemClass.SelectedItem.Text + ",";
                Session["ErrorPosition"] = "After whereclause for Select Class";

            }
            if (ddlItemGrp.SelectedIndex != 0)
            {
                Stragsql = Stragsql + " and ITEMGROUPID ='" + ddlItemGrp.SelectedValue.Replace("'", "''") + "' ";
                Criteria = Criteria + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2) + " = " + ddlItemGrp.SelectedItem.Text + ",";
                Session["ErrorPosition"] = "After whereclause for Select Group";
            }
            // Name and alias filters use LIKE '%text%', so they match the text anywhere in the
            // column; an empty box adds nothing.
            if (txtName.Text != "")
            {
                Stragsql = Stragsql + " and Item Like '%" + txtName.Text.Replace("'", "''") + "%' ";
                Criteria = Criteria + "Name Like " + txtName.Text + ",";
                Session["ErrorPosition"] = "After whereclause";
            }
            if (txtAlias.Text != "")
            {
                Stragsql = Stragsql + " and ItemAlias Like '%" + txtAlias.Text.Replace("'", "''") + "%' ";
                Criteria = Criteria + "Alias Like " + txtAlias.Text + ",";
                Session["ErrorPosition"] = "After whereclause";
            }

            // The criterion is prefixed with " and " here because it follows the DivisionId
            // condition, which already opened the where clause.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strSelDivision = " and " + (Session["ItemClassificationCriteria"].ToString()).Replace('\"', '\'') + " ";
            }

            // Returns items from divisions that fnGetCustomersOfUser gives for the login, with a
            // missing login treated as an empty string. Inactive items get " (CLOSED)" appended to
            // their name; any isActive value other than 0 or 1 yields a NULL name.
            stritem = "SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMaster where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + ((String)Session["LoginId"] ?? "").Replace("'", "''") + "')) " + strSelDivision + " " + Stragsql;

            if (chkOwnItem.Checked == false)
            {
                // if any Filter/class has been selected in PItemMaster we have to change it to corresponding Filter/class of PItemMasterCompetition
                if (strSelDivision != "")
                {
                    strSelDivision = strSelDivision.Replace("PItemMaster", "PItemMasterCompetition");
                }

                // The competitor select reuses the same filter text Stragsql, so both halves of
                // the union apply identical conditions.
                stritem = stritem + "  union all SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMasterCompetition where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + ((String)Session["LoginId"] ?? "").Replace("'", "''") + "')) " + strSelDivision + " " + Stragsql;
            }

            // This single ORDER BY comes after the union, so it sorts the combined result.
            stritem += " ORDER BY ItemAlias";

            // Resetting to page 0 stops a page index from an earlier, larger result from pointing
            // past the end of the new one.
            dgItem.CurrentPageIndex = 0;
            dgItem.DataSource = ItemDtls.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], stritem);
            dgItem.DataBind();
            Session["ErrorPosition"] = "After dgItem.DataBind()";
            btnSelectedRecord.Visible = true;
            // Navigators and exports are shown only when the bound page has at least one row.
            if (dgItem.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);

            }
            // Later paging, the navigators and both exports read this stored result rather than
            // querying again.
            Session["ds"] = dgItem.DataSource;
            if (Criteria != "")
            {
                // Drops the trailing comma, so "Brand = Cola,Name Like ab," is saved as "Brand =
                // Cola,Name Like ab".
                Session["CriteriaItemMaster"] = Criteria.Substring(0, Criteria.Length - 1);
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In btnGo_Click() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Handles the grid's own pager by moving to the requested page and rebinding from
    /// Session["ds"]; the navigators are shown again afterwards.
    /// </summary>
    private void dgItem_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnGo_Click()";
        Session["ErrorPosition"] = "Before BindGrid()";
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



    }


    /// <summary>
    /// Moves to the page in the command argument, which must be a boxed int or the cast throws. It
    /// then saves the page index, the page count and the number of rows on the current page.
    /// Session["Pages"] is the page count times the rows on the current page: 3 pages viewed on a
    /// full page of 10 rows gives 30, while viewing a last page of 4 rows gives 12.
    /// btnSelectedRecord_Click reads all of these values.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the center navigator.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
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
    /// Clears both text boxes and all six selections, which leaves each list showing its prompt,
    /// empties the grid by binding null, and hides the navigators, the export buttons and
    /// btnSelectedRecord.
    /// </summary>
    void btnReset_Click(Object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtName.Text = "";
        ddlBrand.SelectedIndex = -1;
        ddlFlavour.SelectedIndex = -1;
        ddlItemClass.SelectedIndex = -1;
        ddlItemSize.SelectedIndex = -1;
        ddlItemType.SelectedIndex = -1;
        ddlItemGrp.SelectedIndex = -1;
        dgItem.DataSource = null;
        dgItem.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }


    /// <summary>
    /// Shows or hides the three navigators and the two export buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;

    }

    /// <summary>
    /// Writes the last search result to a new .xls file beside the page and opens it in a new
    /// window. The name is the session user name, "_ItemMaster_" and a yyyyMMMddhhmmss timestamp.
    /// Any existing file with that name is deleted first, so AppendText starts from an empty file.
    /// Session["IsExcel"] must be set, or ToString throws, and when it is true the file is also
    /// passed to SaveAsExcel.
    /// </summary>
    void Export_Click(Object sender, System.EventArgs e)
    {
        string name = "";
        string strFilName = string.Empty;
        string strPath = string.Empty;
        strFilName = Session["UserName"] + "_ItemMaster_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(strFilName);
        if (System.IO.File.Exists(strPath))
        {
            System.IO.File.Delete(strPath);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The export content is a single string built from the company name, this page's heading,
        // the saved criteria summary and the DataSet in Session["ds"].
        name = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["CriteriaItemMaster"], "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter tw = System.IO.File.AppendText(strPath);
        tw.WriteLine(name);

        tw.Close();

        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            objGen.SaveAsExcel(strPath);
        }

        string sScript = "<script language=JavaScript>window.open('" + strFilName + "','ItemMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The open-window script is registered under one key only once, so it cannot be added
        // twice in a single response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
        }


    }

    /// <summary>
    /// Sends the last search result as a text attachment named ItemMaster.txt instead of rendering
    /// the page. The title is fixed as "Item Master" and no criteria summary is passed.
    /// Response.End finishes the response there, so no page markup follows the text.
    /// </summary>
    void Text_Click(Object sender, System.EventArgs e)
    {
        string strDocName = "ItemMaster.txt";
        string strTitleName = "Item Master";
        string strFileType = "text";
        Export textclass = new Export();


        // Clearing the response first drops anything already buffered, so the download holds only
        // the export text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strDocName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strFileType;

        string name = "";
        name = textclass.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strTitleName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(name);

        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Header and footer rows have a null DataItem, so only data rows get the tooltip. The second
    /// cell shows Name, Alias, Volume and BottlePerCase on mouse over. Each value is
    /// JavaScript-string encoded so quotes inside it cannot end the script literal; a database NULL
    /// converts to an empty string.
    /// </summary>
    private void dgItem_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.DataItem != null)
        {
            e.Item.Cells[1].Attributes.Add("onmouseover", "ShowTooltip('" + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Name").ToString()) + "','" + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Alias").ToString()) + "','" + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "Volume").ToString()) + "', '" + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Item.DataItem, "BottlePerCase").ToString()) + "');");
            e.Item.Cells[1].Attributes.Add("onmouseout", "HideTooltip();");
        }
    }

    /// <summary>
    /// Re-runs the current filters against PItemMaster only, with no competitor union whatever the
    /// checkbox says, then picks a page close to the one the navigators last saved. That page is
    /// adjusted when the new row count makes it fall past the end.
    /// </summary>
    void btnSelectedRecord_Click(Object sender, System.EventArgs e)
    {
        string strSelDivision = "";
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before whereclause for select query";
        string strsql = "";


        try
        {
            if (ddlBrand.SelectedIndex != 0)
            {
                strsql = " and brandid ='" + ddlBrand.SelectedValue.Replace("'", "''") + "' ";


                Session["ErrorPosition"] = "After whereclause for Select Brand";


            }
            if (ddlFlavour.SelectedIndex != 0)
            {
                strsql = strsql + " and FLAVOURID ='" + ddlFlavour.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Flavour";

            }
            if (ddlItemType.SelectedIndex != 0)
            {
                strsql = strsql + " and ITEMTYPEID ='" + ddlItemType.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Type";

            }
            if (ddlItemSize.SelectedIndex != 0)
            {
                strsql = strsql + " and ITEMSIZEID ='" + ddlItemSize.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Size";
            }
            if (ddlItemClass.SelectedIndex != 0)
            {
                strsql = strsql + " and ITEMCLASSID ='" + ddlItemClass.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Class";

            }
            if (ddlItemGrp.SelectedIndex != 0)
            {
                strsql = strsql + " and ITEMGROUPID ='" + ddlItemGrp.SelectedValue.Replace("'", "''") + "' ";

                Session["ErrorPosition"] = "After whereclause for Select Group";
            }
            if (txtName.Text != "")
            {
                strsql = strsql + " and Item Like '%" + txtName.Text.Replace("'", "''") + "%' ";

                Session["ErrorPosition"] = "After whereclause";
            }
            if (txtAlias.Text != "")
            {
                strsql = strsql + " and ItemAlias Like '%" + txtAlias.Text.Replace("'", "''") + "%' ";

                Session["ErrorPosition"] = "After whereclause";
            }

            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strSelDivision = " and " + (Session["ItemClassificationCriteria"].ToString()).Replace('\"', '\'') + " ";
            }

            // ORDER BY is added to the filter text before the base select is put in front, so it
            // ends up last in the final statement.
            strsql = strsql + " ORDER BY ItemAlias";

            strsql = "SELECT ItemId as Id, CASE WHEN isActive = 1 then Item when isActive = 0 then ITEM + ' (CLOSED)' end as NAME, Volume,BPC as BottlePerCase, ItemAlias as Alias FROM PItemMaster where DivisionId in (select distinct DivisionId from fnGetCustomersOfUser('" + ((String)Session["LoginId"] ?? "").Replace("'", "''") + "')) " + strSelDivision + " " + strsql;

            DataSet Mydg;
            Mydg = ItemDtls.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strsql);
            dgItem.DataSource = Mydg;
            Session["SessiondsSELECT"] = Mydg.Tables[0].Rows.Count;

            int GetSameRcordCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            // The saved page index and page count exist only after a navigator has been used;
            // otherwise both convert to 0.
            int PageCnt = Convert.ToInt32(Session["ItemMasterPgIndex"]);
            int RowsCount = Convert.ToInt32(Session["RowCount"]);
            int PageCntReal = Convert.ToInt32(Session["ItemMasterPgCount"]);
            int PageCntnew = PageCntReal - 1;
            // A zero page size (paging off) forces a remainder of 0, which also avoids dividing by
            // zero.
            int ModResut; if (RowsCount == 0)
                ModResut = 0;
            else
                ModResut = GetSameRcordCount % RowsCount;
            int ValPg = Convert.ToInt32(Session["Pages"]);
            // Example with a page size of 10: a previous result of 21 rows gave 3 pages, and the
            // user was on index 2, which holds 1 row, so Pages is 3. The new count is 20: it is
            // not below 10, index 2 is not below 2, 20 % 10 is 0, and 20 is not 3, so the grid
            // moves to index 1, the new last page. Fewer rows than one page always go to page 0.
            if (GetSameRcordCount < RowsCount)
            {
                this.dgItem.CurrentPageIndex = 0;
                this.dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";
            }
            else if (PageCnt < PageCntnew)
            {
                this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                this.dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";
            }
            else if (ModResut == 0)
            {
                // If the saved index is 0, PgCntRem is -1, so the grid stays on page 0 rather than
                // moving to a negative index.
                int PgCntRem = PageCnt - 1;
                if (PgCntRem < 0)
                {
                    this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                    this.dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                }
                else if (GetSameRcordCount == ValPg)
                {
                    this.dgItem.CurrentPageIndex = PageCnt;
                    this.dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                    // The chosen index is written back so a later call starts from it.
                    Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
                }
                else
                {
                    this.dgItem.CurrentPageIndex = PageCnt - 1;
                    this.dgItem.DataBind();
                    Session["ErrorPosition"] = "After  dgItem.DataBind()";
                    Session["ItemMasterPgIndex"] = dgItem.CurrentPageIndex;
                }
            }
            else
            {
                this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["ItemMasterPgIndex"]);
                this.dgItem.DataBind();
                Session["ErrorPosition"] = "After  dgItem.DataBind()";
            }
            if (dgItem.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);

            }
            // Replaces the stored result, so later paging and exports use this refreshed query.
            Session["ds"] = dgItem.DataSource;
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In btnSelectedRecord_Click() Function", ex.ToString());
        }

    }
    /// <summary>
    /// Rebuilds the dropdowns for the new own-item setting, then resets the text boxes, selections
    /// and grid, so no filter chosen under the old setting carries over.
    /// </summary>
    protected void chkOwnItem_CheckedChanged(object sender, EventArgs e)
    {
        fillCombo();
        btnReset_Click(sender, e);
    }
}
