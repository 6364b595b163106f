/*
 * Serves a popup page that adds a product node to the product hierarchy or, when an ID comes in
 * the query string, edits an existing one. On first load Page_Load fills the parent and level
 * lists and prefills fields from the query string. A three-query chain (parent's LevelId, that
 * level's SeqNo, the next level by SeqNo) finds the level a child of the chosen parent gets and
 * keeps it in Session; ddlParent_SelectedIndexChanged repeats the chain when the parent changes.
 * btnAdd_Click reads those Session values, checks alias and ERP code uniqueness in SUBGROUPMASTER,
 * then writes the master row and its ProductHierarchy row. On every request a per-login XML file
 * is flattened into lbNodes, and its entries enable the Add, Update and Delete buttons.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;

using Microsoft.Office.Interop.Excel;
using _Excel = Microsoft.Office.Interop.Excel;

using System.Xml;

/// <summary>
/// AddNewProduct
/// </summary>
public partial class AddNewProduct : System.Web.UI.Page
{
    /// <summary>
    /// Helpers used here for list filling, scalar queries, id generation and record search
    /// (genObj), master-row insert (areaTree) and error logging (exp).
    /// </summary>
    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();

    string Group = null;
    string FormName = null;
    string Id = null;
    string strsql = null;
    string prevParentId = "";
    string levelId = null;
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// A new page object is built for each request, so these fields keep values only within one
    /// request; anything a later postback needs goes through Session instead.
    /// </summary>
    string levelId1 = "";
    string seqNo1 = "";
    string nextSeqNo = "";
    string nextLevelName = "";
    string nextLevelId1 = "";
    string ERPCode = "";

    /// <summary>
    /// Command, reader and connection shared by every query method below; each method assigns a
    /// fresh connection to conn and closes it in its finally block, so their values must not be
    /// relied on from one method call to the next.
    /// </summary>
    OdbcCommand cmd = null;
    OdbcDataReader rdr = null;
    OdbcConnection conn;
    string strConn;
    string strLoginId;
    string strAreaId;

    bool IsDiffImport;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, including postbacks, because the handlers below open their own
        // connections from strConn.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(strConn);

        // A missing LoginId gives null here, which the XML path near the end of Page_Load
        // concatenates as an empty string.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // All query-string values are read on each request; Id decides add mode versus update mode
        // throughout the page.
        FormName = Request.QueryString["Form"];
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        prevParentId = Request.QueryString["ParentId"];
        levelId = Request.QueryString["LevelId"];
        ERPCode= Request.QueryString["ERPCode"];

        if (!Page.IsPostBack)
        {
            // These two Session keys record where processing stands; they are rewritten after each
            // ExecuteReader below.
            Session["ErrorLocation"] = "Error in AddNewProduct.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                string strsql = string.Empty;
                // Add mode needs ID to be present and empty: a missing ID leaves Id null, which is
                // unequal to "" and so takes the update path here and in the checks below.
                if (Id == "")
                {
                    strsql = "";
                    // Only nodes whose levelid is below max(levelid) - 1 are offered as parents,
                    // so the two highest level ids never appear; the text is shown as
                    // name(LevelName), for example "Soap(Brand)".
                    strsql = "select ChildId as Id,name + '(' + LevelName + ')' as Name from VW_PRODUCTTREE " +
                            "where levelid < (select max(levelid) - 1 from ProductLevelSequence) order by Name";
                    DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                    ddlParent.DataSource = ds;
                    ddlParent.DataTextField = "Name";
                    ddlParent.DataValueField = "Id";
                    ddlParent.DataBind();
                }
                else
                {
                    strsql = "select ChildId as Id,name + '(' + LevelName + ')' as Name from VW_PRODUCTTREE " +
                            "where levelid < (select max(levelid) - 1 from ProductLevelSequence) order by Name";
                    DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                    ddlParent.DataSource = ds;
                    ddlParent.DataTextField = "Name";
                    ddlParent.DataValueField = "Id";
                    ddlParent.DataBind();
                    // In update mode the button text changes; the permission loop later decides
                    // whether it is enabled.
                    btnAdd.Text = "Update";
                }
                // Every level is bound here, ordered by LevelId.
                strsql = "Select LevelId,LevelName FROM ProductLevelSequence ORDER BY LevelId ";
                DataSet dsItems = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                ddlLevel.DataSource = dsItems;
                ddlLevel.DataTextField = "LevelName";
                ddlLevel.DataValueField = "LevelId";
                ddlLevel.DataBind();
                if (Id != "")
                {

                    // In update mode Name, Alias, LevelId and ERPCode must be in the query string;
                    // calling ToString on a missing one throws, and only OdbcException is caught
                    // below.
                    txtName.Text = Request.QueryString["Name"].ToString().Trim();
                    txtAlias.Text = Request.QueryString["Alias"].ToString().Trim();
                    // The list has just been bound, so SelectedValue is empty only when no parent
                    // rows came back; otherwise the parent from the query string is selected.
                    if (ddlParent.SelectedValue == "" || ddlParent.SelectedValue == null)
                    {
                        ddlParent.SelectedItem.Text = "";
                    }
                    else
                    {
                        ddlParent.SelectedValue = Request.QueryString["ParentId"].ToString().Trim();
                    }
                    lblLevelName.Text = (Request.QueryString["LevelId"].ToString().Trim());
                    txtErpCode.Text = (Request.QueryString["ERPCode"].ToString().Trim());
                    // Both keys start equal; ddlParent_SelectedIndexChanged later rewrites only
                    // nextParentName, and btnAdd_Click compares the two to tell whether the parent
                    // changed.
                    Session["nextParentName"] = ddlParent.SelectedValue;
                    Session["nextParentNameOld"] = ddlParent.SelectedValue;


                    lblTitle.Text = "Update : " + txtName.Text;
                    btnAdd.Text = "Update";
                    // First step of the level chain: find the level of the selected parent in
                    // ProductHierarchy. The next two queries turn that into the level a child
                    // should get.
                    strsql = "select LevelId from ProductHierarchy where ChildId=?";
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    cmd.Parameters.AddWithValue("ChildId", Request.QueryString["ParentId"].ToString());
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";

                    if (rdr.Read())
                    {
                        levelId1 = rdr["LevelId"].ToString();
                        {

                            // Second step: the SeqNo of the parent's level. The reader and
                            // connection are closed and a new connection is opened before each
                            // query.
                            strsql = "select SeqNo from ProductLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                            rdr.Close();
                            conn.Close();
                            conn = new OdbcConnection(strConn);
                            conn.Open();
                            cmd = new OdbcCommand(strsql, conn);
                            rdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader()";

                            if (rdr.Read())
                            {
                                seqNo1 = rdr["SeqNo"].ToString();

                            }
                            // Third step: the first level whose SeqNo is greater than the
                            // parent's. Example: parent at a level with SeqNo 2; among levels with
                            // SeqNo 3 and 4, ordering by seqno and reading one row picks SeqNo 3.
                            strsql = "select Levelid,LevelName,SeqNo from ProductLevelSequence where SeqNo >'" + seqNo1 +"'order by seqno";
                            rdr.Close();
                            conn.Close();
                            conn = new OdbcConnection(strConn);
                            conn.Open();
                            cmd = new OdbcCommand(strsql, conn);
                            rdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader()";

                            if (rdr.Read())
                            {
                                // nextLevelId is what btnAdd_Click writes into the tree, and
                                // nextLevelNameOld is the baseline it compares nextLevelName
                                // against to detect a level change.
                                Session["nextLevelId"] = rdr["LevelId"].ToString();
                                nextLevelName = rdr["LevelName"].ToString();
                                Session["nextLevelName"] = nextLevelName;
                                Session["nextLevelNameOld"] = nextLevelName;

                                nextSeqNo = rdr["SeqNo"].ToString();
                            };
                        }

                    }
                    // Closes the reader even when the first Read found no parent row and the inner
                    // queries never ran.
                    rdr.Close();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // The delete button is shown only when editing an existing node.
                    btnDelete.Visible = true;
                }
                else
                {
                    lblTitle.Text = "Add";
                    ddlParent.Enabled = true;
                    // The placeholders sit at index 0, so a SelectedIndex of 0 in btnAdd_Click
                    // means the user chose no parent.
                    ddlParent.Items.Insert(0, "Select Parent");
                    ddlLevel.Items.Insert(0, "Select Level");
                    // A ParentId in the query string fixes the parent: the list is disabled and
                    // the same level chain fills the level label.
                    if (prevParentId != null)
                    {
                        ddlParent.Enabled = false;
                        txtName.Text = Request.QueryString["Name"].ToString().Trim();
                        txtAlias.Text = Request.QueryString["Alias"].ToString().Trim();
                        ddlParent.SelectedValue = Request.QueryString["ParentId"].ToString().Trim();
                        strsql = "select LevelId from ProductHierarchy where ChildId=?";
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        cmd = new OdbcCommand(strsql, conn);
                        cmd.Parameters.AddWithValue("ChildId", Request.QueryString["ParentId"].ToString());
                        rdr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader()";

                        if (rdr.Read())
                        {
                            levelId1 = rdr["LevelId"].ToString();
                            {

                                strsql = "select SeqNo from ProductLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                                rdr.Close();
                                conn.Close();
                                conn = new OdbcConnection(strConn);
                                conn.Open();
                                cmd = new OdbcCommand(strsql, conn);
                                rdr = cmd.ExecuteReader();
                                Session["ErrorPosition"] = "After ExecuteReader()";

                                if (rdr.Read())
                                {
                                    seqNo1 = rdr["SeqNo"].ToString();

                                }
                                strsql = "select Levelid,LevelName,SeqNo from ProductLevelSequence where SeqNo >'" + seqNo1 +"'order by seqno";
                                rdr.Close();
                                conn.Close();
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
                                // Stays empty when the parent has no row in ProductHierarchy or no
                                // level follows it, because nextLevelName starts as "".
                                lblLevelName.Text = nextLevelName;
                            }

                        }
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                    }
                    lblLevelName.Enabled = false;
                }

            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are logged here; the finally block closes whichever connection
                // is current in conn.
                exp.WriteToLog("AddNewProduct.aspx.cs:Page_Load()", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        // Runs on every request, postbacks included. The file is named from the login id inside
        // the treeimgs folder, and a null XmlResolver keeps the reader from fetching any external
        // resource.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode root = doc.DocumentElement;
        // Flattens the whole document into lbNodes, starting at depth 1.
        AddWithChildren(root, 1);
        // Each entry must match a permission text exactly. This loop only sets Enabled to true, so
        // a button without a matching entry keeps whatever state it already had.
        foreach (ListItem itm in lbNodes.Items)
        {
            switch (itm.ToString())
            {
                case "Product - Add":


                    // Add is allowed only in add mode and Update only in update mode, even though
                    // both share btnAdd.
                    if (Id == "")
                        btnAdd.Enabled = true;
                    break;


                case "Product - Update":


                    if (Id != "")
                        btnAdd.Enabled = true;
                    break;


                case "Product - Delete":




                    if (Id != "")
                        btnDelete.Enabled = true;
                    break;

            }
        }



        // An expiry date set in the past, Expires 0 and no-cache make the browser fetch the page
        // again rather than show a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Seeds an empty ProductHierarchy with one root row: when the table has no rows, the lowest
    /// PRODUCTHIERARCHY id in SUBGROUPMASTER is inserted as a child of the all-zero parent at level
    /// "1". Any failure, including a count that int.Parse cannot read, is logged and not rethrown.
    /// </summary>
    private void InsertHierarchy()
    {
        try
        {
            string strsql = string.Empty;
            strsql = "select COUNT(ChildId) from dbo.ProductHierarchy";
            string strCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);

            // A count of zero or less counts as an empty table, and the root row is added only
            // then.
            if (int.Parse(strCount) <= 0)
            {
                strsql = string.Empty;
                strsql = "select MIN(Id) from dbo.SUBGROUPMASTER where GroupId = 'PRODUCTHIERARCHY'";
                string strMinID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                InsertProductTree(strConn, strMinID, "000000000000000", "1");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddNewProduct.aspx.cs: InsertHierarchy()", ex.ToString());
        }
    }

    /// <summary>
    /// Walks the XML tree depth first and adds each node that has a Value to lbNodes. Element nodes
    /// have a null Value, so only their text content is listed; for example, an element holding the
    /// text "Product - Add" adds that text. Attributes are not added, and recursion goes down only
    /// through element nodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strIndent = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string strValue = xnod.Value;
            strValue = strValue;
            lbNodes.Items.Add(strValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap theAtts = xnod.Attributes;
            foreach (System.Xml.XmlAttribute theAtt in theAtts)
            {
                System.Xml.XmlAttribute xa = theAtt;
            }
            if (xnod.HasChildNodes)
            {
                // Children are visited in document order, so lbNodes follows the order of the
                // file.
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the Click and Load handlers are attached
    /// before the page's Init event is raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {

        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // The script is written into the response, so the browser closes the popup when this
        // postback's output loads.
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);

    }

    /// <summary>
    /// Runs again the same level chain as Page_Load for the newly chosen parent and updates the
    /// Session values and level label that btnAdd_Click reads. nextParentNameOld and
    /// nextLevelNameOld are left alone, so the comparison in btnAdd_Click sees the change.
    /// </summary>
    protected void ddlParent_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            Session["nextParentName"] = ddlParent.SelectedValue;
            strsql = "select LevelId from ProductHierarchy where ChildId=?";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("ChildId", ddlParent.SelectedValue);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader()";

            // When the chosen parent has no ProductHierarchy row, only a message is shown and
            // Session nextLevelId keeps its earlier value.
            if (rdr.Read())
            {
                levelId1 = rdr["LevelId"].ToString();
                {

                    strsql = "select SeqNo from ProductLevelSequence where LevelId='" + levelId1 + "'order by seqno";
                    rdr.Close();
                    conn.Close();
                    conn = new OdbcConnection(strConn);
                    conn.Open();
                    cmd = new OdbcCommand(strsql, conn);
                    rdr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";

                    if (rdr.Read())
                    {
                        seqNo1 = rdr["SeqNo"].ToString();

                    }
                    strsql = "select Levelid,LevelName,SeqNo from ProductLevelSequence where SeqNo >'" + seqNo1 + "'order by seqno";
                    rdr.Close();
                    conn.Close();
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
                        // A null nextLevelId is what btnAdd_Click checks to refuse an add when the
                        // parent sits at the last level.
                        lblErrorMsg.Text = "No Child Level Available to assign";
                        Session["nextLevelId"] = null;
                    }
                }

            }
            else
            {
                lblErrorMsg.Text = "There is no record to display.";
            }

        }
        catch (Exception ex)
        {

            exp.WriteToLog("AddNewProduct.aspx.cs :ddlParent_SelectedIndexChanged Operation ", ex.ToString());
        }
        finally
        {
            // Runs after both the success and the error paths, because each step opens a new
            // connection that the catch block does not close.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    /// <summary>
    /// Validates the form and then saves a new node or updates an existing one. An add writes a
    /// SUBGROUPMASTER row and a ProductHierarchy row. An update rewrites the master row and also
    /// the tree row when the parent or next level differs from what Page_Load first stored. On
    /// success it writes script that closes the popup and refreshes its opener.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {

        string strWhere = "";
        // Comes from Session, set by Page_Load or by ddlParent_SelectedIndexChanged, because
        // fields do not survive the postback.
        nextLevelId1 = (string)Session["nextLevelId"];
       
        try
        {
           
           
            
            // The item text has the form name(LevelName) from the bind query, so the typed name
            // must equal that whole string to be rejected here.
            if (txtName.Text == ddlParent.SelectedItem.ToString())
            {
                lblErrorMsg.Text = "Entered name already exists as a Parent";
                lblErrorMsg.Visible = true;
            }

               else if (ddlParent.SelectedIndex == 0 && Id=="")
            {
                // Applies only to adds, where index 0 is the "Select Parent" placeholder.
                lblErrorMsg.Text = "Please select the Parent";
                lblErrorMsg.Visible = true;
            }
            else if (Id == "" && nextLevelId1 == null)
            {
                // Set when the chosen parent's level has no following level in
                // ProductLevelSequence.
                lblErrorMsg.Text = "No Child Level Available to assign";
                lblErrorMsg.Visible = true;
            }
            else
            {

                if (Id == "")

                {

                    // Single quotes in the alias are doubled to keep the SQL literal intact; in
                    // update mode the node's own row is excluded so keeping its current alias is
                    // not reported as a duplicate.
                    strWhere = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'PRODUCTHIERARCHY' and ALIAS='" + txtAlias.Text.Trim().Replace("'", "''") + "'";
                }

                else

                {

                    strWhere = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'PRODUCTHIERARCHY' and ALIAS='" + txtAlias.Text.Trim().Replace("'", "''") + "'" + " and id <> '" + Id.Trim().Replace("'", "''") + "'";
                }



                OdbcDataReader objDR1 = genObj.SearchRecord(strConn, strWhere);



                if (Id == "")

                {

                    // The ERPCode<>'' condition means blank ERP codes never count as duplicates,
                    // so any number of nodes may leave the code empty.
                    strWhere = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'PRODUCTHIERARCHY' and ERPCode='" + txtErpCode.Text.Trim().Replace("'", "''") + "' and ERPCode<>''";
                }

                else

                {

                    strWhere = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = 'PRODUCTHIERARCHY' and ERPCode='" + txtErpCode.Text.Trim().Replace("'", "''") + "' and ERPCode<>''" + " and id <> '" + Id.Trim().Replace("'", "''") + "'";
                }

                OdbcDataReader objDR2 = genObj.SearchRecord(strConn, strWhere);
                // Both flags are read before the readers are closed; objDR2 is checked for null
                // before use.
                bool aliasExists = objDR1.HasRows;
                bool erpCodeExists = objDR2 != null && objDR2.HasRows;
                objDR1.Close();
                if (objDR2 != null)
                    objDR2.Close();

                if (aliasExists)
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Alias Already Exist";
                }

                
               

                else if (erpCodeExists)
                {
                    lblErrorMsg.Visible = true;
                    // This message is appended to the label's current text rather than replacing
                    // it.
                    lblErrorMsg.Text += " ERPCode Already Exist";
                }
                else
                {

                    // The label is cleared here because the closing script at the end of the
                    // method runs only when the error text is empty.
                    lblErrorMsg.Text = string.Empty;
                    // With a blank name or alias nothing is saved, yet the error text stays empty,
                    // so the closing script below still runs.
                    if (txtName.Text != "" && txtAlias.Text != "")
                    {
                        if (Id != "" && Id != null)
                        {

                            string Oldname;
                            string nextLevelName;
                            string parent;
                            string nextParentName;
                            Oldname = Convert.ToString(Session["nextLevelNameOld"]);
                            nextLevelName = Convert.ToString(Session["nextLevelName"]);
                            // A changed level name means a different parent level was picked; for
                            // example, a baseline of "Brand" against a new value of "Variant"
                            // moves the tree row as well as updating the master row.
                            if (Oldname != nextLevelName)
                            {
                                ProductUpdate(ConfigurationSettings.AppSettings["ConnectionString"], "PRODUCTHIERARCHY", Id, txtName.Text.Trim(), txtAlias.Text.Trim(), IsDiffImport,txtErpCode.Text.Trim());
                                UpdateProductTree(ConfigurationSettings.AppSettings["ConnectionString"], Id, ddlParent.SelectedValue.ToString(), nextLevelId1);

                            }

                            else
                            {
                                // Set in update mode on first load; compared with the value
                                // ddlParent_SelectedIndexChanged last stored.
                                parent = Session["nextParentNameOld"].ToString();
                                nextParentName = Session["nextParentName"].ToString();
                                if (parent != nextParentName)
                                {
                                    ProductUpdate(ConfigurationSettings.AppSettings["ConnectionString"], "PRODUCTHIERARCHY", Id, txtName.Text.Trim(), txtAlias.Text.Trim(), IsDiffImport,txtErpCode.Text.Trim());
                                    UpdateProductTree(ConfigurationSettings.AppSettings["ConnectionString"], Id, ddlParent.SelectedValue.ToString(), nextLevelId1);

                                }
                                else
                                {

                                    // Neither the parent nor the level changed, so only the name,
                                    // alias and ERP code are written.
                                    ProductUpdate(ConfigurationSettings.AppSettings["ConnectionString"], "PRODUCTHIERARCHY", Id, txtName.Text.Trim(), txtAlias.Text.Trim(), IsDiffImport,txtErpCode.Text.Trim());
                                }
                            }
                        }

                        else
                        {

                            // The new Id comes from GetNextID on SUBGROUPMASTER.Id and is passed
                            // through FillZero with width 15; the same value keys both the master
                            // row and its tree row.
                            string w = genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "SUBGROUPMASTER", "Id"), 15);
                            // The master row is written before the tree row; if InsertProductTree
                            // throws, the master row added here remains.
                            areaTree.Add(ConfigurationSettings.AppSettings["ConnectionString"], w, "PRODUCTHIERARCHY", txtName.Text.Trim(), txtAlias.Text.Trim(),txtErpCode.Text.Trim());
                            InsertProductTree(ConfigurationSettings.AppSettings["ConnectionString"], w, ddlParent.SelectedValue.ToString(), nextLevelId1);

                        }


                    }
                }
                // Outside the CustomerDetails form, the opener's btnSelectedRecord button is
                // clicked before the popup closes.
                if (FormName != "CustomerDetails" && lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                }
                else
                {
                    // For CustomerDetails the popup closes and the opener page reloads instead.
                    if (lblErrorMsg.Text == "")
                        Response.Write("<script language='javascript'> {;self.window.close();window.opener.location.reload();} </script>");
                }
            }
           



        }
        catch (OdbcException ex)
        {
            // ODBC errors rethrown by ProductUpdate and InsertProductTree end up here; other
            // exception types are not caught in this method.
            exp.WriteToLog("AddNewArea.aspx.cs:btAdd_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while saving the product.";
            lblErrorMsg.Visible = true;
        }

    }

    /// <summary>
    /// Rewrites name, alias, ERP code and last edit date of one SUBGROUPMASTER row, matched by
    /// group and Id. Null name, alias, ERP code or Id become empty strings. ODBC errors are logged
    /// and rethrown to the caller.
    /// </summary>
    private void ProductUpdate(string connectionString, string Group, string Id, string Name, string Alias, bool IsDiffImport,string ERPCode)
    {

        try
        {
            string cur_date, strsql;
            System.DateTime day = System.DateTime.Today;
            // The date is stored as text in day-month-four-digit-year form with hyphens and no
            // time part.
            cur_date = day.ToString("dd-MM-yyyy");
            strsql = string.Empty;
            // ODBC binds '?' markers by position, not by name, so the Add calls below must stay in
            // the same order as the markers.
            strsql = "update subgroupmaster set Name=?, Alias=?,ERPCode =?,LASTEDITDATE=? where GroupId=? and Id=?";

            conn = new OdbcConnection(connectionString);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("Name", Name ?? "");
            cmd.Parameters.AddWithValue("Alias", Alias ?? "");
            cmd.Parameters.AddWithValue("ERPCode", ERPCode ?? "");
            cmd.Parameters.AddWithValue("LASTEDITDATE", cur_date);
            cmd.Parameters.AddWithValue("GroupId", Group.ToString());
            cmd.Parameters.AddWithValue("Id", Id ?? "");
            cmd.ExecuteNonQuery();



        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaTree Class, Update Function", ex.ToString());
            throw;
        }
        finally
        {
            // cmd is the shared field, disposed together with the connection this method opened.
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Adds one ProductHierarchy row linking a child id to its parent at the given level. Null
    /// arguments become empty strings; ODBC errors are logged and rethrown.
    /// </summary>
    private void InsertProductTree(string connectionString, string AreaId, string newParentId, string levelId)
    {
        try
        {
            string strSQL = string.Empty;
            // The statement lists no columns, so the three values fill the table's columns in
            // table order: child, parent, level as bound below.
            strSQL = "Insert into ProductHierarchy values(?,?,?)";

            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(strSQL, conn);
            cmd.Parameters.AddWithValue("ChildId", AreaId ?? "");
            cmd.Parameters.AddWithValue("ParentId", newParentId ?? "");
            cmd.Parameters.AddWithValue("LevelId", levelId ?? "");
            cmd.ExecuteNonQuery();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaTree Class, InsertProductTree() Function", ex.ToString());
            throw;
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Moves an existing node: sets the parent and level of the ProductHierarchy row for the given
    /// child id. ODBC errors are logged but not rethrown, so btnAdd_Click goes on as if the update
    /// succeeded.
    /// </summary>
    private void UpdateProductTree(string connectionString, string AreaId, string newParentId, string levelId)
    {
        try
        {
            string strSQL = string.Empty;
            strSQL = "update ProductHierarchy set parentId=?, LevelId=?" +
                     " where ChildId=?";

            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(strSQL, conn);
            // Bound in the order of the markers: parent and level for the SET clause, then child
            // for the WHERE clause.
            cmd.Parameters.AddWithValue("ParentId", newParentId.Trim());
            cmd.Parameters.AddWithValue("LevelId", levelId ?? "");
            cmd.Parameters.AddWithValue("ChildId", AreaId.Trim());
            cmd.ExecuteNonQuery();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaTree Class, UpdateAreaTree Function", ex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {

    }

    protected global::System.Web.UI.HtmlControls.HtmlHead HEAD1;

    /// <summary>
    /// lblTitle control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblTitle;

    /// <summary>
    /// lblName control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblName;

    /// <summary>
    /// txtName control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtName;

    /// <summary>
    /// RequiredFieldValidator1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

    /// <summary>
    /// lblAlias control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblAlias;

    /// <summary>
    /// txtAlias control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtAlias;

    /// <summary>
    /// RequiredFieldValidator2 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;

    /// <summary>
    /// lblErpCode control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblErpCode;

    /// <summary>
    /// txtErpCode control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtErpCode;

    /// <summary>
    /// lblParent control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblParent;

    /// <summary>
    /// ddlParent control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlParent;

    /// <summary>
    /// lblLevel control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLevel;

    /// <summary>
    /// lblLevelName control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLevelName;

    /// <summary>
    /// ddlLevel control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlLevel;

    /// <summary>
    /// btnAdd control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnAdd;

    /// <summary>
    /// btnDelete control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnDelete;

    /// <summary>
    /// btnCancel control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnCancel;

    /// <summary>
    /// lblErrorMsg control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;

    /// <summary>
    /// lnkCustomer control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.LinkButton lnkCustomer;

    /// <summary>
    /// lnkDistributor control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.LinkButton lnkDistributor;

    /// <summary>
    /// lnkUser control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.LinkButton lnkUser;

    /// <summary>
    /// lnkAdmin control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.LinkButton lnkAdmin;

    /// <summary>
    /// lbNodes control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.ListBox lbNodes;

    /// <summary>
    /// dummyButton control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button dummyButton;

    /// <summary>
    /// mpShoeDetails control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::AjaxControlToolkit.ModalPopupExtender mpShoeDetails;

    /// <summary>
    /// lblAreaLinkedHeader control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblAreaLinkedHeader;

    /// <summary>
    /// grdAreaLinkedData control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView grdAreaLinkedData;

    /// <summary>
    /// DIV5 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV5;

    /// <summary>
    /// btnClose control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnClose;

    /// <summary>
    /// pnlPopup control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Panel pnlPopup;

    /// <summary>
    /// ScriptManager1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.ScriptManager ScriptManager1;

    /// <summary>
    /// Form1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
