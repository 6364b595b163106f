/*
 * Searches the area tree within the logged-in user's areas, pages the result, and exports it as an
 * Excel-style file or as text. Page_Load fills the parent and level lists on the first request. On
 * every request it reads a per-user XML file, collects its text values into lbNodes, and enables
 * the tree, level and export buttons whose entry names appear there. btnSearch_Click and
 * btnSelectedRecord_Click run AreaTree.Search and keep the DataSet in Session["ds"], which the
 * paging handlers and both exports read back. The paging handlers leave the page index, page count
 * and row totals in session for btnSelectedRecord_Click to choose its page, and searches build
 * criteria text in Session["CriteriaAreaTree"] that is passed to the Excel export.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Web.UI;
public partial class frmAreaTree : System.Web.UI.Page
{


    /// <summary>
    /// Runs the area search used by both search buttons.
    /// </summary>
    AreaTree areaTree = new AreaTree();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Reused for each dropdown fill; not kept between requests.
    /// </summary>
    DataSet ds;
    /// <summary>
    /// Criteria is built only inside btnSearch_Click.
    /// </summary>
    string strLoginId, strAreaId, strArea, Criteria = "";

    private void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because the XML path below and the Search
        // calls in the click handlers need them and fields do not survive between requests.
        strLoginId = (string)(Session["LoginId"]);
        strAreaId = (string)Session["UserAreaID"];
       
        if (!this.Page.IsPostBack)
        {
            strArea = cmGen.getLabelName("AREA");
            // Drops the last two characters of the label before appending, e.g. a six-character
            // label keeps its first four; a label shorter than two characters makes Substring
            // throw.
            btnTree.Text = strArea.Substring(0, (strArea.Length - 2)) + " Tree";
            btnAreaLevel.Text = strArea.Substring(0, (strArea.Length - 2)) + " Levels";
          

            navigatorSetting(false);
            string strSql;


            // Markers saved before a step so that, if the step fails, the session shows the
            // location and position reached.
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaTree.aspx.cs:In Page_Load()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for ddlParent combo()";
            strSql = "";
            // Distinct areas that occur as a child or a parent in areatree, excluding level
            // '0000000007' and limited to areas whose AreaParentId contains one of the user's
            // mapped area ids.
            strSql = "select distinct AreaId as id,Area as Name from AreaParentList,(select areaid as id,levelid from areatree union select parentid as id,levelid from areatree) as AREATREE,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentList.AreaId = AREATREE.id and AREATREE.levelid <> '0000000007' and AreaParentId like ('%' + usermultiarea.UserAreaId + '%') order by Area";
            ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
          
            ddlParent.DataSource = ds;
            ddlParent.DataTextField = "Name";
            ddlParent.DataValueField = "id";
            ddlParent.DataBind();
            // Inserting a string gives an item whose value equals its text, so with nothing chosen
            // the search receives "Select Parent" as the parent value; the same holds for "Select
            // Level".
            ddlParent.Items.Insert(0, "Select Parent");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
            
            strSql = "";
            // Levels used by areas whose AreaParentid contains the user's area id from
            // Session["UserAreaID"].
            strSql = "select AreaLevelSequence.LevelId, AreaLevelSequence.LevelName as Name from AreaLevelSequence,(select distinct AreaTree.LevelId from AreaTree,AreaParentList where AreaTree.areaid =AreaParentList.areaid and AreaParentid like '%" + EscapeSql(strAreaId) + "%') as areatree where AreaLevelSequence.LevelId=AreaTree.LevelId";
            ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
            ddlLevel.DataSource = ds;
            ddlLevel.DataTextField = "Name";
            ddlLevel.DataValueField = "LevelId";
            ddlLevel.DataBind();
            ddlLevel.Items.Insert(0, "Select Level");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";

            //Check whether All Records or 20 REcords to be displayed
            int n = Convert.ToInt32(Session["RowCount"]);
            // A zero or missing RowCount shows all rows unpaged; btnSelectedRecord_Click uses the
            // same value as its page size.
            if (n > 0)
            {
                grdAreaTree.AllowPaging = true;
                grdAreaTree.PageSize = n;
            }
            else
            {
                grdAreaTree.AllowPaging = false;
            }
        }

     
      
        
        XmlTextReader TreeReader;
        // Reads treeimgs\<login id>RoleAccess.XML on every request; XmlDocument.Load throws if the
        // file is missing.
        TreeReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Whitespace nodes are dropped so indentation does not add blank entries to lbNodes.
        TreeReader.WhitespaceHandling = WhitespaceHandling.None;

        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(TreeReader);
        TreeReader.Close();

        XmlNode xnod = xDoc.DocumentElement;

        //for recursive call
        AddWithChildren(xnod, 1);

        // Only exact entry names switch a button on, and no entry turns one off here.
        // Convert.ToString on a ListItem returns its text.
        foreach (ListItem it in lbNodes.Items)
        {

            switch (Convert.ToString(it))
            {
                case "Area - AreaTree":
                    btnTree.Enabled = true;
                    break;

                case "Area - AreaLevel":
                    btnAreaLevel.Enabled = true;
                    break;

                case "Area - ExportToExcel":
                    Export.Enabled = true;
                    break;

                case "Area - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }

        Response.Buffer = true;
        // An expiry in the past plus no-cache make the browser request the page again rather than
        // show a stored copy.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Doubles each single quote so a value stays one SQL string literal; null is returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Depth-first walk that adds the value of every text or CDATA node under the given node to
    /// lbNodes, in document order. Elements recurse into their children; attributes are not child
    /// nodes, so their values are not collected. Example: &lt;r&gt;&lt;x&gt;Area -
    /// AreaTree&lt;/x&gt;&lt;/r&gt; adds one entry, Area - AreaTree.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, Int32 intLevel)
    {
        if (xnod.Value != null)
        //This property will return a NULL string value for NodeTypes like Element & Attribute.
        //And it will return the text value for node type like text & CDATA section.
        {
            string strParentId = xnod.Value;
            if (strParentId != null)
            {
                lbNodes.Items.Add(strParentId);
            }
        }


        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodTemp = xnod.FirstChild; xnodTemp != null; xnodTemp = xnodTemp.NextSibling)
                {
                    AddWithChildren(xnodTemp, intLevel + 1);
                }
            }

        }
    }

    /// <summary>
    /// Handlers are wired before base.OnInit so Page_Load and the button events are attached before
    /// they fire.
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
        this.btnAreaLevel.Click += new System.EventHandler(this.btnAreaLevel_Click);
        this.btnTree.Click += new System.EventHandler(this.btnTree_Click);

    }

    /// <summary>
    /// Opens AddNewArea.aspx for the AREA group with an empty ID in a window named AddNew, so
    /// repeated clicks reuse that window.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        string Code = "";
        Code = "AddNewArea.aspx?Group=AREA" + "&ID=";

        string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=0,width=350,height=400,top=220,left=250');mywin.location.href='" + Code + "';mywin.focus();</script>";
        Response.Write(strScript);
    }


    /// <summary>
    /// Binds page 0 of a fresh search and rebuilds the criteria text. The text starts with the
    /// user's area name, then takes the text saved by the previous search, then adds the chosen
    /// parent and level, each ending in a comma.
    /// </summary>
    private void btnSearch_Click(object sender, System.EventArgs e)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSearch_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

        btnSelectedRecord.Visible = true;

        Criteria = "Area = " + (string)Session["UserAreaName"] + ",";
        grdAreaTree.CurrentPageIndex = 0;
        grdAreaTree.DataSource = areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
        grdAreaTree.DataBind();

        if (grdAreaTree.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        Criteria = Criteria + (string)Session["CriteriaAreaTree"];

        // The navigator handlers and both exports cast this back to DataSet.
        Session["ds"] = grdAreaTree.DataSource;

        if (ddlParent.SelectedIndex > 0)
        {
            Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
        }

        if (ddlLevel.SelectedIndex > 0)
        {
            Criteria = Criteria + "Level = " + ddlLevel.SelectedItem.Text + ",";
        }

        if (Criteria != "")
        {
            // Drops the trailing comma, e.g. "Area = N,Level = L," becomes "Area = N,Level = L".
            Session["CriteriaAreaTree"] = Criteria.Substring(0, (Criteria.Length - 1));
        }
    }

    /// <summary>
    /// CommandArgument is the target page. After binding, the page index, the page count, the rows
    /// on the shown page and their product go to session, e.g. 3 pages with 20 rows shown gives 60.
    /// btnSelectedRecord_Click reads these to pick its page, and dgCenterNav_Command and
    /// dgRightNav_Command do the same.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();

        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int i = Convert.ToInt32(Session["AreaTreePgCount"]);
        int j = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (i * j);
    }

    /// <summary>
    /// SelectedIndex -1 clears the selection, so each list shows its first item, the placeholder;
    /// binding null empties the grid, while Session["ds"] is left as it was.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        ddlParent.SelectedIndex = -1;
        ddlLevel.SelectedIndex = -1;
        grdAreaTree.DataSource = null;
        grdAreaTree.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// The export buttons are shown and hidden with the navigator, so exports are offered only
    /// after a search that returned rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgCenterNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();

        HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int i = Convert.ToInt32(Session["AreaTreePgCount"]);
        int j = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (i * j);

    }

    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Search()";

        grdAreaTree.CurrentPageIndex = (int)e.CommandArgument;
        grdAreaTree.DataSource = (DataSet)Session["ds"];
        grdAreaTree.DataBind();

        HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdAreaTree.PageCount;
        Session["OldDataSet"] = grdAreaTree.Items.Count;
        int i = Convert.ToInt32(Session["AreaTreePgCount"]);
        int j = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (i * j);
    }
    /// <summary>
    /// Writes the Excel export to a file in the page's folder, named from the user name and a
    /// yyyyMMMddhhmmss timestamp. The file is converted when Session["IsExcel"] is true and then
    /// opened in a new window through a startup script.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
        Export exptExcel = new Export();
        string strVal;
        string FileName = string.Empty;
        string PhyPath = string.Empty;
        FileName = (string)Session["UserName"] + "_AreaMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        PhyPath = Server.MapPath(FileName);
        // File.AppendText adds to an existing file, so a file with the same name is removed first.
        if (File.Exists(PhyPath))
        {
            File.Delete(PhyPath);
        }

        StringWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);

        // Export_Master_Excel returns the content as a string, built from the DataSet of the last
        // search and the saved criteria text.
        strVal = exptExcel.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["CriteriaAreaTree"], "", "", (DataSet)Session["ds"], true, true);

        StreamWriter sw = File.AppendText(PhyPath);
        sw.WriteLine(strVal);
        sw.Close();

        bool blnRes = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (blnRes)
        {
            cmGen.SaveAsExcel(PhyPath);
        }



        string Script;

        Script = "<script language=JavaScript>window.open('" + FileName + "','AreaMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The script is registered only once per request, under the key clientScript.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }
    }

    /// <summary>
    /// Sends the last search result as a text attachment named AreaMaster.txt. Response.Clear
    /// discards the page output buffered so far, so the response carries only the exported text,
    /// and Response.End finishes it.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Text_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
        string FileName = "AreaMaster.txt";
        string strName = "Area Master";
        string strExportType = "text";
        Export exptTxt = new Export();

        /* To send the file to front end */
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strExportType;
        string strVal = "";

        strVal = exptTxt.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strName, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(strVal);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");

    }

    /// <summary>
    /// Runs the search again with the current filters and rebinds at a page that fits the new row
    /// count. It uses the page index, page count and Pages total left by the navigator handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        DataSet dsSelRecord = areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
        grdAreaTree.DataSource = dsSelRecord;


        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSelectedRecord_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening SessiondsSELECT";

        // i is the new row count, j the saved page index, t the last page index of the saved page
        // count, Maximumrows the page size, and s the rows on a partly filled last page.
        Session["SessiondsSELECT"] = dsSelRecord.Tables[0].Rows.Count;
        int i = Convert.ToInt32(Session["SessiondsSELECT"]);
        int j = Convert.ToInt32(Session["AreaTreePgIndex"]);
        int Maximumrows = Convert.ToInt32(Session["RowCount"]);
        int r = Convert.ToInt32(Session["AreaTreePgCount"]);
        int t = r - 1;

        int s;
        // A page size of 0 (unpaged) sets s to 0 directly, avoiding a modulo by zero.
        if (Maximumrows == 0)
        {
            s = 0;
        }
        else
        {
            s = (i % Maximumrows);
        }

        int k = Convert.ToInt32(Session["Pages"]);
        // With fewer rows than one page, show page 0. If the saved page comes before the last
        // page, keep it. If the last page is partly filled (s not 0), keep the saved page.
        if (i < Maximumrows)
        {
            grdAreaTree.CurrentPageIndex = 0;

            grdAreaTree.DataBind();
        }
        else
            if (j < t)
            {
                grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);

                grdAreaTree.DataBind();

            }
            else

                if (s == 0)
                {
                    // Here the row count fills whole pages and the saved page was the last one.
                    // Page 0 stays put; if the count equals the saved Pages total, the page is
                    // kept; otherwise it steps back one. Example: size 20, saved index 2 of 3
                    // pages with 1 row shown gives Pages 3; 40 rows now gives s 0 and i not equal
                    // to 3, so index 1.
                    int u;
                    u = j - 1;
                    if (u < 0)
                    {
                        grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);

                        grdAreaTree.DataBind();
                    }
                    else
                        if (i == k)
                        {
                            grdAreaTree.CurrentPageIndex = j;

                            grdAreaTree.DataBind();
                            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
                        }
                        else
                        {

                            grdAreaTree.CurrentPageIndex = j - 1;

                            grdAreaTree.DataBind();
                            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
                        }


                }
                else
                {
                    grdAreaTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);

                    grdAreaTree.DataBind();
                }

        if (grdAreaTree.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        // Keeps the new result for paging and exports.
        Session["ds"] = grdAreaTree.DataSource;

        //Fill Area
        HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for Area";
        string strSql;
        strSql = "";
        // Refills the parent list from AREATREE parents in SUBGROUPMASTER group AREA within the
        // user's areas, with ParentId as the item value rather than the id column used in
        // Page_Load.
        strSql = "SELECT DISTINCT AREATREE.ParentId, SUBGROUPMASTER.Name FROM SUBGROUPMASTER INNER JOIN AREATREE ON SUBGROUPMASTER.Id = AREATREE.ParentId WHERE(SUBGROUPMASTER.GroupId = 'AREA' and SUBGROUPMASTER.id in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')))";

        ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

        ddlParent.DataSource = ds;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");
    }
    /// <summary>
    /// Moves to the area level listing.
    /// </summary>
    protected void btnAreaLevel_Click(object sender, EventArgs e)
    {

        Response.Redirect("AreaLevelListing.aspx");
    
    }
    /// <summary>
    /// Moves to the area tree view.
    /// </summary>
    protected void btnTree_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeView.aspx");
    }
    protected void btnSearch_Click1(object sender, EventArgs e)
    {

    }
}
