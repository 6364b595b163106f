/*
 * Runs a popup page for viewing, adding, editing and deleting one scheme: its master row (name,
 * date range, area, group flag), its slabs, and the licence-type, item and customer choices kept
 * as comma-separated lists in SCHEMEDETAILS. On the first request, Page_Load reads the scheme
 * named by the id query value, fills the slab grid and re-checks the lists and the brand tree;
 * with an empty id it sets up add mode. btnAdd_Click and btnUpdate_Click validate the form and
 * hand the collected arrays, plus the item-to-generation-rate dictionary in
 * Session["SchemeArray"], to custObj.UpdateSchemeMasterBRINELIN. The two delete handlers remove
 * master, detail and slab rows in one ODBC transaction and then refresh the opener window. State
 * moves between requests through session keys such as dsSlab, SchemeArray and the view state
 * stored under the page path.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using System.Collections.Generic;
using System.Web.Hosting;

using AjaxControlToolkit;

public partial class SchemeDetailsBRINELIN : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Static, so one value is shared by every request to this page in the application domain. It
    /// is passed to UpdateSchemeMasterBRINELIN together with the scheme fields.
    /// </summary>
    static string uid = ""; 
    bool loginStatus;
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Audit text for the delete handlers. Both fields are reset to "" on each request, because the
    /// page object is rebuilt every time.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// strConn is read from the "connectionstring" app setting. strQuery is reused for several
    /// unrelated SQL texts in turn.
    /// </summary>
    string strConn, strQuery;
    CustomerClass custObj = new CustomerClass();
    Report Move = new Report();
    System.Data.Odbc.OdbcCommand cm;
    System.Data.Odbc.OdbcDataReader rdr;
    /// <summary>
    /// Holds a whole SELECT statement, not just a WHERE clause. It is overwritten between the two
    /// slab queries.
    /// </summary>
    string whereClauseSlab = "";
    /// <summary>
    /// Scratch values used by the three navigator handlers to work out Session["PagesSlab"].
    /// </summary>
    int Oldds, PageCount;
    System.Data.Odbc.OdbcCommand cmdSlabRecord;
    /// <summary>
    /// Opened at the start of Page_Load and closed at its end. btnAddRate_Click reopens it when it
    /// finds it closed.
    /// </summary>
    System.Data.Odbc.OdbcConnection con;
    /// <summary>
    /// Second connection for the slab and area queries. It is needed because con may still hold an
    /// open reader at that point.
    /// </summary>
    System.Data.Odbc.OdbcConnection conn;
    string strLoginId, strUserId, strAreaId;
    string[] multiAreas;
    /// <summary>
    /// Class-level counter used only by btnAddRate_Click. The other methods declare their own local
    /// i.
    /// </summary>
    int i;
    GenClass cmGen = new GenClass();

    /// <summary>
    /// Doubles every single quote so the value can sit inside a single-quoted SQL literal; for
    /// example it's becomes it''s. A null input returns null, and string concatenation then turns
    /// that into an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Sets up the page on every request. The first GET loads either edit mode or add mode. A
    /// postback that carries Session["Return"] only refreshes the dropdowns. Every request then
    /// applies the role-access XML, turns off caching and closes con.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // con stays open through the first-load branch so the detail lookups can share it. It is
        // closed and reopened once in the middle and closed again at the end of the method.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);
        con.Open();
        // strLoginId is built into several SQL texts and into the role-access XML file name
        // further down.
        strUserId = (string)Session["UserId"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        txtAreaName.Attributes.Add("readonly", "readonly");
        // Set again on every request, so the customer autocomplete always receives the area id
        // currently in txtAreaID.
        aceCustomerName.ContextKey = txtAreaID.Text;
        chkAllLICType.Attributes["onclick"] = "checklic();";
        lblErrorMsg.Text = "";
        // Runs only on the first request for the page; later postbacks keep control values through
        // view state.
        if (!Page.IsPostBack)
        {
            // Removes any generation-rate dictionary left over from a scheme opened earlier in the
            // same session. btnAdd_Click and btnUpdate_Click refuse to save until it is set again.
            if (Session["SchemeArray"] != null)
            {
                Session.Remove("SchemeArray");
            }
            txtName.Focus();

            lblItem.Text = cmGen.getLabelName("ITEM");
            lblLicType.Text = cmGen.getLabelName("LICENCETYPE");
            lblCustomer.Text = cmGen.getLabelName("PARTY");
            // Substring(0, Length - 2) drops the last two characters of each label text before
            // reusing it. A label shorter than two characters would make Substring throw
            // ArgumentOutOfRangeException. The same trimming recurs throughout the page.
            chkAllLICType.Text = "All " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
            twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
            lblFreeItem.Text = "Free " + lblItem.Text;
            
            // fillCombo has to fill chkLicenceType, and populateTree has to build tvBrand, before
            // the edit branch below marks stored values as selected or checked in them.
            fillCombo();
            populateTree();
            
            // hfSchemeid is the id the later handlers work from (delete, Button2_Click,
            // btnUpdate_Click). btnAdd_Click replaces it with the id that the save returns.
            hfSchemeid.Value = Request.QueryString["id"];
            tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");
            // A missing id gives null, which is not equal to "". So only an explicitly empty id
            // value selects add mode; an absent one still takes the edit branch with a null id.
            if (Request.QueryString["id"] != "")
            {
                txtName.Visible = true;
                btnAddSlab.Disabled = false;
                lblHeading.Visible = true;
                uplSchemeSlan.Visible = true;
                btnGetSlab.Visible = false;
                btnUpdate.Visible = true;
                btnEditScheme.Visible = true;
                // Both panels stay read-only until btnEditScheme_Click enables them and sets
                // hfEdit to "1".
                pnlSchemeDetails.Enabled = false;
                pnlSchemeMaster.Enabled = false;

                try
                {
                    // Breadcrumbs for error reporting; each write replaces the previous
                    // ErrorPosition.
                    Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, Page_load Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    Session["ErrorPosition"] = "After OdbcConnection Open";

                    OdbcCommand cmdSchemeId = new OdbcCommand();
                    cmdSchemeId.Connection = con;
                    // The join returns one row per slab, and only the first row is read, because
                    // the master columns repeat on every row. A scheme with no slabs returns no
                    // rows, so the master fields are not filled at all.
                    cmdSchemeId.CommandText = "SELECT Schememaster.Name,SchemeSlabs.LiftingQuantity, Convert(varchar,Schememaster.FromDate,106) As FromDate, Convert(varchar,Schememaster.ToDate,106) As ToDate, SchemeSlabs.Slab, SchemeSlabs.FreeItemQuantity, SchemeSlabs.DiscountType, SchemeSlabs.Discountrate,Schememaster.SchemeArea,Schememaster.GroupApplicable FROM SCHEMEMASTER,SchemeSlabs where SCHEMEMASTER.id=SchemeSlabs.SchemeId and Schememaster.Id = ?";
                    // ODBC binds ? placeholders by position and ignores the parameter name.
                    cmdSchemeId.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                    OdbcDataReader objSchemeIdRdr = cmdSchemeId.ExecuteReader();


                    Session["ErrorPosition"] = "After ExecuteReader";
                    if (objSchemeIdRdr.Read())
                    {
                        if (objSchemeIdRdr["Name"] != System.DBNull.Value)
                        {
                            txtName.Text = objSchemeIdRdr["Name"].ToString();
                        }
                        if (objSchemeIdRdr["DiscountType"] != System.DBNull.Value)
                        {
                            ddlDisType.SelectedValue = objSchemeIdRdr["DiscountType"].ToString();
                        }
                        if (objSchemeIdRdr["FromDate"] != System.DBNull.Value)
                        {
                            // SQL Server style 106 yields text like "dd mon yyyy". The text is
                            // parsed back into a DateTime and shown as dd-MMM-yyyy, the format the
                            // save handlers validate against.
                            lblFromDt.Text = DateTime.Parse(objSchemeIdRdr["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        }
                        if (objSchemeIdRdr["ToDate"] != System.DBNull.Value)
                        {
                            lblToDt.Text = DateTime.Parse(objSchemeIdRdr["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                        }
                        // Boolean.Parse accepts only "True" or "False", ignoring case. Any other
                        // text, a NULL included, throws FormatException, which the OdbcException
                        // handler below does not catch.
                        chkGroupApplicability.Checked = Boolean.Parse(objSchemeIdRdr["GroupApplicable"].ToString());

                        DataSet ds = new DataSet();

                        conn = new OdbcConnection(strConn);
                        conn.Open();

                        // First slab query: slabs whose free item belongs to a division and branch
                        // reachable from the user hierarchy returned by fnGetUserChildren. The
                        // name filter uses LIKE, so % or _ in the scheme name act as wildcards.
                        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,ItemMaster.name as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=itemmaster.id and ItemMaster.Id in (select ItemId from branchdivisionitem where divisionid in (select distinct divisionid from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))) and Branchid in (select BranchId from UserMaster where Id in((select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))))) and SCHEMEMASTER.id='" + EscapeSql(Request.QueryString["id"]) + "' and SCHEMEMASTER.name Like '" + EscapeSql(txtName.Text) + "'";
                        OdbcDataAdapter Adapter = new OdbcDataAdapter(whereClauseSlab, conn);
                        // A CommandTimeout of 0 means the command waits without any time limit.
                        Adapter.SelectCommand.CommandTimeout = 0;
                        Adapter.Fill(ds, "SCHEMESLABS");

                        // Second slab query: slabs with free item id '0', given an empty free item
                        // name. itemmaster is listed without a join condition, and DISTINCT
                        // collapses the repeated rows that this produces. Both fills append to the
                        // same SCHEMESLABS table.
                        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid='0' and SCHEMEMASTER.id='" + EscapeSql(Request.QueryString["id"]) + "' and SCHEMEMASTER.name Like '" + EscapeSql(txtName.Text) + "'";
                        Adapter = new OdbcDataAdapter(whereClauseSlab, conn);
                        Adapter.SelectCommand.CommandTimeout = 0;
                        Adapter.Fill(ds, "SCHEMESLABS");

                        DataView dv = new DataView();
                        dv = ds.Tables["SCHEMESLABS"].DefaultView;
                        // Sorting by slab number interleaves the two appended result sets into
                        // slab order for the first display.
                        dv.Sort = "ID";

                        dgSchemeSlabs.CurrentPageIndex = 0;
                        dgSchemeSlabs.DataSource = dv;
                        dgSchemeSlabs.DataBind();
                        // The three navigator controls are shown only when the grid has at least
                        // one row.
                        if (dgSchemeSlabs.Items.Count != 0)
                        {
                            navigatorSetting(true);
                        }
                        else
                        {
                            navigatorSetting(false);
                        }

                        if (objSchemeIdRdr["SchemeArea"] != System.DBNull.Value)
                        {
                            txtAreaID.Text = objSchemeIdRdr["SchemeArea"].ToString();
                            OdbcCommand cmdAreaId = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                            cmdAreaId.Parameters.AddWithValue("@ID", txtAreaID.Text);
                            object objArea = cmdAreaId.ExecuteScalar();
                            if (objArea != null && objArea != DBNull.Value)
                            {
                                txtAreaName.Text = objArea.ToString();
                            }
                        }
                        // BindGrid later binds this DataSet directly, not the sorted view. Paged
                        // views therefore show rows in fill order: slabs with a free item first,
                        // then the rest.
                        Session["dsSlab"] = ds;
                        conn.Close();

                    }
                    // Closing con also ends objSchemeIdRdr. con is reopened right after for the
                    // detail lookups.
                    cmdSchemeId.Dispose();
                    con.Close();
                    btnDeleteWhole.Visible = true;
                    lblMode.Text = txtName.Text;

                    con.Open();

                    // CONTROLVALUE is a comma-separated list of quoted ids. For example, 'A','B'
                    // splits into 'A' and 'B', and quotes are stripped before matching list item
                    // values.
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='LICENCETYPE' AND SCHEMEID = ?";
                    cmdSchemeId = new OdbcCommand(strQuery, con);
                    cmdSchemeId.Parameters.AddWithValue("@SchemeId", Request.QueryString["id"] ?? "");
                    object result = cmdSchemeId.ExecuteScalar();
                    string[] sArray = null;
                    if (result != null && result != DBNull.Value)
                    {
                        string val = result.ToString();
                        sArray = val.Split(',');
                        for (int i = 0; i < sArray.Length; i++)
                        {

                            foreach (ListItem item in chkLicenceType.Items)
                            {
                                if (item.Value == sArray[i].Replace("'", ""))
                                {
                                    // Equivalent to item.Selected = true. It looks the item up
                                    // again through its index.
                                    chkLicenceType.Items[chkLicenceType.Items.IndexOf(item)].Selected = true;
                                }
                            }
                        }
                    }
                    // Stored item ids are matched against tree leaves. Any top-level node that has
                    // children is searched recursively by FindChildNodes, which checks matching
                    // leaves and expands their ancestors.
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                    cmdSchemeId = new OdbcCommand(strQuery, con);
                    cmdSchemeId.Parameters.AddWithValue("@SchemeId", Request.QueryString["id"] ?? "");
                    result = cmdSchemeId.ExecuteScalar();
                    sArray = null;
                    if (result != null && result != DBNull.Value)
                    {
                        string val = result.ToString();
                        sArray = val.Split(',');
                        for (int i = 0; i < sArray.Length; i++)
                        {
                            if (tvBrand.Nodes.Count > 0)
                            {
                                for (int j = 0; j < tvBrand.Nodes.Count; j++)
                                {
                                    TreeNode n = tvBrand.Nodes[j];
                                    if (n.ChildNodes.Count > 0)
                                    {
                                        FindChildNodes(n, sArray[i].Replace("'", ""));
                                    }
                                    else if (n.Value != sArray[i].Replace("'", ""))
                                    {
                                        n.Checked = true;
                                    }
                                }
                            }
                        }
                    }
                    // Customer ids are looked up one placeholder per id. Three ids give "?,?,?",
                    // and the parameters are added in the same order because ODBC binds
                    // positionally.
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMER' AND SCHEMEID = ?";
                    cmdSchemeId = new OdbcCommand(strQuery, con);
                    cmdSchemeId.Parameters.AddWithValue("@SchemeId", Request.QueryString["id"] ?? "");
                    result = cmdSchemeId.ExecuteScalar();
                    sArray = null;
                    if (result != null && result != DBNull.Value)
                    {
                        string[] custIds = result.ToString().Split(',');
                        string custMarks = "";
                        for (int k = 0; k < custIds.Length; k++)
                        {
                            custMarks += (k == 0 ? "?" : ",?");
                        }
                        // The display text is the trimmed PARTY, then a comma, then AREA. The
                        // value is the customer id.
                        strQuery = "SELECT RTRIM(PARTY)+','+AREA as Name ,customerid as id FROM pcustomer where customerid in(" + custMarks + ")";
                        OdbcDataAdapter myAdap = new OdbcDataAdapter(strQuery,con);
                        for (int k = 0; k < custIds.Length; k++)
                        {
                            // Each id is trimmed of spaces and then of single quotes, matching the
                            // quoted list format of CONTROLVALUE.
                            myAdap.SelectCommand.Parameters.AddWithValue("@customerid" + k, custIds[k].Trim().Trim('\''));
                        }
                        DataSet ds = new DataSet();
                        myAdap.Fill(ds);
                        lstCustomer.DataSource = ds.Tables[0];
                        lstCustomer.DataTextField = "Name";
                        lstCustomer.DataValueField = "id";
                        lstCustomer.DataBind();
                    }
                    txtAreaID.Attributes.Add("readonly", "readonly");
                }
                catch (OdbcException odbcEX)
                {
                    // Only ODBC errors are caught here. They are logged, and the page renders with
                    // whatever was filled before the failure.
                    exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", odbcEX.ToString());
                }
            }
            else
            {
                // Add mode: no slab section, no delete button, and no navigators until a scheme
                // has been saved.
                txtName.Visible = true;
                btnDeleteWhole.Visible = false;
                lblMode.Text = "Add: New ";
                navigatorSetting(false);
                lblHeading.Visible = false;
                uplSchemeSlan.Visible = false;
                // Written straight into the response ahead of the page markup, so the browser
                // resizes the popup as it loads.
                Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(950,500);; }</script>");
            }
        }
        else if (Session["Return"] != null && (bool)(Session["Return"]) == true)
        {
            fillCombo();
            Session["Return"] = null;
        }

        // Reads a per-login role-access file from the treeimgs folder on every request.
        // XmlResolver is set to null so external entities or DTDs are not fetched.
        System.Xml.XmlTextReader r = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        r.WhitespaceHandling = WhitespaceHandling.None;
        r.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(r);
        r.Close();
        XmlNode node = doc.DocumentElement;
        // Collects the text of every node into lbNodes, depth first; the switch below matches
        // those texts against permission names.
        AddWithChildren(node, 1);
        foreach (ListItem item in lbNodes.Items)
        {
            // Only the AddSlab and DeleteWhole permissions change the page. The Edit and Add
            // entries are matched but have no effect.
            switch (item.ToString())
            {
                case "Scheme - Edit":
                    break;
                case "Scheme - Add":
                    break;
                case "Scheme - AddSlab":
                    {
                        btnAddSlab.Disabled = false;
                        break;
                    }
                case "Scheme - DeleteWhole":
                    {
                        btnDeleteWhole.Enabled = true;
                    }
                    break;
                default:
                    break;
            }
        }
        // An absolute expiry in the past, a zero Expires and no-cache make the browser fetch the
        // page fresh each time.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        con.Close();
    }
    /// <summary>
    /// Recursive depth-first walk. Element nodes have a null Value, so in practice text and
    /// attribute-free value nodes are added in document order. intLevel is increased by one at each
    /// level down.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string nodeValue = xnod.Value;
        if (nodeValue != null)
        {
            lbNodes.Items.Add(nodeValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode c;
                for (c = xnod.FirstChild; c != null; c = c.NextSibling)
                {
                    AddWithChildren(c, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// Fills the free-item dropdown and the licence-type checklist. Session["SelDevision"] must be
    /// set. An empty value lists all items; otherwise only items in that subgroup are listed.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown For Octroi Zone";

        try
        {
            DataSet dsCustType = new DataSet();

            // Calling ToString on a missing session entry throws NullReferenceException, which the
            // OdbcException handler does not catch.
            if (Session["SelDevision"].ToString() == "")
            {
                strQuery = "";
            }
            else
            {
                strQuery = " where id in (select itemid from itemdetails where subgroupid='" + EscapeSql(Session["SelDevision"].ToString()) + "')";
            }
            // The second argument is a table name followed by an optional where clause and
            // ordering. It is passed to FillDropDown as one string.
            cmbFreeItem.DataSource = cmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ItemMaster " + strQuery + " order by name");
            cmbFreeItem.DataTextField = "Name";
            cmbFreeItem.DataValueField = "id";
            cmbFreeItem.DataBind();
            // The placeholder takes index 0, and btnAdd_Click treats SelectedIndex 0 as "no free
            // item chosen".
            cmbFreeItem.Items.Insert(0, "Select Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2));

            // Licence types are limited to those attached to customers served by users in the
            // login's hierarchy.
            dsCustType = cmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where id in (select subgroupid from customerdetails where groupid ='LICENCETYPE' and customerid in(select customerid from customerdivisionsalesman where userid in(select usercode from fngetuserchildren('" + EscapeSql(strLoginId) + "')))) order by subgroupmaster.name");
            chkLicenceType.DataSource = dsCustType;
            chkLicenceType.DataTextField = "Name";
            chkLicenceType.DataValueField = "id";
            chkLicenceType.DataBind();

            ////User License Type
            Session["dsUserLicType"] = dsCustType;
        }
        catch (OdbcException odbcEX)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, FillCombo Function", odbcEX.ToString());
        }
    }
    /// <summary>
    /// Saves a new scheme, or a scheme opened by id, after validating it in a fixed order. It then
    /// switches the page to slab mode. Each failed check sets lblErrorMsg and returns. Any other
    /// exception, including a FormatException from the quantity fields, is only logged.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string schemeid="";
        string str = "0";
        char mode = '0';
        HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
        // A non-empty Id gives mode '1' and that id. An empty Id keeps mode '0' and "0". A missing
        // Id is null, which also gives mode '1'.
        if (Request.QueryString["Id"] != "")
        {
            mode = '1';
            str = Request.QueryString["Id"];
        }
        try
        {
            string[] strbrand  = null;
            string[] sLicenceType = null;
            string[] sCustomer = null;
            int i = 0,j=0;

            DateTime dt = DateTime.Today;

            lblErrorMsg.Text = "";

            // The generation-rate dictionary must exist before anything else is checked.
            if (Session["SchemeArray"] == null)
            {
                lblErrorMsg.Text = "Please add generation rate";
                return;
            }

            // Example: lifting 10 with free 12 stops here, while lifting 12 with free 12 passes.
            // Non-numeric text makes Convert.ToDecimal throw and falls to the catch.
            if (Convert.ToDecimal(txtLiftQty.Text) < Convert.ToDecimal(txtFreeQty.Text))
            {
                lblErrorMsg.Text = "LiftingQuantity should be greater than FreeQuantity";
                return;
            }

            // A positive free quantity needs a real free item, not the placeholder at index 0.
            if (Convert.ToDecimal(txtFreeQty.Text) > 0 && cmbFreeItem.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Please select free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2);
                return;
            }
            // Customers and licence types are mutually exclusive ways of targeting a scheme.
            if (lstCustomer.Items.Count > 0 && chkLicenceType.SelectedIndex!=-1)
            {
                lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
                return;
            }

            // Needs at least one checked brand node and at least one licence type or customer.
            // Otherwise control falls through to the "is Not Selected" message at the end.
            if (tvBrand.CheckedNodes.Count > 0)
            {
                if (chkLicenceType.SelectedIndex != -1 || lstCustomer.Items.Count>0)
                {
                    bool statusFormDate = true, statusToDate = true;
                    // Length 11 means a two-digit day in dd-MMM-yyyy. A one-digit day gives length
                    // 10 and is checked as d-MMM-yyyy.
                    if (lblFromDt.Text.Length == 11)
                    {
                        statusFormDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        statusFormDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }
                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");
                    if (lblToDt.Text.Length == 11)
                    {
                        statusToDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        statusToDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }
                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");

                    if (statusFormDate)
                    {
                        if (statusToDate)
                        {
                            DateTime frmDate = new DateTime(), toDate = new DateTime();
                            // Convert.ToDateTime parses with the current culture. The order check
                            // below allows a one-day scheme, where from equals to.
                            frmDate = Convert.ToDateTime(lblFromDt.Text);
                            toDate = Convert.ToDateTime(lblToDt.Text);
                            exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");
                            if (toDate >= frmDate)
                            {
                                Dictionary<string,string>  dictBrand = new Dictionary<string,string>();                               
                                // The new Dictionary is replaced at once by the session instance,
                                // so later changes affect the stored object.
                                dictBrand = (Dictionary<string, string>)Session["SchemeArray"];
                                // The array is sized for every checked node, parents included.
                                // Only leaves are stored, so trailing slots stay null when parent
                                // nodes are checked.
                                strbrand = new string[tvBrand.CheckedNodes.Count];
                                if (tvBrand.CheckedNodes.Count > 0)
                                {
                                    i = 0;
                                    foreach (TreeNode node in tvBrand.CheckedNodes)
                                    {
                                        if (node.ChildNodes.Count == 0)
                                        {
                                            strbrand[i++] = node.Value;
                                            // j counts checked leaves that have no generation rate
                                            // in the dictionary. Any such leaf blocks the save.
                                            if (!dictBrand.ContainsKey(node.Value))
                                                j++;
                                        }
                                    }
                                }
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                                if (j == 0)
                                {

                                    i = 0;
                                    // Sized to all licence items and filled from the front with
                                    // selected values. Unselected positions at the end stay null.
                                    sLicenceType = new string[chkLicenceType.Items.Count];
                                    foreach (ListItem item in chkLicenceType.Items)
                                    {
                                        if (item.Selected == true)
                                        {
                                            sLicenceType[i++] = item.Value;
                                        }
                                    }
                                    i = 0;
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                                    sCustomer = new string[lstCustomer.Items.Count];
                                    foreach (ListItem item in lstCustomer.Items)
                                    {
                                        sCustomer[i++] = item.Value;
                                    }
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");
                                    // str is "0" or the scheme id and mode is '0' or '1'. The
                                    // returned id goes into hfSchemeid so the slab grid and delete
                                    // buttons work on the saved scheme.
                                    custObj.UpdateSchemeMasterBRINELIN(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), sLicenceType, dictBrand, strbrand, sCustomer, mode, loginStatus, txtAreaID.Text, chkGroupApplicability.Checked, out schemeid);
                                    hfSchemeid.Value = schemeid;
                                    Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(950,650); }</script>");
                                    btnAdd.Enabled = false;
                                    uplSchemeSlan.Visible = true;
                                    lblHeading.Visible = true;
                                    btnUpdate.Visible = true;
                                    btnGetSlab.Visible = false;
                                    // Reloads the slab grid for the id just stored in hfSchemeid.
                                    Button2_Click(null, null);
                                    ModalPopupExtender1.Hide();
                                    btnDeleteWhole.Visible = true;
                                    pnlSchemeMaster.Enabled = false;
                                    pnlSchemeDetails.Enabled = false;

                                    btnEditScheme.Visible = true;
                                    lblMode.Text = txtName.Text;
                                    return;
                                }
                                 else
                                    {
                                        lblErrorMsg.Text = "Please Insert Generation Rate.";
                                        return;
                                    }

                            }
                            else
                            {
                                lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                                return;
                            }
                        }
                    }
                    // Reached when either date fails ValidateDate.
                    lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    return;
                }
            }
            // Reached when no brand node is checked, or when neither a licence type nor a customer
            // is chosen.
            lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + ","+lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2)+" or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected";
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
        }
    }
    /// <summary>
    /// Clears the slab session entry, clicks btnSelectedRecord in the opener window so it
    /// refreshes, and closes this popup. This needs window.opener, so the page must have been
    /// opened by script.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Session["Slab"] = "";
        Session["Slab"] = null;
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Deletes the scheme in hfSchemeid from SchemeMaster, Schemedetails and schemeslabs inside one
    /// transaction on its own connection. It then refreshes the opener and closes the popup.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection con1 = null;
        OdbcCommand cmd = null;
        OdbcTransaction objTrans = null;
        string strSQLQuery;
        OdbcCommand cmd1 = null;
        try
        {

            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            con1 = new OdbcConnection();
            con1.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            con1.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand();
            cmd1 = new OdbcCommand();
            objTrans = con1.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cmd.Connection = con1;
            cmd.Transaction = objTrans;
            // cmd1 shares the connection and transaction. Every statement below runs through cmd.
            cmd1.Connection = con1;
            cmd1.Transaction = objTrans;
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

            //Audit Log
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            // One parameter serves all three DELETE statements, since each has a single ?.
            cmd.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);

            strSQLQuery = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "Deleted SchemeMaster Of Id " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            // The master row is deleted first, then details and slabs. An OdbcException in any of
            // them rolls back all three.
            cmd.ExecuteNonQuery();

            strSQLQuery = "DELETE FROM Schemedetails WHERE SchemeId=?";
            valuesAfterOperation = "Deleted Schemedetails Of SchemeId " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            cmd.ExecuteNonQuery();
            
            strSQLQuery = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "Deleted schemeslabs Of SchemeId " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            cmd.ExecuteNonQuery();

            //Audit Log
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            objTrans.Commit();
        }
        catch (OdbcException odbcEX)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", odbcEX.ToString());
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            // The message is set, but the script written after the try still refreshes the opener
            // and closes the window.
            lblErrorMsg.Text = "Can't Delete Record !" + odbcEX.Message.ToString();
        }
        finally
        {
            con1.Close();
        }

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }

    protected void chkLicenceType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedIndex is the lowest selected index, or -1 when nothing is checked.
        Session["LicenseType"] = chkLicenceType.SelectedIndex;
    }


    //Naviagationsetting Method Used for Three DataGridNavigator
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// The CommandArgument must be a boxed int page index. The grid is rebound from
    /// Session["dsSlab"], and the page data is saved to session.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {       
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        // Session keys are case-insensitive, so slabPgCount reads the value just stored as
        // SlabPgCount.
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        // PagesSlab is the product of the two values read back. For example, 3 pages and 10 gives
        // 30.
        Session["PagesSlab"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as dgRightNav_Command, for the left navigator.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {       
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        Session["PagesSlab"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as the other two navigator handlers, for the centre control.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {       
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        Session["PagesSlab"] = PageCount * Oldds;

    }

    /// <summary>
    /// Binds the DataSet kept in Session["dsSlab"]. With no DataMember set, the grid uses its first
    /// table. If the session entry is missing, the source is null and no rows are bound.
    /// </summary>
    private void BindGrid()
    {
        dgSchemeSlabs.DataSource = (DataSet)Session["dsSlab"];
        dgSchemeSlabs.DataBind();
    }

    /// <summary>
    /// Standard DataGrid paging: store the new index, then rebind from session.
    /// </summary>
    protected void dgSchemeSlabs_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgSchemeSlabs.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    protected void dgSchemeSlabs_SelectedIndexChanged(object sender, EventArgs e)
    {

    }



    /// <summary>
    /// Same transaction and audit sequence as btnDelete_Click, for the DeleteWhole button. It is
    /// hidden in add mode and enabled by the "Scheme - DeleteWhole" role entry.
    /// </summary>
    protected void btnDeleteWhole_Click(object sender, EventArgs e)
    {
        OdbcConnection con1 = null;
        OdbcCommand cmd = null;
        OdbcTransaction objTrans = null;
        string strSQLQuery;
        OdbcCommand cmd1 = null;
        try
        {

            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            con1 = new OdbcConnection();
            con1.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            con1.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand();
            cmd1 = new OdbcCommand();
            objTrans = con1.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cmd.Connection = con1;
            cmd.Transaction = objTrans;
            cmd1.Connection = con1;
            cmd1.Transaction = objTrans;
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

            //Audit Log
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            cmd.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);

            strSQLQuery = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "Deleted SchemeMaster Of Id " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            cmd.ExecuteNonQuery();

            strSQLQuery = "DELETE FROM Schemedetails WHERE SchemeId=?";
            valuesAfterOperation = "Deleted SchemeAreaApplicability Of SchemeId " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            cmd.ExecuteNonQuery();

            strSQLQuery = "DELETE FROM schemeslabs WHERE SchemeId=?";
            // Both detail and slab deletes record the same audit wording. Only this last text is
            // written by the final audit call.
            valuesAfterOperation = "Deleted SchemeAreaApplicability Of SchemeId " + hfSchemeid.Value;
            cmd.CommandText = strSQLQuery;
            cmd.ExecuteNonQuery();

            //Audit Log
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            objTrans.Commit();
        }

        catch (OdbcException odbcEX)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", odbcEX.ToString());
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            lblErrorMsg.Text = "Can't Delete Record !" + odbcEX.Message.ToString();
        }
        finally
        {
            con1.Close();
        }

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }


    /// <summary>
    /// View state is kept in session under the page path instead of in the form. Two windows of
    /// this page in one session share and overwrite the same entry, and a missing entry returns
    /// null.
    /// </summary>
    protected override object LoadPageStateFromPersistenceMedium()
    {
        return Session["ViewState-" + Request.Url.AbsolutePath];
    }

    /// <summary>
    /// Stores the state server-side and emits an empty __VIEWSTATE field so the form still posts
    /// that field.
    /// </summary>
    protected override void SavePageStateToPersistenceMedium(object state)
    {
        Session["ViewState-" + Request.Url.AbsolutePath] = state;
        RegisterHiddenField("__VIEWSTATE", "");
    }
    /// <summary>
    /// Picks the user's area from usermaster, falling back to Session["UserAreaID"]. It calls
    /// PopulateTree with it, then writes a script that clicks Button1. A missing UserAreaID throws
    /// on ToString.
    /// </summary>
    protected void btnLstArea_Click(object sender, EventArgs e)
    {
        string strAreaId = Session["UserAreaID"].ToString();
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        con.Open();
        OdbcCommand cmd = new OdbcCommand("select areaid from usermaster where id = ?", con);
        cmd.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? "");
        object obj = cmd.ExecuteScalar();
        if (obj != null && obj != DBNull.Value)
        {
            strAreaId = obj.ToString();
        }
        con.Close();
        Session["ErrorPosition"] = "Before  PopulateTree()";
        PopulateTree(strAreaId);
        string scriptString = "<script language=JavaScript>document.getElementById('Button1').click();</script>";
        Response.Write(scriptString);
    }
    public void PopulateTree(string parentID)
    {
    }
    /// <summary>
    /// Fills a node of the area tree on demand. fnGetTreeAreaChildren returns descendants of the
    /// node's value, and the parentcode filter keeps only its direct children. Fill opens and
    /// closes the connection itself.
    /// </summary>
    protected void tvArea_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode node = e.Node;
        string parentID = node.Value;
        DataTable myDataTable = new DataTable();
        DataSet myDataSet = new DataSet();

        OdbcConnection myConnection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";


        OdbcDataAdapter myAdap;
        myAdap = new OdbcDataAdapter("select AREALEVEL,PARENTCODE,AREACODE,AREANAME from dbo.fnGetTreeAreaChildren(?) where parentcode = ?", myConnection);
        myAdap.SelectCommand.Parameters.AddWithValue("@parentID", parentID ?? "");
        myAdap.SelectCommand.Parameters.AddWithValue("@parentcode", parentID ?? "");
        Session["ErrorPosition"] = "After  adptAreaTree object";
        myAdap.Fill(myDataSet, "AreaTree");
        myDataTable = myDataSet.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";

        foreach (DataRow row in myDataTable.Rows)
        {
            int intLevel = Convert.ToInt32(row["AREALEVEL"]);
            string strParentID = Convert.ToString(row["PARENTCODE"]);
            string strNodeId = Convert.ToString(row["AREACODE"]);
            string strNodeName = Convert.ToString(row["AREANAME"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            // Each child uses the area name as text and the area code as value, and is added
            // collapsed so it can be expanded later.
            TreeNode t = new TreeNode(strNodeName, strNodeId);
            intLevel--;
            node.ChildNodes.Add(t);
            Session["ErrorPosition"] = "After  Childrean node object";
            t.Collapse();
        }
    }

    protected void Button1_Click(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Builds tvBrand from one UNION query. Level 0 is the Brand root, level 1 holds brand
    /// subgroups, and level 2 holds items with bottlepercase above 1. Items below 1 go under a
    /// synthetic "Draught Beer" node with id 'db'+subgroupid at level 2, as level 3 children. Items
    /// with bottlepercase exactly 1 appear nowhere.
    /// </summary>
    public void populateTree()
    {
        DataTable myDataTable = new DataTable();
        Hashtable hashSubGroupNodes = new Hashtable();
        DataSet myDataSet = new DataSet();
        string strQuery1 = "";

        OdbcConnection myConnection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";

        strQuery1 = "select '0' as parentid,0 as level,'000000000000000' as id, 'Brand' as name union select '000000000000000' as parentid,1 as level,id, name from subgroupmaster where groupid = 'brand' and id in(select distinct subgroupid from itemdetails where groupid = 'brand') union select subgroupid as parentid,2 as level,id,name from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase > 1 union ";
        strQuery1 = strQuery1 + "select distinct subgroupid as parentid,2 as level,'db'+subgroupid as id,'Draught Beer' from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase < 1  union ";
        strQuery1 = strQuery1 + "select 'db'+subgroupid as parentid,3 as level,id,name from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase < 1";

        OdbcDataAdapter myAdap = new OdbcDataAdapter(strQuery1, myConnection);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        myAdap.Fill(myDataSet, "AreaTree");
        myDataTable = myDataSet.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow row in myDataTable.Rows)
        {

            int intLevel = Convert.ToInt32(row["level"]);
            string strParentID = Convert.ToString(row["parentid"]);
            string strNodeId = Convert.ToString(row["id"]);
            string strNodeName = Convert.ToString(row["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode t = new TreeNode(strNodeName, strNodeId);
            // Nodes are keyed by level plus id, so the same id at different levels does not
            // collide. Hashtable.Add throws ArgumentException if the same level and id come back
            // twice.
            hashSubGroupNodes.Add(intLevel.ToString()+strNodeId, t);
            // The first row is assumed to be the root. Every later row is hung under the node
            // keyed by its level minus one plus its parent id.
            if (tvBrand.Nodes.Count == 0)
            {
                tvBrand.Nodes.Add(t);
                Session["ErrorPosition"] = "After  Add node object";
                // The root carries no checkbox, so it never appears in CheckedNodes.
                t.ShowCheckBox = false;
            }
            else
            {
                intLevel--;
                ((TreeNode)hashSubGroupNodes[intLevel.ToString()+strParentID]).ChildNodes.Add(t);
                Session["ErrorPosition"] = "After  Childrean node object";
                t.Collapse();
            }
        }
    }
    /// <summary>
    /// Depth-first search for leaves whose value equals searchstring. It checks each match and
    /// expands the node that holds it.
    /// </summary>
    private void FindChildNodes(TreeNode trNode,string searchstring)
    {
        try
        {
            bool boolparent = false;
            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {
                TreeNode node = trNode.ChildNodes[i];
                if (node.ChildNodes.Count == 0)
                {
                    if (node.Value == searchstring)
                    {
                        node.Checked = true;
                        boolparent = true;
                    }
                }
                else
                {
                    FindChildNodes(node,searchstring);
                }
            }
            if (boolparent)
            {
                trNode.Expand();
                // A matching parent at depth 2 is a Draught Beer node, so its brand subgroup at
                // depth 1 is expanded too.
                if (trNode.Depth == 2)
                {
                    trNode.Parent.Expand();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Reloads the slab grid for hfSchemeid with the same two queries as Page_Load, but without the
    /// name filter. Called directly after a save in btnAdd_Click.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        DataSet ds = new DataSet();

        conn = new OdbcConnection(strConn);
        conn.Open();

        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,ItemMaster.name as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=itemmaster.id and ItemMaster.Id in (select ItemId from branchdivisionitem where divisionid in (select distinct divisionid from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))) and Branchid in (select BranchId from UserMaster where Id in((select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))))) and SCHEMEMASTER.id='" + EscapeSql(hfSchemeid.Value) + "'";
        OdbcDataAdapter Adapter = new OdbcDataAdapter(whereClauseSlab, conn);
        Adapter.SelectCommand.CommandTimeout = 0;
        Adapter.Fill(ds, "SCHEMESLABS");

        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid='0' and SCHEMEMASTER.id='" + EscapeSql(hfSchemeid.Value) + "'";
        Adapter = new OdbcDataAdapter(whereClauseSlab, conn);
        Adapter.SelectCommand.CommandTimeout = 0;
        Adapter.Fill(ds, "SCHEMESLABS");

        DataView dv = new DataView();
        dv = ds.Tables["SCHEMESLABS"].DefaultView;
        dv.Sort = "ID";

        dgSchemeSlabs.CurrentPageIndex = 0;
        dgSchemeSlabs.DataSource = dv;
        dgSchemeSlabs.DataBind();
        if (dgSchemeSlabs.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        conn.Close();

    }
    /// <summary>
    /// Adds the autocomplete choice to lstCustomer, taking the id from hdfCustomerid. ListItem
    /// equality compares both Text and Value, so an identical entry is not added twice.
    /// </summary>
    protected void btnAddCustomer_Click(object sender, EventArgs e)
    {
        ListItem item = new ListItem();
        item.Text = txtCustomerName.Text;
        item.Value = hdfCustomerid.Value;
        if (!lstCustomer.Items.Contains(item))
        {
            lstCustomer.Items.Add(item);
        }
        txtCustomerName.Text = "";
    }
    /// <summary>
    /// Removes the currently selected customer from the list.
    /// </summary>
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        ListItem item = new ListItem();
        item = lstCustomer.SelectedItem;
        lstCustomer.Items.Remove(item);
    }
    /// <summary>
    /// Saves changes to the scheme in hfSchemeid, always with mode '1'. When hfEdit is not "1",
    /// meaning btnEditScheme_Click was never pressed, it only refreshes the opener and closes. On
    /// success it does the same after saving.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string schemeid = "";
        string str = "0";
        char mode = '0';
        HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
        mode = '1';
        str = hfSchemeid.Value;
        try
        {
            string[] strbrand = null;
            string[] sLicenceType = null;
            string[] sCustomer = null;
            int i = 0,j=0;

            DateTime dt = DateTime.Today;

            if (hfEdit.Value == "1")
            {

                // The exclusivity check runs before the SchemeArray check here, the reverse of
                // btnAdd_Click. There is no lifting or free quantity check in this path.
                if (lstCustomer.Items.Count > 0 && chkLicenceType.SelectedIndex != -1)
                {
                    lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
                    return;
                }
                
                if (Session["SchemeArray"] == null)
                {
                    lblErrorMsg.Text = "Add generation rate";
                    return;
                }

                if (tvBrand.CheckedNodes.Count > 0)
                {
                    if (chkLicenceType.SelectedIndex != -1 || lstCustomer.Items.Count > 0)
                    {
                        bool statusFormDate = true, statusToDate = true;
                        if (lblFromDt.Text.Length == 11)
                        {
                            statusFormDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            statusFormDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");
                        if (lblToDt.Text.Length == 11)
                        {
                            statusToDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            statusToDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");

                        if (statusFormDate)
                        {
                            if (statusToDate)
                            {
                                DateTime frmDate = new DateTime(), toDate = new DateTime();
                                frmDate = Convert.ToDateTime(lblFromDt.Text);
                                toDate = Convert.ToDateTime(lblToDt.Text);
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");
                                if (toDate >= frmDate)
                                {
                                    Dictionary<string, string> dictBrand = new Dictionary<string, string>();
                                    dictBrand = (Dictionary<string, string>)Session["SchemeArray"];
                                    // Only leaves go into strbrand, and j counts leaves without a
                                    // generation rate. One such leaf blocks the update.
                                    strbrand = new string[tvBrand.CheckedNodes.Count];
                                    if (tvBrand.CheckedNodes.Count > 0)
                                    {
                                        i = 0;
                                        foreach (TreeNode node in tvBrand.CheckedNodes)
                                        {
                                            if (node.ChildNodes.Count == 0)
                                            {
                                                strbrand[i++] = node.Value;
                                                if (!dictBrand.ContainsKey(node.Value))
                                                    j++;
                                            }
                                        }
                                    }
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                                    if (j == 0)
                                    {

                                        i = 0;
                                        sLicenceType = new string[chkLicenceType.Items.Count];
                                        foreach (ListItem item in chkLicenceType.Items)
                                        {
                                            if (item.Selected == true)
                                            {
                                                sLicenceType[i++] = item.Value;
                                            }
                                        }
                                        i = 0;
                                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                                        sCustomer = new string[lstCustomer.Items.Count];
                                        foreach (ListItem item in lstCustomer.Items)
                                        {
                                            sCustomer[i++] = item.Value;
                                        }
                                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");
                                        custObj.UpdateSchemeMasterBRINELIN(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), sLicenceType, dictBrand, strbrand, sCustomer, mode, loginStatus, txtAreaID.Text, chkGroupApplicability.Checked, out schemeid);
                                        hfSchemeid.Value = schemeid;

                                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                                        return;
                                    }
                                    else
                                    {
                                        lblErrorMsg.Text = "Please Insert Generation Rate.";
                                        return;
                                    }

                                }
                                else
                                {
                                    lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                                    return;
                                }
                            }
                        }
                        lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                        return;
                    }
                }
                lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + "," + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected";
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();} </script>");
                Response.Write("<script language='javascript'> {self.window.close();} </script>");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
        }
    }
    /// <summary>
    /// Unlocks both panels for editing and marks the form as edited, which btnUpdate_Click requires
    /// before it saves.
    /// </summary>
    protected void btnEditScheme_Click(object sender, EventArgs e)
    {
        pnlSchemeDetails.Enabled = true;
        pnlSchemeMaster.Enabled = true;
        btnEditScheme.Enabled = false;
        hfEdit.Value = "1";
    }
    /// <summary>
    /// Records the checked item leaves and makes sure Session["SchemeArray"] holds generation rates
    /// for an existing scheme. It then opens AddGenerationRate.aspx in a popup.
    /// </summary>
    protected void btnAddRate_Click(object sender, EventArgs e)
    {
        string[] strResult = null;
        string schemeid = "";
        string code = "";
        string strItem = "";
        string strRate = "";


        if (Request.QueryString["id"] != "")
        {
            schemeid = Request.QueryString["id"];
        }

        strResult = new string[tvBrand.CheckedNodes.Count];

        if (tvBrand.CheckedNodes.Count > 0)
        {
            i = 0;

            foreach (TreeNode node in tvBrand.CheckedNodes)
            {
                if (node.ChildNodes.Count == 0)
                {
                    strResult[i++] = node.Value;
                    // Builds a quoted list. For example, leaves A and B give 'A','B' once the
                    // trailing comma is cut below.
                    code = code + "'" + node.Value + "',";
                }
            }
        }
        if (code.Length > 0) code = code.Substring(0, code.Length - 1);

        Session["SelectedItem"] = code;

        // Seeds the dictionary from stored values only when editing an existing scheme and none is
        // in session yet, so rates entered earlier in the session are kept.
        if (schemeid != "" && Session["SchemeArray"] == null)
        {
            // con was closed at the end of Page_Load, so it has to be reopened here.
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            OdbcCommand Cmd = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='ITEM'", con);
            Cmd.Parameters.AddWithValue("@schemeid", schemeid ?? "");
            // The cast gives null when no ITEM row exists, and the Split below then throws
            // NullReferenceException.
            strItem = (string)Cmd.ExecuteScalar();
            OdbcCommand Cmd1 = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='GENERATIONRATE'", con);
            Cmd1.Parameters.AddWithValue("@schemeid", schemeid ?? "");
            object obj = Cmd1.ExecuteScalar();
            if (obj != null && obj != DBNull.Value)
            {
                strRate = obj.ToString();
            }
            con.Close();

            string[] strItems = strItem.Split(',');
            string[] strRates = strRate.Split(',');
            Dictionary<string, string> dictSchemeArray = new Dictionary<string, string>();
            // Items and rates are paired by position only when both lists have the same count. For
            // example, 'A','B' with 5,7 gives A to 5 and B to 7. Substring strips the surrounding
            // quotes. Unequal counts leave the dictionary empty, and a repeated item id makes Add
            // throw.
            for (int k = 0; k < strItems.Length; k++)
            {
                if (strRates.Length == strItems.Length)
                    dictSchemeArray.Add(strItems[k].Substring(1, strItems[k].Length - 2), strRates[k].ToString());
            }
            Session["SchemeArray"] = dictSchemeArray;
        }
        {
            // The block always runs, so the popup opens whether or not the dictionary was seeded.
            string newWin = "AddGenerationRate.aspx";
            ClientScript.RegisterStartupScript(this.GetType(), "newWindow", String.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", newWin));
        }
    }
    /// <summary>
    /// Renames header columns 3 and 4 using the item label, so the grid must keep free item name
    /// and free quantity at those positions.
    /// </summary>
    protected void dgSchemeSlabs_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if(e.Item.ItemType == ListItemType.Header)
        {
            e.Item.Cells[3].Text = "Free "+lblItem.Text.Substring(0,lblItem.Text.Length-2)+" Name";
            e.Item.Cells[4].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Quantity";
        }
    }
}
