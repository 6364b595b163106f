/*
 * Lists route-to-outlet assignments in a paged grid, filtered by route name, and exports the
 * listed rows to an Excel file or a text download. Page_Load sets up paging from
 * Session["RowCount"] on first load. On every request it also reads the user's role XML into
 * lbNodes to enable the export buttons. Search and btnSelectedRecord_Click run the same join
 * query, bind dgRouteMaster and keep the DataSet in Session["ds"], which both export handlers
 * read. The navigator handlers re-run Search for the chosen page and save paging figures in
 * session, which btnSelectedRecord_Click uses to pick the page it shows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
using System.Data;
using System.Xml;

public partial class RouteOutletMaster : System.Web.UI.Page
{

    GenClass genObj = new GenClass();
    string Query;
    string connectionString;

    Brands brands = new Brands();
    Export exp = new Export();
    int Oldds;
    int PageCount;
    DataSet ds;
    string strLoginId;

    protected void Page_Load(Object sender, EventArgs e)
    {
        // Each button disables itself on click and then runs the postback script, so a second
        // click cannot send another request while the first is running. The server still raises
        // Click because the postback reference names the button as the event target.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        strLoginId = (string)Session["LoginId"];

        int rowcount;
        if (!Page.IsPostBack)
        {           
            navigatorsetting(false);

            // Convert.ToInt32 turns a missing session value into 0, so without a row count paging
            // is off and the grid shows every row on one page.
            rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                dgRouteMaster.AllowPaging = true;
                dgRouteMaster.PageSize = rowcount;
            }
            else
            {
                dgRouteMaster.AllowPaging = false;
            }
        }

        // Admin check Starts Here //
        // Enable the Export and Text buttons assigned in the user's role access file.
        XmlTextReader objT1 = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Skipping whitespace nodes keeps indentation text out of lbNodes, so only real text
        // values are compared below. This load runs on every request, postbacks included, and
        // nothing here catches the error if the login's role file is absent.
        objT1.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument objDoc = new XmlDocument();
        objDoc.Load(objT1);
        objT1.Close();

        XmlNode rootNode = objDoc.DocumentElement;
        AddWithChildren(rootNode, 1);

        // Only these two exact texts change anything; other entries are ignored. Because the file
        // is read again on postback, lbNodes can hold repeats, which does no harm since a match
        // only sets Enabled to true.
        foreach (ListItem itm in lbNodes.Items)
        {
            switch (itm.ToString())
            {
                case "Route Outlet - ExportToExcel":
                    Export.Enabled = true; break;
                case "Route Outlet - ExportToText":
                    Text.Enabled = true; break;
            }
        }
        // Admin Check Ends Here //
    }

    /// <summary>
    /// Walks the XML tree depth-first in document order and adds each node's Value. Element nodes
    /// have a null Value, so they add nothing themselves and only pass the walk on to their
    /// children.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Add the node's text to the ListBox.
        string Str = xnod.Value;
        if (Str != null) lbNodes.Items.Add(Str);

        // Process the children of element nodes.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (System.Xml.XmlNode child_Node = xnod.FirstChild;child_Node != null;child_Node = child_Node.NextSibling)
                {
                   AddWithChildren(child_Node, intLevel + 1);
                }
            }
        }
    }

    protected void btSearch_Click(Object sender, EventArgs e)
    {
        // Paging restarts at the first page because a new filter can return fewer pages than the
        // current index.
        dgRouteMaster.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Binds the grid at whatever dgRouteMaster.CurrentPageIndex already holds, so callers set the
    /// index first. Only OdbcException is caught and logged; any other error, such as a null
    /// DataSet at Tables[0], reaches the caller.
    /// </summary>
    public void Search()
    {
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dsSearch;

            // Each row pairs a route id and name with one outlet, shown as party, area, licence
            // type and licence number joined by underscores.
            string qry = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, "
  + "Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id "
  + "join PCustomer on PCustomer.CustomerId = OutletId ";
            // The name filter is appended after the last join, so it becomes part of the PCustomer
            // ON condition; with these inner joins it still drops non-matching routes. Quotes are
            // doubled, so O'Brien becomes O''Brien inside the LIKE pattern. An empty box adds no
            // filter.
            if (txtName.Text != "")
            {
                qry = qry + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            }
            qry += " order by RouteMaster.Name";
            dsSearch = genObj.FillCombo(connectionString, "", qry);

            dgRouteMaster.DataSource = dsSearch.Tables[0];
            dgRouteMaster.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            // Navigators and export buttons show only when the bound page has rows.
            if (dgRouteMaster.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // The export handlers read this stored result instead of querying again.
            Session["ds"] = dsSearch;
        }
        catch (OdbcException sqlexc)
        {
            exp.WriteToLog("Route Search Function", sqlexc.ToString());
        }
    }

    /////////////////////////////// Reset button /////////////////////////////

    protected void btReset_Click(Object sender, EventArgs e)
    {
        // Clears the filter box and the grid, and hides the paging and export controls;
        // Session["ds"] keeps the last result.
        txtName.Text = "";
        dgRouteMaster.DataSource = null;
        dgRouteMaster.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    protected override void OnInit(EventArgs e)
    {
        // Wiring the handlers here, before Load fires, attaches Page_Load and the click and
        // command handlers in time for the current request.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btSearch.Click += new EventHandler(btSearch_Click);
        btReset.Click += new EventHandler(btReset_Click);
        btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
        Export.Click += new EventHandler(Export_Click);
        Text.Click += new EventHandler(Text_Click);
        DataGridNavigator2.Command += new CommandEventHandler(DataGridNavigator2_Command);
        DataGridNavigator1.Command += new CommandEventHandler(DataGridNavigator1_Command);
        DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Export and Text share the navigators' visibility; whether they are enabled comes from the
    /// role check in Page_Load.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }

    void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int, or the cast throws. After Search binds the chosen
        // page, Session["Pages"] becomes page count times the rows on that page. For example, 3
        // pages with 10 rows on the bound page gives 30, while 4 rows on a short last page gives
        // 12.
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = (PageCount * Oldds);
    }

    void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the second navigator.
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = (PageCount * Oldds);
    }

    void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the third navigator.
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = (PageCount * Oldds);
    }
    /////////////////////////// Procedure to Export to Excel //////////////////////////

    protected void Export_Click(Object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in RouteOutletMaster.aspx.cs:In Export_Click()";

        HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteOutletMaster.aspx";

        string halfPath = "";
        string filename = string.Empty;
        string filePath = string.Empty;

        string strLink = string.Empty;

        //   Handled windows system date format
        filename = (string)Session["UserName"] + "_RouteOutletMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // The name built above joins Session["UserName"] with a timestamp that uses an abbreviated
        // month and a 12-hour clock. The file is placed under the page's folder. Any earlier file
        // with that name is deleted, so the append below starts a new file.
        filePath = Server.MapPath(filename);
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The sheet text comes back from Export_Master_Excel as one string. It is given
        // Session["ds"], the company name from configuration and the heading looked up by this
        // page's file name.
        halfPath = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);

        StreamWriter textFromFile = File.AppendText(filePath);
        textFromFile.WriteLine(halfPath);
        textFromFile.Close();

        // Session["IsExcel"] must be set: ToString on a missing value throws, and
        // Convert.ToBoolean accepts only text such as "True" or "False".
        bool exlBool = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (exlBool)
        {
            ////------ For SaveAs Dialog Prompt
            genObj.SaveAsExcel(filePath);
        }
        // Opens the saved file by its relative name in a new window once the page reaches the
        // browser. The key check registers the script at most once per response.
        strLink = "<script language=JavaScript>window.open('" + filename + "','RouteOutletMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strLink);
        }
    }

    /////////////////////////// Procedure to Export to Excel Ends Here //////////////////////////

    /////////////////////////// Procedure to Export to Text //////////////////////////


    protected void Text_Click(Object sender, EventArgs e)
    {
        string strTextfileName = "RouteOutletMaster.txt";
        string strPageName = "RouteOutletMaster";
        string strFilter = "text";

        Export exptext = new Export();

        // Clearing the response makes the text the only output: the header names
        // RouteOutletMaster.txt as an attachment, and Response.End stops the page once the text is
        // written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strTextfileName);
        Response.Charset = "";

        Response.ContentType = "application/vnd." + strFilter;

        string strTextString = "";
        // Session["ds"] holds the last search or select result, so the download matches what was
        // last fetched rather than what is now in the filter box.
        strTextString = exptext.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strPageName, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(strTextString);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    //////////////////////////// Function to Select the Selected Records from Database ////////////////////////

    private void btnSelectedRecord_Click(Object sender, EventArgs e)
    {
        // Runs the same query as Search but binds only after choosing a page, so the grid stays
        // near the page the user was on. If the query fails, Session["SessiondsSELECT"] keeps its
        // earlier count.
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            string qry = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, "
  + "Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id "
  + "join PCustomer on PCustomer.CustomerId = OutletId ";
            if (txtName.Text != "")
            {
                qry = qry + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            }
            qry += " order by RouteMaster.Name";

            ds = genObj.FillCombo(connectionString, "", qry);
            dgRouteMaster.DataSource = ds.Tables[0];
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;   ///   SAVE STORED RECORD COUNT IN SESSION VARIABLE
        }
        catch (OdbcException sqlexc)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", sqlexc.ToString());
        }

        // Any session value that is missing becomes 0 here.
        int m = Convert.ToInt32(Session["SessiondsSELECT"]);            // SAVED RECORD COUNT IN SESSION VARIABLE
        int k = Convert.ToInt32(Session["BrandPgIndex"]);               // CURRENT PAGE INDEX IN SESSION VARIABLE
        int rowcount = Convert.ToInt32(Session["RowCount"]);            // RECORD COUNT PER PAGE IN SESSION VARIABLE
        int pagecount = Convert.ToInt32(Session["BrandPgCount"]);       // NO OF PAGES LOADED IN THE GRID
        // Index of the last page; with 3 pages it is 2.
        int pagescountvalue = pagecount - 1;
        int Balance;
        if (rowcount == 0)
        {
            Balance = 0;
        }
        else
        {
            // Balance is the number of rows on a partly filled last page, or 0 when pages divide
            // evenly: 25 rows at 10 per page gives 5. The zero check avoids dividing by zero when
            // paging is off.
            Balance = m % rowcount;                                     // Balance management calculation
        }
        // Oldvalue is the product saved by the last navigator command. In the branches below,
        // fewer rows than one page shows page 0. A saved index before the last page is kept, and
        // so is a last page that is only partly filled.
        int Oldvalue = Convert.ToInt32(Session["Pages"]);               // RECORD COUNT FOR DISLAYING GRID IN SESSION VARIABLE

        // SAVED RECORDS CONDITION I S LESS THAN RECORD COUNT PER PAGE
        if (m < rowcount)
        {
            //CURRENT PAGE INDEX IS EQUAL TO ZERO FOR DISPLAYING 1ST PAGE
            dgRouteMaster.CurrentPageIndex = 0;
            dgRouteMaster.DataBind();
        }
        else if (k < pagescountvalue)
        {
            //CURRENT PAGE INDEX IS EQUAL TO CALCULATED PAGE VALUE FOR DISPLAYING CALCULATED PAGE
            dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgRouteMaster.DataBind();
        }
        else if (Balance == 0)
        {
            //CALCULATES LAST PAGE ON BASIS OF BALANCE
            int Lastvalue = k - 1;
            // Reached only when rows fill pages evenly. With 10 per page and k = 2: if m = 30 and
            // the last navigation saved 3 × 10 = 30, page 2 stays. If m is now 20, page 2 no
            // longer exists, so k - 1 = 1 is shown and saved. When k = 0, page 0 is kept.
            if (Lastvalue < 0)
            {
                //CURRENT PAGE INDEX STAYS ON THE FIRST PAGE
                dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgRouteMaster.DataBind();
            }
            else if (m == Oldvalue)
            {
                //CURRENT PAGE INDEX IS EQUAL TO LAST PAGE VALUE        FOR DISPLAYING LAST PAGE
                dgRouteMaster.CurrentPageIndex = k;
                dgRouteMaster.DataBind();
                // Saving the chosen index lets the next select start from it.
                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            }
            else
            {
                // CURRENT PAGE INDEX IS EQUAL TO LAST VALUE    FOR DISPLAYING LAST COUNTED PAGE
                dgRouteMaster.CurrentPageIndex = (k - 1);
                dgRouteMaster.DataBind();
                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            }
        }
        else
        {
            //CURRENT PAGE INDEX IS EQUAL TO CALCULATED PAGE VALUE
            dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgRouteMaster.DataBind();
        }
        if (dgRouteMaster.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Replaces the source that both export handlers read.
        Session["ds"] = ds;             //  SAVE STORED RECORDS IN SESSION VARIABLE

    }

    //////////////////////////// Select Function Ends Here ////////////////////////

}
