/*
 * Shows brand records from a search in a paged grid and lets the user export the current result to
 * an Excel file or a text download. A per-login role XML file fills the lbNodes list on every
 * request, and the export buttons are enabled only when that list holds the matching permission
 * strings. Search and btnSelectedRecord_Click both store their DataSet in Session["ds"], and both
 * export handlers read it from there, so a search must run before an export has data. The pager
 * handlers save the page index, page count and a row product in Session, and
 * btnSelectedRecord_Click reads them to choose which page to show after reloading. Page size comes
 * from Session["RowCount"].
 */
using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ASP;

public partial class Brand : System.Web.UI.Page
{
    /// <summary>
    /// A new page instance is built for each request, so these helpers and the fields below start
    /// fresh on every postback; any state that must carry over is kept in Session instead.
    /// </summary>
    Brands brands = new Brands();
    Export exp = new Export();
    private GenClass objGen = new GenClass();
    string connectionString;
    string strLoginId;
    int Oldds;
    int PageCount;
    DataSet ds;

    #region Page Load
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Disabling a submit button in its own onclick stops the browser from submitting it, so
        // the explicit postback reference is added to still raise the server Click while blocking
        // a second click.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        // The login id selects which role access file is read below.
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // A missing session value converts to 0, which turns paging off; any positive value
            // becomes the number of rows per grid page.
            int iRowcount = Convert.ToInt32(Session["RowCount"]);
            if (iRowcount > 0)
            {
                dgBrand.AllowPaging = true;
                dgBrand.PageSize = iRowcount;
            }
            else
            {
                dgBrand.AllowPaging = false;
            }
        }

        // Read and Load the xml file into DataGrid Tree Control Items list
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // The role file is read on every request, postbacks included; skipping whitespace keeps
        // formatting-only text nodes out of lbNodes.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;
        // Starts the walk at the root element, so every descendant that carries a value is listed.
        AddWithChildren(node, 1);

        // A match anywhere in the list enables the button; this code only ever sets Enabled to
        // true and never sets it back to false.
        foreach (ListItem itm in lbNodes.Items)
        {
            if (itm.ToString() == "Brand - ExportToExcel")
            {
                this.Export.Enabled = true;
            }
            if (itm.ToString() == "Brand - ExportToText")
            {
                Text.Enabled = true;
            }
        }
    }
    #endregion

    #region Xml File Read
    /// <summary>
    /// Walks the XML depth first and adds to lbNodes each node whose Value is not null. Element
    /// nodes always have a null Value, so the list gets only their text-like children, in document
    /// order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPreSpace = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            //The following statement will add the options to a list box control
            string s = xnod.Value; s = xnod.Value; lbNodes.Items.Add(s);
        }
        // Add subordinate nodes
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnnm = xnod.Attributes;

            foreach (XmlNode node in xnnm)
            {
            }

            //Add child nodes
            if (xnod.HasChildNodes)
            {
                // Recursion continues only through element nodes, because the check above skips
                // children of any other node type.
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }
    #endregion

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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Navigatorsetting

    /// <summary>
    /// Pagers and export buttons are shown or hidden together, so the export buttons appear only
    /// while the grid has rows.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
    }

    #endregion

    #region Search Button Click
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Starting again at page 0 keeps an index left over from an earlier, larger result from
        // pointing past the new last page.
        dgBrand.CurrentPageIndex = 0;//Reset to the first
        Session["BrandPgIndex"] = 0;
        Search();
        btnSelectedRecord.Visible = true;

    }
    //End Of btSearch_Click
    #endregion

    #region Search Function
    public void Search()
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgBrand.DataBind()";
        // Clearing the criteria before the query means a failed search leaves no stale filter text
        // for the Excel heading.
        Session.Remove("BrandCriteria");

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string varBrandName = txtBrandName.Text;
            string varBrandAlias = txtBrandAlias.Text;
            string grpType = "BRAND";
            //Create an object
            DataSet dsItems;

            //call the function in the database library
            dsItems = brands.Search(connectionString, varBrandName, varBrandAlias, grpType);
            // The helper's result must contain a table named subgroupmaster, or the grid is bound
            // to null.
            dgBrand.DataSource = dsItems.Tables["subgroupmaster"];
            dgBrand.DataBind();

            // The entered filters are passed together with the session key that the Excel export
            // later reads.
            objGen.GetFilterString(varBrandName, varBrandAlias, "BrandCriteria");
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

            if (dgBrand.Items.Count != 0) navigatorsetting(true);
            else navigatorsetting(false);

            //Session the Dataset - ds
            Session["ds"] = dsItems;
        }
        catch (System.Data.Odbc.OdbcException odbcex)
        {
            // Only ODBC errors are caught, and they are logged, not rethrown. Session["ds"] is
            // then not updated, so a later export uses the previous result.
            exp.WriteToLog("Brand Search Function", odbcex.ToString());
        }

    }
    #endregion

    #region ItemCommand

    /// <summary>
    /// The grid's Add command opens AddNew.aspx in a small popup window for the BRAND group,
    /// passing the row's command argument as ID.
    /// </summary>
    protected void dgBrand_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        //frame window scripts
        if (e.CommandName == "Add")
        {
            string strGroupUrl = "AddNew.aspx?Group=BRAND&ID=" + e.CommandArgument;
            // The URL is encoded because it sits inside a single-quoted JavaScript string.
            string strScript = "<Script language=javascript>" +
               "mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" +
               "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strGroupUrl) + "';" +
               "mywin.focus();" + "</script>";
            // Response.Write places the script ahead of the page markup, so it runs as soon as the
            // browser reads it.
            Response.Write(strScript);
        }
    }

    #endregion

    #region Reset Button Click
    /// <summary>
    /// Binding a null source empties the grid, and hiding the navigators also hides both export
    /// buttons.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtBrandAlias.Text = "";
        txtBrandName.Text = "";
        dgBrand.DataSource = null;
        dgBrand.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    //End Of btReset_Click
    #endregion

    #region DataGridNavigator
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // The pager passes the target page index as an int. Search rebinds at that index, then the
        // index, page count and number of rows on this page are saved for btnSelectedRecord_Click.
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page. For example, 3 pages with 10
        // rows on the shown page gives 30.
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as the first pager's handler, so every pager leaves the same session state.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps again for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
        Session["BrandPgCount"] = dgBrand.PageCount;
        Session["OldDataSet"] = dgBrand.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion

    #region Export Click
    /// <summary>
    /// Writes the Excel export to a server file named after the user and the current time, then
    /// opens it in a new browser window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

        string fullstring = "";
        string fullname = string.Empty;
        string strDateStamp = string.Empty;
        string startupscript = string.Empty;

        /*Create A Folder Path in server*/
        fullname = (string)Session["UserName"] + "_BrandMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // The bare file name maps into the folder of the current page, which is also where the
        // relative URL in window.open points.
        startupscript = Server.MapPath(fullname);
        // The old file is deleted because AppendText would otherwise add to it. The hh in the
        // stamp is a 12-hour clock, so times twelve hours apart in the same minute give the same
        // name.
        if (File.Exists(startupscript)) File.Delete(startupscript);

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);

        /*Use Commas inside the export function to split the records in the text format for excel. Otherwise to remove the commas use it as **/
        fullstring = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
            (string)Session["BrandCriteria"], "", "", (System.Data.DataSet)Session["ds"], true, true);

        // The file is written with AppendText, which creates it if missing and adds to any
        // existing content, and it is closed before SaveAsExcel gets its path.
        StreamWriter sw = File.AppendText(startupscript);
        sw.WriteLine(fullstring);
        sw.Close();

        // Session["IsExcel"] must be set, because calling ToString on a missing value throws.
        bool bIsExptoExcel = Convert.ToBoolean(Session["IsExcel"].ToString());        
        if (bIsExptoExcel) { objGen.SaveAsExcel(startupscript); }

        // window.open gets only the relative file name, so the browser resolves it against the
        // current page's folder.
        startupscript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(fullname) + "','Brand','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered under a fixed key, so it is added at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", startupscript);

        }
    }//End of Export_Click
    #endregion

    #region Text Click
    /// <summary>
    /// Sends the current result as a text file download named Brand.txt instead of rendering the
    /// page.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)

    {
        string attachment = "Brand.txt";
        string path = "Brand";
        string type = "text";
        Export ETxt = new Export();

        // Output is cleared first so no page markup is buffered ahead of the file contents.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + type;
        string txtstring = "";
        txtstring = ETxt.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], path, "", "", "", (System.Data.DataSet)Session["ds"], true, true);
        Response.Write(txtstring);
        // Response.End stops page processing, so nothing else is rendered after the text.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");

    }
    #endregion

    /// <summary>
    /// Reloads the grid with the login-specific brand query and then picks a page from the paging
    /// state that the pager handlers saved.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string varBrandName = txtBrandName.Text;
            string varBrandAlias = txtBrandAlias.Text;
            string grpType = "BRAND";

            ds = brands.SearchBrand(connectionString, varBrandName, varBrandAlias, grpType, strLoginId);
            dgBrand.DataSource = ds.Tables["subgroupmaster"];
            // The total row count is taken from the first table and saved for the page choice
            // below.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (System.Data.Odbc.OdbcException odbcex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", odbcex.ToString());
            // Returning here leaves the grid and Session["ds"] as they were.
            return;
        }

        int DsSelect = Convert.ToInt32(Session["SessiondsSELECT"]);
        int varPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowperPage = Convert.ToInt32(Session["RowCount"]);
        int varPgCnt = Convert.ToInt32(Session["BrandPgCount"]);
        int varPgCnt1 = varPgCnt - 1;
        int intRowsReminder;
        // A zero page size means paging is off; this avoids a division by zero in the remainder.
        if (RowperPage == 0) intRowsReminder = 0;
        else intRowsReminder = DsSelect % RowperPage;
        int Pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means only page 0 exists. For example, with 10 rows per page, 7
        // rows gives index 0.
        if (DsSelect < RowperPage)
        {
            dgBrand.CurrentPageIndex = 0;
            dgBrand.DataBind();
        }
        else if (varPgIndex < varPgCnt1)
        {
            dgBrand.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgBrand.DataBind();
        }
        else if (intRowsReminder == 0)
        {
            // This branch runs when the saved index is on or past the last page and the new total
            // fills whole pages, which is where the last page may have disappeared.
            int varPgdCnt1 = varPgIndex - 1;
            if (varPgdCnt1 < 0)
            {
                dgBrand.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgBrand.DataBind();
            }
            else if (DsSelect == Pages)
            {
                dgBrand.CurrentPageIndex = varPgIndex;
                dgBrand.DataBind();
                Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;
            }
            else
            {
                // If the total no longer equals the saved page count times rows, the last page is
                // gone, so the grid steps back one page. For example, with 10 rows per page, 3
                // pages and Pages = 30, a new total of 20 moves index 2 to 1.
                dgBrand.CurrentPageIndex = varPgIndex - 1;
                dgBrand.DataBind();
                Session["BrandPgIndex"] = dgBrand.CurrentPageIndex;

            }
        }
        else
        {
            dgBrand.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgBrand.DataBind();
        }
        if (dgBrand.Items.Count != 0) navigatorsetting(true);
        else navigatorsetting(false);
        // The exports now use this result rather than the last Search result.
        Session["ds"] = ds;
    }
}
