/*
 * Backs the scheme editor page. It fills the page's lists (scheme categories, quantity units of
 * measure, claim types, customer and item classification groups, and distributors under the chosen
 * area). btnAdd_Click checks the form in a fixed order, saves the scheme master through
 * UpdateSchemeMasterInLine and opens the slab section. The delete handlers remove a scheme from
 * three tables in one ODBC transaction. Much of the state lives in Session rather than in
 * controls: TempSchemeArea, SchemeArray, dtItemGroup, dtGroupValue and dsSlab. hfSchemeid carries
 * the id returned by a save to the delete handlers, and view state itself is stored in Session
 * under the page path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {
        #region TreeView Manipulation
        /// <summary>
        /// Walks an XML node and everything under it depth first, adding the Value of each node
        /// that has one to lbNodes in document order. Each child is visited at intLevel + 1.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // strIndent is a shared field set to two spaces per level, so level 3 gives six
            // spaces; after the walk it holds the value for the last node visited.
            strIndent = new string(' ', 2 * intLevel);
            XmlNode xnodWorking;

            // Element nodes have a null Value, so only value-bearing nodes such as text, CDATA or
            // comments become list items; an element's text reaches the list through its text
            // child.
            String str = xnod.Value;
            if (str != null)
            {
                lbNodes.Items.Add(str);
            }

            // Only elements are descended into. Their attributes are enumerated but not added, so
            // attribute values never appear in lbNodes.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap mapAttributes = xnod.Attributes;
                foreach (XmlNode xnodAttr in mapAttributes)
                {
                    // get it if you need it
                }
                if (xnod.HasChildNodes)
                {
                    // Children are walked through FirstChild and NextSibling rather than
                    // ChildNodes, recursing once per child.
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
        ///Loading Combobox
        private void fillCombo()
        {
            // ErrorLocation and ErrorPosition in Session record where the page is, for error
            // reporting, before any database call is made.
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, FillCombo Function";
            Session["ErrorPosition"] = "Before FillDropDown ";
            try
            {
                // The item, licence-type and customer data sets start empty each time the lists
                // are loaded.
                dsItem = new DataSet();

                dsLicType = new DataSet();

                dsCustomer = new DataSet();

                // A "Select Scheme" placeholder is inserted at index 0 after binding, so
                // SelectedIndex 0 means no category; btnAdd_Click sends an empty category in that
                // case.
                ddlScheme.DataSource = cmGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Schememaster");
                ddlScheme.DataTextField = "Name";
                ddlScheme.DataValueField = "id";
                ddlScheme.DataBind();
                ddlScheme.Items.Insert(0, "Select Scheme");

                // Only units with IsQuantity = '1' are listed. The same DataSet feeds both the
                // lifting and the free-quantity unit lists, so both offer the same choices.
                DataSet dsUOM = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", "select * from UOMMaster where IsQuantity ='1'");
                ddlLiftingUOM.DataSource = dsUOM;
                ddlLiftingUOM.DataTextField = "UOMDescription";
                ddlLiftingUOM.DataValueField = "ID";
                ddlLiftingUOM.DataBind();

                string strUomConv = "ConvToBase = '1'";
                // The default unit for both lists is the first column of the first row whose
                // ConvToBase is '1'. If no row matches, indexing [0] throws
                // IndexOutOfRangeException, which the OdbcException handler below does not catch.
                DataRow[] foundrowsconvBase = dsUOM.Tables[0].Select(strUomConv);
                ddlLiftingUOM.SelectedValue = foundrowsconvBase[0][0].ToString();

                ///free qty uom
                ddlFreeQuantityUOM.DataSource = dsUOM;
                ddlFreeQuantityUOM.DataTextField = "UOMDescription";
                ddlFreeQuantityUOM.DataValueField = "ID";
                ddlFreeQuantityUOM.DataBind();
                ddlFreeQuantityUOM.SelectedValue = foundrowsconvBase[0][0].ToString();

                // Claim types are the SUBGROUPMASTER rows in group CLAIMTYPE.
                DataSet dsClaimType = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "ClaimType", "select ID,Name from SUBGROUPMASTER where GroupId ='CLAIMTYPE'");

                // Claim types are bound only when rows came back, but the placeholder is inserted
                // either way, so the list always has an entry at index 0 that btnAdd_Click reads
                // as no claim type.
                if (dsClaimType.Tables.Count > 0 && dsClaimType.Tables[0].Rows.Count > 0)
                {
                    ddlClaimType.DataSource = dsClaimType;
                    ddlClaimType.DataTextField = "Name";
                    ddlClaimType.DataValueField = "id";
                    ddlClaimType.DataBind();
                }
                ddlClaimType.Items.Insert(0, "Select Claim Type");

                // Customer classification groups are those marked Applicable 'CUSTOMER', minus the
                // ids in strInvalidCustomerClassification. That value is placed into the NOT IN
                // list as text, so it must already be a list in SQL form, e.g. 'G1','G2'.
                DataSet dsGrp = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + ")) order by ControlName");
                ddlGroup.DataSource = dsGrp;
                ddlGroup.DataTextField = "ControlName";
                ddlGroup.DataValueField = "ControlId";
                ddlGroup.DataBind();
                ddlGroup.Items.Insert(0, "Select Group");

                // Item classifications and distributors are loaded last. Each can also be reloaded
                // on its own through its own method.
                LoadItemClassification();

                LoadDistributor();
            }
            catch (OdbcException ex)
            {
                // Only OdbcException is caught. A failure part way through leaves the lists after
                // the failing one unbound and is written to the log.
                exp.WriteToLog("SchemeDetails ASPX.CS Class, FillCombo Function", ex.ToString());
            }
        }

        /// <summary>
        /// Fills the item classification list with the groups marked Applicable 'ITEM', minus
        /// strInvalidItemClassification, which is placed into the query the same way as the
        /// customer list. It also wires the select-all checkbox to the client function
        /// checkItems().
        /// </summary>
        private void LoadItemClassification()
        {
            try
            {
                DataSet dsItemGrp = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + ")) order by ControlName");
                ddlItemGroup.DataSource = dsItemGrp;
                ddlItemGroup.DataTextField = "ControlName";
                ddlItemGroup.DataValueField = "ControlId";
                ddlItemGroup.DataBind();
                ddlItemGroup.Items.Insert(0, "Select Classification");
                chkAllItemGroup.Attributes["onclick"] = "checkItems();";
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeDetails ASPX.CS Class, LoadItemClassification Function", ex.ToString());
            }
        }

        /// <summary>
        /// Loads the distributors under the scheme area into chkDistributor, so the list follows
        /// whichever area is current.
        /// </summary>
        private void LoadDistributor()
        {
            string strArea = "";
            dsDistributor = new DataSet();            
            // An empty TempSchemeArea falls back to the user's own area in UserAreaID; any other
            // value of TempSchemeArea is used as the area list.
            if ((String)Session["TempSchemeArea"] == "")
                strArea = (String)Session["UserAreaID"];
            else
                strArea = (String)Session["TempSchemeArea"];

            string[] strAreaArr;
            // The area value is a comma-separated list of area ids. Each id becomes one subquery,
            // and the subqueries are joined with UNION.
            strAreaArr = strArea.Split(',');

            using (OdbcConnection connArea = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
            using (OdbcCommand cmdArea = new OdbcCommand())
            {
                strQuery = "select distributorid as id,distributor as Name from pdistributor,(";
                for (int i = 0; i < strAreaArr.Length; i++)
                {
                    // For "A1,B2" the text becomes "select ... like ? union select ... like ?",
                    // with parameters "%A1%" and "%B2%". ODBC binds ? markers by position, so the
                    // parameters are added in the same order as the markers.
                    if (i == 0)
                        strQuery += "select areaid from AreaParentList where AreaParentId like ?";
                    else
                        strQuery += " union select areaid from AreaParentList where AreaParentId like ? ";
                    // Because of the surrounding % signs, an id matches any AreaParentId that
                    // contains it anywhere as a substring, not only an exact id.
                    cmdArea.Parameters.Add(new OdbcParameter("AreaParentId" + i, OdbcType.VarChar)).Value = "%" + strAreaArr[i] + "%";
                }
                // The union becomes the derived table Area, joined to pdistributor on AREAID and
                // ordered by distributor name.
                strQuery += ") as Area where pdistributor.AREAID = Area.Areaid order by distributor";

                cmdArea.CommandText = strQuery;
                cmdArea.Connection = connArea;
                using (OdbcDataAdapter daArea = new OdbcDataAdapter(cmdArea))
                {
                    daArea.Fill(dsDistributor);
                }
            }
            // The column aliases id and Name from the query are the value and text fields used
            // here.
            chkDistributor.DataSource = dsDistributor;
            chkDistributor.DataTextField = "Name";
            chkDistributor.DataValueField = "id";
            chkDistributor.DataBind();
        }
        /// <summary>
        /// Saves the scheme master. Checks run in a fixed order, and the first failing check writes
        /// its message to lblErrorMsg, so nothing is saved while any check fails. On success the
        /// master and detail panels are locked and the slab section is opened.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            
            // The defaults mean insert a new record (mID "0", dmlFlag '0'). An Id query string
            // value other than "" switches to update mode for that id.
            mID = "0"; dmlFlag = '0';
            string strAdditionalRebateItem = string.Empty;
            Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
            bool isValidScheme = true;
            if (Request.QueryString["Id"] != "")
            {
                dmlFlag = '1';
                mID = Request.QueryString["Id"];
            }
            try
            {
                string[] strBrand = null;
                string[] strCustomers = null;
                string[] strDistributor = null;
                string[] strCustGroup = null;

                int k = 0; int intNotGenerationCount = 0; bool isAR = true; DateTime FromDate, ToDate; int rowNumber = 1;

                string claimType = string.Empty; Dictionary<string, string> dicGroupValue = new Dictionary<string, string>();
                Dictionary<string, string> dicItemValue = new Dictionary<string, string>();

                // The item selection mode decides how strBrand is built below: "0" or "" takes
                // leaves of the brand tree, "1" takes item group values, and "2" takes the
                // classification tree.
                strItemSelection = (string)ViewState["strSchemeItemClassification"];

                // CopyScheme in ViewState sets isCopyScheme only when present. When it is absent
                // the field keeps whatever value it already had.
                if(ViewState["CopyScheme"]!=null)
                {
                    if (ViewState["CopyScheme"].ToString() == "1")
                        isCopyScheme = true;
                    else
                        isCopyScheme = false;
                }
                
                // A copied scheme is saved only when isValidCopyScheme() passes. It is then forced
                // to insert mode with an empty id, so a new scheme is created instead of the
                // source being overwritten.
                if (isCopyScheme)
                {
                    isValidScheme = isValidCopyScheme();                    
                    if (!isValidScheme)
                        lblErrorMsg.Text = "Cannot save copied Scheme as no changes has been done.";
                    else
                    {
                        dmlFlag = '0';
                        mID = "";
                    }
                }

                if (isValidScheme)
                {
                    #region Fill Dictionary
                    // When an existing generation scheme (IsGeneration "1") is edited with brands
                    // checked and no SchemeArray in Session, fillDictionary() rebuilds it. The
                    // generation-rate check below needs it.
                    if ((IsGeneration == "1") && (dmlFlag == '1'))
                    {
                        if (tvBrand.CheckedNodes.Count > 0)
                        {
                            if (Session["SchemeArray"] == null)
                            {
                                fillDictionary();
                            }
                        }
                    }
                    #endregion
                    // Check order: scheme name (only when names are not system generated), scheme
                    // area, items, generation rates, customer and distributor rules, then the date
                    // range.
                    if (((string)Session["strSystemGeneratedSchemeName"] == "0") && (txtName.Text.Trim() == ""))
                        lblErrorMsg.Text = "Please Fill Scheme Name.";
                    else if ((String)Session["TempSchemeArea"] == "")
                    {
                        lblErrorMsg.Text = "Please Select Scheme Area.";
                        txtAreaName.Text = "";
                    }
                    else if (tvBrand.CheckedNodes.Count == 0 && tvItemClassification.Nodes.Count == 0)
                    {
                        // With classification mode "0" or "", the last two characters of lblItem
                        // are dropped before the label is put into the message; in other modes the
                        // full label text is used.
                        if (strSchemeItemClassification == "0" || strSchemeItemClassification == "")
                            lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                        else
                            lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length) + " for Scheme.";
                    }
                    else if ((Session["SchemeArray"] == null) && (IsGeneration == "1"))
                    {
                        lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                    }
                    else if (rblSchemeApplicable.SelectedValue == "2" && (lstCustomer.Items.Count > 0) && (lstValue.Items.Count > 0 || chkDistributor.SelectedIndex != -1)) // Customer Checking
                    {
                        lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else if (rblSchemeApplicable.SelectedValue == "2" && (lstCustomer.Items.Count == 0 && lstValue.Items.Count == 0 && chkDistributor.SelectedIndex == -1))
                    {
                        lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else if (rblSchemeApplicable.SelectedValue == "1" && chkDistributor.SelectedIndex == -1) //Distributor Checking
                    {
                        lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else
                    {
                        //Otherwise update the master
                        bool result1 = true;
                        bool result2 = true;

                        // Eleven characters matches a two-digit day: 2 + 1 + 3 + 1 + 4 for day,
                        // hyphen, month abbreviation, hyphen, year. Shorter text is checked
                        // against the single-digit-day format.
                        if (lblFromDt.Text.Length == 11)
                            result1 = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                        else
                            result1 = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");

                        if (lblToDt.Text.Length == 11)
                            result2 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        else
                            result2 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");

                        // After both labels pass validation they are parsed with
                        // Convert.ToDateTime, which uses the current culture. Equal dates are
                        // accepted, so a one-day scheme is valid.
                        if ((result1 == true) && (result2 != false))
                        {
                            FromDate = Convert.ToDateTime(lblFromDt.Text);
                            ToDate = Convert.ToDateTime(lblToDt.Text);
                            if (ToDate >= FromDate)
                            {
                               Dictionary<string, string> tempGenerationArray = new Dictionary<string, string>();

                                // For non-generation schemes an empty dictionary is passed on as
                                // the generation array.
                                if (IsGeneration == "1")
                                    tempGenerationArray = (Dictionary<string, string>)Session["SchemeArray"];

                                if (strItemSelection == "0" || strItemSelection == "")
                                {
                                    // The array is sized to all checked nodes, but only leaves are
                                    // stored, packed from the front. With one parent and three
                                    // leaves checked the length is 4 and the last slot stays null.
                                    strBrand = new string[tvBrand.CheckedNodes.Count];
                                    if (tvBrand.CheckedNodes.Count > 0)
                                    {
                                        k = 0;
                                        foreach (TreeNode tn in tvBrand.CheckedNodes)
                                            if (tn.ChildNodes.Count == 0)
                                            {
                                                strBrand[k++] = tn.Value;
                                                // Each checked leaf with no entry in the generation
                                                // array adds one to intNotGenerationCount, which
                                                // blocks the save further down.
                                                if (IsGeneration == "1")
                                                {
                                                    if (!tempGenerationArray.ContainsKey(tn.Value))
                                                    { intNotGenerationCount++; }
                                                }
                                            }

                                    }
                                }
                                else if (strItemSelection == "1")
                                {
                                    if (lstItemValue.Items.Count > 0)
                                    {
                                        // Rows of dtItemGroup are folded into one entry per
                                        // GroupID. Rows (G1,A), (G1,B), (G2,C) give G1 → 'A','B'
                                        // and G2 → 'C', stored as "G1:'A','B'" and "G2:'C'". The
                                        // array still has one slot per row, so here the third slot
                                        // stays null.
                                        dtItem = (DataTable)Session["dtItemGroup"];
                                        for (int i = 0; i < dtItem.Rows.Count; i++)
                                        {
                                            if (dicItemValue.ContainsKey(dtItem.Rows[i]["GroupID"].ToString()))
                                                dicItemValue[dtItem.Rows[i]["GroupID"].ToString()] = dicItemValue[dtItem.Rows[i]["GroupID"].ToString()] + ",'" + dtItem.Rows[i]["ControlID"].ToString() + "'";
                                            else
                                                dicItemValue.Add(dtItem.Rows[i]["GroupID"].ToString(), "'" + dtItem.Rows[i]["ControlID"].ToString() + "'");

                                        }
                                        strBrand = new string[dtItem.Rows.Count];
                                        int j = 0;
                                        foreach (KeyValuePair<string, string> item in dicItemValue)
                                        {
                                            strBrand[j++] = item.Key + ":" + item.Value;
                                        }
                                    }                                    
                                }
                                else if (strItemSelection == "2" && tvItemClassification.Nodes.Count > 0)
                                {
                                    // In mode "2" each dtItemGroup row becomes its own
                                    // "GroupID:ControlID" entry with no quoting and no merging.
                                    dtItem = (DataTable)Session["dtItemGroup"];
                                    strBrand = new string[dtItem.Rows.Count];
                                    int j = 0;
                                    for (int i = 0; i < dtItem.Rows.Count; i++)
                                    {
                                        strBrand[j++] = dtItem.Rows[i]["GroupID"].ToString() + ":" + dtItem.Rows[i]["ControlID"].ToString();
                                    }
                                }

                                #region Ordinary Scheme
                                // The save proceeds only when every checked leaf has a generation
                                // rate; the count can rise above zero only in mode "0" for
                                // generation schemes.
                                if (intNotGenerationCount == 0)
                                {
                                    k = 0; isAR = true;

                                    // When additional rebate is on, a non-blank
                                    // SelectedContributionItem is required. Otherwise isAR turns
                                    // false and "Please Select Contribution Item" is shown.
                                    if ((Session["AdditionalRebate"] != null) && ((String)Session["AdditionalRebate"] == "1"))
                                    {
                                        if (Session["SelectedContributionItem"] != null)
                                            strAdditionalRebateItem = (String)Session["SelectedContributionItem"];
                                        if (strAdditionalRebateItem.Trim().Length == 0)
                                            isAR = false;
                                        else
                                            isAR = true;
                                    }
                                    k = 0;
                                    if (isAR)
                                    {
                                        // Sized to all distributors but filled only with selected
                                        // values from the front, so the unselected tail stays
                                        // null.
                                        strDistributor = new string[chkDistributor.Items.Count];
                                        foreach (ListItem li in chkDistributor.Items)
                                        {
                                            if (li.Selected)
                                                strDistributor[k++] = li.Value;
                                        }

                                        k = 0;
                                        strCustomers = new string[lstCustomer.Items.Count];
                                        foreach (ListItem li in lstCustomer.Items)
                                        {
                                            strCustomers[k++] = li.Value;
                                        }
                                        k = 0;

                                        string strSchemeCatID;
                                        string strReturnSchemeId;
                                        if (ddlScheme.SelectedIndex != 0)
                                            strSchemeCatID = ddlScheme.SelectedValue.ToString();
                                        else
                                            strSchemeCatID = "";

                                        // With system-generated names on, txtName is overwritten
                                        // with the name built from the strBrand entries, before
                                        // the save and before lblMode reads it.
                                        if ((String)Session["strSystemGeneratedSchemeName"] == "1")
                                            txtName.Text = SchemeName(strBrand);

                                        // The first scheme type option sends rowNumber 1; any
                                        // other option sends 0.
                                        if (rblSchemeType.SelectedIndex == 0)
                                            rowNumber = 1;
                                        else
                                            rowNumber = 0;

                                        if (ddlClaimType.SelectedIndex == 0)
                                            claimType = "";
                                        else
                                            claimType = ddlClaimType.SelectedValue;

                                        if (lstValue.Items.Count > 0)
                                        {
                                            // Customer group values from Session are folded per
                                            // GroupID exactly like the item groups above, into
                                            // quoted comma-separated ControlIDs.
                                            dtGroupValue = (DataTable)Session["dtGroupValue"];
                                            for (int i = 0; i < dtGroupValue.Rows.Count; i++)
                                            {
                                                if (dicGroupValue.ContainsKey(dtGroupValue.Rows[i]["GroupID"].ToString()))
                                                    dicGroupValue[dtGroupValue.Rows[i]["GroupID"].ToString()] = dicGroupValue[dtGroupValue.Rows[i]["GroupID"].ToString()] + ",'" + dtGroupValue.Rows[i]["ControlID"].ToString() + "'";
                                                else
                                                    dicGroupValue.Add(dtGroupValue.Rows[i]["GroupID"].ToString(), "'" + dtGroupValue.Rows[i]["ControlID"].ToString() + "'");
                                            }
                                        }

                                        // These audit entries bracket the save; on an exception
                                        // the catch writes the "with exception" variant instead of
                                        // the closing entry.
                                        WriteToSelsalixAuditLog("Logging in for Scheme Master");

                                       // strCustGroup is still null at this call. The id produced
                                       // by the save comes back in strReturnSchemeId and is kept
                                       // in hfSchemeid, which both delete handlers use.
                                       UpdateSchemeMasterInLine(
                                            System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],
                                            mID, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), dicGroupValue,
                                            strDistributor, tempGenerationArray, strBrand, strCustomers, dmlFlag,
                                            loginStatus, (string)Session["TempSchemeArea"], chkGroupApplicability.Checked,
                                            strSchemeCatID, strCustGroup, chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked,
                                            IsGeneration, rowNumber, txtRemark.Text, chkProRata.Checked, chkMaxLimit.Checked, ddlSchemeRounding.SelectedValue,
                                            rblSchemeApplicable.SelectedValue, rblSchemeBeneficiary.SelectedValue, ddlLiftingUOM.SelectedValue, ddlFreeQuantityUOM.SelectedValue,
                                            claimType, chkSlabAsPerDistributor.Checked,chkGroupScheme.Checked, chkAdditionalRebate.Checked, (String)Session["SelectedContributionItem"], 
                                            chkIsInvoiceBasedScheme.Checked, rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out strReturnSchemeId);

                                        hfSchemeid.Value = strReturnSchemeId;

                                        WriteToSelsalixAuditLog("Logging out for Scheme Master");

                                        // After the save, the script widens the popup, the Add
                                        // button is hidden and the slab panel is shown.
                                        // Button2_Click is called directly with null sender and
                                        // arguments.
                                        Response.Write(
                                            "<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");
                                        btnAdd.Visible = false;
                                        uplSchemeSlan.Visible = true;

                                        Button2_Click(null, null);
                                        pnlSchemeMaster.Enabled = false;
                                        pnlSchemeDetails.Enabled = false;

                                        // IsEditScheme "0" hides both the edit and whole-scheme
                                        // delete buttons; any other value shows them and enables
                                        // editing.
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
                                        lblErrorMsg.Text = "Please Select Contribution Item";
                                }
                                else
                                {
                                    lblErrorMsg.Text = "Please Insert Input Scheme Provision(Generation rate)";
                                }
                                #endregion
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
            catch (Exception ex)
            {
                // Any exception during the save is logged, and only a generic message reaches the
                // user.
                exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for Scheme Master with exception");
                lblErrorMsg.Text = "Can't Save Record !";
            }
        }
        /// <summary>
        /// Clears the slab session value, writes a script that clicks btnGo in the opener window to
        /// refresh it, then a script that closes this window. The scripts run in the order they are
        /// written.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["Slab"] = "";
            Session["Slab"] = null;
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }
        protected void btnDelete_Click(object sender, EventArgs e)
        {            
            // Deletes the scheme in hfSchemeid from SchemeMaster, Schemedetails and schemeslabs
            // inside one transaction, writing audit entries around the deletes.
            OdbcCommand cmd = null;
            OdbcTransaction trans = null;
            try
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                conn = new OdbcConnection();
                conn.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand();
                trans = conn.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                cmd.Connection = conn;
                cmd.Transaction = trans;

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

                // The first audit entry uses whatever valuesAfterOperation holds on entry. The
                // second uses valuesBeforeOperation from Session.
                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                WriteToSelsalixAuditLog("Logging in for Scheme Master Delete");
                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;

                // One command bound to the transaction runs the three deletes in order: master,
                // details, slabs.
                string strQuery = "DELETE FROM SchemeMaster WHERE Id= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = hfSchemeid.Value;
                cmd.ExecuteNonQuery();

                valuesAfterOperation = "After Deleted Record From Schemedetails with SchemeId " + hfSchemeid.Value;

                strQuery = "DELETE FROM Schemedetails WHERE SchemeId= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value;
                cmd.ExecuteNonQuery();

                valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;

                strQuery = "DELETE FROM schemeslabs WHERE SchemeId= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value;
                cmd.ExecuteNonQuery();

                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

                // Commit happens only after all three deletes succeed. LogEntry then records the
                // deletion using the master info kept in ViewState.
                trans.Commit();
                LogEntry(dtMasterInfo, hfSchemeid.Value, "Delete");

                WriteToSelsalixAuditLog("Logging out for Scheme Master Delete");                               
                Session.Remove("valuesBeforeOperation");
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
                // Rolling back on an ODBC error means none of the three deletes stays applied.
                // Other exception types are not caught here and leave the method after finally
                // runs.
                if (trans != null)
                {
                    trans.Rollback();// Transaction is rollbacked
                }
                WriteToSelsalixAuditLog("Logging out for Scheme Master Delete with exception");
                lblErrorMsg.Text = "Can't Delete Record !" + ex.Message.ToString();
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // The refresh-and-close script is written after try/catch/finally, so the window
            // closes after an ODBC failure too, and the error text in lblErrorMsg is not left on
            // screen.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        
        }
        private void navigatorSetting(bool bVal)
        {

        }

        /// <summary>
        /// The page number comes from the navigator's CommandArgument, unboxed as an int. It is set
        /// before BindGrid so the rebind shows that page.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;

            // After rebinding, the page index, page count and rows on the current page are kept in
            // Session.
            BindGrid();
            Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
            Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
            Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
            PageCount = Convert.ToInt32(Session["slabPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
            // PagesSlab is the product of the two numbers read back, e.g. 3 pages × 10 rows gives
            // 30.
            Session["PagesSlab"] = PageCount * Oldds;

            WriteToSelsalixAuditLog("dgRightNav_Command");
        }
        /// <summary>
        /// Same steps as dgRightNav_Command; only the audit text differs.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;

            BindGrid();

            Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
            Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
            Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
            PageCount = Convert.ToInt32(Session["slabPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
            Session["PagesSlab"] = PageCount * Oldds;


            WriteToSelsalixAuditLog("dgLeftNav_Command");
        }
        /// <summary>
        /// Same steps as the other two navigators, for the center control.
        /// </summary>
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgSchemeSlabs.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SlabPgIndex"] = dgSchemeSlabs.CurrentPageIndex;
            Session["SlabPgCount"] = dgSchemeSlabs.PageCount;
            Session["OldDataSeSlab"] = dgSchemeSlabs.Items.Count;
            PageCount = Convert.ToInt32(Session["slabPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSetSlab"]);
            Session["PagesSlab"] = PageCount * Oldds;

            WriteToSelsalixAuditLog("dgCenterNav_Command");
        }
        /// <summary>
        /// The slab grid always binds to the DataSet in Session["dsSlab"], so every paging handler
        /// must rebind after changing CurrentPageIndex.
        /// </summary>
        private void BindGrid()
        {
            dgSchemeSlabs.DataSource = (DataSet)Session["dsSlab"];
            dgSchemeSlabs.DataBind();
        }
        protected void dgSchemeSlabs_PageIndexChanged(object source,
           DataGridPageChangedEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Used by the grid's own pager, as opposed to the navigator controls; the new page
            // index is applied before rebinding.
            dgSchemeSlabs.CurrentPageIndex = e.NewPageIndex;
            BindGrid();
        }

        protected void dgSchemeSlabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Removes the whole scheme with the same three deletes as btnDelete_Click, inside one
        /// transaction, and then closes the window. It returns early when access is denied.
        /// </summary>
        protected void btnDeleteWhole_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcCommand cmd;
            OdbcTransaction trans = null;
            try
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                conn = new OdbcConnection();
                conn.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand();
                trans = conn.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                cmd.Connection = conn;
                cmd.Transaction = trans;

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                WriteToSelsalixAuditLog("Logging in for Scheme Master Whole scheme Delete");
                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                String strQuery = "DELETE FROM SchemeMaster WHERE Id= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = hfSchemeid.Value;
                valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;
                Int32 iTemp = 0;
                // iTemp receives each delete's affected row count; nothing reads it afterwards.
                iTemp = cmd.ExecuteNonQuery();

                strQuery = "DELETE FROM Schemedetails WHERE SchemeId= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value;
                valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
                iTemp = cmd.ExecuteNonQuery();

                strQuery = "DELETE FROM schemeslabs WHERE SchemeId= ?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value;
                valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
                iTemp = cmd.ExecuteNonQuery();                
                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

                // Nothing is committed unless all three deletes succeed; on an ODBC error the
                // catch rolls everything back.
                trans.Commit();
                LogEntry(dtMasterInfo, hfSchemeid.Value, "Delete");

                WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete");
              
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
                if (trans != null)
                {
                    trans.Rollback();// Transaction is rollbacked
                }
                lblErrorMsg.Text = "Can't Delete Record !" + ex.Message.ToString();
                WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete with exception");
            }
            finally
            {
              
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // As in btnDelete_Click, the opener is refreshed and this window closed whether or not
            // the delete succeeded.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        }

        /// <summary>
        /// View state is kept in Session under "ViewState-" plus the page path, not in the page.
        /// Two windows of the same page therefore share one entry, with the last save winning, and
        /// an expired session yields null state.
        /// </summary>
        protected override System.Object LoadPageStateFromPersistenceMedium()
        {
            return Session["ViewState-" + Request.Url.AbsolutePath];
        }

        protected override void SavePageStateToPersistenceMedium(System.Object state)
        {
            Session["ViewState-" + Request.Url.AbsolutePath] = state;
            // An empty __VIEWSTATE field is still emitted, because ASP.NET looks for that field
            // when deciding whether a request is a postback.
            RegisterHiddenField("__VIEWSTATE", "");
        }
       

        protected void btnLstArea_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The session area is the fallback. The area stored in usermaster for the current user
            // replaces it when the query returns a non-null value.
            string strUserAreaID = Session["UserAreaID"].ToString();
            conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString());
            conn.Open();
            strQuery = "select areaid from usermaster where id = ?";
            cmd = new OdbcCommand(strQuery, conn);
            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (String)Session["UserId"];
            object returnValue = cmd.ExecuteScalar();
            if (returnValue != null && returnValue != DBNull.Value)
            {
                strUserAreaID = returnValue.ToString();
            }
            conn.Close();

            Session["ErrorPosition"] = "Before  PopulateTree()";
            PopulateTree(strUserAreaID); // Method Call
            // After the tree step, the script clicks the client element Button1 to continue on the
            // browser side.
            string strScript = "<script language=JavaScript>document.getElementById('Button1').click();</script>";
            Response.Write(strScript);
        }

        /// <summary>
        /// This body writes only an audit entry with the text "PopulateTree".
        /// </summary>
        public void PopulateTree(string parentID)
        {
            WriteToSelsalixAuditLog("PopulateTree");
        }
    }
}
