/*
 * Loads a scheme into the page, or prepares an empty one, and records a snapshot of the starting
 * values. On the first request with a query-string id, it reads the SCHEMEMASTER row, the slabs
 * and the SCHEMEDETAILS selections into the controls. Each loaded value becomes a dtMasterInfo row
 * of table, column, group id, control name and old value, with NewValue left empty. The table is
 * kept in ViewState, while dtGroupValue, dtItemGroup, the area and slab data go into Session for
 * later postbacks. On every request a per-login role XML then sets button states, and QuoteName
 * and ToIdList shape group names and id lists before they are placed in SQL text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using AjaxControlToolkit;

public partial class SchemeDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Runs on every request. Setup, settings flags and the role XML run each time, but the record
    /// loading runs only when Page.IsPostBack is false. Any exception not caught by the inner
    /// handlers is logged by the outer catch, and the finally block closes whichever of the two
    /// connections is still open.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The same connection string feeds two connections. con is used for the master reader and
        // the SCHEMEDETAILS reads, and conn for the slab adapters and the area-name lookups, so
        // the slab queries never share a connection with the open master reader.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);
        conn = new OdbcConnection(strConn);
        try
        {
            // Each row ties a database column to the control showing it. GroupId is filled only
            // for SCHEMEDETAILS rows. Because Columns.Add throws on a duplicate name, this code
            // depends on dtMasterInfo having none of these columns when the request starts.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // con is opened before any query. The load branch later closes it and reopens it, and
            // the finally block closes it on every path.
            con.Open();
            // These values are cast from Session without a null check. A missing key yields null
            // rather than an exception.
            strUserId = (string)Session["UserId"];
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            txtAreaName.Attributes.Add("readonly", "readonly");
            // This line reads TempSchemeArea before the first-load branch below resets it to "".
            // On a first load the autocomplete therefore still sees the area left over from the
            // previous page visit.
            aceCustomerName.ContextKey = (string)Session["TempSchemeArea"];
            chkAllGroup.Attributes["onclick"] = "checkAllGroup();";
            chkAllDistributor.Attributes["onclick"] = "checkDistributor();";
            lblErrorMsg.Text = "";
            // The IsGeneration setting hides btnAddRate only when it is exactly "0". The width is
            // applied either way.
            IsGeneration = cmGen.ReturnScaler(strConn, "select name from settings where id='IsGeneration'");
            if (IsGeneration == "0")
            {
                btnAddRate.Visible = false;
            }
            btnAddRate.Width = 250;

            IsEditScheme = cmGen.ReturnScaler(strConn, "select name from settings where id='EditSchemeMaster'");
            // The edit, update, whole-delete and add-slab buttons are hidden on every request,
            // postbacks included, when an id is present and EditSchemeMaster is "0". The role
            // checks at the end only touch Enabled and Disabled, so they cannot bring these
            // buttons back.
            if (Request.QueryString["id"] != "" && IsEditScheme == "0")
            {
                btnEditScheme.Visible = false;
                btnUpdate.Visible = false;
                btnDeleteWhole.Visible = false;
                btnAddSlab.Visible = false;
            }
            // Postbacks skip all loading. They only refresh the combos when Session["Return"] is
            // set.
            if (!Page.IsPostBack)
            {
                // dtGroupValue holds the customer group values and dtItemGroup the item group
                // values, each as GroupID, ControlID and ControlText. They are stored in Session
                // straight away so postback handlers always find a table with these columns, even
                // for a new scheme.
                dtGroupValue.Columns.Add("GroupID", typeof(string));
                dtGroupValue.Columns.Add("ControlID", typeof(string));
                dtGroupValue.Columns.Add("ControlText", typeof(string));
                Session["dtGroupValue"] = dtGroupValue;

                dtItemGroup.Columns.Add("GroupID", typeof(string));
                dtItemGroup.Columns.Add("ControlID", typeof(string));
                dtItemGroup.Columns.Add("ControlText", typeof(string));
                Session["dtItemGroup"] = dtItemGroup;

                // Session and ViewState flags are reset for a fresh page visit. The scheme area
                // starts as the user's own area, the temporary area list and contribution item are
                // emptied, additional rebate starts at "0", and CopyScheme is "0".
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                Session["TempSchemeArea"] = "";
                Session["SelectedContributionItem"] = string.Empty;
                Session["AdditionalRebate"] = "0";
                Session["strSystemGeneratedSchemeName"] = null;
                ViewState["CopyScheme"] = "0";

                strQuery = "select name from settings where id='SystemGeneratedSchemeName'";
                string strSysGenerateScheme = cmGen.ReturnScaler(strConn, strQuery);
                // If SystemGeneratedSchemeName is "0", the user may type the name. Any other
                // value, including a missing setting, disables txtName. The raw flag is saved in
                // Session for later handlers.
                if (strSysGenerateScheme == "0")
                {
                    txtName.Enabled = true;
                }
                else
                {
                    txtName.Enabled = false;
                }

                Session["strSystemGeneratedSchemeName"] = strSysGenerateScheme;

                // Drops any SchemeArray left in the session by an earlier visit so it cannot mix
                // with this scheme.
                if (Session["SchemeArray"] != null)
                {
                    Session.Remove("SchemeArray");
                }

                txtName.Focus();

                lblItem.Text = cmGen.getLabelName("ITEM");
                lblCustomer.Text = cmGen.getLabelName("PARTY");
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                // The last two characters of the label text are cut off before "All " is prefixed.
                // For example, a label of "Distributor :" (13 characters) becomes "All
                // Distributor". A label shorter than two characters makes Substring throw, and the
                // outer catch then ends the whole load.
                chkAllDistributor.Text = "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);

                twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
                // This runs before any saved value is assigned to a list's SelectedValue below.
                fillCombo();
                // Keeps the requested id in a hidden field so client script and later postbacks
                // can read which scheme is open.
                hfSchemeid.Value = Request.QueryString["id"];

                // Three settings are read once and cached in ViewState so postbacks can use them
                // without querying again. SCHEMECUSTOMERGROUPTREE "1" turns on the customer group
                // tree, and SCHEMEITEMCLASSIFICATION "0" selects the brand tree instead of the
                // item group lists.
                strSchemeCustomerGroupTree = cmGen.ReturnScaler(strConn, "select name from settings where id='SCHEMECUSTOMERGROUPTREE'");
                ViewState["strSchemeCustomerGroupTree"] = strSchemeCustomerGroupTree;

                strDefaultSchemeType = cmGen.ReturnScaler(strConn, "select name from settings where id='DEFAULTSCHEMETYPE'");
                ViewState["strDefaultSchemeType"] = strDefaultSchemeType;
                // DEFAULTSCHEMETYPE "0" preselects value "1" (Standard); anything else preselects
                // "2" (Application). When an existing scheme loads, its IsStandard flag overrides
                // this choice.
                if (strDefaultSchemeType == "0")
                {
                    rblSchemeType.SelectedValue = "1";//"Standard Scheme";
                }
                else
                {
                    rblSchemeType.SelectedValue = "2";//"Application Scheme";
                }

                strSchemeItemClassification = cmGen.ReturnScaler(strConn, "Select name from settings where id='SCHEMEITEMCLASSIFICATION'");
                ViewState["strSchemeItemClassification"] = strSchemeItemClassification;

                // This branch opens an existing scheme. The copy and template buttons are shown,
                // and both panels are disabled so the loaded values start out read-only.
                if (Request.QueryString["id"] != "")
                {
                    btnCopyScheme.Visible = true;
                    btnDownloadTemplate.Visible = true;
                    MyAccordion.SelectedIndex = 2;
                    txtName.Visible = true;
                    btnCancel.Text = "Cancel";
                    btnAddSlab.Disabled = false;
                    uplSchemeSlan.Visible = true;

                    if (IsEditScheme == "0")
                    {
                        btnEditScheme.Visible = false;
                    }
                    else
                    {
                        btnEditScheme.Visible = true;
                    }

                    btnAdd.Visible = false;
                    pnlSchemeDetails.Enabled = false;
                    pnlSchemeMaster.Enabled = false;
                    try
                    {
                        // A missing id becomes "". Single quotes are doubled because the id is
                        // concatenated into every query text below.
                        string strSchemeId = (Request.QueryString["id"] ?? "").Replace("'", "''");
                        // ErrorLocation and ErrorPosition act as session breadcrumbs showing how
                        // far loading got. The "Before OdbcConnection" value is overwritten at
                        // once because con is already open.
                        Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";

                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        OdbcCommand com = new OdbcCommand();
                        com.Connection = con;
                        // Convert style 106 returns the dates as "dd mon yyyy" text. The code
                        // below parses that text with DateTime.Parse and writes it back as
                        // "dd-MMM-yyyy".
                        com.CommandText = "SELECT Schememaster.Name,schememaster.ParentScheme, Convert(varchar,Schememaster.FromDate,106) As FromDate, Convert(varchar,Schememaster.ToDate,106) As ToDate, Schememaster.SchemeArea,Schememaster.GroupApplicable,schememaster.Groupavg,Schememaster.IsMultipleLicences, Schememaster.ExcludeException,Schememaster.IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,SlabAsPerDistributor,Schememaster.GroupScheme,Schememaster.AdditionalRebate,SchemeMaster.IsInvoiceBasedScheme,SchemeOnVoucherTPDate,IncludeFreeQuantityInLifting FROM SCHEMEMASTER where Schememaster.Id = '" + strSchemeId + "'";

                        OdbcDataReader dr = com.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";

                        // Only the first row is used. If no row matches, the controls keep their
                        // defaults and no SCHEMEMASTER rows are recorded, but the slab-free
                        // sections after this block still run.
                        if (dr.Read())
                        {
                            if (dr["Name"] != DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();
                            }
                            // A NULL Name is recorded as "", because DBNull.ToString() returns an
                            // empty string. The same holds for every dr[...].ToString() used in
                            // the snapshot rows below.
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Name", "", "txtName", dr["Name"].ToString(), "" });

                            if (dr["ParentScheme"] != DBNull.Value && dr["ParentScheme"].ToString() != "")
                            {
                                // Selecting a parent scheme locks both the brand tree and the
                                // scheme type, so a child scheme keeps whatever its parent defines
                                // for those.
                                ddlScheme.SelectedValue = dr["ParentScheme"].ToString();
                                tvBrand.Enabled = false;
                                rblSchemeType.Enabled = false;
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ParentScheme", "", "ddlScheme", dr["ParentScheme"].ToString(), "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ParentScheme", "", "ddlScheme", "", "" });
                            }

                            if (dr["FromDate"] != DBNull.Value) lblFromDt.Text = System.DateTime.Parse(dr["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                            // The date is parsed a second time here so the snapshot holds the same
                            // "dd-MMM-yyyy" text as the label, or "" when the column is NULL.
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FromDate", "", "lblFromDt", dr["FromDate"] != DBNull.Value ? System.DateTime.Parse(dr["FromDate"].ToString()).ToString("dd-MMM-yyyy") : "", "" });

                            if (dr["ToDate"] != DBNull.Value) lblToDt.Text = System.DateTime.Parse(dr["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ToDate", "", "lblToDt", dr["ToDate"] != DBNull.Value ? System.DateTime.Parse(dr["ToDate"].ToString()).ToString("dd-MMM-yyyy") : "", "" });

                            if (dr["GroupApplicable"] != DBNull.Value)
                            {
                                // Boolean.Parse accepts only "True" or "False" text, ignoring case
                                // and surrounding spaces. Other text throws a FormatException,
                                // which ends the load in the catch below. The snapshot then
                                // records the checkbox state as "1" or "0", so a NULL column
                                // records whatever the box already held.
                                chkGroupApplicability.Checked = Boolean.Parse(dr["GroupApplicable"].ToString());
                            }
                            if (chkGroupApplicability.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "1", "" });

                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "0", "" });
                            }
                            if (dr["Groupavg"] != DBNull.Value)
                            {
                                chkAvgGrp.Checked = Boolean.Parse(dr["Groupavg"].ToString());
                            }
                            if (chkAvgGrp.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "1", "" });
                            }
                            else
                            {

                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "0", "" });
                            }

                            if (dr["ProRata"] != DBNull.Value)
                            {
                                chkProRata.Checked = Boolean.Parse(dr["ProRata"].ToString());
                            }
                            if (chkProRata.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ProRata", "", "chkProRata", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ProRata", "", "chkProRata", "0", "" });
                            }


                            if (dr["MaxLimitValidation"] != DBNull.Value)
                            {
                                chkMaxLimit.Checked = Boolean.Parse(dr["MaxLimitValidation"].ToString());
                            }
                            if (chkMaxLimit.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "0", "" });
                            }

                            if (dr["SchemeRounding"] != DBNull.Value)
                            {
                                // An empty SchemeRounding string is not assigned, so the list
                                // keeps its current selection. The snapshot still records the raw
                                // text.
                                if (dr["SchemeRounding"].ToString() != "")
                                {
                                    ddlSchemeRounding.SelectedValue = dr["SchemeRounding"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeRounding", "", "ddlSchemeRounding", dr["SchemeRounding"].ToString(), "" });

                            if (dr["IsMultipleLicences"] != DBNull.Value)
                            {
                                chkMultiLicence.Checked = Boolean.Parse(dr["IsMultipleLicences"].ToString());
                            }


                            if (chkMultiLicence.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "1", "" });
                            }
                            else
                            {

                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "0", "" });
                            }

                            if (dr["ExcludeException"] != DBNull.Value)
                            {
                                chkExcludeExcpt.Checked = Boolean.Parse(dr["ExcludeException"].ToString());
                            }
                            if (chkExcludeExcpt.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "0", "" });
                            }

                            // A bit column read through ToString gives "True" or "False". Any
                            // value other than "True", NULL included, selects Application (index
                            // 1) and is recorded as "0".
                            if (dr["IsStandard"].ToString() == "True")
                            {
                                rblSchemeType.SelectedIndex = 0;//"Standard Scheme";
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "1", "" });
                            }
                            else
                            {
                                rblSchemeType.SelectedIndex = 1;//"Application Scheme";
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "0", "" });
                            }

                            if (dr["SchemeApplicable"] != DBNull.Value)
                            {
                                if (dr["SchemeApplicable"].ToString() != "")
                                {
                                    rblSchemeApplicable.SelectedValue = dr["SchemeApplicable"].ToString();
                                    // The change handler is called directly with null arguments so
                                    // the controls that depend on the applicability choice are set
                                    // up as if the user had picked it.
                                    rblSchemeApplicable_SelectedIndexChanged(null, null);
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeApplicable", "", "rblSchemeApplicable", dr["SchemeApplicable"].ToString(), "" });

                            if (dr["SchemeBeneficiary"] != DBNull.Value)
                            {
                                if (dr["SchemeBeneficiary"].ToString() != "")
                                {
                                    rblSchemeBeneficiary.SelectedValue = dr["SchemeBeneficiary"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeBeneficiary", "", "rblSchemeBeneficiary", dr["SchemeBeneficiary"].ToString(), "" });

                            if (dr["LiftingUOM"] != DBNull.Value)
                            {
                                if (dr["LiftingUOM"].ToString() != "")
                                {
                                    ddlLiftingUOM.SelectedValue = dr["LiftingUOM"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "LiftingUOM", "", "ddlLiftingUOM", dr["LiftingUOM"].ToString(), "" });

                            if (dr["FreeQuantityUOM"] != DBNull.Value)
                            {
                                if (dr["FreeQuantityUOM"].ToString() != "")
                                {
                                    ddlFreeQuantityUOM.SelectedValue = dr["FreeQuantityUOM"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FreeQuantityUOM", "", "ddlFreeQuantityUOM", dr["FreeQuantityUOM"].ToString(), "" });

                            if (dr["ClaimType"] != DBNull.Value)
                            {
                                if (dr["ClaimType"].ToString() != "")
                                {
                                    ddlClaimType.SelectedValue = dr["ClaimType"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ClaimType", "", "ddlClaimType", dr["ClaimType"].ToString(), "" });

                            if (dr["SlabAsPerDistributor"] != DBNull.Value)
                            {
                                chkSlabAsPerDistributor.Checked = Boolean.Parse(dr["SlabAsPerDistributor"].ToString());
                            }
                            if (chkSlabAsPerDistributor.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "0", "" });
                            }

                            // Remark is assigned even when it is NULL, which blanks any default
                            // text.
                            txtRemark.Text = dr["Remark"].ToString();
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Remark", "", "txtRemark", dr["Remark"].ToString(), "" });

                            if (dr["GroupScheme"] != DBNull.Value)
                            {
                                chkGroupScheme.Checked = Boolean.Parse(dr["GroupScheme"].ToString());
                            }
                            if (chkGroupScheme.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "0", "" });
                            }

                            if (dr["AdditionalRebate"] != DBNull.Value)
                            {
                                chkAdditionalRebate.Checked = Boolean.Parse(dr["AdditionalRebate"].ToString());
                            }
                            // The handler runs whatever the stored value is, so the dependent
                            // controls always match the loaded checkbox state.
                            chkAdditionalRebate_CheckedChanged(null, null);
                            if (chkAdditionalRebate.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "0", "" });
                            }

                            if (dr["IsInvoiceBasedScheme"] != DBNull.Value)
                            {
                                chkIsInvoiceBasedScheme.Checked = Boolean.Parse(dr["IsInvoiceBasedScheme"].ToString());
                            }
                            if (chkIsInvoiceBasedScheme.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "0", "" });
                            }

                            if (dr["SchemeOnVoucherTPDate"] != DBNull.Value)
                            {
                                if (dr["SchemeOnVoucherTPDate"].ToString() != "")
                                {
                                    rblSchemeOnVoucherTPDate.SelectedValue = dr["SchemeOnVoucherTPDate"].ToString();
                                }
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeOnVoucherTPDate", "", "rblSchemeOnVoucherTPDate", dr["SchemeOnVoucherTPDate"].ToString(), "" });

                            if (dr["IncludeFreeQuantityInLifting"] != DBNull.Value)
                            {
                                chkIncludeFreeQuantity.Checked = Boolean.Parse(dr["IncludeFreeQuantityInLifting"].ToString());
                            }
                            if (chkIncludeFreeQuantity.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "0", "" });
                            }

                            // The count of SCHEMEDETAILS rows with ControlId 'item' is kept as
                            // text in ViewState.
                            strQuery = "select count(*) from SCHEMEDETAILS where Schemeid='" + strSchemeId + "' and ControlId='item'";
                            IsItemClassification = cmGen.ReturnScaler(strConn, strQuery);
                            ViewState["IsItemClassification"] = IsItemClassification;

                            DataSet dsSlab = new DataSet();
                            // conn is opened here for the slab adapters and area lookups. It stays
                            // open until the finally block.
                            conn.Open();

                            // The first query takes slabs whose free item joins to PItem, along
                            // with the item name. The scheme name is matched with LIKE against the
                            // freshly loaded txtName text, so it behaves as equality unless the
                            // name holds % or _ characters.
                            whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,PItem.Item as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER, PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=PItem.ItemId and SCHEMEMASTER.id='" + strSchemeId + "' and SCHEMEMASTER.name Like '" + txtName.Text.Replace("'", "''") + "'";
                            OdbcDataAdapter myAdap = new OdbcDataAdapter(whereClauseSlab, conn);
                            myAdap.SelectCommand.CommandTimeout = 0;
                            myAdap.Fill(dsSlab, "SCHEMESLABS");

                            // The second query takes the remaining slabs, those whose ID is not in
                            // the first result set, with an empty FreeItemName. Filling the same
                            // "SCHEMESLABS" table appends these rows and adds the extra SlabName
                            // column, so rows from the first query have a null SlabName.
                            whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate,SchemeSlabs.SlabName FROM SCHEMESLABS, SCHEMEMASTER,PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and SCHEMEMASTER.id='" + strSchemeId + "' and SCHEMEMASTER.name Like '" + txtName.Text.Replace("'", "''") + "'"
                                + " and SchemeSlabs.Slab not in (select ID from (" + whereClauseSlab + ") as FreeItemSlabs)";
                            myAdap = new OdbcDataAdapter(whereClauseSlab, conn);
                            myAdap.SelectCommand.CommandTimeout = 0;
                            myAdap.Fill(dsSlab, "SCHEMESLABS");

                            DataView vwSchemeSlab = new DataView();
                            vwSchemeSlab = dsSlab.Tables["SCHEMESLABS"].DefaultView;
                            // The combined rows are sorted by slab ID so both kinds of slab appear
                            // in one ordered grid.
                            vwSchemeSlab.Sort = "ID";

                            // The page index is reset before binding, so the grid never points
                            // past the end of a shorter slab list.
                            dgSchemeSlabs.CurrentPageIndex = 0;
                            dgSchemeSlabs.DataSource = vwSchemeSlab;
                            dgSchemeSlabs.DataBind();

                            // Backup slab values in DataTable
                            DataSet myDataSet = new DataSet();
                            // A zero FreeItemId or GiftId is turned into '' here. Note that
                            // whereClauseSlab now holds this query, and it is the query later
                            // passed to custObj.Search for Session["dsSlab"].
                            whereClauseSlab = "SELECT DISTINCT Slab,cast(LiftingQuantity as int) as LiftingQuantity,case when FreeItemId = 0 then '' else FreeItemId end as FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,case when GiftId = 0 then '' else GiftId end as GiftId,GiftQuantity ,AdditionalBenefit,ContributionPercentage FROM SCHEMESLABS where SCHEMESLABS.SchemeId ='" + strSchemeId + "' ";
                            myAdap = new OdbcDataAdapter(whereClauseSlab, conn);
                            myAdap.SelectCommand.CommandTimeout = 0;
                            myAdap.Fill(myDataSet, "SCHEMESLABS");

                            DataTable dtTemp = myDataSet.Tables[0];
                            // Each column is flattened into one pipe-separated string, with any
                            // "0" value written as empty. For example, LiftingQuantity rows 10, 0
                            // and 25 become "10||25" once the trailing pipe is removed. One
                            // SCHEMESLABS snapshot row is added per column, even when there are no
                            // slabs.
                            for (int nCol = 0; nCol < dtTemp.Columns.Count; nCol++)
                            {
                                strColumnValue = string.Empty;
                                for (int nRow = 0; nRow < dtTemp.Rows.Count; nRow++)
                                {
                                    if (dtTemp.Rows[nRow][nCol].ToString() == "0")
                                    {
                                        strColumnValue = strColumnValue + "|";
                                    }
                                    else
                                    {
                                        strColumnValue = strColumnValue + dtTemp.Rows[nRow][nCol].ToString() + "|";
                                    }
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMESLABS", dtTemp.Columns[nCol].ColumnName, "", "", strColumnValue, "" });
                            }

                            // The navigator controls are enabled only when the grid bound at least
                            // one slab.
                            if (dgSchemeSlabs.Items.Count != 0)
                            {
                                navigatorSetting(true);
                            }
                            else
                            {
                                navigatorSetting(false);
                            }

                            // SchemeArea is a comma-separated list of ids. Each id is placed in
                            // txtAreaID, its name is looked up with a parameterised query, and
                            // btnAddArea_Click is called as if the user had clicked Add.
                            // TempSchemeArea is cleared first so this loop rebuilds it. If a
                            // lookup finds nothing, txtAreaName keeps the previous area's name.
                            // Convert.ToInt32 normalises each id, so " 07" is recorded as 7, and a
                            // non-numeric id throws.
                            if (dr["SchemeArea"] != DBNull.Value)
                            {
                                strColumnValue = string.Empty;
                                Session["TempSchemeArea"] = "";
                                String[] strid = dr["SchemeArea"].ToString().Split(',');
                                for (int j = 0; j < strid.Length; j++)
                                {
                                    txtAreaID.Text = strid[j];
                                    strColumnValue = strColumnValue + Convert.ToInt32(strid[j]) + "|";
                                    OdbcCommand command = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                                    command.Parameters.AddWithValue("@ID", txtAreaID.Text);
                                    Object returnValue;
                                    returnValue = command.ExecuteScalar();
                                    if (returnValue != null && returnValue != DBNull.Value)
                                    {
                                        txtAreaName.Text = returnValue.ToString();
                                    }

                                    btnAddArea_Click(null, null);
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    // Strips the final pipe. For example, areas "3,12" are
                                    // recorded as "3|12".
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeArea", "", "txtAreaID", strColumnValue, "" });
                            }
                            else
                            {
                                Session["TempSchemeArea"] = "";
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeArea", "", "txtAreaID", "", "" });
                            }

                            // Stores in Session the result of the backup query from above, not the
                            // display query used for the grid.
                            Session["dsSlab"] = custObj.Search(strConn, whereClauseSlab);
                        }
                        com.Dispose();
                        // Closing con also releases the still-open reader dr. The connection is
                        // reopened at once so the SCHEMEDETAILS queries below can run on it.
                        con.Close();

                        // Whole-scheme delete is shown only when EditSchemeMaster is not "0". Its
                        // Enabled state is left to the role check at the end.
                        if (IsEditScheme == "0")
                        {
                            btnDeleteWhole.Visible = false;
                        }
                        else
                        {
                            btnDeleteWhole.Visible = true;
                        }
                        lblMode.Text = txtName.Text;
                        con.Open();
                        // Classification "0" means items are picked in the brand tree and all
                        // group-list controls are hidden. Any other value shows the group lists
                        // and hides the tree.
                        if (strSchemeItemClassification == "0")
                        {
                            tvBrand.Visible = true;
                            PopulateBrandTree();
                            tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");
                            lstItemValue.Visible = false;
                            lblItemGroupId.Visible = false;
                            ddlItemGroup.Visible = false;
                            chkAllItemGroup.Visible = false;
                            chkItemGroup.Visible = false;
                            btnAddItemGroupValue.Visible = false;
                            btnRemoveItemGroupValue.Visible = false;
                        }
                        else
                        {
                            lstItemValue.Visible = true;
                            lblItemGroupId.Visible = true;
                            ddlItemGroup.Visible = true;
                            chkAllItemGroup.Visible = true;
                            chkItemGroup.Visible = true;
                            btnAddItemGroupValue.Visible = true;
                            btnRemoveItemGroupValue.Visible = true;
                            tvBrand.Visible = false;
                        }


                        //<<<<<<Fill Distributors >>>>
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='DISTRIBUTOR' AND SCHEMEID = '" + strSchemeId + "'";
                        com = new OdbcCommand(strQuery, con);
                        Object result = com.ExecuteScalar();
                        String[] distributor = null;
                        // The stored value is a comma-separated list whose entries may carry
                        // quotes. Quotes are stripped before each entry is matched against the
                        // checkbox item values. For example, "'4','9'" selects items 4 and 9 and
                        // records "4|9". Ids with no matching item are neither selected nor
                        // recorded, and no row is added when nothing matches.
                        if (result != null && result != DBNull.Value)
                        {
                            strColumnValue = string.Empty;
                            distributor = result.ToString().Split(',');
                            for (int i = 0; i < distributor.Length; i++)
                            {
                                foreach (ListItem li in chkDistributor.Items)
                                {
                                    if (li.Value == distributor[i].Replace("'", ""))
                                    {
                                        chkDistributor.Items[chkDistributor.Items.IndexOf(li)].Selected = true;
                                        strColumnValue = strColumnValue + Convert.ToInt32(distributor[i].Replace("'", "")) + "|";
                                    }
                                }
                            }
                            if (strColumnValue.Length > 0)
                            {
                                strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "DISTRIBUTOR", "chkDistributor", strColumnValue, "" });
                            }
                        }

                        //<<<<<<Fill Item Group>>>>
                        strQuery = "select * from SCHEMEDETAILS where SchemeId='" + strSchemeId + "' and controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + "))";
                        // The SCHEMEDETAILS rows read here are those whose ControlId is an ITEM
                        // group in GroupApplicability and not listed in
                        // strInvalidItemClassification. Columns are read by position: index 1 is
                        // the group id and index 2 is its comma-separated value list.
                        DataSet lstItemGroup = cmGen.FillCombo(strConn, "", strQuery);
                        DataSet lstItem = new DataSet();
                        string whereItem = "";
                        string selectItemGroup = string.Empty;
                        if (lstItemGroup.Tables.Count > 0)
                        {
                            for (int i = 0; i < lstItemGroup.Tables[0].Rows.Count; i++)
                            {
                                strColumnValue = string.Empty;
                                // Group names are bracket-quoted and values pass through ToIdList
                                // before being placed in the SQL. For a group G, this selects the
                                // distinct [GID] and [G] pairs from Pitem whose [GID] is in the
                                // stored list.
                                strQuery = "select distinct " + QuoteName(lstItemGroup.Tables[0].Rows[i][1].ToString() + "ID") +
                                    "," + QuoteName(lstItemGroup.Tables[0].Rows[i][1].ToString()) + " from Pitem where " + QuoteName(lstItemGroup.Tables[0].Rows[i][1].ToString() + "ID") + " in(" + ToIdList(lstItemGroup.Tables[0].Rows[i][2].ToString()) + ")";
                                lstItem = cmGen.FillCombo(strConn, "", strQuery);
                                // The group's ControlName from REPORTCONTROLMASTER becomes the
                                // prefix of each list entry, giving "ControlName:value" text for
                                // lstItemValue.
                                selectItemGroup = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='" + lstItemGroup.Tables[0].Rows[i][1].ToString().Replace("'", "''") + "'");
                               
                                for (int j = 0; j < lstItem.Tables[0].Rows.Count; j++)
                                {
                                    dtItemGroup.Rows.Add(new object[] { lstItemGroup.Tables[0].Rows[i][1].ToString(), lstItem.Tables[0].Rows[j][0].ToString(), selectItemGroup + ":" + lstItem.Tables[0].Rows[j][1].ToString() });
                                    strColumnValue = strColumnValue + Convert.ToInt32(lstItem.Tables[0].Rows[j][0].ToString()) + "|";
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", lstItemGroup.Tables[0].Rows[i][1].ToString(), "lstItemValue", strColumnValue, "" });
                                }
                                // whereItem builds one query across all groups. Each group adds an
                                // "in(...)" condition joined by "and", so only items in every
                                // selected group are collected. FOR XML PATH('') joins their
                                // ItemIds into one comma-terminated string.
                                if (i == 0)
                                {
                                    whereItem = "SELECT SUBSTRING((SELECT ItemId + ',' FROM Pitem where " + QuoteName(lstItemGroup.Tables[0].Rows[i][1].ToString() + "ID") + " in(" + ToIdList(lstItemGroup.Tables[0].Rows[i][2].ToString()) + ")";
                                }
                                else
                                {
                                    whereItem = whereItem + " and " + QuoteName(lstItemGroup.Tables[0].Rows[i][1].ToString() + "ID") + " in(" + ToIdList(lstItemGroup.Tables[0].Rows[i][2].ToString()) + ")";
                                }
                            }
                            // The closing text is appended even when there are no group rows.
                            // whereItem then starts with " FOR", and the StartsWith("SELECT")
                            // check below keeps it from running. In SQL Server, SUBSTRING from
                            // position 0 with length 200000 returns at most 199999 characters.
                            whereItem = whereItem + " FOR XML PATH('')),0,200000)";

                        }
                        // The item group values loaded above are saved in Session and bound to
                        // lstItemValue, with ControlID as value and the prefixed text as label.
                        Session["dtItemGroup"] = dtItemGroup;

                        lstItemValue.Items.Clear();
                        lstItemValue.DataSource = dtItemGroup;
                        lstItemValue.DataTextField = "ControlText";
                        lstItemValue.DataValueField = "ControlID";
                        lstItemValue.DataBind();

                        //<<<<<< Fill Item Values>>>>
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = '" + strSchemeId + "'";
                        com = new OdbcCommand(strQuery, con);
                        result = com.ExecuteScalar();
                        String[] item = null;
                        // An explicit ITEM row takes priority. Only when it is missing, and the
                        // brand tree is in use, are the items derived from the group query.
                        if (result != null && result != DBNull.Value)
                        {
                            item = result.ToString().Split(',');
                        }
                        else if (strSchemeItemClassification == "0" && whereItem.StartsWith("SELECT"))
                        {
                            strQuery = whereItem;
                            com = new OdbcCommand(strQuery, con);
                            result = com.ExecuteScalar();
                            item = result.ToString().Split(',');
                        }
                        strColumnValue = string.Empty;
                        if (item != null)
                        {
                            for (int i = 0; i < item.Length; i++)
                            {
                                // Blank entries are skipped, including the one left after a
                                // trailing comma. For example, "12,15," splits into "12", "15" and
                                // "" and is recorded as "12|15".
                                if (item[i].Replace("'", "").Trim().Length > 0)
                                {
                                    strColumnValue = strColumnValue + Convert.ToInt32(item[i].Replace("'", "")) + "|";
                                    for (int j = 0; j < tvBrand.Nodes.Count; j++)
                                    {
                                        TreeNode node = tvBrand.Nodes[j];
                                        // Top-level nodes with children are passed to
                                        // FindChildNodes along with the item id. Childless
                                        // top-level nodes are compared directly, checked if they
                                        // match, and have their parent expanded if they have one.
                                        if (node.ChildNodes.Count > 0)
                                        {
                                            FindChildNodes(node, item[i].Replace("'", ""));
                                        }
                                        else
                                        {
                                            if (node.Value == item[i].Replace("'", ""))
                                            {
                                                node.Checked = true;
                                                if (node.Parent != null)
                                                {
                                                    node.Parent.Expand();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (strColumnValue.Length > 0)
                        {
                            strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "ITEM", "tvBrand", strColumnValue, "" });
                        }

                        //<<<<<< SelectedContribution Item>>>>
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CONTRIBUTIONITEM' AND SCHEMEID = '" + strSchemeId + "'";
                        // The contribution item list is kept in Session as raw text; it is not
                        // recorded in dtMasterInfo.
                        strSelectedContributionItem = cmGen.ReturnScaler(strConn, strQuery);
                        Session["SelectedContributionItem"] = strSelectedContributionItem;

                        // The customer group tree is built only when the cached setting is "1",
                        // and its clicks use the same client handler as the brand tree.
                        if (strSchemeCustomerGroupTree == "1")
                        {
                            PopulateCustGroupTree();
                            tvCustomerGroup.Attributes.Add("onclick", "OnTreeClick(event)");
                        }

                        //<<<<<<Fill Customer Group>>>>
                        strQuery = "select * from SCHEMEDETAILS where SchemeId='" + strSchemeId + "' and controlid in(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + "))";
                        // This mirrors the item group load, using PCustomer and
                        // strInvalidCustomerClassification. Unlike the item groups, a snapshot row
                        // is added for every group even when no customer values were found.
                        DataSet lst = cmGen.FillCombo(strConn, "", strQuery);
                        DataSet lstCust = new DataSet();
                        string selectGroup = string.Empty;
                        if (lst.Tables.Count > 0)
                        {
                            for (int i = 0; i < lst.Tables[0].Rows.Count; i++)
                            {
                                strColumnValue = string.Empty;
                                strQuery = "select distinct " + QuoteName(lst.Tables[0].Rows[i][1].ToString() + "ID") + "," + QuoteName(lst.Tables[0].Rows[i][1].ToString()) + " from PCustomer where " + QuoteName(lst.Tables[0].Rows[i][1].ToString() + "ID") + " in(" + ToIdList(lst.Tables[0].Rows[i][2].ToString()) + ")";
                                lstCust = cmGen.FillCombo(strConn, "", strQuery);
                                selectGroup = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='" + lst.Tables[0].Rows[i][1].ToString().Replace("'", "''") + "'");
                                for (int j = 0; j < lstCust.Tables[0].Rows.Count; j++)
                                {
                                    dtGroupValue.Rows.Add(new object[] { lst.Tables[0].Rows[i][1].ToString(), lstCust.Tables[0].Rows[j][0].ToString(), selectGroup + ":" + lstCust.Tables[0].Rows[j][1].ToString() });
                                    strColumnValue = strColumnValue + Convert.ToInt32(lstCust.Tables[0].Rows[j][0].ToString()) + "|";
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", lst.Tables[0].Rows[i][1].ToString(), "lstValue", strColumnValue, "" });
                            }
                        }
                        // The group values are saved in Session and bound to lstValue so later
                        // postbacks can add to or remove from the same table.
                        Session["dtGroupValue"] = dtGroupValue;

                        lstValue.Items.Clear();
                        lstValue.DataSource = dtGroupValue;
                        lstValue.DataTextField = "ControlText";
                        lstValue.DataValueField = "ControlID";
                        lstValue.DataBind();

                        //<<<<<<Fill Customers >>>>
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMER' AND SCHEMEID = '" + strSchemeId + "'";
                        com = new OdbcCommand(strQuery, con);
                        result = com.ExecuteScalar();
                        // Stored customer ids pass through ToIdList. The list shows "PARTY,AREA"
                        // with trailing spaces trimmed from PARTY. The snapshot ids come from the
                        // query result, so ids with no customer row are dropped and the order
                        // follows the result.
                        if (result != null && result != DBNull.Value)
                        {
                            strQuery = "SELECT RTRIM(PARTY)+','+AREA as Name ,customerid as id FROM pcustomer where customerid in(" + ToIdList(result.ToString()) + ")";
                            OdbcDataAdapter adp = new OdbcDataAdapter(strQuery, con);
                            DataSet ds = new DataSet();
                            adp.Fill(ds);
                            lstCustomer.DataSource = ds.Tables[0];
                            lstCustomer.DataTextField = "Name";
                            lstCustomer.DataValueField = "id";
                            lstCustomer.DataBind();

                            strColumnValue = string.Empty;
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                strColumnValue = strColumnValue + Convert.ToInt32(ds.Tables[0].Rows[i]["id"].ToString()) + "|";
                            }
                            if (strColumnValue.Length > 0)
                            {
                                strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "CUSTOMER", "lstCustomer", strColumnValue, "" });
                        }
                        // A readable "before" summary is built from the loaded controls. It reads
                        // SelectedItem on ddlScheme and ddlDisType, which is null for an empty
                        // list and would throw into the catch below.
                        valuesBeforeOperation = "BEFORE CHANGES in SchemeDetails Record with Name=" + txtName.Text + ",ParentScheme =" + ddlScheme.SelectedItem.Text + ",SchemeArea=" + txtAreaName.Text + ",Customer=" + txtCustomerName.Text + ", DiscountType= " + ddlDisType.SelectedItem.Text;
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;
                        // This writes a window-resize script into the response ahead of the page
                        // markup.
                        Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");
                        // The accordion is switched back to the first pane after the loading set
                        // it to 2 earlier.
                        MyAccordion.SelectedIndex = 0;
                        // The snapshot is saved only after every section above has finished. An
                        // exception leaves ViewState without dtMasterInfo for this load.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                    catch (OdbcException oe)
                    {
                        exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", oe.ToString());

                    }
                    catch (Exception line)
                    {
                        exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", line.ToString());

                    }
                }

                else
                {
                    btnCopyScheme.Visible = false;
                    btnDownloadTemplate.Visible = false;
                    MyAccordion.SelectedIndex = 0;
                    btnCancel.Text = "Close";
                    // The format string builds the first day of the current month, and
                    // Convert.ToDateTime parses it back. Adding a month and subtracting a day
                    // gives the last day of the month. For a 30-day month the range is day 1 to
                    // day 30.
                    DateTime currentSystemDate = Convert.ToDateTime(String.Format("{0:yyyy/MM/1}", DateTime.Today));
                    DateTime firstDayOfMonth = currentSystemDate.AddMonths(1);
                    DateTime lastDayOfMonth = firstDayOfMonth.AddDays(-1);
                    lblFromDt.Text = currentSystemDate.ToString("dd-MMM-yyyy");
                    lblToDt.Text = lastDayOfMonth.ToString("dd-MMM-yyyy");

                    // A new scheme starts with the STANDARDSCHEMEKEYWORD setting as its remark.
                    txtRemark.Text = cmGen.ReturnScaler(strConn, "select Name from SETTINGS where id ='STANDARDSCHEMEKEYWORD'");
                    if (strSchemeItemClassification == "0")
                    {
                        PopulateBrandTree();
                        tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");

                        ddlItemGroup.Visible = false;
                        lblItemGroupId.Visible = false;
                        chkAllItemGroup.Visible = false;
                        btnAddItemGroupValue.Visible = false;
                        btnRemoveItemGroupValue.Visible = false;
                        lstItemValue.Visible = false;
                    }
                    else
                    {
                        ddlItemGroup.Visible = true;
                        lblItemGroupId.Visible = true;
                        chkAllItemGroup.Visible = true;
                        btnAddItemGroupValue.Visible = true;
                        btnRemoveItemGroupValue.Visible = true;
                        lstItemValue.Visible = true;
                    }

                    if (strSchemeCustomerGroupTree == "1")
                    {
                        PopulateCustGroupTree();
                        tvCustomerGroup.Attributes.Add("onclick", "OnTreeClick(event)");
                    }
                    txtName.Visible = true;

                    btnDeleteWhole.Visible = false;
                    lblMode.Text = "Add: New ";
                    navigatorSetting(false);
                    // Placeholder rows with empty old values are added for the same SCHEMEMASTER
                    // fields and controls the load branch records, in the same order, so a new
                    // scheme also has one row per field.
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Name", "", "txtName", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ParentScheme", "", "ddlScheme", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FromDate", "", "lblFromDt", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ToDate", "", "lblToDt", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ProRata", "", "chkProRata", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeRounding", "", "ddlSchemeRounding", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeApplicable", "", "rblSchemeApplicable", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeBeneficiary", "", "rblSchemeBeneficiary", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "LiftingUOM", "", "ddlLiftingUOM", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FreeQuantityUOM", "", "ddlFreeQuantityUOM", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ClaimType", "", "ddlClaimType", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Remark", "", "txtRemark", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeOnVoucherTPDate", "", "rblSchemeOnVoucherTPDate", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "", "" });
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
            }
            else
            {
                // On postback, the combos are refilled only when Session["Return"] holds true. The
                // flag is then cleared so the refill happens once. A non-bool value there would
                // make the cast throw.
                if (Session["Return"] != null && (bool)Session["Return"])
                {
                    fillCombo();
                    Session["Return"] = null;
                }
            }

            // The role file path is built from the login id. Whitespace nodes are skipped, and
            // with XmlResolver set to null no external resources are fetched while the document
            // loads.
            XmlTextReader tr = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            tr.WhitespaceHandling = WhitespaceHandling.None;
            tr.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(tr);
            tr.Close();

            XmlNode xmlNode;
            // Add Navigation
            xmlNode = doc.DocumentElement;
            // The document element is passed to AddWithChildren with 1, and the lbNodes items are
            // scanned right after.
            AddWithChildren(xmlNode, 1);

            // Items are matched by their text. Only "Scheme - AddSlab" and "Scheme - DeleteWhole"
            // change anything, enabling those buttons. "Scheme - Edit" and "Scheme - Add" are
            // matched but leave every control as it is.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Scheme - Edit":
                        break;
                    case "Scheme - Add":
                        break;
                    case "Scheme - AddSlab":
                        btnAddSlab.Disabled = false;
                        break;
                    case "Scheme - DeleteWhole":
                        btnDeleteWhole.Enabled = true;
                        break;
                    default:
                        break;
                }
            }
            // These headers keep the browser from serving a cached copy. The absolute expiry is
            // one day in the past, Expires is 0 and Cache-Control is no-cache, so returning to the
            // page fetches it again.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SchemeDetails.aspx.cs :Page_Load ", exc.ToString());
        }
        finally
        {
            // Both connections are checked separately because an exception can leave either one
            // open, for example after conn was opened for the slab queries.
            if (con.State == ConnectionState.Open)
                con.Close();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Wraps the name in square brackets and doubles any closing bracket. For example, "Brand"
    /// becomes "[Brand]" and "a]b" becomes "[a]]b]", so the whole name stays one identifier.
    /// </summary>
    private static string QuoteName(string name)
    {
        return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Splits on commas, strips quotes, trims, drops empty entries, and rewrites each entry as a
    /// parsed int. For example, "'5', '07',," becomes "5,7". A non-numeric entry throws
    /// FormatException and a value too large for int throws OverflowException. Input with no
    /// entries returns "", which leaves "in()" in the caller's SQL.
    /// </summary>
    private static string ToIdList(string values)
    {
        return string.Join(",", values.Split(',')
            .Select(v => v.Replace("'", "").Trim())
            .Where(v => v.Length > 0)
            .Select(v => int.Parse(v).ToString())
            .ToArray());
    }
}
