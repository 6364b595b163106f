/*
 * Searches distributor records and shows them in a paged grid that can be exported to Excel or
 * text. On each request Page_Load reads the login and area IDs from session and rebuilds a list of
 * permission strings from a per-login XML file, which decides whether the export buttons are
 * enabled. btnGo_Click builds the SQL query from the filters and the login type, then stores the
 * query, the DataSet, the page index and the page counts in session. The pager handlers,
 * btnSelectedRecord_Click and both exports all read those session entries, so a search has to run
 * before any of them. Detail and area-tree views open in popup windows through script written into
 * the response.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.Xml;
public partial class DistributorMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Scratch values set only by the pager handlers, used there to compute Session["Pages"].
    /// </summary>
    int Oldds,PageCount;
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;
    /// <summary>
    /// Collects "label = value," pairs for the Excel export header. It is rebuilt on each search
    /// and stored in Session["DistMasterCriteria"] without the trailing comma.
    /// </summary>
    string Criteria ="";
    /// <summary>
    /// Holds the grid row's command argument, which becomes the id passed to the details popup.
    /// </summary>
    string mv_Id;
    string strLoginId,strAreaId;
	string areaViewId;

    /// <summary>
    /// Doubles every single quote so a value can sit inside a '...' SQL literal, for example
    /// O'Brien becomes O''Brien. Null passes through as null. Every user or session value joined
    /// into a query goes through this helper.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request, postbacks included. The dropdowns and paging are set up only on the
    /// first load, but the permission XML is read each time.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        //Disable button onClick
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        // Same pattern as btnGo: the script disables the button and then calls the postback
        // itself, because a disabled submit button no longer posts on its own. This stops a second
        // click from sending a duplicate request.
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
		// Users cannot type the area name. Only txtAreaID feeds the SQL filter, and txtAreaName
		// only feeds the criteria text.
		txtAreaName.Attributes.Add("readonly", "readonly");
		// These casts yield null when the session entry is missing. They then flow into the XML
		// file name and into the queries.
		strLoginId = (string)Session["LoginId"];
		strAreaId = (string)Session["UserAreaID"];
		
        if (!Page.IsPostBack)
        {
            // The branch label text is reused later with its last two characters cut off, so it
            // must be at least two characters long.
            lblBranch.Text = dmGen.getLabelName("BRANCH");
            lblDistributorGroup.Text = dmGen.getLabelName("DISTRIBUTORGROUP");

            // Must run after the labels are set, because fillCombo builds the branch placeholder
            // from lblBranch.Text.
            fillCombo();
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing entry into 0, which turns paging off. A positive
            // value becomes the page size, and btnSelectedRecord_Click uses it again.
            int iRowCnt = Convert.ToInt32(Session["RowCount"]);
            if (iRowCnt > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = iRowCnt;
            }
            else
                dgDistributors.AllowPaging = false;
        }

		// The file path is built from the login ID under treeimgs. The load throws if that file is
		// absent or is not valid XML.
		XmlTextReader objReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        objReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument objXML = new XmlDocument();
        objXML.Load(objReader);
        objReader.Close();
        XmlNode objRoot = objXML.DocumentElement;
        // Fills lbNodes with the text values found in the XML, in document order. The switch below
        // matches against them.
        AddWithChildren(objRoot, 1);


        // Only two exact strings have an effect; all other entries are ignored. This code only
        // enables the buttons and never disables them.
        foreach (ListItem loNode in lbNodes.Items)
        {

            switch (loNode.ToString())
            {
                case "Distributors - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Distributors - ExportToText":
                    Text.Enabled = true;
                    break;
            }

        }
		// These settings, together with a past expiry, keep browsers and proxies from serving a
		// cached copy of the search results.
		Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";

    }
    /// <summary>
    /// Walks the tree depth first and adds the Value of each node that has one. Element nodes have
    /// a null Value, so only text-like nodes such as text, CDATA and comments reach lbNodes.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPrefix = new string(' ', 2 * intLevel);

        string strTemp = xnod.Value;
        if (strTemp != null)
        {
            strTemp = strTemp;
            lbNodes.Items.Add(strTemp);

        }
        //Check if the node is an Xml Element -> This is the only node type which could have child nodes.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attributes = xnod.Attributes;
            foreach (XmlNode attColl in attributes)
            {
            }
            //If we do, then call the function recursively
            if (xnod.HasChildNodes)
            {
                // Recurses into each child in sibling order, so nested permission text is
                // collected as well as top-level text.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Event handlers are attached in InitializeComponent before base.OnInit, so they are in place
    /// before the Load event fires.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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

    /// <summary>
    /// Both lists draw from pdistributor rows whose area appears in AreaParentList with an
    /// AreaParentId containing one of the user's mapped UserAreaId values, matched by LIKE '%id%'.
    /// Each placeholder is inserted at index 0 after binding, and btnGo_Click relies on that.
    /// </summary>
    private void fillCombo()
    {
        // Session breadcrumbs describing where a failure happened, updated as the method
        // progresses.
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            //Bind the Branch 
            ddlBranch.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct branchid as id,branch as name from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // Example: a label of "Branch :" (8 characters) gives Substring(0, 6), which is
            // "Branch", so the item reads "Select Branch".
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            ddlDistributorGroup.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DistributorGroupId as id,DistributorGroup as name from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) and DISTRIBUTORGROUP is not null order by name");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            // The item is added with text only, so its value is also "Select Group". btnGo_Click
            // compares SelectedValue against that text.
            ddlDistributorGroup.Items.Insert(0, "Select Group");

        }
        catch (OdbcException OdbcEx)
        {
            // Only ODBC errors are caught and logged; any other exception propagates to the page.
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", OdbcEx.ToString()); 
        }
    }

    /// <summary>
    /// Builds a filter fragment from each non-empty input, wraps it in the base SELECT, adds a
    /// restriction by login type, then binds the result and caches it in session.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // Removing the old criteria first means an unfiltered search does not carry earlier filter
        // text into the export header.
        Session.Remove("DistMasterCriteria");
		areaViewId="";
		Criteria = "";
		areaViewId = txtAreaID.Text;
		Session["areaViewId"] = areaViewId;
        string whereClause="";
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";

        try
        {
            // Index 0 is the placeholder inserted by fillCombo, so any other index is a real
            // branch.
            if (ddlBranch.SelectedIndex != 0)
            {
                whereClause = " and DistributorId in (select DistributorId from pdistributor where branchid ='" + SqlText(ddlBranch.SelectedValue) + "') ";
                Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
            }
            if (ddlDistributorGroup.SelectedValue != "Select Group")
            {
                whereClause = whereClause + " and DistributorId in (select DistributorId from pdistributor where distributorgroupid ='" + SqlText(ddlDistributorGroup.SelectedValue) + "') ";
                Criteria = Criteria + "Group = " + ddlDistributorGroup.SelectedItem.Text + ",";
            }

            Session["ErrorPosition"] = "Before Select Area";
            if (areaViewId != "")
            {
                
                // Keeps distributors in any area whose AreaParentId contains the chosen area ID,
                // so areas below it in the hierarchy match too.
                whereClause = whereClause + " and DistributorId in (select DistributorId from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlText(areaViewId) + "%'))) ";
                Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
            }

            if (txtName.Text != "")
            {
                whereClause = whereClause + " and UserMaster.Name Like '%" + SqlText(txtName.Text) + "%'";
                Criteria = Criteria + "Name Like " + txtName.Text + ",";
            }
            if (txtAlias.Text != "")
            {
                whereClause = whereClause + " and DistributorMaster.Alias Like '%" + SqlText(txtAlias.Text) + "%'";
                Criteria = Criteria + "Alias Like " + txtAlias.Text + ",";
            }
            Session["ErrorPosition"] = "After Select Area";
            // From here whereClause holds the full query, with the filter fragments appended after
            // the join condition. The CASE adds " (CLOSED)" when isActive is 0 and gives a null
            // name for any other value. DISTINCT removes rows repeated through DISTRIBUTORDETAILS.
            whereClause ="SELECT DISTINCT DISTRIBUTORMASTER.Id, CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + ' (CLOSED)' end as NAME,USERMASTER.ERPCode, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, DISTRIBUTORMASTER.ContactPerson, DISTRIBUTORMASTER.Alias,USERMASTER.Address, USERMASTER.Fax FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER Where USERMASTER.Id = DISTRIBUTORMASTER.UserId "+whereClause;

            // An unboxing cast: it throws if LoginType is missing or is not a boxed int.
            int iLoginTypeId = (int)Session["LoginType"];
            // Login type 3 sees only the distributor tied to its own user ID, and type 7 sees the
            // distributors linked to it in DISTRIBUTORDIVISIONSALESMAN. Every other type is
            // limited by the AREA details matching the user's mapped areas.
            if (iLoginTypeId == 3)
            {
                whereClause = whereClause + " and userid= '" + SqlText(strLoginId) + "'";
            }

            else if (iLoginTypeId == 7)
            {
                whereClause = whereClause + " and DISTRIBUTORMASTER.Id in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + SqlText(strLoginId) + "')";
            }

            else//Calling Area
                whereClause = whereClause + " and DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId and DISTRIBUTORDETAILS.groupid='AREA' and DISTRIBUTORDETAILS.subgroupid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))";

            //Page Sorting Begins
            whereClause = whereClause + " Order by name";
            //Page Sorting Ends
            Session["whereClause"] = whereClause;
            // Resets to the first page, so a smaller new result cannot be bound at a page index it
            // does not have.
            dgDistributors.CurrentPageIndex = 0;
            Session["DistMasterPgIndex"] = 0;
            dgDistributors.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            dgDistributors.DataBind();
            // PageCount is read only after DataBind, when the grid knows how many pages the data
            // fills.
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            // Items.Count is the number of rows on the current page, not the total row count.
            Session["OldDataSet"] = dgDistributors.Items.Count;
            // Example: 3 pages of 10 rows gives 30. btnSelectedRecord_Click compares this with the
            // refreshed row count.
            Session["Pages"] = dgDistributors.PageCount * dgDistributors.Items.Count;
            if (dgDistributors.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
                navigatorSetting(false);

            Session["ErrorPosition"] = "Before Search";
            // The cached DataSet is reused by paging and by both exports without querying again.
            // The cast assumes Search returns a DataSet.
            Session["ds"] = (DataSet)dgDistributors.DataSource;
            if (Criteria != "")
            {
                // Drops the trailing comma, so "Group = A,Area = B," becomes "Group = A,Area = B".
                Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
            }
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", OdbcEx.ToString());
        }
    }

    /// <summary>
    /// Rebinds from the cached DataSet, so paging never goes back to the database.
    /// </summary>
    void BindGrid()
    {
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();

    }
    /// <summary>
    /// Clears the text filters, the branch choice and the grid. The group dropdown and the cached
    /// session search are left as they were.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtName.Text = "";
        // SelectedIndex -1 clears the selection, so the list falls back to its first item, the
        // placeholder.
        ddlBranch.SelectedIndex = -1;

        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
		txtAreaName.Text="";
		txtAreaID.Text="";
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The pager control must supply a boxed int as CommandArgument. The index is set before
        // binding so the grid renders that page.
        dgDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        // Reading back the values just stored gives the same numbers, so Session["Pages"] becomes
        // page count times rows on this page.
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging steps as the left navigator, for the centre control.
        dgDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging steps as the left navigator, for the right control.
        dgDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// The three pager controls are shown or hidden together, only when the grid has rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Writes the cached results to a file named after the user and a timestamp in the application
    /// folder, optionally converts it, and opens it in a popup.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string sExportMessage = "";
        string sExportMessageCaption = string.Empty;
        string sExportFilePath = string.Empty;
        string javascript = string.Empty;
        // The format uses hh, which is 12-hour time, and MMM, which is the month abbreviation.
        sExportMessageCaption = (string)Session["UserName"] + "_" + "DistributorMaster" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        sExportFilePath = Server.MapPath(sExportMessageCaption);

        // The file is deleted first because AppendText below would otherwise append to an existing
        // file.
        if (System.IO.File.Exists(sExportFilePath))
        {
            System.IO.File.Delete(sExportFilePath);
        }

        System.IO.StringWriter tw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);

        sExportMessage = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
            (string)Session["DistMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter writer = System.IO.File.AppendText(sExportFilePath);
        writer.WriteLine(sExportMessage);
        writer.Close();

        // Calling ToString on Session["IsExcel"] throws if that entry is missing. The value must
        // parse as true or false.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
            dmGen.SaveAsExcel(sExportFilePath);
        javascript = "<script language=JavaScript>window.open('" + sExportMessageCaption + "','DistributorMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key is fixed, so only one popup script is registered per request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", javascript);
        }
    }

    /// <summary>
    /// Streams the cached results straight to the browser as an attachment instead of writing a
    /// file. Response.End ends the request after the write.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        //Always expecting the filename with the '.txt' extension otherwise the file will be saved as 'filename.text'
        string sExportFileName = "DistributorMaster.txt";
        string sExportHeading = "Distributor Master";
        string sContentType = "text";

        // This local Export object is used here in place of the page's exp field.
        Export exp = new Export();
        //Export the contents according to the page you are requested to
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + sExportFileName);
        Response.Charset = "";
        // With sContentType set to "text", the header becomes "application/vnd.text".
        Response.ContentType = "application/vnd." + sContentType;
        string sTextExport = "";

        sTextExport = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], sExportHeading,
            "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(sTextExport);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Opens the details page for the clicked row in a popup. The id is URL-encoded for the query
    /// string and the whole URL is then encoded for the single-quoted JavaScript string.
    /// </summary>
    private void dgDistributors_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        mv_Id = (string)e.CommandArgument;
        string loPage;
        loPage = "DistributorDetails.aspx?id=" + HttpUtility.UrlEncode(mv_Id);
        String jscript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=890,location=center,height=370,left=50,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(loPage) + "';mywin.focus();</script>";
        // Response.Write emits the script ahead of the rendered page, so it runs as the response
        // loads.
        Response.Write(jscript);
    }

    /// <summary>
    /// Runs the stored query again to refresh the grid, then picks a page index that is still valid
    /// when the row count has changed since the last bind.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            string whereClause = "";
            // This is null if no search has run in this session.
            whereClause = (string)Session["whereClause"];

            DataSet ds = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            dgDistributors.DataSource = ds;
            // The total row count is stored in session and read straight back as subsds.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            int subsds = (int)Session["SessiondsSELECT"];
            int pagind = Convert.ToInt32(Session["DistMasterPgIndex"]);
            int ROWCNT = Convert.ToInt32(Session["RowCount"]);
            int pagcnt = Convert.ToInt32(Session["DistMasterPgCount"]);
            int total = pagcnt - 1;
            int modval;
            // A RowCount of 0 means paging is off. The guard avoids a modulo by zero.
            if (ROWCNT == 0)
            {
                modval = 0;
            }
            else
            {
                modval = subsds % ROWCNT;
            }
            int pages = Convert.ToInt32(Session["Pages"]);
            // If there are fewer rows than the page size, everything fits on page 0.
            if (subsds < ROWCNT)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }
            else
            {
                // Any page before the last one keeps its index, since it still has a full set of
                // rows.
                if (pagind < total)
                {

                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
                else if (modval == 0)
                {
                    // The user is on the last page and the row count divides evenly. Example: page
                    // size 10, index 2 of 3 pages, and Pages stored as 30. With 20 rows, subsds is
                    // not Pages, so the index moves back to 1 because page 2 would be empty. With
                    // 30 rows the index stays at 2.
                    int n = pagind - 1;
                    // n below zero means the user is on page 0, so that index is kept.
                    if (n < 0)
                    {
                        dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                        dgDistributors.DataBind();
                    }
                    else if (subsds == pages)
                    {
                        dgDistributors.CurrentPageIndex = pagind;
                        dgDistributors.DataBind();
                        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                    }
                    else
                    {
                        dgDistributors.CurrentPageIndex = pagind - 1;
                        dgDistributors.DataBind();
                        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                    }
                }
                else
                {
                    // A nonzero remainder means the last page still has rows, so the index is
                    // kept.
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
            }

            if (dgDistributors.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
                navigatorSetting(false);

            Session["ErrorPosition"] = "Before Search";
            // The refreshed DataSet replaces the cache used by paging and the exports.
            Session["ds"] = ds;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;

        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :btnSelectedRecord_Click()", OdbcEx.ToString());
        }
    }

    /// <summary>
    /// Adds nothing beyond the base unload.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
    }

    /// <summary>
    /// Opens the area-tree popup with the user's own area and the currently chosen area. ToString
    /// throws if UserAreaID is missing from the session.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string loPage;
        loPage = "ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        String jscript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(loPage) + "';mywin.focus();</script>";
        Response.Write(jscript);
    }
}
