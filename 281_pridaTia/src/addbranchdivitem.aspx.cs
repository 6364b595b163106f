/*
 * Links a user's chosen items to a branch and division, then copies the division onto the item
 * tables and writes audit rows. Page_Load runs first on every request. It checks the user's right
 * to this page, reads the flagOwnItems query string, fills the branch, division, brand and item
 * lists on the first load, and turns on the Add button from the user's role XML. The click
 * handlers run after it and rely on the connectionString and isAccessDenied it sets. The query,
 * strDivision and flagOwnItems fields are shared scratch state, overwritten by several methods in
 * turn.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

namespace pridaTia
{
    /// <summary>
    /// Implementing IRequiresSessionState gives the page read-write session access, which it needs
    /// for LoginId, UserId, IPAddress, the error-position keys and the item classification
    /// criteria.
    /// </summary>
    public class AddBranchDivItem : Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Branchdivitem serves only FillDropDown for the division and brand lists. exp writes the
        /// error log, areaObj writes the per-insert audit rows, and cmGen supplies label names and
        /// the scalar and plain SQL calls used for the monthly audit tables.
        /// </summary>
        private BranchDivItem Branchdivitem = new BranchDivItem();
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting, so without IsOktaLogin a failed
        /// access check sends users to DynamicLogin.html; a value other than true or false makes
        /// this initializer throw.
        /// </summary>
        bool IsOktaLogin = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        #region Class Level Variables

        protected UserControl_RedirectToLogin ucId;
        protected Label lblBranch;
        protected DropDownList cmbBranch;
        protected Label lblDivision;
        protected DropDownList cmbDivision;
        protected Label lblBrand;
        protected CheckBoxList CheckBoxList1;
        protected Label lblItem;
        protected Button btSelect;
        protected CheckBoxList CheckBoxList2;
        protected Button btAdd;
        protected Button btGetItems;
        protected Button btReset;
        protected ListBox lbNodes;
        protected HtmlForm Form1;

        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// These fields carry values between Page_Load, the query builders and the handlers. query
        /// and strDivision are reassigned many times, so read each use against the most recent
        /// assignment before it.
        /// </summary>
        string connectionString;
        string query;
        string strOwnItems;
        string strNewValue;
        string strMasterId;
        string strLoginId;
        string strDivision;
        bool flagOwnItems;

        /// <summary>
        /// conUrl, cm and cmdUrl serve only the access check in Page_Load; btAdd_Click declares its
        /// own local cm that hides this field.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;

        #endregion

        #region Events

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// isAccessDenied starts false for each request, since a new page object handles each one,
        /// and is set only by the access check in Page_Load.
        /// </summary>
        private bool isAccessDenied;
        //Page Load event
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                String sPath = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // The row exists only when the login holds a right on the CONTROLMASTER entry
                // whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                // ODBC binds ? placeholders by position, so UserId must be added before Url to
                // match the query; the parameter names are ignored.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Url is the request path with every slash removed, so
                // "/app/AddBranchDivItem.aspx" is looked up as "appAddBranchDivItem.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sPath.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sPath.Replace("/", "");

                // Access is refused only when the user lacks the right and the page is registered
                // in CONTROLMASTER; a page with no CONTROLMASTER entry passes for every logged-in
                // user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // With endResponse false no thread abort happens, so the rest of Page_Load
                    // would still run in this request: isAccessDenied is set and Page_Load returns
                    // here, and every handler returns at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, such as a failed connection, sends the user
                // to a login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
               exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", ex.ToString());
            }
            // Handlers open their own connections from this field, and ASP.NET runs Load before
            // postback control events, so it is set before any handler reads it.
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            strLoginId = (string)(Session["LoginId"]);
            // flagOwnItems stays false when the parameter is absent or empty. bool.Parse accepts
            // only true or false, in any case and with surrounding whitespace, and throws on
            // anything else; this runs outside any try.
            if (Request.QueryString["flagOwnItems"] != null && Request.QueryString["flagOwnItems"] != "")
            {
                strOwnItems = Request.QueryString["flagOwnItems"];
                flagOwnItems = bool.Parse(strOwnItems);
            }
            // The lists are filled only on the first request; on postbacks, only the handlers
            // rebind the item list.
            if (!IsPostBack)
            {
                lblBrand.Text = cmGen.getLabelName("BRAND");
                lblBranch.Text = cmGen.getLabelName("BRANCH");
                lblDivision.Text = cmGen.getLabelName("DIVISION");
                lblItem.Text = cmGen.getLabelName("ITEM");
               
                // Removing the last 2 letters as it contains :<Space>
                lblItem.Text = lblItem.Text.Substring(0, lblItem.Text.Length - 2);
                btGetItems.Text = "Get " + lblItem.Text;
                // ErrorLocation and ErrorPosition record in session the step last reached, and are
                // updated before each query.
                Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In btAdd_Click()";
                Session["ErrorPosition"] = "Before Select Query for BRANCH ";
                //Fill Branch DropDown
                string strItemclassificationCrit = string.Empty;
                try
                {
                    //get only managed branches
                    query = "select name,id from subgroupmaster where groupid='BRANCH' and id in(select distinct branchid from usermaster where areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by name";
                    DataSet ds = new DataSet();
                    using (OdbcConnection conn = new OdbcConnection(connectionString))
                    {
                        conn.Open();
                        using (OdbcCommand cmd = new OdbcCommand(query, conn))
                        {
                            // CommandTimeout 0 lets the command wait with no time limit.
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("UserId", strLoginId);
                            using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                            {
                                da.Fill(ds, "subgroupmaster");
                            }
                        }
                    }
                    cmbBranch.DataSource = ds;
                    cmbBranch.DataTextField = "Name";
                    cmbBranch.DataValueField = "id";
                    cmbBranch.DataBind();
                    Session["ErrorPosition"] = "Before Select Query for DIVISION ";
                    //Fill Division DropDown
                    if (Session["ItemClassificationCriteria"] != null && (string)Session["ItemClassificationCriteria"] != "")
                    {
                        strItemclassificationCrit = (string)Session["ItemClassificationCriteria"];

                        // Contains and Replace are case-sensitive, so only the exact text Pitem
                        // becomes VW_PItem. Double quotes become single quotes only when Pitem is
                        // present; for example Pitem.Grade = "A" becomes VW_PItem.Grade = 'A'.
                        if (strItemclassificationCrit.Contains("Pitem"))
                        {
                            strItemclassificationCrit = strItemclassificationCrit.Replace("Pitem", "VW_PItem");
                            strItemclassificationCrit = strItemclassificationCrit.Replace("\"", "'");
                        }
                    }
                    if (Session["ItemClassificationCriteria"] != null && (string)Session["ItemClassificationCriteria"] != "")
                    {
                        // With criteria set, divisions are limited to those already linked to some
                        // item that meets it. Without criteria strDivision is still null here, and
                        // string concatenation treats null as empty, so every division is listed.
                        strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem where " + strItemclassificationCrit + "))";
                    }
                    query = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivision + " order by name";
                    cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                    cmbDivision.DataTextField = "Name";
                    cmbDivision.DataValueField = "id";
                    cmbDivision.DataBind();
                    Session["ErrorPosition"] = "Before Select Query for BRAND ";
                    //Fill Brand Dropdown
                    if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        // strDivision is reused: it now holds the brand WHERE clause built from
                        // the same criteria.
                        strDivision = " where " + strItemclassificationCrit;
                       
                    }
                    query = "SELECT distinct BRANDId as Id, BRAND as Name FROM VW_PItem ";
                    // When flagOwnItems is true this join clause replaces the criteria clause set
                    // above, so brands are then filtered by the competitor flag alone. With
                    // neither set, strDivision is still null and adds nothing.
                    if (flagOwnItems)
                    {
                        strDivision = ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
                    }
                    query += strDivision + " order by name";
                    CheckBoxList1.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                    CheckBoxList1.DataTextField = "Name";
                    CheckBoxList1.DataValueField = "id";
                    CheckBoxList1.DataBind();
                    // Fill Items CheckBoxList if first Branch Id is not null
                    if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        // getItemMasterQuery reads the criteria from the strDivision field rather
                        // than a parameter, so the field is set to the bare criteria first.
                        strDivision = strItemclassificationCrit;
                       
                    }

                    // The item list is filled for cmbBranch.SelectedValue, which after the
                    // DataBind above is the first branch; it is an empty string when no branch was
                    // returned.
                    query = getItemMasterQuery();
                    {
                        DataSet dsItems = new DataSet();
                        using (OdbcConnection conn = new OdbcConnection(connectionString))
                        {
                            conn.Open();
                            using (OdbcCommand cmd = new OdbcCommand(query, conn))
                            {
                                // This binds the single ? in getItemMasterQuery, the branch whose
                                // existing links are excluded.
                                cmd.Parameters.AddWithValue("branchid", cmbBranch.SelectedValue);
                                cmd.CommandTimeout = 0;
                                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                                {
                                    da.Fill(dsItems, "itemmaster");
                                }
                            }
                        }
                        CheckBoxList2.DataSource = dsItems;
                        CheckBoxList2.DataTextField = "ItemName";
                        CheckBoxList2.DataValueField = "id";
                        CheckBoxList2.DataBind();
                    }
                }
                catch (Exception ex)
                {
                   exp.WriteToLog("AddBranchDivItem.aspx.cs:Page_Load()", ex.ToString());
                }
            }
            // The role file is read on every request, postbacks included. It comes from treeimgs
            // under the site root and is named by the login id followed by RoleAccess.XML. It is
            // outside any try, so a missing or malformed file raises an error for the page. With
            // XmlResolver null, external entities and DTDs are not fetched.
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode root = doc.DocumentElement;
            // AddWithChildren collects the text of the document's nodes into lbNodes, which the
            // loop below then searches.
            AddWithChildren(root, 1);
            // Only the exact text "Items Of A Division - Add" switches btAdd on; this loop never
            // switches it off.
            foreach (ListItem item in lbNodes.Items)
            {
                string st = item.ToString();
                switch (st)
                {
                    case ("Items Of A Division - Add"):
                        btAdd.Enabled = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Builds the item query for the first load: items of VW_PItem with no link yet for the
        /// branch bound to the one ? placeholder. Each item's value is its itemid, a hyphen and its
        /// brandid, which btAdd_Click and Button1_Click later split by position. The criteria come
        /// from the strDivision field and must already be in VW_PItem form. The result is also left
        /// in the query field.
        /// </summary>
        public string getItemMasterQuery()
        {
            query = "SELECT item + '-' + itemAlias AS ItemName, itemid + '-' + brandid AS id FROM VW_PItem WHERE NOT EXISTS ( SELECT 1 FROM branchdivisionitem WHERE branchdivisionitem.itemid = VW_PItem.itemid AND branchdivisionitem.branchid = ?)";
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query = query + " and " + strDivision;
            }
            if (flagOwnItems)
            {
                query = query + " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
            }
            query = query + " order by ItemName";
            return query;
        }

        /// <summary>
        /// Walks the XML depth first, adding a node's own Value before its children, in document
        /// order. Element nodes have a null Value, so only text-bearing nodes such as text, CDATA
        /// and comments reach the list. Attributes are not child nodes and are never visited, and
        /// only elements are descended into. intLevel counts depth from 1 at the root.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            XmlNode xnodWorking;
            string strListItem = xnod.Value;
            if (strListItem != null)
            {
                lbNodes.Items.Add(strListItem);
            }
            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    xnodWorking = xnod.FirstChild;
                    while (xnodWorking != null)
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }
        #endregion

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
        /// Page_Load is attached to Load here; on a postback ASP.NET raises the control events
        /// wired here after Load, which is why the handlers can test isAccessDenied.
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
        /// This links each checked item to the selected branch and division. It then copies the
        /// division onto the product tables and writes audit rows. The links and the division copy run
        /// in one transaction, so a failure partway takes back the earlier steps.
        /// </summary>
        private void btAdd_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "In btAdd_Click()";
            // cn stays open for the whole click and carries the transaction tr, in which every link
            // and division copy runs. It is closed in finally.
            OdbcConnection cn = new OdbcConnection(connectionString);
            cn.Open();
            // This local cm hides the field of the same name. It is reused for the division lookup
            // and every update, so each use clears its Parameters first.
            OdbcCommand cm = new OdbcCommand();
            cm.CommandTimeout = 0;
            OdbcDataReader dr;

            string queryItemMaster;
            // These hold the division last read for the current item. They are reset before each
            // lookup, so an item with no link leaves them empty instead of carrying the previous
            // item's values.
            string itemDivisionId="";
            string itemDivisionName = "";
            string itemDivisionAlias = ""; 
            OdbcTransaction tr = null;
            try
            {
                tr = cn.BeginTransaction();
                cm.Connection = cn;
                cm.Transaction = tr;
                // Branch and division are read once before the loop, so every checked item is
                // linked to the same pair.
                string strBranchId = cmbBranch.SelectedValue;
                string strItemDivisonId = cmbDivision.SelectedValue;
                // WriteToSelsalixAuditLog opens its own connection outside tr, so its rows stay
                // even when the transaction is rolled back.
                WriteToSelsalixAuditLog("Logging in for Branch Division Item Linking Add");
                foreach (ListItem item in CheckBoxList2.Items)
                {
                    if (item.Selected)
                    {
                        Session["ErrorPosition"] = "Before Select Query";
                        // The count keeps an item the branch already has from being linked again.
                        // A failed count is only logged and leaves intCount at 0, so the insert is
                        // still tried.
                        query = "select count(*) from branchdivisionitem where branchid = ? and itemid = ?";
                        int intCount = 0;
                        try
                        {
                            using (OdbcCommand cmd = new OdbcCommand(query, cn, tr))
                            {
                                cmd.CommandTimeout = 0;
                                cmd.Parameters.AddWithValue("branchid", strBranchId);
                                // The first 15 characters of the value are the item id, since the
                                // value was built as itemid-brandid. A value shorter than 15
                                // characters makes Substring throw, which reaches the outer catch
                                // and rolls back.
                                cmd.Parameters.AddWithValue("itemid", item.Value.Substring(0, 15));
                                object objResults = cmd.ExecuteScalar();
                                if (objResults != null)
                                {
                                    intCount = int.Parse(objResults.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("AddBranchDivItem.aspx.cs:btAdd_Click()", ex.ToString());
                        }

                        Session["Item"] = item.Value.Substring(0, 15);
                        if (intCount == 0)
                        {
                            Session["ErrorPosition"] = "Before Insert Query";
                            // AddToAuditLog is given the connection string, not cn or tr.
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into branchdivisionitem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            // The values follow the table's column order: branch, division, item.
                            query = "insert into branchdivisionitem values (?,?,?)";
                            try
                            {
                                using (OdbcCommand cmd = new OdbcCommand(query, cn, tr))
                                {
                                    cmd.CommandTimeout = 0;
                                    cmd.Parameters.AddWithValue("BranchId", strBranchId);
                                    cmd.Parameters.AddWithValue("DivisionId", strItemDivisonId);
                                    cmd.Parameters.AddWithValue("ItemId", item.Value.Substring(0, 15));
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("AddBranchDivItem.aspx.cs:btAdd_Click()", ex.ToString());
                                // A failed insert skips the division copy and audit for that item
                                // only; the loop goes on and nothing is rolled back here.
                                continue;
                            }
                            Session["ErrorPosition"] = "After Insert Query";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into branchdivisionitem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            
                            //START: UPDATE ALL ITEM DIVISION MASTER WITH CONCERNING DIVISION

                           cm.CommandText = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID IN ( SELECT DIVISIONID FROM BRANCHDIVISIONITEM WHERE ITEMID  = ? ) ";
                           cm.Parameters.Clear();
                           cm.Parameters.AddWithValue("ITEMID",item.Value.Substring(0, 15));
                           cm.Connection = cn;
                           dr = cm.ExecuteReader();
                           itemDivisionId = "";
                           itemDivisionName = "";
                           itemDivisionAlias = "";
                           while (dr.Read())
                           {
                               itemDivisionId = dr["ID"].ToString();
                               itemDivisionName = dr["NAME"].ToString();
                               itemDivisionAlias = dr["ALIAS"].ToString();
                           }
                           // Closing the reader frees the connection for the updates that follow
                           // on cn.
                           dr.Close();
                           //DIVISION ACTIVITY REPORT
                           queryItemMaster = "UPDATE PITEMMaster SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";
                           cm.Parameters.Clear();
                           cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                           cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                           cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                           cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                           cm.CommandText = queryItemMaster;                           
                           cm.ExecuteNonQuery();
                          //SO INVOICE
                           queryItemMaster = "UPDATE PITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";
                           cm.Parameters.Clear();
                           cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                           cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                           cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                           cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                           cm.CommandText = queryItemMaster;
                           cm.ExecuteNonQuery();                      
                           //PJP Report
                           if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                           {                              
                               queryItemMaster = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS =  ? where ITEMID = ?";
                               cm.CommandText = queryItemMaster;
                               cm.Parameters.Clear();
                               cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                               cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                               cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                               cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                               cm.ExecuteNonQuery();
                           }
                           //COMPETITION
                           queryItemMaster = "UPDATE PITEMMasterCOMPETITION SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";
                           cm.CommandText = queryItemMaster;
                           cm.Parameters.Clear();
                           cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                           cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                           cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                           cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                           cm.ExecuteNonQuery();

                           queryItemMaster = "UPDATE PITEMCOMPETITION SET DIVISIONID= ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";
                           cm.CommandText = queryItemMaster;
                           cm.Parameters.Clear();
                           cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                           cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                           cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                           cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                           cm.ExecuteNonQuery();
                           
                           if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                           {
                               queryItemMaster = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";
                               cm.CommandText = queryItemMaster;
                               cm.Parameters.Clear();
                               cm.Parameters.AddWithValue("DIVISIONID", itemDivisionId.ToString());
                               cm.Parameters.AddWithValue("DIVISION", itemDivisionName.ToString());
                               cm.Parameters.AddWithValue("DIVISIONALIAS", itemDivisionAlias.ToString());
                               cm.Parameters.AddWithValue("ITEMID", item.Value.Substring(0, 15));
                               cm.ExecuteNonQuery();
                           }

                            //END: UPDATE ALL ITEM DIVISION MASTER WITH CONCERNING DIVISION

                            strMasterId = item.Value.Substring(0, 15);
                            // The after value records the pair, e.g.
                            // BranchDivisionItem_I_[BranchId:B1;DivisionId:D1] for branch B1 and
                            // division D1; the item id goes in as MasterId.
                            strNewValue = "BranchDivisionItem_I_[BranchId:" + strBranchId + ";DivisionId:" + strItemDivisonId + "]";
                            WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
                            WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Add");                            
                            // These scripts are written once for each inserted item; in the
                            // browser they click btSearch on the opener window and close this one.
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");                            
                        }
                    }
                }
                // Commit runs once, after every checked item. The GetItems call that follows drops
                // the newly linked items from the list, because its query excludes items the
                // branch already has.
                tr.Commit();
                CheckBoxList2.ClearSelection();
                CheckBoxList1.ClearSelection();
                GetItems();
            }
            catch (Exception ex)
            {
			  exp.WriteToLog("AddBranchDivItem.aspx.cs:btAdd_Click()", ex.ToString());
              // tr is null only when BeginTransaction itself threw.
              if (tr != null)
              {
                  tr.Rollback();
              }
              WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Add with Exception");
              Response.Write("<script language='javascript' type='text/javascript'> { alert('Items could not be added.'); }</script>");
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Checks every item whose brand part matches a checked brand. It runs after a fresh
        /// GetItems, so earlier checks and stale items are gone first. The brand part starts after
        /// the 15-character item id and its hyphen, at index 16.
        /// </summary>
        private void Button1_Click(object sender, System.EventArgs e)
        {   //Items Select Button
            if (isAccessDenied)
            {
                return;
            }
            CheckBoxList2.ClearSelection();
            GetItems();
            foreach (ListItem li in CheckBoxList1.Items)
            {
                if (li.Selected)
                {
                    foreach (ListItem li2 in CheckBoxList2.Items)
                    {
                        if (!string.IsNullOrEmpty(li2.Value) && li2.Value.Length > 16) // Make sure Value is long enough
                        {
                            // For a 19-character value, Length - 16 is 3, so the three characters
                            // after the hyphen are compared. Math.Min caps the compared text at 15
                            // characters, so a longer brand id never matches.
                            int length = Math.Min(15, li2.Value.Length - 16); // Ensures we do not go out of bounds
                            string substring = li2.Value.Substring(16, length);  // Take max 15 characters to avoid overflow
                            if (li.Value == substring)
                            {
                                li2.Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing branch empties the item list, so items fetched for the old branch cannot be
        /// added to the new one; Get Items refills it.
        /// </summary>
        private void cmbBranch_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            CheckBoxList2.DataSource = null;
            CheckBoxList2.DataBind();
            CheckBoxList2.Items.Clear();
        }

        /// <summary>
        /// Rebinds the items for the current branch and unchecks every brand, so no brand stays
        /// checked after the list is rebuilt.
        /// </summary>
        private void btGetItems_Click(object sender, EventArgs e)
        {   //Items Get Button
            if (isAccessDenied)
            {
                return;
            }
            GetItems();
            // Deselect all brand checkbox items after clicking on Get Items
            foreach (ListItem li in CheckBoxList1.Items)
            {
                li.Selected = false;
            }
        }
        //Item query method
        public string getItemMastQuery(string strDivision_)
        {
            query = "select item +'-' + itemAlias as ItemName,itemid +'-' + brandid as id from VW_PItem where itemid not in(select itemid from branchdivisionitem where branchid = ? )";
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query = query + " and " + strDivision_;
            }
            if (flagOwnItems)
            {
                query = query + " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
            }
            query = query + " order by ItemName";
            return query;
        }
        /// <summary>
        /// Rebuilds the item list from the database for cmbBranch.SelectedValue, which drops every
        /// check on it. Get Items, the brand select button and btAdd_Click after a commit all use
        /// it. On failure the error is only logged, and the list keeps the items it already had.
        /// </summary>
        public void GetItems()
        {
            Session["ErrorLocation"] = "Error in AddBranchDivItem.aspx.cs:In GetItems()";
            Session["ErrorPosition"] = "Before Select Query";            
            try
            {
                    // This local strDivision hides the field, so GetItems leaves the field alone.
                    // The Pitem and quote replacements here run whenever criteria exist, unlike
                    // Page_Load, where quotes change only when Pitem is present.
                    string strDivision = string.Empty;
                    if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        // Pitem names are mapped to the VW_PItem view and quotes are converted.
                        strDivision = Session["ItemClassificationCriteria"].ToString().Replace("Pitem", "VW_PItem").Replace("\"", "'");
                    }
                    // Fill Items CheckBoxList, With reference to selected CheckBoxList1 value.
                    query = getItemMastQuery(strDivision);
                    DataSet ds = new DataSet();
                    using (OdbcConnection conn = new OdbcConnection(connectionString))
                    {
                        conn.Open();
                        using (OdbcCommand cmd = new OdbcCommand(query, conn))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("branchid", cmbBranch.SelectedValue);
                            using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                            {
                                da.Fill(ds, "itemmaster");
                            }
                        }
                    }

                    CheckBoxList2.DataSource = ds;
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
        /// Clears only the checks; both lists keep their items.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            CheckBoxList1.ClearSelection();
            CheckBoxList2.ClearSelection();
        }

        /// <summary>
        /// Builds the insert for the short audit overload. Empty literals fill MasterId,
        /// OperationType, BeforeValue and AfterValue, and getdate() fills ChangeDateTime. That
        /// leaves five ? placeholders, bound in the order UserId, ControlName, ChangeDescription,
        /// IpAddress, SessionId.
        /// </summary>
        public string getTimeStampQuery(String strTimeStamp)
        {
            string query = "insert into SelsalixAuditLog_" + strTimeStamp + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values( ?,'',getdate(),?,?,'','','',?,?)";
            return query;
        }
        /// <summary>
        /// The audit table is split by month and named SelsalixAuditLog_ followed by the year and a
        /// two-digit month. The table is created first if it is missing. Errors are only logged, so
        /// auditing never stops the calling action.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string strQuery = string.Empty;
            try
            {
                // The suffix pads a one-digit month: month 3 has LEN 1, so LEFT('0' + '3', 2)
                // gives "03"; month 11 has LEN 2 and is used as is. The date comes from the
                // database server's clock.
                string strTimeStamp = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], ("SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end"));
                string strCheckTimeStampTable = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], ("SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTimeStamp + "'"));
                // Only the exact text "0" triggers table creation.
                if (strCheckTimeStampTable == "0")
                {
                    // The procedure receives only the base name SelsalixAuditLog and runs whenever
                    // this month's table is missing.
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }
                strQuery = getTimeStampQuery(strTimeStamp);
                try
                {
                    using (OdbcConnection conn = new OdbcConnection(connectionString))
                    {
                        conn.Open();
                        using (OdbcCommand cmd = new OdbcCommand(strQuery, conn))
                        {
                            cmd.CommandTimeout = 0;
                            // Parameters are added in the order of the ? marks in
                            // getTimeStampQuery, since ODBC binds them by position.
                            cmd.Parameters.AddWithValue("UserId", (string)Session["UserId"]);
                            // ControlName is the page's file name taken from the request path.
                            cmd.Parameters.AddWithValue("ControlName", Path.GetFileName(Request.Path));
                            cmd.Parameters.AddWithValue("ChangeDescription", ChangeDescription);
                            cmd.Parameters.AddWithValue("IpAddress", (string)Session["IPAddress"]);
                            cmd.Parameters.AddWithValue("SessionId", Session.SessionID);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                  exp.WriteToLog("AddBranchDivItem.aspx.cs:WriteToSelsalixAuditLog()", ex.ToString());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AddBranchDivItem ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }
        }
        /// <summary>
        /// Follows the same flow as the short overload but fills every audit column from its
        /// arguments. btAdd_Click passes the item id as MasterId, the branch-division text as
        /// NewValue and "Insert" as OperationType.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string strQuery = string.Empty;
            try
            {
                string strTimeStamp = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], ("SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end"));
                string strCheckTimeStampTable = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], ("SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTimeStamp + "'"));
                if (strCheckTimeStampTable == "0")
                {
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }
                // getTimestampQuery, with a lower-case s, has nine placeholders in the order the
                // parameters below are added.
                strQuery = getTimestampQuery(strTimeStamp);
                try
                {
                    using (OdbcConnection conn = new OdbcConnection(connectionString))
                    {
                        conn.Open();
                        using (OdbcCommand cmd = new OdbcCommand(strQuery, conn))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("UserId", (string)Session["UserId"]);
                            cmd.Parameters.AddWithValue("MasterId", MasterId);
                            cmd.Parameters.AddWithValue("ControlName", Path.GetFileName(Request.Path));
                            cmd.Parameters.AddWithValue("ChangeDescription", ChangeDescription);
                            cmd.Parameters.AddWithValue("OperationType", OperationType);
                            cmd.Parameters.AddWithValue("BeforeValue", OldValue);
                            cmd.Parameters.AddWithValue("AfterValue", NewValue);
                            cmd.Parameters.AddWithValue("IpAddress", (string)Session["IPAddress"]);
                            cmd.Parameters.AddWithValue("SessionId", Session.SessionID);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("AddBranchDivItem.aspx.cs:WriteToSelsalixAuditLog()", ex.ToString());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }
        /// <summary>
        /// Only ChangeDateTime is filled in SQL. The table name is the monthly suffix appended to
        /// SelsalixAuditLog_, so the suffix must already be a valid part of a table name.
        /// </summary>
        public string getTimestampQuery(String strTimeStamp)
        {
            string query = "insert into SelsalixAuditLog_" + strTimeStamp + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values( ?,?,getdate(), ?,?,?,?,?,?,?)";
            return query;
        }
    }
}
