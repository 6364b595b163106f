/*
 * Lets a user search user records by branch, user type, name and parent, and page, open, re-query
 * and export the results. Page_Load reads the login from session and makes each button disable
 * itself on click. On the first request it looks up the login's user type, saves it to
 * Session["type"] and fills the filter dropdowns. On every request it loads the login's
 * role-access XML into lbNodes, and only the matching entries there enable the Excel and text
 * exports. btnGo builds the query and stores the result DataSet in Session["ds"]. The navigators,
 * the exports and btnSelectedRecord all read that DataSet, and the navigators also leave
 * page-position values in session for btnSelectedRecord to read.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.Odbc;
using Smile.net;
using System.IO;
using System.Web.SessionState;
using System.Web.Profile;

public class UserMaster : System.Web.UI.Page, IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblParent;
    protected System.Web.UI.WebControls.DropDownList ddlParent;
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    protected System.Web.UI.WebControls.Label lblUserType;
    protected System.Web.UI.WebControls.DropDownList ddlUserType;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgUser;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    private GenClass umGen = new GenClass();
    private UserClass umUser = new UserClass();
    /// <summary>
    /// Holds a readable list of the filters used, as comma-joined "label = value" entries, which
    /// btnGo saves for the Excel export heading.
    /// </summary>
    private string Criteria = "";
    private string mv_Id;
    /// <summary>
    /// Oldds and PageCount are scratch values the navigator handlers use to compute
    /// Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string type = string.Empty;
    private OdbcCommand cm = new OdbcCommand();

    private string strLoginId;
    private string strAreaId;
    protected new DefaultProfile Profile
    {
        get { return ((DefaultProfile)Context.Profile); }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)Context.ApplicationInstance); }
    }
    private void Page_Load(object sender, System.EventArgs e)
    {
        #region btn Disable when Clicked
        string Conn = string.Empty;
        Conn = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection cn = new OdbcConnection(Conn);
        // Setting disabled on the client stops the button from posting on its own, so the explicit
        // postback call is appended to still submit the click while blocking a second one.
        this.btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        this.Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        this.btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        #endregion

        strLoginId = (string)(Session["LoginId"]);
        strAreaId = (string)(Session["UserAreaID"]);

        if (!this.Page.IsPostBack)
        {
            cn.Open();
            cm = new OdbcCommand("select type from usermaster where id = ?", cn);
            // ODBC binds parameters by position to the ? marker, not by name. A missing LoginId is
            // sent as an empty string so the parameter is never null.
            cm.Parameters.AddWithValue("@id", (object)strLoginId ?? string.Empty);
            // The scalar is fetched once to test for a row and again to read it. With no match,
            // type stays empty.
            if(cm.ExecuteScalar() != null)
            {
                type = cm.ExecuteScalar().ToString();
            }
            cn.Close();

            // Stored for later postbacks, where btnGo and btnSelectedRecord convert it to an int
            // to choose between their two query forms.
            Session["type"] = type;

            lblBranch.Text = umGen.getLabelName("BRANCH");
            fillCombo(type);
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing RowCount into 0, which switches paging off. Any
            // positive value becomes the page size.
            int rowsVal = Convert.ToInt32(Session["RowCount"]);
            if (rowsVal > 0)
            {
                dgUser.AllowPaging = true;
                dgUser.PageSize = rowsVal;
            }
            else
                dgUser.AllowPaging = false;   
            
        }
        
        // The file path is built from the login id, so each user reads
        // treeimgs\<login>RoleAccess.XML. Clearing XmlResolver stops the reader from fetching
        // external resources named in the document.
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId+"RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(reader);
        reader.Close();
        XmlNode xnod = xDoc.DocumentElement;  
        AddWithChildren(xnod, 1);
        // ListItem.ToString returns the item text, so a button is enabled only when a text node in
        // the XML equals one of these strings exactly. Nothing in this code disables the buttons.
        foreach (ListItem rptItem in  lbNodes.Items)
        {
            switch (rptItem.ToString())
            {
                case "User - ExportToExcel":
                    this.Export.Enabled = true;
                    break;

                case "User - ExportToText":
                    this.Text.Enabled = true;
                    break;
            }
        }

        // The expiry is set in the past and no-cache is sent, so browsers re-request the page
        // instead of showing a stale result list.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";        
    }
    /// <summary>
    /// Walks the XML depth-first and adds the Value of each node that has one to lbNodes. Element
    /// nodes have a null Value, so in practice the text-bearing nodes under them are what end up in
    /// the list.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string text = xnod.Value;
        if (text != null)
        {
            this.lbNodes.Items.Add(text);

        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode curNode;
                for (curNode = xnod.FirstChild; curNode != null; curNode = curNode.NextSibling)
                {
                    AddWithChildren(curNode, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(System.EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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

    /// <summary>
    /// Builds two things from the filter controls: an SQL fragment of " and ..." clauses, and the
    /// readable Criteria text. It then wraps the fragment in a full query, binds the grid from page
    /// 0 and caches the results for paging and export.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // Removed first so that a search with no filters leaves no old criteria text for the
        // export heading.
        Session.Remove("UserMasterCriteria");
        int type = -1;
        string strCriteria = "";
        Criteria = "";
        if (ddlBranch.SelectedIndex != 0)
        {
            strCriteria = " and Branchid ='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
            // The label text loses its last two characters. For example, a label "Branch :" of
            // length 8 becomes "Branch", giving "Branch = North,".
            Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }
        if (ddlUserType.SelectedItem.Text != "Select Type")
        {
            strCriteria = strCriteria + " and Type ='" + ddlUserType.SelectedValue.Replace("'", "''") + "'";
            Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
        }
        // User type "2" adds a further restriction to the users that fnGetUserChildren returns for
        // the login.
        if (ddlUserType.SelectedValue == "2")
        {
            strCriteria = strCriteria + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "'))";
        }
        if (txtName.Text != "")
        {
            strCriteria = strCriteria + " and UserMASTER.Name Like '%" + txtName.Text.Replace("'", "''") + "%'";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }
        // The placeholder was inserted as a plain string, so its value is its text "Select
        // Parent". Any other value is a parent user id.
        if (ddlParent.SelectedValue != "Select Parent")
        {
            strCriteria = strCriteria + " and id in (select userid from organizationtree where parentid='" + ddlParent.SelectedValue.Replace("'", "''") + "')";
            Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
        }
        type = Convert.ToInt32(Session["type"]);
        // Both query forms return only users mapped to an area whose AreaParentList entry contains
        // one of the login's own area ids. Type 0 allows every type in the fixed user group, and
        // any other type excludes type Id 0.
        if (type == 0)
            strCriteria = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name" +
                        " + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER, " +
                        "userareamapping WHERE USERMASTER.Id=UserAreaMapping.userid and Type " +
                        "in(Select Id from UserType where UserGroup = 'Selsalix Users') and UserAreaMapping.userAREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))  " + 
                        strCriteria + " order by name";
        else
            strCriteria = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name" +
                        " + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER, " +
                        "userareamapping WHERE USERMASTER.Id=UserAreaMapping.userid and Type " +
                        "in(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and UserAreaMapping.userAREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))  " +
                        strCriteria + " order by name";
            
        // The page index is reset because the new result may have fewer pages than the one shown
        // before.
        dgUser.CurrentPageIndex = 0;
        dgUser.DataSource = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strCriteria);
        dgUser.DataBind();
        btnSelectedRecord.Visible = true;
        // The navigators and the export buttons are shown only when the search returned rows.
        navigatorSetting(dgUser.Items.Count != 0 ? true : false);
        // BindGrid and both exports read this cached DataSet, so later paging does not query the
        // database again.
        Session["ds"] = dgUser.DataSource;
        
        if (Criteria != "")
        {
            // Drops the trailing comma. For example, "User Type = Admin,Name Like ab," is saved as
            // "User Type = Admin,Name Like ab".
            Session["UserMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }
        
    }
    private void BindGrid()
    {
        this.dgUser.DataSource = (DataSet)Session["ds"];
        this.dgUser.DataBind();
    }
    /// <summary>
    /// The three navigator handlers are identical. Each one moves to the page given in the command
    /// argument, rebinds from Session["ds"], and records the index, the page count and the row
    /// count of the shown page.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgUser.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the row count of the page now shown. For example, 3 pages
        // viewed on a full page of 10 rows gives 30, but a last page of 5 rows gives 15.
        // btnSelectedRecord compares a fresh row count with this product.
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgUser.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgUser.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// The navigators and both export buttons are shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        this.txtName.Text = "";
        // A SelectedIndex of -1 clears the selection, so each dropdown falls back to showing its
        // first item, the placeholder.
        ddlBranch.SelectedIndex = -1;
        ddlUserType.SelectedIndex = -1;
        ddlParent.SelectedIndex = -1;
        dgUser.DataSource = null;
        dgUser.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// The row's command argument is taken as the user id. The script is written straight into the
    /// response and opens UserDetails.aspx for that id in a popup window named "insert".
    /// </summary>
    private void dgUser_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        mv_Id = (string)(e.CommandArgument);
        string strID;
        strID = "UserDetails.aspx?id=" + mv_Id;

        string strScript;
        strScript = "<" + "Script language=javascript" + ">mywin=window.open('','insert'," +
            "'status=no,width=890,height=370,left=50,top=220');mywin.location.href='" + strID + "';mywin.focus();</" + "script>";

        Response.Write(strScript);
    }

    /// <summary>
    /// Fills the three filter dropdowns. Branches come from customers in the login's area
    /// hierarchy, found by the same AreaParentList substring match used in btnGo. Parents are
    /// organization-tree parents related to the login through fnGetUserChildren. User types depend
    /// on the login's own type.
    /// </summary>
    private void fillCombo(string usertype)
    {
        ddlBranch.DataSource = umGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
                                                   "select distinct Branch as Name,BranchId as id from pcustomer where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // The placeholder value is "Select " plus the label minus its last two characters.
        // btnSelectedRecord checks for the literal "Select Branch", which matches only when the
        // trimmed label is "Branch".
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
        string strSQL = "SELECT DISTINCT ORGANIZATIONTREE.ParentId,USERMASTER.Name FROM USERMASTER INNER JOIN " +
                        "ORGANIZATIONTREE ON USERMASTER.Id = ORGANIZATIONTREE.ParentId WHERE USERMASTER.ID IN " +
                        "(SELECT parentCode FROM fnGetUserChildren('" + strLoginId + "')) OR USERMASTER.ID IN " +
                        "(SELECT USERCODE FROM fnGetUserChildren('" + strLoginId + "')) order by USERMASTER.Name";
        ddlParent.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");
        // This is the same split as in the search queries: a login of type "0" sees every type in
        // the group, and any other login does not see type id 0.
        if (usertype == "0")
        {
             ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users'");
        ddlUserType.DataTextField = "Name";
        ddlUserType.DataValueField = "id";
        ddlUserType.DataBind();
        ddlUserType.Items.Insert(0, "Select Type");
        }
        else
        {
             ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                    "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0");
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "id";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }

       
    }

    /// <summary>
    /// Writes the cached results to an .xls file in the page's folder and opens that file in a new
    /// window through a startup script.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export exp = new Export();
        string strValue = "";
               
        string fileName = string.Empty;
        string filePath = string.Empty;
        // The name joins the session user name, "_UserMaster_" and a timestamp whose hour uses the
        // 12-hour "hh" format. A file with the same name is deleted first so the appended output
        // starts empty.
        fileName = ((string)Session["UserName"] + "_UserMaster_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls");
        filePath = Server.MapPath(fileName);
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        
        // The heading text comes from the page's file name, and the criteria line comes from the
        // text saved by btnGo.
        strValue = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], umGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (String)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);

        StreamWriter file = File.AppendText(filePath);
        file.WriteLine(strValue);
        file.Close();
        // SaveAsExcel runs only when Session["IsExcel"] parses as true. Otherwise the file keeps
        // exactly what Export_Master_Excel returned.
        bool isExcel = (Convert.ToBoolean(Session["IsExcel"].ToString()));
        if (isExcel)
            umGen.SaveAsExcel(filePath);

        string strScript = "<script language=JavaScript>window.open('" + fileName + "','UserMaster'," +
                                  "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center," +
                                  "resizable=yes,status=yes');</" + "script>";

        // The script is registered under one key, so it is added at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }

    /// <summary>
    /// Replaces the whole response with a text rendering of the cached results, sent as the
    /// attachment UserMaster.txt. Response.End ends the request after the write.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "UserMaster.txt";
        string strHeading;
        string wordOrExcel = "text";
        strHeading = "User Master";

        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + wordOrExcel;
        string strValue = "";
        strValue = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strHeading, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(strValue);
        Response.End();
        
        Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Re-runs the search with the current filters. This base query limits users to the login's
    /// children from fnGetUserChildren instead of the area mapping used in btnGo. It then tries to
    /// keep the grid on the page the user was viewing. The criteria text saved for export is left
    /// unchanged.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        int type = -1;
        string strCriteria = "";
        if (ddlBranch.SelectedValue != "Select Branch")
        {
            strCriteria = " and Branchid ='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
        }
        if (ddlUserType.SelectedValue != "Select Type")
        {
            strCriteria = strCriteria + " and Type ='" + ddlUserType.SelectedValue.Replace("'", "''") + "'";
        }
        if (txtName.Text != "")
        {
            strCriteria = strCriteria + " and UserMASTER.Name Like '%" + txtName.Text.Replace("'", "''") + "%'";
        }
        if (ddlParent.SelectedValue != "Select Parent")
        {
            strCriteria = strCriteria + " and id in (select userid from organizationtree where parentid='" + ddlParent.SelectedValue.Replace("'", "''") + "')";
        }
        type = Convert.ToInt32(Session["type"]);
        if (type == 0)
            strCriteria = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name" +
                        " + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type " +
                        "in(Select Id from UserType where UserGroup = 'Selsalix Users') and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) " + strCriteria + " order by name";
        else
            strCriteria = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name" +
                        " + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type " +
                        "in(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) " + strCriteria + " order by name";

        DataSet ds = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strCriteria);
        dgUser.DataSource = ds;
        // The row count goes through session and back. Missing page index, page size and page
        // count values convert to 0.
        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        int dsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int gridPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
        int Gridrows = Convert.ToInt32(Session["RowCount"]);
        int PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        int PageCountvalue = PageCount - 1;
        int Remainder, oldPageCount, Pages;
        // A page size of 0 means paging is off. The remainder is set to 0 directly so the modulo
        // is never taken with a zero divisor.
        if (Gridrows == 0)
            Remainder = 0;
        else
            Remainder = dsCount % Gridrows;
        Pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means only page 0 exists. A saved index that is still before
        // the last recorded page is reused as is.
        if (dsCount < Gridrows)
        {
            dgUser.CurrentPageIndex = 0;
            dgUser.DataBind();
        }
        else if (gridPageIndex < PageCountvalue)
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            dgUser.DataBind();
        }
        else if (Remainder == 0)
        {
            oldPageCount = gridPageIndex - 1;
            // On page index 0 there is no earlier page to step back to, so the saved index is
            // kept.
            if (oldPageCount < 0)
            {
                dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
                dgUser.DataBind();
            }
            else
            {
                if (dsCount == Pages)
                {
                    dgUser.CurrentPageIndex = gridPageIndex;
                    dgUser.DataBind();
                    Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
                }
                else
                {
                    dgUser.CurrentPageIndex = gridPageIndex - 1;
                    dgUser.DataBind();
                    Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            dgUser.DataBind();
        }
        navigatorSetting(dgUser.Items.Count != 0 ? true : false);
        // The re-queried DataSet replaces the cached one, so later paging and exports use the
        // refreshed rows.
        Session["ds"] = dgUser.DataSource;
    }
}
