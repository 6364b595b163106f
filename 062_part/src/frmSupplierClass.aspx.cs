/*
 * Searches supplier-class records through a Brands object, shows them in a paged DataGrid, and
 * exports the results. A search stores its DataSet in Session["ds"]. The three navigator controls
 * rebind the grid from that DataSet and save the page index, page count and a rows-times-pages
 * product in session. btnSelectedRecord_Click later uses those saved values to choose a page after
 * reloading. Page_Load flattens a per-login role XML file into lbNodes and enables the Excel and
 * text export buttons when matching entries appear. Both exports format Session["ds"]: one writes
 * a file on the server and opens it in a new window, the other streams a text attachment.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public class frmSupplierClass : System.Web.UI.Page
{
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
    protected DataGrid grdSupplierClass;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    Export exp = new Export();
    GenClass objGen = new GenClass();

    Brands SupplierClass = new Brands();

    string connectionString;
    string Name;
    string Alias;
    int Oldds, PageCount;
    string Group, strLoginId;
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself in the browser on click, and the explicit postback call
        // still raises its server Click event.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];

        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // Page size comes from Session["RowCount"]; zero or a missing value turns paging off.
            int intMyPageCount = System.Convert.ToInt32(Session["RowCount"]);
            if (intMyPageCount > 0)
            {
                grdSupplierClass.AllowPaging = true;
                grdSupplierClass.PageSize = intMyPageCount;
            }
            else
            {
                grdSupplierClass.AllowPaging = false;
            }
        }

        // Create the reader
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // The role file, named from the login id in treeimgs, is read on every request including
        // postbacks; a null XmlResolver stops the reader from fetching external resources such as
        // DTDs.
        reader.XmlResolver = null;

        // Don't count whiteSpace
        reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.Load(reader);
        reader.Close();

        // Root element is always available through DocumentElement
        System.Xml.XmlNode root = doc.DocumentElement;

        // Display the contents of the child nodes.
        AddWithChildren(root, 1);

        //Set the Access Rights for Export to Excel and Export to Text
        foreach (System.Web.UI.WebControls.ListItem objLstItem in lbNodes.Items)
        {
            // Entries are matched by exact text, so the XML must contain these exact strings.
            switch (objLstItem.ToString())
            {
                case "CustomerClass - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "CustomerClass - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the tree depth first. XmlNode.Value is null for elements and set for text-like nodes,
    /// so only that content reaches lbNodes. Attributes are not child nodes and are not visited.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string strTest = xnod.Value;
        if (strTest != null)
        {
            lbNodes.Items.Add(strTest);
        }

        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (System.Xml.XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                    AddWithChildren(child, intLevel + 1);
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdSupplierClass.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdSupplierClass_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        Session.Remove("SupplierClassCriteria");

        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "SUPPLIERCLASS";
        // The grid shows this Search result, and a second Search call at the end fills
        // Session["ds"], which the navigators and both exports read.
        grdSupplierClass.DataSource = SupplierClass.Search(connectionString, Name, Alias, Group);
        // The page index is reset to 0 before binding, so a new result never opens on a page left
        // over from an earlier search.
        grdSupplierClass.CurrentPageIndex = 0;
        Session["supClassPgIndex"] = 0;
        grdSupplierClass.DataBind();
        objGen.GetFilterString(Name, Alias, "SupplierClassCriteria");

        btnSelectedRecord.Visible = true;

        // Items counts only the rows bound on the current page, so navigators and export buttons
        // appear only when the first page has rows.
        if (grdSupplierClass.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        Session["ds"] = SupplierClass.Search(connectionString, Name, Alias, Group);
    }

    private void grdSupplierClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        string ctlval;
        // CommandArgument carries the row's id; the script opens or reuses a window named AddNew
        // and points it at the edit page.
        ctlval = "AddNew.aspx?Group=SUPPLIERCLASS&ID=" + e.CommandArgument;
        string strPopup = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + ctlval + "';mywin.focus();</script>";
        Response.Write(strPopup);
    }

    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// CommandArgument must be a boxed int page index. After binding, Pages is the page count times
    /// the rows on the shown page: 4 pages showing 10 rows gives 40, and the last page showing 1
    /// row gives 4. Exceptions are logged and swallowed, and the ErrorLocation and ErrorPosition
    /// entries mark how far the handler got.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierClass, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdSupplierClass.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierClass.DataSource = Session["ds"];
            grdSupplierClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierClass.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierClass.PageCount;
            Session["OldDataSet"] = grdSupplierClass.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception e1)
        {
            exp.WriteToLog("SupplierClass, dgLeftNav_Command Function", e1.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, under its own error label.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierClass, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdSupplierClass.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierClass.DataSource = Session["ds"];
            grdSupplierClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierClass.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierClass.PageCount;
            Session["OldDataSet"] = grdSupplierClass.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception e1)
        {
            exp.WriteToLog("SupplierClass, dgCenterNav_Command Function", e1.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, under its own error label.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierClass, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdSupplierClass.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierClass.DataSource = Session["ds"];
            grdSupplierClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierClass.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierClass.PageCount;
            Session["OldDataSet"] = grdSupplierClass.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception e1)
        {
            exp.WriteToLog("SupplierClass, dgRightNav_Command Function", e1.ToString());
        }
    }

    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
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
    /// Clears the inputs and the grid, while Session["ds"] and the saved paging values are kept.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdSupplierClass.DataSource = null;
        grdSupplierClass.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string strText = "";
        string strFileName = string.Empty;
        string filePath = string.Empty;
        string strscript = string.Empty;
        // The name joins the user name and a yyyyMMMddhhmmss timestamp, where hh is the 12-hour
        // clock; MapPath resolves it beside this page, so the relative URL in the script below
        // opens it.
        strFileName = (string)Session["UserName"] + "_SupplierClassMaster_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        filePath = Server.MapPath(strFileName);
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        strText = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["SupplierClassCriteria"], "", "", (DataSet)Session["ds"], true, true);
        // Because the path was just deleted, AppendText creates a new file.
        System.IO.StreamWriter sw = System.IO.File.AppendText(filePath);
        sw.WriteLine(strText);
        sw.Close();
        // Session["IsExcel"] must be present; its text is parsed as a Boolean, and true converts
        // the file through SaveAsExcel.
        bool bSaveAsExcel = (System.Convert.ToBoolean(Session["IsExcel"].ToString()));
        if (bSaveAsExcel)
        {
            objGen.SaveAsExcel(filePath);
        }
        strscript = "<script language=JavaScript>window.open('" + strFileName + "','SupplierClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key clientScript registers the popup at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
        }
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "SupplierClass.txt";
        string Heading = "Supplier Class";
        string fileType = "text";
        Export exp = new Export();
        // Clears buffered output and sends the export as an attachment named SupplierClass.txt;
        // Response.End stops the page after writing.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + fileType;
        string text = "";
        text = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Heading, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(text);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Re-runs the search and picks a page index from the row count and the paging values the
    /// navigators saved. Fewer rows than one page goes to page 0, and a saved index before the last
    /// page is kept. When rows fill whole pages and the saved page is past 0, the index is kept
    /// only if the count equals Pages; otherwise it steps back one. Example: page size 10, with the
    /// last of 4 pages showing 1 row, so Pages is 4. After one delete 30 rows remain, 30 % 10 is 0
    /// and 30 is not 4, so index 3 becomes 2.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierClass Class, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "SUPPLIERCLASS";
            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet ds = SupplierClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            // Only the subgroupmaster table is bound here, while Session["ds"] later receives the
            // whole DataSet.
            grdSupplierClass.DataSource = ds.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int intMyDataset = System.Convert.ToInt32(Session["SessiondsSELECT"]);
            int intMyPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
            int intMyPageCount = System.Convert.ToInt32(Session["RowCount"]);
            int intPageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            int intPage = intPageCount - 1;
            int intBalCount;
            if (intMyPageCount == 0)
            {
                intBalCount = 0;
            }
            else
            {
                // With paging off (RowCount 0), the remainder is set to 0 instead of dividing by
                // zero.
                intBalCount = intMyDataset % intMyPageCount;
            }
            int intChkPages = System.Convert.ToInt32(Session["Pages"]);

            if (intMyDataset < intMyPageCount)
            {
                grdSupplierClass.CurrentPageIndex = 0;
                grdSupplierClass.DataBind();
            }
            else if (intMyPageIndex < intPage)
            {
                grdSupplierClass.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierClass.DataBind();
            }
            else if (intBalCount == 0)
            {
                int intCheckPageIndex;
                intCheckPageIndex = intMyPageIndex - 1;
                if (intCheckPageIndex < 0)
                {
                    grdSupplierClass.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                    grdSupplierClass.DataBind();
                }
                else if (intMyDataset == intChkPages)
                {
                    grdSupplierClass.CurrentPageIndex = intMyPageIndex;
                    grdSupplierClass.DataBind();
                    Session["supClassPgIndex"] = grdSupplierClass.CurrentPageIndex;
                }
                else
                {
                    grdSupplierClass.CurrentPageIndex = intMyPageIndex - 1;
                    grdSupplierClass.DataBind();
                    Session["supClassPgIndex"] = grdSupplierClass.CurrentPageIndex;
                }
            }
            else
            {
                grdSupplierClass.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierClass.DataBind();
            }

            if (grdSupplierClass.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // Refreshes Session["ds"], so navigation and exports use the reloaded rows.
            Session["ds"] = SupplierClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception e7)
        {
            exp.WriteToLog("SupplierClass Class, BtnSelectedRecord_Click", e7.ToString());
        }
    }
}
