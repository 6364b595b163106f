/*
 * Lists distributor file-type settings for the signed-in user's areas, filtered by branch,
 * distributor and module type, and exports the result as a spreadsheet or text file. Page_Load
 * reads the user's role-access XML into lbNodes, and those entries decide which export buttons are
 * enabled. btnGo_Click builds the SQL and runs it, then caches both the query
 * (Session["whereClause"]) and its DataSet (Session["ds"]). The paging, export and refresh
 * handlers all work from that cached state, so they rely on a search having run first. The
 * navigator handlers save the page index, page count and a row product in Session, and
 * btnSelectedRecord_Click uses them to choose a page after re-running the query.
 */
using System;
using System.Data;
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;

public partial class DistributorSettingsMaster : System.Web.UI.Page
{

    #region define all variables

    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    private Export exp = new Export();
    /// <summary>
    /// Set from the grid's command argument in dgDistributors_ItemCommand and used only to build
    /// the details URL there.
    /// </summary>
    private string mv_Id;

    /// <summary>
    /// Recomputed by each navigator handler; only their product outlives the request, as
    /// Session["Pages"].
    /// </summary>
    private int Oldds, PageCount;
    private OdbcCommand cm;
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    private string strLoginId = "";
    private string strAreaId = "";
    private string areaViewId = "";
    private string txtAreaNmae = "";
    #endregion

    #region page events
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Page fields are rebuilt on every request, so these Session values are re-read on
        // postbacks too.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // Labels, dropdowns and paging are set up only on the first request; view state carries
        // them across postbacks.
        if (!(Page.IsPostBack))
        {
            lblName.Text = dmGen.getLabelName("DISTRIBUTOR");
            lblBranch.Text = dmGen.getLabelName("BRANCH");
            fillCombo();
            navigatorSetting(false);

            // Convert.ToInt32 turns a missing Session value into 0, so no "RowCount" means no
            // paging. A value of 10, for example, shows ten rows per page.
            int PgCap = Convert.ToInt32(Session["RowCount"]);
            if (PgCap > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = PgCap;
            }
            else
            {
                dgDistributors.AllowPaging = false;
            }

        }


        //Code to Avoid the ASX file download after browser back


        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        // With a null resolver, no external entities or DTDs are fetched while the document loads.
        reader.XmlResolver = null;
        System.Xml.XmlDocument myXmlDoc = new System.Xml.XmlDocument();
        myXmlDoc.Load(reader);
        reader.Close();
        System.Xml.XmlNode xnod;

        xnod = myXmlDoc.DocumentElement;
        // Starts the recursive walk at the root element; each text value found becomes an lbNodes
        // item.
        AddWithChildren(xnod, 1);
        foreach (ListItem item in lbNodes.Items)
        {
            // Only these two exact item texts change anything, and they can only enable a button
            // here, never disable one.
            switch (item.ToString())
            {
                case "Distributors - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Distributors - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
        Response.Buffer = true;
        // An expiry in the past plus Expires = 0 and no-cache makes the browser refetch the page
        // instead of reusing a cached copy.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";

        //End Code to Avoid the ASX file download after browser back
    }
    /// <summary>
    /// Walks the tree depth first and adds the Value of every node whose Value is not null. Element
    /// nodes have a null Value, so in practice the text inside elements is what gets listed; for
    /// example, &lt;Role&gt;&lt;Item&gt;Distributors - ExportToExcel&lt;/Item&gt;&lt;/Role&gt; adds
    /// one item.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        String strTabs = new String(' ', 2 * intLevel);
        string strValue; strValue = xnod.Value;
        if (strValue != null)
        {
            lbNodes.Items.Add(strValue);
        }

        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            System.Xml.XmlNamedNodeMap attribcoll = xnod.Attributes;
            foreach (System.Xml.XmlNode attrib in attribcoll)
            {
                string strValuea = attrib.Value;
            }
            if (xnod.HasChildNodes)
            {
                System.Xml.XmlNode itemNode;
                // Visits the children in document order, so lbNodes keeps the order of the XML
                // file.
                for (itemNode = xnod.FirstChild; itemNode != null; itemNode = itemNode.NextSibling)
                {
                    AddWithChildren(itemNode, intLevel + 1);
                }
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit, so the Load handler is already registered when
        // the Load event fires.
        InitializeComponent();
        base.OnInit(e);
    }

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

    #region User Defined functions

    private static string SqlText(string value)
    {
        // Doubles each single quote so that the value can sit inside a '...' SQL literal. For
        // example, O'Neil becomes O''Neil, and null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {


            // Branch ids and names come from the distinct values stored on distributors, not from
            // a separate branch table.
            ddlBranch.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct branchid as Id,branch as Name from pdistributor order by Branch");

            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            string strlblName = dmGen.getLabelName("BRANCH");
            // Inserts a prompt at index 0 and drops the last character of the label, so a label
            // "ABCs" gives "Select ABC". The handlers treat index 0 as "no filter". The inserted
            // item's value equals its text.
            ddlBranch.Items.Insert(0, "Select " + strlblName.Substring(0, strlblName.Length - 1));

            // Limits distributors to areas whose AreaParentId contains, through LIKE '%id%', any
            // area id mapped to the logged-in user. Each item shows the name followed by its ERP
            // code in parentheses.
            string strQry = "select distributorid as id,distributor + ' ('+ ERPCODE + ')' as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText((string)Session["LoginId"]) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and pdistributor.AREAID = AreaParentList.Areaid  order by distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);

            ddlDistributor.DataTextField = "contactperson";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            strlblName = dmGen.getLabelName("DISTRIBUTOR");
            ddlDistributor.Items.Insert(0, "Select " + strlblName.Substring(0, strlblName.Length - 1));

            string qry = "select distinct Id, name from FileTypeMaster where groupId = 'ModuleType' order by name";
            ddlEntryModuleType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", qry);
            ddlEntryModuleType.DataTextField = "Name";
            ddlEntryModuleType.DataValueField = "id";
            ddlEntryModuleType.DataBind();
            // btnGo_Click compares against this exact text to detect that no module type is
            // chosen.
            ddlEntryModuleType.Items.Insert(0, "Select ModuleType");

        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught and logged here; any other exception propagates to the
            // page.
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", Ex.ToString());
        }
    }



