/*
 * Shows one scheme in a pop-up window, lets the user add or edit it, and lets the user delete it.
 * The query string "id" chooses the mode. With an id, Page_Load reads the master row, the slab
 * rows and the comma-separated SCHEMEDETAILS values, then checks matching nodes in the brand and
 * customer-group trees built by populateTree. btnAdd_Click and btnUpdate_Click validate the
 * selections and dates, pack the checked tree nodes and list items into arrays, and hand them to
 * custObj.UpdateSchemeMasterTORNEVIO. The two delete handlers remove the master, detail and slab
 * rows in one transaction. View state lives in Session, and a per-login role XML enables the slab
 * and delete buttons.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Data.Common;
using AjaxControlToolkit;
using Smile.net;
using System.Security.Cryptography;

/// <summary>
/// Pupose:     To Details of the Scheme.
/// </summary>

public partial class SchemeDetails_TORNEVIO : System.Web.UI.Page
{
    //Declaration
    Boolean loginStatus;
    /// <summary>
    /// Connection string read from the "connectionstring" app setting; Page_Load and Button2_Click
    /// both assign it before use.
    /// </summary>
    string strConn;
    string strQuery;
    OdbcCommand cm;
    OdbcDataReader rdr;
    /// <summary>
    /// Oldds and PageCount are filled by the three navigator command handlers, and their product
    /// goes into Session["PagesSlab"].
    /// </summary>
    int Oldds;
    int PageCount;
    OdbcCommand cmdSlabRecord;
    /// <summary>
    /// Page-level connection opened at the start of every Page_Load, postbacks included, and reused
    /// by the edit-mode queries there.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Second connection used for the slab queries and the brand item lookup, so a reader on con
    /// can stay open while these run.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Static field, so it is shared by every request to this page in the application. The shown
    /// code only reads it, passing it to UpdateSchemeMasterTORNEVIO.
    /// </summary>
    static string uid = "";
    /// <summary>
    /// Copied from Session in Page_Load. strLoginId is spliced into SQL text and into the role XML
    /// file name.
    /// </summary>
    string strLoginId, strUserId, strAreaId;
    GenClass cmGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Audit texts passed to AddToAuditLog by the delete handlers. valuesAfterOperation is
    /// overwritten before each delete statement.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    CustomerClass custObj = new CustomerClass();
    Report Move = new Report();
    private string[] multiAreas;
    int i;
    /// <summary>
    /// Holds the most recently built slab SQL text. After the edit branch of Page_Load it contains
    /// the second (free item id '0') query, which is what custObj.Search receives.
    /// </summary>
    string whereClauseSlab = "";
   
    
    ///<summary>
    ///   Purpose : To Display list of Scheme Details
    ///   OutPut  :• List of Scheme Details is obtained.
    ///</summary>

    protected void Page_Load(object sender, EventArgs e)
    {
        // Opened here unconditionally; the edit branch closes and reopens it, and every other path
        // leaves it open to the end of the request.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);
        con.Open();
        // A direct cast, so a missing session key gives null rather than an exception; a
        // non-string value would throw InvalidCastException.
        strUserId = (string)Session["UserId"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // '**Set Readonly properties

        txtAreaName.Attributes.Add("readonly", "readonly");

        // ** Add context key to autocomplete extender
        aceCustomerName.ContextKey = txtAreaID.Text;

        // Hooks the client-side checklic() handler to the "all licence types" checkbox, so
        // toggling it is handled in the browser.
        chkAllLICType.Attributes["onclick"] = "checklic();";
        //To reset Error Label Test

        lblErrorMsg.Text = "";

        // Everything below runs only on the first GET; on postbacks the controls keep their state
        // through the session-backed view state.
        if (!this.Page.IsPostBack)
        {
            // To Set Focus on SchemeName

            txtName.Focus();
            // Label captions come from cmGen.getLabelName. Later code drops their last two
            // characters with Substring(0, Length - 2), so each caption needs at least two
            // characters or Substring throws ArgumentOutOfRangeException.
            lblItem.Text = cmGen.getLabelName("ITEM");
            lblLicType.Text = cmGen.getLabelName("LICENCETYPE");
            lblCustomer.Text = cmGen.getLabelName("PARTY");
            lblCustomerGroup.Text = cmGen.getLabelName("CUSTOMERGROUP");
            // Builds "All " plus the licence-type caption minus its last two characters; a
            // 12-character caption contributes its first 10.
            chkAllLICType.Text = "All " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
            twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";

            // Must run before the edit branch: ddlScheme.SelectedValue and the licence checkbox
            // selection below only work on items that already exist.
            fillCombo();

            // Trees are built first so the edit branch can find and check nodes by value.
            populateTree();

            //' To Store the SchemeId in HiddenField

            hfSchemeid.Value = Request.QueryString["id"];
            // Client-side OnTreeClick handles checkbox clicks in both trees without a postback.
            tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");
            tvCustomerGroup.Attributes.Add("onclick", "OnTreeClick(event)");
            //' Checking of Mode is Edit or Add
            if (Request.QueryString["id"] != "")
            {
                //'If Mode=Edit then frmdata is Fill with the Selected Record
                txtName.Visible = true;
                // QueryString returns null for a missing key, and null also differs from "", so
                // only an explicit empty id reaches the add branch.
                btnAddSlab.Disabled = false;
                lblHeading.Visible = true;
                uplSchemeSlan.Visible = true;
                btnUpdate.Visible = true;
                btnEditScheme.Visible = true;
                btnAdd.Visible = false;
                // Both panels stay read-only until btnEditScheme_Click enables them and sets
                // hfEdit.
                pnlSchemeDetails.Enabled = false;
                pnlSchemeMaster.Enabled = false;
                try
                {
                    // ErrorLocation and ErrorPosition are breadcrumbs in Session recording how far
                    // the handler got.
                    Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, Page_load Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    Session["ErrorPosition"] = "After OdbcConnection Open";
                    OdbcCommand cmd = new OdbcCommand();
                    cmd.Connection = con;

                    // CONVERT style 106 returns the dates as day, abbreviated month and four-digit
                    // year separated by spaces, which DateTime.Parse reads below.
                    cmd.CommandText = "SELECT Schememaster.Name,schememaster.ParentScheme, Convert(varchar,Schememaster.FromDate,106) As FromDate, Convert(varchar,Schememaster.ToDate,106) As ToDate, Schememaster.SchemeArea,Schememaster.GroupApplicable,schememaster.Groupavg FROM SCHEMEMASTER where Schememaster.Id = ?";
                    // ODBC binds "?" markers by position, so the "@id" name is ignored and only
                    // the order of AddWithValue calls matters.
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    OdbcDataReader dr = cmd.ExecuteReader();

                    Session["ErrorPosition"] = "After ExecuteReader";
                    // Only the first row is read. With no matching row, the whole block below,
                    // including the slab grid and Session["dsSlab"], is skipped.
                    if (dr.Read())
                    {
                        //Display the Selected Data

                        if (dr["Name"] != System.DBNull.Value)
                        {
                            txtName.Text = dr["Name"].ToString();
                        }
                        // Skipped for empty strings as well as NULL. A non-empty value must match
                        // an item that fillCombo loaded into ddlScheme.
                        if (dr["ParentScheme"] != System.DBNull.Value && dr["ParentScheme"].ToString() != "")
                        {
                            ddlScheme.SelectedValue = dr["ParentScheme"].ToString();
                        }
                        if (dr["FromDate"] != System.DBNull.Value)
                        {

                            // Reformatted to dd-MMM-yyyy, an 11-character string; btnAdd_Click and
                            // btnUpdate_Click test for exactly that length.
                            lblFromDt.Text = DateTime.Parse(dr["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        }
                        if (dr["ToDate"] != System.DBNull.Value)
                        {
                            lblToDt.Text = DateTime.Parse(dr["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                        }
                        if (dr["GroupApplicable"] != System.DBNull.Value)
                        {
                            // Convert.ToBoolean on a string accepts only "True" or "False", in any
                            // letter case.
                            chkGroupApplicability.Checked = Convert.ToBoolean(dr["GroupApplicable"].ToString());
                        }
                        if (dr["Groupavg"] != System.DBNull.Value)
                        {
                            chkAvgGrp.Checked = Convert.ToBoolean(dr["Groupavg"].ToString());
                        }

                        // A fresh connection is opened here while dr is still open on con.
                        DataSet ds = new DataSet();
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        // First slab query: slabs whose free item belongs to a division and branch
                        // of the users returned by fnGetUserChildren for this login. The second
                        // "?" takes the scheme name; without wildcards the LIKE acts as an
                        // equality match.
                        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,ItemMaster.name as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=itemmaster.id and ItemMaster.Id in (select ItemId from branchdivisionitem where divisionid in (select distinct divisionid from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren ('" + strLoginId + "'))) and Branchid in (select BranchId from UserMaster where Id in((select usercode from fnGetUserChildren ('" + strLoginId + "'))))) and SCHEMEMASTER.id=? and SCHEMEMASTER.name Like ?";
                        OdbcDataAdapter adp = new OdbcDataAdapter(whereClauseSlab, conn);
                        adp.SelectCommand.CommandTimeout = 0;
                        adp.SelectCommand.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                        adp.SelectCommand.Parameters.AddWithValue("@name", txtName.Text);
                        // Both queries fill the same "SCHEMESLABS" table, so the second one
                        // appends the slabs with no free item to those found here.
                        adp.Fill(ds, "SCHEMESLABS");
                        // Same columns, but for slabs whose free item id is '0', with an empty
                        // FreeItemName. The id and name are spliced into the SQL with single
                        // quotes doubled.
                        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid='0' and SCHEMEMASTER.id='" + Convert.ToString(Request.QueryString["id"]).Replace("'", "''") + "' and SCHEMEMASTER.name Like '" + txtName.Text.Replace("'", "''") + "'";
                        adp = new OdbcDataAdapter(whereClauseSlab, conn);
                        adp.SelectCommand.CommandTimeout = 0;
                        adp.Fill(ds, "SCHEMESLABS");

                        DataView dv = new DataView();
                        dv = ds.Tables["SCHEMESLABS"].DefaultView;
                        // Sorting on ID interleaves the two appended result sets into slab order.
                        dv.Sort = "ID";

                        // Resets to page 0 so a page index kept from view state cannot point past
                        // the new data.
                        dgSchemeSlabs.CurrentPageIndex = 0;
                        dgSchemeSlabs.DataSource = dv;

                        dgSchemeSlabs.DataBind();

                        // Navigator links are shown only when the first page has rows.
                        if (dgSchemeSlabs.Items.Count != 0)
                        {
                            navigatorSetting(true);
                        }
                        else
                        {
                            navigatorSetting(false);
                        }

                        //' Get the Scheme Area
                        if (dr["SchemeArea"] != System.DBNull.Value)
                        {
                            // The stored area id goes into the read-only txtAreaID, and its name
                            // is looked up in SUBGROUPMASTER for display.
                            txtAreaID.Text = dr["SchemeArea"].ToString();
                            OdbcCommand cmdSchemeAreaID = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                            cmdSchemeAreaID.Parameters.AddWithValue("@id", txtAreaID.Text);
                            object objSchemeArea = cmdSchemeAreaID.ExecuteScalar();

                            if (objSchemeArea != null && objSchemeArea != System.DBNull.Value)
                            {
                                txtAreaName.Text = objSchemeArea.ToString();
                            }
                        }

                        // Caches a DataSet for paging; BindGrid binds it on navigator clicks. It
                        // is built from whereClauseSlab as it stands now, the free-item '0' query
                        // only.
                        Session["dsSlab"] = custObj.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClauseSlab);
                    }

                    cmd.Dispose();
                    // Closing con also ends the reader dr; con is reopened at once for the
                    // SCHEMEDETAILS lookups.
                    con.Close();

                    btnDeleteWhole.Visible = true;
                    // The mode label shows the scheme name in edit mode, against "Add: New " in
                    // add mode.
                    lblMode.Text = txtName.Text;


                    con.Open();
                    //To Display LicenceType
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='LICENCETYPE' AND SCHEMEID = ?";
                    // CONTROLVALUE holds a comma-separated list whose entries may be wrapped in
                    // single quotes; quotes are stripped before comparing with item values.
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    object objLicType = cmd.ExecuteScalar();
                    string[] strLicType = null;


                    if (objLicType != null && objLicType != System.DBNull.Value)
                    {
                        strLicType = objLicType.ToString().Split(',');
                        // Checks each stored value against every checkbox item. For "'A','B'" the
                        // split gives "'A'" and "'B'", which compare as A and B.
                        for (int i = 0; i < strLicType.Length; i++)
                        {
                            foreach (ListItem itm in chkLicenceType.Items)
                            {
                                if (itm.Value == strLicType[i].Replace("'", ""))
                                {
                                    // Selects the matching item in place; IndexOf returns the
                                    // position of the same item found in the loop.
                                    chkLicenceType.Items[chkLicenceType.Items.IndexOf(itm)].Selected = true;
                                }
                            }
                        }


                    }

                    //To Display item
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    // Stored item ids are matched against tree leaves; FindChildNodes walks below
                    // the root and checks every leaf with that value.
                    object objItem = cmd.ExecuteScalar();
                    string[] strItem = null;
                    if (objItem != null && objItem != System.DBNull.Value)
                    {
                        strItem = objItem.ToString().Split(',');
                        for (int i = 0; i < strItem.Length; i++)
                        {
                            int t = tvBrand.Nodes.Count;
                            for (int n = 0; n < tvBrand.Nodes.Count; n++)
                            {
                                TreeNode tnParent = tvBrand.Nodes[n];
                                // tvBrand has a single root ("Brand"), so in practice every value
                                // goes through FindChildNodes.
                                if (tnParent.ChildNodes.Count > 0)
                                {
                                    FindChildNodes(tnParent, strItem[i].Replace("'", ""));
                                }
                                else
                                {
                                    if (tnParent.Value != strItem[i].Replace("'", ""))
                                        tnParent.Checked = true;
                                }

                            }

                        }
                    }

                    //For Display Brand and stock Items
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='Brand' AND SCHEMEID = ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    object objBrand = cmd.ExecuteScalar();
                    strItem = null;
                    if (objBrand != null && objBrand != System.DBNull.Value)
                    {
                        DataSet dsItem = new DataSet();
                        conn = new OdbcConnection(strConn);
                        conn.Open();
                        // The stored brand value is spliced into the IN list as is, so it must
                        // already be a valid comma-separated SQL list.
                        whereClauseSlab = "select ItemId from PItem where BRANDID in (" + objBrand + ")";

                        OdbcDataAdapter adp = new OdbcDataAdapter(whereClauseSlab, conn);
                        adp.SelectCommand.CommandTimeout = 0;
                        adp.Fill(dsItem, "ITEMID");
                        string Itemlist = "";
                        // Joins the item ids with "','" between them; the final quotes come next.
                        // Rows 11, 12, 13 give 11','12','13.
                        for (int ictr = 0; ictr < dsItem.Tables["ITEMID"].Rows.Count; ictr++)
                        {
                            Itemlist = Itemlist + dsItem.Tables["ITEMID"].Rows[ictr]["ItemId"].ToString();
                            if (ictr < dsItem.Tables["ITEMID"].Rows.Count - 1)
                                Itemlist = Itemlist + "','";
                            else
                                Itemlist = Itemlist + string.Empty;
                        }
                        // Wraps the list in quotes. 11','12','13 becomes '11','12','13', which
                        // splits into three quoted ids. With no rows the result is '', one empty
                        // value.
                        Itemlist = "'" + Itemlist + "'";
                        strItem = Itemlist.ToString().Split(',');
                        // Checks every item leaf belonging to the stored brands, so brand-level
                        // schemes show their items ticked.
                        for (int i = 0; i < strItem.Length; i++)
                        {
                            int t = tvBrand.Nodes.Count;
                            for (int n = 0; n < tvBrand.Nodes.Count; n++)
                            {
                                TreeNode tnParent = tvBrand.Nodes[n];
                                if (tnParent.ChildNodes.Count > 0)
                                {
                                    FindChildNodes(tnParent, strItem[i].Replace("'", ""));
                                }
                                else
                                {
                                    if (tnParent.Value != strItem[i].Replace("'", ""))
                                        tnParent.Checked = true;
                                }

                            }

                        }
                        // Then checks the brand nodes themselves. FindParentNodes only looks at
                        // the root's direct children, the level-1 brand nodes.
                        strItem = objBrand.ToString().Split(',');
                        for (int i = 0; i < strItem.Length; i++)
                        {
                            int t = tvBrand.Nodes.Count;
                            for (int n = 0; n < tvBrand.Nodes.Count; n++)
                            {
                                TreeNode tnParent = tvBrand.Nodes[n];
                                if (tnParent.ChildNodes.Count > 0)
                                {
                                    FindParentNodes(tnParent, strItem[i].Replace("'", ""));
                                }
                                else
                                {
                                    if (tnParent.Value != strItem[i].Replace("'", ""))
                                        tnParent.Checked = true;
                                }

                            }

                        }
                    }

                    //To Display CustomerGroup
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMERGROUP' AND SCHEMEID = ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    object objCustomerGroup = cmd.ExecuteScalar();
                    string[] strCustomerGroup = null;
                    // Customer-group values are matched against leaves of tvCustomerGroup, which
                    // are the level-2 group nodes under the two fixed party nodes.
                    if (objCustomerGroup != null && objCustomerGroup != System.DBNull.Value)
                    {
                        strCustomerGroup = objCustomerGroup.ToString().Split(',');
                        for (int i = 0; i < strCustomerGroup.Length; i++)
                        {
                            int m = tvCustomerGroup.Nodes.Count;
                            for (int n = 0; n < tvCustomerGroup.Nodes.Count; n++)
                            {
                                TreeNode tnParent = tvCustomerGroup.Nodes[n];
                                if (tnParent.ChildNodes.Count > 0)
                                {
                                    FindChildNodes(tnParent, strCustomerGroup[i].Replace("'", ""));
                                }
                                else
                                {
                                    if (tnParent.Value != strCustomerGroup[i].Replace("'", ""))
                                        tnParent.Checked = true;
                                }

                            }
                        }

                    }

                    //To Display Retailer

                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMER' AND SCHEMEID = ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    object objRet = cmd.ExecuteScalar();
                    string[] strRet = null;
                    if (objRet != null && objRet != System.DBNull.Value)
                    {
                        // Stored customer ids are spliced into the IN list. Each list entry shows
                        // the trimmed party name, a comma and the area, with customerid as the
                        // value.
                        strQuery = "SELECT RTRIM(PARTY)+','+AREA as Name ,customerid as id FROM pcustomer where customerid in(" + objRet.ToString() + ")";
                        OdbcDataAdapter adprt = new OdbcDataAdapter(strQuery, con);

                        DataSet dsRetailerName = new DataSet();
                        adprt.Fill(dsRetailerName);
                        lstCustomer.DataSource = dsRetailerName.Tables[0];
                        lstCustomer.DataTextField = "Name";
                        lstCustomer.DataValueField = "id";
                        // Rebinding replaces any items in lstCustomer with the scheme's stored
                        // customers.
                        lstCustomer.DataBind();

                    }

                    txtAreaID.Attributes.Add("readonly", "readonly");
                    // Written straight to the response before the page markup, so the browser runs
                    // it while loading and resizes the pop-up.
                    Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(950,650); }</script>"); ;
                }
                catch (OdbcException ex)
                {
                    // Only OdbcException is caught and logged; other exception types leave
                    // Page_Load unhandled.
                    exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", ex.ToString());
                }
            }
            else
            {
                //'If Mode=Add then all field are Blank
                txtName.Visible = true;
                btnDeleteWhole.Visible = false;
                lblMode.Text = "Add: New ";
                // No slabs exist in add mode, so the navigator and the slab panel are hidden.
                navigatorSetting(false);
                lblHeading.Visible = false;
                uplSchemeSlan.Visible = false;
            }
        }
        else
        {

            // Session["Return"] is a one-shot signal: when true, the lists are refilled and the
            // flag is cleared so it fires once.
            if (Session["Return"] != null)
            {
                if ((bool)Session["Return"] == true)
                {
                    fillCombo();

                    Session["Return"] = null;

                }
            }
        }


        // Loaded on every request from treeimgs, under a file name built from the login id; the
        // file must exist or loading throws.
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

        // Whitespace-only text is dropped, and with XmlResolver null no external resources are
        // fetched while reading.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;


        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(reader);
        reader.Close();

        XmlNode root = xmldoc.DocumentElement;

        // Flattens the text of every node in the role document into lbNodes, which the switch
        // below scans for permission names.
        AddWithChildren(root, 1);

        // Only two permission strings matter here: "Scheme - AddSlab" enables the add-slab button
        // and "Scheme - DeleteWhole" enables the delete button.
        foreach (ListItem it in lbNodes.Items)
        {
            switch (it.ToString())
            {
                case "Scheme - AddSlab":
                    btnAddSlab.Disabled = false;
                    break;
                case "Scheme - DeleteWhole":
                    btnDeleteWhole.Enabled = true;
                    break;
            }
        }



        //Prevent backward after logout
        Response.Buffer = true;
        // An expiry in the past, zero minutes and no-cache keep the browser from showing a cached
        // copy with the back button after logout.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";

    }




    /// <summary>
    /// Depth-first walk of the XML tree. Each node with a non-null Value (text and similar nodes;
    /// elements have null) is added to lbNodes in document order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string s = xnod.Value;
        if (s != null)
        {
            s = s.ToString();
            lbNodes.Items.Add(s);

        }


        // Only elements are descended into. Attributes are not in ChildNodes, so attribute values
        // are never listed.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                // Walks the children through NextSibling, recursing into each before moving to the
                // next.
                for (xnodWorking = xnod.FirstChild; (xnodWorking != null); xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);

                }

            }

        }


    }

    /// <summary>
    ///   Pupose  :To Fill the DropDown Lists
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown ";
        try
        {
            DataSet dsArea = new DataSet();
            // The second argument is a table name with a WHERE clause appended. It limits licence
            // types to those used by customers of the users under this login.
            dsArea = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where id in (select subgroupid from customerdetails where groupid ='LICENCETYPE' and customerid in(select customerid from customerdivisionsalesman where userid in(select usercode from fngetuserchildren('" + strLoginId + "')))) order by subgroupmaster.name");
            chkLicenceType.DataSource = dsArea;
            chkLicenceType.DataTextField = "Name";
            chkLicenceType.DataValueField = "id";
            chkLicenceType.DataBind();
            // The licence-type DataSet is also kept in Session["dsUserLicType"].
            Session["dsUserLicType"] = dsArea;


            DataSet dsAssignRet1 = new DataSet();
            dsAssignRet1 = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "Schememaster");
            ddlScheme.DataSource = dsAssignRet1;
            ddlScheme.DataTextField = "Name";
            ddlScheme.DataValueField = "id";
            ddlScheme.DataBind();
            // Inserted after binding, so index 0 is the placeholder; both save handlers treat
            // SelectedIndex 0 as "no parent scheme".
            ddlScheme.Items.Insert(0, "Select Scheme");

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, FillCombo Function", ex.ToString());
        }
    }


    ///<summary>
    ///   Pupose  :To Show/Hide Controls depending on mode
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // strId1 receives the scheme id from UpdateSchemeMasterTORNEVIO. Pid "0" and mode '0' are
        // sent when the query string id is empty.
        string strId1 = "";
        string Pid = "0";
        char mode = '0';

        HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";

        // QueryString keys are case-insensitive, so "Id" reads the same value as "id" in
        // Page_Load; a missing key gives null, which also takes this branch.
        if (Request.QueryString["Id"] != "")
        {
            mode = '1';
            Pid = Request.QueryString["Id"];
        }

        try
        {
            string[] strBrand = null;
            string[] strStock = null;
            string[] strLicenceType = null;
            string[] strRetailer = null;
            string[] strCustomerGroup = null;
            int lngcnt = 0;
            int flag = 0;

            //To check Customer selected
            if (lstCustomer.Items.Count > 0)
            {
                // Customers are exclusive: with any customer listed, a licence type or customer
                // group selection rejects the save.
                if (chkLicenceType.SelectedIndex != -1 || tvCustomerGroup.CheckedNodes.Count > 0)
                {
                    lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2) + " and " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
                    return;
                }
            }

            //To check Branch selected

            if ((tvBrand.CheckedNodes.Count > 0) || (ddlScheme.SelectedIndex != 0))
            {
                //To Check Atleast Branch or license Type or Retailer is selected
                if (chkLicenceType.SelectedIndex != -1 || lstCustomer.Items.Count > 0 || tvCustomerGroup.CheckedNodes.Count > 0)
                {
                    // A date label of exactly 11 characters is checked as dd-MMM-yyyy; any other
                    // length is checked as d-MMM-yyyy, the 10-character form with a one-digit day.
                    Boolean dtFromDateCheck = true;
                    Boolean dtToDateCheck = true;
                    //Validate From Date and To Date
                    if (lblFromDt.Text.Length == 11)
                    {
                        dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }
                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");
                    if (lblToDt.Text.Length == 11)
                    {
                        dtToDateCheck = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        dtToDateCheck = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }
                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");

                    if (dtFromDateCheck == true)
                    {
                        if (dtToDateCheck == true)
                        {
                            // Convert.ToDateTime parses with the current culture. It is reached
                            // only after both ValidateDate checks return true.
                            DateTime frmDate = Convert.ToDateTime(lblFromDt.Text);
                            DateTime toDate = Convert.ToDateTime(lblToDt.Text);
                            exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");



                            // Equal dates pass, so a one-day scheme is allowed.
                            if (toDate >= frmDate)
                            {
                                // Brand and stock arrays are built only when no parent scheme is
                                // chosen; with a parent scheme both stay null for the update call.
                                if (ddlScheme.SelectedIndex == 0)
                                {
                                    //Condtion is added to check the leaf node and the root node must not be selected
                                    int flagTreeView = 0;
                                    // Both arrays are sized to the number of checked nodes, and
                                    // unfilled slots stay null.
                                    strBrand = new string[tvBrand.CheckedNodes.Count];
                                    strStock = new string[tvBrand.CheckedNodes.Count];
                                    if (tvBrand.CheckedNodes.Count > 0)
                                    {

                                        // Example: brand B and its items i1, i2 are checked and
                                        // the root is not. CheckedNodes gives B, i1, i2, so
                                        // strStock becomes B, B, B (B's own value, then the
                                        // checked parent twice) and strBrand becomes i1, i2, null.
                                        lngcnt = 0; flag = 0;
                                        foreach (TreeNode tn in tvBrand.CheckedNodes)
                                        {
                                            if (flagTreeView == 0)
                                            {
                                                //If child checked and diplaying at last level(eg:4)
                                                if (tn.Parent.Checked == true)
                                                {
                                                    strStock[flag] = tn.Parent.Value;
                                                    flag = flag + 1;
                                                }
                                                else
                                                {
                                                    //If the node is checked and the level is displayed last level then stored in array
                                                    if (tn.Checked == true)
                                                    {
                                                        strStock[flag] = tn.Value;
                                                        flag = flag + 1;
                                                    }
                                                    else
                                                    {
                                                        //If Leaf node is not selected on treeview then leaf nodes in array
                                                        strStock[flag] = null;
                                                        flag = flag + 1;
                                                        flagTreeView = 1;
                                                    }
                                                }

                                            }

                                            //For storing leaf nodes in array
                                            if (tn.ChildNodes.Count == 0)
                                            {
                                                // Only leaf nodes (items) go into strBrand; checked
                                                // brand or group nodes add nothing here.
                                                strBrand[lngcnt] = tn.Value;
                                                lngcnt = lngcnt + 1;
                                            }

                                        }
                                    }
                                }

                                //To get the Licence type Selected Items
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                                lngcnt = 0;
                                // Sized to all items, with the selected values packed at the
                                // front. With five items and the second and fourth selected, the
                                // result is v2, v4, null, null, null.
                                strLicenceType = new string[chkLicenceType.Items.Count];
                                foreach (ListItem lis in chkLicenceType.Items)
                                {
                                    if (lis.Selected)
                                        strLicenceType[lngcnt++] = lis.Value;
                                }

                                //To get the Retailer Selected Items
                                lngcnt = 0;
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                                // Every entry in lstCustomer is taken, selected or not, because
                                // the list itself is the chosen set.
                                strRetailer = new string[lstCustomer.Items.Count];

                                foreach (ListItem lis in lstCustomer.Items)
                                {
                                    strRetailer[lngcnt++] = lis.Value;
                                }
                                //To get the Customergroup Selected Items
                                lngcnt = 0;
                                // Only leaf groups are collected, so the fixed level-1 party nodes
                                // are ignored even when checked.
                                strCustomerGroup = new string[tvCustomerGroup.CheckedNodes.Count];
                                if (tvCustomerGroup.CheckedNodes.Count > 0)
                                {

                                    lngcnt = 0;
                                    foreach (TreeNode tn in tvCustomerGroup.CheckedNodes)
                                    {
                                        //For storing leaf nodes in array
                                        if (tn.ChildNodes.Count == 0)
                                        {
                                            strCustomerGroup[lngcnt] = tn.Value;
                                            lngcnt = lngcnt + 1;
                                        }

                                    }
                                }
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");
                                string lblparent;
                                //To Check if Edit Mode, Selected record is Updated or of Add mode, new record is inserted
                                if (ddlScheme.SelectedIndex != 0)
                                {
                                    // The parent scheme id, or "" when the placeholder is
                                    // selected.
                                    lblparent = ddlScheme.SelectedValue.ToString();
                                }
                                else
                                {
                                    lblparent = "";
                                }

                                // Inserts or updates the scheme according to mode and Pid, and
                                // returns the resulting scheme id through strId1.
                                custObj.UpdateSchemeMasterTORNEVIO(ConfigurationSettings.AppSettings["ConnectionString"], Pid, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), strLicenceType, strBrand, strStock, strRetailer, mode, loginStatus, txtAreaID.Text, chkGroupApplicability.Checked, lblparent, strCustomerGroup, chkAvgGrp.Checked, out strId1);
                                // Keeping the returned id in the hidden field lets the slab grid
                                // refresh and later deletes target the saved scheme.
                                hfSchemeid.Value = strId1;
                                Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(950,650); }</script>"); ;
                                btnAdd.Visible = false;
                                uplSchemeSlan.Visible = true;
                                lblHeading.Visible = true;
                                btnUpdate.Visible = true;
                                // Called directly with null arguments to reload the slab grid for
                                // the id just stored in hfSchemeid.
                                Button2_Click(null, null);
                                btnDeleteWhole.Visible = true;
                                // After a save the form returns to the same read-only state as
                                // edit mode on first load.
                                pnlSchemeMaster.Enabled = false;
                                pnlSchemeDetails.Enabled = false;
                                btnEditScheme.Visible = true;
                                lblMode.Text = txtName.Text;
                            }
                            else
                            {
                                lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    }
                }
                else
                {
                    lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + "," + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected"; ;
                }
            }
            else
            {
                lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + "," + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected"; ;
            }
        }

        catch (Exception ex)
        {
            // All exceptions are only logged, so a failed save shows no message to the user.
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
        }

    }
    ///<summary>
    ///   Purpose: Clicking on Cancel button confirm page is closed
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Clears the slab session entry before the window closes.
        Session["Slab"] = "";
        Session["Slab"] = null;

        //To Refresh the Grid
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnGo').click(); }</script>");
        // The preceding script clicks the opener page's Go button to refresh its list; this one
        // closes the pop-up.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    ///<summary>
    ///   Purpose         :Deletion of the Scheme with its details and slabs
    ///</summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection connection = null;
        OdbcCommand command = null;
        OdbcCommand command1 = null;
        OdbcTransaction transaction = null;
        string sqlcmd;

        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            // to open connection
            connection = new OdbcConnection();
            // Uses its own connection, not the page-level con, so the transaction is separate from
            // anything Page_Load opened.
            connection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            connection.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            //Open Transaction
            command = new OdbcCommand();
            command1 = new OdbcCommand();
            // Both commands are enlisted in the transaction, since ODBC commands on a connection
            // with an open transaction must carry it.
            transaction = connection.BeginTransaction();

            Session["ErrorPosition"] = "After BeginTransaction";
            command.Connection = connection;
            command.Transaction = transaction;
            command1.Connection = connection;
            command1.Transaction = transaction;
            // The one positional parameter stays on command and is reused by all three DELETE
            // statements below.
            command.Parameters.AddWithValue("@id", hfSchemeid.Value);

            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

            // updates To Audit Log

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // AddToAuditLog receives only a connection string, not this transaction, so these
            // entries do not depend on the commit or rollback.
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


            //  to delete record

            sqlcmd = "DELETE FROM SchemeMaster WHERE Id=?";
            // Deletes run in the order master, details, slabs. valuesAfterOperation is overwritten
            // each time, so the audit call after the third delete records only the slab message.
            valuesAfterOperation = "Deleted SchemeMaster Of Id " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            sqlcmd = "DELETE FROM Schemedetails WHERE SchemeId=?";
            valuesAfterOperation = "Deleted Schemedetails Of SchemeId " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            sqlcmd = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "Deleted schemeslabs Of SchemeId " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            //if all ok then commit
            transaction.Commit();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
            // Rolls back all three deletes when any of them raises an OdbcException.
            if (transaction != null)
            {
                //rollback any changes
                transaction.Rollback();
            }
            // The database error text is appended to the message shown to the user.
            lblErrorMsg.Text = "Can't Delete Record !" + ex.Message.ToString();
        }
        finally
        {
            //close all the resources
            connection.Close();
        }
        // Runs whether or not the delete succeeded: it refreshes the opener list and closes the
        // window.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnGo').click();self.window.close();} </script>");
    }
    /// <summary>
    ///   Updated  :Store Session["LicenseType"]
    ///</summary>
    protected void chkLicenceType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedIndex is the lowest selected position, or -1 when nothing is ticked.
        Session["LicenseType"] = chkLicenceType.SelectedIndex;
    }

    ///<summary>
    ///   Purpose : To Show or Hide Navigator control
    ///   Parameters  Boolean  : bVal
    ///   OutPut  :• Navigator Context are displayed or not displayed.
    ///</summary>
    private void navigatorSetting(Boolean bVal)
    {
        // Shows or hides the three pager link controls together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// CommandArgument must hold a boxed int, or the cast throws. The grid is rebound from the
    /// cached Session["dsSlab"].
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        // Convert.ToInt32 returns 0 for a null session value, so a missing entry makes the stored
        // product 0. Otherwise 3 pages of 10 items store 30.
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        Session["PagesSlab"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same paging steps as dgRightNav_Command; the three navigator handlers differ only in which
    /// control raised the command.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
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
    /// Same paging steps as the other two navigator handlers.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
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
    //Bind Schemes
    private void BindGrid()
    {
        // Binds the cached DataSet directly, without the ID-sorted view used when the grid is
        // first filled.
        dgSchemeSlabs.DataSource = (DataSet)Session["dsSlab"];
        dgSchemeSlabs.DataBind();
    }
    protected void dgSchemeSlabs_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // The built-in pager also rebinds from the cached DataSet.
        dgSchemeSlabs.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }
    protected void dgSchemeSlabs_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    ///<summary>
    ///   Purpose         :Deletion of Scheme with its SchemeDetails and SchemeSlabs
    ///</summary>
    protected void btnDeleteWhole_Click(object sender, EventArgs e)
    {
        // Same transaction steps as btnDelete_Click: delete master, details and slabs by
        // hfSchemeid, roll back on OdbcException, then refresh the opener and close.
        OdbcConnection connection = null;
        OdbcCommand command = null;
        OdbcTransaction transaction = null;
        string sqlcmd;
        OdbcCommand command1 = null;
        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            // to open connection
            connection = new OdbcConnection();
            connection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            connection.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            //Open Transaction
            command = new OdbcCommand();
            command1 = new OdbcCommand();
            // The transaction covers only the three deletes; the audit writes go through their own
            // connection string.
            transaction = connection.BeginTransaction();

            Session["ErrorPosition"] = "After BeginTransaction";
            command.Connection = connection;
            command.Transaction = transaction;
            command1.Connection = connection;
            command1.Transaction = transaction;
            // A single positional parameter serves all three DELETE statements.
            command.Parameters.AddWithValue("@id", hfSchemeid.Value);
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
            // updates To Audit Log

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            //  to delete record

            sqlcmd = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "Deleted SchemeMaster Of Id " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            sqlcmd = "DELETE FROM Schemedetails WHERE SchemeId=?";
            // valuesAfterOperation is overwritten again below, so only the text set by the slab
            // delete reaches the final audit entry.
            valuesAfterOperation = "Deleted SchemeAreaApplicability Of SchemeId " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            sqlcmd = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "Deleted SchemeAreaApplicability Of SchemeId " + hfSchemeid.Value + "";
            command.CommandText = sqlcmd;
            command.ExecuteNonQuery();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            //if all ok then commit
            transaction.Commit();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
            if (transaction != null)
            {
                //rollback any changes
                transaction.Rollback();
            }
            // The error message is set, but the script below still closes the window.
            lblErrorMsg.Text = "Can't Delete Record !" + ex.Message.ToString();
        }
        finally
        {
            connection.Close();
        }


        //To Refresh the Grid
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnGo').click();self.window.close();} </script>");
    }
    // To Retain the page viewstate
    protected override object LoadPageStateFromPersistenceMedium()
    {
        // View state is kept in Session under the page path instead of the page. Two windows of
        // this page in one session share one slot, and the later save wins.
        return Session["ViewState-" + Request.Url.AbsolutePath];
    }
    protected override void SavePageStateToPersistenceMedium(object state)
    {
        Session["ViewState-" + Request.Url.AbsolutePath] = state;
        // An empty __VIEWSTATE field is still emitted, while the real state stays server-side.
        RegisterHiddenField("__VIEWSTATE", "");
    }

    ///<summary>
    ///   Purpose      :This function is called from employee tree button click event.
    ///                 It retrieves the logged in user id from seesion and gets his area
    ///                 id. It the passes this areaId to the function populate tree.
    ///                 So, when first the employee tree is click, the root node it
    ///                 always will be the logged in users area.
    ///   Parameters   :No
    ///</summary>
    protected void btnLstArea_Click(object sender, EventArgs e)
    {
        // The area from session is the default; it is replaced by usermaster.areaid when the user
        // row has a non-null value.
        string strId = Session["UserAreaID"].ToString();
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        con.Open();
        OdbcCommand cmd = new OdbcCommand("select areaid from usermaster where id = ?", con);
        cmd.Parameters.AddWithValue("@id", Convert.ToString(Session["UserId"]));
        object o = cmd.ExecuteScalar();
        if (o != null && o != System.DBNull.Value)
        {
            strId = o.ToString();
        }
        // The connection is closed before tree population, which opens its own.
        con.Close();
        Session["ErrorPosition"] = "Before  PopulateTree()";
        PopulateTree(strId);
        // The script clicks Button1 on the client, which causes another postback.
        string strjava = "<script language=JavaScript>document.getElementById('Button1').click();</script>";
        Response.Write(strjava);
    }

    public void PopulateTree(string parentID)
    {

    }

    //this child nodes are dynamically generated
    protected void tvArea_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        // Called when an area node is expanded on demand. Its value is passed both to
        // fnGetTreeAreaChildren and as the parentcode filter, so only direct children are added.
        TreeNode tn = e.Node;
        string Value = tn.Value;
        OdbcConnection con;
        DataTable dtable = new DataTable();
        DataSet dSet = new DataSet();
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select AREALEVEL,PARENTCODE,AREACODE,AREANAME from dbo.fnGetTreeAreaChildren(?) where parentcode = ?", con);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@value", Value);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@parent", Value);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        // Fill opens and closes the connection itself when it is closed, so con is never opened
        // explicitly here.
        adptAreaTree.Fill(dSet, "AreaTree");
        dtable = dSet.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";

        foreach (DataRow dRow in dtable.Rows)
        {
            Int32 AREALEVEL = Convert.ToInt32(dRow["AREALEVEL"]); //Second Level
            string PARENTCODE = Convert.ToString(dRow["PARENTCODE"]);//0
            string AREACODE = Convert.ToString(dRow["AREACODE"]);//Zone ID
            string AREANAME = Convert.ToString(dRow["AREANAME"]);//Zone Name

            Session["ErrorPosition"] = "Before  treeNode object";
            // Each row becomes a node with the area name as text and the area code as value; it is
            // added collapsed.
            TreeNode treeNode = new TreeNode(AREANAME, AREACODE); //Text :Value
            AREALEVEL = AREALEVEL - 1;
            tn.ChildNodes.Add(treeNode);
            Session["ErrorPosition"] = "After  Childrean node object";

            treeNode.Collapse();


        }
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
    }


    ///<summary>
    ///   Purpose      :Loads the brand/item treeview and the customer group treeview.
    ///   Parameters   :No
    ///</summary>

    public void populateTree()
    {

        DataTable dtable = new DataTable();
        // Maps level plus id to each node, so a row finds its parent under the key (level - 1) +
        // parentid. A brand with id X at level 1 is stored as "1X", and its items at level 2 look
        // up "1X".
        Hashtable storenode = new Hashtable();
        DataSet dSet = new DataSet();


        String HO_ID = "";
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        // Level 0 is a fixed "Brand" root, and level 1 holds brands that have items. Level 2 holds
        // items with bottlepercase > 1, plus one "db"+brand node per brand for items below 1.
        HO_ID = @"select '0' as parentid,0 as level,'000000000000000' as id, 'Brand' as name union select '000000000000000' as parentid,1 as level,id, name from subgroupmaster where groupid = 'brand' and id in(select distinct subgroupid from itemdetails where groupid = 'brand') " +
                   "union select subgroupid as parentid,2 as level,id,name from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase > 1 union ";
        HO_ID = HO_ID + @"select distinct subgroupid as parentid,2 as level,'db'+subgroupid as id,'Drought Beer' from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase < 1  union ";
        // Level 3 holds the items with bottlepercase < 1 under their "db" node. Items whose
        // bottlepercase is exactly 1 match neither query and do not appear in the tree.
        HO_ID = HO_ID + @"select 'db'+subgroupid as parentid,3 as level,id,name from itemmaster,itemdetails where itemmaster.id = itemdetails.itemid and itemdetails.groupid = 'brand' and itemmaster.id <> 0 and bottlepercase < 1";


        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(HO_ID, con);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        // Fill opens and closes the connection itself.
        adptAreaTree.Fill(dSet, "AreaTree");
        dtable = dSet.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";


        foreach (DataRow dRow in dtable.Rows)
        {
            Int32 AREALEVEL = Convert.ToInt32(dRow["level"]);
            string PARENTCODE = Convert.ToString(dRow["parentid"]);
            string AREACODE = Convert.ToString(dRow["id"]);
            string AREANAME = Convert.ToString(dRow["name"]);

            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNode = new TreeNode(AREANAME, AREACODE); //Text :Value

            // Hashtable.Add throws ArgumentException on a duplicate key, so the same id twice at
            // one level, such as an item listed under two brands, stops the build.
            storenode.Add(AREALEVEL.ToString() + AREACODE, treeNode);
            // The first row processed becomes the root, without a checkbox. Every later row needs
            // its parent processed earlier, or the cast lookup returns null and ChildNodes throws.
            if (tvBrand.Nodes.Count == 0)
            {
                tvBrand.Nodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Add node object";

                treeNode.ShowCheckBox = false;
            }
            else
            {

                // Subtracting one from the level forms the parent's key.
                AREALEVEL = AREALEVEL - 1;
                ((TreeNode)storenode[AREALEVEL.ToString() + PARENTCODE]).ChildNodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Childrean node object";

                treeNode.Collapse();
            }
        }
        //   customer groups configured as individual party
        con.Open();
        // The "individualparty" setting is spliced into IN lists below, so it must be a valid
        // comma-separated SQL list. If the row is missing, objresult is null and ToString throws.
        strQuery = " SELECT NAME FROM SETTINGS WHERE  id = 'individualparty'";
        OdbcCommand cmd = new OdbcCommand(strQuery, con);
        object objresult = cmd.ExecuteScalar();
        con.Close();

        //for tvCustomerGroup   
        string strqry1 = "select '0' as parentid,0 as level,'000000000000000' as id, '" + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2) + "' as name union select '000000000000000' as parentid,1 as level,'000000000000001' as id, 'NON INDIVIDUAL PARTY' as name union select '000000000000000' as parentid,1 as level,'000000000000002' as id, 'INDIVIDUAL PARTY' as name union select '000000000000001' as parentid,2 as level,id,name from subgroupmaster where groupid = 'customergroup' and  id not in (" + objresult.ToString() + ")" + "union ";
        strqry1 = strqry1 + "select '000000000000002' as parentid,2 as level,id,name from subgroupmaster where groupid = 'customergroup' and  id in (" + objresult.ToString() + ")";


        OdbcDataAdapter adptCustGp = new OdbcDataAdapter(strqry1, con);
        Session["ErrorPosition"] = "After  adptCustGp object";
        // A new map, since these node ids may repeat ids from the brand tree.
        storenode = new Hashtable();
        // A second table in the same DataSet; the brand table remains in dSet.
        adptCustGp.Fill(dSet, "CustGrp");
        dtable = dSet.Tables["CustGrp"];
        Session["ErrorPosition"] = "After  Fill object";


        foreach (DataRow dRow in dtable.Rows)
        {
            Int32 AREALEVEL = Convert.ToInt32(dRow["level"]);
            string PARENTCODE = Convert.ToString(dRow["parentid"]);
            string AREACODE = Convert.ToString(dRow["id"]);
            string AREANAME = Convert.ToString(dRow["name"]);

            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNode = new TreeNode(AREANAME, AREACODE); //Text :Value

            storenode.Add(AREALEVEL.ToString() + AREACODE, treeNode);
            if (tvCustomerGroup.Nodes.Count == 0)
            {
                tvCustomerGroup.Nodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Add node object";

                // The root again has no checkbox; the level-1 party nodes keep theirs.
                treeNode.ShowCheckBox = false;
            }
            else
            {

                AREALEVEL = AREALEVEL - 1;
                ((TreeNode)storenode[AREALEVEL.ToString() + PARENTCODE]).ChildNodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Childrean node object";

                treeNode.Collapse();
            }
        }



    }

    ///<summary>
    ///   Purpose      :This function will check the parent node automatically
    ///   Parameters   :Nodes
    ///</summary>
    private void FindParentNodes(TreeNode trNode, string searchstring)
    {
        // Checks direct children of trNode whose value equals searchstring, with no recursion.
        // Called with the tvBrand root, this reaches brand nodes only.
        try
        {
            bool foundInTree = false;


            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {

                if (trNode.ChildNodes[i].Value == searchstring)
                {
                    trNode.ChildNodes[i].Checked = true;
                    foundInTree = true;

                }
            }

            // A match expands trNode. At depth 2 its parent is expanded too; from the root (depth
            // 0) only the root opens.
            if (foundInTree == true)
            {
                trNode.Expand();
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

    ///<summary>
    ///   Purpose      :This function will check the child node automatically
    ///   Parameters   :Nodes
    ///</summary>

    private void FindChildNodes(TreeNode trNode, string searchstring)
    {
        // Recursive: only leaves are compared, and branches are searched further down. Each level
        // expands its own node only when one of its direct leaves matched.
        try
        {
            bool foundInTree = false;


            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {
                TreeNode tnChild = trNode.ChildNodes[i];
                if (tnChild.ChildNodes.Count == 0)
                {
                    if (tnChild.Value == searchstring)
                    {
                        tnChild.Checked = true;
                        foundInTree = true;

                    }
                }
                else
                {
                    FindChildNodes(tnChild, searchstring);
                }
            }

            // An item at level 3 under a "db" node (depth 2) expands that node and its brand. An
            // item at level 2 expands only its brand (depth 1), not the root.
            if (foundInTree == true)
            {
                trNode.Expand();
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
    ///<summary>
    ///   Updated    :Button2 Click  to Populate Datagrid 
    ///   Parameters  string  : strConn
    ///   OutPut  :List of Scheme Details is obtained.
    ///</summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        // Same two slab queries as Page_Load, keyed by hfSchemeid instead of the query string,
        // without the name filter, and with both ids bound as parameters.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        DataSet ds = new DataSet();
        conn = new OdbcConnection(strConn);
        conn.Open();
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,ItemMaster.name as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=itemmaster.id and ItemMaster.Id in (select ItemId from branchdivisionitem where divisionid in (select distinct divisionid from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren ('" + strLoginId + "'))) and Branchid in (select BranchId from UserMaster where Id in((select usercode from fnGetUserChildren ('" + strLoginId + "'))))) and SCHEMEMASTER.id=?";
        OdbcDataAdapter adp = new OdbcDataAdapter(whereClauseSlab, conn);
        adp.SelectCommand.CommandTimeout = 0;
        adp.SelectCommand.Parameters.AddWithValue("@id", hfSchemeid.Value);
        adp.Fill(ds, "SCHEMESLABS");
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,itemmaster where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid='0' and SCHEMEMASTER.id=?";
        adp = new OdbcDataAdapter(whereClauseSlab, conn);
        adp.SelectCommand.CommandTimeout = 0;
        adp.SelectCommand.Parameters.AddWithValue("@id", hfSchemeid.Value);
        // The second fill again appends rows with free item id '0' to the same table, and the
        // DataView below sorts both sets by slab ID.
        adp.Fill(ds, "SCHEMESLABS");

        DataView dv = new DataView();
        dv = ds.Tables["SCHEMESLABS"].DefaultView;
        dv.Sort = "ID";

        dgSchemeSlabs.CurrentPageIndex = 0;
        dgSchemeSlabs.DataSource = dv;

        // This rebind does not refresh Session["dsSlab"], which the pager handlers still use.
        dgSchemeSlabs.DataBind();

        if (dgSchemeSlabs.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
    }

    ///<summary>
    ///   Purpose         :For adding Customer to List Box
    ///</summary> 

    protected void btnAddCustomer_Click(object sender, EventArgs e)
    {
        // The text comes from the autocomplete textbox and the id from the hidden field, so both
        // must be set before this click.
        ListItem itm = new ListItem();
        itm.Text = txtCustomerName.Text;
        itm.Value = hdfCustomerid.Value;

        // ListItem equality compares both Text and Value, so the same id under a different text is
        // added again.
        if (!lstCustomer.Items.Contains(itm))
        {
            lstCustomer.Items.Add(itm);
        }

        // Only the textbox is cleared; hdfCustomerid keeps its last value.
        txtCustomerName.Text = "";
    }


    ///<summary>
    ///   Purpose         :For Removing Customer from ListBox
    ///</summary>

    protected void btnRemove_Click(object sender, EventArgs e)
    {
        ListItem itm = new ListItem();
        itm = lstCustomer.SelectedItem;
        // Removes the currently selected customer entry.
        lstCustomer.Items.Remove(itm);

    }

    ///<summary>
    ///   Purpose         :For Updating details of Scheme
    ///                   :Updated Area Validation
    ///</summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        //Defining variables
        string Pid = "0";
        // Update is always sent as mode '1', for the scheme in hfSchemeid.
        char mode = '0';

        string strId1 = "";


        HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";

        //checking the mode to be added or edit         
        mode = '1';
        // The hidden field holds the id from the query string or the one returned by a save in
        // btnAdd_Click.
        Pid = hfSchemeid.Value;
        try
        {
            string[] strBrand = null;
            string[] strStock = null;
            string[] strLicenceType = null;
            string[] strRetailer = null;
            string[] strCustomerGroup = null;
            int lngcnt = 0;
            int flag = 0;
            DateTime startTime = DateTime.Today;


            //To check Edit flag if set for  Edit
            if (hfEdit.Value == "1")
            {
                // To Check Customer has been selected or not.           
                if (lstCustomer.Items.Count > 0)
                {
                    // Same exclusivity rule as btnAdd_Click, with a fixed message instead of
                    // captions.
                    if (chkLicenceType.SelectedIndex != -1 || tvCustomerGroup.CheckedNodes.Count > 0)
                    {
                        lblErrorMsg.Text = "Either select Retailer or Licencetype and Customer Group";
                        return;
                    }
                }
                // Unlike btnAdd_Click, a parent scheme alone is not enough here, and a customer
                // group alone does not satisfy the licence or customer test below.
                if ((tvBrand.CheckedNodes.Count > 0))
                {
                    //To Check Atleast Branch or license Type or Retailer is selected
                    if (chkLicenceType.SelectedIndex != -1 || lstCustomer.Items.Count > 0)
                    {
                        Boolean dtFromDateCheck = true;
                        Boolean dtToDateCheck = true;
                        //Validate From Date and To Date
                        if (lblFromDt.Text.Length == 11)
                        {
                            dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");
                        if (lblToDt.Text.Length == 11)
                        {
                            dtToDateCheck = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            dtToDateCheck = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");
                        if (dtFromDateCheck == true)
                        {
                            if (dtToDateCheck == true)
                            {
                                DateTime frmDate = Convert.ToDateTime(lblFromDt.Text);
                                DateTime toDate = Convert.ToDateTime(lblToDt.Text);
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");



                                // Equal dates pass, as in btnAdd_Click.
                                if (toDate >= frmDate)
                                {
                                    if (ddlScheme.SelectedIndex == 0)
                                    {
                                        //Condtion is added to check the leaf node and the root node must not be selected
                                        int flagTreeView = 0;
                                        strBrand = new string[tvBrand.CheckedNodes.Count];
                                        strStock = new string[tvBrand.CheckedNodes.Count];
                                        if (tvBrand.CheckedNodes.Count > 0)
                                        {

                                            lngcnt = 0; flag = 0;
                                            // Builds strStock and strBrand exactly as btnAdd_Click
                                            // does: parent values for nodes whose parent is
                                            // checked, and leaf values for strBrand.
                                            foreach (TreeNode tn in tvBrand.CheckedNodes)
                                            {
                                                if (flagTreeView == 0)
                                                {
                                                    //If child checked and diplaying at last level(eg:4)
                                                    if (tn.Parent.Checked == true)
                                                    {
                                                        strStock[flag] = tn.Parent.Value;
                                                        flag = flag + 1;
                                                    }
                                                    else
                                                    {
                                                        //If the node is checked and the level is displayed last level then stored in array
                                                        if (tn.Checked == true)
                                                        {
                                                            strStock[flag] = tn.Value;
                                                            flag = flag + 1;
                                                        }
                                                        else
                                                        {
                                                            //If Leaf node is not selected on treeview then leaf nodes in array
                                                            strStock[flag] = null;
                                                            flag = flag + 1;
                                                            flagTreeView = 1;
                                                        }
                                                    }

                                                }

                                                //For storing leaf nodes in array
                                                if (tn.ChildNodes.Count == 0)
                                                {
                                                    strBrand[lngcnt] = tn.Value;
                                                    lngcnt = lngcnt + 1;
                                                }

                                            }
                                        }
                                    }

                                    //To get the Licence type Selected Items
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                                    lngcnt = 0;
                                    // Selected licence types are packed at the front of an array
                                    // sized to all items.
                                    strLicenceType = new string[chkLicenceType.Items.Count];
                                    foreach (ListItem lis in chkLicenceType.Items)
                                    {
                                        if (lis.Selected)
                                            strLicenceType[lngcnt++] = lis.Value;
                                    }

                                    //To get the Retailer Selected Items
                                    lngcnt = 0;
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                                    strRetailer = new string[lstCustomer.Items.Count];
                                    // Every customer in the list is sent, selected or not.
                                    foreach (ListItem lis in lstCustomer.Items)
                                    {
                                        strRetailer[lngcnt++] = lis.Value;
                                    }

                                    //To get the Customergroup Selected Items
                                    lngcnt = 0;
                                    strCustomerGroup = new string[tvCustomerGroup.CheckedNodes.Count];
                                    if (tvCustomerGroup.CheckedNodes.Count > 0)
                                    {

                                        lngcnt = 0;
                                        foreach (TreeNode tn in tvCustomerGroup.CheckedNodes)
                                        {
                                            //For storing leaf nodes in array
                                            if (tn.ChildNodes.Count == 0)
                                            {
                                                strCustomerGroup[lngcnt] = tn.Value;
                                                lngcnt = lngcnt + 1;

                                            }

                                        }
                                    }



                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");
                                    string lblparent;
                                    //To Check if Edit Mode, Selected record is Updated or of Add mode, new record is inserted
                                    if (ddlScheme.SelectedIndex != 0)
                                    {
                                        lblparent = ddlScheme.SelectedValue.ToString();
                                    }
                                    else
                                    {
                                        lblparent = "";
                                    }
                                    // Saves the scheme; unlike the add path, the window then
                                    // closes instead of staying open for slab entry.
                                    custObj.UpdateSchemeMasterTORNEVIO(ConfigurationSettings.AppSettings["ConnectionString"], Pid, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), strLicenceType, strBrand, strStock, strRetailer, mode, loginStatus, txtAreaID.Text, chkGroupApplicability.Checked, lblparent, strCustomerGroup, chkAvgGrp.Checked, out strId1);
                                    hfSchemeid.Value = strId1;
                                    //To Refresh the Grid
                                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnGo').click();self.window.close();} </script>");
                                }
                                else
                                {
                                    lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                                }
                            }
                            else
                            {
                                lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + "," + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected";
                    }
                }
                else
                {
                    lblErrorMsg.Text = lblLicType.Text.Substring(0, lblLicType.Text.Length - 2) + "," + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " is Not Selected";
                }
            }
            else
            {
                //If Edit flag is not set then the Edit Page is closed.
                //To refresh the Grid and close the window
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnGo').click();} </script>");
                Response.Write("<script language='javascript'> {self.window.close();} </script>");

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
        }
    }
    protected void btnEditScheme_Click(object sender, EventArgs e)
    {
        // Unlocks both panels and sets hfEdit so btnUpdate_Click saves instead of just closing.
        pnlSchemeDetails.Enabled = true;
        pnlSchemeMaster.Enabled = true;
        // Disabling the button stops a second click before the save.
        btnEditScheme.Enabled = false;
        hfEdit.Value = "1";
    }
    protected void dgSchemeSlabs_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Header)
        {
            // Header cells 3 and 4 depend on the grid's column order: they are retitled with the
            // item caption minus its last two characters.
            e.Item.Cells[3].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Name";
            e.Item.Cells[4].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Quantity";
        }
    }
}
