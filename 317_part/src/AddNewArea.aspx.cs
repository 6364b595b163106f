/*
 * Adds, edits or deletes an area row and its place in the area tree, in a popup window that
 * refreshes its opener when done. Page_Load reads the mode from the query string. On first load it
 * fills the level list and works out the child level under the given parent through three lookups:
 * the parent's LevelId, then its SeqNo, then the first level with a larger SeqNo. The result goes
 * into Session for later requests. btnAdd_Click and txtParent_TextChanged read and rewrite those
 * Session keys, and a per-login role XML file decides which buttons are enabled. Deletion is
 * refused while users are linked; otherwise the area's descendant rows are removed inside one ODBC
 * transaction.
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
using System.Text;
using System.Data.Odbc;

/// <summary>
/// Page class whose protected control fields are matched by name to the server controls of the
/// form. A new instance is built for each request, so the private fields below start from their
/// initializers every time, and only Session values carry over from Page_Load to the click
/// handlers.
/// </summary>
public class frmAddNewArea : System.Web.UI.Page
{
    protected HtmlHead HEAD1;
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
    /// <summary>
    /// Autocomplete extender on the parent box; its ContextKey is reset to the empty string on
    /// every request in Page_Load.
    /// </summary>
    protected AjaxControlToolkit.AutoCompleteExtender txtParentExtender;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWaterMarkExtender;
    /// <summary>
    /// Holds the id of the chosen parent. txtParent_TextChanged looks up its level from this value,
    /// and btnAdd_Click uses it as the parent id when a new area is added under any parent other
    /// than INDIA.
    /// </summary>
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
    /// <summary>
    /// Receives the text values flattened from the login's role XML; Page_Load scans these entries
    /// to decide which buttons to enable.
    /// </summary>
    protected ListBox lbNodes;
    protected Button dummyButton;
    /// <summary>
    /// Modal popup that the four link-button handlers show after binding grdAreaLinkedData.
    /// </summary>
    protected AjaxControlToolkit.ModalPopupExtender mpShoeDetails;
    protected Label lblAreaLinkedHeader;
    protected GridView grdAreaLinkedData;
    protected HtmlGenericControl DIV5;
    protected Button btnClose;
    protected Panel pnlPopup;
    protected ScriptManager ScriptManager1;
    protected HtmlForm Form1;

    /// <summary>
    /// Helper used for every query run through a connection string: combo fills, scalar reads,
    /// record searches, label names and id generation.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used for the area and tree writes and the link checks in btnAdd_Click.
    /// </summary>
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Group, FormName, Id and prevParentId are copied from the query string on every request.
    /// Page_Load treats any Id other than the empty string as edit mode.
    /// </summary>
    string Group;
    string FormName;
    string Id;
    string PId;
    string prevParentId = "";
    /// <summary>
    /// strLoginId picks the role XML file; strAreaId is read from Session but not used again in
    /// this class.
    /// </summary>
    string strsql, strLoginId, strAreaId;
    string levelId;
    /// <summary>
    /// Second AreaTree instance, used only for AddToAuditLog calls.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcConnection conn;
    string strConn;
    string strArea;
    /// <summary>
    /// Scratch values for the level lookup chain: levelId1 is the parent's level, seqNo1 its
    /// sequence number, and the next* values describe the first level after it.
    /// </summary>
    string levelId1 = "", seqNo1 = "";
    string nextSeqNo = "", nextLevelName = "", nextLevelId1="";
    string ERPCode ="";
    /// <summary>
    /// Audit strings. valuesBeforeOperation is filled only during the first-load edit path, and
    /// because fields reset on each request it does not carry that value into a later postback.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    /// <summary>
    /// Runs on every request. The first-load block fills the form and the Session level keys; the
    /// role XML scan after it runs on postbacks as well, so button enabling is applied again each
    /// time.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {

        // The connection is created before any branch so that the finally block and the conn.State
        // checks later in this request never see a null conn, even when no query runs.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(strConn);

        // LoginId is part of the role XML file name read at the end of this method; a missing
        // value yields a path ending in just RoleAccess.XML.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // ParentId, Name, Alias, ParentName, LevelId and ERPCode are passed by the opener; the
        // edit and add-with-parent branches below call ToString on them, so those branches assume
        // the keys are present.
        FormName = Request.QueryString["Form"];
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        prevParentId = Request.QueryString["ParentId"];
        levelId = Request.QueryString["LevelId"];
        ERPCode = Request.QueryString["ERPCode"];
        txtParentExtender.ContextKey = "";
        
        // The form fields are filled only on the first GET; on postback they keep the values
        // posted back by the controls.
        if (!Page.IsPostBack)
        {
            strArea = genObj.getLabelName("AREA");
            // Keeps all but the last two characters of the AREA label and appends " Tree"; for a
            // label of length n the first n-2 characters remain, and a label shorter than two
            // characters makes Substring throw outside the try below.
            btnTree.Text = strArea.Substring(0, strArea.Length - 2) + " Tree";
            // Session breadcrumbs that record which step was reached; later lines overwrite
            // ErrorPosition as each query completes.
            Session["ErrorLocation"] = "Error in AddNewArea.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                string sSql = "";

                if (Id != "")
                {
                    btnAdd.Text = "Update";
                }
                // The level list is bound from AreaLevelSequence in LevelId order, with LevelName
                // shown and LevelId as the value.
                sSql = "Select LevelId,LevelName FROM AreaLevelSequence ORDER BY LevelId ";
                DataSet dsCombo = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sSql);
                ddlLevel.DataSource = dsCombo;
                ddlLevel.DataTextField = "LevelName";
                ddlLevel.DataValueField = "LevelId";
                ddlLevel.DataBind();
                if (Id != "")
                {
                    // Edit mode: name, alias, parent and ERP code come straight from the query
                    // string, not from the database.
                    txtName.Text = Request.QueryString["Name"].ToString().Trim();
                    txtAlias.Text = Request.QueryString["Alias"].ToString().Trim();
                    
                    // An empty ParentId means the area hangs directly under INDIA, so that literal
                    // is shown as the parent name.
                    if (Request.QueryString["ParentId"].ToString().Trim() == "" || Request.QueryString["ParentId"].ToString().Trim() == null)
                    {
                        txtParent.Text = "INDIA";

                    }
                    else
                    {
                        txtParent.Text = Request.QueryString["ParentName"].ToString().Trim();
                    }
                    // The raw LevelId is shown first; it is replaced below by the level name
                    // worked out from the parent, but only when the parent's AreaTree row is
                    // found.
                    lblLevelName.Text = Request.QueryString["LevelId"].ToString().Trim();
                    txtErpCode.Text = Request.QueryString["ERPCode"].ToString().Trim();
                    // Both keys start equal. btnAdd_Click compares them to detect a parent change,
                    // and txtParent_TextChanged rewrites only nextParentName.
                    Session["nextParentName"] = txtParent.Text;
                    Session["nextParentNameOld"] = txtParent.Text;                    
                    lblTitle.Text = "Update : " + txtName.Text;
                    btnAdd.Text = "Update";
                    // Snapshot of the values before editing, in the form used for the audit log.
                    valuesBeforeOperation = "Before Changes In AreaTree Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text + ",Parent=" + txtParent.Text + ",LevelName=" + lblLevelName.Text;
                    // First step of the level chain: the parent's LevelId, using a parameterized
                    // ODBC query on the ParentId value.
                    strsql = "select LevelId from AreaTree where AreaId=?";
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.AddWithValue("@AreaId", Request.QueryString["ParentId"].ToString());
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.Read())
                    {
                        levelId1 = rdr["LevelId"].ToString();
                        // Second step: the SeqNo of the parent's level; only the first row is
                        // read.
                        strsql = "select SeqNo from AreaLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";
                        if (rdr.Read())
                        {
                            seqNo1 = rdr["SeqNo"].ToString();
                        }
                        // Third step: levels with a larger SeqNo, in SeqNo order, so the first row
                        // is the level directly after the parent's. For example, if the levels
                        // have SeqNo 1, 2 and 3 and the parent's is 2, the level with 3 is chosen.
                        strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";
                        if (rdr.Read())
                        {
                            // nextLevelId is what btnAdd_Click saves into AreaTree. nextLevelName
                            // and nextLevelNameOld start equal so a later level change can be
                            // detected by comparing them.
                            Session["nextLevelId"] = rdr["LevelId"].ToString();
                            nextLevelName = rdr["LevelName"].ToString();
                            Session["nextLevelName"] = nextLevelName;
                            Session["nextLevelNameOld"] = nextLevelName;
                            nextSeqNo = rdr["SeqNo"].ToString();                            
                        }
                        // If no later level exists, nextLevelName keeps its empty initializer and
                        // the label is cleared.
                        lblLevelName.Text = nextLevelName;

                    }

                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    // The delete button is made visible only in this edit branch.
                    btnDelete.Visible = true;
                }
                else
                {
                    // Add mode: the prompt item is inserted at index 0 after binding, ahead of the
                    // real levels.
                    lblTitle.Text = "Add" ;
                    ddlLevel.Items.Insert(0, "Select Level");
                    // For an INDIA parent the Id of the INDIA row is read into txtParent; the
                    // branch just below overwrites txtParent whenever ParentId is present.
                    if (prevParentId == "INDIA")
                    {
                        strsql = "select Id from Subgroupmaster where Name='INDIA'";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        if (rdr.Read())
                        {
                            txtParent.Text = rdr["Id"].ToString();

                        }
                    }
                    // An add request that names a parent fills the form from the query string and
                    // works out the child level.
                    if (prevParentId != null)
                    {
                        

                        txtName.Text = Request.QueryString["Name"].ToString().Trim();
                        txtAlias.Text = Request.QueryString["Alias"].ToString().Trim();
                        // In this path txtParent holds the ParentId value as passed in, not a
                        // display name.
                        txtParent.Text =Request.QueryString["ParentId"].ToString().Trim();
                        // Directly under INDIA the parent's level is not read from AreaTree.
                        // Instead the Name column of the Settings row AREALEVEL1ID is used as the
                        // starting LevelId, and the same SeqNo steps follow.
                        if (txtParent.Text == "INDIA" || prevParentId == "INDIA")
                        {
                            strsql = "select Name from Settings where Id='AREALEVEL1ID'";
                            conn = new OdbcConnection(strConn);
                            conn.Open();
                            cmd = new OdbcCommand(strsql, conn);
                            rdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader()";
                            if (rdr.Read())
                            {
                                levelId1 = rdr["Name"].ToString();
                                strsql = "select SeqNo from AreaLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.Read())
                                {
                                    seqNo1 = rdr["SeqNo"].ToString();
                                }
                                strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";
                                if (rdr.Read())
                                {
                                    Session["nextLevelId"] = rdr["LevelId"].ToString();
                                    nextLevelName = rdr["LevelName"].ToString();
                                    Session["nextLevelName"] = nextLevelName;
                                    Session["nextLevelNameOld"] = nextLevelName; 
                                    nextSeqNo = rdr["SeqNo"].ToString();
                                }
                                lblLevelName.Text = nextLevelName;
                            }
                                if (conn.State == System.Data.ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                        }
                            else
                            {
                                    // Under any other parent, the same three-step chain as edit
                                    // mode runs, starting from that parent's AreaTree row.
                                    strsql = "select LevelId from AreaTree where AreaId=?";
                                    conn = new OdbcConnection(strConn);
                                    conn.Open();
                                    cmd = new OdbcCommand(strsql, conn);
                                    cmd.Parameters.AddWithValue("@AreaId", Request.QueryString["ParentId"].ToString());
                                    rdr = cmd.ExecuteReader();
                                    Session["ErrorPosition"] = "After ExecuteReader()";
                                    if (rdr.Read())
                                    {
                                        levelId1 = rdr["LevelId"].ToString();
                                        strsql = "select SeqNo from AreaLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                                        conn = new OdbcConnection(strConn);
                                        conn.Open();
                                        cmd = new OdbcCommand(strsql, conn);
                                        rdr = cmd.ExecuteReader();
                                        Session["ErrorPosition"] = "After ExecuteReader()";
                                        if (rdr.Read())
                                        {
                                            seqNo1 = rdr["SeqNo"].ToString();
                                        }
                                        strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                                        conn = new OdbcConnection(strConn);
                                        conn.Open();
                                        cmd = new OdbcCommand(strsql, conn);
                                        rdr = cmd.ExecuteReader();
                                        Session["ErrorPosition"] = "After ExecuteReader()";
                                        if (rdr.Read())
                                        {
                                            Session["nextLevelId"] = rdr["LevelId"].ToString();
                                            nextLevelName = rdr["LevelName"].ToString();
                                            Session["nextLevelName"] = nextLevelName;
                                            Session["nextLevelNameOld"] = nextLevelName;
                                            nextSeqNo = rdr["SeqNo"].ToString();
                                        }
                                        lblLevelName.Text = nextLevelName;
                                    }
                                    if (conn.State == System.Data.ConnectionState.Open)
                                    {
                                        conn.Close();
                                    }
                                }
                        
                    }
                    // The computed level is shown but not editable in add mode.
                    lblLevelName.Enabled = false;
                }

            }
            catch (OdbcException oe)
            {
                // Only ODBC errors are caught and logged here; any other exception, such as a
                // missing query-string key, leaves the method.
                exp.WriteToLog("AddNewArea.aspx.cs:Page_Load()", oe.ToString());
            }
            finally
            {
                // Closes whichever connection conn holds last, whether or not the try block
                // completed.
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        // The role file sits in the treeimgs folder under a name built from the login id, and it
        // is read on every request.
        string xmlpath = HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML");
        XmlTextReader reader = new XmlTextReader(xmlpath);
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, the reader fetches no external DTDs or entities while loading the role
        // file.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;
        // Flattens the whole document into lbNodes, starting the depth at 1.
        AddWithChildren(node, 1);

        // Each entry is matched by exact text. This loop only ever sets Enabled to true, so a
        // button whose permission is absent keeps whatever state it already had.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                // Add is enabled only in add mode, while Update and Delete are enabled only when
                // an Id is present, so one permission list serves both modes.
                case "Area - Add":
                    if (Id == "")
                    {
                        btnAdd.Enabled = true;
                    }
                    break;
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
        // Sets the expiry in the past, a zero Expires value and no-cache, so the browser refetches
        // the page instead of showing a cached copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of every node that has one. Elements have
    /// no value, so mostly their text children end up in lbNodes, in document order. For example,
    /// &lt;R&gt;&lt;P&gt;Area - Add&lt;/P&gt;&lt;/R&gt; adds the single entry "Area - Add".
    /// Attributes are not visited.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);

        if ((xnod.Value) != null)
        {
            //add first child text
            string strInner = xnod.Value;

            if (strInner != null)
            {
                lbNodes.Items.Add(strInner);
            }
        }

        //now add element nodes
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap coll = xnod.Attributes;

            foreach (XmlNode var in coll)
            {
            }

            //add any child element nodes
            if (xnod.HasChildNodes)
            {
                // Children are visited in order through the sibling links, each one level deeper.
                for (XmlNode xnodWork = xnod.FirstChild; xnodWork != null; xnodWork = xnodWork.NextSibling)
                {
                    AddWithChildren(xnodWork, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// InitializeComponent must run before base.OnInit so that Page_Load and the button handlers
    /// are attached before the Load event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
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
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Emits a script that closes the popup; the page still renders after it.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        string sScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(sScript);
    }

    /// <summary>
    /// Validates the input, then takes one of three edit paths or the add path. Each write is
    /// wrapped in audit-log entries both before and after. When no error message is set, it closes
    /// the popup and refreshes the opener.
    /// </summary>
    protected void btnAdd_Click(object sender, System.EventArgs e)
    {
        string nextParentNameOld="", nextParentNameNew="" ;
        // Set by Page_Load or txtParent_TextChanged in an earlier request; it is null if neither
        // found a level, and it is the LevelId saved for a new or moved area.
        nextLevelId1 = (string)Session["nextLevelId"];

        Session["ErrorLocation"] = "Error in AddNewArea.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        
        try
        {
            string strChk1 = "";
            string strChk2 = "";
            string strSql1 = "";
            // Rejects a name equal to the parent text. In edit mode the box holds the parent's
            // name; in add mode it holds whatever ParentId or text was entered.
            if (txtName.Text == txtParent.Text.ToString())
            {
                lblErrorMsg.Text = "Entered name already exists as a Parent";
                lblErrorMsg.Visible = true;

            }
            else
            {
                // Looks for another AREA row with the same alias, doubling quotes so that O'Hara
                // becomes O''Hara. In edit mode the row's own Id is excluded.
                strSql1 = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' and ALIAS='" + txtAlias.Text.Trim().Replace("'", "''") + "'";
                if (Id != "")
                {
                    strSql1 += " and id <> '" + Id.Trim().Replace("'", "''") + "'";
                }
                OdbcDataReader dr = genObj.SearchRecord(strConn, strSql1);

                // The same uniqueness test for the ERP code. An empty code is compared too, so it
                // matches any other area whose ERPCode is the empty string.
                strSql1 = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'AREA' and ERPCode='" + txtErpCode.Text.Trim().Replace("'", "''") + "'";
                if (Id != "")
                {
                    strSql1 += " and id <> '" + Id.Trim().Replace("'", "''") + "'";
                }
                OdbcDataReader dr1 = genObj.SearchRecord(strConn, strSql1);

                // The alias clash is tested first, so when both alias and ERP code clash only the
                // alias message is shown.
                if (dr.HasRows)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Alias Already Exist";

                }
                else if (dr1 != null && dr1.HasRows)
                {
                    lblErrorMsg.Visible = true;
                    // Appends to whatever text the label already holds.
                    lblErrorMsg.Text = lblErrorMsg.Text + " ERPCode Already Exist";
                }
                else
                {
                    lblErrorMsg.Text = "";
                    // Nothing is saved when name or alias is empty, but lblErrorMsg stays empty in
                    // that case, so the closing script below still runs.
                    if ((txtName.Text != "") && (txtAlias.Text != ""))
                    {
                        // Edit mode splits three ways: the level changed, the parent changed with
                        // the same level, or neither changed.
                        if (Id != "" && Id != null)
                        {
                            // txtParent_TextChanged updates nextLevelName but not
                            // nextLevelNameOld, so any difference means the new parent puts the
                            // area on another level.
                            nextParentNameOld = Session["nextLevelNameOld"].ToString();
                            nextParentNameNew = Session["nextLevelName"].ToString();
                            if (nextParentNameOld != nextParentNameNew)
                            {
                                // Each check returns an empty string when nothing is linked; any
                                // non-empty result blocks the move and shows the message in the
                                // else branch.
                                strChk1 = areaTree.CheckInCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                strChk2 = areaTree.CheckInSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                Session["ErrorPosition"] = "Before UPDATE()";
                                if (strChk1 == "" && strChk2 == "")
                                {
                                    //Logging in audit log with "Before Value" for Area
                                    WriteToSelsalixAuditLog("Logging in for Area Edit");
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    // Unboxing with (bool) throws if flagIsDiffImport is missing
                                    // from Session, and only OdbcException is caught below.
                                    bool flatIsDiff = (bool)(Session["flagIsDiffImport"]);


                                    // The group passed to Update is "AREA_" followed by the new
                                    // level name; for a level named ZONE it becomes AREA_ZONE.
                                    areaTree.Update(ConfigurationSettings.AppSettings["ConnectionString"], "AREA_"+ Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flatIsDiff, txtErpCode.Text.Trim());
                                    valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();

                                    //Logging in audit log with "After Value" for Area
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    WriteToSelsalixAuditLog("Logging out for Area Edit");
                                    
                                    // The extra AreaTree log entry is written only when the parent
                                    // text differs from the ParentId the page was opened with.
                                    if (txtParent.Text.ToString().Trim() != prevParentId.Trim())
                                    {
                                        WriteToSelsalixAuditLog("Logging in for AreaTree Edit");
                                    }
                                    //Logging in audit log with "Before Value" for AreaTree
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    // Moves the area under the parent text and the new level id
                                    // from Session.
                                    areaTree.UpdateAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], Id, txtParent.Text.ToString(), nextLevelId1);
                                    valuesAfterOperation = "After Updated Record From AreaTree With Id=" + Id + ",Parent=" + txtParent.Text + ",LevelId=" + nextLevelId1;

                                    //Logging in audit log with "After Value" for AreaTree
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    WriteToSelsalixAuditLog("Logging out for AreaTree Edit");
                                }
                                else
                                {
                                    lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                                }
                            }
                            else
                            {
                                // The level is unchanged, so the parent keys set by Page_Load and
                                // txtParent_TextChanged decide whether the tree row must be
                                // rewritten.
                                nextParentNameOld = Session["nextParentNameOld"].ToString();
                                nextParentNameNew = Session["nextParentName"].ToString();

                                if (nextParentNameOld != nextParentNameNew)
                                {
                                    strChk1 = areaTree.CheckInCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                    strChk2 = areaTree.CheckInSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], Id);
                                    Session["ErrorPosition"] = "Before UPDATE()";
                                    if (strChk1 == "" && strChk2 == "")
                                    {
                                        //Logging in audit log with "Before Value" for Area
                                        WriteToSelsalixAuditLog("Logging in for Area Edit");
                                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                        bool flatIsDiff = (bool)(Session["flagIsDiffImport"]);

                                        areaTree.Update(ConfigurationSettings.AppSettings["ConnectionString"], "AREA_" + Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flatIsDiff, txtErpCode.Text.Trim());
                                        valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();

                                        //Logging in audit log With "After Value" for Area
                                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                        WriteToSelsalixAuditLog("Logging out for Area Edit");
                                        if (txtParent.Text.ToString().Trim() != prevParentId.Trim())
                                        {
                                            //Logging in audit log With "Before Value" for AreaTree
                                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                        }
                                        WriteToSelsalixAuditLog("Logging in for AreaTree Edit");

                                        areaTree.UpdateAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], Id, txtParent.Text.ToString(), nextLevelId1);
                                        // The after-value for this path records the hidden field's
                                        // parent id, while the update itself passes
                                        // txtParent.Text.
                                        valuesAfterOperation = "After Updated Record From AreaTree With Id=" + Id + ",Parent=" + hdfAreaid.Value + ",LevelId=" + nextLevelId1;

                                        //Logging in audit log With "After Value" for AreaTree
                                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                        WriteToSelsalixAuditLog("Logging out for AreaTree Edit");

                                    }
                                    else
                                    {
                                        lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                                    }
                                }
                                else
                                {
                                    //Logging in audit log with "Before Value" for Area
                                    WriteToSelsalixAuditLog("Logging in for Area Edit");
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    bool flatIsDiff = (bool)(Session["flagIsDiffImport"]);

                                    areaTree.Update(ConfigurationSettings.AppSettings["ConnectionString"], "AREA_" + Session["nextLevelName"].ToString(), Id, txtName.Text.Trim(), txtAlias.Text.Trim(), flatIsDiff, txtErpCode.Text.Trim());
                                    valuesAfterOperation = "After Updated Record From SubGroupMaster With Id=" + Id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();

                                    //Logging in audit log With "After Value" for Area
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    WriteToSelsalixAuditLog("Logging out for Area Edit");
                                }
                            }
                        }
                        else
                        {
                            // The new id comes from GetNextID on SUBGROUPMASTER.Id, passed through
                            // FillZero with width 15; the fixed parent id literal below is also 15
                            // characters long.
                            string next_id = genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "SUBGROUPMASTER", "Id"), 15);
                            Session["ErrorPosition"] = "Before Add()";
                            //Logging in audit log with "Before Value" for Area
                            WriteToSelsalixAuditLog("Logging in for Area Add");
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            // New areas are saved with the plain group "AREA", whereas updates
                            // pass "AREA_" plus the level name.
                            areaTree.Add(ConfigurationSettings.AppSettings["ConnectionString"], next_id, "AREA", txtName.Text.Trim(), txtAlias.Text.Trim(), txtErpCode.Text.Trim());
                            valuesAfterOperation = "After Inserted Record From SubGroupMaster With Id=" + next_id + ",Name=" + txtName.Text.Trim() + ",Alias=" + txtAlias.Text.Trim();

                            //Logging in audit log with "After Value" for Area
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for Area Add");

                            WriteToSelsalixAuditLog("Logging in for AreaTree Add");

                            // An INDIA parent maps to the fixed id literal; any other parent uses
                            // the id held in hdfAreaid, not the text in the box.
                            if (txtParent.Text == "INDIA")
                            {
                                areaTree.AddToAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], next_id, "000000000000001", nextLevelId1);
                            }
                            else
                            {
                                areaTree.AddToAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], next_id, hdfAreaid.Value.ToString(), nextLevelId1);
                            }
                            valuesAfterOperation = "After Inserted Record From AreaTree With Id=" + next_id + ",Parent=" + txtParent.Text + ",LevelId=" + nextLevelId1;

                            //Logging in audit log with "After Value" for AreaTree
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for AreaTree Add");
                            
                            Session["ErrorPosition"] = "After Add()";
                        }
                        
                    }
                }
                // Both readers are closed on every path that reaches here, including the
                // validation-failure paths.
                dr.Close();
                if (dr1 != null) dr1.Close();
                // Runs only when no message was set. Callers other than CustomerDetails get their
                // btnSelectedRecord clicked before the popup closes; CustomerDetails gets a full
                // page reload instead.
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
            // ODBC failures are logged with an audit note, and no message is shown to the user.
            exp.WriteToLog("AddNewArea.aspx.cs:btAdd_Click()", oe.ToString());
            WriteToSelsalixAuditLog("Logging out for Area Add/Edit with exception");
        }
    }

    /// <summary>
    /// Finds the area by alias and refuses deletion while users are linked: through its descendants
    /// if it has child areas, or directly if it does not. The matching user types are shown as link
    /// buttons. Otherwise it deletes every area listed under it in AreaParentList, inside one
    /// transaction.
    /// </summary>
    protected void btnDelete_Click(object sender, System.EventArgs e)
    {
        bool check1 = false;
        // Each link text is its configured label minus the last two characters, the same trimming
        // used for the tree button.
        lnkCustomer.Text = genObj.getLabelName("PARTY");
        lnkCustomer.Text = lnkCustomer.Text.Substring(0, lnkCustomer.Text.Length - 2);

        lnkDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
        lnkDistributor.Text = lnkDistributor.Text.Substring(0, lnkDistributor.Text.Length - 2);

        lnkUser.Text = genObj.getLabelName("SALESMAN");
        lnkUser.Text = lnkUser.Text.Substring(0, lnkUser.Text.Length - 2);

        string strsql, assignedTo = "";
        DataSet ds1;

        // The area is identified by alias, which btnAdd_Click keeps unique within the AREA group.
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        try
        {
            // Any AreaTree row naming this area as its parent counts as a child.
            strsql = "select areaid from areatree where Parentid = '" + (areaId) + "'";
            rdr = genObj.SearchRecord(strConn, strsql);
            bool hasChildAreas = rdr.HasRows;
            rdr.Close();
            if (hasChildAreas)
            {
                // Matches users whose area's AreaParentId contains this id anywhere in its text.
                strsql = "select Id,Name,AreaId,Type from USERMASTER where AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + (areaId) + "%')";
                ds1 = genObj.FillCombo(strConn, "", strsql);
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    // Reduces the rows to distinct Type values. 1 maps to admin, 2 to the SALESMAN
                    // label, 3 to DISTRIBUTOR and 4 to PARTY. For example, users of types 2, 2 and
                    // 4 give the two entries 2 and 4, which produce two names joined by a comma.
                    DataTable dtDistinct12 = ds1.Tables[0].DefaultView.ToTable(true, "Type");
                    for (int i = 0; i < dtDistinct12.Rows.Count; i++)
                    {
                        if (dtDistinct12.Rows[i][0].ToString() == "1")
                        {
                            lnkAdmin.Visible = true;
                            assignedTo = assignedTo + lnkAdmin.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "2")
                        {
                            lnkUser.Visible = true;
                            assignedTo = assignedTo + lnkUser.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "3")
                        {
                            lnkDistributor.Visible = true;
                            assignedTo = assignedTo + lnkDistributor.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "4")
                        {
                            lnkCustomer.Visible = true;
                            assignedTo = assignedTo + lnkCustomer.Text + ",";
                        }
                    }
                    // Drops the trailing comma. If no Type matched 1 to 4, assignedTo is empty,
                    // Substring(0, -1) throws, and the catch below blocks the delete with a
                    // generic message.
                    lblErrorMsg.Text = "Area Can not be deleted, it is a Parent Area and Its children assigned to " + assignedTo.Substring(0, assignedTo.Length - 1);
                    check1 = true;
                }
            }
            else
            {

                // A leaf area is blocked only by users assigned directly to it.
                strsql = "select Id,Name,AreaId,Type from USERMASTER where areaid = '" + areaId + "'";
                ds1 = genObj.FillCombo(strConn, "", strsql);
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    DataTable dtDistinct12 = ds1.Tables[0].DefaultView.ToTable(true, "Type");
                    for (int i = 0; i < dtDistinct12.Rows.Count; i++)
                    {
                        if (dtDistinct12.Rows[i][0].ToString() == "1")
                        {
                            lnkAdmin.Visible = true;
                            assignedTo = assignedTo + lnkAdmin.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "2")
                        {
                            lnkUser.Visible = true;
                            assignedTo = assignedTo + lnkUser.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "3")
                        {
                            lnkDistributor.Visible = true;
                            assignedTo = assignedTo + lnkDistributor.Text + ",";
                        }
                        else if (dtDistinct12.Rows[i][0].ToString() == "4")
                        {
                            lnkCustomer.Visible = true;
                            assignedTo = assignedTo + lnkCustomer.Text + ",";
                        }
                    }
                    lblErrorMsg.Text = "Area Can not be deleted, it is assigned to " + assignedTo.Substring(0, assignedTo.Length - 1);
                    check1 = true;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure during the checks also counts as blocked, so nothing is deleted.
            check1 = true;
            lblErrorMsg.Text = "Error while deleting Area.";
            exp.WriteToLog("AddNewArea.aspx.cs:btnDelete_Click()", ex.ToString());
        }

        // Deletion also needs an id; an alias with no matching row skips it.
        if (!check1 && !string.IsNullOrEmpty(areaId))
        {
            OdbcTransaction txtTrans = null;

            try
            {
                OdbcCommand command = new OdbcCommand();
                conn = new OdbcConnection(strConn);
                conn.Open();

                WriteToSelsalixAuditLog("Logging in for Area Delete");
                // The command is bound to both the connection and the transaction, so all four
                // deletes commit or roll back together.
                txtTrans = conn.BeginTransaction();
                command.Connection = conn;
                command.Transaction = txtTrans;
                // Only areas returned here are deleted; the selected area itself is removed only
                // if its own id appears in its AreaParentId. This list is read through genObj with
                // the connection string, apart from command.
                strsql = "select AreaId from AreaParentList where AreaParentId like '%" + (areaId) + "%'";
                DataSet ds3 = genObj.FillCombo(strConn, "", strsql);

                for (int i = 0; i < ds3.Tables[0].Rows.Count; i++)
                {

                    // For each area, its rows are deleted from AreaParentList, AreaLevelMaster and
                    // AreaTree in that order, and finally its SubGroupMaster row.
                    strsql = "DELETE FROM AreaParentList WHERE areaId = '" + ds3.Tables[0].Rows[i][0].ToString() +  "'";
                    command.CommandText = strsql;
                    command.ExecuteNonQuery();

                    strsql = "DELETE FROM AreaLevelMaster WHERE areaId = '" + ds3.Tables[0].Rows[i][0].ToString() +  "'";
                    command.CommandText = strsql;
                    command.ExecuteNonQuery();

                    strsql = "DELETE FROM areatree WHERE areaId = '" + ds3.Tables[0].Rows[i][0].ToString() + "'";
                    command.CommandText = strsql;
                    command.ExecuteNonQuery();

                    strsql = "DELETE FROM subgroupmaster WHERE Id = '" + ds3.Tables[0].Rows[i][0].ToString() + "'";
                    command.CommandText = strsql;
                    command.ExecuteNonQuery();
                }
                // After the commit the opener's btnSelectedRecord is clicked and the popup closes.
                txtTrans.Commit();
                WriteToSelsalixAuditLog("Logging out for Area Delete");
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");

                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
               
            }
            catch (Exception ex)
            {
                // If the failure happened before BeginTransaction, txtTrans is still null and
                // there is nothing to roll back.
                if (txtTrans != null)
                {
                    txtTrans.Rollback();
                }
                lblErrorMsg.Text = "Error while deleting Area.";
                WriteToSelsalixAuditLog("Logging out for Area Delete with Exception");
                exp.WriteToLog("AddNewArea.aspx.cs:btnDelete_Click()", ex.ToString());
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }

    /// <summary>
    /// Resolves the area by alias and lists customers whose area's AreaParentId contains its id.
    /// The first column takes the link's text as its alias, and the popup header shows the same
    /// text.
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
    /// Same lookup as the customer list, listing distributors as NAME and AREA.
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
    /// Unlike the customer and distributor lists, this one lists only type 2 users assigned
    /// directly to the area, not those in descendant areas.
    /// </summary>
    protected void lnkUser_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        strsql = "select USERMASTER.NAME,SUBGROUPMASTER.NAME as AREA from USERMASTER,SUBGROUPMASTER where USERMASTER.AreaId = SUBGROUPMASTER.id and USERMASTER.Type ='2' and USERMASTER.AreaId ='" + (areaId) + "' order by USERMASTER.NAME";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();
        lblAreaLinkedHeader.Text = lnkUser.Text;
        mpShoeDetails.Show();
    }

    /// <summary>
    /// Same as the user list but for type 1 users.
    /// </summary>
    protected void lnkAdmin_Click(object sender, EventArgs e)
    {
        strsql = "select id from subgroupmaster where alias='" + txtAlias.Text.Replace("'", "''") + "' and groupid='AREA'";
        string areaId = genObj.ReturnScaler(strConn, strsql);

        strsql = "select USERMASTER.NAME,SUBGROUPMASTER.NAME as AREA from USERMASTER,SUBGROUPMASTER where USERMASTER.AreaId = SUBGROUPMASTER.id and USERMASTER.Type ='1' and USERMASTER.AreaId ='" + (areaId) + "' order by USERMASTER.NAME";
        DataSet ds = genObj.FillCombo(strConn, "", strsql);
        grdAreaLinkedData.DataSource = ds;
        grdAreaLinkedData.DataBind();
        lblAreaLinkedHeader.Text = lnkAdmin.Text;
        mpShoeDetails.Show();
    }


    /// <summary>
    /// Writes one row to a month-wise audit table, creating the table first if it does not exist
    /// yet. Errors are only logged, never thrown, so a failed audit write does not stop the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        System.Text.StringBuilder sbSql = new StringBuilder();
        string monthWiseTableName = string.Empty;

        try
        {
            // Builds the table suffix from the database clock as a four-digit year followed by a
            // two-digit month; month 3 becomes "03" through LEFT('0'+'3',2), and month 11 stays
            // "11".
            monthWiseTableName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Counts matching table names in INFORMATION_SCHEMA; a result of "0" means the month's
            // table is missing.
            string sTableExists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + monthWiseTableName + "'");

            if (sTableExists == "0")
            {
                // The procedure is called with the base table name before any insert.
                sbSql.Append("exec prCreateMonthWiseTables 'SelsalixAuditLog'");
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sbSql.ToString());
            }

            // Cleared so the insert is not appended to the exec text built above.
            sbSql.Clear();
            // ControlName is the page file name with quotes doubled. MasterId, OperationType and
            // the before and after values are left empty; user id, IP address and session id come
            // from Session.
            sbSql.Append("insert into SelsalixAuditLog_" + monthWiseTableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId)" +
            " VALUES('" + (string)Session["UserId"] + "','',getdate(),'" + System.IO.Path.GetFileName(Request.Path).ToString().Replace("'", "''") + "','" + ChangeDescription + "','','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')");

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sbSql.ToString());

        }
        catch (Exception ex)
        {
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path).ToString() + ".cs, WriteToSelsalixAuditLog function",ex.ToString());
        }
    }

    /// <summary>
    /// Leaves the popup and shows the area tree page.
    /// </summary>
    protected void btnTree_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeView.aspx");
    }

    /// <summary>
    /// Recomputes the child level when the parent text changes. It stores the new parent marker and
    /// level in Session for btnAdd_Click, but leaves the *Old keys as they are so that the change
    /// can be detected.
    /// </summary>
    protected void txtParent_TextChanged(object sender, EventArgs e)
    {
        try
        {
            // The literal INDIA takes the level from the Settings row AREALEVEL1ID; any other
            // parent is looked up by the id in hdfAreaid.
            if (txtParent.Text.Trim() == "INDIA")
            {
                Session["nextParentName"] = txtParent.Text.Trim();
                strsql = "select Name from Settings where Id='AREALEVEL1ID'";
                conn = new OdbcConnection(strConn);
                conn.Open();
                cmd = new OdbcCommand(strsql, conn);
                rdr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader()";
                if (rdr.Read())
                {
                    levelId1 = rdr["Name"].ToString();
                    strsql = "select SeqNo from AreaLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.Read())
                    {
                        seqNo1 = rdr["SeqNo"].ToString();
                    }
                    strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.Read())
                    {
                        Session["nextLevelId"] = rdr["LevelId"].ToString();
                        nextLevelName = rdr["LevelName"].ToString();
                        Session["nextLevelName"] = nextLevelName;
                        nextSeqNo = rdr["SeqNo"].ToString();
                        lblLevelName.Text = nextLevelName;
                        lblErrorMsg.Text = "";
                    }
                    else
                    {
                        // The parent's level has no later level, so no level is assigned and the
                        // Session level keys keep their earlier values.
                        lblErrorMsg.Text = "No Area Level Available to assign";
                    }
                }
                else
                {
                    // Shown when the Settings row is missing.
                    lblErrorMsg.Text = "There is no record to display."; 
                }
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                
            }
            else
            {
                // For any other parent, nextParentName holds the hidden id rather than the
                // displayed text.
                Session["nextParentName"] = hdfAreaid.Value;
                    strsql = "select LevelId from AreaTree where AreaId=?";
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.AddWithValue("@AreaId", hdfAreaid.Value);
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (rdr.Read())
                    {
                        levelId1 = rdr["LevelId"].ToString();
                        strsql = "select SeqNo from AreaLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";
                        if (rdr.Read())
                        {
                            seqNo1 = rdr["SeqNo"].ToString();
                        }
                        strsql = "select Levelid,LevelName,SeqNo from AreaLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";
                        if (rdr.Read())
                        {
                            Session["nextLevelId"] = rdr["LevelId"].ToString();
                            nextLevelName = rdr["LevelName"].ToString();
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
                        // Shown when the hidden id has no AreaTree row, for example when it is
                        // empty.
                        lblErrorMsg.Text = "There is no record to display.";
                    }

            }
        }
        catch (Exception ex)
        {
            // Any failure is logged only; the label and Session keep whatever was set before the
            // error.
            exp.WriteToLog("AddNewArea.aspx.cs :GetLevel Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Empty load handler for the level label.
    /// </summary>
    protected void lblLevelName_Load(object sender, EventArgs e)
    {

    }
}
