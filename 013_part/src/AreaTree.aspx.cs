/*
 * Searches area records and shows them in a paged grid, with export to a spreadsheet file or a
 * text download. On first load it fills the parent and level dropdowns with queries limited to the
 * logged-in user's areas, and it sets grid paging from the session row count. On every load it
 * reads a per-user role XML file into a list box, and entries in that list enable the tree, level
 * and export buttons. A search stores its result in Session["ds"], which the three navigator
 * handlers and both exports then reuse, so a search has to run before paging or exporting works.
 * The page index, page count and a criteria string are also carried between requests in session.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

public class frmAreaTree : System.Web.UI.Page
{
    /// <summary>
    /// Holds the latest dropdown query result; the parent list and then the level list use it in
    /// turn.
    /// </summary>
    private DataSet ds;
    /// <summary>
    /// Both ids are copied from session on every load, before any event handler runs, so handlers
    /// see the current user's values.
    /// </summary>
    private string strLoginId;
    private string strAreaId;
    private string strArea;
    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected Button btnSearch;
    protected Button btnTree;
    protected Label lblParent;
    protected DropDownList ddlParent;
    protected Label lblLevel;
    protected DropDownList ddlLevel;
    protected Button btnReset;
    protected Button btnAreaLevel;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdAreaTree;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    private AreaTree areaTree = new AreaTree();
    private GenClass cmGen = new GenClass();
    /// <summary>
    /// Search description for the export heading; it starts empty on every request and is filled
    /// only by btnSearch_Click.
    /// </summary>
    private string Criteria = "";

    public frmAreaTree()
    {
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null, and concatenation then treats it as an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void Page_Load(object sender, EventArgs e)
    {
        // A missing session entry gives null here, and SqlText passes that on unchanged.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        string query;
        int rowCount;
        if (!this.Page.IsPostBack)
        {
            strArea = cmGen.getLabelName("AREA");
            // Drops the label's last two characters before adding the suffix, so a label shorter
            // than two characters throws.
            btnTree.Text = strArea.Substring(0, strArea.Length - 2) + " Tree";
            btnAreaLevel.Text = strArea.Substring(0, strArea.Length - 2) + " Levels";
            // Navigators and export buttons stay hidden until a search returns rows.
            navigatorSetting(false);
            // These session entries record the current step and are overwritten as each step
            // completes.
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaTree.aspx.cs:In Page_Load()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for ddlParent combo()";
            // Takes every area that appears as a child or a parent in the tree, skips one level
            // id, and keeps those whose ancestor list contains any area mapped to the user,
            // matched as a substring.
            query = "select distinct AreaId as id,Area as Name from AreaParentList,(select areaid as id,levelid from areatree union select parentid as id,levelid from areatree) as AREATREE,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as usermultiarea where AreaParentList.AreaId = AREATREE.id and AREATREE.levelid <> '0000000007' and AreaParentId like ('%' + usermultiarea.UserAreaId + '%') order by Area";
            ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlParent.DataSource = ds;
            ddlParent.DataTextField = "Name";
            ddlParent.DataValueField = "id";
            ddlParent.DataBind();
            // The prompt is inserted as a plain string, so its value equals its text; handlers
            // treat index 0 as no filter.
            ddlParent.Items.Insert(0, "Select Parent");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

            // Limits levels to those found among areas whose ancestor list contains the user's own
            // area id, rather than the mapping table used for parents.
            query = "select AreaLevelSequence.LevelId, AreaLevelSequence.LevelName as Name from AreaLevelSequence,(select distinct AreaTree.LevelId from AreaTree,AreaParentList where AreaTree.areaid =AreaParentList.areaid and AreaParentid like '%" + SqlText(strAreaId) + "%') as areatree where AreaLevelSequence.LevelId=AreaTree.LevelId";
            ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlLevel.DataSource = ds;
            ddlLevel.DataTextField = "Name";
            ddlLevel.DataValueField = "LevelId";
            ddlLevel.DataBind();
            ddlLevel.Items.Insert(0, "Select Level");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

            // RowCount sets the page size, e.g. 20 gives pages of 20 rows; zero or a missing entry
            // turns paging off, so all rows show on one page.
            rowCount = Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 0)
            {
                grdAreaTree.AllowPaging = true;
                grdAreaTree.PageSize = rowCount;
            }
            else
            {
                grdAreaTree.AllowPaging = false;
            }
        }

        // Runs on postbacks as well, so button enabling is worked out again on every request; the
        // file is the login id followed by RoleAccess.XML under treeimgs.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // With no resolver, external resources that the document refers to are not fetched.
        reader.XmlResolver = null;
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument document = new XmlDocument();
        document.Load(reader);
        reader.Close();
        XmlNode root = document.DocumentElement;
        // Flattens every text value under the root into lbNodes.
        AddWithChildren(root, 1);

        // Only exact matching texts act, and this loop only ever enables buttons, never disables
        // them.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Area - AreaTree":
                    btnTree.Enabled = true;
                    break;
                case "Area - AreaLevel":
                    btnAreaLevel.Enabled = true;
                    break;
                case "Area - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "Area - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }

        // Marks the response as already expired and not cacheable, so the browser fetches the page
        // again instead of showing stale results.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Depth-first walk that adds each node's non-null Value, such as text or CDATA content, to
    /// lbNodes; element nodes have no Value and are the only nodes whose children are visited.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode child;
        string value = xnod.Value;
        if (value != null)
        {
            lbNodes.Items.Add(value);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Handlers are wired before the base init runs, so they are attached before the load and
    /// postback events fire.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btnSearch.Click += new EventHandler(btnSearch_Click);
        btnReset.Click += new EventHandler(btnReset_Click);
        btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
        this.Export.Click += new EventHandler(Export_Click);
        Text.Click += new EventHandler(Text_Click);
        dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
        this.Load += new EventHandler(Page_Load);
        btnAreaLevel.Click += new EventHandler(btnAreaLevel_Click);
        btnTree.Click += new EventHandler(btnTree_Click);
    }

    /// <summary>
    /// Runs the search with the current filters, goes back to page 0, and saves the data source,
    /// page index and page count for paging, export and btnSelectedRecord_Click.
    /// </summary>
    private void btnSearch_Click(object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSearch_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        btnSelectedRecord.Visible = true;
        Criteria = "Area = " + (string)Session["UserAreaName"] + ",";
        grdAreaTree.CurrentPageIndex = 0;
        // Empty text boxes and the prompt value 'Select Parent' or 'Select Level' are passed to
        // Search as they are.
        grdAreaTree.DataSource = areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
        grdAreaTree.DataBind();
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        // Navigators and export buttons appear only when the current page has rows.
        if (grdAreaTree.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Adds the criteria text saved by the previous search before this search's parent and
        // level parts are appended.
        Criteria += (string)Session["CriteriaAreaTree"];
        Session["ds"] = grdAreaTree.DataSource;
        if (ddlParent.SelectedIndex > 0)
        {
            Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
        }
        if (ddlLevel.SelectedIndex > 0)
        {
            Criteria = Criteria + "Level = " + ddlLevel.SelectedItem.Text + ",";
        }
        if (Criteria != "")
        {
            // Trims the trailing comma, e.g. "Area = X,Parent = Y," is stored as "Area = X,Parent
            // = Y".
            Session["CriteriaAreaTree"] = Criteria.Substring(0, Criteria.Length - 1);
        }
    }

    /// <summary>
    /// Pages through the stored result without querying again; the command argument has to be a
    /// boxed int, and it becomes the page index.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int pageCount = Convert.ToInt32(Session["AreaTreePgCount"]);
        int itemCount = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the page just shown, e.g. 3 pages with 10 rows
        // gives 30; btnSelectedRecord_Click compares it with a fresh record count.
        Session["Pages"] = pageCount * itemCount;
    }

    /// <summary>
    /// Clears the filters and the grid; SelectedIndex -1 removes the selection, so the prompt at
    /// index 0 shows. Session ds and criteria keep the last search.
    /// </summary>
    private void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        ddlParent.SelectedIndex = -1;
        ddlLevel.SelectedIndex = -1;
        grdAreaTree.DataSource = null;
        grdAreaTree.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        this.Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Same paging as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgCenterNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();
        HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int pageCount = Convert.ToInt32(Session["AreaTreePgCount"]);
        int itemCount = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = pageCount * itemCount;
    }

    /// <summary>
    /// Same paging as dgLeftNav_Command; on a short last page the product is smaller, e.g. 3 pages
    /// with 5 rows shown gives 15.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();
        HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int pageCount = Convert.ToInt32(Session["AreaTreePgCount"]);
        int itemCount = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = pageCount * itemCount;
    }

    /// <summary>
    /// Writes the stored result to a server file named from the user and the current time, converts
    /// it when IsExcel is set, then opens it in a new window through a startup script.
    /// </summary>
    private void Export_Click(object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
        Export exporter = new Export();
        string content = "";
        string fileName = string.Empty;
        string filePath = string.Empty;
        // MMM gives the month abbreviation and hh a 12-hour clock.
        fileName = (string)Session["UserName"] + "_AreaMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        filePath = Server.MapPath(fileName);
        // A file with the same name is deleted first, because AppendText would otherwise add to
        // its content.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        content = exporter.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["CriteriaAreaTree"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter writer = File.AppendText(filePath);
        writer.WriteLine(content);
        writer.Close();
        // Session IsExcel has to hold text that parses as a boolean; if the entry is missing,
        // ToString throws.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            cmGen.SaveAsExcel(filePath);
        }
        string script = "<script language=JavaScript>window.open('" + fileName + "','AreaMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered at most once per request under a fixed key.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }

    /// <summary>
    /// Sends the stored result straight to the browser as a text attachment, with no server file;
    /// the heading is fixed and no criteria are passed.
    /// </summary>
    private void Text_Click(object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Text_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
        string fileName = "AreaMaster.txt";
        string pageHeading = "Area Master";
        string fileType = "text";
        Export exporter = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + fileType;
        string content = "";
        content = exporter.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], pageHeading, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(content);
        // Ends the response right after the content, so nothing else of the page is rendered.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Runs the search again and picks the page to show from the index, count and Pages saved by
    /// earlier searching and paging, then refills the parent list from a different query.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        DataSet result = areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
        grdAreaTree.DataSource = result;
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSelectedRecord_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening SessiondsSELECT";
        Session["SessiondsSELECT"] = result.Tables[0].Rows.Count;
        int recordCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int pageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
        int pageSize = Convert.ToInt32(Session["RowCount"]);
        int pageCount = Convert.ToInt32(Session["AreaTreePgCount"]);
        int lastPageIndex = pageCount - 1;
        int remainder;
        // A page size of zero means paging is off; the remainder is set to 0 so there is no
        // division by zero.
        if (pageSize == 0)
        {
            remainder = 0;
        }
        else
        {
            remainder = recordCount % pageSize;
        }
        int pages = Convert.ToInt32(Session["Pages"]);
        int previousPageIndex;
        // Fewer records than one page: show page 0.
        if (recordCount < pageSize)
        {
            grdAreaTree.CurrentPageIndex = 0;
            grdAreaTree.DataBind();
        }
        else if (pageIndex < lastPageIndex)
        {
            grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
            grdAreaTree.DataBind();
        }
        else if (remainder == 0)
        {
            previousPageIndex = pageIndex - 1;
            if (previousPageIndex < 0)
            {
                grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
                grdAreaTree.DataBind();
            }
            else if (recordCount == pages)
            {
                grdAreaTree.CurrentPageIndex = pageIndex;
                grdAreaTree.DataBind();
                Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            }
            else
            {
                grdAreaTree.CurrentPageIndex = pageIndex - 1;
                grdAreaTree.DataBind();
                Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            }
        }
        else
        {
            grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
            grdAreaTree.DataBind();
        }
        if (grdAreaTree.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        Session["ds"] = grdAreaTree.DataSource;
        HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for Area";
        string query = "";
        // This list is built from tree parents joined to master names, and its value field is
        // ParentId rather than id.
        query = "SELECT DISTINCT AREATREE.ParentId, SUBGROUPMASTER.Name FROM SUBGROUPMASTER INNER JOIN AREATREE ON SUBGROUPMASTER.Id = AREATREE.ParentId WHERE(SUBGROUPMASTER.GroupId = 'AREA' and SUBGROUPMASTER.id in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')))";
        ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlParent.DataSource = ds;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");
    }

    protected void btnAreaLevel_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaLevelListing.aspx");
    }

    protected void btnTree_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeView.aspx");
    }

    protected void btnSearch_Click1(object sender, EventArgs e)
    {
    }
}
