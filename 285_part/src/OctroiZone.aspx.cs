/*
 * Runs a search-and-export page for octroi zone records, found by name and alias through
 * Brands.Search under the fixed group "OCTROIZONE". Search binds the "subgroupmaster" table to
 * dgOctroi and keeps the whole DataSet in Session["ds"]. The Excel and text exports read that
 * DataSet from the session, so they only have data after a search has run. The three navigators
 * and btnSelectedRecord rebind from a new query and use session keys for page index, page count,
 * rows on the page and their product to pick a page. On each load, a per-login role XML file
 * decides whether the export buttons are enabled.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using Smile.net;

public class OctroiZone : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblOctroiZone;
    protected TextBox txtOctroiZoneName;
    protected Label lblAlias;
    protected TextBox txtOctroiZoneAlias;
    protected Button btSearch;
    protected Button btReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid dgOctroi;
    protected HtmlGenericControl DIV1;
    protected DataGridNavigator DataGridNavigator2;
    protected DataGridNavigator DataGridNavigator1;
    protected DataGridNavigator DataGridNavigator3;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    Brands brands = new Brands();
    string connectionString;
    GenClass objGen = new GenClass();
    
    /// <summary>
    /// Rows shown on the grid page at the last navigation; copied from Session["OldDataSet"].
    /// </summary>
    int Oldds;
    /// <summary>
    /// Grid page count at the last navigation; copied from Session["OctroiZonePgCount"].
    /// </summary>
    int PageCount;
    string strLoginId;
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
 
    protected ASP.global_asax ApplicationInstance
    { get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); } }

    /// <summary>
    /// Each button disables itself on the client and then posts back through the script reference,
    /// so a second click cannot send another request while one is running.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Put user code to initialize the page here
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        // Grid settings are set on the first request only; later postbacks keep them in view
        // state.
        if (!IsPostBack)
        {
            navigatorsetting(false);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            // Session["RowCount"] is the page size; if it is missing or 0, Convert gives 0 and the
            // grid shows all rows on one page.
            if (RowCount > 0)
            {

                dgOctroi.AllowPaging = true; 
                dgOctroi.PageSize = RowCount;
            }
            else
            {
                dgOctroi.AllowPaging = false;

            }
        }
        //Code For creating custom navigation XML
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(reader);
        reader.Close();
        XmlNode xNode = xmlDoc.DocumentElement;
        AddWithChildren(xNode, 1);
        
        // Each export button is enabled only when the role file holds a node whose text matches
        // its label exactly.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "OctroiZone - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "OctroiZone - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
        //End of Code For creating custom navigation XML	
    }

    /// <summary>
    /// Walks the node tree depth-first and adds every node with a non-null Value to lbNodes.
    /// Element nodes have a null Value, so only their text content is added. Recursion continues
    /// only below element nodes. Example: &lt;a&gt;&lt;b&gt;X&lt;/b&gt;&lt;/a&gt; adds just "X".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string prefix = new string(' ', 2 * intLevel);

        XmlNode xnoChild;
        string strValue = xnod.Value;
        if (strValue != null)
        {

            lbNodes.Items.Add(strValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap theAttributes = xnod.Attributes;
            foreach (XmlNode xnodWorking in theAttributes)
            {
            }

            if (xnod.HasChildNodes)
            {
                for (xnoChild = xnod.FirstChild; xnoChild != null; xnoChild = xnoChild.NextSibling)
                    AddWithChildren(xnoChild, intLevel + 1);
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
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgOctroi.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgOctroi_ItemCommand);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    
    
    /// <summary>
    /// Shows or hides the three pager controls and both export buttons together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
        
        
    }
    
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search always starts on the first page, and the saved page index is reset to
        // match.
        dgOctroi.CurrentPageIndex = 0;
        Session["OctroiZonePgIndex"] = 0;
        Search();
        this.btnSelectedRecord.Visible = true;

    }

    public void Search()
    {
        // The saved criteria are cleared before GetFilterString runs, so Export_Click uses the
        // criteria of this search.
        Session.Remove("OctroiZoneCriteria");
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string name="";
        string alias="";
        name=txtOctroiZoneName.Text;
        alias=txtOctroiZoneAlias.Text;
        string group="OCTROIZONE";
        DataSet ds = brands.Search(connectionString, name, alias, group);
        dgOctroi.DataSource = ds.Tables["subgroupmaster"];

        // DataBind uses the CurrentPageIndex set by the caller, which is how the navigator
        // handlers move between pages.
        dgOctroi.DataBind();
        objGen.GetFilterString(name, alias, "OctroiZoneCriteria");
        if (dgOctroi.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Stored for the export handlers, which read the DataSet from the session and do not query
        // again.
        Session["ds"] = ds;


    }
    
    private void dgOctroi_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Only the "Add" command acts; it writes a script that opens AddNew.aspx in a small popup,
        // passing the row's command argument as ID.
        if (e.CommandName == "Add")
        {

            string URL;
            URL = "AddNew.aspx?Group=OCTROIZONE&ID=" + e.CommandArgument;
            string s = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=280,top=220');mywin.location.href='" + URL + "';mywin.focus();</script>";
            Response.Write(s);

        }
    }
    
    private void btReset_Click(object sender, System.EventArgs e)
    {
        this.txtOctroiZoneAlias.Text = "";
        this.txtOctroiZoneName.Text = "";
        dgOctroi.DataSource = null;
         dgOctroi.DataBind();
        this.navigatorsetting(false);
        this.btnSelectedRecord.Visible = false ;
    }
    
    /// <summary>
    /// The three navigator handlers are the same. Each sets the page from the command argument,
    /// queries again, then saves page index, page count and rows on the page. Session["Pages"] is
    /// page count times rows on that page. Example: on the last of 3 pages with 5 rows, Pages = 3 ×
    /// 5 = 15.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOctroi.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        Session["OctroiZonePgIndex"] = dgOctroi.CurrentPageIndex;
        Session["OctroiZonePgCount"] = dgOctroi.PageCount;
        Session["OldDataSet"] = dgOctroi.Items.Count;
        PageCount = Convert.ToInt32(Session["OctroiZonePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOctroi.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        Session["OctroiZonePgIndex"] = dgOctroi.CurrentPageIndex;
        Session["OctroiZonePgCount"] = dgOctroi.PageCount;
        Session["OldDataSet"] = dgOctroi.Items.Count;
        PageCount = Convert.ToInt32(Session["OctroiZonePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOctroi.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        Session["OctroiZonePgIndex"] = dgOctroi.CurrentPageIndex;
        Session["OctroiZonePgCount"] = dgOctroi.PageCount;
        Session["OldDataSet"] = dgOctroi.Items.Count;
        PageCount = Convert.ToInt32(Session["OctroiZonePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export ExportClass = new Export();
        string tbOut = "";
        string strFilename = string.Empty ;
        string strPath = string.Empty;
        string strUrl = string.Empty;
        // The name joins the user name with a timestamp such as 2024Mar05093015 ("hh" is a 12-hour
        // clock), so exports differ by user and second.
        strFilename = Session["UserName"] + "_OctriZoneMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(strFilename);
        // Any file with that name is deleted first, because AppendText would add to an existing
        // file.
        if (File.Exists(strPath))
            File.Delete(strPath);
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        
        tbOut = ExportClass.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["OctroiZoneCriteria"], "", "", (DataSet)Session["ds"], true, true);
       
        StreamWriter sw;
        sw = File.AppendText(strPath);
        sw.WriteLine(tbOut);
        sw.Close();
        bool blnexcel;
        // Throws if Session["IsExcel"] is missing; only "True"/"False" text parses.
        blnexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnexcel)
        {
            objGen.SaveAsExcel(strPath);
        }
        strUrl = "<script language=JavaScript>window.open('" + strFilename + "','OctroiZoneMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script that opens the file is registered once per key, so it is not added twice in
        // one response.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strUrl);
        }
    }
    
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "OctroiZone.txt";
        string Header = "OctroiZone";
        string driverType = "text";
        Export clsExport = new Export();
        // The response is replaced by a text attachment, and Response.End stops the request after
        // the export is written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + driverType;
        string tbOut = "";
        tbOut = clsExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Header, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(tbOut);
        Response.End();

        this.Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Runs the search again with the current text boxes and then picks a page from the session
    /// values. Fewer rows than a page goes to page 0. A saved index below the last page is kept. On
    /// the last page with a row count that fills whole pages, the index steps back one page unless
    /// the count still equals Session["Pages"].
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string name = "";
        string alias = "";
        name = txtOctroiZoneName.Text;
        alias = txtOctroiZoneAlias.Text;
        string group = "OCTROIZONE";
        DataSet ds = brands.Search(connectionString, name, alias, group);
        dgOctroi.DataSource = ds.Tables["subgroupmaster"];
        Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PageIndex = Convert.ToInt32(Session["OctroiZonePgIndex"]);
        int intRowCount = Convert.ToInt32(Session["RowCount"]);
        int OctroiZonePgCount = Convert.ToInt32(Session["OctroiZonePgCount"]);
        // PgCount is the index of the last page from the most recent navigation.
        int PgCount = OctroiZonePgCount - 1;
        int PageDiff;
        // A page size of 0 gives PageDiff 0 and avoids dividing by zero.
        if (intRowCount == 0)
            PageDiff = 0;
        else
            PageDiff = SessiondsSELECT % intRowCount;
        int Pages = Convert.ToInt32(Session["Pages"]);
        if (SessiondsSELECT < intRowCount)
        {
            dgOctroi.CurrentPageIndex = 0;
            dgOctroi.DataBind();
        }
        else if (PageIndex < PgCount)
        {
            dgOctroi.CurrentPageIndex = Convert.ToInt32(Session["OctroiZonePgIndex"]);
            dgOctroi.DataBind();
        }
        else
        {
            // Example with a page size of 10, on saved page index 2 of 3, and Pages = 30: 30 rows
            // gives 30 % 10 = 0 and equals Pages, so the index stays 2. 20 rows also gives 0 but
            // is not 30, so the index moves to 1.
            if (PageDiff == 0)
            {
                int chkPgIndex = PageIndex - 1;
                if (chkPgIndex < 0)
                {
                    dgOctroi.CurrentPageIndex = Convert.ToInt32(Session["OctroiZonePgIndex"]);
                    dgOctroi.DataBind();
                }
                else
                {
                    if (SessiondsSELECT == Pages)
                    {
                        dgOctroi.CurrentPageIndex = PageIndex;
                        dgOctroi.DataBind();
                        Session["OctroiZonePgIndex"] = dgOctroi.CurrentPageIndex;
                    }
                    else
                    {
                        dgOctroi.CurrentPageIndex = PageIndex - 1;
                        dgOctroi.DataBind();
                        Session["OctroiZonePgIndex"] = dgOctroi.CurrentPageIndex;
                    }
                }
            }
            else
            {
                dgOctroi.CurrentPageIndex = Convert.ToInt32(Session["OctroiZonePgIndex"]);
                dgOctroi.DataBind();
            }
        }


        if (dgOctroi.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        Session["ds"] = ds;
    }
}