    private void btnGo_Click(object sender, System.EventArgs e)
    {
        string whereClause = "";
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";

        try
        {
            // A chosen distributor takes precedence, and the branch filter is added only when no
            // distributor is selected.
            if (ddlDistributor.SelectedIndex > 0)
            {
                whereClause = whereClause + " and dft.Distributorid  ='" + SqlText(ddlDistributor.SelectedValue) + "' ";
            }
            else if (ddlBranch.SelectedIndex > 0)
            {
                whereClause = whereClause + " and BranchID  ='" + SqlText(ddlBranch.SelectedValue) + "' ";
            }
            
            // The prompt item's value is its own text, so comparing SelectedValue to that text
            // works.
            if (ddlEntryModuleType.SelectedValue != "Select ModuleType")
            {
                whereClause = whereClause + " and  ModuleType ='" + SqlText(ddlEntryModuleType.SelectedValue) + "' ";
            }

            Session["ErrorPosition"] = "After Select Area";

            // Joins settings, distributors and module types and restricts them to the user's
            // areas, the same way as the dropdown query. The optional filters are then appended
            // with a leading "and".
            string sql = "select PDistributor.DistributorId as id , PDistributor.Distributor + ' ('+ ERPCODE + ')' as Distributor  ,ISNULL(dft.IsDifferentialImport, 'False') as IsDifferentialImport , dft.DiffCutOffDate as DiffCutOffDate,dft.DateFormat as DateFormat,dft.FileSequence from DistributorFileTypeSettings dft, PDistributor,FileTypeMaster where PDistributor.distributorid=dft.distributorid  and AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlText(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  and dft.ModuleType=FileTypeMaster.ID  " + whereClause;

            sql = sql + "  order by PDistributor.Distributor ";

            // Despite the key name, the whole SQL statement is stored; btnSelectedRecord_Click
            // runs it again as is.
            Session["whereClause"] = sql;


            // Resets to the first page because the new result may have fewer pages than the index
            // left over from an earlier search.
            dgDistributors.CurrentPageIndex = 0;
            Session["DistMasterPgIndex"] = 0;
            dgDistributors.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], sql);
            dgDistributors.DataBind();



