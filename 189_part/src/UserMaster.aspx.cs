/*
 * Serves a search page over user records. On first load it reads the signed-in user's type, fills
 * the branch, parent and user type filters, and sets grid paging from the session row count. On
 * every request it reads that user's role XML into a hidden list that decides which export buttons
 * are enabled. The Go button builds a filtered SQL query, binds the grid, and saves the result and
 * a readable criteria string in session. The navigator handlers page through that saved data set
 * and record the page position, which the selected-record button uses to choose a valid page after
 * it reruns the search under a different scope.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using User;
using General;
using Export;
using Smile.net;

public partial class UserMaster : System.Web.UI.Page
{
    GenClass umGen = new GenClass();
    UserClass umUser = new  UserClass();
    string mv_Id;
    /// <summary>
    /// Scratch values for the navigator handlers; they are recomputed from session each time and
    /// carry nothing between requests.
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Readable filter summary built by btnGo_Click from comma-terminated "label = value," parts;
    /// the last comma is trimmed before it is stored in session for the Excel header.
    /// </summary>
    string Criteria = "";
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// Type of the signed-in user as read in Page_Load, left empty when no row matches; it is
    /// copied to Session["type"] because this field is not kept between requests.
    /// </summary>
    private string type=string.Empty;
    OdbcCommand cm = new OdbcCommand();

    #region WebForm1 Designer generated code

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    #endregion
    
    void InitializeComponent()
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

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal built by
    /// concatenation, e.g. O'Neil becomes O''Neil; null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        string StrConnection=string.Empty;
            StrConnection = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
            OdbcConnection odbccon = new OdbcConnection(StrConnection);

        // Each button disables itself on click and then posts back through the generated postback
        // script, because a disabled button would not submit the form by itself; this blocks a
        // second click while the request runs.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {
                // The type is read only on first load; ExecuteScalar returns null when no row
                // matches, so type stays empty and fillCombo takes its non-zero branch.
                odbccon.Open();
                cm = new OdbcCommand("select type from usermaster where id = ?", odbccon);
                cm.Parameters.AddWithValue("@id", (object)strLoginId ?? DBNull.Value);
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                odbccon.Close();
            Session["type"] = type;
            lblBranch.Text = umGen.getLabelName("BRANCH");
            fillCombo(type);
            navigatorSetting(false);
            // Session["RowCount"] is the page size; a missing value converts to 0 and, like any
            // value of 0 or less, turns paging off so every row shows on one page.
            int DisplaySpinner = Convert.ToInt32(Session["RowCount"]);
            if (DisplaySpinner > 0)
            {
                dgUser.AllowPaging = true;
                dgUser.PageSize = DisplaySpinner;
            }
            else
            {
                dgUser.AllowPaging = false;
            }        
        }
        //Tree Menu/Create User code begins here
        XmlTextReader rdr = new XmlTextReader(this.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // With no resolver, the reader does not fetch external resources such as a referenced DTD.
        rdr.XmlResolver = null;

        rdr.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(rdr);
        rdr.Close();
        XmlNode xndoc = doc.DocumentElement;
        AddWithChildren(xndoc, 1);
        // Only exact item texts match, e.g. an entry "User - ExportToExcel" enables Export and
        // "User - ExportToText" enables Text.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                #region User
                case "User - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "User - ExportToText":
                    Text.Enabled = true;
                    break;
                #endregion
            }
        }

        // An expiry in the past plus no-cache makes the browser request the page again rather than
        // show a cached copy, e.g. after Back.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    //This function traverses through the nodes of the xml doc and adds each node value to
    //hidden list-box control in format: User - Add...> lbNodes.Items.Add(n)

    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNamedNodeMap xnmNodeAttributes;
        string tmp = new String(' ', 2 * intLevel);

        string n;
        // Element nodes have a null Value, so only nodes that carry text, such as text, CDATA and
        // comment nodes, add an item; e.g. <Menu><Item>User - Add</Item></Menu> adds just "User -
        // Add".
        n = xnod.Value;
        if (n != null)
        {
            n = n + "";
            lbNodes.Items.Add(n);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            xnmNodeAttributes = xnod.Attributes;

            foreach (XmlNode xnod1 in xnmNodeAttributes)
            {
            }
            // Children are visited depth first in document order, so list items follow the order
            // of the text in the file.
            if (xnod.HasChildNodes == true)
            {
                XmlNode xnod2 = xnod.FirstChild;
                for (xnod2 = xnod.FirstChild; xnod2 != null; xnod2 = xnod2.NextSibling)
                    AddWithChildren(xnod2, intLevel + 1);
            }
        }
    }


    protected void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {


    }

    #region Search in Grid
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        string StrConnection=string.Empty;
            StrConnection = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        Session.Remove("UserMasterCriteria");
        // This local int hides the string field of the same name; Session["type"] holds the text
        // read in Page_Load and is converted here.
        int type =-1;
        string strCmd = "";
        type = Convert.ToInt32(Session["type"]);
        Criteria = "";
        // Index 0 is the "Select ..." placeholder inserted by fillCombo, so any other index adds a
        // branch filter.
        if (ddlBranch.SelectedIndex != 0)
        {
            strCmd = " and Branchid ='" + SqlText(ddlBranch.SelectedValue) + "'";
            // The label loses its last two characters, e.g. "Branch :" gives "Branch", so the
            // label text must be at least two characters long.
            Criteria +=lblBranch.Text.Substring(0, lblBranch.Text.Length - 2)+ " = " + ddlBranch.SelectedItem.Text +",";
        }
        // For type 0 the list values are Id+1 (see fillCombo), so one is subtracted to get the
        // stored Type; e.g. selected value 3 filters Type '2' and, because that Id is 2, also
        // limits rows to the signed-in user's children.
        if (type == 0)
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                strCmd = strCmd + " and Type ='" + (Convert.ToInt32(ddlUserType.SelectedValue)-1) + "'";
                Criteria = Criteria + "User Type = "+ddlUserType.SelectedItem.Text+",";
            }
            if (ddlUserType.SelectedItem.Text != "Select Type" && Convert.ToInt32(ddlUserType.SelectedValue) - 1 == 2)
            {
                strCmd = strCmd + " and id in (select usercode from fnGetUserChildren ('" + SqlText(strLoginId) + "'))";
            }
        }
        else
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                strCmd = strCmd + " and Type ='" + SqlText(ddlUserType.SelectedValue) + "'";
                Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
            }
            // In this branch the list values are the raw Ids, so value "2" adds the same children
            // limit.
            if (ddlUserType.SelectedValue == "2")
            {
                strCmd = strCmd + " and id in (select usercode from fnGetUserChildren ('" + SqlText(strLoginId) + "'))";
            }
        }

        if (txtName.Text != "")
        {

            strCmd = strCmd + " and UserMASTER.Name Like '%" + SqlText(txtName.Text) + "%'";
            Criteria = Criteria + "Name Like "+txtName.Text+",";
        }
            // The placeholder was inserted as text only, so its value equals its text and can be
            // compared with SelectedValue.
            if (ddlParent.SelectedValue != "Select Parent")
            {
                strCmd = strCmd + " and id in (select userid from organizationtree where parentid='" + SqlText(ddlParent.SelectedValue) + "')";
                Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text+",";
            }
        // Both queries keep users mapped to an area whose AreaParentId string contains one of the
        // signed-in user's areas and add " (CLOSED)" to inactive names; the non-zero branch also
        // drops Type 0. The filters built above are appended after these conditions, which is why
        // each one starts with " and ".
        if (type == 0)
        {
            strCmd = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER, userareamapping WHERE USERMASTER.Id=UserAreaMapping.userid and Type in(Select Id from UserType where UserGroup = 'Selsalix Users') and UserAreaMapping.userAREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))  " + strCmd + " order by name";
        }
        else
        {
            strCmd = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER, userareamapping WHERE USERMASTER.Id=UserAreaMapping.userid and Type in(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and UserAreaMapping.userAREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))  " + strCmd + " order by name";
        }
        dgUser.CurrentPageIndex = 0;
        dgUser.DataSource = umUser.Search(StrConnection, strCmd);
        dgUser.DataBind();
        // The selected-record button appears once any search has run, even one with no rows.
        btnSelectedRecord.Visible = true;
        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);            
        }
        else
        {
            navigatorSetting(false);            
        }
        // The bound result is kept in session so paging, BindGrid and the export handlers reuse it
        // without querying again.
        Session["ds"] = dgUser.DataSource;
        if (Criteria != "")
        {
            // Strips the trailing comma, e.g. "Branch = North,Name Like jo," becomes "Branch =
            // North,Name Like jo".
            Session["UserMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);            
        }
    }

    private void BindGrid()
    {
        // Needs a prior search: Session["ds"] must hold the DataSet stored by btnGo_Click or
        // btnSelectedRecord_Click.
        dgUser.DataSource = (DataSet)Session["ds"];
        dgUser.DataBind();
    }
    #endregion

    #region Navigator Events
    /// <summary>
    /// All three navigator handlers do the same work: show the page index from CommandArgument,
    /// rebind from session, and record the page position that btnSelectedRecord_Click reads.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        // Items.Count is the number of rows on the page now shown, not the total.
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page; e.g. with pages of 10 and 25 rows,
        // viewing the last page (5 rows) gives 15 while viewing an earlier page gives 30.
        Session["Pages"] = (PageCount) * (Oldds);
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);
    }

    /// <summary>
    /// To hide/display navigator and export controls
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
        this.Export.Visible = bVal;
        this.Text.Visible = bVal;
    }

    #endregion
	
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        {
            // An index of -1 clears the selection, so each list falls back to showing its first
            // item, the placeholder.
            ddlBranch.SelectedIndex = -1;
            ddlUserType.SelectedIndex = -1;
            ddlParent.SelectedIndex = -1;
        }
        // Binding null empties the grid; Session["ds"] is left unchanged, so exports still use the
        // last result.
        dgUser.DataSource = null;
        dgUser.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
                
    }
    #region User Details
    private void dgUser_ItemCommand (object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // CommandArgument carries the clicked row's user id, which goes into the query string of
        // the details page.
        mv_Id = (string)e.CommandArgument;
        
        string openWindow="UserDetails.aspx?id=" + mv_Id;
        string strScript = "<Script language=javascript>" + "mywin=window.open('','insert','status=no,width=890,height=370,left=50,top=220');" + "mywin.location.href='" + openWindow + "';" + "mywin.focus();" + "</script>";

        // Response.Write sends the script ahead of the page markup; the window name "insert" makes
        // repeated clicks reuse one popup.
        Response.Write(strScript);
    }
    #endregion

    /// <summary>
    /// Function to fill Branch, Parent and User Type Dropdowns
    /// </summary>
    private void fillCombo(string usertype)
    {
        // Branch choices come from customer rows whose area falls under one of the signed-in
        // user's areas, using the same AreaParentId substring match as the search.
        this.ddlBranch.DataSource = umGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Branch as Name,BranchId as id from pcustomer where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(this.strLoginId) + "' ) as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME");
        this.ddlBranch.DataTextField = "Name";
        this.ddlBranch.DataValueField = "id";
        this.ddlBranch.DataBind();
        // This placeholder at index 0 is what btnGo_Click tests with SelectedIndex != 0.
        this.ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
        // Parents are users listed as ParentId in ORGANIZATIONTREE who are either parents or
        // children returned by fnGetUserChildren for the signed-in user.
        string ParentQuery = "SELECT DISTINCT ORGANIZATIONTREE.ParentId,USERMASTER.Name FROM USERMASTER INNER JOIN ORGANIZATIONTREE ON USERMASTER.Id = ORGANIZATIONTREE.ParentId WHERE USERMASTER.ID IN (SELECT parentCode FROM fnGetUserChildren('" + SqlText(this.strLoginId) + "')) OR USERMASTER.ID IN (SELECT USERCODE FROM fnGetUserChildren('" + SqlText(this.strLoginId) + "')) order by USERMASTER.Name";
        this.ddlParent.DataSource = this.umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", ParentQuery);
        this.ddlParent.DataTextField = "Name";
        this.ddlParent.DataValueField = "ParentId";
        this.ddlParent.DataBind();
        this.ddlParent.Items.Insert(0, "Select Parent");
        string comboType;
        // Type "0" lists every user type with values shifted to Id+1, e.g. Id 0 gets value 1, so
        // the search handlers subtract one; other types see all but Id 0, with raw Ids as values.
        if (usertype == "0")
        {
            comboType = "Select Id,(Id+1) as UserTypeID,UserName as Name from UserType where UserGroup = 'Selsalix Users'";
            DataSet dsLicType = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", comboType);
            DataTable dtLicTypeOrg = dsLicType.Tables[0];
            ddlUserType.DataSource = dtLicTypeOrg;
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "UserTypeID";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }
        else
        {
            comboType = "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0";
            this.ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", comboType);
            this.ddlUserType.DataTextField = "Name";
            this.ddlUserType.DataValueField = "id";
            this.ddlUserType.DataBind();
            this.ddlUserType.Items.Insert(0, "Select Type");
        }
    }

    #region Export and Text events
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export.Export ar = new Export.Export();//create object
        string ExcelString = "";
        
        string strDynamicFileName = string.Empty;
        string strDynamicFilePath = string.Empty;        
        // The name is the session user name, the current time as yyyyMMMddhhmmss (12-hour clock,
        // no AM/PM) and .xls, so two exports by the same name in one second share a file, and the
        // older one is deleted below.
        strDynamicFileName = (string)Session["UserName"] + "_UserMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // MapPath places the file beside this page, so the popup below can open it by its bare
        // name.
        strDynamicFilePath = Server.MapPath(strDynamicFileName);

        //Check file already exists,if yes delete it
        if (File.Exists(strDynamicFilePath))
            File.Delete(strDynamicFilePath);

       //Create the writer                     
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        //Create the html writer
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);        

        //call the functions here
        ExcelString = ar.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], umGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
           
        //write the content into the file                               
        System.IO.StreamWriter sw = File.AppendText(strDynamicFilePath);
        // AppendText creates the file, which was deleted above if present, so it holds only this
        // export.
        sw.WriteLine(ExcelString);
        sw.Close();
        // Session["IsExcel"] must be set; when it is true, SaveAsExcel receives the path of the
        // file just written.
        bool isExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel == true)
        {
            umGen.SaveAsExcel(strDynamicFilePath);
        }
        string strExcel = "<script language=JavaScript>window.open('" + strDynamicFileName + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key "clientScript" is registered at most once per request, so the popup script is
        // added only once.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strExcel);
        }   
    }      
      
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strDynamicFileName = string.Empty;
        strDynamicFileName = "UserMaster.txt";
        string ReportName = "User Master";

        Export.Export e1 = new Export.Export();
        // The text export replaces the page output: the headers mark it as a download named
        // UserMaster.txt, and Response.End stops the request after the text is written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strDynamicFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + "text";
        string strdocument = "";
        // Uses the data set saved by the last search, with the report name fixed here and no
        // criteria string.
        strdocument = e1.Export_To_Text(ConfigurationManager.AppSettings["CompName"], ReportName, "" , "" , "" , (DataSet)Session["ds"], true, true);
        Response.Write(strdocument);
        Response.End();
        
        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    /// <summary>
    /// Reruns the search with the current filters but scoped to the signed-in user's children from
    /// fnGetUserChildren instead of the area mapping, and keeps the grid on the page saved by the
    /// navigator when that page still exists.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        string StrConnection=string.Empty;
            StrConnection = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        int type=-1;
        string strCmd = "";
        type = Convert.ToInt32(Session["type"]);
            // Same placeholder checks as btnGo_Click, but no Criteria is built, so the Excel
            // header keeps the criteria of the last Go search.
            if (ddlBranch.SelectedIndex != 0)
            {
                strCmd = " and Branchid ='" + SqlText(ddlBranch.SelectedValue) + "'";
            }
            if (ddlUserType.SelectedValue != "Select Type")
            {
                if (type == 0)
                {
                    strCmd = strCmd + " and Type ='" + (Convert.ToInt32(ddlUserType.SelectedValue) - 1) + "'";
                }
                else
                {
                    strCmd = strCmd + " and Type ='" + SqlText(ddlUserType.SelectedValue) + "'";
                }
            }
            if (txtName.Text != "")
            {
                strCmd = strCmd + " and UserMASTER.Name Like '%" + SqlText(txtName.Text) + "%'";
            }
            if (ddlParent.SelectedValue != "Select Parent")
            {
                strCmd = strCmd + " and id in (select userid from organizationtree where parentid='" + SqlText(ddlParent.SelectedValue) + "')";
            }
            if (type == 0)
            {
                strCmd = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type in(Select Id from UserType where UserGroup = 'Selsalix Users') and id in (select usercode from fnGetUserChildren ('" + SqlText(strLoginId) + "')) " + strCmd + " order by name";
            }
            else
            {
                strCmd = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type in(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and id in (select usercode from fnGetUserChildren ('" + SqlText(strLoginId) + "')) " + strCmd + " order by name";
            }
        DataSet ds123 = umUser.Search(StrConnection, strCmd);
        dgUser.DataSource = ds123;
        Session["SessiondsSELECT"] = ds123.Tables[0].Rows.Count;
        int SessDs = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PgIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
        int DisplaySpinner = Convert.ToInt32(Session["RowCount"]);
        int PgCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        // PageCnt is the last page index of the previous result; missing session values convert to
        // 0, so if no paging has happened PgIndex and PgCount are 0 and PageCnt is -1.
        int PageCnt = Convert.ToInt32(PgCount - 1);

        int ReturnValue;
        // This avoids dividing by zero when paging is off; ReturnValue is the row count of a
        // partial last page and 0 when the rows fill whole pages.
        if (DisplaySpinner == 0)
            ReturnValue = 0;
        else
            ReturnValue = (SessDs) % (DisplaySpinner);
        int FPageSize = Convert.ToInt32(Session["Pages"]);
        // A page that still exists is chosen, since DataBind throws when CurrentPageIndex is not
        // below the page count: fewer rows than one page means page 0, and a saved page before the
        // old last page is kept.
        if (SessDs < DisplaySpinner)
        {
            dgUser.CurrentPageIndex = 0;
            dgUser.DataBind();
        }
        else if (PgIndex < PageCnt)
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            dgUser.DataBind();
        }
        else if (ReturnValue == 0)
        {
            // Reached when the saved page was the old last page and the new rows fill whole pages;
            // e.g. pages of 10, an old 25-row result viewed at index 2 gives Pages 15, and a new
            // count of 20 matches neither 10 nor 15, so index 1 is shown because index 2 no longer
            // exists.
            int PageIndex = PgIndex - 1;
            if (PageIndex < 0)
            {
                dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
                dgUser.DataBind();
            }
            else if (SessDs == FPageSize)
            {
                // A count equal to Pages keeps the saved index, e.g. 30 rows after Pages 3*10
                // stays at index 2.
                dgUser.CurrentPageIndex = PgIndex;
                dgUser.DataBind();
                Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
            }
            else
            {
                dgUser.CurrentPageIndex = PgIndex - 1;
                dgUser.DataBind();
                Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
            }

        }
        else
        {
            // Otherwise the saved index stays, e.g. 25 new rows after an old last page at index 2
            // of 3 still have an index 2.
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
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

        // Replaces the Go search result, so later paging and exports use this rerun.
        Session["ds"] = dgUser.DataSource;
    }
}
