/*
 * Code-behind for a page that searches and lists users, with paging and export. On the first
 * request it reads the logged-in user's type over ODBC and keeps it in Session. It then fills the
 * branch, parent and user-type dropdowns and sets the grid's page size from Session["RowCount"].
 * On every request it reads a per-login XML file into lbNodes and enables the export buttons whose
 * names appear there. Search, navigation, export and the selected-record refresh share state only
 * through Session: the result DataSet, page index and count, row figures and a criteria summary,
 * because page fields are rebuilt on each request.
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
using System.IO;
using System.Xml;
using System.Data.Odbc;

public class UserMaster : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblParent;
    protected DropDownList ddlParent;
    protected Label lblBranch;
    protected DropDownList ddlBranch;
    protected Label lblUserType;
    protected DropDownList ddlUserType;
    protected Button btnGo;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid dgUser;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    /// <summary>
    /// umGen supplies label text, combo data, page headings and Excel saving; umUser runs the query
    /// strings built below and returns DataSets.
    /// </summary>
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();

    /// <summary>
    /// Used only for error logging in Page_Load; the export handlers create their own instance.
    /// </summary>
    Export exp = new Export();
    string mv_Id;

    /// <summary>
    /// Comma-separated summary of the active filters, built in btnGo_Click; its trailing comma is
    /// removed before it goes into Session.
    /// </summary>
    string Criteria = "";

    /// <summary>
    /// Type value of the logged-in user, read in Page_Load; "0" makes fillCombo build the full
    /// user-type list.
    /// </summary>
    string type = string.Empty;
    /// <summary>
    /// Pieces of the prFetchUserMaster call; they are still empty when fillCombo runs on the first
    /// load.
    /// </summary>
    string strSqlQuery = string.Empty;
    string strType = string.Empty;
    string strBranch = string.Empty;
    string strParent = string.Empty;

    OdbcCommand cm = new OdbcCommand();

    /// <summary>
    /// Scratch values for recomputing Session["Pages"] after a page change.
    /// </summary>
    int Oldds;
    int PageCount;

    string strLoginId;
    string strAreaId;

    private void Page_Load(object sender, EventArgs e)
    {
        string strDSN = string.Empty;
        strDSN = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection cn = new OdbcConnection(strDSN);
        try
        {
            // Each button disables itself on click and then posts back explicitly through the
            // postback reference, so disabling does not cancel the submit but blocks a second
            // click.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];

            if (!Page.IsPostBack)
            {
                //Get the type of User for Logged in User
                cn.Open();
                // ODBC binds ? placeholders by position, so the "@id" name below plays no part in
                // matching; only the order matters.
                this.cm = new OdbcCommand("select type from usermaster where id = ?", cn);
                cm.Parameters.AddWithValue("@id", strLoginId ?? string.Empty);
                // ExecuteScalar returns null when no row matches, so the null check keeps ToString
                // from throwing; a NULL column comes back as DBNull and gives "".
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }

                // Kept in Session because the field is lost between requests; btnGo_Click and
                // btnSelectedRecord_Click convert it to int.
                Session["type"] = type;

                // Later code drops the last two characters of this text; for example "Branch :"
                // becomes "Branch".
                lblBranch.Text = this.umGen.getLabelName("BRANCH");
                this.fillCombo(type);
                // Navigators and export buttons stay hidden until a search returns rows.
                this.navigatorSetting(false);

                // Convert.ToInt32 of a missing Session value gives 0, which turns paging off.
                int paging = System.Convert.ToInt32(Session["RowCount"]);

                if (paging > 0)
                {
                    dgUser.AllowPaging = true;
                    dgUser.PageSize = paging;
                }
                else
                {
                    dgUser.AllowPaging = false;
                }

            }

            // Read the list of authorized controls for this user.
            XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With both resolvers null, external DTDs and entities are not fetched while loading.
            reader.XmlResolver = null;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(reader);
            reader.Close();

            XmlNode node = document.DocumentElement;
            AddWithChildren(node, 1);

            // ListItem.ToString returns the item text. This loop only ever sets Enabled to true
            // and never turns a button off.
            foreach (ListItem li in this.lbNodes.Items)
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
            // An expiry in the past plus no-cache makes the browser request the page again instead
            // of reusing a stored copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("UserMaster.aspx.cs, Page_Load Event", oe.ToString());
        }
        finally
        {
            // Also reached on postbacks where the connection was never opened; closing a closed
            // connection has no effect.
            cn.Close();
        }
    }



    // Do a Preorder Traversal of the Xml document. For each node being visited

    // that has a value, add the value as an item to the listbox.
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string strTemp = xnod.Value;

            lbNodes.Items.Add(strTemp);

        }




        // If it's an element, visit its children.

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                // Visit children recursively.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }

        }


    }



    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit, so they are in place before Load and the
        // postback events fire.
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


    private void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Builds the filter arguments and the criteria text, runs prFetchUserMaster with flag 0, binds
    /// page 0, and stores the paging figures and DataSet that the navigators, exports and
    /// btnSelectedRecord_Click rely on.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        // Cleared first so an old summary does not remain when this search has no filters.
        Session.Remove("UserMasterCriteria");

        int Userid = -1;

        strType = string.Empty;
        strBranch = string.Empty;
        strParent = string.Empty;
        strSqlQuery = string.Empty;

        Userid = Convert.ToInt32(Session["type"]);

        Criteria = "";

        // Index 0 is the placeholder that fillCombo inserts, so any other index is a real branch.
        if (ddlBranch.SelectedIndex != 0)
        {
            strBranch = ddlBranch.SelectedValue.ToString();
            Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }

        if (Userid == 0)
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                // The admin list stores Id+1 as its value, so subtracting 1 gives back the
                // UserType Id; for example, a value of "1" sends "0".
                strType = ((Convert.ToInt32(ddlUserType.SelectedValue)) - 1).ToString();

                Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
            }
        }
        else
        {
            if (ddlUserType.SelectedItem.Text != "Select Type")
            {
                // The non-admin list stores the Id itself as its value.
                strType = ddlUserType.SelectedValue.ToString();

                Criteria = Criteria + "User Type = " + ddlUserType.SelectedItem.Text + ",";
            }
        }

        if (txtName.Text != "")
        {
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }

        // The placeholder was inserted with text only, so its Value equals its text "Select
        // Parent".
        if (ddlParent.SelectedValue != "Select Parent")
        {
            strParent = ddlParent.SelectedValue.ToString();

            Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
        }

        Userid = Convert.ToInt32(Session["type"]);

        // Arguments in order: login, name, parent, branch, type, and flag 0 for a search.
        // fillCombo sends 1 in the same slot.
        strSqlQuery = "Exec prFetchUserMaster '" + SafeSqlLiteral(strLoginId) + "','" + SafeSqlLiteral(txtName.Text.Trim()) + "', '" +
            SafeSqlLiteral(strParent) + "', '" + SafeSqlLiteral(strBranch) + "', '" + SafeSqlLiteral(strType) + "',0 ";

        // Resetting to page 0 keeps the new result from binding at a page index it may not have.
        dgUser.CurrentPageIndex = 0;
        dgUser.DataSource = this.umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        dgUser.DataBind();
        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;
        // Items.Count is the number of rows on the bound page. For example, page size 10 and 25
        // rows give 3 pages and 10 items on page 0, so Pages is 30.
        Session["Pages"] = dgUser.PageCount * dgUser.Items.Count;
        this.btnSelectedRecord.Visible = true;
        if (dgUser.Items.Count != 0)
        {
            this.navigatorSetting(true);
        }
        else
        {
            this.navigatorSetting(false);
        }

        // BindGrid, the exports and the navigators all read the result from here.
        Session["ds"] = dgUser.DataSource;

        if (Criteria != "")
        {
            // Removes the trailing comma: "User Type = A,Parent = B," becomes "User Type =
            // A,Parent = B".
            Session["UserMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }
    }

    private void BindGrid()
    {
        // Rebinds the stored DataSet without querying again; the caller sets CurrentPageIndex
        // first.
        dgUser.DataSource = (DataSet)Session["ds"];
        dgUser.DataBind();
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The argument must be a boxed int, or the unboxing cast throws. The three navigator
        // handlers share the same body.
        this.dgUser.CurrentPageIndex = (int)(e.CommandArgument);
        this.BindGrid();

        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;

        Session["OldDataSet"] = dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // On a last page holding fewer rows the product shrinks; for example, 3 pages with 5 rows
        // on the last page gives 15.
        Session["Pages"] = PageCount * Oldds;

    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgUser.CurrentPageIndex = (int)(e.CommandArgument);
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
        this.dgUser.CurrentPageIndex = (int)(e.CommandArgument);
        this.BindGrid();

        Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["UserMasterPgCount"] = dgUser.PageCount;

        Session["OldDataSet"] = dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }


    /// <summary>
    /// The navigators and both export buttons are always shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    private static string SafeSqlLiteral(string value)
    {
        // Doubles each single quote so the value stays inside a quoted SQL literal, so O'Brien
        // becomes O''Brien. A null is passed through and concatenates as empty text.
        return value == null ? value : value.Replace("'", "''");
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        // Setting SelectedIndex to -1 clears the selection, so each dropdown shows its first item,
        // the placeholder.
        ddlBranch.SelectedIndex = -1;
        ddlUserType.SelectedIndex = -1;
        ddlParent.SelectedIndex = -1;

        dgUser.DataSource = null;
        dgUser.DataBind();
        this.navigatorSetting(false);
        this.btnSelectedRecord.Visible = false;
    }

    private void dgUser_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // CommandArgument carries the id of the clicked row, which becomes the query string of the
        // details popup.
        mv_Id = (string)(e.CommandArgument);

        string strQueryString = "UserDetails.aspx?id=" + mv_Id;
        String str = "<Script language=javascript>mywin=window.open('','insert','status=no,width=890,height=370,left=50,top=220');mywin.location.href='" + strQueryString + "';mywin.focus();</script>";
        // Written directly to the response, so the script comes before the page markup.
        Response.Write(str);
    }

    private void fillCombo(string usertype)
    {
        // Flag 1 makes the procedure return lookup tables: Tables[0] for branches (Name, id) and
        // Tables[1] for parents (Name, ParentId).
        strSqlQuery = "Exec prFetchUserMaster '" + SafeSqlLiteral(strLoginId) + "','" + SafeSqlLiteral(txtName.Text.Trim()) + "', '" + SafeSqlLiteral(strParent) + "', '" + SafeSqlLiteral(strBranch) + "', '" + SafeSqlLiteral(strType) + "',1 ";

        DataSet dsData = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        ddlBranch.DataSource = dsData.Tables[0];
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // Inserted after DataBind so the placeholder sits at index 0, which btnGo_Click and
        // btnSelectedRecord_Click test for.
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));


        ddlParent.DataSource = dsData.Tables[1];
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");

        if (usertype == "0")
        {//For Admin Display All Usertypes

            DataSet dsData1;
            DataTable dtTemp;

            // The admin list includes every type and uses Id+1 as its value, which the search
            // handlers undo by subtracting 1.
            dsData1 = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType",
                "Select Id,(Id+1) as UserTypeID,UserName as Name from UserType where UserGroup = 'Selsalix Users'");

            dtTemp = dsData1.Tables[0];

            this.ddlUserType.DataSource = dtTemp;
            this.ddlUserType.DataTextField = "Name";
            this.ddlUserType.DataValueField = "UserTypeID";
            this.ddlUserType.DataBind();
            this.ddlUserType.Items.Insert(0, "Select Type");
        }
        else
        {//For Other Users Display All other than Admin

            // Non-admin users get every type except Id 0, with the raw Id as the value.
            ddlUserType.DataSource = this.umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0");
            this.ddlUserType.DataTextField = "Name";
            this.ddlUserType.DataValueField = "id";
            this.ddlUserType.DataBind();
            this.ddlUserType.Items.Insert(0, "Select Type");
        }
    }

    private void Export_Click(object sender, EventArgs e)
    {
        Export exp = new Export();
        string strXmlTransform = "";
        string strTempFile = string.Empty;
        string strTempFilename = string.Empty;


        // Named from the session user name and a timestamp; "hh" is a 12-hour clock, so morning
        // and evening runs can share a name.
        strTempFile = (string)Session["UserName"] + "_UserMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strTempFilename = Server.MapPath(strTempFile);

        // Deleted first because AppendText would otherwise add to an existing file.
        if (File.Exists(strTempFilename))
        {
            File.Delete(strTempFilename);
        }

        // Uses the stored result and criteria from the last search or refresh.
        strXmlTransform = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], umGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter sw = File.AppendText(strTempFilename);
        sw.WriteLine(strXmlTransform);
        sw.Close();

        // Requires Session["IsExcel"] to be set; if it is missing, calling ToString on it throws.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (IsExcel == true)
        {
            this.umGen.SaveAsExcel(strTempFilename);
        }

        string strPopUpScript = "<script language=JavaScript>window.open('" + strTempFile + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Registers the popup only once per request under the key "clientScript".
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPopUpScript);
        }
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string FileName = "UserMaster.txt";
        string WorksheetName = "User Master";

        string strType = "text";
        Export exp = new Export();

        // Replaces the page output with the text export, sent as a downloadable attachment.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strType;
        string stringWrite = "";

        stringWrite = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], WorksheetName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(stringWrite);

        // Ends the response here so no page markup is appended to the file.
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Refreshes the grid with a direct SELECT that uses the current filters, limited to users
    /// returned by fnGetUserChildren for the login. It then chooses a page index from the figures
    /// btnGo_Click and the navigators stored, so the view stays on a valid page after rows are
    /// removed.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {

        int Userid = -1;

        string strWhereString = "";

        Userid = Convert.ToInt32(Session["type"]);

        if (ddlBranch.SelectedIndex != 0)
        {
            // Index 0 is the placeholder, as in btnGo_Click.
            strWhereString = " and Branchid ='" + SafeSqlLiteral(ddlBranch.SelectedValue) + "'";
        }

        if (ddlUserType.SelectedValue != "Select Type")
        {
            if (Userid == 0)
            {
                // Undoes the Id+1 value of the admin type list.
                strWhereString = strWhereString + " and Type ='" + (Convert.ToInt32(ddlUserType.SelectedValue) - 1) + "'";
            }
            else
            {
                strWhereString = strWhereString + " and Type ='" + SafeSqlLiteral(ddlUserType.SelectedValue) + "'";
            }
        }

        if (txtName.Text != "")
        {
            strWhereString = strWhereString + " and UserMASTER.Name Like '%" + SafeSqlLiteral(txtName.Text) + "%'";
        }

        if (ddlParent.SelectedValue != "Select Parent")
        {
            // Keeps only users listed under the chosen parent in organizationtree.
            strWhereString = strWhereString + " and id in (select userid from organizationtree where parentid='" + SafeSqlLiteral(ddlParent.SelectedValue) + "')";
        }

        if (Userid == 0)
        {
            // Inactive users keep their name with " (CLOSED)" appended. Admins see every type in
            // the group; others exclude type 0.
            strWhereString = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id " +
                " FROM USERMASTER WHERE Type in(Select Id from UserType where UserGroup = 'Selsalix Users') and id in (select usercode from fnGetUserChildren ('" + SafeSqlLiteral(strLoginId) + "')) "
            + strWhereString + " order by name";
        }
        else
        {
            strWhereString = "SELECT DISTINCT CASE WHEN isActive = 1 then Name when isActive = 0 then Name + ' (CLOSED)' end as NAME, Pin, Telephone, Login, EmailId, Type,Id " +
                " FROM USERMASTER WHERE Type in(Select Id from UserType where UserGroup = 'Selsalix Users' and Id != 0) and id in (select usercode from fnGetUserChildren ('" + SafeSqlLiteral(strLoginId) + "')) "
                + strWhereString + " order by name";
        }


        DataSet ds = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strWhereString);
        // Only assigned here; each branch below sets CurrentPageIndex before calling DataBind.
        dgUser.DataSource = ds;

        #region Goto Last Page after deletion

        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        int n1 = Convert.ToInt32(Session["SessiondsSELECT"]);

        int newPgIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
        int intPagesize = Convert.ToInt32(Session["RowCount"]);
        int newPgCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        int newindex1 = newPgCount - 1;
        int z1;
        // With no page size the remainder is taken as 0 to avoid dividing by zero.
        if (intPagesize == 0)
        {
            z1 = 0;
        }
        else
        {
            z1 = n1 % intPagesize;
        }
        int temp1 = Convert.ToInt32(Session["Pages"]);
        int p1;
        // Fewer rows than one page, or no page size at all, falls back to page 0 or the stored
        // page.
        if (n1 < intPagesize)
        {
            this.dgUser.CurrentPageIndex = 0;
            this.dgUser.DataBind();
        }
        else if (newPgIndex < newindex1)
        {
            this.dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            this.dgUser.DataBind();
        }
        else if (z1 == 0)
        {
            p1 = newPgIndex - 1;
            if (p1 < 0)
            {
                this.dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
                this.dgUser.DataBind();
            }
            else
            {
                // A row count equal to the stored Pages figure leaves the page index unchanged.
                if (n1 == temp1)
                {
                    this.dgUser.CurrentPageIndex = newPgIndex;
                    this.dgUser.DataBind();
                    Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
                }
                else
                {
                    this.dgUser.CurrentPageIndex = newPgIndex - 1;
                    this.dgUser.DataBind();
                    Session["UserMasterPgIndex"] = dgUser.CurrentPageIndex;
                }
            }
        }
        else
        {
            this.dgUser.CurrentPageIndex = Convert.ToInt32(Session["UserMasterPgIndex"]);
            this.dgUser.DataBind();
        }


        #endregion

        if (dgUser.Items.Count != 0)
        {
            this.navigatorSetting(true);
        }
        else
        {
            this.navigatorSetting(false);
        }


        // Replaces the stored result so paging and export use the refreshed rows.
        Session["ds"] = dgUser.DataSource;
    }
}