            // Items.Count is the number of rows on the bound page, so navigators appear only when
            // the search returned rows.
            if (dgDistributors.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorPosition"] = "Before Search";
            // Caches the result so that paging and both exports work without running the query
            // again; BindGrid casts it back to DataSet.
            Session["ds"] = dgDistributors.DataSource;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;


        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", Ex.ToString());
        }
    }

    /// <summary>
    /// Rebinds from the cached DataSet, so the page shows the data from the last search or refresh,
    /// not current database contents.
    /// </summary>
    private void BindGrid()
    {
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        // SelectedIndex = -1 clears the selection, and each list then shows its first item, the
        // prompt. Session["ds"] is left as it was.
        ddlDistributor.SelectedIndex = -1;
        ddlBranch.SelectedIndex = -1;
        ddlEntryModuleType.SelectedIndex = -1;
        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// The three navigator handlers are identical. CommandArgument must be a boxed int, or the cast
    /// throws. The stored product Session["Pages"] is page count times rows on the current page;
    /// for example, 3 pages with 1 row on the shown page gives 3.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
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
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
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

    private void dgRightNav_Command(object sender, CommandEventArgs e)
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
    /// Shows or hides all three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }


    /// <summary>
    /// Writes the cached result as HTML to a file named after the user and the time in the application
    /// folder, then opens it in a popup, so two users exporting at the same time do not share a file.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string title = "Distributor Settings Master";
        string DisplayContent = "";
        string FileName = string.Empty;
        string FullFileName = string.Empty;
        string sendscripttoclient = string.Empty;
        // The file is named after the user and the local time, and Server.MapPath places it beside
        // the page. The "hh" format is a 12-hour clock.
        FileName = (string)Session["UserName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        FullFileName = Server.MapPath(FileName);
        string strSalesman = string.Empty;
        if (ddlDistributor.SelectedIndex > 0)
        {
            strSalesman = lblName.Text + " " + ddlDistributor.SelectedItem.Text + " ";
        }
        // When both dropdowns are chosen, this assignment replaces the distributor text, so the
        // heading shows only the branch.
        if (ddlBranch.SelectedIndex > 0)
        {
            strSalesman = lblBranch.Text + " " + ddlBranch.SelectedItem.Text + " ";
        }
        if (File.Exists(FullFileName))
        {
            // Removing an old file first matters because File.AppendText would otherwise add to
            // its contents.
            File.Delete(FullFileName);
        }
        StringWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);
        // Session["ds"] must already hold a search result; it is set by btnGo_Click or
        // btnSelectedRecord_Click.
        DisplayContent = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], title, "", "", strSalesman, (DataSet)Session["ds"], true, true);
        StreamWriter sw = File.AppendText(FullFileName);
        sw.WriteLine(DisplayContent);
        sw.Close();
        // Session["IsExcel"] must be present and parse as "True" or "False"; calling ToString on a
        // missing value throws.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            dmGen.SaveAsExcel(FullFileName);
        }
        // The popup opens the file by its relative name, and that works because the file sits in
        // the page's folder.
        sendscripttoclient = "<script language=JavaScript>window.open('" + FileName + "','DistributorSettingsMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registering under a fixed key keeps one copy of the script per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sendscripttoclient);
        }
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string filename = "DistributorSettingsMaster.txt";
        string title = "Distributor Settings Master";
        string type = "text";

        Export exp = new Export();


        // Clearing the buffered output makes the attachment contain only the export text, not page
        // markup.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";

        Response.ContentType = "application/vnd." + type;

        string DisplayContent = "";

        DisplayContent = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(DisplayContent);

        // Response.End stops the request here, so none of the page is rendered after the text.
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    #region UI events
    private void dgDistributors_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // CommandArgument carries the distributor id; the cast needs it to be a string.
        mv_Id = (string)e.CommandArgument;

        string cmdStr = "DistributorSettingsDetails.aspx?id=" + mv_Id;
        string str = "<Script language=javascript>mywin=window.open('','insert','status=no,width=760," + "location=center,height=475,left=50,top=200');" +
            "mywin.location.href='" + cmdStr + "';" +
            "mywin.focus();</script>";
        // Response.Write in an event handler puts the script ahead of the rendered page, so the
        // details window opens as the page loads.
        Response.Write(str);
    }

    /// <summary>
    /// Re-runs the saved query and chooses a page from values the navigators stored. Missing
    /// Session values read as 0, so the page count is 0 until the grid has been navigated.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {

        string whereClause = "";
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {


            whereClause = (string)Session["whereClause"];
            DataSet ds = new DataSet();
            ds = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            dgDistributors.DataSource = ds;
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            int intSSCountSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int intPageCount = Convert.ToInt32(Session["DistMasterPgIndex"]);
            int intRowCount = Convert.ToInt32(Session["RowCount"]);
            int recordCountPerpage = Convert.ToInt32(Session["RowCount"]);
            int PageSelect = Convert.ToInt32(Session["DistMasterPgCount"]);
            // Index of the last page in the earlier result; for example, 3 pages gives 2.
            int NewintPageCount = PageSelect - 1;

            int CurrentRecordCountPage;
            if (recordCountPerpage == 0)
            {
                CurrentRecordCountPage = 0;
            }
            else
            {
                // Rows on a partial last page; 20 rows at 10 per page gives 0, meaning every page
                // is full.
                CurrentRecordCountPage = intSSCountSELECT % recordCountPerpage;
            }
            int SetOld = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means that only page 0 exists.
            if (intSSCountSELECT < intRowCount)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }

            else if (intPageCount < NewintPageCount)
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                dgDistributors.DataBind();
            }
            else if (CurrentRecordCountPage == 0)
            {
                int PgCount = intPageCount - 1;
                if (PgCount < 0)
                {
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
                else if (intSSCountSELECT == SetOld)
                {
                    dgDistributors.CurrentPageIndex = intPageCount;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
                else
                {
                    dgDistributors.CurrentPageIndex = intPageCount - 1;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
            }

            else
            {
                // A partial last page still exists at the same index.
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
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
            // Refreshes the cache so that later paging and exports use the re-run result.
            Session["ds"] = ds;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;


        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :btnSelectedRecord_Click()", Ex.ToString());
        }

    }
    #endregion

    #region unload events
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
    }

    #endregion


    protected void btnGo_Click1(object sender, EventArgs e)
    {

    }   

    #region ExportToExcel

    /// <summary>
    /// Streams the first table as an HTML table under an .xls attachment name. It writes one bold
    /// header cell per column caption, then one row per DataRow with each value's ToString.
    /// Response.End finishes the request after the flush.
    /// </summary>
    private void ExporttoExcel(DataSet dsTable)
    {
        DataTable dtTable = new DataTable();

        dtTable = dsTable.Tables[0];
        HttpContext.Current.Response.Clear();
        HttpContext.Current.Response.ClearContent();

        HttpContext.Current.Response.ClearHeaders();
        HttpContext.Current.Response.Buffer = true;
        HttpContext.Current.Response.ContentType = "application/ms-excel";
        HttpContext.Current.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");

        HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment;filename=DistributorSettingsMaster.xls");
        HttpContext.Current.Response.Charset = "utf-8";
        HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("windows-1250");

        //sets font
        HttpContext.Current.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
        HttpContext.Current.Response.Write("<BR><BR><BR>");
        //sets the table border, cell spacing, border color, font of the text, background, foreground, font height
        HttpContext.Current.Response.Write("<Table border='1' bgColor='#ffffff' borderColor='#000000' cellSpacing='0' cellPadding='0' style='font-size:11.0pt; font-family:Calibri; background:white;'> <TR style='font-size:10.0pt; font-family:Calibri; background:Gray;'>");

        //am getting my grid's column headers
        int columnscount = dtTable.Columns.Count;

        for (int j = 0; j < columnscount; j++)
        {      //write in new column
            HttpContext.Current.Response.Write("<Td>");
            //Get column headers  and make it as bold in excel columns
            HttpContext.Current.Response.Write("<B>");
            HttpContext.Current.Response.Write(dtTable.Columns[j].Caption.ToString());
            HttpContext.Current.Response.Write("</B>");
            HttpContext.Current.Response.Write("</Td>");
        }

        HttpContext.Current.Response.Write("</TR>");
        //this is my grid's header creation end
        foreach (DataRow row in dtTable.Rows)
        {
            HttpContext.Current.Response.Write("<TR>");
            //for each header wrote the data
            for (int i = 0; i < dtTable.Columns.Count; i++)
            {
                HttpContext.Current.Response.Write("<Td>");
                HttpContext.Current.Response.Write(row[i].ToString());
                HttpContext.Current.Response.Write("</Td>");
            }
            //sugnals end of a particular row
            HttpContext.Current.Response.Write("</TR>");
        }
        HttpContext.Current.Response.Write("</Table>");
        HttpContext.Current.Response.Write("</font>");
        HttpContext.Current.Response.Flush();
        HttpContext.Current.Response.End();
    }

    #endregion
    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strbranchid;
        strbranchid = ddlBranch.SelectedItem.Value.ToString(); ;
        if (ddlBranch.SelectedIndex > 0)
        {
            // With a branch chosen, the list shows only that branch's distributors, by name only.
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distributorid as id ,distributor as Name from pdistributor  where pdistributor.BranchID = '" + SqlText(strbranchid) + "'");

            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
        }
        else
        {
            // With the prompt chosen, every distributor is listed, without the area restriction or
            // ERP code used in fillCombo.
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distributorid as id ,distributor as Name from pdistributor ");

            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
        }
        strlblName = dmGen.getLabelName("DISTRIBUTOR");
        // Rebinding removes the earlier prompt, so it is inserted again at index 0.
        ddlDistributor.Items.Insert(0, "Select " + strlblName.Substring(0, strlblName.Length - 1));

    }
    /// <summary>
    /// Used only by ddlBranch_SelectedIndexChanged to build the prompt text.
    /// </summary>
    private String strlblName = string.Empty;
}
