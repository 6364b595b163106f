/*
 * Searches records by name and alias for the "FIELDACTIVITY" master, binds the "subgroupmaster"
 * table to the paged grid dgBrand, and exports the results to Excel or plain text. Each request
 * first reads a per-login role XML file, flattens its node values into lbNodes, and enables the
 * export buttons whose entry strings appear there. Search, the three navigator handlers and the
 * reload button all re-query through brands.Search. They keep page index, page count, item count
 * and the data set in Session. The reload handler uses those values to pick a page, and both
 * exports read Session["ds"].
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Configuration;

public partial class FieldActivity : System.Web.UI.Page
{
    string connectionString;
    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Oldds and PageCount only carry session values inside the navigator handlers to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    /// <summary>
    /// Holds the result of the reload query, which is then copied to Session["ds"].
    /// </summary>
    DataSet ds;
    string strLoginId;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // A disabled submit button does not post itself, so the postback reference is appended to
        // post back after disabling it; this blocks double clicks.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btnSelectedRecord, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());

        // Get the login id of the user
        strLoginId = (String)Session["LoginId"];

        if (!IsPostBack)
        {
            // Navigator settings
            navigatorsetting(false);
            // Convert.ToInt32 gives 0 for a missing session value, which turns paging off rather
            // than setting a zero page size.
            int intDispRecordCount = System.Convert.ToInt32(Session["RowCount"]);
            if (intDispRecordCount > 0)
            {
                dgBrand.AllowPaging = true;
                dgBrand.PageSize = intDispRecordCount;
            }
            else
            {
                dgBrand.AllowPaging = false;
            }
        }
        // Role Based Assigning and Validation
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // Null resolver means external DTDs and entities referenced by the role file are not
        // fetched.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        XmlNode node = doc.DocumentElement;
        AddWithChildren(node, 1);

        // Matching is on the exact item text; a button with no matching entry keeps whatever
        // Enabled state the markup gave it.
        foreach (ListItem list in lbNodes.Items)
        {
            switch (list.ToString())
            {
                case "FieldActivity - ExportToExcel":
                    Export.Enabled = true;
                    break;

                case "FieldActivity - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// To Read the File and Store in 'lbNodes'
    /// </summary>
    /// <param name="xnod"></param>
    /// <param name="intLevel"></param>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Element nodes have a null Value, so the list receives the text held inside elements, not
        // element names; attributes are never visited because they are not child nodes.
        if (xnod.Value != null)
        {
            string s = xnod.Value;
            lbNodes.Items.Add(s);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode nodeChild = xnod.FirstChild; nodeChild != null; nodeChild = nodeChild.NextSibling)
                    AddWithChildren(nodeChild, intLevel + 1);
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit so they are in place before Load and the
        // postback events fire.
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        btSearch.Click += new System.EventHandler(this.btSearch_Click);
        btReset.Click += new System.EventHandler(this.btReset_Click);
        btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        Export.Click += new System.EventHandler(this.Export_Click);
        Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    /// <summary>
    /// Navigators and both export buttons are shown or hidden together, so exports are reachable
    /// only while the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        this.Text.Visible = Value;
    }

    /// <summary>
    /// Button Search Functionality
    /// </summary>
    private void btSearch_Click(System.Object sender, System.EventArgs e)
    {
        // A new search always starts on the first page.
        dgBrand.CurrentPageIndex = 0;
        Search();
        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;
        // Page count times rows on the current page, e.g. 3 pages with 10 rows shown gives 30; the
        // reload handler compares this against the fresh row count.
        Session["Pages"] = dgBrand.PageCount * dgBrand.Items.Count;
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Search Function
    /// </summary>
    public void Search()
    {
        Session["ErrorLocation"] = "Error in FIELDACTIVITY.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgBrand.DataBind()";
        // Removed first so a search that fails before the criteria are rebuilt leaves no stale
        // criteria for the Excel export.
        Session.Remove("BrandCriteria");
        DataSet dsBrand;
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            String txtBrand = txtBrandName.Text;
            String txtAlias = txtBrandAlias.Text;
            String strMasterFor = "FIELDACTIVITY";
            // The data set is fetched again on every search and page change; nothing is cached
            // between requests.
            dsBrand = brands.Search(connectionString, txtBrand, txtAlias, strMasterFor);
            dgBrand.DataSource = dsBrand.Tables["subgroupmaster"];
            dgBrand.DataBind();
            objGen.GetFilterString(txtBrand, txtAlias, "BrandCriteria");
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            if (dgBrand.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Stored only when the search succeeds; an OdbcException leaves the previous data set
            // in Session.
            Session["ds"] = dsBrand;
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("FIELDACTIVITY Search Function", oe.ToString());
        }
    }
    private void dgBrand_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            // The row's command argument becomes the ID passed to the popup page.
            string myUrl = "AddNew.aspx?Group=FIELDACTIVITY&ID=" + e.CommandArgument;
            string msg = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + myUrl + "';mywin.focus();</script>";
            Response.Write(msg);
        }
    }

    /// <summary>
    /// To Ressset the values in text boxes
    /// </summary>
    private void btReset_Click(System.Object sender, System.EventArgs e)
    {
        txtBrandAlias.Text = "";
        txtBrandName.Text = "";
        // Binding a null source empties the grid.
        dgBrand.DataSource = null;
        dgBrand.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// Grid Navigator instantiation 1
    /// </summary>
    private void DataGridNavigator1_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The navigator supplies the target page index as an int; the three navigator handlers do
        // the same work.
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;
        // Values are read back from Session to recompute Pages as page count times items on the
        // new page.
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    /// <summary>
    /// Grid Navigator instantiation 2
    /// </summary>
    private void DataGridNavigator2_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Grid Navigator instantiation 3
    /// </summary>
    private void DataGridNavigator3_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }


    /// <summary>
    /// Export to Excel functionality
    /// </summary>
    private void Export_Click(System.Object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

        string xlexport = "";
        string fname, filename, strfile;
        fname = string.Empty;
        filename = string.Empty;
        strfile = string.Empty;
        // The "hh" format is a 12-hour clock, so times twelve hours apart produce the same file
        // name; any existing file is deleted below.
        fname = (string)Session["UserName"] + "_FieldActivityMaster_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        filename = Server.MapPath(fname);
        // Deleted first because AppendText would otherwise add to an old file's contents.
        if (System.IO.File.Exists(filename))
        {
            System.IO.File.Delete(filename);
        }

        System.IO.StringWriter stw = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htextw = new HtmlTextWriter(stw);

        // Uses the data set and filter text saved by the last search or reload, not the grid's
        // current binding.
        xlexport = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (String)Session["BrandCriteria"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter sw = System.IO.File.AppendText(filename);
        sw.WriteLine(xlexport);
        sw.Close();
        // The IsExcel session flag decides whether the written file is further converted by
        // SaveAsExcel.
        bool blnIsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel == true)
        {
            objGen.SaveAsExcel(filename);
        }
        // The window opens fname as a relative URL, matching where MapPath placed the file.
        strfile = "<script language=JavaScript>window.open('" + fname + "','FieldActivity','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key makes the popup script register at most once per request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strfile);
        }
    }
    /// <summary>
    /// Export to Text functionality
    /// </summary>
    private void Text_Click(System.Object sender, System.EventArgs e)
    {
        string attachment;
        string title;
        string extension;
        Export exp = new Export();
        // Clearing the buffer keeps page markup out of the downloaded text.
        Response.Clear();
        attachment = "FieldActivity.txt";
        title = "FieldActivity";
        extension = "text";
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        // Builds the content type "application/vnd.text" from the extension.
        Response.ContentType = "application/vnd." + extension + "";
        String strTextExport = "";
        strTextExport = exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);
        this.Response.Write(strTextExport);
        // Ending the response stops the page here, so only the export text is sent.
        this.Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Button Click Function to reload the stored data
    /// </summary>
    private void btnSelectedRecord_Click(System.Object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";


        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            String txtBrand = txtBrandName.Text;
            String txtAlias = txtBrandAlias.Text;
            String strMasterFor = "FIELDACTIVITY";
            // Re-queries with the current text box values, so rows added or removed since the last
            // search are reflected.
            ds = brands.Search(connectionString, txtBrand, txtAlias, strMasterFor);
            dgBrand.DataSource = ds.Tables["subgroupmaster"];
            // The row count of the first table drives the page choice; if the query fails, the
            // count from an earlier reload is reused.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", oe.ToString());
        }
        int intdsCount = System.Convert.ToInt32(Session["SessiondsSELECT"]);
        int intpageindex = System.Convert.ToInt32(Session["BrandPgIndex"]);
        int intdisplayrecord = System.Convert.ToInt32(Session["RowCount"]);
        int intpagecount = System.Convert.ToInt32(Session["BrandPgCount"]);
        // Index of the last page as recorded by the last search or navigation.
        int intpagevalidation = intpagecount - 1;
        int intval;

        if (intdisplayrecord == 0)
        {
            intval = 0;
        }
        else
        {
            // Rows left on a partial last page, e.g. 25 rows at 10 per page gives 5, and 30 gives
            // 0.
            intval = intdsCount % intdisplayrecord;
        }
        int intpagecountstored = System.Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page means only page 0 exists.
        if (intdsCount < intdisplayrecord)
        {
            dgBrand.CurrentPageIndex = 0;
            dgBrand.DataBind();
        }
        else if (intpageindex < intpagevalidation)
        {
            dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
            dgBrand.DataBind();
        }
        else if (intval == 0)
        {
            int valpageindex = intpageindex - 1;
            if (valpageindex < 0)
            {
                // Already on page 0, so there is no earlier page to step back to.
                dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
                dgBrand.DataBind();
            }
            else if (intdsCount == intpagecountstored)
            {
                dgBrand.CurrentPageIndex = intpageindex;
                dgBrand.DataBind();
                Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
            }
            else
            {
                dgBrand.CurrentPageIndex = intpageindex - 1;
                dgBrand.DataBind();
                Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
            }
        }
        else
        {
            // A partial last page remains, so the stored index is still valid.
            dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
            dgBrand.DataBind();
        }


        if (dgBrand.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Replaces the export data set with the reloaded one; after a failed query this is the
        // field's unset value.
        Session["ds"] = ds;
    }
}
