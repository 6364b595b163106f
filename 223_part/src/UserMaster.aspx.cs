/*
 * Lists users below the logged-in user and lets them be filtered, paged, opened and exported. The
 * first request reads the user's type, fills the branch, parent and user-type lists through
 * prFetchUserMaster with a final flag of 1, and sizes grid pages from Session["RowCount"]. Every
 * request also loads the user's role XML and enables the export buttons it names. Go runs
 * prFetchUserMaster with flag 0 and stores the DataSet, page index, page count and a readable
 * criteria text in session, where the navigators, exports and the selected-record refresh read
 * them back.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Xml;
using System.Data.Odbc;


public partial class UserMaster : System.Web.UI.Page
{
    // GenClass class is used for all general purposes
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    Export exp = new Export();
    String mv_Id;
    string Criteria = ""; // Used for Search Criteria
    string type = string.Empty;
    /// <summary>
    /// Replaced by a new command in Page_Load before it is used.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Shared by btnGo_Click and fillCombo to build the stored-procedure call.
    /// </summary>
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Filter values put into the procedure call. They are still empty when fillCombo runs on first
    /// load, and btnGo_Click resets them before reading the controls.
    /// </summary>
    string strType = string.Empty;
    string strBranch = string.Empty;
    string strParent = string.Empty;
    /// <summary>
    /// Working values the navigator handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds; int PageCount;
    string strLoginId;
    string strAreaId;

    //**************************************************
    // On Page Load Event
    //**************************************************
    private void Page_Load(object sender, System.EventArgs e)
    {
        string strConnectionString = string.Empty;
        strConnectionString = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection myConnection = new OdbcConnection(strConnectionString);
        try
        {
            // Each button disables itself on click to block repeat submissions. The postback
            // reference is added because a disabled button no longer submits the form by itself.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(btnReset, "").ToString());

            strLoginId = (String)Session["LoginId"];
            strAreaId = (String)Session["UserAreaID"];

            if (!(Page.IsPostBack))
            {
                myConnection.Open();
                // ODBC uses the positional ? marker, so the parameter name is ignored and only the
                // parameter's order counts.
                cm = new OdbcCommand("select type from usermaster where id = ?", myConnection);
                cm.Parameters.AddWithValue("@id", strLoginId ?? string.Empty);

                // If the login id has no row, type stays empty and that empty string is what is
                // stored in Session["type"].
                if (!(cm.ExecuteScalar() == null))
                {
                    type = cm.ExecuteScalar().ToString();
                }
                Session["type"] = type;

                lblBranch.Text = umGen.getLabelName("BRANCH");
                // fillCombo comes after the label is set because it builds the branch placeholder
                // from lblBranch's text.
                fillCombo(type);
                navigatorSetting(false);

                // Convert.ToInt32 of a missing session value gives 0, which turns paging off so
                // every row shows on one page.
                int iRowCount = Convert.ToInt32(Session["RowCount"]);
                if (iRowCount > 0)
                {
                    dgUser.AllowPaging = true;
                    dgUser.PageSize = iRowCount;
                }
                else
                {
                    dgUser.AllowPaging = false;
                }
            }


            // This runs on every request, postbacks included, and reads a file named by the login
            // id under treeimgs. Setting XmlResolver to null stops the reader from fetching
            // external resources the file refers to.
            XmlTextReader xmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
            xmlReader.XmlResolver = null;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            xmlReader.Close();

            XmlNode xnod = xmlDoc.DocumentElement;
            AddWithChildren(xnod, 1);

            // Each export button is enabled only when the role file contains its exact text value.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "User - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "User - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

            // These headers make the page expire at once and ask the browser not to cache it.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException oex)
        {
            exp.WriteToLog("UserMaster.aspx.cs, Page_Load Event", oex.ToString());
        }
        finally
        {
            // Closing a connection that was never opened, as happens on a postback, does nothing.
            myConnection.Close();
        }
    }

    /// <summary>
    /// Walks the XML tree depth first and adds the Value of every node that has one (elements have
    /// none) to lbNodes in document order. intLevel grows by one per depth and only sizes the
    /// starting indent string, which is overwritten whenever a node has a value.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string line = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            line = xnod.Value;
            lbNodes.Items.Add(line);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnnm = xnod.Attributes;
            foreach (XmlNode xn in xnnm)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnod2 = xnod.FirstChild; xnod2 != null; xnod2 = xnod2.NextSibling)
                {
                    AddWithChildren(xnod2, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted T-SQL literal; for example, a'b
    /// becomes a''b. Null becomes an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }


    //**************************************************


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
        this.dgUser.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgUser_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion	
    #region "event"

    private void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {

    }


    //**************************************************
    // Go Click  Event
    //**************************************************
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // The old criteria text is cleared first, so a search with no filters leaves no criteria
        // for the Excel heading.
        Session.Remove("UserMasterCriteria");

        int iType = -1;
        strType = string.Empty;
        strBranch = string.Empty;
        strParent = string.Empty;
        strSqlQuery = string.Empty;

        iType = Convert.ToInt32(Session["type"]);

        Criteria = "";

        if (ddlBranch.SelectedIndex != 0)
        {
            strBranch = ddlBranch.SelectedValue.ToString();
            // Criteria gathers readable filter text with a comma after each entry, such as a
            // branch entry followed by a user-type entry. The label's last two characters are
            // dropped from the branch name.
            Criteria = Criteria + lblBranch.Text.Substring(0, (lblBranch.Text.Length - 2)) + " = " + ddlBranch.SelectedItem.Text + ",";
        }

        // For a type-0 user the list values are Id+1 (see fillCombo), so one is subtracted to get
        // the real UserType id; a value of "3" becomes "2". Other users' lists hold the Id itself.
        if (iType == 0)
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                strType = Convert.ToString(Convert.ToInt32(ddlUserType.SelectedValue) - 1);
                Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
            }
        }
        else
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                strType = ddlUserType.SelectedValue.ToString();
                Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
            }
        }

        if (txtName.Text != "")
        {
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }

        // The placeholder was inserted with text only, so its value equals its text and can be
        // compared directly.
        if (ddlParent.SelectedValue != "Select Parent")
        {
            strParent = ddlParent.SelectedValue.ToString();
            Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
        }

        iType = Convert.ToInt32(Session["type"]);

        // The final argument 0 asks the procedure for user rows, while fillCombo passes 1 for list
        // data. Every argument is quoted and passed through SqlEscape.
        strSqlQuery = "Exec prFetchUserMaster '" + SqlEscape(strLoginId) + "','" + SqlEscape(txtName.Text.Trim()) + "', '" + SqlEscape(strParent) + "', '" + SqlEscape(strBranch) + "', '" + SqlEscape(strType) + "',0 ";

        // The page index is reset to 0 because the new result may have fewer pages than the page
        // previously shown.
        dgUser.CurrentPageIndex = 0;
        dgUser.DataSource = (umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery));
        dgUser.DataBind();
        // The page index, page count and row count are saved for btnSelectedRecord_Click. Pages is
        // the page count times the rows on the current page; for example, 25 rows in pages of 10
        // give 3 × 10 = 30.
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        Session["Pages"] = dgUser.PageCount * dgUser.Items.Count;

        btnSelectedRecord.Visible = true;

        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The bound DataSet is kept for paging and for both exports.
        Session["ds"] = dgUser.DataSource;

        if (Criteria != "")
        {
            // The trailing comma is removed before the criteria text is stored.
            Session["UserMasterCriteria"] = Criteria.Substring(0, (Criteria.Length - 1));
        }
    }
    //**************************************************


    //**************************************************
    // BindGrid Private Method
    //**************************************************
    private void BindGrid()
    {
        // Rebinds from the DataSet kept in Session["ds"] without querying again.
        dgUser.DataSource = (DataSet)Session["ds"];
        dgUser.DataBind();
    }
    //**************************************************


    //**************************************************
    // Left Navigator Command Event
    //**************************************************
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The navigator's argument is the target page index, set before binding so that page is
        // the one rendered. The bookkeeping that follows matches btnGo_Click, except that Pages
        // now uses the row count of this page.
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //**************************************************


    //**************************************************
    // Center Navigator Command Event
    //**************************************************
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same logic as dgLeftNav_Command.
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //**************************************************


    //**************************************************
    // Right Navigator Command Event
    //**************************************************
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same logic as dgLeftNav_Command.
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    //**************************************************


    //**************************************************
    // Navigator Setting Private Method
    //**************************************************
    private void navigatorSetting(bool bVal)
    {
        // Shows or hides the navigators and both export buttons together, whatever the role file
        // enabled.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    //**************************************************
    // Reset Click Event
    //**************************************************
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        // SelectedIndex -1 clears the selection, so each list falls back to its first item, the
        // placeholder.
        txtName.Text = "";
        ddlBranch.SelectedIndex = -1;
        ddlUserType.SelectedIndex = -1;
        ddlParent.SelectedIndex = -1;
        dgUser.DataSource = null;
        dgUser.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }
    //**************************************************


    //**************************************************
    // DataGrid ItemCommand Event
    //**************************************************
    private void dgUser_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The row's command argument is the user id. It is URL-encoded for the query string and
        // then JavaScript-encoded for the script, and the popup named insert is reused if it is
        // already open.
        mv_Id = (String)e.CommandArgument;
        string strUrl = "UserDetails.aspx?id=" + HttpUtility.UrlEncode(mv_Id);

        String strScript = "<Script language=javascript>"
       + "mywin=window.open('','insert','status=no,width=890,height=370,left=50,top=220');"
       + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strUrl) + "';"
       + "mywin.focus();</script>";

        // This runs it when the page displays up.
        Response.Write(strScript);
    }

    //**************************************************
    // Fillcombo Private Method
    //**************************************************
    private void fillCombo(string usertype)
    {
        // On first load the name and filter values are still empty here. Flag 1 makes the
        // procedure return branches in table 0 and parents in table 1.
        strSqlQuery = "Exec prFetchUserMaster '" + SqlEscape(strLoginId) + "','" + SqlEscape(txtName.Text.Trim()) + "', '" + SqlEscape(strParent) + "', '" + SqlEscape(strBranch) + "', '" + SqlEscape(strType) + "',1 ";

        DataSet ds = new DataSet();
        ds = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        ddlBranch.DataSource = ds.Tables[0];
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, (lblBranch.Text.Length - 2)));

        ddlParent.DataSource = ds.Tables[1];
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");

        // Type-0 users see every user type, with Id+1 as the value; others see all types except id
        // 0, with the Id itself as the value. btnGo_Click and btnSelectedRecord_Click undo the +1.
        if (usertype == "0")
        {
            DataSet ds1 = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", "Select Id,(Id+1) as UserTypeID,UserName as Name from UserType where UserGroup = 'Selsalix Users'");

            DataTable dtUsertype1 = ds1.Tables[0];
            ddlUserType.DataSource = dtUsertype1;
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "UserTypeID";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }
        else
        {
            ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0");
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "id";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }
    }


    //**************************************************
    // Export Click Event
    //**************************************************
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export expData = new Export();
        StringBuilder sb = new StringBuilder();
        string strHeading = string.Empty;
        string strPath = string.Empty;
        string strFilePath = string.Empty;

        // The file name joins the session user name with a timestamp whose hh part is a 12-hour
        // hour.
        strPath = (string)Session["UserName"] + "_UserMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        strFilePath = Server.MapPath(strPath);

        // An existing file of the same name is deleted first, because File.AppendText would
        // otherwise add to it.
        if (File.Exists(strFilePath))
        {
            File.Delete(strFilePath);
        }

        System.IO.StringWriter tw = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
        strHeading = umGen.getPageHeading(Path.GetFileName(Request.Path), 1);

        // The workbook content comes from Session["ds"] and the criteria text saved by
        // btnGo_Click.
        sb.Append(expData.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeading, (string)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true));


        StreamWriter objSw;

        objSw = File.AppendText(strFilePath);
        objSw.WriteLine(sb);
        objSw.Close();


        // Session["IsExcel"] must be present. Its text is parsed as a boolean that decides whether
        // SaveAsExcel converts the written file.
        bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel == true)
        {
            umGen.SaveAsExcel(strFilePath);
        }

        String popupScript = "<script language=JavaScript>window.open('"
               + strPath + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The key check keeps the popup script from being registered twice in one response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {

            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }

    }


    //**************************************************
    // Text Click Event
    //**************************************************
    private void Text_Click(object sender, System.EventArgs e)
    {
        String strFileName = "UserMaster.txt";
        String strHeading = "User Master";
        String strCon = "text";
        StringBuilder sb = new StringBuilder();
        Export expData = new Export();
        // The response is cleared and sent as an attachment named UserMaster.txt, built from
        // Session["ds"].
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strCon;
        string strHeaderData = "";

        strHeaderData = expData.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strHeading, "", "", "", (DataSet)Session["ds"], true, true);
        sb.Append(strHeaderData);
        Response.Write(sb);
        // Response.End finishes the request after the text, so no page markup is sent with it.
        Response.End();

        //The following Event is used to Close the Export Browser
        Export.Attributes.Add("onclick", "self.close()");
    }
    //**************************************************

    //**************************************************
    // Selected Button Click
    //**************************************************
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        // Queries USERMASTER directly with the current filters, limited to the users
        // fnGetUserChildren returns for the login id. It then picks a page so the grid stays near
        // where the user was.
        int iType = -1;
        string strQuery = "";

        iType = Convert.ToInt32(Session["type"]);

        if (ddlBranch.SelectedIndex != 0)
        {
            // Each filter adds an AND clause, with its value quoted after SqlEscape.
            strQuery = " and Branchid ='" + SqlEscape(ddlBranch.SelectedValue) + "'";
        }
        if (ddlUserType.SelectedValue != "Select Type")
        {
            if (iType == 0)
            {
                // The -1 undoes the Id+1 list value used for type-0 users.
                strQuery = strQuery + " and Type ='" + (Convert.ToInt32(ddlUserType.SelectedValue) - 1) + "'";
            }
            else
            {
                strQuery = strQuery + " and Type ='" + SqlEscape(ddlUserType.SelectedValue) + "'";
            }
        }
        if (txtName.Text != "")
        {
            strQuery = strQuery + " and UserMASTER.Name Like '%" + SqlEscape(txtName.Text) + "%'";
        }
        if (ddlParent.SelectedValue != "Select Parent")
        {
            strQuery = strQuery + " and id in (select userid from organizationtree where parentid='" + SqlEscape(ddlParent.SelectedValue) + "')";
        }
        // Type-0 users may see user type 0, while others are limited to types other than 0,
        // matching the lists fillCombo builds.
        if (iType == 0)
        {

            strQuery = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type in" +
                    "(Select Id from UserType where UserGroup = 'Selsalix Users') and id in (select usercode from fnGetUserChildren ('" + SqlEscape(strLoginId) + "')) " + strQuery +
                    " order by name";
        }
        else
        {
            strQuery = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id FROM USERMASTER WHERE Type in" +
                          "(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and id in (select usercode from fnGetUserChildren ('" + SqlEscape(strLoginId) + "')) " + strQuery +
                          " order by name";
        }
        DataSet ds = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        dgUser.DataSource = ds;

        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;

        int iRecord_SELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int ipgIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
        int irowCount = Convert.ToInt32(Session["RowCount"]);
        int ipgCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        int ipgCountUP = 0;
        ipgCountUP = ipgCount - 1;
        int iRes;

        // A page size of 0 means paging is off, so the remainder is taken as 0 to avoid dividing
        // by zero.
        if (irowCount == 0)
        {
            iRes = 0;
        }
        else
        {
            iRes = (iRecord_SELECT % irowCount);
        }

        int iPages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page always show page 0. Otherwise a saved index before the last
        // page is kept.
        if (iRecord_SELECT < irowCount)
        {
            dgUser.CurrentPageIndex = 0;
            dgUser.DataBind();
        }
        else if (ipgIndex < ipgCountUP)
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            dgUser.DataBind();
        }
        else if (iRes == 0)
        {
            // On the last page, when the row count is an exact multiple of the page size: index 0
            // is kept, a count equal to Session["Pages"] keeps the index, and otherwise the index
            // moves back one. For example, 21 rows in pages of 10 after Go give 3 pages and Pages
            // 30. If the index is 2 and there are now 20 rows, the remainder is 0 and 20 ≠ 30, so
            // index 1 is shown.
            int iPgCountBack = ipgIndex - 1;

            if (iPgCountBack < 0)
            {
                dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
                dgUser.DataBind();
            }
            else if (iRecord_SELECT == iPages)
            {
                dgUser.CurrentPageIndex = ipgIndex;
                dgUser.DataBind();
                Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
            }
            else
            {
                dgUser.CurrentPageIndex = ipgIndex - 1;
                dgUser.DataBind();
                Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
            }
        }
        else
        {
            // Otherwise the saved index is capped at the last existing page. (n + size - 1) / size
            // - 1 is that page's index; for example, 25 rows in pages of 10 give 34 / 10 - 1 = 2.
            dgUser.CurrentPageIndex = Math.Min(ipgIndex, (iRecord_SELECT + irowCount - 1) / irowCount - 1);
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

        // The new result replaces Session["ds"] so the navigators and exports use it.
        Session["ds"] = dgUser.DataSource;
    }
    //**************************************************
    #endregion
}
