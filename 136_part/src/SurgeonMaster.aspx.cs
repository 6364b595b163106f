/*
 * Runs a surgeon search screen that only returns surgeons in areas mapped to the logged-in user.
 * Page_Load reads a per-login role-access XML file and flattens its text into lbNodes, which turns
 * the Excel and text export buttons on. btnGo_Click builds the SQL from the filter boxes and
 * stores both the statement (Session["whereClause"]) and the result (Session["ds"]). The pager
 * handlers rebind from Session["ds"] and record paging figures, and btnSelectedRecord_Click reruns
 * the stored statement and uses those figures to choose a page. A search must therefore run before
 * paging, refresh or export, since all of them read the session values it writes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using System.IO;

public partial class SurgeonMaster : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblERPCode;
    protected System.Web.UI.WebControls.TextBox txtERPCode;
    protected System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.DropDownList ddlArea;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgDistributors;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    /// <summary>
    /// Three pager controls whose Command handlers each move the grid to the page carried in the
    /// command argument; navigatorSetting shows or hides all three together.
    /// </summary>
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    string mv_Id;
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Scratch values used only to work out Session["Pages"] in the pager handlers.
    /// </summary>
    int Oldds, PageCount;
    OdbcCommand cm;
    /// <summary>
    /// Login and area ids are read again from session on every request; areaViewId is set only by a
    /// search.
    /// </summary>
    string strLoginId, strAreaId, areaViewId;
    /// <summary>
    /// Human-readable summary of the active filters, built in btnGo_Click and passed to the Excel
    /// export as the criteria line.
    /// </summary>
    string Criteria = "";
    private void Page_Load(object sender, System.EventArgs e)
    {
        // A disabled button does not post back, so the postback call is added to the script
        // explicitly; disabling the button first stops a second click from sending another request
        // while the first is pending.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        // Makes the area name box read-only in the browser, so users cannot type into it directly.
        txtAreaName.Attributes.Add("readonly", "readonly");
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Paging setup and hidden pagers apply only on the first request; later postbacks keep
        // these settings from view state.
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // A missing RowCount converts to 0, so the grid shows every row on one page unless a
            // positive page size is in session.
            int iRowCount = Convert.ToInt32(Session["RowCount"]);
            if (iRowCount > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = iRowCount;
            }
            else
            {
                dgDistributors.AllowPaging = false;
            }
        }
        // The role file is named after the login id, for example "treeimgs\\abcRoleAccess.XML" for
        // login "abc". It is loaded on every request, including postbacks, and setting the
        // resolver to null stops the reader from fetching external resources named in the file.
        XmlTextReader xmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
        xmlReader.XmlResolver = null;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(xmlReader);	//load the role access file
        xmlReader.Close();
        XmlNode xmlRoot = xmlDoc.DocumentElement;
        // Depth starts at 1 for the root element; each level of recursion adds one.
        AddWithChildren(xmlRoot, 1);
        // Entries must match the full text exactly. This loop only enables buttons, so any other
        // entry leaves the button in its default state from the markup.
        foreach (ListItem lst in lbNodes.Items)
        {
            switch (lst.ToString())
            {
                case "Surgeon - ExportToExcel": Export.Enabled = true; break;
                case "Surgeon - ExportToText": Text.Enabled = true; break;
            }
        }
        // The expiry date is set in the past and caching is turned off, so the browser requests
        // the page again instead of showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Brien becomes O''Brien; a null gives an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of each node that has one to lbNodes, in
    /// document order. Elements have no Value, so only text-bearing children are added. For
    /// example, &lt;Root&gt;&lt;Item&gt;Surgeon - ExportToText&lt;/Item&gt;&lt;/Root&gt; adds the
    /// single entry "Surgeon - ExportToText".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strStays = new string(' ', 2 * intLevel);
        string strINodeInfo = null;
        if ((xnod.Value) != null)
        {
            strINodeInfo = xnod.Value;
            lbNodes.Items.Add(strINodeInfo);
        }
        //if current node is an element
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnodAttributes = xnod.Attributes; //get attributes
            foreach (XmlNode xnodAttribute in xnodAttributes)
            {
            }
            if (xnod.HasChildNodes) //has children
            {
                XmlNode xnodWorking;
                // Visits each child in sibling order, so list order follows document order.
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
    #endregion

    #region "Other Functions"


    /// <summary>
    /// Builds and runs a new search from the filter boxes and resets the grid to its first page. It
    /// also stores the SQL, the result set and the criteria text in session for the pager, refresh
    /// and export handlers.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // Clears the previous criteria first, so a search with no filters leaves nothing stale for
        // the export heading.
        Session.Remove("DistMasterCriteria");
        areaViewId = "";
        Criteria = "";
        areaViewId = txtAreaID.Text;
        Session["areaViewId"] = areaViewId;
        string whereClause = "";
        // These session keys record how far the handler got, for error reporting.
        Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            if (txtName.Text != "")
            {
                whereClause = whereClause + " and SurgeonMaster.SurgeonName Like '%" + EscapeSql(txtName.Text) + "%'";
                Criteria = Criteria + "SurgeonName Like " + txtName.Text + ",";
            }
            if (txtERPCode.Text != "")
            {
                whereClause = whereClause + " and SurgeonMaster.ERPCode Like '%" + EscapeSql(txtERPCode.Text) + "%'";
                Criteria = Criteria + "ERPCode Like " + txtERPCode.Text + ",";
            }
            // The area filter applies only when both the hidden id and the displayed name are
            // filled, and it matches the id anywhere inside AreaParentId.
            if (txtAreaID.Text != "" && txtAreaName.Text != "")
            {
                whereClause = whereClause + " and AreaParentId like ('%" + EscapeSql(txtAreaID.Text) + "%')";
                Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
            }
            Session["ErrorPosition"] = "After Select Area";
            // The derived table keeps areas whose AreaParentId contains any UserAreaId mapped to
            // the login, so results are limited to the user's areas and their descendants. The
            // filter fragments follow the join condition.
            whereClause = "SELECT DISTINCT SurgeonMaster.Id, SurgeonMaster.SurgeonNAME, SurgeonMaster.ERPCODE, ContactNo,EmailId, Area FROM SurgeonMaster,(select areaid,area from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as a where AreaParentId like  '%' + a.UserAreaId + '%')  as usermultiarea Where SurgeonMaster.areaid=usermultiarea.areaid  " + whereClause;
            whereClause += " Order by SurgeonNAME";
            Session["whereClause"] = whereClause;
            // A new result may have fewer pages than the old one, so the index goes back to 0
            // before binding.
            dgDistributors.CurrentPageIndex = 0;
            dgDistributors.DataSource = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            dgDistributors.DataBind();
            if (dgDistributors.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ErrorPosition"] = "Before Search";
            // Stored for BindGrid and the exports, which cast it back to DataSet and do not query
            // again.
            Session["ds"] = dgDistributors.DataSource;
            if (Criteria != "")
            {
                // Drops the trailing comma: "SurgeonName Like ab,ERPCode Like 12," becomes
                // "SurgeonName Like ab,ERPCode Like 12".
                Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
            }
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("SurgeonMaster.aspx.cs :fillCombo()", odbcException.ToString());
        }
    }
    /// <summary>
    /// Rebinds from the cached result set without querying, so paging shows the data as of the last
    /// search or refresh.
    /// </summary>
    private void BindGrid()
    {
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();
    }
    /// <summary>
    /// Empties the filters and the grid and hides the pagers and action buttons. Session["ds"] and
    /// Session["whereClause"] are left as they are.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtERPCode.Text = "";
        txtName.Text = "";
        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        this.navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
        txtAreaName.Text = "";
        txtAreaID.Text = "";
    }
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The navigator must supply a boxed int as its argument, because the unboxing cast accepts
        // nothing else.
        dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);
        this.BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page. With 3 pages of 10 rows viewing the
        // last full page, this gives 30; if that last page held only 1 row, it gives 3.
        // btnSelectedRecord_Click compares it with the new row count.
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);
        this.BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);
        this.BindGrid();
        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Writes the cached result as an Excel-style file under the application folder and opens it in
    /// a new browser window through a startup script.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strFin = "";
        string strFilename = string.Empty;
        string path, sPath = string.Empty;
        // The name combines the session user name with the current time in yyyyMMMddhhmmss form
        // (12-hour clock). An existing file with the same name is deleted first, so the append
        // starts from empty.
        strFilename = Convert.ToString((string)Session["UserName"]) + "_SurgeonMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; ;
        sPath = Server.MapPath(strFilename);
        if ((System.IO.File.Exists(sPath)))
        {
            System.IO.File.Delete(sPath);
        } // end if
        System.IO.StringWriter stw = new System.IO.StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);
        // The criteria argument is whatever the last search stored; it is null when that search
        // had no filters.
        strFin = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], dmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["DistMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter swOpen = System.IO.File.AppendText(sPath);
        swOpen.WriteLine(strFin);
        swOpen.Close();
        bool sIsExcel;
        // Session["IsExcel"] must exist, because ToString on a missing value throws before the
        // conversion.
        sIsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (sIsExcel == true)
        {
            dmGen.SaveAsExcel(sPath);
        }
        // The window opens the file by its relative name, which resolves next to this page because
        // MapPath used the same name.
        path = "<script language=JavaScript>window.open('" + strFilename + "','SurgeonMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", path);
        }
    }

    /// <summary>
    /// Sends the cached result to the browser as a text attachment named SurgeonMaster.txt instead
    /// of rendering the page.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string attachment = "SurgeonMaster.txt";
        string ls_item = "Surgeon Master";
        string ls_combo = "text";
        Export oExport = new Export();
        // Clears any buffered page output so the download holds only the export text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + ls_combo;
        string stringWrite = "";
        stringWrite = oExport.Export_To_Text((System.Configuration.ConfigurationSettings.AppSettings["CompName"]),
            ls_item,
            "",
            "",
            "",
            (DataSet)Session["ds"],
            true,
            true);
        Response.Write(stringWrite);
        // Response.End stops the request here, so no page markup follows the exported text.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// The row command argument is the surgeon id, which is passed to SurgeonDetails.aspx opened in
    /// a popup window named "insert".
    /// </summary>
    private void dgDistributors_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        mv_Id = ((string)e.CommandArgument);
        string tabValue = "SurgeonDetails.aspx?id=" + mv_Id;
        string scriptStr = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + tabValue + "';mywin.focus();</script>";
        // Response.Write puts the script ahead of the page's own markup in the response.
        Response.Write(scriptStr);

    }
    /// <summary>
    /// Reruns the last stored search and then picks a page that still exists for the new row count,
    /// based on the page index, page count and Pages figure saved by the pager handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            string strWhere = "";
            strWhere = (string)Session["whereClause"];
            DataSet ds;
            ds = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strWhere);
            dgDistributors.DataSource = ds;
            int SessiondsSELECT, Sessiondg, SessionpgCount, SessionpgIndex, SessionMOD;
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            SessionpgIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
            // Page size from session; 0 means paging is off, and the remainder is then taken as 0
            // to avoid dividing by zero.
            Sessiondg = Convert.ToInt32(Session["RowCount"]);
            SessionpgCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            // Turns the page count into the index of the last page, for example 3 pages gives 2.
            SessionpgCount = SessionpgCount - 1;
            if (Sessiondg == 0)
            {
                SessionMOD = 0;

            }
            else
            {
                SessionMOD = SessiondsSELECT % Sessiondg;
            }
            int sPages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means there is only page 0.
            if (SessiondsSELECT < Sessiondg)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }
            else if (SessionpgIndex < SessionpgCount)
            {

                // Any page before the last one still exists, so the saved index is kept.
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                dgDistributors.DataBind();
            }
            else if (SessionMOD == 0)
            {
                // On the last page with rows that exactly fill whole pages: index 0 stays put.
                // Otherwise, if the row count equals the saved Pages figure (30 rows, 3 full pages
                // of 10), no page was lost and the index stays.
                int i = SessionpgIndex - 1;
                if (i < 0)
                {
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                    dgDistributors.DataBind();

                }
                else if (SessiondsSELECT == sPages)
                {
                    dgDistributors.CurrentPageIndex = SessionpgIndex;
                    dgDistributors.DataBind();
                    Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
                else
                {
                    // Otherwise the last page has emptied. For example, 21 rows on 3 pages became
                    // 20: Pages was 3, which is not 20, so index 2 becomes 1.
                    dgDistributors.CurrentPageIndex = (SessionpgIndex - 1);
                    dgDistributors.DataBind();
                    Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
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
            // The fresh result replaces the cache, so later paging and exports use it.
            Session["ds"] = ds;

            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("SurgeonMaster.aspx.cs :btnSelectedRecord_Click()", odbcException.ToString());
        }
    }
    #endregion

    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // The area id is URL-encoded for the query string and then JavaScript-encoded because it
        // sits inside a single-quoted script string. Session["UserAreaID"] must exist, because
        // ToString on a missing value throws.
        string tabValue = "ViewAreaTreeImage.aspx?parentName=SurgeonMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(txtAreaID.Text));
        string scriptStr = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + tabValue + "';mywin.focus();</script>";
        Response.Write(scriptStr);
    }
}
