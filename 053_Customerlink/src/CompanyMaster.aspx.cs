/*
 * Lets a user search the CompanyMaster table by name and alias, page through the results in a
 * grid, open one company in a popup, and export the results as a file or a text download.
 * Page_Load reads a role file for the logged-in user and turns on each export button only when the
 * file holds that button's permission text. btnGo_Click builds the select statement, keeps it in
 * Session["whereClause"] and keeps the result in Session["ds"]. The paging handlers rebind from
 * Session["ds"] and record page counters that btnSelectedRecord_Click later uses to pick a page
 * after rerunning the stored query. Both exports read Session["ds"], so they need a search earlier
 * in the same session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Data.Odbc;
using System.Web.UI;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;



public partial class CompanyMaster : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    /// <summary>
    /// Holds the command argument of the grid row last clicked; it becomes the ID in the detail
    /// URL.
    /// </summary>
    string mv_Id;
    /// <summary>
    /// Page fields are rebuilt on every request, so these two only carry values within one paging
    /// handler while it computes Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    System.Data.Odbc.OdbcConnection con = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    private System.Data.Odbc.OdbcCommand cm;
    /// <summary>
    /// Human-readable summary of the filters, built up in btnGo_Click and used as the criteria line
    /// of the Excel export.
    /// </summary>
    string Criteria = "";
    /// <summary>
    /// strLoginId picks which role-access XML file Page_Load reads.
    /// </summary>
    string strLoginId, strAreaId, areaViewId;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click to block repeat submits. A disabled button no
        // longer posts back, so the postback call is added to the script to send the click anyway.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, ""));
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, ""));
        // A missing session value casts to null, and the role file name then falls back to just
        // "RoleAccess.XML".
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing value into 0, which switches paging off. With
            // RowCount 10, each grid page shows 10 rows.
            int rowCnt = System.Convert.ToInt32(Session["RowCount"]);
            if (rowCnt > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = rowCnt;
            }
            else
            {
                dgDistributors.AllowPaging = false;
            }
        }
        // The role file sits under treeimgs in the application root and is named after the login
        // id. It is read on every request, postbacks included.
        XmlTextReader xReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xReader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, DTDs and other external resources named in the file are not fetched.
        xReader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(xReader);
        xReader.Close();
        XmlNode root = doc.DocumentElement;
        // Starts the recursive walk at the root, which puts every text value in the file into
        // lbNodes.
        AddWithChildren(root, 1);
        // Only an exact match turns an export button on. A button whose text is absent keeps the
        // Enabled state given in the markup.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Company Master - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Company Master - ExportToText":
                    Text.Enabled = true;
                    break;

            }
        }
        // The past expiry date and no-cache header stop the browser from showing a cached results
        // page.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Walks the XML tree depth-first in document order. Only node values reach the list box;
    /// attributes are looped over but never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);

        // Element nodes have a null Value and are skipped, so text nodes supply the permission
        // strings.
        switch (xnod.Value)
        {
            default:
                string strVal = xnod.Value;
                lbNodes.Items.Add(strVal);
                break;
            case null:
                break;
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap XMLAttr = xnod.Attributes;
            foreach (XmlNode Attr in XMLAttr)
            {

            }
            // Recursion descends only through elements, because the check above limits it to
            // element nodes.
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
    private void btnGo_Click(object sender, System.EventArgs e)
    {
		// Cleared first so that a search with empty boxes leaves no stale criteria for the Excel
		// export.
		Session.Remove("DistMasterCriteria");
        areaViewId = string.Empty;
        Criteria = string.Empty;
        string sqlstring = "";
        Session["ErrorLocation"] = "Error in CompanyMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {

            // The name filter always opens the clause with " where". The alias filter adds " and"
            // after it when present. Name "Acme" with alias "AC" gives " where Name Like '%Acme%'
            // and Alias Like '%AC%'". Quotes in the input are doubled so they stay inside the
            // literal.
            if (txtName.Text != "")
            {
                sqlstring = sqlstring + " where Name Like '%" + txtName.Text.Replace("'", "''") + "%'";
                // Stores the raw text with a trailing comma; the comma is trimmed when the
                // criteria are saved.
                Criteria = Criteria + "Name Like " + txtName.Text + ",";
            }
            if (txtAlias.Text != "")
            {
                sqlstring = sqlstring + (sqlstring == "" ? " where" : " and") + " Alias Like '%" + txtAlias.Text.Replace("'", "''") + "%'";
                Criteria = Criteria + "Alias Like " + txtAlias.Text + ",";
            }
            sqlstring = "select ID, Name, Alias, IsCompetitor from CompanyMaster" + sqlstring;
            sqlstring += " Order by name";
            // The whole statement is stored under this key, not just its where part.
            // btnSelectedRecord_Click runs it again as is.
            Session["whereClause"] = sqlstring;
            // A new result may have fewer pages, so the grid goes back to the first page.
            dgDistributors.CurrentPageIndex = 0;
            Session["DistMasterPgIndex"] = 0;
            dgDistributors.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlstring);
            dgDistributors.DataBind();
            if (dgDistributors.Items.Count != 0)
            { navigatorSetting(true); }
            else
            { navigatorSetting(false); }
            Session["ErrorPosition"] = "Before Search";
            // Both BindGrid and the export handlers cast this back to DataSet, so the search
            // result has to be a DataSet.
            Session["ds"] = dgDistributors.DataSource;

            if (Criteria != "")
            {
                // Drops the trailing comma. "Name Like Acme,Alias Like AC," becomes "Name Like
                // Acme,Alias Like AC".
                Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
            }
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException error)
        {
            // Only ODBC errors are caught and logged here; any other exception propagates to the
            // page.
            exp.WriteToLog("CompanyMaster.aspx.cs :fillCombo()", error.ToString());
        }
    }
    /// <summary>
    /// Rebinds from the cached result without querying the database. If no search has run, the grid
    /// binds to null and shows nothing.
    /// </summary>
    private void BindGrid()
    {
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();
    }

    /// <summary>
    /// Clears the inputs, grid and buttons. Session["ds"] and Session["whereClause"] are left as
    /// they were.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtName.Text = "";
        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
        txtAreaID.Text = "";
    }

    /// <summary>
    /// CommandArgument must be a boxed int, or the cast throws. After binding, Session["Pages"] is
    /// the page count times the rows on the current page. With 3 pages and 10 rows shown it is 30;
    /// on a last page showing 1 row it is 3.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the center navigator.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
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
    /// Shows or hides all three navigators together; callers show them only when the grid has rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Reruns the stored query and chooses a page index that still exists for the new row count.
    /// The choice uses the counters saved by the paging handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CompanyMaster.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            string sqlstring = "";
            sqlstring = (string)Session["whereClause"];

            DataSet ds;
            ds = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlstring);


            dgDistributors.DataSource = ds;

            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            int PageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
            int rowcnt = Convert.ToInt32(Session["RowCount"]);
            // Set only by the paging handlers. If the user never paged, this is 0 and lastPg is
            // -1.
            int pagecnt = Convert.ToInt32(Session["DistMasterPgCount"]);
            int lastPg = pagecnt - 1;
            int rowsPresent, oldPgCount;
            if (rowcnt == 0)
            {
                rowsPresent = 0;
            }
            else
            {
                // rowsPresent is the number of rows on a partial last page; 0 means the rows fill
                // whole pages or paging is off.
                rowsPresent = (Convert.ToInt32(Session["SessiondsSELECT"])) % (rowcnt);
            }
            int oldcount = Convert.ToInt32(Session["Pages"]);

            int currentRowSelect = Convert.ToInt32(Session["SessiondsSELECT"]);

            // A result smaller than one page always goes to page 0. A stored index before the last
            // page is kept.
            if (currentRowSelect < rowcnt)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }
            else if (PageIndex < lastPg)
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                dgDistributors.DataBind();
            }
            else if (rowsPresent == 0)
            {
                oldPgCount = PageIndex - 1;
                if (oldPgCount < 0)
                {
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
                else if (currentRowSelect == oldcount)
                {
                    dgDistributors.CurrentPageIndex = PageIndex;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
                else
                {
                    dgDistributors.CurrentPageIndex = PageIndex - 1;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
            }
            else
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                dgDistributors.DataBind();
            }

            if (dgDistributors.Items.Count != 0)
            { navigatorSetting(true); }
            else
            { navigatorSetting(false); }
            Session["ErrorPosition"] = "Before Search";
            // Refreshes the cache so paging and exports use the new result.
            Session["ds"] = ds;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException error)
        {
            exp.WriteToLog("CompanyMaster.aspx.cs :btnSelectedRecord_Click()", error.ToString());
        }
    }
    /// <summary>
    /// Writes the export text to a file next to the page, optionally calls GenClass.SaveAsExcel on
    /// it, and opens it in a new browser window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {

        string sqlstring = "";
        string ExcelPath = string.Empty;
        string strPath = string.Empty;
        string strScript = string.Empty;
        //Get File Name And File Path
        ExcelPath = (string)Session["UserName"] + "_CompanyMaster_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // The file name is relative, so it maps into the page's own folder and is also the URL
        // opened below.
        strPath = Server.MapPath(ExcelPath);

        if (File.Exists(strPath))
        {
            // Deleted first because AppendText would otherwise add to an existing file of the same
            // name.
            File.Delete(strPath);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // The returned text becomes the file content. Its inputs are the CompName setting, the
        // page heading for the current page's file name, the saved criteria summary and the cached
        // DataSet.
        sqlstring = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], dmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["DistMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);

        StreamWriter sw = File.AppendText(strPath);

        sw.WriteLine(sqlstring);
        sw.Close();

        // When the session's IsExcel flag reads as true, the written file is passed to
        // GenClass.SaveAsExcel.
        bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            dmGen.SaveAsExcel(strPath);
        }

        strScript = "<script language=JavaScript>window.open('" + ExcelPath + "','CompanyMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered under a fixed key, so only one popup script is added per
        // response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);

    }

    /// <summary>
    /// Sends the cached result as a text attachment named CompanyMaster.txt. Unlike the Excel
    /// export, it passes no criteria.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "CompanyMaster.txt";
        string PageHeading = "Company Master";
        string strType = "text";
        Export ExportText = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strType;
        string sqlstring = "";
        sqlstring = ExportText.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], PageHeading, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(sqlstring);
        // Ends the response here, so only the text, and no page markup, reaches the browser.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    private void dgDistributors_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The row's command argument must be a string, since it is cast directly and put in the
        // query string.
        mv_Id = (string)e.CommandArgument;
        string strURL = "CompanyDetails.aspx?ID=" + mv_Id;
        string strDimension = "<Script language=javascript>mywin=window.open('','insert','status=no,width=450,location=center,height=160,left=50,top=220');mywin.location.href='" + strURL + "';mywin.focus();</script>";
        // The script is written straight into the response ahead of the page markup and opens
        // CompanyDetails.aspx in a small popup.
        Response.Write(strDimension);
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Event handlers are wired in InitializeComponent, not in markup. Renaming a handler means
    /// updating its line there.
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
}
