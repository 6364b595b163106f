/*
 * Searches customer-class records by name and alias, shows them in a paged grid, opens a chosen
 * row in a pop-up editor, and exports the result as a spreadsheet file or a text download. On
 * every request Page_Load reads a per-login XML file and flattens its node values into lbNodes;
 * each export button is enabled only when a matching entry is found. A search stores its DataSet
 * in Session["ds"], so the three navigators and both exports can rebind without querying again.
 * The current page index and page count are also kept in session, and btnSelectedRecord_Click
 * re-queries and uses them to pick a page that still exists.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

public class frmCustomerClass : Page
{
    /// <summary>
    /// Read from app settings on every request, so it is never carried between requests.
    /// </summary>
    private string connectionString;
    private string Name;
    private string Alias;
    /// <summary>
    /// Oldds and PageCount only hold values for the multiplication that the navigator handlers
    /// store in Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string Group;
    private string strLoginId;

    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdCustomerClass;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    private Brands customerClass = new Brands();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();

    public frmCustomerClass()
    {
    }

    private void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself in the browser and then posts back explicitly, because a
        // disabled button is not submitted by itself.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The login id becomes part of the role-access XML file name opened below.
        strLoginId = (string)Session["LoginId"];

        if (!this.Page.IsPostBack)
        {
            // Navigators and export buttons stay hidden until a search returns rows.
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing session value into 0, which switches paging off
            // instead of failing.
            int rowCount = Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 0)
            {
                grdCustomerClass.AllowPaging = true;
                grdCustomerClass.PageSize = rowCount;
            }
            else
            {
                grdCustomerClass.AllowPaging = false;
            }
        }

        // Runs on postbacks too, not just on the first load. A missing file makes Load throw, and
        // Page_Load has no catch for it.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // With no resolver, neither the reader nor the document fetches external DTDs or entities.
        reader.XmlResolver = null;
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.Load(reader);
        reader.Close();
        XmlNode root = document.DocumentElement;
        // Walks the whole tree from the root element, adding every non-null node value to lbNodes.
        AddWithChildren(root, 1);

        // ListItem.ToString returns the item text, so each case needs an exact, case-sensitive
        // match. Buttons without a match are left in their existing state.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "CustomerClass - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "CustomerClass - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Recurses depth-first through child nodes only, so attribute values are never added. Elements
    /// have a null Value, so only text-like nodes add items.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string value = xnod.Value;
        if (value != null)
        {
            lbNodes.Items.Add(value);
        }
        if (xnod.NodeType == XmlNodeType.Element && xnod.HasChildNodes)
        {
            for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
            {
                AddWithChildren(child, intLevel + 1);
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit, so Page_Load is subscribed before the Load
        // event fires.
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
        grdCustomerClass.ItemCommand += new DataGridCommandEventHandler(grdCustomerClass_ItemCommand);
        dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
        this.Load += new EventHandler(Page_Load);
    }

    private void btnSearch_Click(object sender, EventArgs e)
    {
        // Export_Click reads this key as the criteria text for the spreadsheet heading. It is
        // removed here before the new search rebuilds it.
        Session.Remove("CustomerClassCriteria");
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "CUSTOMERCLASS";
        grdCustomerClass.DataSource = customerClass.Search(connectionString, Name, Alias, Group);
        // A new result can have fewer pages than the old index, and DataGrid rejects an
        // out-of-range CurrentPageIndex. So each new search starts at page 0.
        grdCustomerClass.CurrentPageIndex = 0;
        grdCustomerClass.DataBind();
        // btnSelectedRecord_Click reads these two values later to choose which page to show.
        Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
        Session["CustClassPgCount"] = grdCustomerClass.PageCount;
        objGen.GetFilterString(Name, Alias, "CustomerClassCriteria");
        btnSelectedRecord.Visible = true;
        if (grdCustomerClass.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Searches a second time to keep the DataSet that the navigators and exports rebind from.
        Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
    }

    private void grdCustomerClass_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Any command raised from a grid row opens the editor for that row, with the row's
        // CommandArgument as the ID.
        string url = "AddNew.aspx?Group=CUSTOMERCLASS&ID=" + e.CommandArgument;
        string script = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
        // Response.Write puts the script ahead of the rendered page, so the pop-up opens as soon
        // as the response loads.
        Response.Write(script);
    }

    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            // The cast needs a boxed int. Any other argument throws, and the catch logs it while
            // the grid stays on its previous page.
            grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerClass.DataSource = Session["ds"];
            grdCustomerClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerClass.PageCount;
            // Records how many rows the shown page has.
            Session["OldDataSet"] = grdCustomerClass.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages = page count × rows on the shown page. For example, 3 pages with 10 rows shown
            // gives 30; on a last page holding 1 row it gives 3. btnSelectedRecord_Click compares
            // this with the record count.
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass, dgLeftNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the log labels differ, so changes must be made in all
    /// three navigator handlers.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgCenterNav_Command Function";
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
            exp.WriteToLog("CustomerClass, dgCenterNav_Command Function", ex.ToString());
        }
    }

    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgRightNav_Command Function";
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
            exp.WriteToLog("CustomerClass, dgRightNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Shows or hides the navigators and both export buttons together, so exports are offered only
    /// while the grid has rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        this.Export.Visible = bVal;
        Text.Visible = bVal;
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        // Binding null empties the grid. Session["ds"] keeps the last result, but the exports that
        // read it are hidden.
        grdCustomerClass.DataSource = null;
        grdCustomerClass.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, EventArgs e)
    {
        // The name combines the session user name and the current time to the second. Parsing
        // Now's own string drops the fraction of a second.
        string fileName = (string)Session["UserName"] + "_CustomerClassMaster_" + DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".xls";
        // MapPath of a bare name puts the file beside this page, where the browser can open it by
        // the same relative name.
        string filePath = Server.MapPath(fileName);
        if (File.Exists(filePath))
        {
            // Deleting first makes the AppendText below start a new file instead of adding to an
            // older one.
            File.Delete(filePath);
        }

        string content = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["CustomerClassCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter writer = File.AppendText(filePath);
        writer.WriteLine(content);
        writer.Close();

        // Session["IsExcel"] must be set; calling ToString on a missing value throws here.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            objGen.SaveAsExcel(filePath);
        }

        string script = "<script language=JavaScript>window.open('" + fileName + "','CustomerClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key is registered at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }

    private void Text_Click(object sender, EventArgs e)
    {
        string fileName = "CustomerClass.txt";
        string title = "Customer Class";
        string extension = "text";
        Export textExport = new Export();
        // Clearing first keeps page markup out of the download; Response.End then stops processing
        // so nothing is appended after the text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + extension;
        string content = textExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(content);
        Response.End();
    }

    /// <summary>
    /// Re-runs the search with the current text boxes, then picks a page index from the session
    /// values left by the search and the navigators, so the grid does not land on a page that no
    /// longer exists.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass Class, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "CUSTOMERCLASS";
            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet result = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            // If the result has no "subgroupmaster" table, the next line throws and the catch logs
            // the error.
            grdCustomerClass.DataSource = result.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";
            Session["SessiondsSELECT"] = result.Tables["subgroupmaster"].Rows.Count;

            int recordCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int pageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
            int pageSize = Convert.ToInt32(Session["RowCount"]);
            int pageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            int lastPageIndex = pageCount - 1;
            // Guards against a zero page size when Session["RowCount"] is missing.
            int remainder = pageSize == 0 ? 0 : recordCount % pageSize;
            int pages = Convert.ToInt32(Session["Pages"]);

            // Fewer records than one page: page 0 is the only page.
            if (recordCount < pageSize)
            {
                grdCustomerClass.CurrentPageIndex = 0;
                grdCustomerClass.DataBind();
            }
            else if (pageIndex < lastPageIndex)
            {
                grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdCustomerClass.DataBind();
            }
            else if (remainder == 0)
            {
                // Page 0 has no earlier page to move to.
                if (pageIndex - 1 < 0)
                {
                    grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdCustomerClass.DataBind();
                }
                else if (recordCount == pages)
                {
                    grdCustomerClass.CurrentPageIndex = pageIndex;
                    grdCustomerClass.DataBind();
                    Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                }
                else
                {
                    // Example: the last page held 1 of 21 rows (Pages 3 × 1 = 3) and now 20
                    // remain. 3 ≠ 20, so the grid moves from page 2 to page 1.
                    grdCustomerClass.CurrentPageIndex = pageIndex - 1;
                    grdCustomerClass.DataBind();
                    Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                }
            }
            else
            {
                // A non-zero remainder leaves rows on the last page, so the stored index is kept.
                grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdCustomerClass.DataBind();
            }

            if (grdCustomerClass.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // A third query refreshes the DataSet used by the navigators and exports.
            Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass Class, BtnSelectedRecord_Click", ex.ToString());
        }
    }
}
