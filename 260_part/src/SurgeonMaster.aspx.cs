/*
 * Code-behind for a search page over surgeon records, limited to the areas mapped to the logged-in
 * user. The load handler reads a per-login XML file of role entries and uses it to enable the
 * Excel and text export buttons. Search builds a SQL query from the filter boxes and binds the
 * result to a paged grid. It keeps the full query text, the data set, page index, page count and
 * filter summary in session. The pager, refresh and export handlers all read those session values,
 * so Search must run first in each session before any of them has data to work with.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Xml;



public partial class SurgeonMaster : System.Web.UI.Page
{

    GenClass dmGen = new GenClass();	
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    /// <summary>
    /// Configured from the ConnectionString app setting; queries below pass that setting to the
    /// distributor search helper rather than using this object.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Set from the grid row command argument just before it is URL-encoded into the details page
    /// link.
    /// </summary>
    private string mv_Id; //to hold the id
    /// <summary>
    /// Item count of the currently shown grid page, copied back from session after a page change.
    /// </summary>
    private int Oldds;
    private int PageCount;
    private OdbcCommand cm;//To execute the sql statement
    /// <summary>
    /// Readable summary of the active filters, built by the Search handler as comma-separated
    /// entries and stored in session for the Excel export heading.
    /// </summary>
    string Criteria = "";
    private string strLoginId;
    private string strAreaId;
    private string areaViewId;
    
    
    
    //Executes when the page loads
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through an explicit postback
        // reference; a disabled button would not submit itself, so the script is needed to still
        // raise the server click event.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        // Set as a readonly attribute so the area name cannot be typed into the box in the
        // browser.
        txtAreaName.Attributes.Add("readonly", "readonly");

        // Login id also forms the name of the role-access XML file read below, so it must be
        // present for the page to load.
        strLoginId = (string)(Session["LoginId"]);
        strAreaId = (string)(Session["UserAreaID"]);

        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // A session RowCount of zero or less turns paging off and shows every row on one page;
            // otherwise it becomes the page size.
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = RowCount;
            }
            else
            {
                dgDistributors.AllowPaging = false;
            }
        }

        //To Display TreeImage
        XmlTextReader xmlreader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Whitespace-only nodes are dropped so they do not turn up as empty entries in lbNodes.
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(xmlreader);
        xmlreader.Close();
        XmlNode root = xmldoc.DocumentElement;
        // Fills lbNodes with every text value in the file, and the loop below checks those values
        // for the two export permissions.
        AddWithChildren(root, 1);
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Surgeon - ExportToExcel":
                    Export.Enabled = true;
                    continue;
                case "Surgeon - ExportToText":
                    Text.Enabled = true;
                    continue;
                default:
                    continue;
            }
        }

      

        //To Disable Back Button of Browser
        Response.Buffer = true;
        // An expiry in the past, an Expires of 0 and no-cache make the browser fetch the page
        // again rather than show a cached copy.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the XML tree depth-first and in document order, adding each node that has a non-null
    /// Value (such as text nodes) to lbNodes; element nodes themselves have a null Value and only
    /// recurse into their children.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPad = new string(' ', intLevel * 2);
        string st = xnod.Value;
        if (st != null)
        {
            lbNodes.Items.Add(st);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlNamedNodeMap nodeMap = xnod.Attributes;
            foreach (XmlNode attr in nodeMap)
            {
            }
            // Add child nodes
            if (xnod.HasChildNodes)
            {
                for (XmlNode nod = xnod.FirstChild; nod != null; nod = nod.NextSibling)
                {
                    AddWithChildren(nod, intLevel + 1);
                }
            }
        }
    }


    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit so they are in place before the Load event fires.
        InitializeComponent();
        base.OnInit(e);
    }
    /// <summary>
    /// This function contains the designer code for this Web Form. You should not use the code editor to modify its contents.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgDistributors.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributors_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    //Executes when the user clicks the Search button
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        Session.Remove("DistMasterCriteria");
        areaViewId = "";
        Criteria = "";
        // The chosen area id is also kept in session under areaViewId.
        areaViewId = txtAreaID.Text;
        Session["areaViewId"] = areaViewId;
        string strwhere = "";
        Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            if (txtName.Text != "")
            {
                // User input goes through EscapeSql before it is placed inside the quoted LIKE
                // pattern, so a name such as O'Neil becomes O''Neil.
                strwhere = strwhere + " and SurgeonMaster.SurgeonName Like '%" + EscapeSql(txtName.Text) + "%'";
                Criteria = Criteria + "SurgeonName Like " + txtName.Text + ",";
            }
            if (txtERPCode.Text != "")
            {
                strwhere = strwhere + " and SurgeonMaster.ERPCode Like '%" + EscapeSql(txtERPCode.Text) + "%'";
                Criteria = Criteria + "ERPCode Like " + txtERPCode.Text + ",";
            }
            if (txtAreaID.Text != "" && txtAreaName.Text != "")
            {

                // Filters on AreaParentId containing the chosen area id, and is applied only when
                // both the id and the displayed area name are filled in.
                strwhere = strwhere + " and AreaParentId like ('%" + EscapeSql(txtAreaID.Text) + "%')";
                Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
            }
            Session["ErrorPosition"] = "After Select Area";
            // The variable now becomes the whole query. The derived table usermultiarea holds
            // every area whose AreaParentId contains any area id mapped to the login in
            // UserAreaMapping, and the filter fragments built above are appended after the join
            // condition.
            strwhere = "SELECT DISTINCT SurgeonMaster.Id, SurgeonMaster.SurgeonNAME, SurgeonMaster.ERPCODE, ContactNo,EmailId, Area " +
                        "FROM SurgeonMaster," +
                        "(select areaid,area from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as a where AreaParentId like  '%' + a.UserAreaId + '%')  as usermultiarea " +
                        "Where SurgeonMaster.areaid=usermultiarea.areaid  " + strwhere;

            strwhere = strwhere + " Order by SurgeonNAME";


            // Saving the full query lets the refresh handler run the same search again without
            // reading the filter boxes.
            Session["whereClause"] = strwhere;
            // Reset to the first page because the new result set may have fewer pages than the
            // page being shown.
            dgDistributors.CurrentPageIndex = 0;

            dgDistributors.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strwhere);
            dgDistributors.DataBind();
            Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;
            // Pages is the item count of the current page times the page count; for example, 3
            // pages with 10 rows on the first page gives 30. The refresh handler compares it with
            // the new row count.
            Session["Pages"] = dgDistributors.PageCount * dgDistributors.Items.Count;

            if (dgDistributors.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            
            Session["ErrorPosition"] = "Before Search";
            // The bound data set is kept in session for the pager handlers and both exports.
            Session["ds"] = dgDistributors.DataSource;
            if (Criteria != "")
            {
                // Drops the trailing comma, so "SurgeonName Like smith,ERPCode Like 12," becomes
                // "SurgeonName Like smith,ERPCode Like 12".
                Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
            }
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SurgeonMaster.aspx.cs :fillCombo()", Ex.ToString());
        }
    }

    /// <summary>
    /// Rebinds from the session data set instead of querying again, so paging shows the rows from
    /// the last search or refresh.
    /// </summary>
    private void BindGrid()
    {
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();
    }
    //Executes when the user clicks the ResetControls button
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtERPCode.Text = "";
        txtName.Text = "";
        // Binding a null source clears the grid rows.
        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
        txtAreaName.Text = "";
        txtAreaID.Text = "";
    }

    /// <summary>
    /// The three pager handlers are identical: the command argument is the target page index, and
    /// after rebinding they update the page index, page count, current page item count and their
    /// product in session.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        int newPageIndex = 0;
        newPageIndex = (int)e.CommandArgument;
        dgDistributors.CurrentPageIndex = newPageIndex;
        BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        int newPageIndex = 0;
        newPageIndex = (int)e.CommandArgument;
        dgDistributors.CurrentPageIndex = newPageIndex;
        BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        int newPageIndex = 0;
        newPageIndex = (int)e.CommandArgument;
        dgDistributors.CurrentPageIndex = newPageIndex;
        BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, and turns null into
    /// an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string Col, strExport;
        string strFileName = String.Empty;
        string strPath = String.Empty;
        string popUpPath = String.Empty;
        // The file name joins the session user name with a timestamp in the yyyyMMMddhhmmss
        // format. Any older file with the same path is deleted before the new text is appended.
        strFileName = Session["UserName"] + "_SurgeonMaster_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(strFileName);
        if (File.Exists(strPath))
        {
            File.Delete(strPath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // Builds the export text from the company name, the page heading, the filter summary and
        // the session data set.
        Col = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], dmGen.getPageHeading(Path.GetFileName(Request.Path.ToString()), 1), (string)Session["DistMasterCriteria"],
               "", "", (DataSet)Session["ds"], true, true);
        StreamWriter myFile = File.AppendText(strPath);
        myFile.WriteLine(Col);
        myFile.Close();
        // Session IsExcel must be present, since ToString is called on it directly. When it is
        // true, the written file is also passed to SaveAsExcel.
        bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isexcel)
        {
            dmGen.SaveAsExcel(strPath);
        }
        strExport = "<script language=JavaScript>window.open('" + strFileName + "','SurgeonMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Opens the saved file in a popup through a startup script, registered only once per
        // request under the clientScript key.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strExport);
        }
    }

    // To Export To Text
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName;
        string strReportName;
        strFileName = "SurgeonMaster.txt";
        strReportName = "Surgeon Master";

        string strFormat = "text";

        Export exp = new Export();

        // Clears any buffered page output so the download holds only the exported text, sent as an
        // attachment named SurgeonMaster.txt.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strFormat + "";
        string strData = "";
        strData = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strReportName, "", "", "",
        (DataSet)Session["ds"], true, true);
        Response.Write(strData);        
        // Ends the response here so no page markup follows the text.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");

    }



    private void dgDistributors_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The row command argument is taken as the surgeon id. It is URL-encoded for the query
        // string, and the whole URL is then JavaScript-string-encoded for the quoted script
        // literal.
        mv_Id = (string)e.CommandArgument;
        string strurl = "SurgeonDetails.aspx?id=" + HttpUtility.UrlEncode(mv_Id);
        // Opens a blank named window first and then sets its location, so repeated clicks reuse
        // the same insert window.
        string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strurl) + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Runs the saved query again, for example after records change, and tries to keep the user on
    /// the same grid page even if the row count has changed.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            string wherevalue;
            wherevalue = (string)Session["whereClause"];
            DataSet ds1;
            ds1 = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], wherevalue);
            dgDistributors.DataSource = ds1;
            Session["SessiondsSELECT"] = ds1.Tables[0].Rows.Count;
            int RowCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int pageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
            int PageSize = Convert.ToInt32(Session["RowCount"]);
            int Pgcount = Convert.ToInt32(Session["DistMasterPgCount"]);
            int Pgcount1 = Pgcount - 1;
            int modulus;
            // Pages value saved at the last search or page change, compared below with the new row
            // count.
            int pageindexold = Convert.ToInt32(Session["Pages"]);
            // With paging off the page size is zero, so the remainder is forced to 0 instead of
            // dividing by zero.
            if (PageSize == 0)
            {
                modulus = 0;
            }
            else
            {
                modulus = RowCount % PageSize;
            }
            // Fewer rows than one page means only page 0 can exist.
            if (RowCount < PageSize)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }
            else if (pageIndex < Pgcount1)
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                dgDistributors.DataBind();
            }
            else if (modulus == 0)
            {
                int PgDecrement = pageIndex - 1;

                if (PgDecrement < 0)
                {
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
                else
                {
                    if (RowCount == pageindexold)
                    {
                        dgDistributors.CurrentPageIndex = pageIndex;
                        dgDistributors.DataBind();
                        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                    }
                    else
                    {



                        dgDistributors.CurrentPageIndex = pageIndex - 1;
                        dgDistributors.DataBind();
                        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                    }
                }
            }
            else
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                dgDistributors.DataBind();
            }

            if (dgDistributors.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorPosition"] = "Before Search";
            // The refreshed data set replaces the session copy used by paging and export.
            Session["ds"] = ds1;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SurgeonMaster.aspx.cs :btnSelectedRecord_Click()", Ex.ToString());
        }
    }



    /// <summary>
    /// Only passes the unload event to the base page.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Opens the area tree page in a popup, passing this page name, the user's session area id
        // and the area id now in the box, each URL-encoded. Session UserAreaID must be set, since
        // ToString is called on it directly.
        string strurl = "ViewAreaTreeImage.aspx?parentName=SurgeonMaster" + "&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        string strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strurl) + "';mywin.focus();</script>";
        Response.Write(strScript);
    }
}
