/*
 * Searches CONTROLMASTER entries by name and pages through the results in dgControls. On every
 * request it also fills lbNodes with the node values of the current login's RoleAccess XML file.
 * The search result is kept in Session["ds"], so the pager handlers rebind without querying again.
 * Page size comes from Session["RowCount"] on first load. Handlers are wired in
 * InitializeComponent, called from OnInit.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Xml;

public partial class TileMaster : System.Web.UI.Page
{
    string constr = string.Empty;
    string strQuery = string.Empty;
    GenClass objGen = new GenClass();
    Export objEx = new Export();
    string strImageName = string.Empty;
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();

    string Criteria = "";
    private OdbcConnection conn;
    private OdbcCommand cmd;

    private string mv_Id;
    private int Oldds, PageCount;

    private string strLoginId, strAreaId;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The button is disabled in the browser before the form posts, so the postback is raised
        // explicitly through GetPostBackEventReference to make the server Click event still fire.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        if (!this.Page.IsPostBack)
        {
            navigatorSetting(false);
            int dRecordCnt = 0;
            // Convert.ToInt32 turns a missing Session value into 0, and 0 or less turns paging
            // off.
            dRecordCnt = Convert.ToInt32(Session["RowCount"]);
            if (dRecordCnt > 0)
            {
                dgControls.AllowPaging = true;
                dgControls.PageSize = dRecordCnt;
            }
            else
            {
                dgControls.AllowPaging = false;
            }
        }

        // The file path is built from the login id and read on every request, postbacks included.
        XmlTextReader  xtr = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));

        xtr.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        xtr.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(xtr);
        xtr.Close();
        XmlNode root = doc.DocumentElement;
        AddWithChildren(root, 1);
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the tree depth-first in document order and adds every node that has a Value, such as
    /// text, CDATA and comments; element nodes have none. intLevel is only passed down.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string temp = xnod.Value;
            lbNodes.Items.Add(temp);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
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

    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.dgControls.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgUser_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {

    }
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        Session.Remove("UserMasterCriteria");
        string strSearch = "";
        Criteria = "";
        
        // Excludes entries whose main_menu_id is 0 or equals the Id of the top-level
        // AdvancedOptions.aspx entry with MenuId '00.00'.
        strSearch = "select cast(id as int) as Id, Name, MenuDescription,Alias from CONTROLMASTER where main_menu_id not in  (0,(select Id from CONTROLMASTER where Url = 'AdvancedOptions.aspx' and MenuId = '00.00' and Main_Menu_Id = 0))";

        if (txtName.Text != "")
        {
            // Quotes are doubled for the literal; % and _ typed in the name still act as LIKE
            // wildcards.
            strSearch = strSearch + " and CONTROLMASTER.Name Like '%" + txtName.Text.Replace("'", "''") + "%'";
        }

        strSearch += " order by Name";

        dgControls.CurrentPageIndex = 0;
        dgControls.DataSource = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
        dgControls.DataBind();
        btnSelectedRecord.Visible = true;
        if (dgControls.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
            navigatorSetting(false);

        // BindGrid casts this value back to DataSet when paging.
        Session["ds"] = dgControls.DataSource;

        if (Criteria != "")
        {
            Session["TileMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }
    }

    private void BindGrid()
    {
        dgControls.DataSource = (DataSet)Session["ds"];

        dgControls.DataBind();

    }
    /// <summary>
    /// Saves the page index, the page count and the row count of the shown page. Session["Pages"]
    /// is their product, e.g. 4 pages with 10 rows shown gives 40. The three pager handlers use
    /// different index and count keys.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        Session["TileMasterPgIndex"] = dgControls.CurrentPageIndex;
        Session["TileMasterPgCount"] = dgControls.PageCount;
        Session["OldDataSet"] = dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["TileMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        Session["TileMasterMasterPgIndex"] = dgControls.CurrentPageIndex;
        Session["TileMasterPgCount"] = dgControls.PageCount;
        Session["OldDataSet"] = dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["TileMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        Session["UserMasterPgIndex"] = dgControls.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgControls.PageCount;
        Session["OldDataSet"] = dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;
    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        dgControls.DataSource = null;
        dgControls.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;

    }

    private void dgUser_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Opens UserDetails.aspx for the clicked row's id in a new browser window, using script
        // written into the response.
        mv_Id = (string)e.CommandArgument;
        string strvalue = "UserDetails.aspx?id=" + mv_Id;
        string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + strvalue + "';mywin.focus();</script>";
        Response.Write(strScript);
    }
}
