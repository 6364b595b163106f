/*
 * Code-behind for a page that searches distributor–division verification records, shows them in a
 * paged grid, and exports the current result to Excel or plain text. Page_Load reads the user's
 * role-access XML and enables the export buttons the user is allowed. btnGo_Click builds the
 * search SQL, stores both the query and the result DataSet in Session, and every later handler
 * works from those Session values. The navigation handlers and btnSelectedRecord_Click share
 * Session keys for page index, page count and row counts, so a search must run before paging,
 * re-querying or exporting.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;

using System.Xml;

using System.IO;
using System.Xml.XPath;

public partial class DistributorDivisionVerification : System.Web.UI.Page
{
    #region ClassDeclaration
    /// <summary>
    /// Shared helpers: dmGen fills combos and resolves labels and headings, dmDistributor runs the
    /// search query, and exp writes export files and the error log.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    #endregion
    String mv_Id;
    //Member Variables
    String Criteria = "";
    /// <summary>
    /// Scratch values the navigation handlers use to compute Session["Pages"]; they are not kept
    /// between requests.
    /// </summary>
    int Oldds, PageCount;
    OdbcCommand cm;

    /// <summary>
    /// Taken from Session on every load; strLoginId scopes the distributor list and picks the
    /// role-access file.
    /// </summary>
    string strLoginId, strAreaId;
    /// <summary>
    /// Copied from txtAreaID into Session["areaViewId"] on each search.
    /// </summary>
    string areaViewId;

    #region Page_Load1
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through the script from
        // GetPostBackEventReference, because a disabled button would not submit itself. This keeps
        // the server event firing and blocks a second click.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGo, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnReset, "").ToString());
        
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"]; 

        if (!Page.IsPostBack)
        {
            // Label text comes from configuration, and the combo prompts and search criteria below
            // are built from it.
            lblDistributor.Text = dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = dmGen.getLabelName("DIVISION");

            fillCombo();
            navigatorSetting(false);
            // Session["RowCount"] sets the grid page size; a value of zero or less turns paging
            // off, and btnSelectedRecord_Click treats zero as "no remainder".
            int i = Convert.ToInt32(Session["RowCount"]);
            if (i > 0)
            {
                dgDistributors.AllowPaging = true;
                dgDistributors.PageSize = i;
            }
            else
                dgDistributors.AllowPaging = false;
        }

        //code for role access
        XmlTextReader reader = new XmlTextReader(@HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // The file is named after the login id, so each user has their own list of permitted
        // actions; every node value in it becomes one entry in lbNodes.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode x = doc.DocumentElement;
        AddWithChildren(x, 1);
        foreach (ListItem lbi in lbNodes.Items)
        {
            // ListItem.ToString returns the item text, so an action is enabled only when a node's
            // text matches one of these strings exactly.
            switch (lbi.ToString())
            {
                case "DistributorDivisionVerification - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "DistributorDivisionVerification - ExportToText":
                    this.Text.Enabled = true;
                    break;
            }
        }//end code for role access

        // An absolute expiry in the past plus Expires = 0 and no-cache stops the browser from
        // reusing a stale copy of the results page.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    #endregion Page_Load

    
    #region  function to adding child to the main root node
    /// <summary>
    /// Walks the XML tree depth-first. Only nodes with a non-null Value, such as text nodes, add an
    /// entry; element nodes have a null Value and only recurse into their children. intLevel grows
    /// by one per depth level.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strText = new string(' ', 2 * intLevel);
        XmlNode xnodWorking;
        string strText1 = xnod.Value;
        if (strText1 != null)
        {
            strText1 = strText1;
            lbNodes.Items.Add(strText1);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttributes = xnod.Attributes;

            foreach (XmlNode xnodAttribute in mapAttributes)
            {
            }

            if (xnod.HasChildNodes)
            {
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                    AddWithChildren(xnodWorking, intLevel + 1);
            }
        }
    }
    #endregion to adding Child

    #region EscapeSql
    private static string EscapeSql(string value)
    {
        // Doubles single quotes so that a value can sit inside a quoted SQL literal, for example
        // O'Neil becomes O''Neil; null passes through unchanged.
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion

    #region fillCombo
    private void fillCombo()
    {
        try
        {
            // The prompt item inserted at index 0 after binding is what btnGo_Click tests with
            // SelectedIndex != 0 to mean "no filter".
            ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id, Name from SUBGROUPMASTER where GroupId = 'DIVISION' order by Name");
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            // Drops the last two characters of the label text to build the prompt; a label shorter
            // than two characters would make Substring throw.
            ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + "");
            
            // Lists only distributors in areas whose AreaParentId contains, by LIKE substring
            // match, one of the user's mapped area ids.
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DistributorId as id,Distributor as name from PDistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivisionVerification.aspx.cs :fillCombo()", ex.ToString());
        }
    }
    #endregion
    #region BindGrid
    private void BindGrid()
    {
        // Rebinds from the DataSet that the last search or re-query saved in Session, so paging
        // does not hit the database.
        dgDistributors.DataSource = (DataSet)Session["ds"];
        dgDistributors.DataBind();
    }
    #endregion BindGrid

    #region Page events handler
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

        dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
        dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
        dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Navigation buttons
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int, the target page index; the three navigation
        // handlers are identical.
        dgDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistributors.PageCount;
        Session["OldDataSet"] = dgDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times the row count of the page just shown. For example, three pages with one
        // row on the last page gives 3, which btnSelectedRecord_Click compares with a new row
        // count.
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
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

    private void dgRightNav_Command(Object sender, CommandEventArgs e)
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

    private void navigatorSetting(bool bVal)
    {
        // Left, center and right navigation controls are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region Page Control Events
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears both selections, empties the grid and hides the export and re-query buttons until
        // the next search.
        ddlDistributor.SelectedIndex = -1;
        ddlDivision.SelectedIndex = -1;
        dgDistributors.DataSource = null;
        dgDistributors.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
        txtAreaID.Text = "";
    }
    #region ExportToExcel
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strFilePath = string.Empty;
        string dirPath = string.Empty;
        string fileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in DistributorDivisionVerification.aspx.cs :Export_Click";
        Session["ErrorPosition"] = "Before calling Export_Click";
        try
        {

            // The extension comes from Session and is used both in the file name and in the
            // AddExcelObject call, so the two stay consistent.
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            #region fileName

            // The file name is the user name plus a timestamp in year, short month name, day and
            // 12-hour clock format, so repeated exports get distinct names.
            strFilePath = Session["UserName"] + "_DistributorDivisionVerificationMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;

            #endregion

            #region Variables
            string strFile = string.Empty;
            #endregion

            // Uses the saved search result and the readable filter text stored by btnGo_Click; the
            // filter text is null when no filter was chosen.
            strFile = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["DistMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Button2_Click()";

            dirPath = Server.MapPath(strFilePath);

            // The workbook is written to the path mapped from the relative name, and the browser
            // later opens that same relative name.
            exp.AddExcelObject(dirPath, strFile, fileExtension);

            string strScript = "<script language=JavaScript>window.open('" + strFilePath + "','DistributorDivisionVerificationMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered once per request under the key "clientScript", so only the
            // first registration takes effect.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivisionVerification.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    #endregion
    #region ExportToText
    private void Text_Click(object sender, System.EventArgs e)
    {

        string strFilePath = "DistributorDivisionVerificationMaster.txt";
        string Title = "Distributor Division Verification Master";
        string attach = "text";
        Export export = new Export();
        //Clearing the response
        Response.Clear();
        //Adding the Header to the file
        Response.AddHeader("content-disposition", "attachment;filename=" + strFilePath);
        Response.Charset = "";
        //Setting the content type
        Response.ContentType = "application/vnd." + attach;
        //getting the content
        string s = "";

        s = export.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], Title, string.Empty, string.Empty, string.Empty, (DataSet)Session["ds"], true, true);
        Response.Write(s);
        // Response.End sends the buffered text and stops the page from rendering its normal HTML
        // after it.
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion
    #region CheckState
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // The old criteria text is removed first, so an export after a search with no filters
        // carries no stale criteria.
        Session.Remove("DistMasterCriteria");
        areaViewId = "";
        Criteria = "";
        areaViewId = txtAreaID.Text;
        Session["areaViewId"] = areaViewId;

        string whereClause = "";
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select Branch";
        try
        {
            // Index 0 is the prompt item, so any other index adds a condition; an empty
            // whereClause means no extra filter.
            if (ddlDistributor.SelectedIndex != 0)
            {
                whereClause = " and PDistributor.DistributorId = '" + EscapeSql(ddlDistributor.SelectedValue) + "' ";
                // Criteria gathers readable "label = value," pairs for export headings; the
                // trailing comma is trimmed when it is saved.
                Criteria = Criteria + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " = " + ddlDistributor.SelectedItem.Text + ",";
            }

            if (ddlDivision.SelectedIndex != 0)
            {
                whereClause = whereClause + " and PItem.DIVISIONID ='" + EscapeSql(ddlDivision.SelectedValue) + "' ";
                Criteria = Criteria + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " = " + ddlDivision.SelectedItem.Text + ",";
            }

            // The filter conditions built above start with " and", so they are appended after the
            // fixed join conditions, which restrict results to active distributors and active
            // items.
            whereClause = "select distinct PDistributor.DistributorId as ID, Distributor as Name, PItem.DIVISIONID, DIVISION , DDV.IsValidated, replace(convert(NVARCHAR, DDV.ValidatedFromDate, 106), ' ', '-') as ValidatedFromDate  from DistributorDivisionVerification as DDV, PDistributor  , PItem where  DDV.DistributorId = PDistributor.DistributorId and PDistributor.IsActive='true' and PItem.DIVISIONID = DDV.DivisionId and PItem.IsActive = 'true' " + whereClause;

            whereClause += " Order by name";
            // The full query is saved so btnSelectedRecord_Click can re-run it without rebuilding
            // filters.
            Session["whereClause"] = whereClause;

            // A new search always starts on the first page, whatever page was shown before.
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
            // The grid's data source is saved as the DataSet that BindGrid, the exports and the
            // re-query read back.
            Session["ds"] = dgDistributors.DataSource;
            if (Criteria != "")
            {
                Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
            }

            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            string whereClause = "";
            // Re-runs the query saved by the last search, so this handler depends on btnGo_Click
            // having run in the session.
            whereClause = (string)Session["whereClause"];

            DataSet dssrch = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], whereClause);

            dgDistributors.DataSource = dssrch;
            Session["SessiondsSELECT"] = dssrch.Tables[0].Rows.Count;
            int countSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PageIndexValue = Convert.ToInt32(Session["DistMasterPgIndex"]);
            int RowCountValue = Convert.ToInt32(Session["RowCount"]);
            int PageCountValue = Convert.ToInt32(Session["DistMasterPgCount"]);
            // NewPageCount is the index of the last page from the previous paging state.
            // DecimalCount is the number of rows on a partly filled final page, or 0 when the rows
            // fill the pages exactly or paging is off.
            int NewPageCount = PageCountValue - 1;
            int DecimalCount;
            if (RowCountValue == 0)
            {
                DecimalCount = 0;
            }
            else
            {
                DecimalCount = countSELECT % RowCountValue;
            }
            int OldPageCount = Convert.ToInt32(Session["Pages"]);

            // Results that fit on one page always show page 0. An index before the old last page
            // is kept as it was.
            if (countSELECT < RowCountValue)
            {
                dgDistributors.CurrentPageIndex = 0;
                dgDistributors.DataBind();
            }
            else if (PageIndexValue < NewPageCount)
            {
                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                dgDistributors.DataBind();
            }
            else if (DecimalCount == 0)
            {
                // Example: with RowCount 10, 20 rows now, and last viewed page 2 of 3 with one
                // row, Pages is 3. Then 20 % 10 = 0 and pgIndex = 1, and since 20 != 3 the grid
                // moves back to page 1 because the old last page no longer exists.
                int pgIndex = PageIndexValue - 1;
                if (pgIndex < 0)
                {
                    dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    dgDistributors.DataBind();
                }
                else if (countSELECT == OldPageCount)
                {
                    dgDistributors.CurrentPageIndex = PageIndexValue;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
                else
                {
                    dgDistributors.CurrentPageIndex = PageIndexValue - 1;
                    dgDistributors.DataBind();
                    Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                }
            }
            else
            {
                // The final page is still partly filled, so the stored index stays valid.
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
            // The new result replaces the saved DataSet, so later paging and exports use the
            // refreshed rows.
            Session["ds"] = dssrch;
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :btnSelectedRecord_Click()", ex.ToString());
        }
    }
    #endregion

    #endregion
}
