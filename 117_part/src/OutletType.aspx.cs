/*
 * Runs a search page for outlet-type records. A search by name and alias fills grdOutletType and
 * stores the resulting DataSet in Session["ds"], which the three navigator controls and both
 * export buttons then reuse. On every load, the user's role XML file is flattened into the lbNodes
 * list, and specific entries in it enable the Excel and text export buttons. The navigator
 * handlers save paging figures in session (CustClassPgIndex, CustClassPgCount, Pages), and
 * btnSelectedRecord_Click reads them back to pick a page after the search is run again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using Smile.net;
using System.Xml;
using System.Configuration;
using Acknowledgement;
using System.IO;

public partial class OutletType : System.Web.UI.Page
{
    /// <summary>
    /// Read from app settings on every Page_Load, so any handler that runs later in the same
    /// request can use it.
    /// </summary>
    private string connectionString; 
    private Brands customerClass = new Brands();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();

    /// <summary>
    /// Name, Alias and Group hold the search criteria for one request only, because page fields are
    /// rebuilt on each postback. Anything that must survive between requests goes into session
    /// instead.
    /// </summary>
    private string Name;
    private string Alias;
    /// <summary>
    /// Oldds and PageCount are only intermediates for computing Session["Pages"] in the navigator
    /// handlers.
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string Group;
    private string strLoginId;

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // The handlers are wired before base.OnInit so they are attached before Load and before
        // any postback events fire.
        base.OnInit(e);
    }

    /// <summary>
    /// Only the navigator commands and the two export buttons are attached here. The search, reset,
    /// selected-record and grid item handlers are protected and are not wired in this method.
    /// </summary>
    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The login id selects which role file is read below. If the session has no value, the
        // cast gives null and the path becomes treeimgs\RoleAccess.XML.
        strLoginId = (string)Session["LoginId"];

        // Paging is configured only on the first request, because the DataGrid keeps AllowPaging
        // and PageSize in view state across postbacks.
        if (!Page.IsPostBack)
        {
            // The navigators and export buttons stay hidden until a search returns at least one
            // row.
            navigatorSetting(false);

            int RowCount;
            // A missing session value converts to 0, which turns paging off. A value of 10, for
            // example, shows the results in pages of 10 rows.
            RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                grdOutletType.AllowPaging = true;
                grdOutletType.PageSize = RowCount;
            }
            else
            {
                grdOutletType.AllowPaging = false;
            }

        }

        // Check access rights
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (strLoginId) + "RoleAccess.XML"));
        // Dropping whitespace-only nodes keeps indentation in the XML file from becoming blank
        // list items.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, the reader does not fetch external DTDs or entities that the role file
        // refers to.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        // The reader is closed once the document is loaded, so the file is not held open for the
        // rest of the request.
        reader.Close();

        XmlNode root = doc.DocumentElement;

        // The tree walk starts at level 1 from the root element and adds each node text it finds
        // to lbNodes.
        AddWithChildren(root, 1);

        // Each list entry is compared by exact text. A matching entry enables its button, and
        // nothing here disables a button, so without a match the button keeps whatever Enabled
        // state it already has.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "OutletType - ExportToExcel":
                    Export.Enabled = true;
                    break;

                case "OutletType - ExportToText":
                    Text.Enabled = true;
                    break;
            }          
        }
    }

    /// <summary>
    /// Walks the XML depth-first in document order. Element nodes have a null Value, so only
    /// text-like nodes add list items. For example, &lt;r&gt;&lt;a&gt;OutletType -
    /// ExportToExcel&lt;/a&gt;&lt;/r&gt; adds the single item "OutletType - ExportToExcel".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);

        string key;

        key = xnod.Value;
        if (key != null)
        {
            key = key.ToString();
            lbNodes.Items.Add(key);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnmap = xnod.Attributes;
            foreach (XmlNode xatr in xnmap)
            {
            }

            // Recursion continues only from element nodes, and the child list is walked through
            // NextSibling so items keep their document order.
            if (xnod.HasChildNodes)
            {
                for (XmlNode xsubnod = xnod.FirstChild; xsubnod != null; xsubnod = xsubnod.NextSibling)
                {
                    AddWithChildren(xsubnod, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Runs a new search with the fixed group OUTLETTYPE. It resets to the first page and caches
    /// the results for paging and export.
    /// </summary>
    protected void btnSearch_Click(object sender, System.EventArgs e)
    {
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "OUTLETTYPE";
        grdOutletType.DataSource = customerClass.Search(connectionString,Name,Alias,Group);
        // A new result set may have fewer pages than the current index, so the view starts again
        // at page 0. The session index is also set to 0 so a later selected-record refresh starts
        // from the first page.
        grdOutletType.CurrentPageIndex = 0;
        Session["CustClassPgIndex"] = 0;
        grdOutletType.DataBind();
        btnSelectedRecord.Visible = true;
        // Items.Count is the number of rows on the bound page, so 0 means the search found
        // nothing.
        if (grdOutletType.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Search is called again with the same criteria, and that result becomes the cache read by
        // the navigators, both exports and the selected-record handler.
        Session["ds"] = customerClass.Search(connectionString,Name,Alias,Group);
    }

    /// <summary>
    /// Moves the grid to the page index carried in CommandArgument and rebinds it from the cached
    /// DataSet. It then records the paging figures that btnSelectedRecord_Click reads later.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        try
        {
            // ErrorLocation and ErrorPosition leave a trail in session that shows how far the
            // handler got before a failure.
            this.Session["ErrorLocation"] = "OutletType, dgLeftNav_Command Function";
            this.Session["ErrorPosition"] = "Before DataBinding";
            // CommandArgument must be a boxed int. Any other type throws InvalidCastException
            // here, which the catch block logs.
            grdOutletType.CurrentPageIndex = (int)e.CommandArgument;
            grdOutletType.DataSource = Session["ds"];
            grdOutletType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletType.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletType.PageCount;
            Session["OldDataSet"] = grdOutletType.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages is the page count times the rows shown on the current page. For example, 3
            // pages with 10 rows on the current page gives 30, which the selected-record refresh
            // compares with the new record count.
            Session["Pages"] = (PageCount * Oldds);
            Session["ErrorPosition"] = "After Storing To Session";

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OutletType, dgLeftNav_Command Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the session and log labels differ.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        try
        {

            this.Session["ErrorLocation"] = "OutletType, dgCenterNav_Command Function";
            this.Session["ErrorPosition"] = "Before DataBinding";
            grdOutletType.CurrentPageIndex = (int)e.CommandArgument;
            grdOutletType.DataSource = Session["ds"];
            grdOutletType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletType.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletType.PageCount;
            Session["OldDataSet"] = grdOutletType.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
            Session["ErrorPosition"] = "After Storing To Session";

        }
        catch (Exception Ex)
        {
            
            exp.WriteToLog("OutletType, dgCenterNav_Command Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the session and log labels differ.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {

            this.Session["ErrorLocation"] = "OutletType, dgRightNav_Command Function";
            this.Session["ErrorPosition"] = "Before DataBinding";
            grdOutletType.CurrentPageIndex = (int)e.CommandArgument;
            grdOutletType.DataSource = Session["ds"];
            grdOutletType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletType.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletType.PageCount;
            Session["OldDataSet"] = grdOutletType.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
            Session["ErrorPosition"] = "After Storing To Session";

        }
        catch (Exception Ex)
        {
            
            exp.WriteToLog("OutletType, dgRightNav_Command Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Shows or hides the navigators together with both export buttons. Whether the export buttons
    /// are enabled is set separately in Page_Load from the role file.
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
    /// Clears the criteria and empties the grid by binding null. Session["ds"] and the paging keys
    /// in session are left as they were.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdOutletType.DataSource = null;
        grdOutletType.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string strFile = string.Empty;
        string strPath = string.Empty;
        string strResult = string.Empty;

        Session["ErrorLocation"] = "Error in OutletType.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            string strFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The file name is built as UserName_OutletTypeMaster_ followed by a timestamp and the
            // configured extension. In the timestamp, MMM is the abbreviated month name and hh is
            // the 12-hour clock.
            strFile = (string)Session["UserName"] + "_" + "OutletTypeMaster" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExt;

            strResult = string.Empty;

            string strPreparedBy = ConfigurationSettings.AppSettings["CompName"];

            // The heading comes from getPageHeading, called with this page's file name taken from
            // Request.Path. The rows come from the DataSet cached by the last search.
            strResult = exp.Export_Master_Excel(strPreparedBy, objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the name relative to this request's folder, so the relative name in
            // window.open below reaches the same file.
            strPath = Server.MapPath(strFile);

            exp.AddExcelObject(strPath, strResult, strFileExt);

            string msgstr;
            msgstr = "<script language=JavaScript>window.open('" + strFile + "','OutletTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The "clientScript" key is registered at most once per response, so only one popup
            // script is emitted.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(
                                  this.GetType(),
                                  "clientScript",
                                  msgstr);
            }

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OutletType.aspx.cs :Export_Click()", Ex.ToString());
        }

    }

    /// <summary>
    /// Streams the cached results as a text attachment named OutletType.txt, directly in the
    /// response instead of rendering the page.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFile = "OutletType.txt";
        string strPath = string.Empty;
        string strOutput = string.Empty;
        string strHeader = "Outlet Type";
        string strFileExt = "text";
        Export exp = new Export();

        Response.Clear();

        Response.AddHeader("content-disposition", "attachment;filename=" + (strFile));
        Response.Charset = "";
        // The content type is "application/vnd." followed by strFileExt, which gives
        // application/vnd.text.
        Response.ContentType = "application/vnd." + strFileExt;
        string strResult = "";

        string strPreparedBy = ConfigurationSettings.AppSettings["CompName"];

        strResult = exp.Export_To_Text(strPreparedBy, strHeader, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(strResult);
        // Response.End stops page processing, so nothing after it in the page lifecycle adds to
        // the downloaded file.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");

    }

    /// <summary>
    /// Runs the search again, for example after a record was added or edited, and rebinds the
    /// "subgroupmaster" table. It then chooses a page index close to the one the user was on.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "OutletType Class, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "OUTLETTYPE";
            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet ds = customerClass.Search(connectionString,Name,Alias,Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            grdOutletType.DataSource = ds.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";
            Session["SessiondsSELECT"] = (ds.Tables["subgroupmaster"].Rows.Count);
            int RowCount;
            int RecCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
            int RowsPerPage = Convert.ToInt32(Session["RowCount"]);
            int PgCount = Convert.ToInt32(Session["CustClassPgCount"]);
            // LastPage is the last page index recorded by a navigator handler. RowCount becomes
            // the number of records on a partial last page, and is 0 when the record count is an
            // exact multiple of the page size.
            int LastPage = PgCount - 1;
            if (RowsPerPage == 0)
                RowCount = 0;
            else
                RowCount = RecCount % RowsPerPage;
            int Pages = Convert.ToInt32(Session["Pages"]);
            // If all records fit on one page, the grid returns to page 0. If the user was before
            // the last page, that page is kept.
            if (RecCount < RowsPerPage)
            {
                grdOutletType.CurrentPageIndex = 0;
                grdOutletType.DataBind();
            }
            else if (PageIndex < LastPage)
            {
                grdOutletType.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletType.DataBind();
            }
            else if (RowCount == 0)
            {
                int NewIndex = (PageIndex - 1);
                if (NewIndex < 0)
                {
                    grdOutletType.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdOutletType.DataBind();
                }
                else
                {
                    if (RecCount == Pages)
                    {
                        grdOutletType.CurrentPageIndex = PageIndex;
                        grdOutletType.DataBind();
                        Session["CustClassPgIndex"] = grdOutletType.CurrentPageIndex;
                    }
                    else
                    {
                        grdOutletType.CurrentPageIndex = PageIndex - 1;
                        grdOutletType.DataBind();
                        Session["CustClassPgIndex"] = grdOutletType.CurrentPageIndex;
                    }
                }
            }
            else
            {
                grdOutletType.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletType.DataBind();
            }
            if (grdOutletType.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // The cache is refreshed with a new search so later paging and exports see the current
            // records.
            Session["ds"] = customerClass.Search(connectionString,Name,Alias,Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";

        }
        catch (Exception Ex)
        {
            
            exp.WriteToLog("OutletType Class, BtnSelectedRecord_Click", Ex.ToString());
        }
    }

    /// <summary>
    /// Opens AddNew.aspx in a popup for the OUTLETTYPE group, with the clicked row's
    /// CommandArgument as the ID. Because the window name is always AddNew, an already open popup
    /// is reused. Response.Write places the script ahead of the rendered page.
    /// </summary>
    protected void grdOutletType_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {

        string PassString;
        PassString = "AddNew.aspx?Group=OUTLETTYPE" + "&ID=" + e.CommandArgument;
        string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=250,left=270,top=220');mywin.location.href='" + PassString + "';mywin.focus();</script>";
        Response.Write(strScript);

    }

}
