/*
 * Code-behind for a pop-up page that creates, updates, copies and deletes a scheme record along
 * with its detail and slab rows. fillCombo fills the dropdowns from the database and then calls
 * LoadDistributor, which lists distributors for the scheme area chosen in session, or the user's
 * own area. btnAdd_Click runs a chain of checks in a fixed order and gathers the chosen items,
 * distributors, customers and group values into arrays and dictionaries. It passes them to
 * UpdateSchemeMasterInLine, keeps the returned id in hfSchemeid for the delete handlers, and locks
 * the master panels. Session holds most shared state, including area choices, item and group
 * tables, the slab dataset and the page's own view state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;

public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of each node to lbNodes, so the list holds
    /// the node values in document order. intLevel grows by one per level, and sblank holds two
    /// spaces for each level (level 3 gives six spaces). Attribute nodes are iterated but not
    /// recursed into, so only the child-node chain reaches the list.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string sblank = new string(' ', 2 * intLevel);
        XmlNode xnTemp;
        var strValue = xnod.Value;
        // Element and document nodes have a null Value in System.Xml, so only value-bearing nodes
        // such as text, CDATA and comments get a list entry.
        if (strValue != null)
        {
            strValue = strValue;
            lbNodes.Items.Add(strValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attributes = xnod.Attributes;
            foreach (XmlNode xnTemp_loopVariable in attributes)
            {
                xnTemp = xnTemp_loopVariable;
            }
            if (xnod.HasChildNodes)
            {
                // Children are visited through FirstChild and NextSibling in document order, each
                // one level deeper, so a parent's text comes before its descendants' text.
                for (xnTemp = xnod.FirstChild; xnTemp != null; xnTemp = xnTemp.NextSibling)
                {
                    AddWithChildren(xnTemp, intLevel + 1);
                }
            }
        }
    }
    
    /// <summary>
    /// Fills every selection control the form needs and finishes by loading distributors. Only
    /// OdbcException is caught and logged here, so any other exception thrown during binding
    /// propagates to the caller.
    /// </summary>
    private void fillCombo()

    {
        // These session values give the error-reporting code the location and step in progress if
        // something fails.
        Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown ";

        try
        {
            DataSet Dsms = new DataSet();
            DataSet Dsss = new DataSet();
            DataSet Dscts = new DataSet();
            
            //Set Combos
            ddlScheme.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "Schememaster");
            ddlScheme.DataTextField = "Name";
            ddlScheme.DataValueField = "id";
            ddlScheme.DataBind();
            // The placeholder sits at index 0, and btnAdd_Click relies on this: SelectedIndex 0
            // means no scheme to inherit, and an empty id is sent.
            ddlScheme.Items.Insert(0, "Select Scheme");

            // One UOM dataset, limited to quantity units, backs both the lifting and the
            // free-quantity lists, so both offer the same units.
            DataSet UOMDS = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", "select * from UOMMaster where IsQuantity ='1'");
            ddlLiftingUOM.DataSource = UOMDS;
            ddlLiftingUOM.DataTextField = "UOMDescription";
            ddlLiftingUOM.DataValueField = "ID";
            ddlLiftingUOM.DataBind();
            // The filter picks the base unit (ConvToBase = '1'), and column 0 of the first match
            // becomes the default for both lists. If no row matches, indexing [0] throws
            // IndexOutOfRangeException, which the OdbcException handler does not catch.
            DataRow[] Uomrows = UOMDS.Tables[0].Select("ConvToBase = '1'");
            ddlLiftingUOM.SelectedValue = Uomrows[0][0].ToString();
            ddlFreeQuantityUOM.DataSource = UOMDS;
            ddlFreeQuantityUOM.DataTextField = "UOMDescription";
            ddlFreeQuantityUOM.DataValueField = "ID";
            ddlFreeQuantityUOM.DataBind();
            ddlFreeQuantityUOM.SelectedValue = Uomrows[0][0].ToString();
            DataSet DsClaimType = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ClaimType", "select ID,Name from SUBGROUPMASTER where GroupId ='CLAIMTYPE'");
            // The list is bound only when the query returns rows, but the placeholder below is
            // inserted either way. The list therefore always has at least "Select Claim Type" at
            // index 0, which btnAdd_Click maps to an empty claim type.
            if (DsClaimType.Tables.Count > 0 && DsClaimType.Tables[0].Rows.Count > 0)
            {
                ddlClaimType.DataSource = DsClaimType;
                ddlClaimType.DataTextField = "Name";
                ddlClaimType.DataValueField = "id";
                ddlClaimType.DataBind();
            }
            ddlClaimType.Items.Insert(0, "Select Claim Type");

            DataSet GroupValues;
            // Lists customer-applicable classification groups. strInvalidCustomerClassification is
            // pasted verbatim inside NOT IN ( ... ), so it has to already be a comma-separated
            // list of SQL literals for the statement to parse.
            GroupValues = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + ")) order by ControlName");
            ddlGroup.DataSource = GroupValues;
            ddlGroup.DataTextField = "ControlName";
            ddlGroup.DataValueField = "ControlId";
            ddlGroup.DataBind();
            ddlGroup.Items.Insert(0, "Select Group");

            // Same query shape as the customer groups, filtered to ITEM applicability and
            // excluding strInvalidItemClassification.
            GroupValues = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + ")) order by ControlName");
            ddlItemGroup.DataSource = GroupValues;
            ddlItemGroup.DataTextField = "ControlName";
            ddlItemGroup.DataValueField = "ControlId";
            ddlItemGroup.DataBind();
            ddlItemGroup.Items.Insert(0, "Select Classification");

            // Ticking the "all item groups" box runs the client-side checkItems function in the
            // browser without a postback.
            chkAllItemGroup.Attributes["onclick"] = "checkItems();";
            LoadDistributor();
        }
        catch (OdbcException odbcSQLEx)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, FillCombo Function", odbcSQLEx.ToString());
        }
    }
    /// <summary>
    /// Builds one query that unions the area ids under each selected area and joins them to
    /// pdistributor. For example, an area value "A1,B2" produces "select areaid ... like '%A1%'
    /// union select areaid ... like '%B2%'" inside the derived table Area. The result is bound to
    /// chkDistributor, ordered by distributor name.
    /// </summary>
    private void LoadDistributor()
    {
        string strArea = "";
        string[] spltArea;
        
        DataSet dsDistributor = new DataSet();
        
        // An empty TempSchemeArea falls back to the user's own area list. A null session entry is
        // not equal to "", so it takes the else branch.
        if ((string)Session["TempSchemeArea"] == "")
        {
            strArea = (string)Session["UserAreaID"];
        }
        else
        {
            strArea = (string)Session["TempSchemeArea"];
        }
        // Each comma-separated area id becomes one subquery. The first one has no leading "union",
        // which is why index 0 is handled separately in the loop.
        spltArea = strArea.Split(',');
        strQuery = "select distributorid as id,distributor as Name from pdistributor,(";
        for (int j = 0; j < spltArea.Length; j++)
        {
            if (j == 0)
            {
                // Single quotes are doubled so each area id stays inside its SQL string literal.
                // LIKE '%...%' matches any AreaParentId that contains the id as a substring.
                strQuery += "select areaid from AreaParentList where AreaParentId like '%" + spltArea[j].Replace("'", "''") + "%'";
               
            }
            else
            {
                strQuery += " union select areaid from AreaParentList where AreaParentId like '%" + spltArea[j].Replace("'", "''") + "%' ";
            }
        }
        // This closes the derived table, aliases it Area, and keeps only distributors whose AREAID
        // is one of the unioned area ids.
        strQuery += ") as Area where pdistributor.AREAID = Area.Areaid order by distributor";

        dsDistributor = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strQuery);
        chkDistributor.DataSource = dsDistributor;
        chkDistributor.DataTextField = "Name";
        chkDistributor.DataValueField = "id";
        chkDistributor.DataBind();
    }
    /// <summary>
    /// Saves the scheme master. Mode '0' inserts and Mode '1' updates the record named by the
    /// query-string Id. Checks run as an if/else-if chain, so only the first failing rule sets
    /// lblErrorMsg and nothing is saved. On success, the id from the out parameter goes into
    /// hfSchemeid, and the master panels are disabled so only slabs can be worked on. Any exception
    /// is logged and reported as "Can't Save Record !".
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string strId = "0";
        char Mode = '0';
        string strContributionItem = string.Empty;
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
        bool bIsValid = true;
        // Any value other than "" selects update mode. A missing Id gives null, which also differs
        // from "" and so also selects Mode '1'.
        if (Request.QueryString["Id"] != "")
        {
            Mode = '1';
            strId = Request.QueryString["Id"];
        }

        try
        {
            //array to store pids
            string[] strPid = null, strCid = null, strAreaID = null, SpName = null;
            int i = 0,nSchemeQuantityRowCount=0;
            bool bAdditionalRebate = true,bIsRoundOff=false;
            DateTime CurDate = DateTime.Today;
            DateTime daFrmDt, daToDt;
            int removeSlab = 1;
            string strClaimType = string.Empty;
            string strErrorLocation = string.Empty;
            string strErrorPosition = string.Empty;
            string strRequestId = string.Empty;
            string strSchemeIdInherit;
            Dictionary<string, string> GrpSelection = new Dictionary<string, string>();
            Dictionary<string, string> ItemSelection = new Dictionary<string, string>();

            // The value "0" means items are picked as leaf nodes in tvBrand. Any other value means
            // items come from the classification table in Session["dtItemGroup"].
            strItemSelection = (string)ViewState["strSchemeItemClassification"];
            // isCopyScheme is changed only when the CopyScheme flag exists in ViewState; otherwise
            // it keeps whatever value it already had.
            if (ViewState["CopyScheme"] != null)
            {
                if (ViewState["CopyScheme"].ToString() == "1")
                {
                    isCopyScheme = true;
                }
                else
                {
                    isCopyScheme = false;
                }
            }

            // A copied scheme can be saved only when isValidCopyScheme reports a change. The mode
            // then switches to insert with an empty id, so the copy becomes a new record instead
            // of overwriting its source.
            if (isCopyScheme)
            {
                bIsValid = isValidCopyScheme();
                if (!bIsValid)
                {
                    lblErrorMsg.Text = "Cannot save copied Scheme as no changes has been done.";
                }
                else
                {
                    Mode = '0';
                    strId = "";
                }
            }

            if (bIsValid)
            {
                // This runs ahead of the validation chain, one of whose branches rejects a
                // generation scheme while Session["SchemeArray"] is null.
                if (IsGeneration == "1" && Mode == '1' && tvBrand.CheckedNodes.Count > 0 && Session["SchemeArray"] == null)
                {
                    fillDictionary();
                }

                // Each label-based message cuts the label's last two characters, so a label such
                // as "Item :" reads "Item". The order of these branches decides which message the
                // user sees first.
                if ((string)Session["strSystemGeneratedSchemeName"] == "0" && txtName.Text.Trim() == "")
                {
                    lblErrorMsg.Text = "Please Fill Scheme Name.";
                }

                else if ((string)Session["TempSchemeArea"] == "")
                {
                    lblErrorMsg.Text = "Please Select Scheme Area.";
                    txtAreaName.Text = "";
                }
                else if (tvBrand.CheckedNodes.Count == 0 && lstItemValue.Items.Count == 0)
                {
                    // In tree mode the label text is trimmed by two characters; in classification
                    // mode the whole label text is used.
                    if (strSchemeItemClassification == "0")
                    {
                        lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                    }
                    else
                    {
                        lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length) + " for Scheme.";
                    }
                }
                else if (Session["SchemeArray"] == null && IsGeneration == "1")
                {
                    lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count > 0 && (lstValue.Items.Count > 0 || chkDistributor.SelectedIndex != -1))
                {
                    lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0,lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count == 0 && lstValue.Items.Count == 0 && chkDistributor.SelectedIndex == -1)
                {
                    lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "1" && chkDistributor.SelectedIndex == -1)
                {
                    lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else
                {
                    bool DateResult = true;
                    bool DateResult2 = true;

                    // The format is chosen by text length. A two-digit day, dash, three-letter
                    // month, dash and four-digit year is 2+1+3+1+4 = 11 characters; a one-digit
                    // day gives 10 and is checked with "d-MMM-yyyy".
                    if (lblFromDt.Text.Length == 11)
                    {
                        DateResult = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        DateResult = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }
                    if (lblToDt.Text.Length == 11)
                    {
                        DateResult2 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        DateResult2 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }

                    if (DateResult == true && DateResult2 == true)
                    {
                        // The text has already passed the format check, so Convert.ToDateTime
                        // should parse it. It parses with the current culture.
                        daFrmDt = Convert.ToDateTime(lblFromDt.Text);
                        daToDt = Convert.ToDateTime(lblToDt.Text); ;
                        // Equal from and to dates are accepted, so a one-day scheme is allowed.
                        if (daToDt >= daFrmDt)
                        {
                            Dictionary<string, string> SchemeItemQuantity = new Dictionary<string, string>();
                            if (IsGeneration == "1")
                            {
                                // For generation schemes, quantities come from the session
                                // dictionary keyed by product id. Otherwise the dictionary passed
                                // on stays empty.
                                SchemeItemQuantity = (Dictionary<string, string>)Session["SchemeArray"];
                            }
                            int j, k;
                            if (strItemSelection == "0")
                            {
                                // The array is sized to every checked node, including parents, but
                                // only leaves are stored. With three checked nodes of which one is
                                // a parent, the last slot stays null.
                                strPid = new string[tvBrand.CheckedNodes.Count];
                                if (tvBrand.CheckedNodes.Count > 0)
                                {
                                    i = 0;
                                    foreach (TreeNode node in tvBrand.CheckedNodes)
                                    {
                                        if (node.ChildNodes.Count == 0)
                                        {
                                            strPid[i++] = node.Value;
                                            // Each checked leaf with no generation quantity adds
                                            // to this count. Any non-zero count blocks the save
                                            // further down with "Please Insert Input Scheme
                                            // Provision".
                                            if (IsGeneration == "1" && SchemeItemQuantity.ContainsKey(node.Value) == false)
                                            {
                                                nSchemeQuantityRowCount = nSchemeQuantityRowCount + 1;
                                            }
                                        }
                                    }
                                }

                            }
                            else if (lstItemValue.Items.Count > 0)
                            {
                                // Rows are grouped by GroupID into quoted, comma-joined value
                                // lists. For example, rows (G1,X), (G1,Y) and (G2,Z) give
                                // "G1:''X'',''Y''" and "G2:''Z''". Because the array is sized by
                                // row count (3), its last slot stays null.
                                dtItem = (DataTable)Session["dtItemGroup"];
                                for (j = 0; j < dtItem.Rows.Count; j++)
                                {
                                    if (ItemSelection.ContainsKey(dtItem.Rows[j]["GroupID"].ToString()))
                                    {
                                        ItemSelection[dtItem.Rows[j]["GroupID"].ToString()] = ItemSelection[dtItem.Rows[j]["GroupID"].ToString()] + ",''" + dtItem.Rows[j]["ControlID"].ToString() + "''";
                                    }
                                    else
                                    {
                                        ItemSelection.Add(dtItem.Rows[j]["GroupID"].ToString(), "''" + dtItem.Rows[j]["ControlID"].ToString() + "''");
                                    }
                                }
                                strPid = new string[dtItem.Rows.Count];
                                k = 0;
                                foreach (KeyValuePair<string, string> pair in ItemSelection)
                                {
                                    strPid[k++] = pair.Key + ":" + pair.Value;
                                }
                            }
                            // The count is always zero for non-generation schemes, so for them
                            // this check always passes.
                            if (nSchemeQuantityRowCount == 0)
                            {
                                i = 0;
                                bAdditionalRebate = true;
                                // When the additional-rebate flag is "1", a non-blank contribution
                                // item must be chosen in session, or the save stops with "Please
                                // Select Contribution Item".
                                if (Session["AdditionalRebate"] != null)
                                {
                                    if ((string)Session["AdditionalRebate"] == "1")
                                    {
                                        if (Session["SelectedContributionItem"] != null)
                                        {
                                            strContributionItem = (string)Session["SelectedContributionItem"];
                                        }
                                        if (strContributionItem.Trim().Length == 0)
                                        {
                                            bAdditionalRebate = false;
                                        }
                                        else
                                        {
                                            bAdditionalRebate = true;
                                        }
                                    }
                                }
                               
                                i = 0;
                                if (bAdditionalRebate)
                                {
                                    // The array is sized to every distributor, but only ticked
                                    // ones are written from index 0 on. The trailing slots stay
                                    // null.
                                    strAreaID = new string[chkDistributor.Items.Count];
                                    foreach (ListItem li in chkDistributor.Items)
                                    {
                                        if (li.Selected)
                                            strAreaID[i++] = li.Value;
                                    }
                                    i = 0;
                                    // Every customer in the list is sent, not only selected ones,
                                    // because the list holds the customers already picked for the
                                    // scheme.
                                    strCid = new string[lstCustomer.Items.Count];
                                    foreach (ListItem li in lstCustomer.Items)
                                    {
                                        strCid[i++] = li.Value;
                                    }
                                    i = 0;

                                    // Index 0 is the "Select Scheme" placeholder inserted by
                                    // fillCombo, which maps to no inherited scheme.
                                    if (ddlScheme.SelectedIndex != 0)
                                    {
                                        strSchemeIdInherit = ddlScheme.SelectedValue.ToString();
                                    }
                                    else
                                    {
                                        strSchemeIdInherit = "";
                                    }
                                    // With system-generated names turned on, the name is built
                                    // from strPid and overwrites whatever was typed in txtName.
                                    if ((string)Session["strSystemGeneratedSchemeName"] == "1")
                                    {
                                        txtName.Text = SchemeName(strPid);
                                    }
                                    // The first scheme type sends removeSlab 1; every other type
                                    // sends 0.
                                    if (rblSchemeType.SelectedIndex == 0)
                                    {
                                        removeSlab = 1;
                                    }
                                    else
                                    {
                                        removeSlab = 0;
                                    }
                                    if (ddlClaimType.SelectedIndex == 0)
                                    {
                                        strClaimType = "";
                                    }
                                    else
                                    {
                                        strClaimType = ddlClaimType.SelectedValue;
                                    }
                                    // Group values are grouped the same way as item
                                    // classifications: GroupID maps to a quoted, comma-joined list
                                    // of ControlIDs. The dictionary stays empty when no group
                                    // value was added.
                                    if (lstValue.Items.Count > 0)
                                    {
                                        dtGroupValue = (DataTable)Session["dtGroupValue"];
                                        for (k = 0; k < dtGroupValue.Rows.Count; k++)
                                        {
                                            if (GrpSelection.ContainsKey(dtGroupValue.Rows[k]["GroupID"].ToString()))
                                            {
                                                GrpSelection[dtGroupValue.Rows[k]["GroupID"].ToString()] = GrpSelection[dtGroupValue.Rows[k]["GroupID"].ToString()] + ",''" + dtGroupValue.Rows[k]["ControlID"].ToString() + "''";
                                            }
                                            else
                                            {
                                                GrpSelection.Add(dtGroupValue.Rows[k]["GroupID"].ToString(), "''" + dtGroupValue.Rows[k]["ControlID"].ToString() + "''");
                                            }
                                        }
                                    }
                                    WriteToSelsalixAuditLog("Logging in for Scheme Master");
                                    // SpName is still null when it is passed here. The new or
                                    // updated id comes back through strRequestId and is stored in
                                    // hfSchemeid, which both delete handlers read.
                                    UpdateSchemeMasterInLine(ConfigurationSettings.AppSettings["ConnectionString"], strId, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), GrpSelection, strAreaID, SchemeItemQuantity, strPid, strCid, Mode, loginStatus, (string)Session["TempSchemeArea"], chkGroupApplicability.Checked, strSchemeIdInherit, SpName, chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked, IsGeneration, removeSlab, txtRemark.Text, chkProRata.Checked, chkMaxLimit.Checked,ddlSchemeRounding.SelectedValue,rblSchemeApplicable.SelectedValue,rblSchemeBeneficiary.SelectedValue,ddlLiftingUOM.SelectedValue,ddlFreeQuantityUOM.SelectedValue, strClaimType,chkSlabAsPerDistributor.Checked, chkGroupScheme.Checked, chkAdditionalRebate.Checked, (string)Session["SelectedContributionItem"], chkIsInvoiceBasedScheme.Checked, rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out strRequestId);
                                    hfSchemeid.Value = strRequestId;
                                    WriteToSelsalixAuditLog("Logging out for Scheme Master");
                                    // Response.Write places this script ahead of the rendered
                                    // page, so the browser resizes the window as the response
                                    // loads.
                                    Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");

                                    btnAdd.Visible = false;

                                    uplSchemeSlan.Visible = true;
                                    // Button2_Click is called directly with a null sender and null
                                    // event args.
                                    Button2_Click(null, null);
                                    // The master and detail panels are locked after saving.
                                    // Whether editing can be reopened depends on IsEditScheme: "0"
                                    // hides the edit and whole-delete buttons.
                                    pnlSchemeMaster.Enabled = false;
                                    pnlSchemeDetails.Enabled = false;
                                    if (IsEditScheme == "0")
                                    {
                                        btnEditScheme.Visible = false;
                                        btnDeleteWhole.Visible = false;
                                    }
                                    else
                                    {
                                        btnEditScheme.Visible = true;
                                        btnEditScheme.Enabled = true;
                                        btnDeleteWhole.Visible = true;
                                    }
                                    lblMode.Text = txtName.Text;
                                }
                                else
                                {
                                    lblErrorMsg.Text = "Please Select Contribution Item";
                                }
                            }
                            else
                            {
                                lblErrorMsg.Text = "Please Insert Input Scheme Provision(Generation rate)";
                            }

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
            }
        }
        catch (Exception odbcSQLEx)
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", odbcSQLEx.ToString());
            WriteToSelsalixAuditLog("Logging out for Scheme Master with exception");
            lblErrorMsg.Text = "Can't Save Record !";
        }
    }
    /// <summary>
    /// Clears the slab session entry, then writes script that clicks btnGo on the opener page and
    /// closes this pop-up window.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Session["Slab"] = "";
        Session["Slab"] = null;
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");        
    }
    /// <summary>
    /// Deletes the master, detail and slab rows for hfSchemeid in one ODBC transaction. The
    /// transaction commits only after all three statements succeed. An OdbcException rolls it back
    /// and shows the driver message.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection cn = null;
        OdbcCommand cm = null;
        OdbcTransaction trn = null;
        string strQuery;
        OdbcCommand cmdBlock = null;
        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            cn = new OdbcConnection();
            cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            cn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cm = new OdbcCommand();
            cmdBlock = new OdbcCommand();
            trn = cn.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cm.Connection = cn;
            cm.Transaction = trn;

            cmdBlock.Connection = cn;
            cmdBlock.Transaction = trn;
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
            // This first audit entry logs whatever valuesAfterOperation holds before this handler
            // assigns it below.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            WriteToSelsalixAuditLog("Logging in for Scheme Master Delete");
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // ODBC binds the ? placeholders by position, so the parameter name is ignored and only
            // the order of AddWithValue calls counts.
            strQuery = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            // The command is reused for each delete, so its parameters are cleared each time to
            // leave exactly one value for the single placeholder.
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@Id", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            strQuery = "DELETE FROM Schemedetails WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From Schemedetails with SchemeId " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            strQuery = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            // By this point valuesAfterOperation holds only the last message, the schemeslabs one,
            // so that is the message this entry logs.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";
            trn.Commit();
            WriteToSelsalixAuditLog("Logging out for Scheme Master Delete");
            Session.Remove("valuesBeforeOperation");
        }
        catch (OdbcException odbcSQLEx)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", odbcSQLEx.ToString());
            if (trn != null)
            {
                trn.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Scheme Master Delete with exception");
            lblErrorMsg.Text = "Can't Delete Record !" + odbcSQLEx.Message.ToString();
        }
        finally
        {
            // The connection is closed whether the deletes committed or rolled back.
            if (cn.State == ConnectionState.Open)
            {
                cn.Close();
            }
        }
        // This script runs after both success and failure, so the opener's list is refreshed and
        // the pop-up closes either way.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
    private void navigatorSetting(bool bVal)
    {

    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int for this cast. The grid is rebound from
        // Session["dsSlab"] on the new page, and the paging figures are kept in session. PagesSlab
        // is the product of page count and rows per page; for example, 4 pages × 10 rows gives 40.
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        Session["PagesSlab"] = PageCount * Oldds;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the right navigator, driven by the left navigator's command argument.
        dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
        Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
        Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
        PageCount = Convert.ToInt32(Session["slabPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
        Session["PagesSlab"] = PageCount * Oldds;
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the other navigators, driven by the centre navigator's command argument.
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
    /// Set CurrentPageIndex before calling this, because DataBind renders whichever page is current
    /// from the session slab dataset.
    /// </summary>
    private void BindGrid()
    {

        dgSchemeSlabs.DataSource = (DataSet)Session["dsSlab"];
        dgSchemeSlabs.DataBind();
    }
    /// <summary>
    /// The built-in DataGrid pager supplies the new index, and the grid is rebound from session.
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
    /// Runs the same transactional three-table delete as btnDelete_Click. Unlike that handler, it
    /// leaves valuesBeforeOperation in session, and on failure it sets the error label before
    /// writing the audit line.
    /// </summary>
    protected void btnDeleteWhole_Click(object sender, EventArgs e)
    {
        OdbcConnection cn = null;
        OdbcCommand cm = null;
        OdbcTransaction trn = null;
        string strQuery;
        OdbcCommand cmdBlock = null;
        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            cn = new OdbcConnection();
            cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            cn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cm = new OdbcCommand();
            cmdBlock = new OdbcCommand();
            trn = cn.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cm.Connection = cn;
            cm.Transaction = trn;

            cmdBlock.Connection = cn;
            cmdBlock.Transaction = trn;
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            WriteToSelsalixAuditLog("Logging in for Scheme Master Whole scheme Delete");
            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            strQuery = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@Id", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            strQuery = "DELETE FROM Schemedetails WHERE SchemeId=?";
            // The audit text here names SchemeAreaApplicability, while the statement deletes from
            // Schemedetails.
            valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            strQuery = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
            cm.CommandText = strQuery;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
            cm.ExecuteNonQuery();
            
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";
            trn.Commit();
            WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete");        
        }
        catch (OdbcException odbcSQLEx)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", odbcSQLEx.ToString());
            if (trn != null)
            {
                trn.Rollback();
            }
            lblErrorMsg.Text = "Can't Delete Record !" + odbcSQLEx.Message.ToString();
            WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete with exception");
        }
        finally
        {
            if (cn.State == ConnectionState.Open)
            {
                cn.Close();
            }
        }
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
    /// <summary>
    /// View state is read from session instead of the page's hidden field. The slot is keyed by URL
    /// path, so pages at the same path in one session share a single slot.
    /// </summary>
    protected override object LoadPageStateFromPersistenceMedium()
    {
        return Session["ViewState-" + Request.Url.AbsolutePath];
    }

    protected override void SavePageStateToPersistenceMedium(object state)
    {
        Session["ViewState-" + Request.Url.AbsolutePath] = state;
        // An empty __VIEWSTATE hidden field is still emitted, while the real state stays on the
        // server.
        RegisterHiddenField("__VIEWSTATE", "");
    }
    /// <summary>
    /// Gets the user's area from usermaster, keeping the session area when the lookup returns
    /// nothing. It then passes that area to PopulateTree and writes script that clicks Button1 to
    /// trigger a postback.
    /// </summary>
    protected void btnLstArea_Click(object sender, EventArgs e)
    {
        String AreaId = Session["UserAreaID"].ToString();
        OdbcConnection Conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Conn.Open();
        OdbcCommand cmdAreaId = new OdbcCommand("select areaid from usermaster where id = ?", Conn);
        // A missing UserId binds an empty string, which matches no user, so ExecuteScalar returns
        // null and the session area is kept.
        cmdAreaId.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? "");
        object objArea = cmdAreaId.ExecuteScalar();
        if (objArea != null && objArea != DBNull.Value)
        {
            AreaId = objArea.ToString();
        }
        Conn.Close();
        Session["ErrorPosition"] = "Before  PopulateTree()";
        PopulateTree(AreaId);
        string strs = "<script language=JavaScript>document.getElementById('Button1').click();</script>";
        Response.Write(strs);
    }
    public void PopulateTree(string parentID)
    {
    }
    /// <summary>
    /// Loads a tree node's children when the node is expanded. The node's value is passed both as
    /// the function argument and as the parentcode filter, so only the direct children of that area
    /// come back. Each row becomes a collapsed child node showing the name, with the area code as
    /// its value.
    /// </summary>
    protected void tvArea_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode tempNode = e.Node;
        string ID = tempNode.Value;
        DataTable dtAreaTree = new DataTable();
        DataSet dtsAreaTree = new DataSet();
        OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select AREALEVEL,PARENTCODE,AREACODE,AREANAME from dbo.fnGetTreeAreaChildren(?) where parentcode = ?", cnn);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@AreaId", ID);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@ParentCode", ID);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        adptAreaTree.Fill(dtsAreaTree, "AreaTree");
        dtAreaTree = dtsAreaTree.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";

        foreach (DataRow dR in dtAreaTree.Rows)
        {
            //AREALEVEL,PARENTCODE,AREACODE,AREANAME
            int arealevel = Convert.ToInt32(dR["AREALEVEL"]);
            string pId = Convert.ToString(dR["PARENTCODE"]);
            string id = Convert.ToString(dR["AREACODE"]);
            string name = Convert.ToString(dR["AREANAME"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode tn = new TreeNode(name, id);
            arealevel = arealevel - 1;

            tempNode.ChildNodes.Add(tn);
            Session["ErrorPosition"] = "After  Childrean node object";
            // New children start collapsed, so each shows only its own name until the user expands
            // it.
            tn.Collapse();
        }
    }
    /// <summary>
    /// This is the server handler for the Button1 click that btnLstArea_Click triggers with script.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
    }
}
