/*
 * Search page for ITEMCLASS records: name and alias filter the records into a paged DataGrid, and
 * a row command opens an edit popup. The last search result is kept in Session["ds"] and reused by
 * the three pagers and both exports, so a search must run before paging or exporting. Page index,
 * page count and a derived total are also stored for btnSelectedRecord_Click, which re-runs the
 * search and picks a page near the last one viewed. On every load a per-login role XML file is
 * flattened into a list box whose entries enable the export buttons.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BrameTro;
using Smile.net;
using System.IO;
using System.Xml;
using System.Data.Odbc;

public partial class frmItemClass : System.Web.UI.Page
{
    Brands itemClass = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();

    string connectionString;
    string Name;
    string Alias;
    string Group;
    /// <summary>
    /// Scratch values used only by the pager handlers to compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid grdItemClass;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected ListBox lbNodes;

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
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdItemClass.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdItemClass_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through script. A disabled
        // button would not submit on its own, so the explicit postback reference keeps the click
        // while blocking a second submit.
        this.btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnSelectedRecord, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        this.Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Text, "").ToString());
        this.btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnReset, "").ToString());

        strLoginId = (string)Session["LoginId"];

        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before creating the connectionstring";

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In Page_Load Function", ex.ToString());
        }

        if (!this.Page.IsPostBack)
        {
            // Show the Navigater
            navigatorSetting(false);
            int value;
            // Session RowCount sets the page size; for example 10 shows ten rows per page. A value
            // of 0, a negative value or a missing entry (Convert gives 0 for null) turns paging
            // off.
            value = Convert.ToInt32(Session["RowCount"]);

            if (value > 0)  //value!= -1 and value!=0
            {
                grdItemClass.AllowPaging = true;
                grdItemClass.PageSize = value;
            }
            else
                grdItemClass.AllowPaging = false;
        }

        // Menu Control
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        // With both resolvers null, external DTDs and entities in the role file are not fetched.
        doc.XmlResolver = null;
        doc.Load(reader);
        reader.Close();
        XmlNode root = doc.DocumentElement;
        // loop through the tree nodes recursively
        AddWithChildren(root, 1);

        // loop through the menu item

        System.Web.UI.WebControls.ListItem item;
        // Collected entries are matched exactly against two permission names, and each match
        // enables one export button. Only Enabled is set here; navigatorSetting controls whether
        // the buttons are visible.
        foreach (System.Web.UI.WebControls.ListItem lbItem in lbNodes.Items)
        {
            item = lbItem;
            switch (item.ToString())
            {
                case "ItemClass - ExportToExcel":
                    this.Export.Enabled = true;
                    break;

                case "ItemClass - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the XML depth first and adds the Value of every node that has one, which covers text,
    /// CDATA and comment nodes but not elements, to lbNodes. It descends only into element nodes,
    /// and attributes are not visited because they are not child nodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode xnAttribute;

        // Add Node to the compare box
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        // NOTE: Element type is the main Node type like Root, item and attribute

        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Check child nodes and add to the collection
            if (xnod.HasChildNodes)
            {
                for (
                xnAttribute = xnod.FirstChild;
                xnAttribute != null;
                    xnAttribute = xnAttribute.NextSibling)
                {
                    // Recursive function
                    AddWithChildren(xnAttribute, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Appends the row's command argument as the ID query value of AddNew.aspx and opens it in a
    /// fixed-size popup named AddNew, through a script written ahead of the page output.
    /// </summary>
    private void grdItemClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        //Passing the selected record's primary keys (CommandArgument) to AddNew.aspx
        string value = "AddNew.aspx?Group=ITEMCLASS&ID=" + e.CommandArgument;
        string winopen = ("<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + value + "';mywin.focus();</script>");
        Response.Write(winopen);

    }

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        // Reset the page index
        grdItemClass.CurrentPageIndex = 0;
        // Resetting the stored page index stops btnSelectedRecord_Click from restoring a page of
        // an earlier search; the old criteria entry is removed before GetFilterString is given the
        // same key.
        Session["ItemClassPgIndex"] = 0;
        Session.Remove("ItemClassCriteria");

        // Get the value from the textboxes
        Name = txtName.Text;
        Alias = txtAlias.Text;

        // The group is fixed, so the page only searches ITEMCLASS records.
        Group = "ITEMCLASS";

        // Bind to the Datagrid
        grdItemClass.DataSource = itemClass.Search(connectionString, Name, Alias, Group);

        // When the datasource data is null
        try
        {
            grdItemClass.DataBind();
            // ItemClassCriteria is the session key that Export_Click passes as the criteria
            // argument of the Excel export.
            objGen.GetFilterString(Name,Alias, "ItemClassCriteria");

            Session["ErrorPosition"] = "After binding of grdItemClass";

            btnSelectedRecord.Visible = true;

            // To show or hide the buttons
            if (grdItemClass.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // To keep the value of Search content
            Session["ds"] = itemClass.Search(connectionString, Name, Alias, Group);
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In btnSearch_Click Function", excep.ToString());
        }
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnReset_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        //Reset the textboxes
        txtName.Text = "";
        txtAlias.Text = "";

        // A null DataSource binds zero rows and empties the grid; Session["ds"] keeps the last
        // search.
        grdItemClass.DataSource = null;

        // Bind to the datagrid 
        // When the datasource is null,there is no binding but grids rows will be 0
        try
        {
            grdItemClass.DataBind();
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In btnReset_Click Function", excep.ToString());
        }

        // Hide the buttons
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;

    }

    /// <summary>
    /// Shows or hides the three pagers and both export buttons together; whether the export buttons
    /// are enabled depends on the role list in Page_Load.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        ///To show or hide the buttons
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
        this.Export.Visible = bVal;
        this.Text.Visible = bVal;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In dgLeftNav_Command()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        // The pager must pass the target page index as a boxed int, or this cast throws. The grid
        // is rebound from the session copy of the last search.
        grdItemClass.CurrentPageIndex = (int)(e.CommandArgument);
        grdItemClass.DataSource = (DataSet)Session["ds"];

        try
        {
            grdItemClass.DataBind();
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In dgLeftNav_Command Function", excep.ToString());
        }

        // Keep the page index,total page count in session
        Session["ItemClassPgIndex"] = grdItemClass.CurrentPageIndex;
        Session["ItemClassPgCount"] = grdItemClass.PageCount;

        // Keep the old number of records in datagrid
        Session["OldDataSet"] = grdItemClass.Items.Count;

        // Pages is the page count times the rows on the page just bound: 3 pages showing 10 rows
        // give 30, but a last page holding 4 rows gives 12. btnSelectedRecord_Click compares it
        // with the new row count.
        PageCount = Convert.ToInt32(Session["ItemClassPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        //Calculate no of records
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In dgCenterNav_Command()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        // Same steps as dgLeftNav_Command: rebind at the requested index, then store the index,
        // the page count and Pages.
        grdItemClass.CurrentPageIndex = (int)(e.CommandArgument);
        grdItemClass.DataSource = (DataSet)Session["ds"];

        try
        {
            grdItemClass.DataBind();
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In dgCenterNav_Command Function", excep.ToString());
        }

        Session["ItemClassPgIndex"] = grdItemClass.CurrentPageIndex;
        Session["ItemClassPgCount"] = grdItemClass.PageCount;

        Session["OldDataSet"] = grdItemClass.Items.Count;

        PageCount = Convert.ToInt32(Session["ItemClassPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In dgRightNav_Command()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        // Same steps as the other two pager handlers.
        grdItemClass.CurrentPageIndex = (int)(e.CommandArgument);
        grdItemClass.DataSource = (DataSet)Session["ds"];

        try
        {
            grdItemClass.DataBind();
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In dgRightNav_Command Function", excep.ToString());
        }

        Session["ItemClassPgIndex"] = grdItemClass.CurrentPageIndex;
        Session["ItemClassPgCount"] = grdItemClass.PageCount;

        Session["OldDataSet"] = grdItemClass.Items.Count;

        PageCount = Convert.ToInt32(Session["ItemClassPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        Export export = new Export();

        string strHTML = "";
        string FileName = String.Empty;
        string PhysicalPath = String.Empty;
        string strScript;

        //Making it a excel suffixed file name
        FileName = (string)Session["UserName"] + "_ItemClassMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        PhysicalPath = Server.MapPath(FileName);

        if (File.Exists(PhysicalPath))
            File.Delete(PhysicalPath);

        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);

        // The markup is built from the session copy of the last search and the stored criteria;
        // the page heading is looked up by this page's file name.
        strHTML = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["ItemClassCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter FileStream = File.AppendText(PhysicalPath);
        FileStream.WriteLine(strHTML);
        FileStream.Close();

        // IsExcel must be in session with the text True or False; a missing entry throws on
        // ToString.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (isExcel == true)
        {
            objGen.SaveAsExcel(PhysicalPath);
        }

        strScript = "<script language=JavaScript>window.open('" + FileName + "','ItemClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The startup script opens the exported file in a new window when the page reloads; the
        // key check stops it from being registered twice in one request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string nfilename = "ItemClass.txt";
        string MODULE = "Item Class";
        string mimeType = "text";

        Export export = new Export();

        // Clearing first drops any buffered page output, so the download holds only the text
        // export.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + nfilename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + mimeType;

        string strWrite = "";

        strWrite = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], MODULE, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strWrite);

        // Ending the response here keeps the page's own markup out of the downloaded file.
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");

    }

    /// <summary>
    /// Re-runs the current search and picks a page so the user stays near the page last viewed when
    /// the result count has changed. flagDS is the new row count and rcount is the page size.
    /// pageInSession and totalpage are the stored index and page count, cntResult is the row count
    /// modulo the page size (0 when rcount is 0), and checkpagesize is the Pages total from the
    /// pager handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        Name = txtName.Text;
        Alias = txtAlias.Text;

        Group = "ITEMCLASS";

        try
        {
            DataSet MyDS;
            MyDS = itemClass.Search(connectionString, Name, Alias, Group);

            // Search must return a table named subgroupmaster. Any other name gives null here, and
            // the Rows access below then throws NullReferenceException, which the OdbcException
            // handler doesn't catch.
            grdItemClass.DataSource = MyDS.Tables["subgroupmaster"];

            Session["SessiondsSELECT"] = MyDS.Tables["subgroupmaster"].Rows.Count;

            int flagDS;
            flagDS = Convert.ToInt32(Session["SessiondsSELECT"]);
            int pageInSession;
            pageInSession = Convert.ToInt32(Session["ItemClassPgIndex"]);

            int rcount;
            rcount = Convert.ToInt32(Session["RowCount"]);

            int totalpage;
            totalpage = Convert.ToInt32(Session["ItemClassPgCount"]);
            int pageLastIndex;
            pageLastIndex = totalpage - 1;

            int cntResult;

            if (rcount != 0)
                cntResult = flagDS % rcount;
            else
                cntResult = 0;

            int checkpagesize;
            checkpagesize = Convert.ToInt32(Session["Pages"]);

            if (flagDS < rcount)
            {
                // Fewer rows than one page means only page 0 exists.
                grdItemClass.CurrentPageIndex = 0;
                grdItemClass.DataBind();
            }
            else if (pageInSession < pageLastIndex)
            {
                // The stored page was not the last one, so it still exists and is kept.
                grdItemClass.CurrentPageIndex = Convert.ToInt32(Session["ItemClassPgIndex"]);
                grdItemClass.DataBind();
            }

            else if (cntResult == 0)
            {
                int pgIndex;
                // Here the rows fill whole pages. Example: page size 10, previously 3 pages, and
                // the last page (index 2) showed 1 row, so Pages = 3. A new count of 20 gives
                // remainder 0, pgIndex 1 and 20 ≠ 3, so the grid moves back to index 1, which is
                // now the last page.
                pgIndex = pageInSession - 1;
                if (pgIndex < 0)
                {
                    grdItemClass.CurrentPageIndex = Convert.ToInt32(Session["ItemClassPgIndex"]);
                    grdItemClass.DataBind();
                }
                else if (flagDS == checkpagesize)
                {
                    // The row count equals the stored Pages total, so the stored index is kept.
                    grdItemClass.CurrentPageIndex = pageInSession;
                    grdItemClass.DataBind();
                    Session["ItemClassPgIndex"] = grdItemClass.CurrentPageIndex;
                }
                else
                {
                    grdItemClass.CurrentPageIndex = pageInSession - 1;
                    grdItemClass.DataBind();
                    Session["ItemClassPgIndex"] = grdItemClass.CurrentPageIndex;
                }
            }

            else
            {
                // In every other case the stored index is kept.
                grdItemClass.CurrentPageIndex = Convert.ToInt32(Session["ItemClassPgIndex"]);
                grdItemClass.DataBind();
            }

            // if the no of columns is greater than 0,show the navigation buttons
            if (grdItemClass.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // To keep the value of Search content
            Session["ds"] = itemClass.Search(connectionString, Name, Alias, Group);
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("ItemClass.aspx.cs:In btnSelectedRecord_Click Function", excep.ToString());
        }
    }
}
