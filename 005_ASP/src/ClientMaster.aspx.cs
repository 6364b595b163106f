/*
 * Serves a client search page: btnGo_Click queries clientmaster by a name fragment, binds the rows
 * to the dgUser grid and caches them in Session["ds"], which BindGrid, the paging handlers and the
 * exports reuse instead of querying again. The three navigator controls set the page index and
 * save the index, the page count and a row figure in session. btnSelectedRecord_Click reads those
 * values back to rerun the search while keeping the user on a page that still exists. Clicking a
 * row opens ClientDetails.aspx in a popup. Each request also loads the user's role-access XML into
 * lbNodes and marks the response as already expired.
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
using Smile;

public partial class ClientMaster : System.Web.UI.Page
{
    #region DECLARATIONS

    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    Brands brands = new Brands();
    Export exp = new Export();
    private DataSet ds;
    private string mv_Id;
    private string connectionString;
    /// <summary>
    /// Oldds and PageCount only hold session values while the navigator handlers compute
    /// Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    string strLoginId = string.Empty;
    string strAreaId = string.Empty;
    string Criteria = string.Empty;
    #endregion

    #region eventhandler

    protected void Page_Load(object sender, System.EventArgs e)      
    { 
        // Each button disables itself on click and then starts the postback through the generated
        // call, because a disabled button would not submit on its own; this blocks a second click
        // while the request runs.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, ""));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, ""));

        strLoginId =  (String)Session["LoginId"];
        strAreaId = (String)Session["UserAreaID"];

        if (!IsPostBack)
        {
            navigatorSetting(false);
            // Session RowCount is the page size; zero or a missing value turns paging off, and
            // btnSelectedRecord_Click treats zero the same way.
            int i = Convert.ToInt32(Session["RowCount"]);
            if (i > 0)
            {
                dgUser.AllowPaging = true;
                dgUser.PageSize = i;
            }
            else
            {
                dgUser.AllowPaging = false; 
            }
        }

        #region TREE VIEW
        // The role-access file is named after the login id and read on every request; with
        // XmlResolver set to null the reader does not fetch external resources the XML refers to.
        XmlTextReader xTreeReader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xTreeReader.WhitespaceHandling = WhitespaceHandling.None;
        xTreeReader.XmlResolver = null;
        XmlDocument XTreeDoc = new XmlDocument();
        XTreeDoc.Load(xTreeReader);
        xTreeReader.Close();

        XmlNode nd = XTreeDoc.DocumentElement;
        // Walking from the root element adds the text values of the document to lbNodes.
        AddWithChildren(nd, 1); //Start with level 1
        ListItem item;

        foreach (ListItem li in lbNodes.Items)
        {
            item = li;
            switch (item.ToString())
            {
                case "User - ExportToExcel":
                    break;
                case "User - ExportToText":
                    break;

            }
        }
        #endregion

        // An expiry date in the past and the no-cache header make the browser request the page
        // again rather than show a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Depth-first walk: a node with a non-null Value, such as a text node, is added to lbNodes
    /// when reached, and an element's children are visited in document order with intLevel one
    /// higher. Attributes are not child nodes, so their values are never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strIndent = new string(' ', intLevel * 2);

        // Add text node
        if (xnod.Value != null)
        {
            string strUrl = xnod.Value;
            strUrl = strUrl + @"";
            lbNodes.Items.Add(strUrl);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrCol = xnod.Attributes;

            foreach (XmlNode tmpattrNod in attrCol)
            {
                XmlNode attrNod = tmpattrNod;
            }

            if (xnod.HasChildNodes)   
            {
                for (XmlNode nod = xnod.FirstChild; nod != null; nod = nod.NextSibling)
                {
                    AddWithChildren(nod, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// Handlers are wired in InitializeComponent before base.OnInit, so they are in place when the
    /// Load event fires.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
    #endregion
    
    #region WEB FORM DESIGNER GENERATED CODE
    private void InitializeComponent()
    {   
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
       
        this.dgUser.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgUser_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {

    }
    #region OtherFunctions
    /// <summary>
    /// The name filter doubles each single quote so the text stays inside the SQL string literal;
    /// with an empty box every client is returned. The page index goes back to 0 because a new
    /// result may have fewer pages than the one shown before.
    /// </summary>
    public void btnGo_Click(System.Object sender, System.EventArgs e)
    {
        Session.Remove("ClientMasterCriteria");
        string strSql = "";
        Criteria = "";
        if (txtName.Text != "")
        {
            strSql = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster where Client Like '%" + txtName.Text.Replace("'", "''") + "%'";

        }
        else
        {
            strSql = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster";

        }
        dgUser.CurrentPageIndex = 0;
        Session["ClientMasterPgIndex"] = 0;
        dgUser.DataSource = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        dgUser.DataBind();
        btnSelectedRecord.Visible = true;
        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The bound result is cached for BindGrid, the exports and the paging handlers, which
        // never query again.
        Session["ds"] = dgUser.DataSource;

        if (Criteria != "")
        {
            Session["ClientMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }
    }

    /// <summary>
    /// Rebinds from the cached result; Session["ds"] must hold a DataSet, as set by btnGo_Click or
    /// btnSelectedRecord_Click.
    /// </summary>
    private void BindGrid()
    {
        dgUser.DataSource = (DataSet)Session["ds"];
        dgUser.DataBind();
    }
    /// <summary>
    /// CommandArgument must be a boxed int, or the cast throws. Pages is the page count times the
    /// rows on the page now shown: 3 pages with 10 rows shown give 30, but landing on a last page
    /// of 4 rows gives 12, and btnSelectedRecord_Click compares the row total with this value.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["ClientMasterPgIndex"] = this.dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = this.dgUser.PageCount;
        Session["OldDataSet"] = this.dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; the navigators differ only in the page index they pass.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["ClientMasterPgIndex"] = this.dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = this.dgUser.PageCount;
        Session["OldDataSet"] = this.dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right-hand navigator.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["ClientMasterPgIndex"] = this.dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = this.dgUser.PageCount;
        Session["OldDataSet"] = this.dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Shows or hides all three navigators together; they are hidden whenever the grid has no rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Clears the search box and the grid and hides the navigators and the refresh button until the
    /// next search.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        dgUser.DataSource = null;
        dgUser.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// CommandArgument is the row's client id; it is URL-encoded for the query string and then
    /// JavaScript-encoded for the single-quoted script literal. The popup is opened blank under the
    /// window name insert and then given the URL, so later clicks reuse that window.
    /// </summary>
    private void dgUser_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        mv_Id = (string)e.CommandArgument;
        string strURL = HttpUtility.JavaScriptStringEncode("ClientDetails.aspx?id=" + HttpUtility.UrlEncode(mv_Id));
        string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=400,height=250,left=270,location=center,top=220');mywin.location.href='" + strURL + "';mywin.focus();</script>";

        Response.Write(strScript);
    }
    /// <summary>
    /// Writes the cached result to a file in the site folder named after the user and the current
    /// time, deleting any file of that name first because AppendText would otherwise add to it.
    /// When Session["IsExcel"] is true the file goes through SaveAsExcel, and that value must parse
    /// as a boolean. A startup script then opens the file in a new window, registered at most once
    /// under the key clientScript.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export exp = new Export();
        string strData = "";
        string strExcelFile = string.Empty;
        string FilePath = string.Empty;
        strExcelFile = Session["UserName"] + "_UserMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        FilePath = Server.MapPath(strExcelFile);
        if (System.IO.File.Exists(FilePath))
            System.IO.File.Delete(FilePath);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], umGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter sw = System.IO.File.AppendText(FilePath);
        sw.WriteLine(strData);
        sw.Close();
        bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel)
        {
            umGen.SaveAsExcel(FilePath);
        }
        string strScript = "<script language=JavaScript>window.open('" + strExcelFile + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

    }


    /// <summary>
    /// Sends the cached result as a text attachment in place of the page; Response.End stops the
    /// rest of the page from being written.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string attachment = "UserMaster.txt";
        string pageTitle = "User Master";
        string fileType = "text";
        Export exp = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + fileType;
        string strData = "";
        strData = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], pageTitle, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strData);
        Response.End();

    }   
    #endregion

    /// <summary>
    /// Reruns the search and chooses a page index that still holds rows. ssds is the new row count,
    /// sspds the saved page index, ssrc the page size, sspgc the saved page count, c the last saved
    /// page index and spg the saved Pages value.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        string strSql = "";
        if (txtName.Text != "")
        {
            // This filter is built first and appended after the main query, which is assigned
            // below. It must start with "where" so it filters the main query.
            strSql += " where Client Like '%" + txtName.Text.Replace("'", "''") + "%'";

        }
        strSql = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster" + strSql;
        DataSet ds = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        dgUser.DataSource = ds;
        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        int ssds = Convert.ToInt32(Session["SessiondsSELECT"]);
        int sspds = Convert.ToInt32(Session["ClientMasterPgIndex"]);
        int ssrc = Convert.ToInt32(Session["RowCount"]);
        int sspgc = Convert.ToInt32(Session["ClientMasterPgCount"]);
        int c = sspgc - 1;
        int remainder;

        // With paging off the page size is 0 and the modulo would divide by zero, so remainder is
        // taken as 0.
        if (ssrc == 0)
        {
            remainder = 0;
        }
        else
        {
            remainder = ssds % ssrc;
        }
        int spg = Convert.ToInt32(Session["Pages"]);

        if (ssds < ssrc)
        {
            // Fewer rows than one page means only page 0 exists.
            dgUser.CurrentPageIndex = 0;
            dgUser.DataBind();
        }
        else if (sspds < c)
        {
            // A saved page before the last one still exists, so it is kept.
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
            dgUser.DataBind();
        }
        else if (remainder == 0)
        {
            // Reached on the last saved page when the rows now fill whole pages, so that page may
            // have gone. With 10 per page and 21 rows, page 2 shows 1 row and Pages is 3; after a
            // record goes there are 20 rows, 20 is not 3, so the index steps back to 1. With 30
            // rows and 10 shown on page 2, Pages is 30, equal to the row count, so page 2 stays.
            int a = sspds - 1;
            if (a < 0)
            {
                dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
                dgUser.DataBind();
            }
            else if (ssds == spg)
            {
                dgUser.CurrentPageIndex = sspds;
                dgUser.DataBind();
                Session["ClientMasterPgIndex"] = this.dgUser.CurrentPageIndex;
            }
            else
            {
                dgUser.CurrentPageIndex = sspds - 1;
                dgUser.DataBind();
                Session["ClientMasterPgIndex"] = this.dgUser.CurrentPageIndex;
            }
        }
        else
        {
            // The rows leave a partly filled last page, so the saved page is kept.
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
            dgUser.DataBind();
        }

        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The refreshed result replaces the cache used by paging and the exports.
        Session["ds"] = dgUser.DataSource;
    }
}
