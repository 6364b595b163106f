/*
 * Manages area records through a popup page that adds, updates or deletes an area, places it in
 * the area tree and writes audit entries. Page_Load first checks that the user may open this URL.
 * It then fills the form from the query string and works out the level a child of the chosen
 * parent should take, storing that level in Session. Finally it turns on buttons according to
 * entries in the user's role XML file. btnAdd_Click and txtParent_TextChanged run on later
 * postbacks and read the Session keys nextLevelId, nextLevelName, nextLevelNameOld and
 * nextParentNameOld, the ViewState snapshot valuesBeforeOperation, and the parent area id in
 * hdfAreaid. btnDelete_Click refuses when users are linked to the area or to its descendants;
 * otherwise it deletes the descendant rows inside a single transaction.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;

using System.Web.Mail;
using System.IO;

/// <summary>
/// A new instance of this page is built for every request, so values that must survive from load to
/// save travel through Session, ViewState or the hidden field rather than through the fields below.
/// </summary>
public class frmAddNewArea : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Web Forms binds each protected control field to the markup control that has the same ID.
    /// </summary>
    protected HtmlHead HEAD1;
    protected UserControl_RedirectToLogin ucId;
    protected Label lblTitle;
    protected Label lblName;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected Label lblErpCode;
    protected TextBox txtErpCode;
    protected Label lblParent;
    protected TextBox txtParent;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.AutoCompleteExtender txtParentExtender;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWaterMarkExtender;
    protected HiddenField hdfAreaid;
    protected Label lblLevel;
    protected Label lblLevelName;
    protected DropDownList ddlLevel;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected Button btnTree;
    protected Label lblErrorMsg;
    protected LinkButton lnkCustomer;
    protected LinkButton lnkDistributor;
    protected LinkButton lnkUser;
    protected LinkButton lnkAdmin;
    protected ListBox lbNodes;
    protected Button dummyButton;
    protected AjaxControlToolkit.ModalPopupExtender mpShoeDetails;
    protected Label lblAreaLinkedHeader;
    protected GridView grdAreaLinkedData;
    protected HtmlGenericControl DIV5;
    protected Button btnClose;
    protected Panel pnlPopup;
    protected ScriptManager ScriptManager1;
    protected HtmlForm Form1;

    /// <summary>
    /// Query string values, read again on every request; an empty Id means add mode and a non-empty
    /// Id means update mode.
    /// </summary>
    string Group;
    string FormName;
    string Id;
    string PId;
    string strsql;
    string levelId;
    /// <summary>
    /// These command, reader and connection fields are reused by each lookup, which closes the
    /// previous reader and connection before assigning new ones.
    /// </summary>
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcConnection conn;
    string strConn;
    string strLoginId;
    string strAreaId;
    string strArea;
    /// <summary>
    /// Used only by the access check at the start of Page_Load.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cm;
    OdbcCommand cmdUrl;

    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// ParentId from the query string; the update paths compare it with the trimmed parent text to
    /// decide which audit entries to write.
    /// </summary>
    string prevParentId = "";
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Scratch results of the parent-level lookup chain (level id, then sequence number, then the
    /// next level) and the ERPCode query value.
    /// </summary>
    string levelId1 = "", seqNo1 = "", nextSeqNo = "", nextLevelName = "", nextLevelId1 = "", ERPCode = "";

    /// <summary>
    /// The before-snapshot is built on the first load and kept in ViewState, because this field is
    /// empty again when the save postback arrives.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Parsed when the page object is constructed; a missing setting gives false through
    /// Convert.ToBoolean, while text that is not a boolean throws.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Runs when the ucId control initialises, which is before Page_Load, and calls its Redirect
    /// method.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();       
 
    }

    /// <summary>
    /// Runs on every request, including postbacks: an access check, then first-load form setup,
    /// then button enabling from the role XML, then no-cache headers.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        bool isAccessDenied = false;
        try
        {
            // Uses a connection of its own for the access check, separate from conn, which the
            // rest of the page uses.
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            string url = HttpContext.Current.Request.Url.AbsolutePath;
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            // Returns a row only when the user in Session LoginId has an access right on the
            // CONTROLMASTER entry whose Url matches this page.
            string strQry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
                            + "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = "
                            + "(select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strQry, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The path loses every slash before matching, so "/AddNewArea.aspx" is matched as
            // "AddNewArea.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            // Access is denied only for a page that is registered in CONTROLMASTER (cmdUrl finds
            // it) but has no right row for this user; a page with no registered URL passes.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Redirect with false plus CompleteRequest avoids aborting the thread here; the
                // request is stopped by Response.End further down.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
            }
            con.Close();
            exp.WriteToLog("AddNewArea.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the check, such as a database error or a missing session value, sends
            // the user to a login page, and the IsOktaLogin setting picks which one.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("AddNewArea.aspx.cs :Page Load ", ex.ToString());
        }
        // Ends the response so that nothing below runs for a user who has been redirected to
        // Menu.aspx.
        if (isAccessDenied)
        {
            Response.End();
        }



        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(strConn);
        // strLoginId also names the per-user role XML file that is read near the end of Page_Load.
        strLoginId = (String)(Session["LoginId"]);
        strAreaId = (String)(Session["UserAreaID"]);

        FormName = Request.QueryString["Form"];
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        prevParentId = Request.QueryString["ParentId"];
        levelId = Request.QueryString["LevelId"];
        ERPCode = Request.QueryString["ERPCode"];
        // The autocomplete context key is cleared on every request.
        txtParentExtender.ContextKey = "";

        // Setup runs only on the first GET; on postbacks the controls keep their values through
        // view state.
        if (this.Page.IsPostBack == false)
        {
            strArea = genObj.getLabelName("AREA");
            // Drops the last two characters of the label before adding " Tree", so a 7-character
            // label keeps 5; a label shorter than 2 characters makes Substring throw.
            btnTree.Text = strArea.Substring(0, strArea.Length - 2) + " Tree";

            // These Session keys act as progress markers and are overwritten as each step passes.
            Session["ErrorLocation"] = "Error in AddNewArea.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                string str = "";
                if (Id != "" && Id != null)
                {
                    btnAdd.Text = "Update";
                }
                
                // The level list holds every row of AreaLevelSequence, ordered by LevelId, and is
                // bound before add mode inserts its placeholder.
                str = "Select LevelId,LevelName FROM AreaLevelSequence ORDER BY LevelId ";
                DataSet ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", str);

                ddlLevel.DataSource = ds;
                ddlLevel.DataTextField = "LevelName";
                ddlLevel.DataValueField = "LevelId";
                ddlLevel.DataBind();

                // Update mode: the form is filled from query string values, so the opening page
                // must supply Name, Alias, ParentId, ParentName, LevelId and ERPCode.
                if (Id != "")
                {

                    txtName.Text = (Request.QueryString["Name"]).ToString().Trim();
                    txtAlias.Text = (Request.QueryString["Alias"]).ToString().Trim();

                    // A blank ParentId shows the literal "INDIA" as the parent name instead of
                    // ParentName.
                    if (Request.QueryString["ParentId"].ToString().Trim() == "" || Request.QueryString["ParentId"].ToString().Trim() == null)
                    {
                        txtParent.Text = "INDIA";
                    }
                    else
                    {
                        txtParent.Text = Request.QueryString["ParentName"].ToString().Trim();
                    }

                    // The level text is HTML-encoded before it reaches the label because it comes
                    // straight from the query string.
                    lblLevelName.Text = HttpUtility.HtmlEncode(Request.QueryString["LevelId"].ToString().Trim());

                    txtErpCode.Text = Request.QueryString["ERPCode"].ToString().Trim();

                    // Both keys start equal; btnAdd_Click later compares nextParentNameOld with
                    // the current parent text to detect a parent change.
                    Session["nextParentName"] = txtParent.Text;
                    Session["nextParentNameOld"] = txtParent.Text;

                    lblTitle.Text = "Update : " + HttpUtility.HtmlEncode(txtName.Text);
                    btnAdd.Text = "Update";

                    // Snapshot of the record before editing, written to the audit log by
                    // btnAdd_Click.
                    valuesBeforeOperation = "Before Changes In AreaTree Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text + ",Parent=" + txtParent.Text + ",LevelName=" + lblLevelName.Text;
                    ViewState["valuesBeforeOperation"] = valuesBeforeOperation;

                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    string parentId = Convert.ToString(Request.QueryString["ParentId"]).Trim();
                    cmd = new OdbcCommand();
                    cmd.Connection = conn;

                    // When the parent id equals this fixed literal, the level is read from
                    // AreaTree rows whose ParentId matches; any other value is looked up by
                    // AreaId.
                    if (!string.IsNullOrEmpty(parentId) && parentId == "000000000000000")
                    {
                        strsql = "select LevelId from AreaTree where ParentId=?";
                        cmd.CommandText = strsql;
                        cmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = parentId;
                    }
                    else
                    {
                        strsql = "select LevelId from AreaTree where AreaId=?";
                        cmd.CommandText = strsql;
                        cmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = parentId;
                    }
                    // Level chain: parent LevelId, then its SeqNo, then the first level with a
                    // higher SeqNo. With levels at SeqNo 1, 2 and 3 and a parent at SeqNo 2, the
                    // chain picks the SeqNo 3 level for the child.
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.HasRows == true && rdr.Read())
                    {
                        levelId1 = rdr["LevelId"].ToString();

                        strsql = "select SeqNo from AreaLevelSequence where LevelId=? order by seqno";
                        // Each query in the chain closes the reader and connection and opens a
                        // fresh connection before running.
                        rdr.Close();
                        conn.Close();
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        cmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = levelId1;
                        rdr = cmd.ExecuteReader();

                        if (rdr.HasRows == true && rdr.Read())
                        {
                            seqNo1 = rdr["SeqNo"].ToString();
                        }


                        strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >? order by seqno";
                        rdr.Close();
                        conn.Close();
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        cmd.Parameters.Add(new OdbcParameter("SeqNo", OdbcType.VarChar)).Value = seqNo1;
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";
                        // Only the first row of the ordered result is used, so the lowest higher
                        // SeqNo wins; when no row exists the Session keys keep whatever values
                        // they held before.
                        if (rdr.HasRows == true && rdr.Read())
                        {
                            // The next level is kept in Session because it is needed by
                            // btnAdd_Click in a later request; the Old copy lets the save detect a
                            // later level change.
                            Session["nextLevelId"] = rdr["LevelId"].ToString();
                            nextLevelName = rdr["LevelName"].ToString();

                            Session["nextLevelName"] = nextLevelName;
                            Session["nextLevelNameOld"] = nextLevelName;

                            nextSeqNo = rdr["SeqNo"].ToString();
                        }

                    }
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // Delete is shown only in update mode; whether it can be clicked still depends
                    // on the role entries checked below.
                    btnDelete.Visible = true;
                }
                else
                {
                    // Add mode: a placeholder goes at index 0 of the level list, and the level is
                    // computed from the parent passed in.
                    lblTitle.Text = "Add";
                    ddlLevel.Items.Insert(0, "Select Level");
                    if (prevParentId == "INDIA")
                    {
                        strsql = "select Id from Subgroupmaster where Name='INDIA'";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        if (rdr.HasRows == true && rdr.Read())
                        {
                            txtParent.Text = rdr["Id"].ToString();
                        }
                        rdr.Close();
                        conn.Close();
                    }

                    // A non-null ParentId means the page was opened with a parent chosen; name,
                    // alias and parent are then taken from the query string.
                    if (prevParentId != null)
                    {
                        txtName.Text = (Request.QueryString["Name"]).ToString().Trim();
                        txtAlias.Text = (Request.QueryString["Alias"]).ToString().Trim();
                        txtParent.Text = (Request.QueryString["ParentId"]).ToString().Trim();
                        // For the literal "INDIA" parent, the starting level is the Name of
                        // Settings row AREALEVEL1ID instead of a level read from AreaTree, and the
                        // level after it in sequence is used.
                        if (txtParent.Text == "INDIA" || prevParentId == "INDIA")
                        {
                            strsql = "select Name from Settings where Id='AREALEVEL1ID'";
                            conn = new OdbcConnection(strConn);
                            conn.Open();
                            cmd = new OdbcCommand(strsql, conn);
                            rdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader()";
                            if (rdr.HasRows == true && rdr.Read())
                            {
                                levelId1 = rdr["Name"].ToString();

                                strsql = "select SeqNo from AreaLevelSequence where LevelId=? order by seqno";
                                rdr.Close();
                                conn.Close();
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                cmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = levelId1;
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.HasRows == true && rdr.Read())
                                {
                                    seqNo1 = rdr["SeqNo"].ToString();
                                }

                                strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >? order by seqno";
                                rdr.Close();
                                conn.Close();
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                cmd.Parameters.Add(new OdbcParameter("SeqNo", OdbcType.VarChar)).Value = seqNo1;
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.HasRows == true && rdr.Read())
                                {
                                    Session["nextLevelId"] = rdr["LevelId"].ToString();
                                    nextLevelName = rdr["LevelName"].ToString();

                                    Session["nextLevelName"] = nextLevelName;
                                    Session["nextLevelNameOld"] = nextLevelName;

                                    nextSeqNo = rdr["SeqNo"].ToString();

                                }
                                // The label shows the computed level; it stays empty when no
                                // following level exists.
                                lblLevelName.Text = nextLevelName;
                            }
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                        }
                        else
                        {
                            // Any other parent: its own level is read from AreaTree by AreaId,
                            // then the same SeqNo chain finds the child level.
                            strsql = "select LevelId from AreaTree where AreaId=?";
                            conn = new OdbcConnection(strConn);
                            conn.Open();
                            cmd = new OdbcCommand(strsql, conn);
                            cmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = Request.QueryString["ParentId"].ToString();
                            rdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader()";
                            if (rdr.HasRows == true && rdr.Read())
                            {
                                levelId1 = rdr["LevelId"].ToString();

                                strsql = "select SeqNo from AreaLevelSequence where LevelId=? order by seqno";
                                rdr.Close();
                                conn.Close();
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                cmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = levelId1;
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.HasRows == true && rdr.Read())
                                {
                                    seqNo1 = rdr["SeqNo"].ToString();
                                }

                                strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >?order by seqno";
                                rdr.Close();
                                conn.Close();
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                cmd.Parameters.Add(new OdbcParameter("SeqNo", OdbcType.VarChar)).Value = seqNo1;
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.HasRows == true && rdr.Read())
                                {
                                    Session["nextLevelId"] = rdr["LevelId"].ToString();
                                    nextLevelName = rdr["LevelName"].ToString();

                                    Session["nextLevelName"] = nextLevelName;
                                    Session["nextLevelNameOld"] = nextLevelName;

                                    nextSeqNo = rdr["SeqNo"].ToString();

                                }

                                lblLevelName.Text = nextLevelName;
                            }
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                        }
                    }
                    // The level label is disabled in add mode only.
                    lblLevelName.Enabled = false;
                }
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("AddNewArea.aspx.cs:Page_Load()", oe.ToString());
                lblErrorMsg.Text = "Error while Loading Page";
            }
            finally
            {
                // conn has been assigned since the start of Page_Load, so this null-free check
                // closes whichever connection the branches left open.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }    
                  
            }
        }
        // The role file path is built from the login id; loading it is not inside a try, so an
        // unreadable or missing file makes Page_Load throw.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        XmlNode nod = doc.DocumentElement;
        // Flattens every node value of the role document into lbNodes, whose entries drive the
        // switch below.
        AddWithChildren(nod, 1);

        // Entries are compared with fixed strings; this loop only ever sets Enabled to true, so
        // entries that do not match leave buttons as the markup set them.
        foreach (ListItem lst in lbNodes.Items)
        {
            switch (lst.ToString())
            {
                // Add permission counts only in add mode, when Id is empty.
                case "Area - Add":

                    if (Id == "")
                    {
                        btnAdd.Enabled = true;

                    }

                    break;

                // Update permission enables the same btnAdd button, but only when an Id is
                // present.
                case "Area - Update":

                    if (Id != "")
                    {
                        btnAdd.Enabled = true;
                    }
                    break;

                case "Area - Delete":

                    if (Id != "")
                    {
                        btnDelete.Enabled = true;
                    }
                    break;

                case "Area - AreaTree":

                    btnTree.Enabled = true;
                    break;
            }

        }
        // Headers that stop the browser from caching the page, so returning to it fetches it
        // again.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";


    }
    /// <summary>
    /// Depth-first walk that adds each non-null node value; elements have null values, so for
    /// &lt;a&gt;&lt;b&gt;Area - Add&lt;/b&gt;&lt;/a&gt; only the text "Area - Add" is added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        // Write the Node Name



        string st = xnod.Value;
        if (st != null)
        {
            lbNodes.Items.Add(st);
        }



        // The walk descends only into element children; other node kinds are leaves.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }

        }

    }
    /// <summary>
    /// Wires the handlers before base.OnInit so that the Load handler is attached before the page
    /// raises Load.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }



    #region Web Form Designer generated code
    private void InitializeComponent()
    {
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Closes the popup window by writing a script into the response.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        string cls = "<SCRIPT language=javascript>window.close();</SCRIPT>";

        Response.Write(cls);
    }
    /// <summary>
    /// Saves the form: it rejects duplicates, then updates or adds the area and its tree row, with
    /// audit entries around each write, and finally closes the popup.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        String strCondString;
        lblErrorMsg.Text = "";
        // Set by Page_Load or txtParent_TextChanged in an earlier request; null if neither found a
        // following level.
        nextLevelId1 = (string)Session["nextLevelId"];
        // Restores the before-snapshot saved by Page_Load, since the field itself is empty on this
        // postback.
        valuesBeforeOperation = Convert.ToString(ViewState["valuesBeforeOperation"]);

        Session["ErrorLocation"] = "Error in AddNewArea.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            string strVal = "";
            string strVal1 = "";

            // A name that matches the parent text exactly is refused.
            if (txtName.Text == txtParent.Text.ToString())
            {
                lblErrorMsg.Text = "Entered name already exists as a Parent";
                lblErrorMsg.Visible = true;
            }
            else
            {
                

                // Alias must be unique among AREA records; update mode leaves out the record
                // itself. Quotes are doubled, so O'Neil is searched as O''Neil.
                if (Id == "")
                {
                    strCondString = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' and ALIAS='" + txtAlias.Text.Trim().Replace("'", "''") + "'";
                }
                else
                {
                    strCondString = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' and ALIAS='" + txtAlias.Text.Trim().Replace("'", "''") + "' and id <> '" + Id.Trim().Replace("'", "''") + "'";
                }


                rdr = genObj.SearchRecord(strConn, strCondString);
                // if erpcode is null assign empty string else assign same
                string erpcode = txtErpCode.Text == null ? "" : txtErpCode.Text.Trim();
                // With a blank ERP code, strCondString still holds the alias query, so rdrErpCode
                // repeats the alias search; because the alias result is tested first, that repeat
                // never produces its own message.
                if (erpcode!="")
                {
                    if (!string.IsNullOrEmpty(Id))
                    {
                         strCondString = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' AND ERPCode='" + erpcode.Replace("'", "''") + "' AND id <> '" + Id.Trim().Replace("'", "''") + "'";
                    }
                    else
                    {
                        strCondString = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' AND ERPCode='" + erpcode.Replace("'", "''") + "'";
                    }
                }


                OdbcDataReader rdrErpCode = genObj.SearchRecord(strConn, strCondString);
                // HasRows is read before the readers are closed.
                bool aliasExists = rdr.HasRows;
                bool erpCodeExists = rdrErpCode != null && rdrErpCode.HasRows;
                rdr.Close();
                if (rdrErpCode != null)
                {
                    rdrErpCode.Close();
                }
                // The alias message replaces the label text, while the ERP message is appended
                // after a leading space.
                if (aliasExists == true)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Alias Already Exist";
                }
                else if (erpCodeExists == true)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text += " ERPCode Already Exist";
                }
                else
                {
                    lblErrorMsg.Text = "";

                    // Name and alias must be non-empty before any write happens.
                    if (txtName.Text != "" && txtAlias.Text != "")
                    {

                        // Update mode has three paths: the level name changed, the parent name
                        // changed, or neither. The first two are blocked when customers or
                        // suppliers are linked; the third updates only the record.
                        if (Id != "" && Id != null)
                        {
                            // Despite the variable names these are level names, and both Session
                            // keys must have been set earlier in this session.
                            string oldParent = Session["nextLevelNameOld"].ToString();
                            string newParent = Session["nextLevelName"].ToString();

                            if (oldParent != newParent)
                            {
                                // Both checks must return an empty string for the move to go
                                // ahead; any other text blocks it and shows the linked message.
                                strVal = areaTree.CheckInCustomerDetails(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                strVal1 = areaTree.CheckInSupplierDetails(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                Session["ErrorPosition"] = "Before UPDATE()";
                                if (strVal == "" && strVal1 == "")
                                {
                                    // Audit order for each write: a "Logging in" entry, the
                                    // before-snapshot, the write, the after values, then a
                                    // "Logging out" entry.
                                    WriteToSelsalixAuditLog("Logging in for Area Edit");
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    // Unboxes a bool from Session, so the key must hold a bool
                                    // before this point.
                                    bool flagIsDiffImp = (bool)Session["flagIsDiffImport"];
                                    // The group passed is "AREA_" followed by the new level name,
                                    // so a level named Zone gives "AREA_Zone".
                                    areaTree.Update(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "AREA_" + Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flagIsDiffImp, txtErpCode.Text.Trim());

                                    valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    WriteToSelsalixAuditLog("Logging out for Area Edit");

                                    // prevParentId must be non-null here; the AreaTree "Logging
                                    // in" entry is written only when the parent text differs from
                                    // it.
                                    if (txtParent.Text.ToString().Trim() != prevParentId.Trim())
                                    {
                                        WriteToSelsalixAuditLog("Logging in for AreaTree Edit");
                                    }
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    // A blank hidden field falls back to the area's own Id before
                                    // the tree row is updated.
                                    if (hdfAreaid.Value.ToString() == "")
                                    {
                                        strAreaId = Id;
                                        hdfAreaid.Value = strAreaId;
                                    }
                                    // Moves the tree row to the parent held in hdfAreaid and the
                                    // level from Session.
                                    areaTree.UpdateAreaTree(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id, hdfAreaid.Value.ToString(), nextLevelId1);
                                    valuesAfterOperation = "After Updated Record From AreaTree With Id=" + Id + ",Parent=" + txtParent.Text + ",LevelId=" + nextLevelId1;
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    WriteToSelsalixAuditLog("Logging out for AreaTree Edit");
                                }
                                else
                                {
                                    lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                                }
                            }
                            else
                            {

                                // The level is unchanged, so a changed parent name is what
                                // triggers the linked-record check and the tree update.
                                string oldParName = Session["nextParentNameOld"].ToString();
                                string newParName = txtParent.Text.ToString();

                                if (oldParName != newParName)
                                {
                                    strVal = areaTree.CheckInCustomerDetails(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                    strVal1 = areaTree.CheckInSupplierDetails(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                    Session["ErrorPosition"] = "Before UPDATE()";
                                    if (strVal == "" && strVal1 == "")
                                    {


                                        WriteToSelsalixAuditLog("Logging in for Area Edit");
                                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                                        bool flagIsDiffImp = (bool)Session["flagIsDiffImport"];
                                        areaTree.Update(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "AREA_" + Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flagIsDiffImp, txtErpCode.Text.Trim());
                                        valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();
                                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                        WriteToSelsalixAuditLog("Logging out for Area Edit");

                                        if (txtParent.Text.ToString().Trim() != prevParentId.Trim())
                                        {
                                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                        }

                                        WriteToSelsalixAuditLog("Logging in for AreaTree Edit");
                                        // This path passes hdfAreaid as it is, with no fallback to
                                        // Id.
                                        areaTree.UpdateAreaTree(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id, hdfAreaid.Value.ToString(), nextLevelId1);
                                        valuesAfterOperation = "After Updated Record From AreaTree With Id=" + Id + ",Parent=" + hdfAreaid.Value + ",LevelId=" + nextLevelId1;
                                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                        WriteToSelsalixAuditLog("Logging out for AreaTree Edit");
                                    }
                                    else
                                    {
                                        lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                                    }

                                }
                                else
                                {

                                    // Neither level nor parent changed: only the SUBGROUPMASTER
                                    // record is updated and AreaTree is left alone.
                                    WriteToSelsalixAuditLog("Logging in for Area Edit");
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    bool flagIsDiffImp = (bool)Session["flagIsDiffImport"];
                                    areaTree.Update(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "AREA_" + Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flagIsDiffImp, txtErpCode.Text.Trim());
                                    valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    WriteToSelsalixAuditLog("Logging out for Area Edit");
                                }
                            }
                        }
                        else
                        {
                            String Id1;
                            // The new Id comes from GetNextID on SUBGROUPMASTER.Id, passed through
                            // FillZero with width 15.
                            Id1 = genObj.FillZero(genObj.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SUBGROUPMASTER", "Id"), 15);

                            Session["ErrorPosition"] = "Before Add()";


                            WriteToSelsalixAuditLog("Logging in for Area Add");
                            // In add mode the ViewState snapshot was never set, so this entry logs
                            // an empty before-value.
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            areaTree.Add(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id1, "AREA", txtName.Text.Trim(), txtAlias.Text.Trim(), txtErpCode.Text.Trim());
                            valuesAfterOperation = "After Inserted Record From SubGroupMaster With Id=" + Id1 + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            WriteToSelsalixAuditLog("Logging out for Area Add");


                            WriteToSelsalixAuditLog("Logging in for AreaTree Add");

                            // The literal "INDIA" parent uses the fixed parent id; every other
                            // parent is taken from hdfAreaid.
                            if (txtParent.Text == "INDIA")
                            {
                                areaTree.AddToAreaTree(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id1, "000000000000001", nextLevelId1);
                            }
                            else
                            {
                                areaTree.AddToAreaTree(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Id1, hdfAreaid.Value.ToString(), nextLevelId1);
                            }
                            valuesAfterOperation = "After Inserted Record From AreaTree With Id=" + Id1 + ",Parent=" + txtParent.Text + ",LevelId=" + nextLevelId1;
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            WriteToSelsalixAuditLog("Logging out for AreaTree Add");

                            Session["ErrorPosition"] = "After Add()";
                        }
                    }
                }
                // Any error message skips both scripts, so the popup stays open. Otherwise the
                // opener's btnSelectedRecord is clicked (or, for CustomerDetails, the opener
                // reloads) and the window closes.
                if (FormName != "CustomerDetails" && lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                else if(lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript'> {;self.window.close();window.opener.location.reload();} </script>");
                }
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewArea.aspx.cs:btAdd_Click()", oe.ToString());
            WriteToSelsalixAuditLog("Logging out for Area Add/Edit with exception");
            lblErrorMsg.Text = "Error while adding/updating Area";
        }
    }
    /// <summary>
    /// Deletes the area and the areas under it, but only when no user is linked; otherwise it lists
    /// the linked user types and shows their links.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool isChildAreaLinkedWithUsers = false;

        // Each link label loses its last two characters, as the tree button label does in
        // Page_Load.
        lnkCustomer.Text = genObj.getLabelName("PARTY");
        lnkCustomer.Text = lnkCustomer.Text.Substring(0, lnkCustomer.Text.Length - 2);
        lnkDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
        lnkDistributor.Text = lnkDistributor.Text.Substring(0, lnkDistributor.Text.Length - 2);
        lnkUser.Text = genObj.getLabelName("SALESMAN");
        lnkUser.Text = lnkUser.Text.Substring(0, lnkUser.Text.Length - 2);

        DataSet dsParentArea;
        string strVal = "";
        // The area id is looked up by alias, not taken from the Id query value.
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        try
        {
            // Any AreaTree row naming this area as parent means it has children, so the user
            // search covers descendants.
            strsql = "select areaid from areatree where Parentid = '" + areaId + "'";
            rdr = genObj.SearchRecord(strConn, strsql);
            if (rdr.HasRows == true)
            {
                // Matches users whose area's AreaParentId contains areaId anywhere (LIKE '%id%'),
                // which covers areas below this one.
                strsql = "select Id,Name,AreaId,Type from USERMASTER where AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + areaId + "%')";
                dsParentArea = genObj.FillCombo(strConn, "", strsql);

                if (dsParentArea.Tables[0].Rows.Count > 0)
                {
                    // Distinct Type values from 1 to 4 each show one link and add its label to a
                    // comma list; the trailing comma is cut before the message is built.
                    DataTable distinctUserTypes = dsParentArea.Tables[0].DefaultView.ToTable(true, "Type");

                    for (int i = 0; i < distinctUserTypes.Rows.Count; i++)
                    {

                        if (distinctUserTypes.Rows[i][0].ToString() == "1")
                        {
                            lnkAdmin.Visible = true;
                            strVal = strVal + lnkAdmin.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "2")
                        {
                            lnkUser.Visible = true;
                            strVal = strVal + lnkUser.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "3")
                        {
                            lnkDistributor.Visible = true;
                            strVal = strVal + lnkDistributor.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "4")
                        {
                            lnkCustomer.Visible = true;
                            strVal = strVal + lnkCustomer.Text + ",";
                        }
                    }
                    lblErrorMsg.Text = "Area Can not be deleted, it is a Parent Area and Its children assigned to " + strVal.Substring(0, strVal.Length - 1);
                    isChildAreaLinkedWithUsers = true;
                }
            }
            else
            {
                // A leaf area is checked only for users placed directly in it.
                strsql = "select Id,Name,AreaId,Type from USERMASTER where areaid = '" + areaId + "'";
                dsParentArea = genObj.FillCombo(strConn, "", strsql);

                if (dsParentArea.Tables[0].Rows.Count > 0)
                {
                    DataTable distinctUserTypes = dsParentArea.Tables[0].DefaultView.ToTable(true, "Type");

                    for (int i = 0; i < distinctUserTypes.Rows.Count; i++)
                    {

                        if (distinctUserTypes.Rows[i][0].ToString() == "1")
                        {
                            lnkAdmin.Visible = true;
                            strVal = strVal + lnkAdmin.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "2")
                        {
                            lnkUser.Visible = true;
                            strVal = strVal + lnkUser.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "3")
                        {
                            lnkDistributor.Visible = true;
                            strVal = strVal + lnkDistributor.Text + ",";
                        }
                        else if (distinctUserTypes.Rows[i][0].ToString() == "4")
                        {
                            lnkCustomer.Visible = true;
                            strVal = strVal + lnkCustomer.Text + ",";
                        }
                    }
                    lblErrorMsg.Text = "Area Can not be deleted, it is assigned to " + strVal.Substring(0, strVal.Length - 1);
                    isChildAreaLinkedWithUsers = true;
                }
            }
        }
        catch (Exception ex)
        {

            lblErrorMsg.Text = "Error while deleting Area.";
            exp.WriteToLog("AddNewArea.aspx.cs:btnDelete_Click()", ex.ToString());
            return;
        }

        // Deleting needs both no linked users and an area id that the alias lookup found.
        if (!isChildAreaLinkedWithUsers && !string.IsNullOrEmpty(areaId))
        {
            OdbcTransaction tx = null;
            try
            {
                cmd = new OdbcCommand();
                conn = new OdbcConnection(strConn);
                conn.Open();
                WriteToSelsalixAuditLog("Logging in for Area Delete");
                // Only the DELETE statements run inside this transaction; the area list is read
                // through FillCombo on its own connection.
                tx = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = tx;


                strsql = "select AreaId from AreaParentList where AreaParentId like '%" + areaId + "%'";

                DataSet dsAreaList;
                dsAreaList = genObj.FillCombo(strConn, "", strsql);


                // For each listed area the same parameter is used by four deletes, in the order
                // AreaParentList, AreaLevelMaster, areatree, subgroupmaster; an empty list commits
                // nothing.
                for (int ii = 0; ii < dsAreaList.Tables[0].Rows.Count; ii++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = dsAreaList.Tables[0].Rows[ii][0].ToString();

                    strsql = "DELETE FROM AreaParentList WHERE areaId = ?";
                    cmd.CommandText = strsql;
                    cmd.ExecuteNonQuery();

                    strsql = "DELETE FROM AreaLevelMaster WHERE areaId = ?";
                    cmd.CommandText = strsql;
                    cmd.ExecuteNonQuery();

                    strsql = "DELETE FROM areatree WHERE areaId = ?";
                    cmd.CommandText = strsql;
                    cmd.ExecuteNonQuery();
                    strsql = "DELETE FROM subgroupmaster WHERE Id = ?";
                    cmd.CommandText = strsql;
                    cmd.ExecuteNonQuery();
                }
                // After the commit the opener is refreshed through its btnSelectedRecord button
                // and the popup closes.
                tx.Commit();
                WriteToSelsalixAuditLog("Logging out for Area Delete");
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Rollback undoes every delete in the loop, so a failure part way leaves no area
                // half removed.
                if (tx != null) tx.Rollback();
                lblErrorMsg.Text = "Error while deleting Area.";
                WriteToSelsalixAuditLog("Logging out for Area Delete with Exception");
                exp.WriteToLog("AddNewArea.aspx.cs:btnDelete_Click()", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
    /// <summary>
    /// Shows customers in this area and in areas below it in the popup grid, using the link text as
    /// the name column header.
    /// </summary>
    protected void lnkCustomer_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        strsql = "select PARTY as " + lnkCustomer.Text + ",AREA,LICENCETYPE,LICENCENO from PCustomer where AREAID in(select AREAID from AreaParentList where AreaParentId like '%" + areaId + "%') order by Party";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();

        lblAreaLinkedHeader.Text = lnkCustomer.Text;
        mpShoeDetails.Show();
    }
    /// <summary>
    /// Shows distributors in this area and in areas below it, matched by the same AreaParentId
    /// containment test.
    /// </summary>
    protected void lnkDistributor_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        strsql = "select DISTRIBUTOR as NAME,AREA from PDistributor where AREAID in(select AREAID from AreaParentList where AreaParentId like '%" + areaId + "%') order by DISTRIBUTOR";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();

        lblAreaLinkedHeader.Text = lnkDistributor.Text;
        mpShoeDetails.Show();
    }
    /// <summary>
    /// Unlike the customer and distributor lists, this shows only type 2 users placed directly in
    /// the area, not in areas below it.
    /// </summary>
    protected void lnkUser_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);


        strsql = "select USERMASTER.NAME,SUBGROUPMASTER.NAME as AREA from USERMASTER,SUBGROUPMASTER where USERMASTER.AreaId = SUBGROUPMASTER.id and USERMASTER.Type ='2' and USERMASTER.AreaId ='" + areaId + "' order by USERMASTER.NAME";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();

        lblAreaLinkedHeader.Text = lnkUser.Text;
        mpShoeDetails.Show();
    }
    /// <summary>
    /// Shows type 1 users placed directly in the area, in the same popup grid.
    /// </summary>
    protected void lnkAdmin_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);


        strsql = "select USERMASTER.NAME,SUBGROUPMASTER.NAME as AREA from USERMASTER,SUBGROUPMASTER where USERMASTER.AreaId = SUBGROUPMASTER.id and USERMASTER.Type ='1' and USERMASTER.AreaId ='" + areaId + "' order by USERMASTER.NAME";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();

        lblAreaLinkedHeader.Text = lnkAdmin.Text;
        mpShoeDetails.Show();
    }

    /// <summary>
    /// Appends one row to the monthly audit table for the current database month and creates that
    /// table first if it is missing.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            // Builds the year followed by a two-digit month from the database clock; month 3 fails
            // the length test and becomes LEFT('03',2), which is "03".
            string sLogMonth = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string sExists = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + sLogMonth + "'");
            // A count of "0" means this month's table does not exist yet, so the procedure is run
            // with the base table name.
            if (sExists == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // The table name is built into the SQL text, while the five ? markers are bound in
            // order: UserId, ControlName, ChangeDescription, IpAddress, SessionId.
            strSql = "insert into SelsalixAuditLog_" + sLogMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,'',getdate(),?,?,'','','',?,?)";
            using (OdbcConnection logConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                logConn.Open();
                OdbcCommand logCmd = new OdbcCommand(strSql, logConn);
                // A missing Session value is stored as an empty string instead of null.
                logCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"] ?? "";
                logCmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path) ?? "";
                logCmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription ?? "";
                logCmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"] ?? "";
                logCmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID ?? "";
                logCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    /// <summary>
    /// Leaves the popup for the area tree page.
    /// </summary>
    protected void btnTree_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeView.aspx");
    }
    /// <summary>
    /// Recomputes the level a child of the newly chosen parent would take and shows it, or shows a
    /// message when there is none.
    /// </summary>
    protected void txtParent_TextChanged(object sender, EventArgs e)
    {
        try
        {
            // The "INDIA" branch starts from the Settings level and updates Session nextLevelId,
            // but leaves nextLevelName unchanged.
            if (txtParent.Text.Trim() == "INDIA")
            {
                strsql = "select Name from Settings where Id='AREALEVEL1ID'";
                conn = new OdbcConnection(strConn);
                conn.Open();
                cmd = new OdbcCommand(strsql, conn);
                rdr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader()";
                if (rdr.HasRows == true && rdr.Read())
                {
                    levelId1 = rdr["Name"].ToString();
                    strsql = "select SeqNo from AreaLevelSequence where LevelId=? order by seqno";
                    rdr.Close();
                    conn.Close();
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = levelId1;
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.HasRows == true && rdr.Read())
                    {
                        seqNo1 = rdr["SeqNo"].ToString();
                    }

                    strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >? order by seqno";
                    rdr.Close();
                    conn.Close();
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.Add(new OdbcParameter("SeqNo", OdbcType.VarChar)).Value = seqNo1;
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.HasRows == true && rdr.Read())
                    {
                        Session["nextLevelId"] = rdr["LevelId"].ToString();
                        nextLevelName = rdr["LevelName"].ToString();
                        nextSeqNo = rdr["SeqNo"].ToString();
                        lblLevelName.Text = nextLevelName;
                        lblErrorMsg.Text = "";
                    }
                    else
                    {
                        // With no level after the starting one, the Session keys keep their
                        // earlier values.
                        lblErrorMsg.Text = "No Area Level Available to assign";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "There is no record to display.";
                }

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            else
            {
                // Parenr is changed and get level there
                if (hdfAreaid.Value.ToString() == "")
                {
                    // A blank hidden field falls back to the area's own Id, so the lookup then
                    // starts from this area's level.
                    strAreaId = Id;
                    hdfAreaid.Value = strAreaId;
                }
                strsql = "select LevelId from AreaTree where AreaId=?";
                conn = new OdbcConnection(strConn);
                conn.Open();
                cmd = new OdbcCommand(strsql, conn);
                // The parent's level is read from AreaTree using the id held in the hidden field.
                cmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = this.hdfAreaid.Value;
                rdr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader()";
                if (rdr.HasRows == true && rdr.Read())
                {
                    levelId1 = rdr["LevelId"].ToString();

                    strsql = "select SeqNo from AreaLevelSequence where LevelId=? order by seqno";
                    rdr.Close();
                    conn.Close();
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = levelId1;
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.HasRows == true && rdr.Read())
                    {
                        seqNo1 = rdr["SeqNo"].ToString();
                    }


                    strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >? order by seqno";
                    rdr.Close();
                    conn.Close();
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.Add(new OdbcParameter("SeqNo", OdbcType.VarChar)).Value = seqNo1;
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.HasRows == true && rdr.Read())
                    {
                        Session["nextLevelId"] = rdr["LevelId"].ToString();
                        nextLevelName = rdr["LevelName"].ToString();

                        // Updating nextLevelName here lets btnAdd_Click see a level change against
                        // nextLevelNameOld.
                        Session["nextLevelName"] = nextLevelName;
                        nextSeqNo = rdr["SeqNo"].ToString();
                        lblLevelName.Text = nextLevelName;
                        lblErrorMsg.Text = "";
                    }
                    else
                    {
                        lblErrorMsg.Text = "No Area Level Available to assign";
                    }

                }
                else
                {
                    // No AreaTree row for the id gives this message, and the level label keeps its
                    // old text.
                    lblErrorMsg.Text = "There is no record to display.";
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddNewArea.aspx.cs :GetLevel Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void lblLevelName_Load(object sender, EventArgs e)
    {

    }
}
