/*
 * Code-behind for a popup page that edits one scheme, with area, items, customers or groups,
 * distributors and slabs. fillCombo fills every lookup dropdown from the database and ends by
 * calling LoadDistributor, which lists the distributors under the scheme's areas. btnAdd_Click
 * runs its checks in a fixed order, then builds item, distributor, customer and group arrays and
 * passes them to UpdateSchemeMasterInLine. After that it locks the master panels and shows the
 * slab section. The two delete handlers remove master, detail and slab rows in one ODBC
 * transaction, then refresh the opener window and close the popup. Page view state, slab data and
 * area choices are shared through Session.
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
using System.Data.Odbc;
using Microsoft.Win32;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;

public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Walks an XML subtree depth first and adds the Value of each node to lbNodes. Only element
    /// nodes are descended into. intLevel is raised by one for each level of depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode xn;
        
        // Element nodes have a null Value, so only value-carrying nodes such as text, CDATA or
        // comments add an entry.
        String strToCheck = xnod.Value;
        
        if (strToCheck != null)
        {
             lbNodes.Items.Add(strToCheck);
        }
        // Attributes are not in an element's child list, so this walk never visits them.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }
   /// <summary>
   /// Binds the scheme, UOM, claim type, customer group and item group dropdowns in that order,
   /// then loads distributors. Session ErrorLocation and ErrorPosition serve as breadcrumbs for
   /// error reporting. An OdbcException is logged and the remaining bindings are skipped.
   /// </summary>
   private void fillCombo()
    {
        Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown ";
        try
        {
            ddlScheme.DataSource = cmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Schememaster");
            ddlScheme.DataTextField = "Name";
            ddlScheme.DataValueField = "id";
            ddlScheme.DataBind();
            // The placeholder is inserted after DataBind because DataBind would clear it.
            // btnAdd_Click treats index 0 as "no territory selected".
            ddlScheme.Items.Insert(0, "Select Scheme");


            // One DataSet holding only quantity UOMs feeds both the lifting and the free quantity
            // dropdowns.
            DataSet UOMDs = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", "select * from UOMMaster where IsQuantity ='1'");

            ddlLiftingUOM.DataSource = UOMDs;
            ddlLiftingUOM.DataTextField = "UOMDescription";
            ddlLiftingUOM.DataValueField = "ID";
            ddlLiftingUOM.DataBind();

            // The row flagged ConvToBase = '1' gives the default selection. Its first column is
            // read by position from the select * result, and both dropdowns start on that value.
            DataRow[] drs = UOMDs.Tables[0].Select("ConvToBase = '1'");
            ddlLiftingUOM.SelectedValue = drs[0][0].ToString();


            ddlFreeQuantityUOM.DataSource = UOMDs;
            ddlFreeQuantityUOM.DataTextField = "UOMDescription";
            ddlFreeQuantityUOM.DataValueField = "ID";
            ddlFreeQuantityUOM.DataBind();

            ddlFreeQuantityUOM.SelectedValue = drs[0][0].ToString();


            DataSet DSClaimType;
            DSClaimType = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ClaimType", "select ID,Name from SUBGROUPMASTER where GroupId ='CLAIMTYPE'");
            // Claim types are bound only when the query returns rows. The placeholder is inserted
            // either way, so index 0 is always "Select Claim Type", which btnAdd_Click maps to an
            // empty claim type id.
            if (DSClaimType.Tables.Count > 0)
            {
                if (DSClaimType.Tables[0].Rows.Count > 0)
                {
                    ddlClaimType.DataSource = DSClaimType;
                    ddlClaimType.DataTextField = "Name";
                    ddlClaimType.DataValueField = "id";
                    ddlClaimType.DataBind();
                }
            }
            ddlClaimType.Items.Insert(0, "Select Claim Type");


            // strInvalidCustomerClassification is pasted as text into the NOT IN list, so it must
            // already hold a comma-separated list of SQL values, or the query fails.
            DataSet dsCombo = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + ")) order by ControlName");
            ddlGroup.DataSource = dsCombo;
            ddlGroup.DataTextField = "ControlName";
            ddlGroup.DataValueField = "ControlId";
            ddlGroup.DataBind();
            ddlGroup.Items.Insert(0, "Select Group");


            // Same pattern as the customer groups, filtered to 'ITEM' applicability and excluding
            // strInvalidItemClassification.
            DataSet dsItemClass = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + ")) order by ControlName");
            ddlItemGroup.DataSource = dsItemClass;
            ddlItemGroup.DataTextField = "ControlName";
            ddlItemGroup.DataValueField = "ControlId";
            ddlItemGroup.DataBind();
            ddlItemGroup.Items.Insert(0, "Select Classification");

            // Clicking the all-item-group checkbox runs the client-side checkItems function.
            chkAllItemGroup.Attributes["onclick"] = "checkItems();";
                      
          
            // Distributors depend on the Session area values, so they are loaded after the
            // dropdowns.
            LoadDistributor();
          

        }
        catch (OdbcException exp1)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, FillCombo Function", exp1.ToString());
        }
    }
    /// <summary>
    /// Fills chkDistributor with distributors whose area appears under any of the chosen parent
    /// areas. One UNION branch and one LIKE parameter are added per comma-separated area id. For
    /// example, "A,B" produces two subselects joined by union, with parameters "%A%" and "%B%".
    /// </summary>
    private void LoadDistributor()
    {

        string AllAreaID = "";

        DataSet dsDistributor = new DataSet();
        // An empty TempSchemeArea falls back to the user's own area list. Any other value is used
        // as the scheme's area list.
        if ((string)Session["TempSchemeArea"] == "")
        {
            AllAreaID = (string)Session["UserAreaID"];
        }
        else
        {
            AllAreaID = (string)Session["TempSchemeArea"];
        }
        string[] AllAreaId = AllAreaID.Split(',');

        using (OdbcConnection distributorConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
        {
            OdbcCommand distributorCommand = new OdbcCommand();
            distributorCommand.Connection = distributorConn;

            // strQuery is a page-level field, so this text replaces whatever it held before.
            strQuery = "select distributorid as id,distributor as Name from pdistributor,(";
            for (int i = 0; i < AllAreaId.Length; i++)
            {
                if (i == 0)
                {
                    strQuery = strQuery + "select areaid from AreaParentList where AreaParentId like ?";
                }
                else
                {
                    strQuery = strQuery + " union select areaid from AreaParentList where AreaParentId like ? ";

                }
                // ODBC parameters are positional (the ? markers), so the names are ignored and the
                // order of the AddWithValue calls must match the order of the branches. The %
                // wrapping makes this a substring match: id "1" also matches a parent id of "11".
                distributorCommand.Parameters.AddWithValue("@AreaParentId" + i, "%" + AllAreaId[i] + "%");
            }
            // The unioned area ids become the derived table Area, which is joined on AREAID to
            // select the distributors.
            strQuery = strQuery + ") as Area where pdistributor.AREAID = Area.Areaid order by distributor";
            distributorCommand.CommandText = strQuery;
            OdbcDataAdapter distributorAdapter = new OdbcDataAdapter(distributorCommand);
            // The adapter opens and closes the connection itself during Fill. The using block then
            // disposes it before the DataSet is bound below.
            distributorAdapter.Fill(dsDistributor);
        }
        chkDistributor.DataSource = dsDistributor;
        chkDistributor.DataTextField = "Name";
        chkDistributor.DataValueField = "id";
        chkDistributor.DataBind();  
        
    }
    /// <summary>
    /// Save handler. Mode '1' updates the scheme whose id comes from the query string; mode '0'
    /// inserts a new one. Copied schemes are forced into insert mode. A chain of checks shows only
    /// the first failing message, and nothing is saved while any check fails. On success the scheme
    /// id goes to hfSchemeid and the page switches to slab entry.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string strResult = "0";
        char sMode = '0';
        HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
        bool blnIsValidScheme = true;

        // Only the empty string counts as "no id". Any other value switches to edit mode '1' and
        // becomes the id passed as strResult.
        if (Request.QueryString["Id"] != "")
        {
            sMode = '1';
            strResult = Request.QueryString["Id"];
        }
        try
        {
            string[] itemList = null;
            string[] customerList = null;
            string[] distributorList = null;
            string[] mobileList = null;

            int k = 0;
            int l = 0;
            bool AdditionalRebateFlag = true;

            DateTime dtFromDate, dtToDate;

            string strContributionItemIds = string.Empty;

            System.Collections.Generic.Dictionary<string, string> dicGroupInfo = new Dictionary<string, string>();// GroupSelection
            System.Collections.Generic.Dictionary<string, string> dicItemInfo = new Dictionary<string, string>();// Item Selection

            // "0" means items come from the tvBrand tree. Any other value means they come from the
            // item classification groups in Session dtItemGroup.
            strItemSelection = (string)ViewState["strSchemeItemClassification"];

            // The ViewState flag "1" marks a copied scheme. Without the flag, isCopyScheme keeps
            // its current value.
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
            // A copy is saved only if isValidCopyScheme reports changes. It is then inserted as a
            // new scheme, with mode '0' and an empty id.
            if (isCopyScheme)
            {
                blnIsValidScheme = isValidCopyScheme();

                if (!blnIsValidScheme)
                {
                    lblErrorMsg.Text = "Cannot save copied Scheme as no changes has been done.";
                }
                else
                {
                    sMode = '0';
                    strResult = "";
                }
            }

            if(blnIsValidScheme)
            {
                // Runs before the checks below because, for generation schemes, they require
                // Session SchemeArray to be present.
                if (IsGeneration == "1" && sMode == '1' && tvBrand.CheckedNodes.Count > 0 && Session["SchemeArray"] == null ) // Validate Scheme Array
                {
                    fillDictionary();
                }

                // Each else-if branch stops at the first problem. Only the final else reaches the
                // date checks and the save.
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
                    if (strSchemeItemClassification == "0")
                    {
                        // In tree mode the last two characters of the label text are trimmed off.
                        // In group mode the full label text is used.
                        lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                    }
                    else
                    {
                        lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length) + " for Scheme."; ;
                    }
                    
                }
                else if (Session["SchemeArray"] == null && IsGeneration == "1")
                {
                    lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && (lstCustomer.Items.Count > 0) && ((lstValue.Items.Count > 0) || chkDistributor.SelectedIndex != -1))
                {
                    lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && (lstCustomer.Items.Count == 0) && (lstValue.Items.Count == 0) && (chkDistributor.SelectedIndex == -1))
                {
                    lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "1" && (chkDistributor.SelectedIndex == -1))
                {
                    lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0,lblDistributor.Text.Length-2);
                }
                else
                {
                    bool validFromDate = true, validToDate = true;
                    // A two-digit day with a three-letter month and a four-digit year gives
                    // 2+1+3+1+4 = 11 characters. Any other length is validated with the
                    // single-digit-day pattern.
                    if (lblFromDt.Text.Length == 11)
                    {
                        validFromDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        validFromDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }


                    if (lblToDt.Text.Length == 11)
                    {
                        validToDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        validToDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }
                    // The scheme proceeds only when both dates pass their format check.
                    if ((validFromDate && validToDate) != false)
                    {
                        dtFromDate = Convert.ToDateTime(lblFromDt.Text);
                        dtToDate = Convert.ToDateTime(lblToDt.Text);

                        // Equal from and to dates are allowed.
                        if (dtToDate >= dtFromDate)
                        {
                            Dictionary<string, string> dictSchemeDetails = new Dictionary<string, string>();
                            if (IsGeneration == "1")
                            {
                                // For generation schemes SchemeArray maps an item value to its
                                // generation entry. Otherwise the dictionary stays empty.
                                dictSchemeDetails = (Dictionary<string, string>)Session["SchemeArray"];
                            }
                            // Only leaf nodes become items. The array is sized by all checked
                            // nodes, so when parent nodes are checked the trailing slots stay
                            // null. For example, two checked leaves plus one checked parent give a
                            // length of 3 with the last slot null. l counts leaves that have no
                            // entry in SchemeArray.
                            if (strItemSelection == "0")
                            {
                                itemList = new string[tvBrand.CheckedNodes.Count];
                                if (tvBrand.CheckedNodes.Count > 0)
                                {
                                    k = 0;
                                    foreach (TreeNode child in this.tvBrand.CheckedNodes)
                                    {
                                        if (child.ChildNodes.Count == 0)
                                        {
                                            itemList[k++] = child.Value;
                                            if (IsGeneration == "1")
                                            {
                                                if (!dictSchemeDetails.ContainsKey(child.Value))
                                                {
                                                    l = l + 1;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else if (lstItemValue.Items.Count > 0)
                            {
                                // Groups the Session dtItemGroup rows by GroupID, joining
                                // ControlIDs wrapped in doubled single quotes. For example, rows
                                // (G1,A), (G1,B) and (G2,C) give G1 → ''A'',''B'' and G2 → ''C''.
                                dtItem = (DataTable)Session["dtItemGroup"];
                                for (int j = 0; j < dtItem.Rows.Count; j++)
                                {

                                    if (dicItemInfo.ContainsKey(dtItem.Rows[j]["GroupID"].ToString()))
                                    {
                                        dicItemInfo[dtItem.Rows[j]["GroupID"].ToString()] = dicItemInfo[dtItem.Rows[j]["GroupID"].ToString()] + ",''" + dtItem.Rows[j]["ControlID"].ToString() + "''";
                                    }
                                    else
                                    {
                                        dicItemInfo.Add(dtItem.Rows[j]["GroupID"].ToString(), "''" + dtItem.Rows[j]["ControlID"].ToString() + "''");
                                    }
                                }

                                // The array is sized by row count, not group count. With the
                                // example above it holds "G1:''A'',''B''", "G2:''C''" and one null
                                // slot.
                                itemList = new string[dtItem.Rows.Count];
                                int intItem = 0;
                                foreach (KeyValuePair<string, string> kv in dicItemInfo)
                                {
                                    itemList[intItem++] = kv.Key + ":" + kv.Value;
                                }
                            }

                            // A nonzero l means some item lacks a generation rate, which leads to
                            // the message at the end of this block.
                            if (l == 0)
                            {

                                k = 0;
                                AdditionalRebateFlag = true;
                                // When additional rebate is "1", the scheme can only be saved if
                                // Session SelectedContributionItem is non-blank. Otherwise the
                                // contribution item message is shown.
                                if (Session["AdditionalRebate"] != null)
                                {
                                    if ((string)Session["AdditionalRebate"] == "1")
                                    {
                                        if (Session["SelectedContributionItem"] != null)
                                        {
                                            strContributionItemIds = (string)Session["SelectedContributionItem"];
                                        }
                                        if (strContributionItemIds.Trim().Length == 0)
                                        {
                                            AdditionalRebateFlag = false;
                                        }
                                        else
                                        {
                                            AdditionalRebateFlag = true;
                                        }
                                    }
                                }


                                k = 0;
                                if (AdditionalRebateFlag)
                                {
                                    // Sized by all distributors. Selected values are packed at the
                                    // front, and the unselected tail stays null.
                                    distributorList = new string[chkDistributor.Items.Count];
                                    foreach (ListItem chkItem in chkDistributor.Items)
                                    {
                                        if (chkItem.Selected == true)
                                        {
                                            distributorList[k++] = chkItem.Value;
                                        }
                                    }
                                    k = 0;


                                    // Every entry in lstCustomer is taken, with no selection
                                    // filter.
                                    customerList = new string[lstCustomer.Items.Count];
                                    foreach (ListItem chkItem in lstCustomer.Items)
                                    {
                                        customerList[k++] = chkItem.Value;
                                    }


                                    k = 0;

                                    String sTerritoryID;
                                    // Index 0 is the placeholder inserted in fillCombo, so it maps
                                    // to an empty territory id.
                                    if (ddlScheme.SelectedIndex != 0)
                                        sTerritoryID = ddlScheme.SelectedValue.ToString();
                                    else
                                        sTerritoryID = "";

                                    // System-generated names are built from itemList and overwrite
                                    // the text box. lblMode later shows the same name.
                                    if ((string)Session["strSystemGeneratedSchemeName"] == "1")
                                    {
                                        txtName.Text = SchemeName(itemList);
                                    }

                                    int intTypeOfScheme;
                                    string strClaimTypeId;
                                    // The first scheme type option maps to 1, and any other option
                                    // maps to 0.
                                    if (rblSchemeType.SelectedIndex == 0)
                                    {
                                        intTypeOfScheme = 1;
                                    }
                                    else
                                    {
                                        intTypeOfScheme = 0;
                                    }

                                    if (ddlClaimType.SelectedIndex == 0)
                                    {
                                        strClaimTypeId = "";
                                    }
                                    else
                                    {
                                        strClaimTypeId = ddlClaimType.SelectedValue;
                                    }


                                    // Session dtGroupValue is grouped the same way as the item
                                    // groups: GroupID maps to quoted ControlIDs joined by commas.
                                    if (lstValue.Items.Count > 0)
                                    {
                                        dtGroupValue = (DataTable)Session["dtGroupValue"];
                                        for (int j = 0; j < dtGroupValue.Rows.Count; j++)
                                        {
                                            if (dicGroupInfo.ContainsKey(dtGroupValue.Rows[j]["GroupID"].ToString()))
                                            {
                                                dicGroupInfo[dtGroupValue.Rows[j]["GroupID"].ToString()] = dicGroupInfo[dtGroupValue.Rows[j]["GroupID"].ToString()] + ",''" + dtGroupValue.Rows[j]["ControlID"].ToString() + "''";
                                            }
                                            else
                                            {
                                                dicGroupInfo.Add(dtGroupValue.Rows[j]["GroupID"].ToString(), "''" + dtGroupValue.Rows[j]["ControlID"].ToString() + "''");
                                            }              

                                        }
                                    }



                                    WriteToSelsalixAuditLog("Logging in for Scheme Master");

                                    // strResult goes in as the existing id (empty for a new
                                    // scheme) and comes back through the out parameter as the
                                    // saved id. mobileList is passed as null.
                                    UpdateSchemeMasterInLine(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strResult, uid, txtName.Text, lblFromDt.Text.Trim(),
                                                      lblToDt.Text.Trim(),
                                                      dicGroupInfo,  distributorList, dictSchemeDetails, itemList, customerList, sMode, loginStatus, (string)Session["TempSchemeArea"], chkGroupApplicability.Checked,
                                                      sTerritoryID,  mobileList, chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked, IsGeneration, intTypeOfScheme, txtRemark.Text,
                                                      chkProRata.Checked, chkMaxLimit.Checked, ddlSchemeRounding.SelectedValue,
                                                      rblSchemeApplicable.SelectedValue, rblSchemeBeneficiary.SelectedValue,
                                                      ddlLiftingUOM.SelectedValue, ddlFreeQuantityUOM.SelectedValue, strClaimTypeId,
                                                      chkSlabAsPerDistributor.Checked,
                                                      chkGroupScheme.Checked, chkAdditionalRebate.Checked, (string)Session["SelectedContributionItem"], chkIsInvoiceBasedScheme.Checked,
                                                      rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out strResult);

                                    // The hidden field carries the saved id to the delete handlers
                                    // on later postbacks.
                                    hfSchemeid.Value = strResult;

                                    WriteToSelsalixAuditLog("Logging out for Scheme Master");

                                    Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");

                                    btnAdd.Visible = false;
                                    uplSchemeSlan.Visible = true; ;
                                    
                                    // Called directly with null sender and args, so Button2_Click
                                    // must not use either one.
                                    Button2_Click(null, null);

                                    // After a save the master and detail panels are locked.
                                    // IsEditScheme "0" hides the edit and delete-whole buttons;
                                    // any other value shows them.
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
        catch (Exception exp)
        {
            // Any exception is logged, closes the audit entry and shows a generic message on the
            // page.
            this.exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", exp.ToString());
            WriteToSelsalixAuditLog("Logging out for Scheme Master with exception");
            lblErrorMsg.Text = "Can't Save Record !";
        }
    }
    /// <summary>
    /// Clears slab session data, clicks btnGo on the opener window so it refreshes, closes the
    /// popup, and drops the stored before-values used for auditing.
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
    /// Deletes the scheme in hfSchemeid from SchemeMaster, Schemedetails and schemeslabs inside one
    /// transaction, committing only after all three succeed. An OdbcException rolls everything back
    /// and shows its message. The closing script is written after both success and failure.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection DelCommConn = null;
        OdbcCommand DelComm = null;
        OdbcTransaction Transaction = null;
        String strDeleteCommand;
        OdbcCommand cmCommand = null;
        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            DelCommConn = new OdbcConnection();
            DelCommConn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            DelCommConn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            DelComm = new OdbcCommand();
            cmCommand = new OdbcCommand();
            Transaction = DelCommConn.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";

            DelComm.Connection = DelCommConn;
            DelComm.Transaction = Transaction;
            cmCommand.Connection = DelCommConn;
            cmCommand.Transaction = Transaction;

            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

            // valuesAfterOperation still holds whatever it contained before this handler ran.
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            WriteToSelsalixAuditLog("Logging in for Scheme Master Delete");
          


            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // One parameter serves all three statements because each has a single ? marker.
            DelComm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);

            strDeleteCommand = "DELETE FROM SchemeMaster WHERE Id=?";
            // Overwritten by each step, so the audit entry after the deletes records only the
            // schemeslabs message.
            valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();

            strDeleteCommand = "DELETE FROM Schemedetails WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From Schemedetails with SchemeId " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();

            strDeleteCommand = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();


            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            // Commit happens only after all three deletes and the audit call have returned without
            // an exception.
            Transaction.Commit();
            WriteToSelsalixAuditLog("Logging out for Scheme Master Delete");
            Session.Remove("valuesBeforeOperation");

        }
        catch (OdbcException exp1)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", exp1.ToString());
            if (Transaction != null)
            {
                Transaction.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Scheme Master Delete with exception");
            lblErrorMsg.Text = "Can't Delete Record !" + exp1.Message.ToString();
        }
        finally
        {
            // Closes the connection only when it is still open, on both the success and the
            // failure path.
            if (DelCommConn.State == ConnectionState.Open)
            {
                DelCommConn.Close();
            }
        }
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
    private void navigatorSetting(bool bVal)
    {
    }
    /// <summary>
    /// Moves the slab grid to the page carried in CommandArgument (which must be a boxed int),
    /// rebinds from Session, and saves paging values. PagesSlab is the product of PageCount and
    /// Oldds as read back from Session.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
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
    /// Same paging steps as dgRightNav_Command, for the left navigation control.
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
    /// Same paging steps as dgRightNav_Command, for the centre navigation control.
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
    /// Session dsSlab must already hold the slab DataSet, since every paging handler rebinds from
    /// it.
    /// </summary>
    private void BindGrid()
    {
        dgSchemeSlabs.DataSource = (DataSet)Session["dsSlab"];
        dgSchemeSlabs.DataBind();
    }
    /// <summary>
    /// Standard DataGrid paging: store the new index, then rebind.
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
    /// Same transactional three-table delete as btnDelete_Click, with whole-scheme audit messages.
    /// Unlike that handler, it leaves Session valuesBeforeOperation in place.
    /// </summary>
    protected void btnDeleteWhole_Click(object sender, EventArgs e)
    {
        OdbcConnection DelCommConn = null;
        OdbcCommand DelComm = null;
        OdbcTransaction Transaction = null;
        String strDeleteCommand;
        OdbcCommand cmCommand = null;
        try
        {
            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            DelCommConn = new OdbcConnection();
            DelCommConn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            DelCommConn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            DelComm = new OdbcCommand();
            cmCommand = new OdbcCommand();
            Transaction = DelCommConn.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";

            DelComm.Connection = DelCommConn;
            DelComm.Transaction = Transaction;
            cmCommand.Connection = DelCommConn;
            cmCommand.Transaction = Transaction;

            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            WriteToSelsalixAuditLog("Logging in for Scheme Master Whole scheme Delete");


            Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeMaster";

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            DelComm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);

            strDeleteCommand = "DELETE FROM SchemeMaster WHERE Id=?";
            valuesAfterOperation = "After Deleted Record From SchemeMaster with Id " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();

            strDeleteCommand = "DELETE FROM Schemedetails WHERE SchemeId=?";
            // Audit text for this step and the next names SchemeAreaApplicability, although the
            // statements delete from Schemedetails and schemeslabs.
            valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();

            strDeleteCommand = "DELETE FROM schemeslabs WHERE SchemeId=?";
            valuesAfterOperation = "After Deleted Record From SchemeAreaApplicability with SchemeId " + hfSchemeid.Value;
            DelComm.CommandText = strDeleteCommand;
            DelComm.ExecuteNonQuery();


            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On Schememaster";

            Transaction.Commit();

            WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete");

        }
        catch (OdbcException exp1)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", exp1.ToString());
            if (Transaction != null)
            {
                Transaction.Rollback();
            }
            lblErrorMsg.Text = "Can't Delete Record !" + exp1.Message.ToString();
            WriteToSelsalixAuditLog("Logging out for Scheme Master Whole scheme Delete with exception");
        }
        finally
        {
            if (DelCommConn.State == ConnectionState.Open)
            {
                DelCommConn.Close();
            }
        }
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");

    }
    /// <summary>
    /// View state is read from Session, keyed by the page path. Two windows open on the same page
    /// path therefore share one state object.
    /// </summary>
    protected override object LoadPageStateFromPersistenceMedium()
    {
        return Session["ViewState-" + Request.Url.AbsolutePath];
    }

    protected override void SavePageStateToPersistenceMedium(object state)
    {
        Session["ViewState-" + Request.Url.AbsolutePath] = state;
        // The hidden __VIEWSTATE field is emitted empty, so no state travels to the browser.
        this.RegisterHiddenField("__VIEWSTATE", "");
    }
    /// <summary>
    /// Uses the user's area from the usermaster table when that lookup returns a non-null value,
    /// and Session UserAreaID otherwise. It then builds the area tree and writes a script that
    /// clicks Button1 to cause a further postback.
    /// </summary>
    protected void btnLstArea_Click(object sender, EventArgs e)
    {
        String areaID = Session["UserAreaID"].ToString();
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        conn.Open();
        OdbcCommand areaCommand = new OdbcCommand("select areaid from usermaster where id = ?", conn);
        // A missing UserId is sent as an empty string instead of null.
        areaCommand.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? "");
        object vAREA = areaCommand.ExecuteScalar();
        if ((vAREA != null) && (vAREA != System.DBNull.Value))
        {
            areaID = vAREA.ToString();
        }
        conn.Close();
        Session["ErrorPosition"] = "Before  PopulateTree()";
        PopulateTree(areaID);
        String strPostBackScript = "<script language=JavaScript>document.getElementById('Button1').click();</script>";
        Response.Write(strPostBackScript);
    }
    public void PopulateTree(string parentID)
    {

    }

    /// <summary>
    /// Fills an expanding area tree node with its direct children. The node's value is used both as
    /// the function argument and as the parentcode filter, so only one level is added. Each new
    /// child is added collapsed.
    /// </summary>
    protected void tvArea_TreeNodePopulate(Object sender, TreeNodeEventArgs e)
    {


        TreeNode chknode = e.Node;
        string chkId = chknode.Value;
        DataTable areatable = new DataTable();
        DataSet areads = new DataSet();

        OdbcConnection adptCon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select AREALEVEL,PARENTCODE,AREACODE,AREANAME from dbo.fnGetTreeAreaChildren(?) where parentcode = ?", adptCon);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@areaid", chkId ?? "");
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@parentcode", chkId ?? "");
        Session["ErrorPosition"] = "After  adptAreaTree object";
        // Fill opens and closes the connection itself.
        adptAreaTree.Fill(areads, "AreaTree");
        areatable = areads.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow areaRow in areatable.Rows)
        {
            int mylevel = Convert.ToInt32(areaRow["AREALEVEL"]);
            String myParent = Convert.ToString(areaRow["PARENTCODE"]);
            String mycode = Convert.ToString(areaRow["AREACODE"]);
            String myname = Convert.ToString(areaRow["AREANAME"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNode = new TreeNode(myname, mycode);
            chknode.ChildNodes.Add(treeNode);
            Session["ErrorPosition"] = "After  Childrean node object";
            treeNode.Collapse();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
    }
}
