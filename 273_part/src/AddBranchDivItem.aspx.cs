/*
 * Lets a user link items to a branch and a division, then copies that division onto the item
 * tables. On the first load it fills the branch, division, brand and item lists from the database.
 * These lists are narrowed by the user's area mapping, by a session-held item classification
 * criteria and by an optional own-items flag. On every load it reads a per-user role XML file, and
 * btAdd is enabled only when that file contains a matching text entry. btAdd_Click writes the
 * checked items inside one ODBC transaction and then refreshes the list through GetItems and
 * GetItemData. The audit-log rows are written on other connections. Fields such as
 * connectionString, query and flagOwnItems are set again in Page_Load on each request, before any
 * click handler reads them.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;

public class AddBranchDivItem : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList cmbBranch;
    protected System.Web.UI.WebControls.Label lblDivision;
    protected System.Web.UI.WebControls.DropDownList cmbDivision;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.CheckBoxList CheckBoxList1;
    protected System.Web.UI.WebControls.Label lblItem;

    protected System.Web.UI.WebControls.Button btSelect;
    protected System.Web.UI.WebControls.CheckBoxList CheckBoxList2;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Button btGetItems;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// query is a scratch field that holds each SQL statement in turn while it is built.
    /// </summary>
    string connectionString, query;

    string BranchId, DivisionId, ItemId;
    BranchDivItem Branchdivitem = new BranchDivItem();
    Export exp = new Export();

    string strOwnItems;
    /// <summary>
    /// flagOwnItems stays false unless the query string carries a non-empty flagOwnItems value.
    /// Page fields are not kept between requests, so it is parsed again on every postback.
    /// </summary>
    bool flagOwnItems;
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();

    string strOldValue, strNewValue, strMasterId;

    string strLoginId;
    /// <summary>
    /// strDivision is reused for three different SQL fragments in turn: the division filter, the
    /// brand WHERE clause and the item criteria.
    /// </summary>
    string strDivision;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // This is read on postbacks too, because btAdd_Click and GetItemData open their
        // connections with it.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        BranchId = Request.QueryString["BranchId"];
        DivisionId = Request.QueryString["DivisionId"];
        ItemId = Request.QueryString["ItemId"];
        //User Id
        strLoginId = (string)Session["LoginId"];

        //flagOwnItems
        if ((Request.QueryString["flagOwnItems"] != null) && (Request.QueryString["flagOwnItems"] != ""))
        {
            strOwnItems = Request.QueryString["flagOwnItems"];
            // Boolean.Parse accepts "true" or "false" in any letter case. Any other text throws,
            // and this line sits outside the try block below.
            flagOwnItems = Boolean.Parse(strOwnItems);
        }

        if (!IsPostBack)
        {
            lblBrand.Text=cmGen.getLabelName("BRAND");
            lblBranch.Text = cmGen.getLabelName("BRANCH");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblItem.Text = cmGen.getLabelName("ITEM");
            // Drops the last two characters of the label text. For example, a 6-character label
            // keeps its first 4. The shortened text is also used on btGetItems.
            lblItem.Text = lblItem.Text.Substring(0, lblItem.Text.Length - 2);
          
            btGetItems.Text = "Get " + lblItem.Text;
        
            // ErrorLocation and ErrorPosition are updated before each step, so the session holds
            // the last step that was reached.
            Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before Select Query for BRANCH ";

            string strCriteria = string.Empty;
            try
            {
                // Lists branches that have at least one user in an area whose AreaParentId
                // contains, as a substring, any area mapped to the login user. Quotes in the login
                // id are doubled so it stays one literal, and a null login id becomes an empty
                // string.
                query = "select name,id from subgroupmaster where groupid='BRANCH' and id in(select distinct branchid from usermaster where areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by name";
                cmbBranch.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                cmbBranch.DataTextField = "Name";
                cmbBranch.DataValueField = "id";
                cmbBranch.DataBind();
                
                Session["ErrorPosition"] = "Before Select Query for DIVISION ";

                // A criteria that mentions Pitem is rewritten to use VW_PItem, and its double
                // quotes become single quotes. For example, Pitem.X = "A" becomes VW_PItem.X =
                // 'A'.
                if (Session["ItemClassificationCriteria"] != null && ((string)Session["ItemClassificationCriteria"]) != "")
                {
                    strCriteria = (string)Session["ItemClassificationCriteria"];
                    if (strCriteria.Contains("Pitem"))
                    {
                        strCriteria = strCriteria.Replace("Pitem", "VW_PItem");
                        strCriteria = strCriteria.Replace("\"", "'");
                    }
                }

                if (Session["ItemClassificationCriteria"] != null && ((string)Session["ItemClassificationCriteria"]) != "")
                {
                    // With a criteria set, only divisions already linked to an item that matches
                    // the criteria are listed. Without one, strDivision stays null, and
                    // concatenating null adds nothing, so every division is listed.
                    strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem where " + strCriteria + "))";
                }

                query = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivision + " order by name";
                cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                cmbDivision.DataTextField = "Name";
                cmbDivision.DataValueField = "id";
                cmbDivision.DataBind();
            

                Session["ErrorPosition"] = "Before Select Query for BRAND ";

                if (((string)Session["ItemClassificationCriteria"] != null) && ((string)Session["ItemClassificationCriteria"].ToString() != ""))
                {
                    // strDivision is overwritten here to become the WHERE clause for the brand
                    // query.
                    strDivision = " where " + strCriteria;
                   
                }

                query = "SELECT distinct BRANDId as Id, BRAND as Name FROM VW_PItem ";
                if (flagOwnItems)
                {
                    // This replaces whatever strDivision held. When both a criteria and the
                    // own-items flag are set, the brand list is filtered only by the
                    // non-competitor join.
                    strDivision = ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) " ;
                }
                query = query + strDivision + " order by name";

                CheckBoxList1.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                CheckBoxList1.DataTextField = "Name";
                CheckBoxList1.DataValueField = "id";
                CheckBoxList1.DataBind();

                    if ((Session["ItemClassificationCriteria"] != null) && ((string)Session["ItemClassificationCriteria"].ToString() != ""))
                    {
                        strDivision = strCriteria;
                    }

                    // Lists items not yet linked to the selected branch. The text is item-alias
                    // and the value is itemid-brandid. btAdd_Click and Button1_Click read the
                    // value as a 15-character item id at positions 0 to 14, a hyphen at 15 and a
                    // 15-character brand id from 16.
                    query = "select item +'-' + itemAlias as ItemName,itemid +'-' + brandid as id from VW_PItem where itemid not in(select itemid from branchdivisionitem where branchid=?) ";
                    
                    if ((Session["ItemClassificationCriteria"] != null) && ((string)Session["ItemClassificationCriteria"].ToString() != ""))
                    {
                        query = query + " and " + strDivision;
                    }

                    if (flagOwnItems)
                    {
                        query = query + " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
                    }

                    query = query + " order by ItemName";

                    // On the first load, SelectedValue is the first bound branch, so the item list
                    // starts out for that branch.
                    CheckBoxList2.DataSource = GetItemData(query, cmbBranch.SelectedValue);
                    CheckBoxList2.DataTextField = "ItemName";
                    CheckBoxList2.DataValueField = "id";
                    CheckBoxList2.DataBind();
            }
            catch (Exception ex)
            {
                // Any failure here is logged and the page still renders. Lists bound before the
                // failure keep their data.
                exp.WriteToLog("AddBranchDivItem.aspx.cs:Page_Load()", ex.ToString());

            }

        }
        // The role file is named after the login id plus RoleAccess.XML under treeimgs and is read
        // on every request. This runs outside the try block, so a missing or unreadable file
        // throws.
        XmlTextReader rdr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

        rdr.WhitespaceHandling = WhitespaceHandling.None;
        // A null XmlResolver stops the reader from fetching external resources such as DTDs.
        rdr.XmlResolver = null;

        XmlDocument doc = new XmlDocument();
        doc.Load(rdr);
        rdr.Close();
        //Display the document element
        XmlNode RootNode = doc.DocumentElement;
        // Flattens every text value in the role document into lbNodes. btAdd is then enabled only
        // if one entry equals "Items Of A Division - Add" exactly.
        AddWithChildren(RootNode, 1);
        foreach (ListItem LItem in lbNodes.Items)
        {
            // ListItem.ToString returns the item's Text.
            string strTxt = LItem.ToString();

            switch (strTxt)
            {
                case "Items Of A Division - Add":
                    btAdd.Enabled = true;
                    break;
                default:
                    break;
            }

        }
    }
    /// <summary>
    /// Walks the tree depth-first and adds every node whose Value is non-null to lbNodes. Elements
    /// have a null Value, so only their text descendants appear. For example,
    /// &lt;R&gt;&lt;A&gt;X&lt;/A&gt;&lt;/R&gt; adds just "X".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpaces = new string(' ', 2 * intLevel);

        string strDisplay = xnod.Value;
        switch (strDisplay)
        {
            case null:
                break;
            default:
                strDisplay = strDisplay;
                lbNodes.Items.Add(strDisplay);
                break;
        }

        // recursion
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrColl = xnod.Attributes;
            foreach (XmlNode xattr in attrColl)
            {
            }

            if (xnod.HasChildNodes)
            {
                // Steps through the children by sibling links and recurses into each one, one
                // level deeper.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent wires the Load and click handlers before base.OnInit runs.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.cmbBranch.SelectedIndexChanged += new System.EventHandler(this.cmbBranch_SelectedIndexChanged);
        this.btSelect.Click += new System.EventHandler(this.Button1_Click);
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btGetItems.Click += new System.EventHandler(this.btGetItems_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// For each checked item, it inserts a branch-division-item link if the item is not yet linked
    /// to this branch. It then reads the item's division and writes its id, name and alias into the
    /// item tables. Every statement shares one connection and one transaction, so they all commit
    /// or roll back together.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "In btAdd_Click()";
        
        OdbcConnection objConnection = new OdbcConnection();
        objConnection = new OdbcConnection(connectionString);
        objConnection.Open();

        OdbcCommand objCmd = new OdbcCommand();
        OdbcDataReader objOdbcDataReader;

        string strQuery;

        string iDivisionId = "";
        string sDivision = "";
        string sDivisionAlias = "";
        OdbcTransaction objTransaction = null;
        try
        {
            objTransaction = objConnection.BeginTransaction();
            objCmd.Connection = objConnection;
            objCmd.Transaction = objTransaction;

            string strBranchId = cmbBranch.SelectedValue;

            string strDivisionId = cmbDivision.SelectedValue;

            // Neither audit overload is given objTransaction, so audit rows are written apart from
            // the inserts and updates below.
            WriteToSelsalixAuditLog("Logging in for Branch Division Item Linking Add");

            foreach (ListItem checkbox in CheckBoxList2.Items)
            {
                if (checkbox.Selected)
                {
                    Session["ErrorPosition"] = "Before Select Query";
                    objCmd.CommandText = "select count(*) from branchdivisionitem where branchid=? and itemid=?";
                    objCmd.Connection = objConnection;
                    objCmd.Parameters.Clear();
                    objCmd.Parameters.AddWithValue("@BranchId", strBranchId);
                    // Substring(0, 15) takes the item id part of the itemid-brandid value. A value
                    // shorter than 15 characters throws, which leads to the catch block and the
                    // rollback.
                    objCmd.Parameters.AddWithValue("@ItemId", checkbox.Value.Substring(0, 15));

                    // A count above zero means the item is already linked to this branch, and the
                    // item is then skipped without any message.
                    int intCount = Convert.ToInt32(objCmd.ExecuteScalar());
                    Session["Item"] = checkbox.Value.Substring(0, 15);
                    if (intCount == 0)
                    {
                        Session["ErrorPosition"] = "Before Insert Query";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into branchdivisionitem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        objCmd.CommandText = "insert into branchdivisionitem values (?,?,?)";
                        objCmd.Connection = objConnection;
                        objCmd.Parameters.Clear();
                        objCmd.Parameters.AddWithValue("@BranchId", strBranchId);
                        objCmd.Parameters.AddWithValue("@DivisionId", strDivisionId);
                        objCmd.Parameters.AddWithValue("@ItemId", checkbox.Value.Substring(0, 15));
                        objCmd.ExecuteNonQuery();

                        Session["ErrorPosition"] = "After Insert Query";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into branchdivisionitem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                        //PPMSTABLES
                        objCmd.CommandText = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID IN ( SELECT DIVISIONID FROM BRANCHDIVISIONITEM WHERE ITEMID  = ? ) ";
                        objCmd.Connection = objConnection;
                        objCmd.Parameters.Clear();
                        objCmd.Parameters.AddWithValue("@ItemId", checkbox.Value.Substring(0, 15));
                        // The reader keeps the values of the last row it returns, and the query
                        // has no ORDER BY. An item linked to several divisions across branches
                        // takes whichever row comes last. If no row is returned, the values from
                        // the previous checked item remain.
                        objOdbcDataReader = objCmd.ExecuteReader();

                        while (objOdbcDataReader.Read())
                        {
                            iDivisionId = objOdbcDataReader["ID"].ToString();
                            sDivision = objOdbcDataReader["NAME"].ToString();
                            sDivisionAlias = objOdbcDataReader["ALIAS"].ToString();
                        }
                        // The reader must be closed before the same command runs the updates on
                        // this connection.
                        objOdbcDataReader.Close();

                        // ODBC binds parameters by position, so these four must stay in the order
                        // of the ? marks: DIVISIONID, DIVISION, DIVISIONALIAS, ITEMID. The same
                        // four parameters serve every UPDATE that follows.
                        objCmd.Parameters.Clear();
                        objCmd.Parameters.AddWithValue("@DivisionId", iDivisionId.ToString());
                        objCmd.Parameters.AddWithValue("@Division", sDivision.ToString());
                        objCmd.Parameters.AddWithValue("@DivisionAlias", sDivisionAlias.ToString());
                        objCmd.Parameters.AddWithValue("@ItemId", checkbox.Value.Substring(0, 15));

                        strQuery = "UPDATE PITEMMaster SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                        objCmd.CommandText = strQuery;
                        objCmd.ExecuteNonQuery();

                        strQuery = "UPDATE PITEM SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                        objCmd.CommandText = strQuery;
                        objCmd.ExecuteNonQuery();
                        
                        // flagIsDiffImport must be exactly the lowercase string "true".
                        if ((Session["flagIsDiffImport"] != null) && (Session["flagIsDiffImport"].ToString() == "true"))
                        {
                            strQuery = "UPDATE DISTRIBUTORITEM SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                            objCmd.CommandText = strQuery;
                            objCmd.ExecuteNonQuery();
                        }

                        //Competition TABLES
                        strQuery = "UPDATE PITEMMasterCOMPETITION SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                        objCmd.CommandText = strQuery;
                        objCmd.ExecuteNonQuery();

                        strQuery = "UPDATE PITEMCOMPETITION SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                        objCmd.CommandText = strQuery;
                        objCmd.ExecuteNonQuery();

                        if ((Session["flagIsDiffImport"] != null) && (Session["flagIsDiffImport"].ToString() == "true"))
                        {
                            strQuery = "UPDATE DISTRIBUTORITEM SET DIVISIONID=?,DIVISION=?, DIVISIONALIAS=? where ITEMID=?";
                            objCmd.CommandText = strQuery;
                            objCmd.ExecuteNonQuery();
                        }


                        strMasterId = checkbox.Value.Substring(0, 15);
                        // For example, branch 10 and division 20 give
                        // "BranchDivisionItem_I_[BranchId:10;DivisionId:20]".
                        strNewValue = "BranchDivisionItem_I_[BranchId:" + strBranchId + ";DivisionId:" + strDivisionId + "]";
                        WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");




                        WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Add");

                        // These scripts go out with the response, so they run in the browser only
                        // after the handler and the commit finish. They press the opener's
                        // btSearch and then close this window. Each inserted item adds another
                        // copy.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                    }
                }
            }

            // This commits once, after all items. A failure on any item rolls back every insert
            // and update made during this click.
            objTransaction.Commit();

            CheckBoxList2.ClearSelection();
            CheckBoxList1.ClearSelection();
            // Rebuilds the item list, so the items just linked drop out because they now have a
            // row for this branch.
            GetItems();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddBranchDivItem.aspx.cs:btAdd_Click()", ex.ToString());
            // objTransaction is still null if BeginTransaction itself failed.
            if (objTransaction != null)
            {
                objTransaction.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Add with Exception");
            Response.Write("<script language='javascript' type='text/javascript'> { alert('Items could not be added.'); }</script>");
        }
        finally
        {
            // Closes the connection even after an exception. Work not committed above is
            // rolled back as a whole.
            objConnection.Close();
        }
    }
    /// <summary>
    /// Handles btSelect. It reloads the items, then ticks every item whose brand id part matches a
    /// selected brand.
    /// </summary>
    private void Button1_Click(object sender, System.EventArgs e)
    {
        CheckBoxList2.ClearSelection();

        GetItems();

        foreach (ListItem CheckBox1 in CheckBoxList1.Items)
        {
            if (CheckBox1.Selected)
            {
                foreach (ListItem checkbox in CheckBoxList2.Items)
                {


                    // Substring(16, 15) skips the 15-character item id and the hyphen to read the
                    // brand id. A value shorter than 31 characters throws, and nothing here
                    // catches it.
                    string val = checkbox.Value.Substring(16, 15);

                    if (CheckBox1.Value == val)
                    {
                        checkbox.Selected = true;
                    }

                }

            }
        }
    }
    /// <summary>
    /// Empties the item list when the branch changes. The list stays empty until GetItems runs for
    /// the new branch, for example through btGetItems.
    /// </summary>
    private void cmbBranch_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        CheckBoxList2.DataSource = null;
        CheckBoxList2.DataBind();
        CheckBoxList2.Items.Clear();
    }
    /// <summary>
    /// Reloads the items and unticks every brand, so the brand selection no longer describes the
    /// list.
    /// </summary>
    private void btGetItems_Click(object sender, System.EventArgs e)
    {
        GetItems();
        foreach (ListItem CheckBox1 in CheckBoxList1.Items)
        {
            CheckBox1.Selected = false;
        }

    }
    /// <summary>
    /// Rebuilds the unlinked-item list for the selected branch. Like Page_Load, the criteria has
    /// Pitem renamed to VW_PItem.
    /// </summary>
    public void GetItems()
    {
        // Builds the same query as Page_Load from the current session criteria and flag, so a
        // changed criteria takes effect on the next call.
        Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In GetItems()";
        Session["ErrorPosition"] = "Before Select Query";
        
        try
        {
            string strItemClassificationCondition = string.Empty;

            if ((Session["ItemClassificationCriteria"] != null) && ((string)Session["ItemClassificationCriteria"].ToString() != ""))
            {
                strItemClassificationCondition = (string)Session["ItemClassificationCriteria"].ToString();

                strItemClassificationCondition = strItemClassificationCondition.Replace("Pitem", "VW_PItem");
                strItemClassificationCondition = strItemClassificationCondition.Replace("\"", "'");
            }

            query = "select item +'-' + itemAlias as ItemName,itemid +'-' + brandid as id from VW_PItem where itemid not in(select itemid from branchdivisionitem where branchid=?) ";

            if ((Session["ItemClassificationCriteria"] != null) && ((string)Session["ItemClassificationCriteria"].ToString() != ""))
            {
                query = query + " and " + strItemClassificationCondition;
            }

            if (flagOwnItems)
            {
                query = query + " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
            }

            query = query + " order by ItemName";

            // The selected branch fills the one ? placeholder through GetItemData.
            CheckBoxList2.DataSource = GetItemData(query, cmbBranch.SelectedValue);

            CheckBoxList2.DataTextField = "ItemName";
            CheckBoxList2.DataValueField = "id";

            Session["ErrorPosition"] = "After Select Query";

            CheckBoxList2.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddBranchDivItem.aspx.cs:GetItems()", ex.ToString());
        }
    }

    /// <summary>
    /// Runs strQuery with strBranchId bound to its single ? placeholder, and a null branch is sent
    /// as an empty string. The result fills table itemmaster. Fill opens and closes the connection,
    /// and the using block disposes it.
    /// </summary>
    private DataSet GetItemData(string strQuery, string strBranchId)
    {
        DataSet dsItems = new DataSet();
        using (OdbcConnection objConnection = new OdbcConnection(connectionString))
        {
            OdbcDataAdapter objAdapter = new OdbcDataAdapter(strQuery, objConnection);
            objAdapter.SelectCommand.Parameters.AddWithValue("@BranchId", (object)strBranchId ?? "");
            objAdapter.Fill(dsItems, "itemmaster");
        }
        return dsItems;
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        CheckBoxList1.ClearSelection();
        CheckBoxList2.ClearSelection();
    }
    /// <summary>
    /// Writes a row that carries only the change description. MasterId, OperationType and the
    /// before and after values are stored as empty strings.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // Quotes in the page name are doubled because this overload builds its INSERT as
            // literal SQL text.
            string ControlName = Path.GetFileName(Request.Path).Replace("'", "''");

            // Builds the yyyyMM suffix from the database clock, not the web server's. For example,
            // March 2024 gives "202403" and selects SelsalixAuditLog_202403.
            string YearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // The audit table is split by month. When the current month's table is missing,
            // prCreateMonthWiseTables is run before the insert.
            string strExist = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                              "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");

            if (strExist == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            }

            strQuery = "insert into SelsalixAuditLog_" + YearMonth
                  + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) "
                  + "values('" + (string)Session["UserId"] + "','" + "" + "',getdate()" + ",'" + ControlName + "','" + ChangeDescription
                  + "','" + "" + "','" + "" + "','" + "" + "','" + (string)Session["IPAddress"] + "','"
                  + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddBranchDivItem ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    /// <summary>
    /// Writes a full audit row with parameters. ODBC binds them by position, so they follow the
    /// column order of the INSERT, and null arguments become empty strings.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQuery = string.Empty;
        try
        {
            string ControlName = Path.GetFileName(Request.Path);

            // Builds the yyyyMM suffix in the same way as the single-argument overload.
            string YearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string strExist = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                              "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");
            if (strExist == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            }

            strQuery = "insert into SelsalixAuditLog_" + YearMonth
                  + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) "
                  + "values(?,?,getdate(),?,?,?,?,?,?,?)";
            // Uses its own connection, so the row is saved even when btAdd_Click's transaction
            // rolls back.
            using (OdbcConnection objConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                OdbcCommand objCmd = new OdbcCommand(strQuery, objConnection);
                objCmd.Parameters.AddWithValue("@UserId", (object)((string)Session["UserId"]) ?? "");
                objCmd.Parameters.AddWithValue("@MasterId", (object)MasterId ?? "");
                objCmd.Parameters.AddWithValue("@ControlName", (object)ControlName ?? "");
                objCmd.Parameters.AddWithValue("@ChangeDescription", (object)ChangeDescription ?? "");
                objCmd.Parameters.AddWithValue("@OperationType", (object)OperationType ?? "");
                objCmd.Parameters.AddWithValue("@BeforeValue", (object)OldValue ?? "");
                objCmd.Parameters.AddWithValue("@AfterValue", (object)NewValue ?? "");
                objCmd.Parameters.AddWithValue("@IpAddress", (object)((string)Session["IPAddress"]) ?? "");
                objCmd.Parameters.AddWithValue("@SessionId", (object)Session.SessionID ?? "");
                objConnection.Open();
                objCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
}
