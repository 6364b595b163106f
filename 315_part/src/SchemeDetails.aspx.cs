/*
 * Builds the scheme detail form and records what it loaded. On a first request it reads settings
 * rows that show, hide or lock controls. When an id is passed, it fills the form from that
 * scheme's SCHEMEMASTER row, its SCHEMESLABS rows and its SCHEMEDETAILS rows. Each loaded value is
 * also written as a row of dtMasterInfo, which is kept in ViewState, while dtGroupValue and
 * dtItemGroup are shared through Session. Two connections are used: con for the master reader and
 * detail lookups, and conn for slab and area lookups while that reader is still open. After that,
 * every request reads a per-login role XML file to enable buttons and sends no-cache headers, and
 * FormatIdList checks comma-separated id lists before they are placed into IN clauses.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System.Data.Odbc;
using System.Drawing.Imaging;
using System.Globalization;

using SolsaVan;

using System.Xml;
using System.Xml.XPath;

#endregion

public partial class SchemeDetails : System.Web.UI.Page
{

    #region Page_Load

    /// <summary>
    /// Runs the whole load in one try block, so any exception not caught by the inner handler skips
    /// the remaining steps, including the role check and cache headers. The finally block still
    /// closes both connections.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
       
        // Both connections use the same connection string. The slab and area queries run on conn
        // because the SCHEMEMASTER reader stays open on con, and an ODBC connection cannot run
        // another command while it has an open reader.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);                                                      //Instantiate connection object
        conn = new OdbcConnection(strConn);
        // A missing id becomes "". strSchemeIdSql doubles any single quote so the id can sit
        // inside the quoted literals of the concatenated queries, while strSchemeId is bound as a
        // parameter elsewhere.
        string strSchemeId = Request.QueryString["id"] ?? "";
        string strSchemeIdSql = strSchemeId.Replace("'", "''");
        try
        {
            // Each dtMasterInfo row holds one loaded field: source table, column, group id (used
            // for SCHEMEDETAILS control ids), form control, the value as loaded, and a NewValue
            // that is always left empty here.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // con is opened early because the master reader below is run on it. It is closed and
            // reopened once that reader's work is done.
            con.Open();
            // The (string) casts leave a null when a session key is absent. A null login id is
            // sent as "" to the slab query and adds nothing to the role file path.
            strUserId = (string)Session["UserId"];
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            // The area name box is made read-only in the browser. Its text is set only from code,
            // from the SUBGROUPMASTER lookup during the area loop.
            txtAreaName.Attributes.Add("readonly", "readonly");
            // The context key is read from TempSchemeArea before the first-load branch resets that
            // key to "", so on a first load it still carries any value left from an earlier page.
            aceCustomerName.ContextKey = (string)Session["TempSchemeArea"];

            chkAllGroup.Attributes["onclick"] = "checkAllGroup();";                             //Check all for Slab as Per Distributor

            chkAllDistributor.Attributes["onclick"] = "checkDistributor();";                    //Check all for Distributor

            // The error label is cleared on every request, so a message shows only for the request
            // that set it.
            lblErrorMsg.Text = "";
            // Only the exact text "0" hides the add-rate button. Any other result, including an
            // empty one, leaves it visible, and its width is set in every case.
            IsGeneration = cmGen.ReturnScaler(strConn, "select name from settings where id='IsGeneration'");
            if (IsGeneration == "0")
            {
                btnAddRate.Visible = false;
            }
            btnAddRate.Width = 250;

            // These buttons are hidden on every request, postbacks included, when an id is present
            // and editing is switched off. On a first load the add-slab button is shown again
            // further down, because that code runs after this check.
            IsEditScheme = cmGen.ReturnScaler(strConn, "select name from settings where id='EditSchemeMaster'");
            if (Request.QueryString["id"] != "" && IsEditScheme == "0")
            {
                btnEditScheme.Visible = false;
                btnUpdate.Visible = false;
                btnDeleteWhole.Visible = false;
                btnAddSlab.Visible = false;

            }
            if (!this.Page.IsPostBack)                                                          //if it is not postback then only enter in the if condition
            {

                // The group and item-group tables share one shape: group id, the id of the chosen
                // value, and "label:value" display text. They go into Session now and are stored
                // again after the edit branch adds rows to them.
                dtGroupValue.Columns.Add("GroupID", typeof(string));
                dtGroupValue.Columns.Add("ControlID", typeof(string));
                dtGroupValue.Columns.Add("ControlText", typeof(string));
                Session["dtGroupValue"] = dtGroupValue;
                dtItemGroup.Columns.Add("GroupID", typeof(string));
                dtItemGroup.Columns.Add("ControlID", typeof(string));
                dtItemGroup.Columns.Add("ControlText", typeof(string));
                Session["dtItemGroup"] = dtItemGroup;

                // The scheme area starts as the user's own area. TempSchemeArea is emptied before
                // the area loop below adds each saved area through btnAddArea_Click.
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                Session["TempSchemeArea"] = "";
                Session["SelectedContributionItem"] = string.Empty;
                Session["AdditionalRebate"] = "0";
                Session["strSystemGeneratedSchemeName"] = null;
                // The copy flag starts at "0" on every first load.
                ViewState["CopyScheme"] = "0";
                // When the SystemGeneratedSchemeName setting is "0" the user types the name; any
                // other value disables the name box. The raw setting is kept in Session.
                string strReturn = cmGen.ReturnScaler(strConn, "select name from settings where id='SystemGeneratedSchemeName'");
                if (strReturn == "0")
                {
                    txtName.Enabled = true;
                }
                else
                {
                    txtName.Enabled = false;
                }
                Session["strSystemGeneratedSchemeName"] = strReturn;
                // Clears any SchemeArray left in Session from an earlier visit to this page.
                if (Session["SchemeArray"] != null)
                {
                    Session.Remove("SchemeArray");
                }
                txtName.Focus();                                                                        //set focus to scheme name when page is loaded
                // Label captions come from getLabelName, so the texts built below follow whatever
                // those labels say.
                lblItem.Text = cmGen.getLabelName("ITEM");
                lblCustomer.Text = cmGen.getLabelName("PARTY");
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                // Substring drops the last two characters of the label. For a caption such as
                // "Distributor :" this gives "All Distributor". A caption shorter than two
                // characters throws, and the outer catch then skips the rest of the load.
                chkAllDistributor.Text = "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
                // The dropdowns are filled here, before the edit branch sets their SelectedValue
                // from the database, so those values have items to match.
                fillCombo();                                                                            //to fill all the dropdownlist
                // The hidden field keeps the raw query-string id for the page.
                hfSchemeid.Value = Request.QueryString["id"];

                // The settings go into ViewState because this block runs only on the first
                // request, and postbacks need the values without reading SETTINGS again.
                strSchemeCustomerGroupTree = cmGen.ReturnScaler(strConn, "select name from settings where id='SCHEMECUSTOMERGROUPTREE'");
                this.ViewState["strSchemeCustomerGroupTree"] = strSchemeCustomerGroupTree;
                strDefaultSchemeType = cmGen.ReturnScaler(strConn, "select name from settings where id='DEFAULTSCHEMETYPE'");
                this.ViewState["strDefaultSchemeType"] = strDefaultSchemeType;
                // DEFAULTSCHEMETYPE "0" selects value "1"; any other value selects "2". For an
                // existing scheme this choice is replaced by the IsStandard column, which sets
                // SelectedIndex.
                if (strDefaultSchemeType == "0")
                {
                    rblSchemeType.SelectedValue = "1";
                }
                else
                {
                    rblSchemeType.SelectedValue = "2";
                }
                // SCHEMEITEMCLASSIFICATION "0" means items are picked in the brand tree. Any other
                // value means they are picked through the item-group list controls, as the two
                // branches below show.
                strSchemeItemClassification = cmGen.ReturnScaler(strConn, "Select name from settings where id='SCHEMEITEMCLASSIFICATION'");
                this.ViewState["strSchemeItemClassification"] = strSchemeItemClassification;

                // The add-slab button is made visible on every first load, even when the
                // EditSchemeMaster check above had hidden it.
                btnAddSlab.Visible = true;
                if (Request.QueryString["id"] != "")                                                        //if record is alreday exist
                {
                    
                    btnCopyScheme.Visible = true;
                    btnDownloadTemplate.Visible = true;
                    // Opens the third accordion pane while loading. The index is set back to 0
                    // once loading succeeds.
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
                    // Both panels start disabled for an existing scheme, so the loaded values show
                    // read-only.
                    pnlSchemeDetails.Enabled = false;
                    pnlSchemeMaster.Enabled = false;
                    
                    try
                    {
                        // ErrorLocation and ErrorPosition are breadcrumbs kept in Session. The two
                        // position writes come one after the other, so only the second stays.
                        Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        OdbcCommand cmd2 = new OdbcCommand();
                        cmd2.Connection = con;
                        // Style 106 of SQL Server's Convert returns dates as day, month
                        // abbreviation and year. Later steps parse that text with DateTime.Parse
                        // and format it again as dd-MMM-yyyy.
                        cmd2.CommandText = "SELECT Schememaster.Name,schememaster.ParentScheme, Convert(varchar,Schememaster.FromDate,106) As FromDate, "
                            + "Convert(varchar,Schememaster.ToDate,106) As ToDate, Schememaster.SchemeArea,Schememaster.GroupApplicable,schememaster.Groupavg,"
                            + "Schememaster.IsMultipleLicences, Schememaster.ExcludeException,Schememaster.IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,"
                            + "SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,SlabAsPerDistributor,Schememaster.GroupScheme,Schememaster.AdditionalRebate,"
                            + "SchemeMaster.IsInvoiceBasedScheme,SchemeOnVoucherTPDate,IncludeFreeQuantityInLifting "
                            + "FROM SCHEMEMASTER where Schememaster.Id = ?";
                        // ODBC binds parameters by position against the ? markers, so the "@Id"
                        // name is ignored and only the order counts.
                        cmd2.Parameters.AddWithValue("@Id", strSchemeId);

                        OdbcDataReader iRead = cmd2.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        // Only the first row is read. When the id matches no scheme, the controls
                        // keep their defaults and no SCHEMEMASTER, slab or area rows are written
                        // to dtMasterInfo.
                        if (iRead.Read())
                        {
                            if (iRead["Name"] != System.DBNull.Value)
                            {
                                txtName.Text = iRead["Name"].ToString();
                            }
                            // Every field follows the same pattern: set the control only when the
                            // column is not DBNull, then record the value as it was loaded.
                            // DBNull.ToString() gives "", so a null name is recorded as an empty
                            // string.
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Name", "", "txtName", iRead["Name"].ToString(), "" });

                            // A parent scheme is selected only when it is non-null and non-empty.
                            // The brand tree and scheme type are then locked.
                            if (iRead["ParentScheme"] != System.DBNull.Value && iRead["ParentScheme"].ToString() != "")
                            {
                                ddlScheme.SelectedValue = iRead["ParentScheme"].ToString();
                                tvBrand.Enabled = false;
                                rblSchemeType.Enabled = false;
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ParentScheme", "", "ddlScheme", iRead["ParentScheme"].ToString(), "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ParentScheme", "", "ddlScheme", "", "" });
                            }

                            if (iRead["FromDate"] != System.DBNull.Value)
                            {
                                // The date from style 106 is parsed and shown as dd-MMM-yyyy. The
                                // recorded value repeats the same conversion, or "" when the
                                // column is null.
                                lblFromDt.Text = DateTime.Parse(iRead["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FromDate", "", "lblFromDt", iRead["FromDate"] != System.DBNull.Value ? DateTime.Parse(iRead["FromDate"].ToString()).ToString("dd-MMM-yyyy") : "", "" });

                            if (iRead["ToDate"] != System.DBNull.Value)
                            {
                                lblToDt.Text = DateTime.Parse(iRead["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ToDate", "", "lblToDt", iRead["ToDate"] != System.DBNull.Value ? DateTime.Parse(iRead["ToDate"].ToString()).ToString("dd-MMM-yyyy") : "", "" });

                            // bool.Parse accepts only "True" or "False", which is what a bit
                            // column gives through ToString. Any other text throws a
                            // FormatException, and the inner catch then abandons the rest of this
                            // load.
                            if (iRead["GroupApplicable"] != System.DBNull.Value)
                            {
                                chkGroupApplicability.Checked = bool.Parse(iRead["GroupApplicable"].ToString());
                            }
                            // The flag is recorded as "1" or "0" from the checkbox, not from the
                            // column. A null column therefore records the checkbox's default
                            // state.
                            if (chkGroupApplicability.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "0", "" });
                            }

                            if (iRead["Groupavg"] != System.DBNull.Value)
                            {
                                chkAvgGrp.Checked = bool.Parse(iRead["Groupavg"].ToString());
                            }
                            if (chkAvgGrp.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "0", "" });
                            }

                            if (iRead["ProRata"] != System.DBNull.Value)
                            {
                                chkProRata.Checked = bool.Parse(iRead["ProRata"].ToString());
                            }
                            if (chkProRata.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ProRata", "", "chkProRata", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ProRata", "", "chkProRata", "0", "" });
                            }

                            if (iRead["MaxLimitValidation"] != System.DBNull.Value)
                            {
                                chkMaxLimit.Checked = bool.Parse(iRead["MaxLimitValidation"].ToString());
                            }
                            if (chkMaxLimit.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "0", "" });
                            }

                            // The rounding value is selected only when present, but it is recorded
                            // from the column text either way, so null becomes "".
                            if (iRead["SchemeRounding"] != System.DBNull.Value && iRead["SchemeRounding"].ToString() != "")
                            {
                                ddlSchemeRounding.SelectedValue = iRead["SchemeRounding"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeRounding", "", "ddlSchemeRounding", iRead["SchemeRounding"].ToString(), "" });

                            if (iRead["IsMultipleLicences"] != System.DBNull.Value)
                            {
                                chkMultiLicence.Checked = bool.Parse(iRead["IsMultipleLicences"].ToString());
                            }
                            if (chkMultiLicence.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "0", "" });
                            }

                            if (iRead["ExcludeException"] != System.DBNull.Value)
                            {
                                chkExcludeExcpt.Checked = bool.Parse(iRead["ExcludeException"].ToString());
                            }
                            if (chkExcludeExcpt.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "1", "" });

                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "0", "" });
                            }

                            // IsStandard is checked against the text "True". Any other value, null
                            // included, selects the second option and records "0".
                            if (iRead["IsStandard"].ToString() == "True")
                            {
                                rblSchemeType.SelectedIndex = 0;
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "1", "" });
                            }
                            else
                            {
                                rblSchemeType.SelectedIndex = 1;
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "0", "" });
                            }
                            if (iRead["SchemeApplicable"] != System.DBNull.Value && iRead["SchemeApplicable"].ToString() != "")
                            {
                                rblSchemeApplicable.SelectedValue = iRead["SchemeApplicable"].ToString();
                                // The change handler is called with null sender and arguments so a
                                // saved selection has the same effect as a user choosing it. The
                                // handler must therefore not use its arguments.
                                rblSchemeApplicable_SelectedIndexChanged(null, null);                           //calling the method to call the function 
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeApplicable", "", "rblSchemeApplicable", iRead["SchemeApplicable"].ToString(), "" });

                            if (iRead["SchemeBeneficiary"] != System.DBNull.Value && iRead["SchemeBeneficiary"].ToString() != "")
                            {
                                rblSchemeBeneficiary.SelectedValue = iRead["SchemeBeneficiary"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeBeneficiary", "", "rblSchemeBeneficiary", iRead["SchemeBeneficiary"].ToString(), "" });

                            if (iRead["LiftingUOM"] != System.DBNull.Value && iRead["LiftingUOM"].ToString() != "")
                            {
                                ddlLiftingUOM.SelectedValue = iRead["LiftingUOM"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "LiftingUOM", "", "ddlLiftingUOM", iRead["LiftingUOM"].ToString(), "" });

                            if (iRead["FreeQuantityUOM"] != System.DBNull.Value && iRead["FreeQuantityUOM"].ToString() != "")
                            {
                                ddlFreeQuantityUOM.SelectedValue = iRead["FreeQuantityUOM"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "FreeQuantityUOM", "", "ddlFreeQuantityUOM", iRead["FreeQuantityUOM"].ToString(), "" });


                            if (iRead["ClaimType"] != System.DBNull.Value && iRead["ClaimType"].ToString() != "")
                            {
                                ddlClaimType.SelectedValue = iRead["ClaimType"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "ClaimType", "", "ddlClaimType", iRead["ClaimType"].ToString(), "" });

                            if (iRead["SlabAsPerDistributor"] != System.DBNull.Value)
                            {
                                chkSlabAsPerDistributor.Checked = bool.Parse(iRead["SlabAsPerDistributor"].ToString());
                            }
                            if (chkSlabAsPerDistributor.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "0", "" });
                            }

                            // Remark is copied without a null check, and DBNull turns into "".
                            txtRemark.Text = iRead["Remark"].ToString();
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "Remark", "", "txtRemark", iRead["Remark"].ToString(), "" });

                            if (iRead["GroupScheme"] != System.DBNull.Value)
                            {
                                chkGroupScheme.Checked = bool.Parse(iRead["GroupScheme"].ToString());
                            }
                            if (chkGroupScheme.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "1", "" });

                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "0", "" });
                            }

                            if (iRead["AdditionalRebate"] != System.DBNull.Value)
                            {
                                chkAdditionalRebate.Checked = bool.Parse(iRead["AdditionalRebate"].ToString());
                            }
                            // The rebate handler runs every time, after the checkbox has its
                            // loaded state, so whatever it changes follows the saved value.
                            chkAdditionalRebate_CheckedChanged(null, null); 
                            if (chkAdditionalRebate.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "1", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "0", "" });
                            }

                            if (iRead["IsInvoiceBasedScheme"] != System.DBNull.Value)
                            {
                                chkIsInvoiceBasedScheme.Checked = bool.Parse(iRead["IsInvoiceBasedScheme"].ToString());
                            }
                            if (chkIsInvoiceBasedScheme.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "1", "" });

                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "0", "" });
                            }

                            if (iRead["SchemeOnVoucherTPDate"] != System.DBNull.Value && iRead["SchemeOnVoucherTPDate"].ToString() != "")
                            {
                                rblSchemeOnVoucherTPDate.SelectedValue = iRead["SchemeOnVoucherTPDate"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeOnVoucherTPDate", "", "rblSchemeOnVoucherTPDate", iRead["SchemeOnVoucherTPDate"].ToString(), "" });

							if (iRead["IncludeFreeQuantityInLifting"] != System.DBNull.Value)
                            {
                                chkIncludeFreeQuantity.Checked = bool.Parse(iRead["IncludeFreeQuantityInLifting"].ToString());
                            }
                            if (chkIncludeFreeQuantity.Checked)
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "1", "" });

                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "0", "" });
                            }

                            /************ Filling Slab Detail *******************/

                            IsItemClassification = cmGen.ReturnScaler(strConn, "select count(*) from SCHEMEDETAILS where Schemeid='" + strSchemeIdSql + "' and ControlId='item'");
                            // The count of SCHEMEDETAILS rows with ControlId 'item', read just
                            // above, is kept in ViewState for postbacks.
                            this.ViewState["IsItemClassification"] = IsItemClassification;
                            DataSet dsSlabs = new DataSet();
                            // conn is opened here while the master reader remains open on con.
                            conn.Open();
                            // The first slab query joins PItem for the free item's name and keeps
                            // only items in branch-division rows matching the login's customers
                            // and user tree. The four ? markers are bound in order: login id
                            // twice, scheme id, then scheme name. The name is used as a Like
                            // pattern with no wildcards added.
                            whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,PItem.Item as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER, PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=PItem.ItemId and PItem.ItemId in (select ItemId from branchdivisionitem where divisionid in (select distinct DivisionId from fnGetCustomersOfUser(?)) and Branchid in (select BranchId from UserMaster where Id in((select usercode from fnGetUserChildren (?))))) and SCHEMEMASTER.id=? and SCHEMEMASTER.name Like ?";
                            OdbcDataAdapter adap = new OdbcDataAdapter(whereClauseSlab, conn);
                            // A CommandTimeout of 0 lets the query wait with no time limit.
                            adap.SelectCommand.CommandTimeout = 0;
                            adap.SelectCommand.Parameters.AddWithValue("@LoginId1", strLoginId ?? "");
                            adap.SelectCommand.Parameters.AddWithValue("@LoginId2", strLoginId ?? "");
                            adap.SelectCommand.Parameters.AddWithValue("@Id", strSchemeId);
                            adap.SelectCommand.Parameters.AddWithValue("@Name", txtName.Text);
                            // The first fill creates the SCHEMESLABS table in dsSlabs.
                            adap.Fill(dsSlabs, "SCHEMESLABS");//Dataset get filled with DataAdaptor


                            // The second query gives an empty FreeItemName and adds SlabName.
                            whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate,SchemeSlabs.SlabName FROM SCHEMESLABS, SCHEMEMASTER,PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and SCHEMEMASTER.id=? and SCHEMEMASTER.name Like ?";


                            adap = new OdbcDataAdapter(whereClauseSlab, conn);
                            adap.SelectCommand.CommandTimeout = 0;
                            adap.SelectCommand.Parameters.AddWithValue("@Id", strSchemeId);
                            adap.SelectCommand.Parameters.AddWithValue("@Name", txtName.Text);
                            // Filling into the same table name appends these rows to the first
                            // ones and adds the SlabName column, which is null for rows from the
                            // first query.
                            adap.Fill(dsSlabs, "SCHEMESLABS");

                            // The grid shows the merged rows sorted by slab ID, starting from the
                            // first page.
                            DataView view = new DataView();
                            view = dsSlabs.Tables["SCHEMESLABS"].DefaultView;
                            view.Sort = "ID";
                            dgSchemeSlabs.CurrentPageIndex = 0;
                            dgSchemeSlabs.DataSource = view;
                            dgSchemeSlabs.DataBind();


                            DataSet dsTemp = new DataSet();
                            // The third query reads the raw slab columns. A zero FreeItemId or
                            // GiftId comes back as '' through the CASE expressions. It has no
                            // ORDER BY, so rows arrive in whatever order the database gives.
                            whereClauseSlab = "SELECT DISTINCT Slab,cast(LiftingQuantity as int) as LiftingQuantity,case when FreeItemId = 0 then '' else FreeItemId end as FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,case when GiftId = 0 then '' else GiftId end as GiftId,GiftQuantity ,AdditionalBenefit,ContributionPercentage FROM SCHEMESLABS where SCHEMESLABS.SchemeId ='" + strSchemeIdSql + "' ";

                            adap = new OdbcDataAdapter(whereClauseSlab, conn);
                            adap.SelectCommand.CommandTimeout = 0;
                            adap.Fill(dsTemp, "SCHEMESLABS");

                            DataTable dtTemp;
                            dtTemp = dsTemp.Tables[0];

                            // Flattens each slab column into one string with one entry per row,
                            // where "0" becomes an empty entry. For example, LiftingQuantity
                            // values 10, 0 and 25 give "10||25" after the trailing pipe is
                            // trimmed. With no rows the string stays "" and is still recorded.
                            for (int i = 0; i < dtTemp.Columns.Count; i++)
                            {
                                strColumnValue = string.Empty;
                                for (int j = 0; j < dtTemp.Rows.Count; j++)
                                {
                                    if (dtTemp.Rows[j][i].ToString() == "0")
                                    {
                                        strColumnValue = strColumnValue + "|";
                                    }
                                    else
                                    {
                                        strColumnValue = strColumnValue + dtTemp.Rows[j][i].ToString() + "|";
                                    }
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMESLABS", dtTemp.Columns[i].ColumnName, "", "", strColumnValue, "" });
                            }

                            // The navigator gets true when the grid has at least one item and
                            // false otherwise.
                            if (dgSchemeSlabs.Items.Count != 0)
                            {
                                navigatorSetting(true);
                            }
                            else
                            {
                                navigatorSetting(false);
                            }



                            // SchemeArea is a comma list of ids. For each id, the loop fills
                            // txtAreaID and txtAreaName and then calls btnAddArea_Click with null
                            // arguments, as if the user had added each area in turn. If the name
                            // lookup returns nothing, txtAreaName keeps the previous name.
                            if (iRead["SchemeArea"] != System.DBNull.Value)
                            {
                                strColumnValue = string.Empty;
                                Session["TempSchemeArea"] = "";
                                string[] strArrayArea = iRead["SchemeArea"].ToString().Split(',');
                                for (int i = 0; i < strArrayArea.Length; i++)
                                {
                                    txtAreaID.Text = strArrayArea[i];
                                    // Convert.ToInt32 normalises each id, so " 07" is recorded as
                                    // "7". A non-numeric entry throws and ends the load through
                                    // the inner catch.
                                    strColumnValue = strColumnValue + Convert.ToInt32(strArrayArea[i]).ToString() + "|";
                                    OdbcCommand selectcmd = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                                    selectcmd.Parameters.AddWithValue("@Id", txtAreaID.Text);
                                    object valarea = selectcmd.ExecuteScalar();
                                    if (valarea != null && valarea != System.DBNull.Value)
                                    {
                                        txtAreaName.Text = valarea.ToString();
                                    }
                                    btnAddArea_Click(null, null);
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeArea", "", "txtAreaID", strColumnValue, "" });
                            }
                            else
                            {
                                Session["TempSchemeArea"] = "";
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "SchemeArea", "", "txtAreaID", "", "" });
                            }

                            // whereClauseSlab now holds the third slab query, so Session["dsSlab"]
                            // receives what custObj.Search returns for that raw slab query.
                            Session["dsSlab"] = custObj.Search(strConn, whereClauseSlab);
                            /************ Slab Detail Ends Here *******************/

                        }
                        // Closing con here releases it from the still-open reader, so it can be
                        // reopened for the detail queries that follow.
                        cmd2.Dispose();

                   
                        con.Close();

                        // When editing is off, the delete-whole button stays hidden even for an
                        // existing scheme.
                        if (IsEditScheme == "0")
                        {
                            btnDeleteWhole.Visible = false;
                        }
                        else
                        {
                            btnDeleteWhole.Visible = true;
                        }
                        // The mode label shows the loaded scheme name. A new scheme shows "Add:
                        // New " instead.
                        lblMode.Text = txtName.Text;
                        con.Open();
                        // In brand-tree mode the tree is built and wired to the client script, and
                        // every item-group control is hidden. Otherwise the group controls are
                        // shown and the tree is hidden.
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


                        // The distributor list may hold quoted ids. Each one is stripped of quotes
                        // and compared against every checklist item, and only ids that match an
                        // item are recorded. The row is written only when at least one id matched.
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='DISTRIBUTOR' AND SCHEMEID = ?";
                        cmd2 = new OdbcCommand(strQuery, con);
                        cmd2.Parameters.AddWithValue("@SchemeId", strSchemeId);
                        object objectValue;
                        objectValue = cmd2.ExecuteScalar();
                        string[] strArray;

                        if (objectValue != null && objectValue != System.DBNull.Value)
                        {
                            strColumnValue = string.Empty;
                            strArray = objectValue.ToString().Split(',');
                            for (int i = 0; i < strArray.Length; i++)
                            {
                                foreach (ListItem items in chkDistributor.Items)
                                {
                                    if (items.Value == strArray[i].Replace("'", ""))
                                    {
                                        chkDistributor.Items[chkDistributor.Items.IndexOf(items)].Selected = true;
                                        strColumnValue = strColumnValue + Convert.ToInt32(strArray[i].Replace("'", "")).ToString() + "|";
                                    }
                                }
                            }
                            if (strColumnValue.Length > 0)
                            {
                                strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "DISTRIBUTOR", "chkDistributor", strColumnValue, "" });
                            }
                        }


                        // Fetches this scheme's item-group rows. Columns are read by position:
                        // index 1 is the group id and index 2 is its comma list of value ids.
                        // Group ids listed in strInvalidItemClassification are left out through
                        // the NOT IN.
                        strQuery = "select * from SCHEMEDETAILS where SchemeId='" + strSchemeIdSql + "' and controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + "))";
                        DataSet ds = cmGen.FillCombo(strConn, "", strQuery);
                        DataSet dsItem = new DataSet();
                        string strQuery1 = "";
                        string strControlText = string.Empty;
                        if (ds.Tables.Count > 0)
                        {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    strColumnValue = string.Empty;
                                    // FormatIdList throws unless every entry is an integer,
                                    // optionally in single quotes, so only numeric lists reach the
                                    // IN clause built from it.
                                    string strItemIdList = FormatIdList(ds.Tables[0].Rows[i][2].ToString());
                                    // The group id is used as a column prefix in Pitem. A group
                                    // "Brand" would select BrandID and Brand for the saved ids.
                                    strQuery = "select distinct " + ds.Tables[0].Rows[i][1].ToString() + "ID," + ds.Tables[0].Rows[i][1].ToString() + " from Pitem where " + ds.Tables[0].Rows[i][1].ToString() + "ID in(" + strItemIdList + ")";
                                    dsItem = cmGen.FillCombo(strConn, "", strQuery);
                                    // The control's caption from REPORTCONTROLMASTER becomes the
                                    // prefix of each display text, giving "caption:value".
                                    strControlText = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='" + ds.Tables[0].Rows[i][1].ToString() + "'");
                                    for (int k = 0; k < dsItem.Tables[0].Rows.Count; k++)
                                    {
                                        dtItemGroup.Rows.Add(new object[]
                                        {ds.Tables[0].Rows[i][1].ToString(),dsItem.Tables[0].Rows[k][0].ToString(),strControlText+":"+dsItem.Tables[0].Rows[k][1].ToString()});

                                        // The recorded value list holds the ids returned by Pitem,
                                        // not the saved text, so ids that no longer match a row
                                        // are dropped.
                                        strColumnValue = strColumnValue + Convert.ToInt32(dsItem.Tables[0].Rows[k][0].ToString()) + "|";
                                    }
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                        dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", ds.Tables[0].Rows[i][1].ToString(), "lstItemValue", strColumnValue, "" });
                                    }


                                    // Builds one query that turns the groups into item ids. The
                                    // first group opens a FOR XML PATH concatenation of ItemId
                                    // values, and each later group is added with AND, so items
                                    // must match every group. For example, Brand 1,2 and Size 5
                                    // give "BrandID in(1,2) and SizeID in(5)".
                                    if (i == 0)
                                    {
                                        strQuery1 = "SELECT SUBSTRING((SELECT ItemId + ',' FROM Pitem where " + ds.Tables[0].Rows[i][1].ToString() + "ID in(" + strItemIdList + ")";
                                    }
                                    else
                                    {
                                        strQuery1 = strQuery1 + " and " + ds.Tables[0].Rows[i][1].ToString() + "ID in(" + strItemIdList + ")";

                                    }
                            }

                            // The suffix closes the subquery and keeps at most the first 200000
                            // characters. With zero group rows the string is only this suffix and
                            // does not start with SELECT, so the fallback below is skipped.
                            strQuery1 = strQuery1 + " FOR XML PATH('')),0,200000)";

                        }
                        // The filled item-group table is stored again in Session and bound to the
                        // list, with the ControlID as value and the caption text as display.
                        Session["dtItemGroup"] = dtItemGroup;
                        lstItemValue.Items.Clear();
                        lstItemValue.DataSource = dtItemGroup;
                        lstItemValue.DataTextField = "ControlText";
                        lstItemValue.DataValueField = "ControlID";
                        lstItemValue.DataBind();

                        // An explicit ITEM list is used first. Only in brand-tree mode with no
                        // such list are the items taken from the group query built above.
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                        cmd2 = new OdbcCommand(strQuery, con);
                        cmd2.Parameters.AddWithValue("@SchemeId", strSchemeId);
                        objectValue = cmd2.ExecuteScalar();
                        strArray = null;

                        if (objectValue != null && objectValue != System.DBNull.Value)
                        {
                            strArray = objectValue.ToString().Split(',');
                        
                        }
                        else if (strSchemeItemClassification == "0" && strQuery1.StartsWith("SELECT"))
                        {
                            strQuery = strQuery1;
                            cmd2 = new OdbcCommand(strQuery, con);
                            object objectvalue2 = cmd2.ExecuteScalar();
                            // The concatenated result ends with a comma, so the last split entry
                            // is empty. The length check below skips it.
                            strArray = objectvalue2.ToString().Split(',');
                        }
                        strColumnValue = string.Empty;
                        if (strArray != null)
                        {
                            for (int i = 0; i < strArray.Length; i++)
                            {
                                if (strArray[i].Replace("'", "").Trim().Length > 0)
                                {

                                    strColumnValue = strColumnValue + Convert.ToInt32(strArray[i].Replace("'", "")).ToString() + "|";

                                    // Top-level leaf nodes are checked directly when their value
                                    // equals the id, and nodes with children are passed to
                                    // FindChildNodes with the same id. The parent null check means
                                    // a top-level node never calls Expand.
                                    for (int j = 0; j < tvBrand.Nodes.Count; j++)
                                    {
                                        TreeNode trvnode = tvBrand.Nodes[j];
                                        if (trvnode.ChildNodes.Count > 0)
                                        {
                                            FindChildNodes(trvnode, strArray[i].Replace("'", ""));
                                        }
                                        else if (trvnode.Value == strArray[i].Replace("'", ""))
                                        {
                                            trvnode.Checked=true;
                                            if (trvnode.Parent != null) trvnode.Parent.Expand();
                                        }
                                    }
                                }

                            }
                        }

                        // The ITEM row is recorded only when at least one non-empty id was found.
                        if (strColumnValue.Length > 0)
                        {
                            strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "ITEM", "tvBrand", strColumnValue, "" });
                        }


                        /*Contribution Item Filling Code*/

                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CONTRIBUTIONITEM' AND SCHEMEID = '" + strSchemeIdSql + "'";
                        // The contribution item list goes into Session as raw text, with no
                        // parsing or recording in dtMasterInfo.
                        strSelectedContributionItem = cmGen.ReturnScaler(strConn, strQuery);
                        Session["SelectedContributionItem"] = strSelectedContributionItem;
                        /*Contribution Item Filling Code Ended*/

                        if (strSchemeCustomerGroupTree == "1")
                        {
                            // The customer group tree is built only when SCHEMECUSTOMERGROUPTREE
                            // is "1".
                            PopulateCustGroupTree();
                            tvCustomerGroup.Attributes.Add("onclick", "OnTreeClick(event)");
                        }

                        // Customer groups follow the same pattern as item groups, read from
                        // PCustomer. Unlike items, a row is recorded for each group even when none
                        // of its ids match.
                        strQuery = "select * from SCHEMEDETAILS where SchemeId='" + strSchemeIdSql + "' and controlid in(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + "))";
                        DataSet ds1 = cmGen.FillCombo(strConn, "", strQuery);
                        DataSet dsGroupValue = new DataSet();
                        string strQuery2 = "";
                        if (ds1.Tables.Count > 0)
                        {
                                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                {
                                    strColumnValue = string.Empty;
                                    strQuery = "select distinct " + ds1.Tables[0].Rows[i][1].ToString() + "ID," + ds1.Tables[0].Rows[i][1].ToString() + " from PCustomer where " + ds1.Tables[0].Rows[i][1].ToString() + "ID in(" + FormatIdList(ds1.Tables[0].Rows[i][2].ToString()) + ")";
                                    dsGroupValue = cmGen.FillCombo(strConn, "", strQuery);
                                    strQuery2 = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='" + ds1.Tables[0].Rows[i][1].ToString() + "'");
                                    for (int k = 0; k < dsGroupValue.Tables[0].Rows.Count; k++)
                                    {
                                        dtGroupValue.Rows.Add(new object[]
                                        {ds1.Tables[0].Rows[i][1].ToString(),dsGroupValue.Tables[0].Rows[k][0].ToString(),strQuery2+":"+dsGroupValue.Tables[0].Rows[k][1].ToString()});

                                        strColumnValue = strColumnValue + Convert.ToInt32(dsGroupValue.Tables[0].Rows[k][0].ToString()) + "|";
                                    }
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    }
                                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", ds1.Tables[0].Rows[i][1].ToString(), "lstValue", strColumnValue, "" });
                            }

                        }
                        // The group table goes back into Session after the loop and is bound to
                        // lstValue, with ControlID as value and the caption text as display.
                        Session["dtGroupValue"] = dtGroupValue;
                        lstValue.Items.Clear();
                        lstValue.DataSource = dtGroupValue;
                        lstValue.DataTextField = "ControlText";
                        lstValue.DataValueField = "ControlID";
                        lstValue.DataBind();

                        // Saved customer ids are checked by FormatIdList and loaded with a display
                        // text of trimmed party name, a comma, and area. The ids are recorded in
                        // the order the query returns them.
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMER' AND SCHEMEID = ?";
                        cmd2 = new OdbcCommand(strQuery, con);
                        cmd2.Parameters.AddWithValue("@SchemeId", strSchemeId);
                        objectValue = cmd2.ExecuteScalar();
                        strArray = null;
                        if (objectValue != null && objectValue != System.DBNull.Value)
                        {
                            strQuery = "SELECT RTRIM(PARTY)+','+AREA as Name ,customerid as id FROM pcustomer where customerid in(" + FormatIdList(objectValue.ToString()) + ")";

                            OdbcDataAdapter adap = new OdbcDataAdapter(strQuery, con);
                            DataSet dsCustomer = new DataSet();
                            adap.Fill(dsCustomer);
                            lstCustomer.DataSource = dsCustomer.Tables[0];
                            lstCustomer.DataTextField = "Name";
                            lstCustomer.DataValueField = "id";
                            lstCustomer.DataBind();
                            strColumnValue = string.Empty;
                            for (int i = 0; i < dsCustomer.Tables[0].Rows.Count; i++)
                            {
                                strColumnValue = strColumnValue + Convert.ToInt32(dsCustomer.Tables[0].Rows[i]["id"].ToString()).ToString() + "|";
                            }
                            if (strColumnValue.Length > 0)
                            {
                                strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "ControlValue", "CUSTOMER", "lstCustomer", strColumnValue, "" });
                        }


                        // Builds a text snapshot of the values before any change and keeps it in
                        // Session. If a dropdown has no selected item, SelectedItem is null and
                        // the inner catch ends the load here.
                        valuesBeforeOperation = "BEFORE CHANGES in SchemeDetails Record with Name=" + txtName.Text + ",ParentScheme =" + ddlScheme.SelectedItem.Text + ",SchemeArea=" + txtAreaName.Text + ",Customer=" + txtCustomerName.Text + ", DiscountType= " + ddlDisType.SelectedItem.Text;
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;
                        // Writes a script that resizes the browser window. Response.Write places
                        // it ahead of the rendered page.
                        Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");
                        MyAccordion.SelectedIndex = 0;
                        // dtMasterInfo reaches ViewState only when every step above succeeded.
                        // After an exception the inner catch just logs it, and the page goes on to
                        // the role check.
                        ViewState["dtMasterInfo"] = dtMasterInfo;

                    }
                    catch (OdbcException odb)
                    {
                        exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", odb.ToString());
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", ex.ToString());
                    }
                }
                else                                                                                        //if the it is in new record state
                {
                    btnCopyScheme.Visible = false;
                    btnDownloadTemplate.Visible = false;
                    MyAccordion.SelectedIndex = 0;
                    btnCancel.Text = "Close";

                    // Formatting today as year/month/1 gives the first of the month. Adding a
                    // month and taking away a day gives that month's last day, whether the month
                    // has 28, 29, 30 or 31 days.
                    DateTime dateFrom = System.Convert.ToDateTime(String.Format("{0:yyyy/MM/1}", DateTime.Today));
                    DateTime appdateTo = dateFrom.AddMonths(1);
                    DateTime dateTo = appdateTo.AddDays(-1);
                    lblFromDt.Text = dateFrom.ToString("dd-MMM-yyyy");
                    lblToDt.Text = dateTo.ToString("dd-MMM-yyyy");

                    // A new scheme's remark starts from the STANDARDSCHEMEKEYWORD setting.
                    txtRemark.Text = cmGen.ReturnScaler(strConn, "select Name from SETTINGS where id ='STANDARDSCHEMEKEYWORD'");

                    // Picks the same tree or item-group layout as for an existing scheme, driven
                    // by the item classification setting.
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
                    // A new scheme starts with navigation turned off.
                    navigatorSetting(false);

                    // Records the same master fields as the edit branch, all with an empty loaded
                    // value, so the table has the same set of SCHEMEMASTER columns in both modes.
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
                    dtMasterInfo.Rows.Add(new object[] { "SCHEMEMASTER", "IsStandard", "", "chkExcludeExcpt", "", "" });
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
                    this.ViewState["dtMasterInfo"] = dtMasterInfo;

                }
            }
            else if (Session["Return"] != null && (bool)Session["Return"] == true)
            {
                fillCombo();
                Session["Return"] = null;
            }


            XmlTextReader xmlreader;
            // The role file is named after the login id, under treeimgs. Setting XmlResolver to
            // null on both reader and document stops external entities from being fetched. If the
            // file is absent, the outer catch logs it and the cache headers are not set.
            xmlreader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            xmlreader.XmlResolver = null;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlreader);
            xmlreader.Close();
            XmlNode nodesList = xmldoc.DocumentElement;
            // AddWithChildren is called with the root element and level 1. The loop then reads the
            // texts in lbNodes.
            AddWithChildren(nodesList, 1);
            foreach (ListItem lstItem in lbNodes.Items)
            {
                // Both continue and break just move on to the next list item here, since break
                // only leaves the switch.
                switch (lstItem.ToString())
                {
                    case "Scheme - AddSlab":
                        // The add-slab button is an HTML control, so it uses Disabled rather than
                        // Enabled.
                        btnAddSlab.Disabled = false;
                        continue;
                    case "Scheme - DeleteWhole":
                        btnDeleteWhole.Enabled = true;
                        break;
                }
            }
            // An absolute expiry in the past, Expires 0 and no-cache make the browser fetch the
            // page again, for example after pressing Back.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (Exception e1)
        {
            // Logs any exception that escaped the inner handler. The request then ends with
            // whatever controls were already set.
            exp.WriteToLog("SchemeDetails.aspx.cs :Page_Load ", e1.ToString());
        }
        finally
        {
            // Each connection is closed only if it is open, which covers a failure that came
            // before either Open call or a reader still open on con.
            if (con.State == ConnectionState.Open)
            {
                con.Close();                                                                        //Close connection object
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();                                                                        //Close connection object
            }
        }

    }

    #endregion

    /// <summary>
    /// Checks that every comma-separated entry is an integer, with or without surrounding single
    /// quotes. It returns the trimmed entries joined with commas and keeps any quotes, so " '12',
    /// 7" becomes "'12',7". An empty string splits into one empty entry and throws a
    /// FormatException.
    /// </summary>
    private static string FormatIdList(string value)
    {
        string[] parts = value.Split(',');
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            // Quotes are stripped only for the number check. A lone quote or an unbalanced quote
            // is left in place and fails the parse.
            string inner = (part.Length >= 2 && part[0] == '\'' && part[part.Length - 1] == '\'') ? part.Substring(1, part.Length - 2) : part;
            long number;
            // Integer style with the invariant culture allows surrounding whitespace and a leading
            // sign, so "-5" passes, while "1.0" and "1e3" are rejected.
            if (!long.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("Invalid id list value.");
            }
            // The stored entry is the trimmed text, not the parsed number, so leading zeros and
            // quotes are kept.
            parts[i] = part;
        }
        return string.Join(",", parts);
    }
}
