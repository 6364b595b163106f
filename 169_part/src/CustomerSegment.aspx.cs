/*
 * Runs a customer-segment search page. A search by name and alias fills a paged grid and keeps the
 * result DataSet in session, so the three pagers, the select-record refresh and both exports can
 * rebind or export it without searching again. Page_Load reads the user's role-access XML into a
 * list box on every request and enables the export buttons when matching entries appear. Paging
 * state is shared through session keys (page index, page count, rows on the shown page and their
 * product). btnSelectedRecord_Click reads these back to choose a page that still exists after the
 * data changes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.IO;

public class CustomerSegment : System.Web.UI.Page
{
    /// <summary>
    /// Source of the search results; every search here passes the fixed group "CUSTOMERSEGMENT"
    /// along with the name and alias filters.
    /// </summary>
    private Brands customerSegment = new Brands();
    /// <summary>
    /// Used both for the Excel export and for logging exceptions caught in the handlers.
    /// </summary>
    private Export exp = new Export();
    private GenClass objGen = new GenClass();

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid grdCustomerSegment;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private string connectionString;
    private String Name;
    private String Alias;
    /// <summary>
    /// Scratch values filled by the pager handlers; their product goes to Session["Pages"].
    /// btnSelectedRecord_Click declares a local PageCount that hides this field.
    /// </summary>
    private int Oldds, PageCount;
    // Type of subgroup, i.e. 'CustomerSegment'
    private String Group;
    private string strLoginId;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through the generated postback
        // reference, so the server still learns which button raised the event while repeat clicks
        // are blocked.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

		// Fields do not survive between requests, so the connection string and login id are read
		// again on every load, postbacks included.
		connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];

        if (Page.IsPostBack == false)
        {
            //Navigator will get disabled on start.
            navigatorSetting(false);

            //this code will keep the page on first record
            int PgRowCount = Convert.ToInt32(Session["RowCount"]);
            if (PgRowCount > 0)
            {

                grdCustomerSegment.AllowPaging = true;
                grdCustomerSegment.PageSize = PgRowCount;


            }
            else
            {
                grdCustomerSegment.AllowPaging = false;
            }
        }

        // The file name is the login id followed by RoleAccess.XML inside treeimgs; a missing or
        // malformed file throws here, and this method does not catch it.
        XmlTextReader xmlreader = new XmlTextReader(
            System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(xmlreader);
        xmlreader.Close();
        XmlNode objRootXmlNode = doc.DocumentElement;
        // Walks the whole document from the root at level 1, filling lbNodes before the checks
        // below read it.
        AddWithChildren(objRootXmlNode, 1);

        // Matching uses the item text exactly and is case-sensitive; any other entries are
        // ignored.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "CustomerSegment - ExportToExcel":
                    Export.Enabled = true;
                    break;

                case "CustomerSegment - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Depth-first walk in document order. Element nodes have a null Value, so only their text,
    /// CDATA or comment children are added, and attributes are never added. For example, an element
    /// holding the text "CustomerSegment - ExportToExcel" adds exactly that one item.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPrefix = new string(' ', intLevel * 2);


        if (xnod.Value != null)
        {
            string nodeValue = xnod.Value;
            lbNodes.Items.Add(nodeValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlNamedNodeMap colNodeAtt = xnod.Attributes;
            foreach (XmlNode xnodAtt in colNodeAtt)
            {
                string strValue = xnodAtt.Value;


            }
            // Children are visited from FirstChild along NextSibling, so the list keeps document
            // order; only element nodes are descended into.
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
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
        this.grdCustomerSegment.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdCustomerSegment_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // Drops the old criteria before the new search; Export_Click later passes this key's value
        // to the Excel export.
        Session.Remove("CustomerSegmentCriteria");

        Name = txtName.Text;
        Alias = txtAlias.Text;
        // Type of subgroup, i.e. 'CUSTOMERSEGMENT'

        Group = "CUSTOMERSEGMENT";

        grdCustomerSegment.DataSource = customerSegment.Search(connectionString, Name, Alias, Group);
        // A new search always starts on page 0, and the session index is reset to match so
        // btnSelectedRecord_Click does not reuse an index from the previous result.
        grdCustomerSegment.CurrentPageIndex = 0;
        Session["CustClassPgIndex"] = 0;
        grdCustomerSegment.DataBind();

        objGen.GetFilterString(Name, Alias,"CustomerSegmentCriteria");

        // The select button is shown after any search, even one with no rows.
        btnSelectedRecord.Visible = true;


        // Show the navigator only when the search returned rows.
        if (grdCustomerSegment.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Stored as the DataSet that the pagers rebind and the exports cast back to DataSet.
        Session["ds"] = customerSegment.Search(connectionString, Name, Alias, Group);
    }

    private void grdCustomerSegment_ItemCommand(object source,
        System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Any command from a grid row opens AddNew.aspx in a popup named AddNew, with the group
        // and the row's command argument as ID in the query string; the script is written straight
        // into the response.
        string path = "AddNew.aspx?Group=CUSTOMERSEGMENT&ID=" + e.CommandArgument + "";

        string js = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + path +
            "';mywin.focus();</script>";

        Response.Write(js);
    }

        private void txtName_TextChanged(object sender, System.EventArgs e)
        {
      
        }


    /// <summary>
    /// The three pager handlers run the same steps. Each sets the page from the command argument,
    /// rebinds from Session["ds"] and saves the index, page count and shown row count to session.
    /// ErrorLocation and ErrorPosition record progress, and an exception is logged instead of
    /// shown.
    /// </summary>
    private void dgLeftNav_Command(Object sender,CommandEventArgs e)
    {
    try
    {
    Session["ErrorLocation"]="CustomerSegment, dgLeftNav_Command Function";
    Session["ErrorPosition"]="Before DataBinding";
    // The unboxing cast needs the navigator to send a boxed int; anything else throws
    // InvalidCastException, which is caught and logged below.
    grdCustomerSegment.CurrentPageIndex= (int)e.CommandArgument;
    grdCustomerSegment.DataSource= Session["ds"];
    grdCustomerSegment.DataBind();

    Session["ErrorPosition"]="After DataBinding";
    Session["CustClassPgIndex"]=grdCustomerSegment.CurrentPageIndex;
    Session["CustClassPgCount"]=grdCustomerSegment.PageCount;
    // This is the number of rows on the page just shown, not the total, so on a short last page it
    // is below the page size.
    Session["OldDataSet"]=grdCustomerSegment.Items.Count;

    PageCount= Convert.ToInt32(Session["CustClassPgCount"]);
    Oldds=Convert.ToInt32(Session["OldDataSet"]);
    // Example: three pages with 4 rows on the shown last page gives 12, not the total row count;
    // btnSelectedRecord_Click compares the new total against this.
    Session["Pages"]=PageCount * Oldds;
    Session["ErrorPosition"]="After Storing To Session";
    }
    catch(Exception ex)
    {
    exp.WriteToLog("CustomerSegment, dgLeftNav_Command Function", ex.ToString());
    }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the logged location text differs.
    /// </summary>
    private void dgCenterNav_Command(Object sender,CommandEventArgs e)
    {
    try
    {
    Session["ErrorLocation"]="CustomerSegment, dgCenterNav_Command Function";
    Session["ErrorPosition"]="Before DataBinding";
    grdCustomerSegment.CurrentPageIndex= (int)e.CommandArgument;
    grdCustomerSegment.DataSource= Session["ds"];
    grdCustomerSegment.DataBind();
    Session["ErrorPosition"]="After DataBinding";
    Session["CustClassPgIndex"]=grdCustomerSegment.CurrentPageIndex;
    Session["CustClassPgCount"]=grdCustomerSegment.PageCount;
    Session["OldDataSet"]=grdCustomerSegment.Items.Count;

    PageCount= Convert.ToInt32(Session["CustClassPgCount"]);
    Oldds=Convert.ToInt32(Session["OldDataSet"]);
    Session["Pages"]=PageCount * Oldds;
    Session["ErrorPosition"]="After Storing To Session";
    }
    catch(Exception ex)
    {
    exp.WriteToLog("CustomerSegment, dgCenterNav_Command Function", ex.ToString());
    }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the logged location text differs.
    /// </summary>
    private void dgRightNav_Command(Object sender,CommandEventArgs e)
    {
    try
    {
    Session["ErrorLocation"]="CustomerSegment, dgRightNav_Command Function";
    Session["ErrorPosition"]="Before DataBinding";
    grdCustomerSegment.CurrentPageIndex= (int)e.CommandArgument;
    grdCustomerSegment.DataSource= Session["ds"];
    grdCustomerSegment.DataBind();
    Session["ErrorPosition"]="After DataBinding";
    Session["CustClassPgIndex"]=grdCustomerSegment.CurrentPageIndex;
    Session["CustClassPgCount"]=grdCustomerSegment.PageCount;
    Session["OldDataSet"]=grdCustomerSegment.Items.Count;

    PageCount= Convert.ToInt32(Session["CustClassPgCount"]);
    Oldds=Convert.ToInt32(Session["OldDataSet"]);
    Session["Pages"]=PageCount * Oldds;
    Session["ErrorPosition"]="After Storing To Session";
    }
    catch(Exception ex)
    {
    exp.WriteToLog("CustomerSegment, dgRightNav_Command Function", ex.ToString());
    }
    }

    /// <summary>
    /// Shows or hides the three pagers and both export buttons together; their Enabled state is set
    /// separately from role access in Page_Load.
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
	/// Clears the filters and grid and hides the pager, export and select buttons; Session["ds"]
	/// and the saved criteria are left in place.
	/// </summary>
	private void btnReset_Click(object sender, System.EventArgs e)
        {
        txtName.Text="";
        txtAlias.Text="";
        grdCustomerSegment.DataSource=null;
        grdCustomerSegment.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible=false;
        }

    /// <summary>
    /// Writes the Excel export text to a file in the application folder named from the user name
    /// and the current time. When Session["IsExcel"] is true the file goes through SaveAsExcel, and
    /// a startup script then opens it in a new window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
        {
        string contents = "";
        string path, filename, js;
        filename = "";

        // MMM gives the month abbreviation and hh is the 12-hour clock with no AM/PM marker.
        filename=(string)Session["UserName"] + "_" + "CustomerSegmentMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        path = Server.MapPath(filename);

        // The old file must go first because File.AppendText would otherwise add to its existing
        // contents.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // Passes the CompName setting, a heading from the current page's file name, the saved
        // criteria and the session DataSet; if no search has run, the cast yields null.
        contents = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path),1), (string)Session["CustomerSegmentCriteria"], "", "", (DataSet)Session["ds"], true, true);

        StreamWriter sw = File.AppendText(path);
        sw.WriteLine(contents);
        sw.Close();

        // Session["IsExcel"] must be set, since a missing key throws on ToString, and its text
        // must parse as a boolean.
        if (Convert.ToBoolean(Session["IsExcel"].ToString()) == true)
        {
            objGen.SaveAsExcel(path);

        }

        js = "<script language=JavaScript>window.open('" + filename +
            "','CustomerSegmentMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The check keeps a second script from being registered under the same key in one
        // response.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", js);
        }
    }

    /// <summary>
    /// Sends the text export as a download named CustomerSegment.txt rather than writing a file.
    /// The response is cleared, an attachment header and the content type application/vnd.text are
    /// set, and the contents are written. Response.End finishes the request so no page markup
    /// follows.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
        {
        string filename,title,extension,contents;
        filename="CustomerSegment.txt";
        title="Customer Class";
        extension="text";

        Export expObj =new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + extension;

        // Unlike the Excel export, no criteria text is passed and the title is fixed.
        contents =expObj.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], title,"","","", (DataSet)Session["ds"], true, true);

        Response.Write(contents);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
        }

        /*
         * This Event Gets Raised When Someone Clicks On Select Button
        */
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
    // Re-runs the search with the current text boxes and binds the grid to a page index that still
    // exists in the new result, using the page state saved by the search and pager handlers. The
    // navigator is then shown or hidden, and the fresh result replaces Session["ds"].
    try
    {
    Session["ErrorLocation"]="CustomerSegment Class, BtnSelectedRecord_Click";
    Name = txtName.Text;
    Alias = txtAlias.Text;

    // Type of subgroup, i.e. 'CUSTOMERSEGMENT'
    Group = "CUSTOMERSEGMENT";

    Session["ErrorPosition"]="Before Creating DataSet Object";

    DataSet tmpDs = customerSegment.Search(connectionString, Name, Alias, Group);
    
    Session["ErrorPosition"]="After Creating DataSet Object";

    // The result must contain a table named subgroupmaster, or the Rows access below throws and
    // the exception is caught and logged.
    grdCustomerSegment.DataSource = tmpDs.Tables["subgroupmaster"];
    Session["ErrorLocation"]="After Setting DataSet To GrdCustomer DataGrid DataSource";
    Session["SessiondsSELECT"]=tmpDs.Tables["subgroupmaster"].Rows.Count;

    int ds = Convert.ToInt32(Session["SessiondsSELECT"]);
    int CurrentPage = Convert.ToInt32(Session["CustClassPgIndex"]);
    int PageSize = Convert.ToInt32(Session["RowCount"]);
    int PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
    // LastIndex is -1 until a pager click has stored a page count, since btnSearch_Click does not
    // store one.
    int LastIndex = PageCount-1;
    int rem;
    if (PageSize==0)
    {
    rem=0;
    }
    else
    {
    // rem is the row count of a partial last page, 0 when the total fills whole pages or paging is
    // off.
    rem = ds % PageSize;
    }
    int Pages =Convert.ToInt32(Session["Pages"]);
    // Last valid page index for the new total. Example: 25 rows at 10 per page gives (24)/10 = 2,
    // so pages 0 to 2; an empty result gives 0.
    int NewLastIndex = (PageSize==0 || ds==0) ? 0 : (ds-1)/PageSize;

    // Fewer rows than one page means only page 0 exists.
    if(ds<PageSize)
    {
    grdCustomerSegment.CurrentPageIndex=0;
    grdCustomerSegment.DataBind();
    }
    else
    {
    if(CurrentPage<LastIndex)
    {
    // Keeps the saved page but clamps it when the result shrank; saved page 4 with 25 new rows at
    // 10 per page lands on page 2.
    grdCustomerSegment.CurrentPageIndex=Math.Min(CurrentPage, NewLastIndex);
    grdCustomerSegment.DataBind();
    }
    else
    {
    if(rem==0)
    {
    int lastpage= CurrentPage-1;
    // lastpage below 0 means the saved page was 0, which is kept.
    if (lastpage<0)
    {			
    grdCustomerSegment.CurrentPageIndex=Convert.ToInt32(Session["CustClassPgIndex"]);
    grdCustomerSegment.DataBind();
    }
    else
    {
    // Pages is the old page count times the rows on the page last shown. Example at 10 per page
    // with three full pages: Pages is 30, so a new total of 30 keeps page 2. A total of 20 falls
    // through to page min(1, 1) = 1.
    if(ds==Pages)
    {	
    grdCustomerSegment.CurrentPageIndex=Math.Min(CurrentPage, NewLastIndex);
    grdCustomerSegment.DataBind();
    Session["CustClassPgIndex"]=grdCustomerSegment.CurrentPageIndex;
    }
    else
    {
    grdCustomerSegment.CurrentPageIndex=Math.Min(CurrentPage-1, NewLastIndex);
    grdCustomerSegment.DataBind();			
    Session["CustClassPgIndex"]=grdCustomerSegment.CurrentPageIndex;
    }
    }
    }
    else
    {
    // With a partial last page the saved page still exists unless the result shrank, so it is only
    // clamped.
    grdCustomerSegment.CurrentPageIndex=Math.Min(CurrentPage, NewLastIndex);
    grdCustomerSegment.DataBind();
    }
    }
    }

    // Show the navigator only when the grid has rows.
    if (grdCustomerSegment.Items.Count != 0)
        {
        navigatorSetting(true);
        }
    else
        {
        navigatorSetting(false);
        }

    Session["ErrorLocation"]="Before Setting DataSet To Session";
    // Stored after binding, so the pagers continue from the result just shown.
    Session["ds"] = customerSegment.Search(connectionString, Name, Alias, Group);
    Session["ErrorLocation"]="After Setting DataSet To Session";
    }
    catch(Exception ex)
    {
    // Failures are only logged; the user sees no message and the grid may be left unbound.
    exp.WriteToLog("CustomerSegment Class, BtnSelectedRecord_Click", ex.ToString());
    }
    }
}
