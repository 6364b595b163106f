/*
 * Loads the scheme editing page. It first checks whether the logged-in user may open this page's
 * URL, then reads settings that decide which buttons and selectors are shown. On first load it
 * either fills every control from an existing SCHEMEMASTER row and its SCHEMESLABS and
 * SCHEMEDETAILS rows, when an id is in the query string, or sets defaults for a new scheme. While
 * loading, it records each stored value in dtMasterInfo and a text summary in strOldValue, both
 * kept in ViewState. Role-based enabling from a per-login XML file and no-cache headers follow on
 * every request. Two helpers turn comma-separated id lists into positional ODBC markers and their
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Set to true only on the denial path, just before Page_Load returns; nothing in this
        /// method reads it, and the success path does not reset it here.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request. An exception in the main body is logged by the outer catch and
        /// skips every later step, including the role checks and the cache headers, while the
        /// finally block still closes con and conn. The access check uses its own connection,
        /// conUrl, which is closed on both the allow and deny paths before the main body opens con.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Access check. Any exception here, such as a failed connection, sends the browser to
            // a login page and then continues into the main body.
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the URL path without the query string. Every slash is removed below,
                // so "/SchemeDetails.aspx" becomes "SchemeDetails.aspx" and
                // "/app/SchemeDetails.aspx" becomes "appSchemeDetails.aspx"; the result must equal
                // CONTROLMASTER.Url exactly.
                string s = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a CONTROLMASTER row only when CONTROLACCESSRIGHTS links this login id to
                // the first CONTROLMASTER entry whose Url equals this page. ODBC binds the two ?
                // markers by position, so the UserId parameter has to be added before the Url
                // parameter.
                string strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = s.Replace("/", "");
                // This second query only tells whether the page is registered in CONTROLMASTER at
                // all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = s.Replace("/", "");

                // Access is granted when the user has a rights row, or when no CONTROLMASTER entry
                // exists for this URL, so an unregistered page is open to every user. Only a
                // registered page with no rights row for this login is refused.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("SchemeDetails.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // Redirect with false does not end the request. CompleteRequest skips the
                    // remaining pipeline events, but this method keeps running, so the connection
                    // must be closed and the method must return here to keep the scheme from being
                    // loaded or rendered.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SchemeDetails.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("SchemeDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // The login page used is chosen by the flag tested here.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SchemeDetails.aspx.cs :Page Load ", ex.ToString());
            }

            // Both connections use the same connection string. con serves the scheme reads and
            // scalar lookups. conn serves the slab adapters and the item-classification command.
            // Both are closed in the finally block.
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            con = new OdbcConnection(strConn);
            conn = new OdbcConnection(strConn);                      
            try
            {
                con.Open();
                // dtMasterInfo gets one row per stored value: table name, column name, group id
                // for detail rows, the control that shows it, the value as loaded (OldValue) and
                // an empty NewValue. Checkboxes are recorded as "1" or "0", and multi-value fields
                // as pipe-joined lists.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                tvItemClassification.Attributes.Add("onclick", "client_OnTreeNodeChecked(event)");
                // LoginId is the id used in the rights query above, and strLoginId later names the
                // role XML file.
                strUserId = (string)Session["UserId"];
                strLoginId = (string)Session["LoginId"];               
                strAreaId = (string)Session["UserAreaID"];
                
                txtAreaName.Attributes.Add("readonly", "readonly");
                // The autocomplete context key takes TempSchemeArea as the previous request left
                // it; on first load that entry is reset to "" only after this line.
                aceCustomerName.ContextKey = (string)Session["TempSchemeArea"];

                chkAllGroup.Attributes["onclick"] = "checkAllGroup();";
                chkAllDistributor.Attributes["onclick"]="checkDistributor();";
                lblErrorMsg.Text = "";

                // Settings values are compared as strings. IsGeneration "0" hides btnAddRate, and
                // any other value leaves its visibility as it was.
                IsGeneration = cmGen.ReturnScaler(strConn, "select name from settings where id='IsGeneration'");
                if(IsGeneration=="0")
                {
                    btnAddRate.Visible=false;
                }
                btnAddRate.Width = 250;

                IsEditScheme = cmGen.ReturnScaler(strConn, "select name from settings where id='EditSchemeMaster'");
                // In edit mode with EditSchemeMaster "0", the edit, update, delete and add-slab
                // buttons are hidden on every request. QueryString returns null when id is absent,
                // and null also differs from "", so only an explicit empty id ("?id=") counts as
                // add mode here and in the later checks.
                if (Request.QueryString["id"] != "" && IsEditScheme == "0")
                {
                    btnEditScheme.Visible = false;
                    btnUpdate.Visible = false;
                    btnDeleteWhole.Visible = false;
                    btnAddSlab.Visible = false;
                }
                // First load only: builds the session tables for the item and customer group
                // selectors, resets per-scheme session state, then fills controls for edit or add
                // mode. Postbacks skip all of this.
                if (!this.Page.IsPostBack)
                {
                    // dtGroupValue holds customer classification values (group, value id, display
                    // text). dtItemGroup holds item classification values with an ID/ParentId
                    // pair. Both are stored in session again once filled.
                    dtGroupValue.Columns.Add("GroupID", Type.GetType("System.String"));
                    dtGroupValue.Columns.Add("ControlID", Type.GetType("System.String"));
                    dtGroupValue.Columns.Add("ControlText", Type.GetType("System.String"));
                    Session["dtGroupValue"] = dtGroupValue;
                    dtItemGroup.Columns.Add("ID", Type.GetType("System.String"));
                    dtItemGroup.Columns.Add("GroupID", Type.GetType("System.String"));
                    dtItemGroup.Columns.Add("ControlID", Type.GetType("System.String"));
                    dtItemGroup.Columns.Add("ControlText", Type.GetType("System.String"));
                    dtItemGroup.Columns.Add("ParentId", Type.GetType("System.String"));
                    Session["dtItemGroup"] = dtItemGroup;
                    Session["SchemeAreaID"] = Session["UserAreaID"];
                    Session["TempSchemeArea"] = "";
                    Session["SelectedContributionItem"] = string.Empty;
                    Session["AdditionalRebate"] = "0";
                    Session["strSystemGeneratedSchemeName"] = null;
                    this.ViewState["CopyScheme"] = "0"; 
                    // SystemGeneratedSchemeName "0" lets the user type the scheme name; any other
                    // value disables the name box. The setting itself is kept in session.
                    string strSystemGeneratedSchemeName = 
                        cmGen.ReturnScaler(strConn, "select name from settings where id='SystemGeneratedSchemeName'");
                    if (strSystemGeneratedSchemeName == "0")
                    {
                        txtName.Enabled = true;
                    }
                    else
                    {
                        txtName.Enabled = false;
                    }
                    Session["strSystemGeneratedSchemeName"] = strSystemGeneratedSchemeName;
                    
                    // A SchemeArray left in session by an earlier scheme is dropped.
                    if (Session["SchemeArray"] != null)
                    {
                        Session.Remove("SchemeArray");
                    }
                    txtName.Focus();
                    lblItem.Text = cmGen.getLabelName("ITEM");
                    lblCustomer.Text = cmGen.getLabelName("PARTY");
                    lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                    // Label texts from getLabelName lose their last two characters before reuse,
                    // so a label of length 12 contributes its first 10 characters. A text shorter
                    // than two characters makes Substring throw, and the outer catch then ends the
                    // load.
                    chkAllDistributor.Text="All "+lblDistributor.Text.Substring(0,lblDistributor.Text.Length-2);
                    twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length-2) + " Name";
                    fillCombo();
                    
                    hfSchemeid.Value = Request.QueryString["id"];
                    // These settings go to ViewState because this block runs only on first load.
                    strSchemeCustomerGroupTree = cmGen.ReturnScaler(strConn, "select name from settings where id='SCHEMECUSTOMERGROUPTREE'");
                    ViewState["strSchemeCustomerGroupTree"] = strSchemeCustomerGroupTree;
                    strDefaultSchemeType = cmGen.ReturnScaler(strConn, "select name from settings where id='DEFAULTSCHEMETYPE'");
                    ViewState["strDefaultSchemeType"] = strDefaultSchemeType;
                    // DEFAULTSCHEMETYPE "0" preselects value "1", and anything else preselects
                    // "2". In edit mode the IsStandard column later overrides this choice.
                    if (strDefaultSchemeType == "0")
                    {
                        rblSchemeType.SelectedValue = "1";                            
                    }
                    else
                    {
                        rblSchemeType.SelectedValue = "2";  
                    }
                    // Trimmed, so a value stored with spaces still matches "0", "1" or "2" in the
                    // visibility branches below.
                    strSchemeItemClassification = cmGen.ReturnScaler(strConn, "Select name from settings where id='SCHEMEITEMCLASSIFICATION'");
                    strSchemeItemClassification = strSchemeItemClassification.Trim();
                    ViewState["strSchemeItemClassification"] = strSchemeItemClassification;

                    // Edit mode: the scheme id from the query string drives every query below. The
                    // master and detail panels start disabled, and btnEditScheme shows only when
                    // EditSchemeMaster is not "0".
                    if (Request.QueryString["id"] != "")
                    {
                        btnCopyScheme.Visible = true;
                        btnDownloadTemplate.Visible = true;
                        MyAccordion.SelectedIndex = 2;
                        txtName.Visible = true;
                        btnCancel.Text = "Cancel"; btnAddSlab.Disabled = false; uplSchemeSlan.Visible = true;
                        if (IsEditScheme == "0")
                        {
                            btnEditScheme.Visible = false;
                        }
                        else
                            btnEditScheme.Visible = true;                        
                        btnAdd.Visible = false;
                        pnlSchemeDetails.Enabled = false;
                        pnlSchemeMaster.Enabled = false;
                        try
                        {
                            // The ErrorLocation and ErrorPosition session entries mark progress
                            // through this block; the second position value overwrites the first
                            // at once.
                            Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, Page_load Event";
                            Session["ErrorPosition"] = "Before OdbcConnection";                            
                            Session["ErrorPosition"] = "After OdbcConnection Open";
                            cm = new OdbcCommand();
                            // Reads the single master row for this id. The dates come back as text
                            // formatted by Convert(varchar, ..., 106) and are parsed again below
                            // for display.
                            strQuery = "SELECT Schememaster.Name,schememaster.ParentScheme, Convert(varchar,Schememaster.FromDate,106) As FromDate, Convert(varchar,Schememaster.ToDate,106) As ToDate, Schememaster.SchemeArea,Schememaster.GroupApplicable,schememaster.Groupavg,Schememaster.IsMultipleLicences, Schememaster.ExcludeException,Schememaster.IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,SlabAsPerDistributor,Schememaster.GroupScheme,Schememaster.AdditionalRebate,SchemeMaster.IsInvoiceBasedScheme,SchemeOnVoucherTPDate,IncludeFreeQuantityInLifting FROM SCHEMEMASTER where Id = ?";
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                            // The row is read whole, closing its reader before the next commands run on this connection.
                            DataTable dtScheme = new DataTable();
                            dtScheme.Load(cm.ExecuteReader());
                            DataTableReader dr = dtScheme.CreateDataReader();
                            Session["ErrorPosition"] = "After ExecuteReader";
                            // When no SCHEMEMASTER row matches the id, every control keeps its
                            // default and no master, slab or area rows are added to dtMasterInfo,
                            // but the detail lookups after this block still run.
                            if (dr.Read())
                            {
                                if (dr["Name"] != DBNull.Value)
                                {
                                    txtName.Text = dr["Name"].ToString();
                                }
                                                               
                                // Name is recorded even when null, because DBNull converts to ""
                                // through ToString.
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "Name", "", "txtName", dr["Name"].ToString(), "");
                                // When ParentScheme is set, the brand tree and the scheme type are
                                // both disabled.
                                if (dr["ParentScheme"] != DBNull.Value && dr["ParentScheme"].ToString() != "")
                                {
                                    ddlScheme.SelectedValue = dr["ParentScheme"].ToString();
                                    tvBrand.Enabled = false;
                                    rblSchemeType.Enabled = false;
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ParentScheme", "", "ddlScheme", dr["ParentScheme"].ToString(), "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ParentScheme", "", "ddlScheme", "", "");
                                }
                                if (dr["FromDate"] != DBNull.Value)
                                {
                                    // The style-106 text is parsed with DateTime.Parse in the
                                    // current culture and reformatted to dd-MMM-yyyy. A null date
                                    // leaves the label text unchanged and records an empty old
                                    // value.
                                    lblFromDt.Text = DateTime.Parse(dr["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "FromDate", "", "lblFromDt", dr["FromDate"] != DBNull.Value ? lblFromDt.Text : "", "");
                                if (dr["ToDate"] != DBNull.Value)
                                {
                                    lblToDt.Text = DateTime.Parse(dr["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "ToDate", "", "lblToDt", dr["ToDate"] != DBNull.Value ? lblToDt.Text : "", "");
                                
                                // Each flag follows one pattern. A non-null bit column sets the
                                // checkbox through bool.Parse of its text ("True" or "False"), and
                                // the old value is then read back from the checkbox, so a null
                                // column records whatever state the checkbox already had.
                                if (dr["GroupApplicable"] != DBNull.Value)
                                {
                                    chkGroupApplicability.Checked = bool.Parse(dr["GroupApplicable"].ToString());
                                }
                                if (chkGroupApplicability.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "0", "");
                                }
                                if (dr["Groupavg"] != DBNull.Value)
                                {
                                    chkAvgGrp.Checked = bool.Parse(dr["Groupavg"].ToString());
                                }
                                if (chkAvgGrp.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "0", "");
                                }
                                if (dr["ProRata"] != DBNull.Value)
                                {
                                    chkProRata.Checked = bool.Parse(dr["ProRata"].ToString());
                                }
                                if (chkProRata.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ProRata", "", "chkProRata", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ProRata", "", "chkProRata", "0", "");
                                }
                                if (dr["MaxLimitValidation"] != DBNull.Value)
                                {
                                    chkMaxLimit.Checked = bool.Parse(dr["MaxLimitValidation"].ToString());
                                }
                                if (chkMaxLimit.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "0", "");
                                }
                                // List fields follow a second pattern. SelectedValue is set only
                                // for a non-empty value, while the recorded old value is the raw
                                // column text, which is "" for null.
                                if (dr["SchemeRounding"] != DBNull.Value && dr["SchemeRounding"].ToString() != "")
                                {
                                    ddlSchemeRounding.SelectedValue = dr["SchemeRounding"].ToString();
                                   
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeRounding", "", "ddlSchemeRounding", dr["SchemeRounding"].ToString(), "");
                                if (dr["IsMultipleLicences"] != DBNull.Value)
                                {
                                    chkMultiLicence.Checked = bool.Parse(dr["IsMultipleLicences"].ToString());
                                }
                                if (chkMultiLicence.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "0", "");
                                }
                                if (dr["ExcludeException"] != DBNull.Value)
                                {
                                    chkExcludeExcpt.Checked = bool.Parse(dr["ExcludeException"].ToString());
                                }
                                if (chkExcludeExcpt.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "0", "");
                                }
                                // IsStandard is compared as text, so null (which converts to "")
                                // or any value other than "True" selects the second option and
                                // records "0". This overrides the default taken from
                                // DEFAULTSCHEMETYPE.
                                if (dr["IsStandard"].ToString() == "True")
                                {
                                    rblSchemeType.SelectedIndex = 0;
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "1", "");
                                }
                                else
                                {
                                    rblSchemeType.SelectedIndex = 1;
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "0", "");
                                }
                                if (dr["SchemeApplicable"] != DBNull.Value && dr["SchemeApplicable"].ToString() != "")
                                {
                                    rblSchemeApplicable.SelectedValue = dr["SchemeApplicable"].ToString();
                                    // The change handler is called directly, with null sender and
                                    // args, after the new value is set, so the handler must not
                                    // use either parameter.
                                    rblSchemeApplicable_SelectedIndexChanged(null, null);
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeApplicable", "", "rblSchemeApplicable", dr["SchemeApplicable"].ToString(), "");
                                if (dr["SchemeBeneficiary"] != DBNull.Value && dr["SchemeBeneficiary"].ToString() != "")
                                {
                                    rblSchemeBeneficiary.SelectedValue = dr["SchemeBeneficiary"].ToString();
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeBeneficiary", "", "rblSchemeBeneficiary", dr["SchemeBeneficiary"].ToString(), "");
                                if (dr["LiftingUOM"] != DBNull.Value && dr["LiftingUOM"].ToString() != "")
                                {
                                    ddlLiftingUOM.SelectedValue = dr["LiftingUOM"].ToString();
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "LiftingUOM", "", "ddlLiftingUOM", dr["LiftingUOM"].ToString(), "");
                                if (dr["FreeQuantityUOM"] != DBNull.Value && dr["FreeQuantityUOM"].ToString() != "")
                                {
                                    ddlFreeQuantityUOM.SelectedValue = dr["FreeQuantityUOM"].ToString();
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "FreeQuantityUOM", "", "ddlFreeQuantityUOM", dr["FreeQuantityUOM"].ToString(), "");
                                if (dr["ClaimType"] != DBNull.Value && dr["ClaimType"].ToString() != "")
                                {
                                    ddlClaimType.SelectedValue = dr["ClaimType"].ToString();
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "ClaimType", "", "ddlClaimType", dr["ClaimType"].ToString(), "");
                                if (dr["SlabAsPerDistributor"] != DBNull.Value)
                                {                                    
                                    chkSlabAsPerDistributor.Checked=bool.Parse(dr["SlabAsPerDistributor"].ToString());
                                }
                                if(chkSlabAsPerDistributor.Checked)
                                {
                                dtMasterInfo.Rows.Add("SCHEMEMASTER","SlabAsPerDistributor","","chkSlabAsPerDistributor","1","");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "0", "");
                                }
                                // Remark is copied without a null check; DBNull gives "".
                                txtRemark.Text = dr["Remark"].ToString();
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "Remark", "", "txtRemark", dr["Remark"].ToString(), "");
                                if (dr["GroupScheme"] != DBNull.Value)
                                {
                                    chkGroupScheme.Checked = bool.Parse(dr["GroupScheme"].ToString());
                                }
                                if (chkGroupScheme.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "0", "");
                                }

                                if (dr["AdditionalRebate"] != DBNull.Value)
                                {
                                    chkAdditionalRebate.Checked = bool.Parse(dr["AdditionalRebate"].ToString());
                                }
                                
                                // Unlike the rblSchemeApplicable handler, this handler runs
                                // whether or not the column was null, so what it does follows the
                                // checkbox's current state.
                                chkAdditionalRebate_CheckedChanged(null, null);
                                if (chkAdditionalRebate.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "0", "");
                                }
                                if (dr["IsInvoiceBasedScheme"] != DBNull.Value)
                                {
                                    chkIsInvoiceBasedScheme.Checked = bool.Parse(dr["IsInvoiceBasedScheme"].ToString());
                                }
                                if (chkIsInvoiceBasedScheme.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "0", "");
                                }
                                if (dr["SchemeOnVoucherTPDate"] != DBNull.Value && dr["SchemeOnVoucherTPDate"].ToString() != "")
                                {
                                    rblSchemeOnVoucherTPDate.SelectedValue = dr["SchemeOnVoucherTPDate"].ToString();
                                }
                                dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeOnVoucherTPDate", "", "rblSchemeOnVoucherTPDate", dr["SchemeOnVoucherTPDate"].ToString(), "");
                                if (dr["IncludeFreeQuantityInLifting"] != DBNull.Value)
                                {                                    
                                    chkIncludeFreeQuantity.Checked=bool.Parse(dr["IncludeFreeQuantityInLifting"].ToString());
                                }
                                if (chkIncludeFreeQuantity.Checked)
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "1", "");
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "0", "");
                                }
                                // Counts this scheme's SCHEMEDETAILS rows with ControlId 'item'.
                                // IsItemClassification holds that count as text, for example "0"
                                // or "2", and is kept in ViewState.
                                strQuery = "select count(*) from SCHEMEDETAILS where Schemeid=? and ControlId='item'";
                                cm = new OdbcCommand(strQuery, con);
                                cm.Parameters.Add(new OdbcParameter("Schemeid", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                                object objIsItemFilterClassification = cm.ExecuteScalar();
                                if (objIsItemFilterClassification != null && objIsItemFilterClassification != DBNull.Value)
                                {
                                    IsItemClassification = objIsItemFilterClassification.ToString();
                                }
                                ViewState["IsItemClassification"] = IsItemClassification;
                                ds = new DataSet();
                                conn.Open();
                                // Slab grid query on conn. It returns DISTINCT slab rows, looks up
                                // the free item's name in PItem, and shows '' when freeitemid is
                                // 0.
                                whereClauseSlab = "SELECT DISTINCT " +
                                  "SchemeSlabs.Slab AS ID, " +
                                  "SchemeSlabs.LiftingQuantity, " +
                                  "CASE " +
                                  "WHEN SchemeSlabs.freeitemid = 0 THEN " +
                                  "''" +
                                  "ELSE " +
                                  "(SELECT " +
                                  "PItem.Item " +
                                  "FROM PItem " +
                                  "WHERE SchemeSlabs.freeitemid = PItem.ItemId)" +
                                  "END AS FreeItemName,SchemeSlabs.FreeItemQuantity, " +
                                  "SchemeSlabs.Discounttype, " +
                                  "SchemeSlabs.DiscountRate,SchemeSlabs.SlabName " +
                                  "FROM SCHEMESLABS AS SchemeSlabs " +
                                  "WHERE SchemeSlabs.SchemeId IN " +
                                  "( " +
                                  "SELECT Id " +
                                  "FROM SCHEMEMASTER  " +
                                  "WHERE Id = ? " +
                                  " )";
                                cm = new OdbcCommand(whereClauseSlab, conn);
                                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = (Request.QueryString["id"]).ToString();
                                oda = new OdbcDataAdapter(cm);
                                // A CommandTimeout of 0 lets the adapter wait without a time limit
                                // for the slab query.
                                oda.SelectCommand.CommandTimeout = 0;
                                oda.Fill(ds, "SCHEMESLABS");
                                ddv = new DataView();
                                ddv = ds.Tables["SCHEMESLABS"].DefaultView;
                                // Sorted on ID, which is the alias of the Slab column. The grid is
                                // reset to its first page before binding.
                                ddv.Sort = "ID";
                                dgSchemeSlabs.CurrentPageIndex = 0;
                                dgSchemeSlabs.DataSource = ddv;
                                dgSchemeSlabs.DataBind();
                                DataSet dsSchemeSlab = new DataSet();
                                // A second slab query, also DISTINCT but with more columns, feeds
                                // only the old-value record. Zero free-item and gift ids become
                                // '', and LiftingQuantity is cast to int.
                                whereClauseSlab = "SELECT DISTINCT " +
                                    "Slab"+
                                    ",cast(LiftingQuantity as int) as LiftingQuantity"+
                                    ",case when FreeItemId = 0 then '' else FreeItemId end as FreeItemId"+
                                    ",FreeItemQuantity"+
                                    ",DiscountType"+
                                    ",DiscountRate" +
                                    ",SlabName"+
                                  ",CashDiscountType"+
                                  ",case when GiftId = 0 then '' else GiftId end as GiftId"+
                                  ",GiftQuantity "+
                                  ",AdditionalBenefit"+
                                    ",ContributionPercentage " +
                                    "FROM SCHEMESLABS " +
                                    "where SCHEMESLABS.SchemeId = ? ";
                                cm = new OdbcCommand(whereClauseSlab, conn);
                                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = (Request.QueryString["id"]).ToString();
                                oda = new OdbcDataAdapter(cm);
                                oda.SelectCommand.CommandTimeout = 0;
                                oda.Fill(dsSchemeSlab, "SCHEMESLABS");
                                DataTable dtSchemeSlab = dsSchemeSlab.Tables[0];

                                // Flattens each slab column into one pipe-joined string across all
                                // rows, turning the text "0" into an empty slot. Example:
                                // LiftingQuantity rows 10, 0 and 25 give "10||25" once the
                                // trailing pipe is cut. A scheme with no slabs still gets one row
                                // per column, with an empty value.
                                for (int iCol = 0; iCol < dtSchemeSlab.Columns.Count; iCol++)
                                {
                                    strColumnValue = string.Empty;
                                    for (int iRow = 0; iRow < dtSchemeSlab.Rows.Count; iRow++)
                                    {
                                        if (dtSchemeSlab.Rows[iRow][iCol].ToString() == "0")
                                        {
                                            strColumnValue = strColumnValue + "|";
                                        }
                                        else
                                        {
                                            strColumnValue = strColumnValue + dtSchemeSlab.Rows[iRow][iCol].ToString() + "|";
                                        }
                                    }
                                    
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    }
                                    dtMasterInfo.Rows.Add("SCHEMESLABS", dtSchemeSlab.Columns[iCol].ColumnName, "", "", strColumnValue, "");
                                }
                                
                                // navigatorSetting receives true only when the bound grid shows at
                                // least one slab.
                                if (dgSchemeSlabs.Items.Count != 0)
                                {
                                    navigatorSetting(true);
                                }
                                else
                                {
                                    navigatorSetting(false);
                                }
                                // SchemeArea holds comma-separated SUBGROUPMASTER ids. For each
                                // id, the name is looked up into txtAreaName and btnAddArea_Click
                                // is called with null arguments. When a lookup finds no name,
                                // txtAreaName keeps the previous name. TempSchemeArea is cleared
                                // before the loop.
                                if(dr["SchemeArea"]!=DBNull.Value)
                                {
                                    // strColumnValue is emptied here, and nothing in this loop
                                    // appends to it. The SchemeArea old value is therefore
                                    // whatever btnAddArea_Click leaves in it, without its last
                                    // character.
                                    strColumnValue = string.Empty;
                                    Session["TempSchemeArea"] = "";
                                    string[] values = dr["SchemeArea"].ToString().Split(',');
                              
                                    for (int i = 0; i < values.Length; i++)
                                    { 
                                        txtAreaID.Text = values[i]; 
                                        strQuery = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";
                                        cm = new OdbcCommand(strQuery,con);
                                        cm.Parameters.Add(new OdbcParameter("ID",OdbcType.VarChar)).Value=txtAreaID.Text;
                                        object  objCustomerName= cm.ExecuteScalar();
                                        if (objCustomerName != null && objCustomerName != DBNull.Value)
                                        {
                                            txtAreaName.Text = objCustomerName.ToString();
                                        }
                                        btnAddArea_Click(null, null);
                                    }
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    }
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeArea", "", "txtAreaID", strColumnValue, "");
                                }
                                else
                                {
                                    Session["TempSchemeArea"] = "";
                                    dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeArea", "", "txtAreaID", "", "");
                                }
                                // whereClauseSlab still holds the second slab query's text at this
                                // point. custObj.Search runs it, and its result is stored in
                                // Session["dsSlab"].
                                Session["dsSlab"] = custObj.Search(strConn, whereClauseSlab);
                            }
                            // con is closed here and reopened before the classification lookups.
                            // conn, opened for the slab adapters, stays open until the finally
                            // block.
                            cm.Dispose();
                            con.Close();
                            
                            if (IsEditScheme == "0")
                            {
                                btnDeleteWhole.Visible = false;
                            }
                            else
                                btnDeleteWhole.Visible = true;
                                
                            lblMode.Text = txtName.Text;                            
                            con.Open();
                            // Item selection mode. SCHEMEITEMCLASSIFICATION "0" or empty shows the
                            // brand tree, populated here, and hides the classification controls.
                            // Any other value shows the classification list controls and hides the
                            // brand tree.
                            if (strSchemeItemClassification == "0" || strSchemeItemClassification == "")
                            {
                                tvBrand.Visible = true;
                                PopulateBrandTree();
                                tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");
                                lstItemValue.Visible = false;
                                tvItemClassification.Visible = false;
                                lblItemGroupId.Visible = false;
                                ddlItemGroup.Visible = false;
                                chkAllItemGroup.Visible = false;
                                chkItemGroup.Visible = false;
                                btnAddItemGroupValue.Visible = false;
                                btnRemoveItemGroupValue.Visible = false;
                                rblAddClassificationType.Visible = false;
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
                            // Distributor ids are stored as one comma list, possibly quoted. Each
                            // id is stripped of quotes and matched to the chkDistributor items,
                            // and each match is recorded as an integer. Example: "'12','7'"
                            // selects items 12 and 7 and records "12|7". An id with no matching
                            // item is left out of that record, while strOldValue keeps the raw
                            // text.
                            strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='DISTRIBUTOR' AND SCHEMEID = ?";
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                            object objValue = cm.ExecuteScalar();
                            strArray = null;
                            if (objValue != null && objValue != DBNull.Value)
                            {
                                strColumnValue = string.Empty;
                                strArray = objValue.ToString().Split(',');
                                for (int i = 0; i < strArray.Length; i++)
                                {
                                    foreach (ListItem li in chkDistributor.Items)
                                    {
                                        if (li.Value == strArray[i].Replace("'", ""))
                                        {
                                            chkDistributor.Items[chkDistributor.Items.IndexOf(li)].Selected = true;
                                            // Convert.ToInt32 throws on a non-numeric id. The
                                            // OdbcException catch does not handle that, so the
                                            // outer catch ends the load.
                                            strColumnValue = strColumnValue + (Convert.ToInt32(strArray[i].Replace("'", ""))) + "|";
                                        }
                                    }
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    // A distributor row is added to dtMasterInfo only when at
                                    // least one id matched.
                                    dtMasterInfo.Rows.Add("SCHEMEDETAILS", "ControlValue", "DISTRIBUTOR", "chkDistributor", strColumnValue, "");
                                }
                                strOldValue += "DISTRIBUTOR:" + objValue + ";";
                            }
                            // Loads the SCHEMEDETAILS rows whose control id is an item group in
                            // GroupApplicability, excluding the ids in
                            // strInvalidItemClassification, whose text becomes the NOT IN list.
                            // The command runs on conn through cmGen.NewFillCombo.
                            strQuery = "select * from SCHEMEDETAILS where SchemeId= ? and controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + "))";
                            cm = new OdbcCommand(strQuery, conn);
                            cm.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                            DataSet dsItemClassification = cmGen.NewFillCombo("", cm);
                            dsSchemeItemDetailsValue = new DataSet();
                            string strItemIdQuery = "";
                            List<string> itemIdValues = new List<string>();
                            string strItemClassificationName = string.Empty;
                            strClassificationName = string.Empty;

                            if (dsItemClassification.Tables.Count > 0)/* This set ofcode is added for setting item classifications and items*/
                            {
                                // For each classification row, the second column names the
                                // classification and the third holds its comma-separated value
                                // ids. Example: "Size" with "'3','5'" builds "select distinct
                                // SizeID,Size from Pitem where SizeID in(?,?)", bound to 3 and 5.
                                for (i = 0; i < dsItemClassification.Tables[0].Rows.Count; i++)
                                {
                                    strColumnValue = string.Empty;
                                    List<string> itemValues = new List<string>();
                                    strQuery = "select distinct " + dsItemClassification.Tables[0].Rows[i][1].ToString()
                                        + "ID," + dsItemClassification.Tables[0].Rows[i][1].ToString() + " from Pitem where " +
                                        dsItemClassification.Tables[0].Rows[i][1].ToString() +
                                        "ID in(" + InListPlaceholders(dsItemClassification.Tables[0].Rows[i][2].ToString(), itemValues) + ")";
                                    // The command is rebuilt on con for each classification, with
                                    // only that classification's values bound.
                                    cm = new OdbcCommand(strQuery, con);
                                    AddInListValues(cm, itemValues);
                                    dsSchemeItemDetailsValue = new DataSet();
                                    new OdbcDataAdapter(cm).Fill(dsSchemeItemDetailsValue);
                                    // The display prefix for each value is that classification's
                                    // REPORTCONTROLMASTER.ControlName.
                                    strItemClassificationName = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='"+dsItemClassification.Tables[0].Rows[i][1].ToString()+"'");
                                    for (int j = 0; j < dsSchemeItemDetailsValue.Tables[0].Rows.Count; j++)
                                    {
                                        // DataRowCollection.Add fills columns by position, so
                                        // these three values go into dtItemGroup's ID, GroupID and
                                        // ControlID columns and leave ParentId empty. The
                                        // renumbering below reads ID.
                                        dtItemGroup.Rows.Add(dsItemClassification.Tables[0].Rows[i][1].ToString(), dsSchemeItemDetailsValue.Tables[0].Rows[j][0].ToString(), strItemClassificationName + ":" + dsSchemeItemDetailsValue.Tables[0].Rows[j][1].ToString());
                                        strColumnValue = strColumnValue + Convert.ToInt32(dsSchemeItemDetailsValue.Tables[0].Rows[j][0].ToString()) + "|";
                                    }
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                        dtMasterInfo.Rows.Add("SCHEMEDETAILS", "ControlValue", dsItemClassification.Tables[0].Rows[i][1].ToString(), "lstItemValue", strColumnValue, "");
                                    }
                                    // Also builds one query that returns the ItemIds matching
                                    // every classification at once. The first row opens it with
                                    // its IN test, each later row appends " and <name>ID in(...)",
                                    // and all their values go into itemIdValues in the order the
                                    // markers are written.
                                    if (i == 0)
                                    {
                                        strItemIdQuery = "SELECT SUBSTRING((SELECT ItemId + ',' FROM Pitem where " +
                                       dsItemClassification.Tables[0].Rows[i][1].ToString() +
                                        "ID in(" + InListPlaceholders(dsItemClassification.Tables[0].Rows[i][2].ToString(), itemIdValues) + ")";
                                    }
                                    else
                                    {
                                        strItemIdQuery = strItemIdQuery + " and " +
                                        dsItemClassification.Tables[0].Rows[i][1].ToString() +
                                        "ID in(" + InListPlaceholders(dsItemClassification.Tables[0].Rows[i][2].ToString(), itemIdValues) + ")";
                                    }
                                }
                                // FOR XML PATH('') joins the selected ItemId + ',' strings into
                                // one text, such as "12,15,", and SUBSTRING trims it to the length
                                // given. When there are no classification rows, the query is never
                                // built to start with "SELECT", so the test below skips it.
                                strItemIdQuery = strItemIdQuery + " FOR XML PATH('')),0,200000)";
                            }
                            // Renumbers dtItemGroup. Each row's ID becomes its position plus one,
                            // and rows whose ParentId equals the old ID are repointed to the new
                            // one. Example: a row 0 with ID "Size" becomes "1", and any row with
                            // ParentId "Size" gets "1".
                            string strParentId = "0";
                            //Re Arrranging dtItemGroup
                            for (int iRow = 0; iRow < dtItemGroup.Rows.Count; iRow++)
                            {
                                strParentId = dtItemGroup.Rows[iRow]["ID"].ToString();
                                dtItemGroup.Rows[iRow]["ID"] = Convert.ToString(iRow + 1);
                                drValue = dtItemGroup.Select("ParentId ='" + strParentId + "'");
                                foreach (DataRow dr1 in drValue)
                                {
                                    dr1["ParentId"] = Convert.ToString(iRow + 1);
                                }
                            }
                            // AcceptChanges marks the renumbered rows as unchanged before the
                            // table is stored in session and loaded into the classification tree.
                            dtItemGroup.AcceptChanges();                            
                            Session["dtItemGroup"] = dtItemGroup;
                            LoadItemClassificationTreeView();

                            // Item ids for the brand tree come from the ITEM detail row. When no
                            // such row exists and brand-tree mode is on, the combined
                            // classification query supplies them instead.
                            strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            objValue = cm.ExecuteScalar();
                            strArray = null;
                            if (objValue != null && objValue != DBNull.Value)
                            {
                                strArray = objValue.ToString().Split(',');
                            }
                            else if (strSchemeItemClassification == "0" && strItemIdQuery.StartsWith("SELECT"))
                            {
                                strQuery = strItemIdQuery;
                                // The combined query is bound to itemIdValues, whose order matches
                                // the markers as the query text was built.
                                cm = new OdbcCommand(strQuery, con);
                                AddInListValues(cm, itemIdValues);
                                objValue = cm.ExecuteScalar();
                                // objValue here is the joined FOR XML text, such as "12,15,".
                                // Splitting it leaves a trailing empty entry, which the loop below
                                // skips.
                                strArray = objValue.ToString().Split(',');
                            }
                            strColumnValue = string.Empty;
                            string strOldValueItem = "";
                            if (strArray != null)
                            {
                                // Each non-empty id, with quotes removed, is recorded as an
                                // integer and matched against the brand tree. A top-level node
                                // that has children is searched through FindChildNodes. A
                                // childless top-level node is checked when its value matches
                                // directly.
                                for (int i = 0; i < strArray.Length; i++)
                                {
                                    if (strArray[i].Replace("'", "").Trim().Length > 0)
                                    {
                                        strColumnValue = strColumnValue + (Convert.ToInt32(strArray[i].Replace("'", ""))) + "|";
                                        int nodecount = tvBrand.Nodes.Count;
                                        for (int j = 0; j < nodecount; j++)
                                        {
                                            // strOldValueItem is reassigned rather than appended.
                                            // After the loops it holds only the last non-empty id
                                            // plus a comma, and it stays empty when tvBrand has no
                                            // nodes.
                                            strOldValueItem = strArray[i].ToString() + ",";
                                            TreeNode tn = tvBrand.Nodes[j];

                                            if (tn.ChildNodes.Count > 0)
                                            {
                                                FindChildNodes(tn, strArray[i].Replace("'", ""));
                                            }
                                            else
                                            {
                                                if (tn.Value == strArray[i].Replace("'", ""))
                                                {
                                                    tn.Checked = true;
                                                    if (tn.Parent != null) tn.Parent.Expand();
                                                }
                                            }
                                        }
                                    }
                                }                                
                            }
                            // The trailing comma is cut before "ITEM:" and the id are appended to
                            // strOldValue.
                            if (!String.IsNullOrEmpty(strOldValueItem))
                            {
                                strOldValueItem = strOldValueItem.Substring(0, strOldValueItem.Length - 1);
                                strOldValue = strOldValue + "ITEM:" + strOldValueItem + ";";
                            }
                            if (strColumnValue.Length > 0)
                            {
                                strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                dtMasterInfo.Rows.Add("SCHEMEDETAILS", "ControlValue", "ITEM", "tvBrand", strColumnValue, "");
                            }

                            // The raw CONTRIBUTIONITEM text goes to
                            // Session["SelectedContributionItem"] and to strOldValue. When no row
                            // exists, strSelectedContributionItem keeps its existing value.
                            strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CONTRIBUTIONITEM' AND SCHEMEID = ?";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            objValue = cm.ExecuteScalar();
                            if (objValue != null && objValue != DBNull.Value)
                            {
                                strSelectedContributionItem = objValue.ToString();
                            }
                            Session["SelectedContributionItem"] = strSelectedContributionItem;
                            if (!String.IsNullOrEmpty(strSelectedContributionItem))
                            {
                                strOldValue = strOldValue + "CONTRIBUTIONITEM:" + strSelectedContributionItem + ";";
                            }

                            // The customer group tree is populated only when
                            // SCHEMECUSTOMERGROUPTREE is "1".
                            if (strSchemeCustomerGroupTree == "1")
                            {
                                PopulateCustGroupTree();
                                tvCustomerGroup.Attributes.Add("onclick", "OnTreeClick(event)");
                            }
                            // Customer classifications follow the item pattern against PCustomer
                            // and fill dtGroupValue, whose three columns match the three values
                            // added. Each row also appends "<name>:<raw list>," to strOldValue,
                            // and after the loop the last comma becomes ";". Example: rows A with
                            // '1','2' and B with '9' add "A:'1','2',B:'9';".
                            strQuery = "select * from SCHEMEDETAILS where SchemeId= ? and controlid in(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId not in (" + strInvalidCustomerClassification + "))";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }

                            ds = new DataSet();
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            oda = new OdbcDataAdapter(cm);
                            oda.Fill(ds);
                            dsSchemeDetailsValue = new DataSet();
                            string strCustomerClassificationName = string.Empty;
                            if (ds.Tables.Count > 0)
                            {
                                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    strOldValue = strOldValue + ds.Tables[0].Rows[i][1].ToString() + ":" + ds.Tables[0].Rows[i][2].ToString() + ",";
                                    strColumnValue = string.Empty;
                                    List<string> customerGroupValues = new List<string>();
                                    strQuery = "select distinct " + ds.Tables[0].Rows[i][1].ToString()
                                        + "ID," + ds.Tables[0].Rows[i][1].ToString() + " from PCustomer where " +
                                        ds.Tables[0].Rows[i][1].ToString() +
                                        "ID in(" + InListPlaceholders(ds.Tables[0].Rows[i][2].ToString(), customerGroupValues) + ")";
                                    OdbcCommand cmCustomerGroup = new OdbcCommand(strQuery, con);
                                    AddInListValues(cmCustomerGroup, customerGroupValues);
                                    dsSchemeDetailsValue = new DataSet();
                                    new OdbcDataAdapter(cmCustomerGroup).Fill(dsSchemeDetailsValue);
                                    strCustomerClassificationName = cmGen.ReturnScaler(strConn, "select ControlName from REPORTCONTROLMASTER where ControlId='" + ds.Tables[0].Rows[i][1].ToString() + "'");
                                    for (int j = 0; j < dsSchemeDetailsValue.Tables[0].Rows.Count; j++)
                                    {
                                        dtGroupValue.Rows.Add(ds.Tables[0].Rows[i][1].ToString(), dsSchemeDetailsValue.Tables[0].Rows[j][0].ToString(), strCustomerClassificationName + ":" + dsSchemeDetailsValue.Tables[0].Rows[j][1].ToString());
                                        strColumnValue = strColumnValue + Convert.ToInt32(dsSchemeDetailsValue.Tables[0].Rows[j][0].ToString()) + "|";
                                    }
                                    if (strColumnValue.Length > 0)
                                    {
                                        strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                    }
                                    // This row is added even when no values were found, recording
                                    // an empty list, unlike the item classification rows.
                                    dtMasterInfo.Rows.Add("SCHEMEDETAILS", "ControlValue", ds.Tables[0].Rows[i][1].ToString(), "lstValue", strColumnValue, "");
                                }
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                    strOldValue = strOldValue + ";";
                                }
                            }
                            Session["dtGroupValue"] = dtGroupValue;
                            // lstValue is rebound from dtGroupValue and shows each value as
                            // "ClassificationName:Value", keyed by the value id.
                            lstValue.Items.Clear();
                            lstValue.DataSource = dtGroupValue;
                            lstValue.DataTextField = "ControlText";
                            lstValue.DataValueField = "ControlID";
                            lstValue.DataBind();

                            // Customer ids in the CUSTOMER detail row are looked up in pcustomer
                            // and shown as the trimmed party name, a comma and the area. The
                            // recorded old value lists only ids that were found, in result order.
                            strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='CUSTOMER' AND SCHEMEID = ?";
                            cm = new OdbcCommand(strQuery, con);
                            cm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                            objValue = cm.ExecuteScalar();
                            strArray = null;
                            if (objValue != null && objValue != DBNull.Value)
                            {
                                List<string> customerValues = new List<string>();
                                strQuery = "SELECT RTRIM(PARTY)+','+AREA as Name ,customerid as id FROM pcustomer where customerid in(" + InListPlaceholders(objValue.ToString(), customerValues) + ")";
                                cm = new OdbcCommand(strQuery, con);
                                AddInListValues(cm, customerValues);
                                oda = new OdbcDataAdapter(cm);
                                ds = new DataSet();
                                oda.Fill(ds);
                                // Bound to the first result table. When no customer matches, the
                                // list is empty and an empty old value is recorded.
                                lstCustomer.DataSource = ds.Tables[0];
                                lstCustomer.DataTextField = "Name";
                                lstCustomer.DataValueField = "id";
                                lstCustomer.DataBind();
                                strColumnValue = string.Empty;
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                   strColumnValue = strColumnValue + (Convert.ToInt32((ds.Tables[0].Rows[i]["id"]).ToString())) + "|";
                                }
                                if (strColumnValue.Length > 0)
                                {
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                                }
                                dtMasterInfo.Rows.Add("SCHEMEDETAILS", "ControlValue", "CUSTOMER", "lstCustomer", strColumnValue, "");
                                strOldValue += "CUSTOMER:" + objValue + ";";
                            }
                            // strOldValue now reads like
                            // "DISTRIBUTOR:...;ITEM:...;CONTRIBUTIONITEM:...;<group>:...,<group>:...;CUSTOMER:...;",
                            // and each part is present only when its data exists.
                            ViewState["strOldValue"] = strOldValue;
                            // A readable summary of the loaded scheme, built from the current
                            // control values, is kept in session.
                            valuesBeforeOperation = "BEFORE CHANGES in SchemeDetails Record with Name=" + txtName.Text +
                                                        ",ParentScheme =" + ddlScheme.SelectedItem.Text +
                                                        ",SchemeArea=" + txtAreaName.Text +
                                                        ",Customer=" + txtCustomerName.Text +
                                                        ", DiscountType= " + ddlDisType.SelectedItem.Text;
                            Session["valuesBeforeOperation"] = valuesBeforeOperation;
                            // Writes a script directly into the response that asks the browser
                            // window to resize to 1300 by 500.
                            Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500); }</script>");
                            // Returns the accordion to its first pane, replacing pane 2, which was
                            // chosen at the start of edit mode.
                            MyAccordion.SelectedIndex = 0;
                            ViewState["dtMasterInfo"] = dtMasterInfo;
                        }
                        catch (OdbcException ex)
                        {
                            exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", ex.ToString());
                        }
                    }
                    else
                    {
                        // Add mode: the copy and template buttons are hidden, and the default
                        // period is the current calendar month.
                        btnCopyScheme.Visible = false;
                        btnDownloadTemplate.Visible = false;
                        
                        MyAccordion.SelectedIndex = 0;
                        btnCancel.Text = "Close";
                        // "{0:yyyy/MM/1}" formats today as its month's first day, which is parsed
                        // back. Adding one month and subtracting one day gives that month's last
                        // day, whether that is the 28th, 29th, 30th or 31st.
                        DateTime dtFirstDate = Convert.ToDateTime(string.Format("{0:yyyy/MM/1}", DateTime.Today));
                        DateTime dtEndDate = dtFirstDate.AddMonths(1);
                        DateTime dtFinalDate = dtEndDate.AddDays(-1);
                        lblFromDt.Text = dtFirstDate.ToString("dd-MMM-yyyy");
                        lblToDt.Text = dtFinalDate.ToString("dd-MMM-yyyy");
                        // The remark box starts with the value of the STANDARDSCHEMEKEYWORD
                        // setting.
                        txtRemark.Text = cmGen.ReturnScaler(strConn, "select Name from SETTINGS where id ='STANDARDSCHEMEKEYWORD'");

                        // Item selection mode for a new scheme. "0" or empty uses the brand tree,
                        // "1" the classification list and "2" the classification tree. Any other
                        // value leaves these controls as the markup sets them.
                        if (strSchemeItemClassification == "0" || strSchemeItemClassification == "")
                        {
                            PopulateBrandTree();
                            tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");
                            ddlItemGroup.Visible = false;
                            lblItemGroupId.Visible = false;
                            chkAllItemGroup.Visible = false;
                            btnAddItemGroupValue.Visible = false;
                            btnRemoveItemGroupValue.Visible = false;
                            lstItemValue.Visible = false;
                            tvItemClassification.Visible = false;
                            rblAddClassificationType.Visible = false;
                        }
                        else if (strSchemeItemClassification == "1")
                        {
                            ddlItemGroup.Visible = true;
                            lblItemGroupId.Visible = true;
                            chkAllItemGroup.Visible = true;
                            btnAddItemGroupValue.Visible = true;
                            btnRemoveItemGroupValue.Visible = true;
                            lstItemValue.Visible = true;
                            rblAddClassificationType.Visible = true;
                        }
                        else if (strSchemeItemClassification == "2")
                        {
                            ddlItemGroup.Visible = true;
                            lblItemGroupId.Visible = true;
                            chkAllItemGroup.Visible = true;
                            btnAddItemGroupValue.Visible = true;
                            btnRemoveItemGroupValue.Visible = true;
                            tvItemClassification.Visible = true;
                            rblAddClassificationType.Visible = true;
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
                        // Records the same SCHEMEMASTER columns as edit mode, in the same order,
                        // each with an empty old value. The SchemeArea, slab and detail rows
                        // recorded in edit mode are not added here.
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "Name", "", "txtName", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "ParentScheme", "", "ddlScheme", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "FromDate", "", "lblFromDt", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "ToDate", "", "lblToDt", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupApplicable", "", "chkGroupApplicability", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "Groupavg", "", "chkAvgGrp", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "ProRata", "", "chkProRata", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "MaxLimitValidation", "", "chkMaxLimit", "", "");                        
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeRounding", "", "ddlSchemeRounding", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsMultipleLicences", "", "chkMultiLicence", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "ExcludeException", "", "chkExcludeExcpt", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsStandard", "", "rblSchemeType", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeApplicable", "", "rblSchemeApplicable", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeBeneficiary", "", "rblSchemeBeneficiary", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "LiftingUOM", "", "ddlLiftingUOM", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "FreeQuantityUOM", "", "ddlFreeQuantityUOM", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "ClaimType", "", "ddlClaimType", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "SlabAsPerDistributor", "", "chkSlabAsPerDistributor", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "Remark", "", "txtRemark", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "GroupScheme", "", "chkGroupScheme", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "AdditionalRebate", "", "chkAdditionalRebate", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "IsInvoiceBasedScheme", "", "chkIsInvoiceBasedScheme", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "SchemeOnVoucherTPDate", "", "rblSchemeOnVoucherTPDate", "", "");
                        dtMasterInfo.Rows.Add("SCHEMEMASTER", "IncludeFreeQuantityInLifting", "", "chkIncludeFreeQuantity", "", "");
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                }
                else
                {
                    // On a postback flagged by Session["Return"], the lists are filled again once
                    // and the flag is cleared. The cast throws if that entry holds something other
                    // than a bool.
                    if (Session["Return"] != null && (bool)Session["Return"])
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            try
                            {
                                exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", "");
                            }
                            catch (OdbcException odbcEx)
                            {
                                exp.WriteToLog("SchemeDetails ASPX.CS Class, Page_load Event", odbcEx.ToString());
                            }
                        }
                        Session["Return"] = null;
                    }
                }
                //-------------user rights
                XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));               
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode xmlnode = doc.DocumentElement;
                AddWithChildren(xmlnode, 1);////Copy the entire tree stucture

                // Rights can only enable. "Scheme - AddSlab" enables btnAddSlab and "Scheme -
                // DeleteWhole" enables btnDeleteWhole; no entry disables either, and visibility
                // set earlier is untouched.
                foreach (ListItem items in lbNodes.Items)
                {
                    switch (items.ToString())
                    {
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

                // Marks the response as already expired and not cacheable, so the browser fetches
                // the page again instead of showing a stored copy.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeDetails.aspx.cs :Page_Load ", ex.ToString());
            }
            finally
            {
                // Closes con and conn however the main body ends; conUrl is not handled here.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Turns a comma list of ids into positional markers and appends the cleaned values to the
        /// caller's list. Quotes are stripped, spaces trimmed and empty parts skipped. Example:
        /// "'3', '5'," appends "3" and "5" and returns "?,?". When nothing remains it returns
        /// "NULL", so "in(NULL)" matches no rows instead of being a syntax error.
        /// </summary>
        private static string InListPlaceholders(string list, List<string> values)
        {
            List<string> marks = new List<string>();
            foreach (string part in list.Split(','))
            {
                string value = part.Replace("'", "").Trim();
                if (value.Length > 0)
                {
                    values.Add(value);
                    marks.Add("?");
                }
            }
            return marks.Count > 0 ? string.Join(",", marks.ToArray()) : "NULL";
        }

        /// <summary>
        /// Binds the values in list order. OdbcCommand matches ? markers by position, so the names
        /// p0, p1 and so on only label the parameters. The command must have no earlier parameters.
        /// When several InListPlaceholders calls share one list, as itemIdValues does, the values
        /// line up with the markers in the order the query text was built.
        /// </summary>
        private static void AddInListValues(OdbcCommand command, List<string> values)
        {
            for (int k = 0; k < values.Count; k++)
            {
                command.Parameters.Add(new OdbcParameter("p" + k, OdbcType.VarChar)).Value = values[k];
            }
        }
    }
}
