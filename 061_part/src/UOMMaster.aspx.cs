/*
 * Serves a page that lists and searches units of measure from the UOMMaster table and exports the
 * results. Page_Load first checks the user's rights to this URL over ODBC and sets isAccessDenied,
 * which every button and navigator handler checks before doing anything. It then sets grid paging
 * from the session row count and reads the user's role XML, which decides whether the Excel and
 * text export buttons are enabled. Search and btnSelectedRecord_Click bind query results to dgUOM
 * and store the DataSet in Session["ds"], which both exports read. The navigator handlers re-run
 * Search for a page and leave page counts in session, which btnSelectedRecord_Click later uses to
 * choose a valid page.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Data;
using System.Data.Odbc;
using Smile.net;

public partial class UOMMaster : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.WebControls.Label lblUomName;
    protected System.Web.UI.WebControls.TextBox txtUOMName;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;

    protected System.Web.UI.WebControls.DataGrid dgUOM;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;

    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    string connectionString;
    /// <summary>
    /// Scratch values for the navigator handlers, which compute Session["Pages"] from them.
    /// </summary>
    int Oldds, PageCount;
    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Read once per page instance; Convert.ToBoolean gives false when the setting is absent, so
    /// the plain login page is the default target on failure.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    DataSet ds;
    string strLoginId;
    /// <summary>
    /// Created and opened in Page_Load, then closed there; Search, btnSelectedRecord_Click and
    /// Export_Click reuse this same connection object later in the request.
    /// </summary>
    OdbcConnection conUrl;
    OdbcCommand cmdUrl;
    OdbcCommand cm;
    OdbcCommand cmd1;
    string query;
    /// <summary>
    /// Set only when the rights check fails; each event handler returns at once when it is true.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {
        string strYear;
        try
        {
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // The request file path minus every slash is the key looked up in CONTROLMASTER.Url,
            // e.g. "/UOMMaster.aspx" becomes "UOMMaster.aspx".
            strYear = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // To check if user have access rights
            query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(query, conUrl);

            // ODBC parameters are positional, so these two must be added in the same order as the
            // ? markers: user id first, then URL.
            cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", OdbcType.VarChar)).Value = strYear.Replace("/", "");

            // To check if page or URL is listed in control master
            cmdUrl = new System.Data.Odbc.OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", OdbcType.VarChar)).Value = strYear.Replace("/", "");

            // Access is granted when the user has a rights row for this URL, or when the URL is
            // not listed in CONTROLMASTER at all, so unlisted pages stay open to everyone.
            if ((cm.ExecuteScalar() != null) || (cmdUrl.ExecuteScalar() == null))
            {
                exp.WriteToLog("UOMMater.aspx.cs :Page_Load() ", "User have access rights");
            }
            else
            {
                exp.WriteToLog("UOMMater.aspx.cs :Page_Load() ", "User do not have access rights");
                // Passing false does not stop Page_Load; the return below skips the rest of it,
                // and the page's handlers return at once. CompleteRequest then skips the
                // remaining pipeline events, so the redirect is what reaches the browser.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
        }
        catch (Exception Ex)
        {
            // Any exception in the rights check sends the user to a login page, chosen by the
            // IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("UOMMater.aspx.cs :Page_Load()", Ex.ToString());
        }

        // Disabling a submit button in its own onclick stops the browser from posting it, so each
        // script disables the button against double clicks and then fires the postback itself
        // through the generated reference.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btnSelectedRecord, ""));
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(Text, ""));
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btReset, ""));
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // A missing session value converts to 0, which turns paging off and shows all rows on
            // one page.
            int RowCnt = System.Convert.ToInt32(Session["RowCount"]);
            if (RowCnt > 0)
            {
                dgUOM.AllowPaging = true;
                dgUOM.PageSize = RowCnt;
            }
            else
            {
                dgUOM.AllowPaging = false;
            }
        }
        // The role file is per user, named from the login id under treeimgs, and is read on every
        // request, postbacks included.
        XmlTextReader textReader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + (string)Session["LoginId"] + "RoleAccess.XML"));
        textReader.WhitespaceHandling = WhitespaceHandling.None;
        // Load the XmlDocument with the XML.
        XmlDocument myXml = new XmlDocument();
        myXml.Load(textReader);
        textReader.Close();

        // Recursively step through the nodes.
        XmlNode rootNode = myXml.DocumentElement;
        AddWithChildren(rootNode, 1);
        // Only list entries whose text exactly matches these names enable an export button;
        // whether the button is visible is decided separately by navigatorsetting.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "UOM - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "UOM - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the XML depth first and adds each node's Value to lbNodes; element nodes have a null
    /// Value, so in practice the text inside elements becomes the list entries.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)//recursive method for adding nodes to tree
    {
        string Nodes = new string(' ', 2 * intLevel);
        string val = xnod.Value;
        if (val != null)
        {
            lbNodes.Items.Add(val);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap nodeMap = xnod.Attributes;
            foreach (XmlNode myNode in nodeMap)
            {

            }

            if (xnod.HasChildNodes)
            {
                XmlNode xchldnod;
                for (xchldnod = xnod.FirstChild; xchldnod != null; xchldnod = xchldnod.NextSibling)
                {
                    AddWithChildren(xchldnod, intLevel + 1);
                }
            }

        }
    }

    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent must run before base.OnInit so the click, navigator and Load
        // handlers are attached before those events fire.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    /// <summary>
    /// Shows or hides the three pagers and both export buttons together, so exports are offered
    /// only while the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        Text.Visible = Value;
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // A new search restarts at the first page; an old index could be past the end of the new
        // result set.
        dgUOM.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = false;
    }

    public void Search()
    {
        DataSet ds = new DataSet();
        // Export_Click passes this session value as the criteria text, so after any search it is
        // null.
        Session.Remove("BrandCriteria");
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strUomName = "Select * from UOMMaster ";
            if (txtUOMName.Text != "")
            {
                strUomName = strUomName + " Where UOMDescription like ? ";
            }

            OdbcCommand cmdPurchaser = new OdbcCommand(strUomName, conUrl);
            OdbcDataAdapter dap = new OdbcDataAdapter(cmdPurchaser);
            // The user text is wrapped for a contains match with each % doubled, e.g. "k%g"
            // becomes "%k%%g%".
            cmdPurchaser.Parameters.Add(new System.Data.Odbc.OdbcParameter("UOMDescription", OdbcType.VarChar)).Value = "%" + txtUOMName.Text.Replace("%", "%%") + "%";
            // Fill opens the closed connection for the query and closes it again afterwards.
            dap.Fill(ds);
            // With paging on, the whole table is bound and the grid shows only the page at
            // CurrentPageIndex, so Items.Count is the number of rows on that page.
            dgUOM.DataSource = ds.Tables[0];
            dgUOM.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            if (dgUOM.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Kept for the export handlers, which work on the full result rather than the visible
            // page.
            Session["ds"] = ds;
        }

        catch (OdbcException Ex)
        {
            exp.WriteToLog("Brand Search Function", Ex.ToString());
        }

    }
    private void btReset_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        txtUOMName.Text = "";
        dgUOM.DataSource = null;
        dgUOM.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The pager is expected to pass the target page as a boxed int; any other argument type
        // makes this cast throw.
        dgUOM.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page, e.g. 3 pages showing 10 rows gives
        // 30, but the last page showing 4 rows gives 12; btnSelectedRecord_Click compares it with
        // the new row count.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same page-change logic as DataGridNavigator1_Command, for the second pager.
        dgUOM.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same page-change logic again, for the third pager.
        dgUOM.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void Export_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        
        string Attribute = "";
        string Filepath = string.Empty;

        string strFileName = string.Empty;
        string strFileNameWithPath = string.Empty;
        // The file name is the user name, a fixed part and the current time formatted as year,
        // month name, day, 12-hour hour, minute and second, so two exports in the same second
        // share a name.
        strFileName = Convert.ToString((string)Session["UserName"]) + "_UOMMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFileNameWithPath = Server.MapPath((strFileName));
        // AppendText below would add to an existing file, so any file already at that path is
        // deleted first.
        if (System.IO.File.Exists(strFileNameWithPath))
        {
            System.IO.File.Delete(strFileNameWithPath);
        }
        StringWriter TextWriter = new StringWriter();
        HtmlTextWriter HtmlWriter = new HtmlTextWriter(TextWriter);
        // Builds the export text from the DataSet saved by the last search or select, with a
        // heading looked up from this page's file name.
        Attribute = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["BrandCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter sw = File.AppendText(strFileNameWithPath);
        sw.WriteLine(Attribute);
        sw.Close();

        if (conUrl.State == ConnectionState.Closed) conUrl.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'",conUrl);
        string us=cmd.ExecuteScalar().ToString();
        conUrl.Close();
        // The file is written under the application root by its bare name, so the script opens it
        // by that relative name in a new window.
        Filepath = @"<script language=JavaScript>window.open('" + strFileName + "','UOMMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
         
        // The script key is registered at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Filepath);
        }
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Without a saved result from an earlier search or select, the click does nothing.
        DataSet ds = (DataSet)Session["ds"];
        GenClass objGen = new GenClass();
        string strPageHeading = "UOMMaster";

        if (ds != null)
        {
            string strFileName = string.Empty;
            strFileName = Convert.ToString((string)Session["UserName"]) + "_UOMMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            string CompanyName = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],"select Name from settings where Id='COMPANYNAME'");
            // Clearing the response drops the page markup, so the download holds only the exported
            // text.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string OutputString = "";
            DataTable dt1 = ds.Tables[0];

            OutputString = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strPageHeading, "", "", "", (DataSet)Session["ds"], true, true);

            Response.Write(OutputString);
            // Ending the response stops the page from rendering after the text has been written.
            Response.End();
        }
    }
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Re-runs the query with an exact match on the description, then chooses a page index that
        // still exists for the new row count.
        DataSet ds = new DataSet();

        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strUomName = "Select * from UOMMaster ";
            if ((txtUOMName.Text) != "")
            {
                strUomName = strUomName + " Where UOMDescription = ?";
            }
            OdbcCommand cmdPurchaser = new OdbcCommand(strUomName, conUrl);
            OdbcDataAdapter dap = new OdbcDataAdapter(cmdPurchaser);

            cmdPurchaser.Parameters.Add(new System.Data.Odbc.OdbcParameter("UOMDescription", OdbcType.VarChar)).Value = txtUOMName.Text;
            dap.Fill(ds);
            dgUOM.DataSource = ds.Tables[0];
            // The row count goes through session; if the query fails, the count left by an earlier
            // call is used below.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", Ex.ToString());
        }
        // i3 is the new row count, RowIndex1 the last page shown, RowCount1 the page size and i4
        // the last page index as counted by the pager.
        int i3 = Convert.ToInt32(Session["SessiondsSELECT"]);
        int RowIndex1 = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowCount1 = Convert.ToInt32(Session["RowCount"]);
        int RowPageCount1 = Convert.ToInt32(Session["BrandPgCount"]);
        int i4 = RowPageCount1 - 1;
        int i5;
        // A page size of 0 means paging is off; setting the remainder to 0 avoids dividing by
        // zero.
        if (RowCount1 == 0)
        {
            i5 = 0;
        }
        else
        {
            i5 = i3 % RowCount1;
        }
        int i6 = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page means only page 0 exists.
        if (i3 < RowCount1)
        {
            dgUOM.CurrentPageIndex = 0;
            dgUOM.DataBind();
        }
        else if (RowIndex1 < i4)
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        else if (i5 == 0)
        {
            int TotalPages1 = RowIndex1 - 1;
            // TotalPages1 is negative only when the last page shown was page 0, which always
            // exists.
            if (TotalPages1 < 0)
            {
                dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgUOM.DataBind();
            }
            else if (i3 == i6)
            {
                dgUOM.CurrentPageIndex = RowIndex1;
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
            }
            else
            {
                dgUOM.CurrentPageIndex = RowIndex1 - 1;
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
            }
        }
        else
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        if (dgUOM.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // The select result replaces the search result, so later exports use these rows.
        Session["ds"] = ds;
    }
}
