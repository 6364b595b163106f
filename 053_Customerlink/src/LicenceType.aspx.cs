/*
 * Serves a licence-type search page in which the two filter boxes feed a query whose rows bind to
 * a paged grid and are cached in session for the exports. On every request it also loads a
 * per-login role-access XML file and flattens its node values into a list box. Those values switch
 * on the Excel and text export buttons when matching entries are present. The grid's own pager and
 * the three navigator controls rerun the search for the chosen page and store paging figures in
 * session. The selected-record handler later reads those figures to decide which page to show
 * after querying again.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;
using System.Web.Security;

public partial class LicenceType : System.Web.UI.Page
{
    private void Page_Load(object sender, System.EventArgs e)
    {

        // Each button disables itself in the browser and then posts back through the generated
        // postback reference, so the server click event still fires even though a disabled button
        // would not submit itself.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, ""));
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, ""));

        // Read on every request, including postbacks, because the role-access file name below is
        // built from it.
        strLoginId = (string)Session["LoginId"];
        if (IsPostBack == false)
        {
            // First visit only: navigators and export buttons stay hidden until a search returns
            // rows.
            navigatorsetting(false);
            int iRow;
            // Convert.ToInt32 turns a missing session value into 0, which turns paging off; a
            // RowCount of 20 gives pages of 20 rows.
            iRow =Convert.ToInt32(Session["RowCount"]);
            if (iRow > 0)
            {
                dgLicenceType.AllowPaging = true;
                dgLicenceType.PageSize = iRow;
            }
            else
            {
                dgLicenceType.AllowPaging = false;
            }
        }

        // Load the XML from the file
        XmlTextReader xReader;
        xReader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML") );
                                            
        // Whitespace-only nodes are skipped, so indentation in the file never becomes an
        // empty-looking list item.
        xReader.WhitespaceHandling = WhitespaceHandling.None;

        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(xReader);

        // The document is fully loaded into xDoc, so the reader can be closed before the tree is
        // walked.
        xReader.Close();

        // Get the root element
        XmlNode xNod = xDoc.DocumentElement;

        // Recursively add all node values to the list box
        AddWithChildren(xNod, 1);

        // Matching is on the whole item text, exact and case-sensitive; any other entry falls
        // through to default and changes nothing.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "LicenceType - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "LicenceType - ExportToText":
                    Text.Enabled = true;
                    break;
                default:
                    break;

            }
        }
    }

    /// <summary>
    /// Depth-first walk that adds the Value of each visited node to lbNodes. Element nodes have a
    /// null Value, so only text, CDATA, comment and similar nodes contribute. For example,
    /// &lt;a&gt;LicenceType - ExportToExcel&lt;/a&gt; adds that text as one item. Recursion only
    /// descends through elements, and attribute values are never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);

        if (xnod.Value!=null)
        {
            string attr = xnod.Value;
            lbNodes.Items.Add(attr);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            foreach (XmlNode xEachNod in xnod.Attributes)
            {
                XmlNode xEachAttr = xEachNod;
            }
            // Add the node's children
            if (xnod.HasChildNodes)
            {
                // The parameter itself is reused as the sibling cursor, so it is null when the
                // loop ends and must not be relied on afterwards.
                for (xnod = xnod.FirstChild; xnod != null; xnod = xnod.NextSibling)
                    AddWithChildren(xnod, intLevel + 1);
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so Page_Load and the control handlers are
    /// attached before the Load event is raised.
    /// </summary>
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
        this.dgLicenceType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgLicenceType_ItemCommand);
        this.dgLicenceType.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgLicenceType_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion
    /// <summary>
    /// brands runs the licence-type query used by Search and btnSelectedRecord_Click; objGen
    /// supplies the criteria text, the page heading and the Excel conversion.
    /// </summary>
    Brands brands = new Brands();
    GenClass objGen = new GenClass();
    /// <summary>
    /// A new search always starts on the first page, both in the grid and in the session value read
    /// by btnSelectedRecord_Click.
    /// </summary>
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        dgLicenceType.CurrentPageIndex = 0;
        Session["LicenceTypePgIndex"] = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// The three navigators and both export buttons are shown or hidden together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }
    
    #region Search
    /// <summary>
    /// Export_Click reads its criteria text from session key LicTypeCriteria, which is removed here
    /// before GetFilterString is called with that key.
    /// </summary>
    public void Search()
    {
        Session.Remove("LicTypeCriteria");
        
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strLicenceCode,strLicenceType,Filter;
        strLicenceCode = txtLicenceType.Text;
        strLicenceType = txtAlias.Text;
        Filter = "LICENCETYPE";
        // The query is restricted to group LICENCETYPE, and rows are read from the subgroupmaster
        // table of the returned DataSet.
        DataSet objDs = brands.Search(connectionString, strLicenceCode,strLicenceType,"LICENCETYPE");
        dgLicenceType.DataSource = objDs.Tables["subgroupmaster"];
        dgLicenceType.DataBind();
        objGen.GetFilterString(strLicenceCode, strLicenceType, "LicTypeCriteria");
        // Items.Count counts only the rows on the current page, so zero here means nothing to show
        // on this page.
        if (dgLicenceType.Items.Count == 0)
        {
            navigatorsetting(false);
        }
        else
        {
            navigatorsetting(true);
        }
        // The whole DataSet is cached so that both exports can use it without querying again.
        Session["ds"] = objDs;
    }
    #endregion

    private void dgLicenceType_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        //When the user clicks the Add new link on the datagrid, AddNew.aspx is opened in a popup window.

        if (e.CommandName == "Add")
        {
            string strQuerystring;
            // With a command argument of 5, the popup opens AddNew.aspx?Group=LICENCETYPE&ID=5.
            strQuerystring = "AddNew.aspx?Group=LICENCETYPE&ID=" + e.CommandArgument;
            string strScript;
            strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href='" + strQuerystring + "';" + "mywin.focus();</script>";
            // Response.Write puts the script into the response ahead of the rendered page, so the
            // popup opens as soon as the browser reads it.
            Response.Write(strScript);
        }
    }

    /// <summary>
    /// The grid keeps no rows between postbacks, so changing the page reruns the query; unlike the
    /// navigator handlers, this path stores no paging figures in session.
    /// </summary>
    private void dgLicenceType_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgLicenceType.CurrentPageIndex = e.NewPageIndex;
        Search();
    }

    /// <summary>
    /// Clears the filters, grid and buttons; the session DataSet and the paging keys are left
    /// untouched.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtLicenceType.Text = "";
        dgLicenceType.DataSource = null;
        dgLicenceType.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// The command argument must be a boxed int or the cast throws. After rebinding, the handler
    /// stores the page index, page count and rows on this page, and sets Pages to count × rows. For
    /// example, with a page size of 10 and 25 rows, page index 1 gives 3 × 10 = 30 and page index 2
    /// gives 3 × 5 = 15.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgLicenceType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["LicenceTypePgIndex"] = dgLicenceType.CurrentPageIndex;
        Session["LicenceTypePgCount"] = dgLicenceType.PageCount;
        Session["OldDataSet"] = dgLicenceType.Items.Count;
        PageCount = Convert.ToInt32(Session["LicenceTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgLicenceType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["LicenceTypePgIndex"] = dgLicenceType.CurrentPageIndex;
        Session["LicenceTypePgCount"] = dgLicenceType.PageCount;
        Session["OldDataSet"] = dgLicenceType.Items.Count;
        PageCount = Convert.ToInt32(Session["LicenceTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgLicenceType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["LicenceTypePgIndex"] = dgLicenceType.CurrentPageIndex;
        Session["LicenceTypePgCount"] = dgLicenceType.PageCount;
        Session["OldDataSet"] = dgLicenceType.Items.Count;
        PageCount = Convert.ToInt32(Session["LicenceTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #region Export
    private void Export_Click(object sender, EventArgs e)
    {
        Export export = new Export();
        string strBuilder = "";
        string strFileName;
        string strFilePath = string.Empty;
        string strScript = string.Empty;
        // The name is the session user name, _LicenceTypeMaster_ and a timestamp with a 12-hour
        // hour field (hh), mapped into the application folder.
        strFileName = (string)Session["UserName"] + "_LicenceTypeMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFilePath = Server.MapPath(strFileName);
        if (System.IO.File.Exists(strFilePath))
        {
            System.IO.File.Delete(strFilePath);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strBuilder = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(this.Request.Path), 1), (string)Session["LicTypeCriteria"],"","",(DataSet)Session["ds"], true, true);
        // Because any old file of that name was deleted above, the append writes into a fresh
        // file.
        System.IO.StreamWriter sw = System.IO.File.AppendText(strFilePath);
        sw.WriteLine(strBuilder);
        sw.Close();
        bool boolIsExcel;
        // The IsExcel flag must be present in session, because ToString on a missing value throws;
        // when it is true, the written file is passed to SaveAsExcel.
        boolIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (boolIsExcel == true)
        {
            objGen.SaveAsExcel(strFilePath);
        }
        strScript = "<script language=JavaScript>window.open('" + strFileName + "','LicenceTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The key check registers the open-window script at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }
    #endregion

    #region Text
    /// <summary>
    /// Streams the cached DataSet as the attachment LicenceType.txt, replacing the page output;
    /// Response.End stops further page processing.
    /// </summary>
    private void Text_Click(object sender, EventArgs e)
    {
        string strFileName;
        strFileName = "LicenceType.txt";
        string strFilter;
        strFilter = "Licence Type";

        string strFileFormat = "text";
        Export export = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strFileFormat;
        string strBuilder = "";
        strBuilder = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strFilter, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strBuilder);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion
    /// <summary>
    /// Queries again and chooses which page to show from the paging figures the navigator handlers
    /// left in session. With fewer rows than a page, it shows page 0. If the stored index is before
    /// the last page, it is kept. When the row count is an exact multiple of the page size, index 0
    /// is kept, a count equal to Pages keeps the index, and otherwise the page steps back one. Any
    /// other case keeps the stored index.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strLicenceCode, strLicenceType, Filter;
        strLicenceCode = txtLicenceType.Text;
        strLicenceType = txtAlias.Text;
        Filter = "LICENCETYPE";
        DataSet objDs = brands.Search(connectionString, strLicenceCode, strLicenceType, "LICENCETYPE");
        dgLicenceType.DataSource = objDs.Tables["subgroupmaster"];
        Session["SessiondsSELECT"] = (objDs.Tables["subgroupmaster"]).Rows.Count;
        int intRowsAffected = Convert.ToInt32(Session["SessiondsSELECT"]);
        int intPgIndex = Convert.ToInt32(Session["LicenceTypePgIndex"]);
        int intPageSize = Convert.ToInt32(Session["RowCount"]);
        int intPgCount = Convert.ToInt32(Session["LicenceTypePgCount"]);
        // PageNo is the last page index from the page count recorded by the last navigator
        // command, not from the fresh result.
        int PageNo = intPgCount - 1;
        int intModValue;
        // Paging off (page size 0) would make the modulo divide by zero, so the remainder is
        // forced to 0.
        if (intPageSize == 0)
        {
            intModValue = 0;
        }
        else
        {
            intModValue = intRowsAffected % intPageSize;
        }
        int intPages = Convert.ToInt32(Session["Pages"]);
        if (intRowsAffected < intPageSize)
        {
            dgLicenceType.CurrentPageIndex = 0;
            dgLicenceType.DataBind();
        }
        else if (intPgIndex < PageNo)
        {
            dgLicenceType.CurrentPageIndex = Convert.ToInt32(Session["LicenceTypePgIndex"]);
            dgLicenceType.DataBind();
        }
        else if (intModValue == 0)
        {
            int currentPgIndex = intPgIndex - 1;
            if (currentPgIndex < 0)
            {
                dgLicenceType.CurrentPageIndex = Convert.ToInt32(Session["LicenceTypePgIndex"]);
                dgLicenceType.DataBind();
            }
            else if (intRowsAffected == intPages)
            {
                dgLicenceType.CurrentPageIndex = intPgIndex;
                dgLicenceType.DataBind();
                Session["LicenceTypePgIndex"] = dgLicenceType.CurrentPageIndex;
            }
            else
            {
                // Example: page size 10, Pages 30 recorded on index 2 of 3, and now 20 rows. 20 %
                // 10 is 0 and 2 is not below 2, and 20 differs from 30, so the page moves back to
                // index 1.
                dgLicenceType.CurrentPageIndex = intPgIndex - 1;
                dgLicenceType.DataBind();
                Session["LicenceTypePgIndex"] = dgLicenceType.CurrentPageIndex;
            }
        }
        else
        {
            dgLicenceType.CurrentPageIndex = Convert.ToInt32(Session["LicenceTypePgIndex"]);
            dgLicenceType.DataBind();
        }

        if (dgLicenceType.Items.Count == 0)
        {
            navigatorsetting(false);
        }
        else
        {
            navigatorsetting(true);
        }
        Session["ds"] = objDs;
    }
    protected void dgLicenceType_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// connectionString is set by Search and btnSelectedRecord_Click; Oldds and PageCount only
    /// carry values inside the navigator handlers; strLoginId is set in Page_Load.
    /// </summary>
    private string connectionString;
    private int Oldds;
    private int PageCount;
    private string strLoginId; 
}
